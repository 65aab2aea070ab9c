/*
 * Lets a user start one of two GameAPI data conversions by clicking either of two objects, and
 * shows the progress in status_Text. A click calls Convert_Master_Data or Convert_Trans_Data with
 * OnConvert as the callback. On success, OnConvert chains a Refresh whose callback, OnRefresh,
 * sets the final status. m_CanClick is cleared when a request starts and set again only when a
 * failure or refresh result arrives, so one request runs at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class ConvertData : MonoBehaviour
{
    /// <summary>
    /// 轉換主選單資料
    /// </summary>
    public GameObject master_Obj;

    /// <summary>
    /// 轉換交易資料
    /// </summary>
    public GameObject trans_Obj;

    /// <summary>
    /// 狀態
    /// </summary>
    public Text status_Text;

    /// <summary>
    /// 可以點擊
    /// </summary>
    private bool m_CanClick;

    // Use this for initialization
    void Start()
    {
        EventListener.Get(master_Obj).onClick = OnClick;
        EventListener.Get(trans_Obj).onClick = OnClick;

        status_Text.text = "可以開始轉了";
        m_CanClick = true;
    }

    /// <summary>
    /// 轉換
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="errorCode"></param>
    void OnConvert(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The click lock stays held through the refresh. OnRefresh releases it whether or not
            // the refresh succeeded.
            MonoBehaviourSingleton<GameAPI>.Instance.Refresh(OnRefresh);
        }
        else
        {
            status_Text.text = "轉檔失敗 請重新嘗試";
            m_CanClick = true;
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="errorCode"></param>
    void OnRefresh(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            status_Text.text = "轉檔成功";
        }
        else
        {
            status_Text.text = "轉檔失敗 請重新嘗試";
        }

        m_CanClick = true;
    }

    /// <summary>
    /// 點擊
    /// </summary>
    /// <param name="obj"></param>
    void OnClick(GameObject obj)
    {
        // Clicks that arrive while a conversion or refresh is pending are dropped rather than
        // queued.
        if (!m_CanClick)
        {
            return;
        }

        // Objects other than the two registered ones fall through both branches and leave the lock
        // untouched.
        if (obj == master_Obj)
        {
            m_CanClick = false;
            status_Text.text = "轉檔中";

            MonoBehaviourSingleton<GameAPI>.Instance.Convert_Master_Data(OnConvert);
        }
        else if (obj == trans_Obj)
        {
            m_CanClick = false;
            status_Text.text = "轉檔中";

            MonoBehaviourSingleton<GameAPI>.Instance.Convert_Trans_Data(OnConvert);
        }
    }
}
