/*
 * Shows a first-purchase event with two reward tiers, taken from the first and last entries of
 * `first_activity_data.data_Dict`. `Initial` first clears pooled reward slots and widgets. It then
 * reads the event id, fills the left preview images and the two right boards, and selects the
 * default board. Last, it shows the confirm buttons, after IAP product info has loaded if either
 * tier still needs a purchase. All six buttons share one click handler. Selecting a board swaps
 * highlights, draw order, the preview image and the character used by the info button. Confirming
 * either claims a reward from the server or starts a purchase, and once both tiers are done the
 * panel is removed and the event state is synced.
 */
using System.Collections.Generic;
using System.Linq;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Event_FirstPurchase : MonoBehaviour, IReset, IInitial
{
    #region script cache

    /// <summary>
    /// Enabled by `Reset` so new content is laid out, then disabled by `SelectDefaultBoard` after a
    /// forced rebuild. While it is disabled, reordering the board siblings changes only draw order,
    /// not position.
    /// </summary>
    public VerticalLayoutGroup gridScript;
    public GameObject rightTopBoardObj;
    public GameObject rightTopConfirmBtnObj;
    public GameObject rightTopRewardObj;
    /// <summary>
    /// `ChangeToSelectedBoard` indexes elements 0 and 1, so this array and `rightBotSelectEffect`
    /// each need at least two entries.
    /// </summary>
    public GameObject[] rightTopSelectEffect;
    public Text rightTopTitleText;
    public Text rightTopHintText;

    public GameObject rightBotBoardObj;
    public GameObject rightBotConfirmBtnObj;
    public GameObject rightBotRewardObj;
    public GameObject[] rightBotSelectEffect;
    public Text rightBotTitleText;
    public Text rightBotHintText;

    /// <summary>
    /// The lower objects show the first dictionary entry, which belongs to the top board. The
    /// higher objects show the last entry, which belongs to the bottom board.
    /// </summary>
    public GameObject lowerRewardHintObj;
    public GameObject higherRewardHintObj;
    public RawImage lowerRewardRawImage;
    public RawImage higherRewardRawImage;

    public GameObject helpBtnObj;
    public GameObject charDetailInfoBtnObj;

    #endregion

    #region private

    private string eventId;
    /// <summary>
    /// Set by `SetDetailCharId` whenever a board is selected, and passed to the unit info panel by
    /// the character detail button.
    /// </summary>
    private string detailCharId;

    /// <summary>
    /// Holds every reward slot spawned for both boards, so `Reset` can return them all to the pool
    /// in one call.
    /// </summary>
    private List<GameObject> m_EventFirstPurchaseRewardList = new List<GameObject>();

    private readonly string EVENT_FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG = "EVENT_FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG";

    /// <summary>
    /// Compared by cast against the server's integer `receiving_status`, so the declared order
    /// fixes the values: HIDE is 0, WAIT_FOR_RECEIVE 1, GOTO_PURCHASE 2, RECEIVED 3.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS
    {
        HIDE,
        WAIT_FOR_RECEIVE,
        GOTO_PURCHASE,
        RECEIVED,
    }

    #endregion

    #region init

    void Awake()
    {
        RegisterBtnsEvent();
    }

    /// <summary>
    /// All six buttons get the same handler, which tells them apart by object identity. Assigning
    /// `onClick` replaces any earlier handler rather than adding one.
    /// </summary>
    void RegisterBtnsEvent()
    {
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
        EventListener.Get(charDetailInfoBtnObj).onClick = OnClickFunction;
        EventListener.Get(rightTopBoardObj).onClick = OnClickFunction;
        EventListener.Get(rightBotBoardObj).onClick = OnClickFunction;
        EventListener.Get(rightTopConfirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(rightBotConfirmBtnObj).onClick = OnClickFunction;
    }

    #endregion

    #region public

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == helpBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            // Help text comes from the first entry only. `First()` throws if the dictionary is
            // empty, and the popup opens only when the text passes `Utility.StringCheck`.
            string uid = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.First();

            if (Utility.StringCheck(GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(uid).help))
            {
                PanelManager.Instance.SetPopPanelInfo(
                    ENUM.PopPanelType.Information,
                    GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(uid).help
                );
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
        else if (clickedObj == charDetailInfoBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            // Opens the unit info for whichever board was selected last, because `detailCharId`
            // follows the selection.
            PanelManager.Instance.SetPanelInfo(
                ENUM.GamePanelType.PartyUnitInfo,
                ENUM.PanelType.Main,
                detailCharId
            );
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitInfo);
        }
        else if (clickedObj == rightTopBoardObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            ChangeToSelectedBoard(true);
        }
        else if (clickedObj == rightBotBoardObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            ChangeToSelectedBoard(false);
        }
        else if (clickedObj == rightTopConfirmBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            ClickConfirmBtn(true);
        }
        else if (clickedObj == rightBotConfirmBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            ClickConfirmBtn(false);
        }
    }

    public void Reset()
    {
        // Re-enabled here because `SelectDefaultBoard` disabled it on the previous open. Without
        // this, newly spawned reward slots would not be positioned.
        gridScript.enabled = true;

        lowerRewardHintObj.SetActive(false);
        higherRewardHintObj.SetActive(false);

        lowerRewardRawImage.texture = null;
        higherRewardRawImage.texture = null;

        // Confirm buttons stay hidden until `CheckInitIAP` runs its action, so they cannot be
        // pressed before product info is ready.
        rightTopConfirmBtnObj.SetActive(false);
        rightBotConfirmBtnObj.SetActive(false);

        PoolManager.Instance.DespawnList(EVENT_FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventFirstPurchaseRewardList);
    }

    /// <summary>
    /// Order matters. `Reset` despawns old slots before `RefreshUI` spawns new ones, otherwise
    /// slots pile up across opens. `CheckInitIAP` runs last, after `Reset` has hidden the buttons.
    /// </summary>
    public void Initial(params object[] data)
    {
        Reset();
        CalculateData(data);
        RefreshUI();
        CheckInitIAP();
    }

    #endregion

    #region private

    void CalculateData(params object[] data)
    {
        // Only element 1 is read as the event id, so `data` needs at least two elements.
        // `string.Empty` is the fallback passed to `LoadString`.
        eventId = Utility.LoadString(data[1], string.Empty);
    }

    void RefreshUI()
    {
        SetLeftBoard();
        SetRightTopBoard();
        SetRightBotBoard();
        SelectDefaultBoard();
    }

    /// <summary>
    /// Product ids for both tiers are sent when either tier is GOTO_PURCHASE. For example, top
    /// RECEIVED with bottom GOTO_PURCHASE still waits for the `InitIAPInfo` callback. If that
    /// callback never runs, the buttons stay hidden.
    /// </summary>
    void CheckInitIAP()
    {
        string uid1 = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.First();
        string uid2 = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.Last();

        UnityEngine.Events.UnityAction action = () =>
        {
            rightTopConfirmBtnObj.SetActive(true);
            rightBotConfirmBtnObj.SetActive(true);
        };

        if (GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(uid1).receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE
            || GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(uid2).receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE)
        {
            string[] productIdList = new string[]
            {
                GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(uid1).product_id,
                GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(uid2).product_id,
            };
            GameManager.Instance.InitIAPInfo(productIdList, delegate ()
            {
                action();
            });
        }
        else
        {
            action();
        }
    }

    /// <summary>
    /// Uses the first entry's `is_default`: true selects the top board, false the bottom one.
    /// </summary>
    void SelectDefaultBoard()
    {
        string uid = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.First();
        APIClass.Event_First_Reward_List.First_Activity_Data firstActivityData = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(uid);

        // The rebuild must happen before the layout group is disabled, so the boards keep the
        // positions computed with this open's content.
        LayoutRebuilder.ForceRebuildLayoutImmediate(gridScript.gameObject.GetComponent<RectTransform>());
        gridScript.enabled = false;

        ChangeToSelectedBoard(firstActivityData.is_default);
    }

    /// <summary>
    /// Loads both preview images and hint texts up front; `ChangeToSelectedBoard` then only toggles
    /// which pair is visible.
    /// </summary>
    void SetLeftBoard()
    {
        string firstUID = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.First();
        string secondUID = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.Last();

        //活動主圖
        AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(firstUID).img_url + "tw", lowerRewardRawImage);
        AssetBundleManager.Instance.LoadUI(GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(secondUID).img_url + "tw", higherRewardRawImage);

        Utility.GetComponent<Text>(lowerRewardHintObj, "Text").text = Localization.GetString(GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(firstUID).top_text);
        Utility.GetComponent<Text>(higherRewardHintObj, "Text").text = Localization.GetString(GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(secondUID).top_text);
    }

    /// <summary>
    /// The top board is always shown, unlike the bottom board, which can be hidden.
    /// </summary>
    void SetRightTopBoard()
    {
        string uid = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.First();
        APIClass.Event_First_Reward_List.First_Activity_Data firstActivityData = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(uid);

        rightTopBoardObj.SetActive(true);

        rightTopTitleText.text = Localization.GetString(firstActivityData.title_text);
        rightTopHintText.text = Localization.GetString(firstActivityData.description);

        //提領按鈕上的東西要變
        Utility.GetComponent<Text>(rightTopConfirmBtnObj, "Text").text = GetBtnString(firstActivityData.receiving_status);

        // A yellow button means "go purchase" and a red one any other status. A gray tint marks
        // RECEIVED, and the red dot appears only for WAIT_FOR_RECEIVE.
        string confirmBtnImageName = firstActivityData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE
            ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE
            : CONST.COMMON_BUTTON_RED_TYPE_ONE;
        Utility.GetComponent<Image>(rightTopConfirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(confirmBtnImageName);

        Color btnColor = firstActivityData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED
            ? Color.gray
            : Color.white;
        Utility.SetColor(rightTopConfirmBtnObj.transform, btnColor);

        rightTopConfirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(firstActivityData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

        //獎勵格子們
        CreateItems(uid, rightTopRewardObj);

    }

    /// <summary>
    /// Same filling steps as the top board, but for the last dictionary entry. When there is only
    /// one entry, both boards show the same data.
    /// </summary>
    void SetRightBotBoard()
    {
        string uid = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.Last();
        APIClass.Event_First_Reward_List.First_Activity_Data firstActivityData = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(uid);

        // A HIDE tier returns early, so its board gets no texts, button state or reward slots.
        if (firstActivityData.receiving_status == (int)BUTTON_RECEVIE_STATUS.HIDE)
        {
            rightBotBoardObj.SetActive(false);

            return;
        }

        rightBotBoardObj.SetActive(true);

        rightBotTitleText.text = Localization.GetString(firstActivityData.title_text);
        rightBotHintText.text = Localization.GetString(firstActivityData.description);

        //提領按鈕上的東西要變
        Utility.GetComponent<Text>(rightBotConfirmBtnObj, "Text").text = GetBtnString(firstActivityData.receiving_status);
        string confirmBtnImageName = firstActivityData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE
            ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE
            : CONST.COMMON_BUTTON_RED_TYPE_ONE;
        Utility.GetComponent<Image>(rightBotConfirmBtnObj, "Image").sprite = SpriteManager.Instance.LoadSprite(confirmBtnImageName);

        Color btnColor = firstActivityData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED
            ? Color.gray
            : Color.white;
        Utility.SetColor(rightBotConfirmBtnObj.transform, btnColor);

        rightBotConfirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(firstActivityData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

        CreateItems(uid, rightBotRewardObj);
    }

    /// <summary>
    /// HIDE, or any value outside the enum, returns an empty string.
    /// </summary>
    string GetBtnString(int btnReceivingStatus)
    {
        string str = string.Empty;

        switch ((BUTTON_RECEVIE_STATUS)btnReceivingStatus)
        {
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                str = Localization.GetString("005000026");
                break;
            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                str = Localization.GetString("041000125");
                break;
            case BUTTON_RECEVIE_STATUS.RECEIVED:
                str = Localization.GetString("005000042");
                break;
        }

        return str;
    }

    /// <summary>
    /// Spawns one pooled slot per reward into the given board and records it in the shared list. An
    /// empty `reward_list` spawns nothing.
    /// </summary>
    void CreateItems(string activityKey, GameObject targetRewardObj)
    {
        foreach (APIClass.Event_First_Reward_List.First_Activity_Data.Reward_List rewardData in GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(activityKey).reward_list)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(EVENT_FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG, targetRewardObj, m_EventFirstPurchaseRewardList);
            // Passing true also finds the component on an inactive child, since the pooled object
            // may still be inactive here.
            Item_OneSlot2 item_OneSlot2 = obj.GetComponentInChildren<Item_OneSlot2>(true);

            if (rewardData.reward_type == (int)ENUM.ItemOneSlotType.Item)
            {
                // Snack and Supply items use the overload that takes `reward_lv`. Other item types
                // skip the level, and non-item rewards also get no long-press detail.
                if (DataManager.Instance.GetItemType(rewardData.reward_id) == (int)ENUM.ItemType.Snack
                    || DataManager.Instance.GetItemType(rewardData.reward_id) == (int)ENUM.ItemType.Supply)
                {
                    item_OneSlot2.SetInfo(
                    rewardData.reward_id,
                    rewardData.quantity,
                    rewardData.reward_lv,
                    (ENUM.ItemOneSlotType)rewardData.reward_type,
                    null
                )
                .EnableLongPressShowItemDetail();
                }
                else
                {
                    item_OneSlot2.SetInfo(
                    rewardData.reward_id,
                    rewardData.quantity,
                    (ENUM.ItemOneSlotType)rewardData.reward_type,
                    null
                )
                .EnableLongPressShowItemDetail();
                }
            }
            else
            {
                item_OneSlot2.SetInfo(
                    rewardData.reward_id,
                    rewardData.quantity,
                    (ENUM.ItemOneSlotType)rewardData.reward_type,
                    null
                );
            }

            // Activated only after `SetInfo`, so the slot first appears already filled.
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// Public so it can be called both by the board clicks and by `SelectDefaultBoard`.
    /// </summary>
    public void ChangeToSelectedBoard(bool isRightTopBoard)
    {
        for (var i = 0; i < 2; i++)
        {
            rightTopSelectEffect[i].SetActive(isRightTopBoard);
            rightBotSelectEffect[i].SetActive(!isRightTopBoard);
        }

        if (isRightTopBoard)
        {
            // The selected board becomes the last sibling so it is drawn above the other. This
            // depends on the layout group being disabled.
            rightTopBoardObj.transform.SetAsLastSibling();
            rightBotBoardObj.transform.SetAsFirstSibling();
        }
        else
        {
            rightTopBoardObj.transform.SetAsFirstSibling();
            rightBotBoardObj.transform.SetAsLastSibling();
        }

        //切換圖
        lowerRewardRawImage.gameObject.SetActive(isRightTopBoard);
        lowerRewardHintObj.SetActive(isRightTopBoard);

        // Exactly one preview pair is visible: the lower one for the top board, the higher one for
        // the bottom board.
        higherRewardRawImage.gameObject.SetActive(!isRightTopBoard);
        higherRewardHintObj.SetActive(!isRightTopBoard);

        SetDetailCharId(isRightTopBoard);
    }

    /// <summary>
    /// Maps top to the first entry and bottom to the last, the same mapping the board setup uses.
    /// </summary>
    void SetDetailCharId(bool isRightTopBoard)
    {
        string uid;

        if (isRightTopBoard)
        {
            uid = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.First();
        }
        else
        {
            uid = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.Last();
        }

        detailCharId = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(uid).detail_char_id;
    }

    /// <summary>
    /// Only WAIT_FOR_RECEIVE and GOTO_PURCHASE act. RECEIVED and HIDE fall through the switch and
    /// do nothing.
    /// </summary>
    void ClickConfirmBtn(bool isRightTopConfirmBtn)
    {
        string firstUID = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.First();
        string secondUID = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.Last();

        string activityKey = isRightTopConfirmBtn ? firstUID : secondUID;
        APIClass.Event_First_Reward_List.First_Activity_Data firstActivityData = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(activityKey);

        switch ((BUTTON_RECEVIE_STATUS)firstActivityData.receiving_status)
        {
            //提出獎勵
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                {
                    GameAPI.Instance.Event_First_Transaction_Receive(eventId, activityKey, (isSuccess, errorCode, userData) =>
                    {
                        if (isSuccess)
                        {
                            // The cached status is updated before `CheckCloseFirstTab`, which
                            // reads it to decide whether both tiers are finished. If the call
                            // fails, nothing changes locally.
                            GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(activityKey).receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;

                            ShowCommonObtain();
                            CheckCloseFirstTab(isRightTopConfirmBtn);
                        }
                    });
                }
                break;

            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                {
                    string productSerialName = firstActivityData.product_serial_number;
                    string productID = firstActivityData.product_id;

                    GameManager.Instance.Purchase(
                        productSerialName,
                        productID,
                        delegate ()
                        {
                            // After a purchase, the tabs are rebuilt through `Event_Main` instead
                            // of updating this panel directly.
                            PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event,ENUM.PanelType.Main).ResetTabs(true);
                        }
                    );
                }
                break;
        }
    }

    /// <summary>
    /// Reads the most recent receive response cached by `GameAPI`, so it is only meaningful right
    /// after a successful `Event_First_Transaction_Receive`. For example, a response with three
    /// entries builds a three-element array for the obtain popup.
    /// </summary>
    void ShowCommonObtain()
    {
        CLASS.ItemInfo[] rewardItemList = new CLASS.ItemInfo[GameAPI.Instance.GetEvent_First_Transaction_Receive().receive_list.Length];

        for (int i = 0; i < GameAPI.Instance.GetEvent_First_Transaction_Receive().receive_list.Length; i++)
        {
            APIClass.Event_First_Transaction_Receive.Receive_List receiveData = GameAPI.Instance.GetEvent_First_Transaction_Receive().receive_list[i];

            rewardItemList[i] = new CLASS.ItemInfo(receiveData.reward_id, (ENUM.ItemOneSlotType)receiveData.reward_type, receiveData.quantity, receiveData.reward_lv);
        }

        GameManager.Instance.ShowCommonObtain(rewardItemList, true);
    }

    /// <summary>
    /// The event is finished when the other tier is no longer claimable. Claiming the top tier
    /// counts the bottom as done if it is RECEIVED or HIDE. Claiming the bottom tier checks only
    /// that the top is RECEIVED. For example, top claimed with bottom HIDE counts as finished.
    /// </summary>
    void CheckCloseFirstTab(bool isRightTopConfirmBtn)
    {
        bool isEventFinished = false;
        string firstUID = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.First();
        string secondUID = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.Last();

        string activityKey = isRightTopConfirmBtn ? firstUID : secondUID;
        APIClass.Event_First_Reward_List.First_Activity_Data firstActivityData = GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(activityKey);

        if (isRightTopConfirmBtn)
        {
            if (GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(secondUID).receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED
                || GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(secondUID).receiving_status == (int)BUTTON_RECEVIE_STATUS.HIDE)
            {
                isEventFinished = true;
            }
        }
        else
        {
            if (GameAPI.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(firstUID).receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED)
            {
                isEventFinished = true;
            }
        }

        if (isEventFinished)
        {
            // The panel is removed before the sync request, so the tab reset in the callback runs
            // without it.
            PanelManager.Instance.RemovePastPanel(ENUM.GamePanelType.FirstPurchase);
            //同步event的狀態
            GameAPI.Instance.Event_First_Transaction((isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event,ENUM.PanelType.Main).ResetTabs(true);
                }
                else
                {
                    // On failure, the cached `received_status` is set locally, and the tabs are
                    // reset with false and the event id instead of true.
                    GameAPI.Instance.GetEvent_First_Transaction().received_status = 2;
                    PanelManager.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event,ENUM.PanelType.Main).ResetTabs(false, eventId);
                }
            });
        }
        else
        {
            // Not finished, so only the clicked button is refreshed. Its text comes from the
            // status just set to RECEIVED, it is tinted gray and its red dot is hidden. The sprite
            // is left alone because a WAIT_FOR_RECEIVE button already uses the red one.
            if (isRightTopConfirmBtn)
            {
                Utility.GetComponent<Text>(rightTopConfirmBtnObj, "Text").text = GetBtnString(firstActivityData.receiving_status);
                Utility.SetColor(rightTopConfirmBtnObj.transform, Color.gray);
                rightTopConfirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            }
            else
            {
                Utility.GetComponent<Text>(rightBotConfirmBtnObj, "Text").text = GetBtnString(firstActivityData.receiving_status);
                Utility.SetColor(rightBotConfirmBtnObj.transform, Color.gray);
                rightBotConfirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            }
        }
    }

    #endregion
}
