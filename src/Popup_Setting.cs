/*
 * Shows one of four sub-menus, chosen by the ENUM.Option passed to SetInfo, and sets a matching
 * title. On close it sends the notification setting to the server if the setting changed while the
 * panel was open. In saves a snapshot of the notification flag so the close handler can compare
 * against it.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 設定面板
/// </summary>
public class Popup_Setting : GamePanel
{
    public GameObject setting_obj;  //遊戲設定選單
    public GameObject selectLanguage_obj;   //選擇語言選單
    public GameObject exchangeCode_obj; //兌換序號選單
    public GameObject webLogin_obj; //瀏覽器卡登入選單
    public GameObject close_btn;    //關閉按鈕
    public Text title_text; //設定面板對應標題
    /// <summary>
    /// Despite its name, it holds the value of IsNotificationOn captured in In, not whether that
    /// value changed.
    /// </summary>
    public bool isChangeNotification = false;   //是否更改推播通知

    // Use this for initialization
    void Start()
    {
        EventListener.Get(close_btn).onClick += OnClickFunction;
    }

    //面板打開
    public override void In()
    {
        //紀錄 是否關閉推播通知
        isChangeNotification = GameManager.Instance.IsNotificationOn;

        base.In();
    }

    //設定資訊
    public override void SetInfo(params object[] _data)
    {
        string _title = string.Empty;

        // Each sub-menu is active only when _data[0] equals its own option, so the activeSelf
        // checks below see the state just set.
        setting_obj.SetActive((ENUM.Option)_data[0] == ENUM.Option.GameSetting);    //遊戲設定
        selectLanguage_obj.SetActive((ENUM.Option)_data[0] == ENUM.Option.SelectLanguage);  //語言選擇
        exchangeCode_obj.SetActive((ENUM.Option)_data[0] == ENUM.Option.ExchangeCode);  //兌換序號
        webLogin_obj.SetActive((ENUM.Option)_data[0] == ENUM.Option.WebLogin);  //瀏覽器卡登入

        if (setting_obj.activeSelf)
        {
            setting_obj.GetComponent<GameSetting>().SetSettingInfo();
            _title = Localization.GetString("032000001");
        }

        if (exchangeCode_obj.activeSelf)    //兌換序號
        {
            _title = Localization.GetString("032000007");
        }

        if (webLogin_obj.activeSelf)    //瀏覽器卡登入
        {
            webLogin_obj.GetComponent<WebLogin>().SetLoginInfo();
            _title = Localization.GetString("032000006");
        }

        // SelectLanguage has no branch above, so that sub-menu gets an empty title.
        title_text.text = _title;
    }

    //點擊項目事件
    void OnClickFunction(GameObject btn)
    {
        if (btn == close_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");

            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.Setting);

            //是否有更改發送通知
            if (isChangeNotification != GameManager.Instance.IsNotificationOn)
            {
                //送出推播通知設定
                GameAPI.Instance.System_Set_Setting(null, true, null);
            }
        }
    }
}
