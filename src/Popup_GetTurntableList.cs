/*
 * Popup that lists turntable rewards for one activity. SetInfo stores the activity id, and In()
 * requests the reward list from GameAPI with it. On success, the callback sets the texts, rebuilds
 * the pooled reward slots and only then shows the panel. Out() resets and despawns every slot
 * before calling the base Out.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using ElneRo;
public class Popup_GetTurntableList : GamePanel
{
    public GameObject      rewardOneSlot_obj;  //product canvas prefab

    public GameObject      close_btn;          //關閉按鈕
    public ParticleSystem  get_particle;       //領取時獎勵的特效

    public Text title_text;                    //標題文字
    public Text msg_text;                      //訊息文字

    /// <summary>
    /// Cached response from GetEvent_Get_Turntable_List. It is refreshed on each successful In()
    /// and read by CreateList.
    /// </summary>
    APIClass.Event_Get_Turntable_List list;    //紀錄獎勵的清單

    readonly string REWARDLIST_ITEM_TAG = "REWARDLIST_ITEM_TAG";
    List<GameObject> rewardList = new List<GameObject>();

    /// <summary>
    /// Set by SetInfo, so SetInfo must run before In() for the request to use the intended
    /// activity.
    /// </summary>
    string          activeID = string.Empty;      //當前活動的ID

    void Start()
    {
        EventListener.Get(close_btn).onClick += OnClickFunction;
        Utility.GetComponent<Text>(rewardOneSlot_obj, "Bg_Image/Get_Btn/Text").text = Localization.GetString("005000026");
    }

    /// <summary>
    /// The panel is not shown here. base.In() runs only in the success callback, so a failed
    /// request leaves it hidden.
    /// </summary>
    public override void In()
    {
        // Get api (Event_Get_Turntable_List)
        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Turntable_List(activeID, GetEvent_Get_Turntable_List);
    }

    /// <summary>
    /// ***** 隱含 base.Out(null) ******
    /// 將列表內的道具塞回對象池
    /// </summary>
    public override void Out(UnityAction action = null)
	{
        // Each slot's own Reset runs before the despawn.
        for(int i = 0; i < rewardList.Count; i++) {
            rewardList[i].GetComponent<TurntableReward_OneSlot>().Reset();
        }

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARDLIST_ITEM_TAG, rewardList);

        // The action argument is not forwarded; base.Out always receives null.
        base.Out(null);
	}

    /// <summary>
    /// 設定所需要的資訊
    /// </summary>
    /// <param name="_data">[0]: 活動ID</param>
    public override void SetInfo(params object[] _data)
    {
        // _data[0] is read as the activity id, with string.Empty given to Utility.LoadString as
        // the fallback.
        this.activeID = Utility.LoadString(_data[0], string.Empty);
    }

	/// <summary>
	/// +++++ 建立領取獎勵清單 +++++
	/// </summary>
	void CreateList()
	{
       // 清理之前的獎勵項目
       MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARDLIST_ITEM_TAG, rewardList);

       // Index i walks both keys and values of activity_reward_list, so each slot receives its key
       // and data from the same position.
       for (int i = 0; i < list.activity_reward_list.Count; i++)
       {
           // 產生獎勵項目
           GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REWARDLIST_ITEM_TAG, rewardOneSlot_obj, rewardList);
           obj.GetComponent<TurntableReward_OneSlot>().SetInfo(activeID, list.activity_reward_list.GetKeyByIndex(i), list.activity_reward_list.GetDataByIndex(i));

           obj.SetActive(true);
       }
	}

    /// <summary>
    /// +++++ 取得獎勵時獎勵特效 +++++
    /// </summary>
    /// <returns>獎勵特效物件</returns>
    public ParticleSystem GetParticle()
    {
        return get_particle;
    }

   //============================================================= API基礎結構 =============================================================
   // -------------------- 取得獎勵活動 --------------------
    void GetEvent_Get_Turntable_List(bool isSuccess, int errorCode, object userData) {
        if(isSuccess) {
            // 活動資訊
            list = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Turntable_List();

            // 設定活動文字
            title_text.text = Localization.GetString("041000028");
            // The cumulative quantity is wrapped in a rich-text color tag and passed as the format
            // argument of the message string.
            msg_text.text   = Localization.GetString("041000029", "<color=#ADFF76FF> " + list.cumulative_qty + " </color>");

            // 建立領取獎勵清單
            CreateList();

            // Showing the panel last means the texts and the list are already filled when it
            // appears.
            base.In();
        }
    }

   //============================================================= UI基礎結構 =============================================================
   // -------------------- 設定UI按鈕事件 --------------------
   private void OnClickFunction(GameObject btn)
   {
       // 關閉
       if (btn == close_btn)
       {
           MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
           MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.TurntableReward);
       }
   }
}
