/*
 * Shows one day's row for a purchase grade: a bar of that day's spent amount against the grade
 * threshold, the reward items, and a button whose sprite, label and action follow the day's
 * receiving_status. SetInfo must come first; it stores the keys and index, then RefreshUI draws
 * the title, rewards and button in that order. The day's data is looked up through GameAPI by
 * grade key and day key on each access, so a status written into it shows on the next refresh. A
 * claim sends the receive request, marks the day received, and asks the parent panel and the main
 * event panel to refresh their red dots before showing what was obtained.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public partial class Event_ContinuousPurchase_OneSlot : MonoBehaviour
{
    /// <summary>
    /// Values mirror the server's integer receiving_status: 1 can be claimed, 2 still needs a
    /// purchase, 3 was claimed; any other value matches no case in the click switch or the label
    /// switch.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS { WAIT_FOR_RECEIVE = 1, GOTO_PURCHASE = 2, RECEIVED = 3 }

    public GameObject confirmBtnObj;
    public Text notOpenText;

    public GameObject[] canReceiveEffectObjArray;

    public GameObject oneSlotNodeExceptTitleObj;

    public Text titleText;
    private const int firstDayIndex = 0;

    public Text progressValueText;
    public Text progressCostText;
    public Image progressBarImage;

    public GameObject eventContinuousPurchaseRewardObj;
    private List<GameObject> m_EventContinuousPurchaseRewardList = new List<GameObject>();
    private readonly string EVENT_CONTINUOUS_PURCHASE_REWARD_ITEM_OBJECT_TAG = "EVENT_CONTINUOUS_PURCHASE_REWARD_ITEM_OBJECT_TAG";

    private ENUM.EVENT_TYPE eventType;
    private string eventId;
    private string purchaseGradeKey;
    private string activityKey;
    private int dayIndex;
    private Event_ContinuousPurchase eventContinuousPurchaseScript;

    /// <summary>
    /// Both purchaseGradeKey and activityKey must be set by SetInfo before this is read.
    /// </summary>
    public APIClass.Event_Get_Continuous_Trade_List.List.Day continuousPurchaseRewardData => GameAPI.Instance.GetEvent_Get_Continuous_Trade_List().list.GetData(purchaseGradeKey).day.GetData(activityKey);
    private APIClass.Event_Get_Continuous_Trade_List continuousPurchaseData => GameAPI.Instance.GetEvent_Get_Continuous_Trade_List();


    private void Awake()
    {
        RegisterBtnsEvent();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    #region OnClick 事件
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            // For RECEIVED or an unknown status a click only plays the sound.
            switch ((BUTTON_RECEVIE_STATUS)continuousPurchaseRewardData.receiving_status)
            {
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    GameAPI.Instance.Event_Continuous_Trade_Receive(eventId, purchaseGradeKey, activityKey, (bool isSuccess, int errorCode, object userData) =>
                    {
                        // The callback checks isSuccess, so these steps run only when the
                        // request succeeds.
                        if (!isSuccess) return;
                        // Sized from the receive response's list so each received entry has a
                        // slot.
                        CLASS.ItemInfo[] itemAry = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_Continuous_Trade_Receive().receive_list.Length];
                        // Set before the refresh calls below so RefreshTabRedPoint no longer sees
                        // this day as claimable and the button redraws as received.
                        continuousPurchaseRewardData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;

                        {
                            // Turns each received entry into an ItemInfo for the obtain popup,
                            // keeping the same order.
                            for (int i = 0; i < GameAPI.Instance.GetEvent_Continuous_Trade_Receive().receive_list.Length; i++)
                            {
                                APIClass.Event_Continuous_Trade_Receive.Receive_List data = GameAPI.Instance.GetEvent_Continuous_Trade_Receive().receive_list[i];
                                itemAry[i] = new CLASS.ItemInfo(data.reward_id, (ENUM.ItemOneSlotType)data.reward_type, data.quantity, data.reward_lv);
                            }
                        }

                        // Parent tab dot first, then the main event panel's dot, then this button,
                        // then the popup.
                        eventContinuousPurchaseScript.RefreshTabRedPoint();
                        ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(eventType, eventId);
                        RefreshButtonStatusAndEffect();
                        GameManager.Instance.ShowCommonObtain(itemAry, true, null);
                    }, true, null);
                    break;
                case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                    // A day that still needs a purchase opens the IAP main panel on its IAP page.
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP, 0f);
                    break;
            }
        }
    }
    #endregion

    #region Reset/Initial
    public void Reset()
    {
        confirmBtnObj.GetComponent<Image>("Image").sprite = null;
        progressBarImage.sprite = null;
        // Returns this row's reward items to the pool.
        PoolManager.Instance.DespawnList(EVENT_CONTINUOUS_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventContinuousPurchaseRewardList);
    }

    public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _activityKey, Event_ContinuousPurchase _eventContinuousPurchaseScript, int _dayIndex, string _purchaseGradeKey)
    {
        eventType = _eventType;
        eventId = _eventId;
        activityKey = _activityKey;
        eventContinuousPurchaseScript = _eventContinuousPurchaseScript;
        dayIndex = _dayIndex;
        purchaseGradeKey = _purchaseGradeKey;

        RefreshUI();
    }

    private void RefreshUI()
    {
        SetTitle();
        CreateRewardItemAndSetInfo();
        RefreshButtonStatusAndEffect();
    }

    private void SetTitle()
    {
        // The shown amount is capped at the grade threshold: with grade "1000", an amount of 1500
        // shows 1000 with the reached sprite and yellow text, while 600 shows 600 in white; amount
        // needs an entry at dayIndex.
        int currentPurchaseValue = continuousPurchaseData.amount[dayIndex] >= Utility.LoadInt(purchaseGradeKey, 0) ? Utility.LoadInt(purchaseGradeKey, 0) : continuousPurchaseData.amount[dayIndex];
        string spriteName = continuousPurchaseData.amount[dayIndex] >= Utility.LoadInt(purchaseGradeKey, 0) ? "gamelobby_expbar_02" : "gamelobby_expbar_06";

        // Day number is shown 1-based, so dayIndex 0 reads as day 1.
        titleText.text = string.Format(Localization.GetString("041000066"), $"<color=#ffff3d>{dayIndex + 1}</color>");
        progressValueText.text = currentPurchaseValue.ToString();
        progressValueText.color = continuousPurchaseData.amount[dayIndex] >= Utility.LoadInt(purchaseGradeKey, 0) ? Utility.HexToColor("#ffff3d") : Color.white;
        progressCostText.text = purchaseGradeKey;
        // With amount 600 and grade "1000" the bar fills to 0.6; Unity clamps fillAmount to 0..1,
        // so 1500 shows a full bar.
        progressBarImage.fillAmount = Utility.LoadFloat(continuousPurchaseData.amount[dayIndex], 0f) / Utility.LoadFloat(purchaseGradeKey, 0f);
        progressBarImage.sprite = SpriteManager.Instance.LoadSprite(spriteName);
    }

    public void RefreshButtonStatusAndEffect()
    {
        // A day is open while dayIndex is below the open-day count: with day = 3, indexes 0, 1 and
        // 2 are open and index 3 shows the not-open text.
        bool isOpen = !(dayIndex >= continuousPurchaseData.day);
        Color color = isOpen ? Color.white : Color.gray;

        notOpenText.gameObject.SetActive(!isOpen);
        confirmBtnObj.SetActive(isOpen);

        // The row's body is tinted white when open and gray when not.
        oneSlotNodeExceptTitleObj.transform.SetColor(color, new List<string> { "DetailDescription", "BackgroundMask" });

        if (isOpen)
        {
            // The yellow sprite marks a day still to be bought; claimable and claimed days use the
            // red one.
            string keyName = continuousPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
            // A claimed day's button is grayed.
            Color buttonColor = continuousPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;

            confirmBtnObj.GetComponent<Image>("Image").sprite = SpriteManager.Instance.LoadSprite(keyName);
            confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(continuousPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

            confirmBtnObj.transform.SetColor(buttonColor, null);
            OpenCanReceiveEffect(continuousPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

            switch ((BUTTON_RECEVIE_STATUS)continuousPurchaseRewardData.receiving_status)
            {
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("005000026");
                    break;
                case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                    // If a later day is already open, this unbought day gets a different label and
                    // a gray button; with day = 3, indexes 0 and 1 take this path and index 2 gets
                    // the purchase label. The click still opens the IAP panel, because the click
                    // switch checks only the status.
                    if (dayIndex + 1 < continuousPurchaseData.day)
                    {
                        confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("041000124");
                        confirmBtnObj.transform.SetColor(Color.gray, null);
                    }
                    else
                    {
                        confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("041000068");
                    }
                    break;
                case BUTTON_RECEVIE_STATUS.RECEIVED:
                    confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("005000042");
                    break;
            }

            // Returning here skips the not-open setup below.
            return;
        }

        // Not-open days hide the button and its red dot and turn off the claim effects.
        notOpenText.text = Localization.GetString("041000070");
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
        OpenCanReceiveEffect(false);
    }

    private void CreateRewardItemAndSetInfo()
    {
        PoolManager.Instance.DespawnList(EVENT_CONTINUOUS_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventContinuousPurchaseRewardList);
        // Each reward entry of this day gets one pooled item slot.
        foreach (APIClass.Event_Get_Continuous_Trade_List.List.Day.Reward_List item in continuousPurchaseRewardData.reward_list)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(EVENT_CONTINUOUS_PURCHASE_REWARD_ITEM_OBJECT_TAG, eventContinuousPurchaseRewardObj, m_EventContinuousPurchaseRewardList);
            // Passing true lets the search also find the item script on inactive children.
            Item_OneSlot2 itemScript = obj.GetComponentInChildren<Item_OneSlot2>(true);

            // Only CONVERT_ITEM rewards get long-press details; pet meat stone and gift items also
            // pass their reward level.
            if (item.reward_type == (int)ENUM.ItemOneSlotType.CONVERT_ITEM)
            {
                if(MonoBehaviourSingleton<DataManager>.Instance.GetItemType(item.reward_id)==(int)ENUM.ItemType.PetMeatStone || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(item.reward_id) == (int)ENUM.ItemType.Gift)
                {
                    itemScript.SetInfo(item.reward_id, item.quantity, item.reward_lv, (ENUM.ItemOneSlotType)item.reward_type, null).EnableLongPressShowItemDetail();
                }
                else
                {
                    itemScript.SetInfo(item.reward_id, item.quantity, (ENUM.ItemOneSlotType)item.reward_type, null).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                // Other reward types are shown without long-press details.
                itemScript.SetInfo(item.reward_id, item.quantity, (ENUM.ItemOneSlotType)item.reward_type, null);
            }

            obj.SetActive(true);
        }
    }

    private void OpenCanReceiveEffect(bool open)
    {
        // Every claim effect is switched on or off together.
        foreach (GameObject canReceiveEffectObj in canReceiveEffectObjArray)
        {
            canReceiveEffectObj.SetActive(open);
        }
    }
    #endregion
}
