/*
 * Draws and runs one reward-level row of the fund event, identified by activityKey. SetInfo stores
 * the event type, id, key and parent panel, then builds the reward icons and the button state.
 * Level data is looked up through GameAPI on each access, so status changes made by the parent or
 * by callbacks appear on the next refresh. A click does something only after the fund is opened.
 * Status 1 sends a receive request, marks the level received, shows the obtained items and then
 * asks the parent whether every level is done. Status 2 opens the stage panel.
 */
using ElneRo;
using APIClass;
using CLASS;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using ENUM;

public class Event_GrowFunds_OneSlot : MonoBehaviour,IReset
{
    public GameObject confirmBtnObj;
    /// <summary>
    /// All effect objects are switched on or off together by OpenCanReceiveEffect.
    /// </summary>
    public GameObject[] canReceiveEffectObjArray;

    public Text titleText;

    public GameObject eventGrowFundsRewardObj;
    /// <summary>
    /// Reward icons spawned for this row, pooled under the tag below; they are despawned in Reset
    /// and before each rebuild.
    /// </summary>
    List<GameObject> m_EventGrowFundsRewardList = new List<GameObject>();
    string EVENT_GROW_FUNDS_REWARD_ITEM_OBJECT_TAG = "EVENT_GROW_FUNDS_REWARD_ITEM_OBJECT_TAG";

    EVENT_TYPE eventType;
    string eventId;
    string activityKey;

    /// <summary>
    /// Parent panel set by SetInfo, used after a claim to check whether all levels are received.
    /// </summary>
    Event_GrowFunds eventGrowFundsScript;

    #region Get Data

    /// <summary>
    /// Looks up this row's level entry by activityKey, so it is only meaningful after SetInfo has
    /// run.
    /// </summary>
    public Event_Get_Activity_Vip_Lv_List.List growFundsRewardData
    {
        get
        {
            return GameAPI.GetInstance.GetEvent_Get_Activity_Vip_Lv_List().list.GetData(activityKey);
        }
    }

    Event_Get_Activity_Vip_Lv_List growFundsData
    {
        get
        {
            return GameAPI.GetInstance.GetEvent_Get_Activity_Vip_Lv_List();
        }
    }

    #endregion

    #region UnityMsg
    void Awake()
    {
        RegisterBtnsEvent();
    }

    #endregion

