/*
 * Hosts the level-reward event page. Initial resets the page, swaps the shared event title for
 * this page's own title, reads the event type and id from its arguments, and spawns one
 * Event_LevelIAP_OneSlot for each key in the cached level list, passing itself to each slot. Slots
 * call CheckAllLvRewardReceived after a claim; once every entry is received, it closes the event's
 * tab. Reset restores the shared title and despawns the slots.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;

public class Event_LevelIAP : MonoBehaviour, ElneRo.IReset, ElneRo.IInitial {

    public GameObject eventMainTitleNodeObj;


    public GameObject titleNodeObj;
    public Text titleText;

    public GameObject eventLevelIAPOneSlotObj;

    //說明按鈕
    public GameObject helpBtnObj;

    // 變數
    ENUM.EVENT_TYPE eventType;
    string eventId;

    // 已領取狀態
    const int RECEIVED_STATUS = 3;

    // 記錄oneSlot
    List<GameObject> m_eventLevelIAPObjList = new List<GameObject>();
    readonly string EVENT_LEVEL_IAP_ONESLOT_OBJECT_TAG = "EVENT_LEVEL_IAP_ONESLOT_OBJECT_TAG";

    // 方便抓取活動資訊
    APIClass.Event_Get_Activity_Lv_List eventActivityLvData
    {
        // Reads the cache on every access instead of storing it, so a replaced cache object is
        // picked up.
        get
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Activity_Lv_List();
        }
    }


    void Awake()
    {
        SetUILocalizationLabel();
        RegisterBtnsEvent();
    }

    void RegisterBtnsEvent()
    {
        // 說明按鈕
        EventListener.Get(helpBtnObj).onClick = ClickHelp;
    }

    public void ClickHelp(GameObject clickedObj)
    {
        if (clickedObj == helpBtnObj)
        {
            // 播放音效
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // 要開啟的panel currency id_表格讀取
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, eventActivityLvData.help);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }


    public void Reset()
    {
        // 把title開啟
        eventMainTitleNodeObj.SetActive(true);
        // 標題設為關閉
        titleNodeObj.SetActive(false);
        // 刪除oneslot
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_LEVEL_IAP_ONESLOT_OBJECT_TAG, m_eventLevelIAPObjList);
    }

    //初始化
    public void Initial(params object[] data)
    {
        // Running Reset first despawns slots from a previous Initial, so repeated calls do not
        // stack duplicate slots.
        Reset();
        eventMainTitleNodeObj.SetActive(false);
        titleNodeObj.SetActive(true);

        CalculateData(data);

        CreateOneSlotObjsAndSetInfo();
    }

    void CreateOneSlotObjsAndSetInfo()
    {
        foreach (string key in eventActivityLvData.list.data_Dict.Keys)
        {
            GameObject eventLevelIAPOneSlotObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_LEVEL_IAP_ONESLOT_OBJECT_TAG,
                this.eventLevelIAPOneSlotObj, m_eventLevelIAPObjList);

            // Passes the Event_LevelIAP on this same object, which the slot later uses to call
            // CheckAllLvRewardReceived.
            eventLevelIAPOneSlotObj.GetComponent<Event_LevelIAP_OneSlot>().SetInfo(eventType, eventId, key, gameObject.GetComponent<Event_LevelIAP>()) ;

            eventLevelIAPOneSlotObj.SetActive(true);
        }
    }

    /// <summary>
    /// data[0] must be an EVENT_TYPE and data[1] the event id; with fewer than two arguments, the
    /// indexing throws.
    /// </summary>
    void CalculateData(params object[] data)
    {
        // 取得事件類型
        eventType = (ENUM.EVENT_TYPE)data[0];

        // 取得eventId
        eventId = Utility.LoadString(data[1]);

    }

    void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("041000071");
    }


    /// <summary>
    /// Returns false at the first entry that is not received, without side effects. Only when every
    /// entry is received does it reset the event's tabs and return true. An empty list counts as
    /// all received and also resets them.
    /// </summary>
    public bool CheckAllLvRewardReceived()
    {
        foreach(string key in eventActivityLvData.list.data_Dict.Keys)
        {
            if(eventActivityLvData.list.GetData(key).receiving_status != RECEIVED_STATUS)
            {
                return false;
            }
        }

        string main_eventId = eventId;

        // 全部達到表示關閉活動
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main)
            .ResetTabs(false, main_eventId);

        return true;

    }

}
