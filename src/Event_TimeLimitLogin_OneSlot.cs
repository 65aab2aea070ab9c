/*
 * Displays one day of a time-limited login event: the day label, VIP requirement, reward items and
 * a claim or patch-claim button. SetInfo stores the event type, event id and day key, then
 * RefreshUI builds the reward items from pooled objects and sets the button state. Every data
 * property looks the day up again by dayKey in the reward-list response held by GameAPI. The
 * confirm button claims a waiting day through Event_Dau_Sign_In, while the patch button asks for
 * confirmation and spends quartz through Event_Dau_Reclaim. After either succeeds, the day is
 * marked received, the buttons are refreshed and the obtained items are shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using ElneRo;
using CLASS;
using APIClass;
using ENUM;

public class Event_TimeLimitLogin_OneSlot : MonoBehaviour, IReset
{
    //-----------Add from Inspector-----------//
    public GameObject confirmBtnObj;
    public GameObject patchBtnObj;
    public GameObject vipObj;
    public Text dayText;
    public Text quartzCostText;
    public Text vipLimitText;
    public GameObject eventTimeLimitLoginRewardObj;
    //-----------Add from Inspector-----------//

    //---------------Variable-----------------//
    List<GameObject> m_EventTimeLimitLoginRewardList = new List<GameObject>();

    private readonly string EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG = "EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG";

    /// <summary>
    /// Compared against receiving_status by casting to int, so the implicit values 0 to 3 in this
    /// order must match the status codes in the event data.
    /// </summary>
    enum BUTTON_RECEVIE_STATUS
    {
        CAN_NOT_RECEIVE,
        WAIT_FOR_RECEIVE,
        PATCH_RECEIVE,
        RECEIVED
    }

    EVENT_TYPE eventType;
    string eventId;
    string dayKey;
    Event_TimeLimitLogin timeLimitLoginScript; //To Set PatchButton RefreshUI

    /// <summary>
    /// Fetched from GameAPI on every access instead of being stored in a field.
    /// </summary>
    APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data eventTimeLimitLoginData
    {
        get
        {
            return GameAPI.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data;
        }
    }
    /// <summary>
    /// Looks up this slot's day by dayKey, so it is usable only after SetInfo has set dayKey.
    /// </summary>
    APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List eventTimeLimitLoginTargetDayData
    {
        get
        {
            return GameAPI.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data.activity_reward_list.GetData(dayKey);
        }
    }
    int patchQuartzCost
    {
        get
        {
            // The patch cost grows by 10 quartz for each earlier patch claim after the first: a
            // buy_reclaim_count of 0 or 1 gives 20, 2 gives 30 and 3 gives 40.
            return eventTimeLimitLoginData.buy_reclaim_count < 1 ? 20 : 20 + (eventTimeLimitLoginData.buy_reclaim_count - 1) * 10;
        }
    }
    //---------------Variable-----------------//

    void Awake()
    {
        RegisterBtnsEvent();
    }

    #region UIControl
    void RegisterBtnsEvent()
    {
        // Both buttons share OnClickFunction, which tells them apart by comparing the clicked
        // object.
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(patchBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Apart from the click sound, nothing happens unless the day is waiting to be
            // received, so locked and already received days fall out here.
            if (eventTimeLimitLoginTargetDayData.receiving_status != (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE)
                return;
            GameAPI.Instance.Event_Dau_Sign_In(eventId, dayKey, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    // The result array is sized from the sign-in response's receive_list, which is
                    // read from GameAPI only after the callback reports success.
                    ItemInfo[] result = new ItemInfo[GameAPI.Instance.GetEvent_Dau_Sign_In().receive_list.Length];
                    // The status is written before RefreshButtonStatus, which reads it back
                    // through the same lookup, so the button turns gray with the received label
                    // without reloading the list.
                    eventTimeLimitLoginTargetDayData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                    // The main event panel recalculates this event's tab red point now that this
                    // day's claim is no longer pending.
                    PanelManager.Instance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main).RefreshTabRedPoint(eventType, eventId);
                    RefreshButtonStatus();
                    // Each received entry becomes an ItemInfo so the common obtain popup can list
                    // the rewards.
                    for (int i = 0; i < GameAPI.Instance.GetEvent_Dau_Sign_In().receive_list.Length; ++i)
                    {
                        APIClass.Event_Dau_Sign_In.Receive_List receiveUnit = GameAPI.Instance.GetEvent_Dau_Sign_In().receive_list[i];
                        result[i] = new ItemInfo(receiveUnit.reward_id, (ItemOneSlotType)receiveUnit.reward_type, receiveUnit.quantity, receiveUnit.reward_lv);
                    }
                    GameManager.Instance.ShowCommonObtain(result);
                }
            });
        }
        else if (clickedObj == patchBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // The player's quartz is read once, when the patch button is clicked, and captured by
            // gotoBuyQuartz, while patchQuartzCost is evaluated again when the player confirms.
            int playerQuartz = DataManager.Instance.GetPlayerTotalQuartz();
            // The cost is wrapped in a color tag before it is inserted into the localized
            // confirmation text.
            string message = string.Format(Localization.GetString("041000006"), "<color=#60fdfbff>" + patchQuartzCost + "</color>");//Text_6x008 consume %s quartz to patch claim.
            UnityEngine.Events.UnityAction cancel = () =>
            {
                AudioManager.Instance.PlayEffect("sys_ui_clo");
                PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
            };
            UnityEngine.Events.UnityAction gotoBuyQuartz = () =>
            {
                AudioManager.Instance.PlayEffect("sys_ui_con02");
                // The reclaim request is sent only when the captured quartz covers the cost;
                // otherwise a quartz-shortage message with a go-to-buy option is shown instead.
                if (playerQuartz >= patchQuartzCost)
                {
                    GameAPI.Instance.Event_Dau_Reclaim(eventId, dayKey, (isSuccess, errorCode, userData) =>
                    {
                        if (isSuccess)
                        {
                            ItemInfo[] result = new ItemInfo[GameAPI.Instance.GetEvent_Dau_Reclaim().receive_list.Length];
                            eventTimeLimitLoginTargetDayData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                            // Incrementing the patch count raises patchQuartzCost for later
                            // patches, for example from 20 to 30 after the second patch, so the
                            // parent script is asked to refresh the displayed cost.
                            eventTimeLimitLoginData.buy_reclaim_count++;
                            RefreshButtonStatus();
                            timeLimitLoginScript.RefreshOneSlotPatchButtonQuartzCost();
                            for (int i = 0; i < GameAPI.Instance.GetEvent_Dau_Reclaim().receive_list.Length; ++i)
                            {
                                APIClass.Event_Dau_Reclaim.Receive_List receiveUnit = GameAPI.Instance.GetEvent_Dau_Reclaim().receive_list[i];
                                result[i] = new ItemInfo(receiveUnit.reward_id, (ItemOneSlotType)receiveUnit.reward_type, receiveUnit.quantity, receiveUnit.reward_lv);
                            }
                            // The confirmation message is closed only on success; on failure it
                            // stays open.
                            PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                            GameManager.Instance.ShowCommonObtain(result);
                        }
                    });
                }
                else
                {
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);//016000012:Reminder
                }
            };
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), message, gotoBuyQuartz, cancel);//016000012:Reminder
        }
    }
    #endregion

    public void Reset()
    {
        // Returns the spawned reward items to the pool when this slot is reset.
        PoolManager.Instance.DespawnList(EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG, m_EventTimeLimitLoginRewardList);
    }

    public void SetInfo(EVENT_TYPE _eventType, string _eventId, string _dayKey, Event_TimeLimitLogin _timeLimitLoginScript)
    {
        // The fields are stored before RefreshUI because every data property depends on dayKey.
        eventType = _eventType;
        eventId = _eventId;
        dayKey = _dayKey;
        timeLimitLoginScript = _timeLimitLoginScript;
        RefreshUI();
    }
    public void RefreshPatchButtonQuartzCost()
    {
        // Only a slot still waiting for a patch updates its cost text; in any other status the
        // patch button is hidden.
        if (eventTimeLimitLoginTargetDayData.receiving_status == (int)BUTTON_RECEVIE_STATUS.PATCH_RECEIVE)
        {
            quartzCostText.text = patchQuartzCost.ToString();
        }
    }
    void RefreshUI()
    {
        int playerVipLv = GameAPI.Instance.GetPlayer_Me().user_data.vip_level;
        int rewardVipLv = eventTimeLimitLoginTargetDayData.vip_lv;
        dayText.text = string.Format(Localization.GetString("041000011"), "<color=#FEFB04FF>" + dayKey + "</color>");
        vipLimitText.text = rewardVipLv.ToString();
        quartzCostText.text = patchQuartzCost.ToString();
        vipObj.SetActive(rewardVipLv > 0);
        // The Addition_Text marker appears only for a day that has a VIP requirement the player
        // meets. For example, player VIP 3 with requirement 2 shows it, while a requirement of 0
        // never does.
        eventTimeLimitLoginRewardObj.transform.Find("Addition_Text").gameObject.SetActive(playerVipLv >= rewardVipLv && rewardVipLv > 0);
        CreateRewardItemAndSetInfo();
        RefreshButtonStatus();
    }
    void RefreshButtonStatus()
    {
        // The confirm button is shown for every status except PATCH_RECEIVE, where the patch
        // button takes its place; its red point appears only while the day is waiting to be
        // received.
        confirmBtnObj.SetActive(eventTimeLimitLoginTargetDayData.receiving_status != (int)BUTTON_RECEVIE_STATUS.PATCH_RECEIVE);
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(eventTimeLimitLoginTargetDayData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
        patchBtnObj.SetActive(eventTimeLimitLoginTargetDayData.receiving_status == (int)BUTTON_RECEVIE_STATUS.PATCH_RECEIVE);

        // No case handles PATCH_RECEIVE because the confirm button is hidden then; CAN_NOT_RECEIVE
        // and WAIT_FOR_RECEIVE share a label and differ only in gray versus white.
        switch (eventTimeLimitLoginTargetDayData.receiving_status)
        {
            case (int)BUTTON_RECEVIE_STATUS.CAN_NOT_RECEIVE:
                confirmBtnObj.transform.SetColor(Color.gray);
                confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("005000026");
                break;
            case (int)BUTTON_RECEVIE_STATUS.RECEIVED:
                confirmBtnObj.transform.SetColor(Color.gray);
                confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("005000042");
                break;
            case (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                confirmBtnObj.transform.SetColor(Color.white);
                confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("005000026");
                break;
        }
    }

    private void CreateRewardItemAndSetInfo()
    {
        // Earlier items are despawned first, so refreshing a reused slot does not stack rewards
        // from a previous day.
        PoolManager.Instance.DespawnList(EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG, m_EventTimeLimitLoginRewardList);
        foreach (APIClass.Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.Reward_List rewardItem in eventTimeLimitLoginTargetDayData.reward_list)
        {
            GameObject spawnObject = PoolManager.Instance.SpawnInList(EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG, eventTimeLimitLoginRewardObj, m_EventTimeLimitLoginRewardList);
            Item_OneSlot2 item_OneSlotScript = spawnObject.GetComponentInChildren<Item_OneSlot2>(true);
            // Item rewards get a long-press detail view, and only upgrade-material and enhance
            // items also pass reward_lv; other reward types get no long-press detail.
            if (rewardItem.reward_type == (int)ItemOneSlotType.ITEM)
            {
                if (DataManager.Instance.GetItemType(rewardItem.reward_id) == ItemCategoryDetailType.MATERIAL_UPGRADE_SAOLPIT || DataManager.Instance.GetItemType(rewardItem.reward_id) == ItemCategoryDetailType.ENHCANCE_ITEM)
                {
                    item_OneSlotScript.SetInfo(rewardItem.reward_id, rewardItem.quantity, rewardItem.reward_lv, (ItemOneSlotType)rewardItem.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    item_OneSlotScript.SetInfo(rewardItem.reward_id, rewardItem.quantity, (ItemOneSlotType)rewardItem.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                item_OneSlotScript.SetInfo(rewardItem.reward_id, rewardItem.quantity, (ItemOneSlotType)rewardItem.reward_type);
            }
            spawnObject.SetActive(true);
        }
    }
}