    #region Button
    void RegisterBtnsEvent()
    {
        //Button
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            AudioManager.GetInstance.PlayEffect("sys_ui_con02");

            // Before the fund is opened, a click only plays the sound.
            if (growFundsData.is_opened)
            {
                // The stored int is cast to the nested enum; status 3 and any unlisted value fall
                // to default and do nothing.
                BUTTON_RECEVIE_STATUS status = (BUTTON_RECEVIE_STATUS)growFundsRewardData.receiving_status;

                switch (status)
                {
                    case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                        // The callback marks the level received and reads receive_list only
                        // when the request succeeds.
                        GameAPI.GetInstance.Event_Activity_Vip_Lv_Receive(eventId, activityKey, (isSuccess, errorCode, userData) =>
                        {
                            if (!isSuccess) return;
                            // The array is sized from receive_list, and each entry is turned into
                            // an ItemInfo in the same order.
                            ItemInfo[] receiveItemArray = new ItemInfo[GameAPI.GetInstance.GetEvent_Activity_Vip_Lv_Receive().receive_list.Length];

                            // The level is marked received locally before the obtain popup, so
                            // later refreshes show the received state.
                            growFundsRewardData.receiving_status = 3;

                            for (int i = 0; i < GameAPI.GetInstance.GetEvent_Activity_Vip_Lv_Receive().receive_list.Length; i++)
                            {
                                Event_Activity_Vip_Lv_Receive.Receive_List recivedData = GameAPI.GetInstance.GetEvent_Activity_Vip_Lv_Receive().receive_list[i];
                                receiveItemArray[i] = new ItemInfo(recivedData.reward_id, (ItemOneSlotType)recivedData.reward_type, recivedData.quantity, recivedData.reward_lv);
                            }

                            GameManager.GetInstance.ShowCommonObtain(receiveItemArray, true, () =>
                            {
                                #region 如果尚未全部領取完畢 需要刷新按鈕狀態

                                // When every level is received, CheckAllLvRewardReceived rebuilds
                                // the tabs itself and returns true; only otherwise does this row
                                // refresh the tab red point and its own button.
                                if (!eventGrowFundsScript.CheckAllLvRewardReceived())
                                {
                                    PanelManager.GetInstance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main).RefreshTabRedPoint(eventType, eventId);
                                    RefreshButtonStatusAndEffect();
                                }

                                #endregion
                            });
                        });
                        break;
                    // The level is not reached yet, so the stage panel is opened.
                    case BUTTON_RECEVIE_STATUS.GOTO_LV_UP:
                        PanelManager.GetInstance.ShowPanel(GamePanelType.Stage);
                        break;
                    default: break;
                }
            }
        }
    }

    #endregion

    #region Override Function
    /// <summary>
    /// Clears the button sprite and returns this row's reward icons to the pool.
    /// </summary>
    public void Reset()
    {
        confirmBtnObj.GetComponent<Image>("Image").sprite = null;
        PoolManager.GetInstance.DespawnList(EVENT_GROW_FUNDS_REWARD_ITEM_OBJECT_TAG, m_EventGrowFundsRewardList);
    }
    #endregion

    /// <summary>
    /// Must be called after the row is spawned, since every lookup depends on activityKey.
    /// </summary>
    public void SetInfo(EVENT_TYPE _eventType, string _eventId, string _activityKey, Event_GrowFunds _eventGrowFundsScript)
    {
        eventType = _eventType;
        eventId = _eventId;
        activityKey = _activityKey;
        eventGrowFundsScript = _eventGrowFundsScript;

        RefreshUI();
    }

    #region UI
    /// <summary>
    /// Rebuilds the reward icons first, then sets the button for the current status.
    /// </summary>
    void RefreshUI()
    {
        CreateRewardItemAndSetInfo();
        RefreshButtonStatusAndEffect();
    }
    /// <summary>
    /// 當用了鈕石購買 或是 領取完後 需要透過此接口重新定義按鈕狀態 而非整個event關掉再打開
    /// </summary>
    public void RefreshButtonStatusAndEffect()
    {
        // Chooses the color for the level number: player level 20 against lv 25 picks the second
        // color, level 25 or above picks the first.
        string pinkORDarkPink = GameAPI.GetInstance.GetPlayer_Me().user_data.level >= growFundsRewardData.lv ? "#99FFFEFF" : "#FF4242FF";
        if (growFundsData.is_opened)
        {
            // After opening: status 2 gets the yellow sprite and any other status the red one;
            // only status 3 is tinted gray, and only status 1 shows the red point and the effects.
            string btnSprite = growFundsRewardData.receiving_status == 2 ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
            Color btnColor = growFundsRewardData.receiving_status == 3 ? Color.gray : Color.white;
            confirmBtnObj.GetComponent<Image>("Image").sprite = SpriteManager.GetInstance.LoadSprite(btnSprite);
            confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(growFundsRewardData.receiving_status == 1);
            confirmBtnObj.transform.SetColor(btnColor);
            OpenCanReceiveEffect(growFundsRewardData.receiving_status == 1);

            BUTTON_RECEVIE_STATUS status = (BUTTON_RECEVIE_STATUS)growFundsRewardData.receiving_status;

            switch (status)
            {
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("005000026");
                    break;
                case BUTTON_RECEVIE_STATUS.GOTO_LV_UP:
                    confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("041000083");
                    break;
                case BUTTON_RECEVIE_STATUS.RECEIVED:
                    confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("005000042");
                    break;
                default: break;
            }
        }
        else
        {
            // Before opening, every row shows the same yellow, gray-tinted button with no red
            // point or effects, whatever its status.
            confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("041000101");
            confirmBtnObj.GetComponent<Image>("Image").sprite = SpriteManager.GetInstance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_ONE);
            confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            confirmBtnObj.transform.SetColor(Color.gray);
            OpenCanReceiveEffect(false);
        }

        // The level number is wrapped in the chosen color and inserted into the localized title.
        titleText.text = string.Format(Localization.GetString("041000081"), "<color=" + pinkORDarkPink + ">" + growFundsRewardData.lv + "</color>");
    }

    void CreateRewardItemAndSetInfo()
    {
        // Despawning first keeps icons from piling up when a pooled row is given SetInfo again.
        PoolManager.GetInstance.DespawnList(EVENT_GROW_FUNDS_REWARD_ITEM_OBJECT_TAG, m_EventGrowFundsRewardList);

        foreach (Event_Get_Activity_Vip_Lv_List.List.Reward_List rewardData in growFundsRewardData.reward_list)
        {
            GameObject rewardOneSlotObj = PoolManager.GetInstance.SpawnInList(EVENT_GROW_FUNDS_REWARD_ITEM_OBJECT_TAG, eventGrowFundsRewardObj, m_EventGrowFundsRewardList);
            Item_OneSlot2 rewardItemOneSlot = rewardOneSlotObj.GetComponentInChildren<Item_OneSlot2>(true);

            // Only reward_type 2 gets long-press details; item types 6 and 4 also pass reward_lv,
            // while other reward types get a plain icon.
            if (rewardData.reward_type == 2)
            {
                if (DataManager.GetInstance.GetItemType(rewardData.reward_id) == 6 || DataManager.GetInstance.GetItemType(rewardData.reward_id) == 4)
                {
                    rewardItemOneSlot.SetInfo(rewardData.reward_id, rewardData.quantity, rewardData.reward_lv, (ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    rewardItemOneSlot.SetInfo(rewardData.reward_id, rewardData.quantity, (ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                rewardItemOneSlot.SetInfo(rewardData.reward_id, rewardData.quantity, (ItemOneSlotType)rewardData.reward_type);
            }

            rewardOneSlotObj.SetActive(true);
        }
    }

    void OpenCanReceiveEffect(bool open)
    {
        foreach (GameObject effectObj in canReceiveEffectObjArray)
        {
            effectObj.SetActive(open);
        }
    }
    #endregion

    /// <summary>
    /// Values match the receiving_status ints stored in the level data.
    /// </summary>
    enum BUTTON_RECEVIE_STATUS
    {
        WAIT_FOR_RECEIVE = 1,
        GOTO_LV_UP = 2,
        RECEIVED = 3
    }
}
