/*
 * Shows one purchasable bundle in the time-limited shop: its rewards, original and current quartz
 * price, remaining stock and a buy button. SetInfo stores the event id and activity key and builds
 * the slot once. RefreshUI then updates the stock text, button look and can-buy effects from the
 * entry, which is looked up again in GameAPI's sale list. A click buys the last remaining unit
 * directly through Event_Shop_Sale_Receive; when more stock remains, it opens the large-quantity
 * buy popup with the most the player can afford.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using CLASS;
using APIClass;
using ENUM;

public class Event_TimeLimitShop_OneSlot : MonoBehaviour
{
    public GameObject confirmBtnObj;
    public GameObject[] canBuyEffectObjArray;
    public Text titleText;
    public Text orignPriceText;
    public Text buyOnceQuartzCostText;
    public GameObject eventTimeLimitShopRewardObj;

    string eventId;
    string activityKey;

    /// <summary>
    /// The button position captured on the first refresh, used to restore the button or to lower it
    /// by 12 units when the bundle is sold out.
    /// </summary>
    Vector3 confirmBtnBaselocalPosition;

    APIClass.Event_Get_Shop_Sale_List.Shop_Activity_Data.Activity_Reward_List timeLimitShopData
    {
        get
        {
            return GameAPI.Instance.GetEvent_Get_Shop_Sale_List().shop_activity_data.activity_reward_list.GetData(activityKey);
        }
    }
    /// <summary>
    /// Read from DataManager on each access, so every check uses the player's current total.
    /// </summary>
    int playerQuartz
    {
        get
        {
            return DataManager.Instance.GetPlayerTotalQuartz();
        }
    }

    Event_TimeLimitShop eventTimeLimitShopScript;

    List<GameObject> m_EventTimeLimitShopRewardList = new List<GameObject>();

    private readonly string EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG = "EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG";

    private void Awake()
    {
        RegisterBtnsEvent();

        SetUILocalizationLabel();
    }

    void SetUILocalizationLabel()
    {
        // This label is shown only when the bundle is sold out, so it is set once here.
        confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("001000005");
    }

    #region UIControl
    void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            // Apart from the click sound, a sold-out entry ignores clicks.
            if (timeLimitShopData.buy_count >= timeLimitShopData.limited_count)
                return;
            if (playerQuartz >= timeLimitShopData.amount)
            {
                // With exactly one unit left there is no quantity to choose, so a single unit is
                // bought directly.
                if (timeLimitShopData.limited_count - timeLimitShopData.buy_count == 1)
                {
                    GameAPI.Instance.Event_Shop_Sale_Receive(eventId, activityKey, 1, (isSuccess, errorCode, userdata) =>
                    {
                        if (isSuccess)
                        {
                            ItemInfo[] result = new ItemInfo[GameAPI.Instance.GetEvent_Shop_Sale_Receive().receive_list.Length];
                            for (int i = 0; i < GameAPI.Instance.GetEvent_Shop_Sale_Receive().receive_list.Length; ++i)
                            {
                                APIClass.Event_Shop_Sale_Receive.Receive_List receiveUnit = GameAPI.Instance.GetEvent_Shop_Sale_Receive().receive_list[i];
                                result[i] = new ItemInfo(receiveUnit.reward_id, (ItemOneSlotType)receiveUnit.reward_type, receiveUnit.quantity, receiveUnit.reward_lv);
                            }
                            // buy_count is raised on success before RefreshUI, which redraws the
                            // stock and may switch the slot to the sold-out look.
                            timeLimitShopData.buy_count++;
                            RefreshUI();
                            GameManager.Instance.ShowCommonObtain(result);
                        }
                    });
                }
                else
                {
                    // The popup maximum is the smaller of affordable units, found by integer
                    // division, and remaining stock. For example, with 4 units left at 60 quartz
                    // each, 250 quartz gives min(4, 4) = 4, while 130 quartz gives min(2, 4) = 2.
                    int maxPurchasable = playerQuartz / timeLimitShopData.amount > timeLimitShopData.limited_count - timeLimitShopData.buy_count ? timeLimitShopData.limited_count - timeLimitShopData.buy_count : playerQuartz / timeLimitShopData.amount;//=playerCanBuyMaxCount
                    PanelManager.Instance.SetPopPanelInfo(PopPanelType.LargeQuantityBuy, eventId, activityKey, gameObject.GetComponent<Event_TimeLimitShop_OneSlot>(), maxPurchasable);
                    PanelManager.Instance.ShowPopPanel(PopPanelType.LargeQuantityBuy);
                }
            }
            else
            {
                // Not having enough quartz for even one unit shows the shared shortage message
                // with its go-to-buy option.
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);//Reminder //Quartz Insufficient
            }
        }
    }
    #endregion

    public void Reset()
    {
        PoolManager.Instance.DespawnList(EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG, m_EventTimeLimitShopRewardList);
    }

    public void SetInfo(EVENT_TYPE _eventType, string _eventId, string _activityKey)
    {
        eventId = _eventId;
        activityKey = _activityKey;
        RefreshUI(true);
    }

    public void RefreshUI(bool firstTime = false)
    {
        // Only the first refresh spawns the rewards, records the button's base position and sets
        // the fixed price texts.
        if (firstTime)
        {
            CreateRewardItemAndSetInfo();
            confirmBtnBaselocalPosition = confirmBtnObj.transform.localPosition;
            orignPriceText.text = string.Format(Localization.GetString("041000033"), timeLimitShopData.original_amount);
            buyOnceQuartzCostText.text = timeLimitShopData.amount.ToString();
        }
        // The title shows remaining stock over the total; for example, a limit of 5 with 2 bought
        // reads (3/5).
        titleText.text = timeLimitShopData.name + string.Format("({0}/{1})", timeLimitShopData.limited_count - timeLimitShopData.buy_count, timeLimitShopData.limited_count);
        // A sold-out bundle hides the original price and the quartz icon and shows the text label
        // instead.
        orignPriceText.transform.parent.gameObject.SetActive(timeLimitShopData.buy_count < timeLimitShopData.limited_count);
        confirmBtnObj.transform.Find("Text").gameObject.SetActive(timeLimitShopData.buy_count >= timeLimitShopData.limited_count);
        confirmBtnObj.transform.Find("Quartz").gameObject.SetActive(timeLimitShopData.buy_count < timeLimitShopData.limited_count);
        // The red point and the can-buy effects need both remaining stock and enough quartz for
        // one unit.
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(timeLimitShopData.buy_count < timeLimitShopData.limited_count && playerQuartz >= timeLimitShopData.amount);
        OpenCanBuyEffect(timeLimitShopData.buy_count < timeLimitShopData.limited_count && playerQuartz >= timeLimitShopData.amount);
        Vector3 targetPosition = confirmBtnBaselocalPosition;
        if (timeLimitShopData.buy_count >= timeLimitShopData.limited_count)
        {
            // The button is lowered from the base position rather than its current one, so
            // repeated refreshes do not keep moving it down.
            targetPosition.y -= 12;
            confirmBtnObj.transform.localPosition = targetPosition;
            confirmBtnObj.transform.SetColor(Color.gray);
        }
        else
        {
            confirmBtnObj.transform.localPosition = targetPosition;
            confirmBtnObj.transform.SetColor(Color.white);
        }
    }

    private void CreateRewardItemAndSetInfo()
    {
        // Previous rewards are despawned first, so a reused slot does not keep old items.
        PoolManager.Instance.DespawnList(EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG, m_EventTimeLimitShopRewardList);
        foreach (APIClass.Event_Get_Shop_Sale_List.Shop_Activity_Data.Activity_Reward_List.Reward_List rewardItem in timeLimitShopData.reward_list)
        {
            GameObject spawnObject = PoolManager.Instance.SpawnInList(EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG, eventTimeLimitShopRewardObj, m_EventTimeLimitShopRewardList);
            Item_OneSlot2 item_OneSlotScript = spawnObject.GetComponentInChildren<Item_OneSlot2>(true);
            // Only item rewards get a long-press detail view, and enhance items and upgrade
            // materials also pass reward_lv.
            if (rewardItem.reward_type == (int)ItemOneSlotType.ITEM)
            {
                if (DataManager.Instance.GetItemType(rewardItem.reward_id) == ItemCategoryDetailType.ENHCANCE_ITEM || DataManager.Instance.GetItemType(rewardItem.reward_id) == ItemCategoryDetailType.MATERIAL_UPGRADE_SAOLPIT)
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
    void OpenCanBuyEffect(bool open)
    {
        foreach (var effectObj in canBuyEffectObjArray)
        {
            effectObj.SetActive(open);
        }
    }
}
