/*
 * Shows one exchange entry of an event: the items the player pays on the left, the items received
 * on the right, the remaining exchange count, and buttons for exchanging once or ten times.
 * SetInfo stores the event and store key, builds an ExchangeInfo snapshot from the cached exchange
 * list and the player's data, spawns pooled item slots for both sides and lets RefreshUI pick
 * which buttons, hints and effect are visible. A click is checked against that snapshot before
 * SentReceiveApi asks the server. On success it deducts spent items locally, raises the cached buy
 * count, rebuilds the snapshot, refreshes the parent list and shows the rewards. SetInfo only adds
 * item slots, so Reset has to return them to the pool before a reused slot is set up again.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using ElneRo;

public class Event_ItemExchange_OneSlot : MonoBehaviour, ElneRo.IReset {

    // 物件
    public GameObject lvLimitObj;
    public GameObject exchangeOneTimeBtnObj;
    public GameObject exchangeTenTimeBtnObj;
    public GameObject exchangeCompletedObj;
    /// <summary>
    /// Turned on only when the player can afford at least one exchange.
    /// </summary>
    public GameObject effectObj;
    public Text remainingTimeText;
    public GameObject leftEventItemExchangeObj;
    public GameObject rightEventItemExchangeObj;


    // 變數
    ENUM.EVENT_TYPE eventType;
    string eventId;
    string storeKey;
    /// <summary>
    /// Holds values computed when it was built and does not track later changes, so it is rebuilt
    /// after a successful exchange or when RefreshUI is called with reGetData true.
    /// </summary>
    ExchangeInfo exchangeInfo;
    /// <summary>
    /// Parent list that is told to refresh after an exchange; when it is null, that refresh is
    /// skipped.
    /// </summary>
    Event_ItemExchange eventItemExchangeScript;

    // 記錄item
    List<GameObject> m_eventItemExchangeObjList = new List<GameObject>();
    /// <summary>
    /// Left and right item slots share this pool tag and one list, so a single DespawnList call in
    /// Reset clears both sides.
    /// </summary>
    readonly string EVENT_ITEM_OBJECT_TAG = "EVENT_ITEM_OBJECT_TAG";


    void Awake()
    {
        // Both buttons get the same handler, which tells them apart by the object passed in.
        RegisterBtnsEvent();
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(exchangeOneTimeBtnObj).onClick = OnClickFunction;
        EventListener.Get(exchangeTenTimeBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// These guards use the same conditions that RefreshUI uses to gray the buttons, so a gray
    /// button stays visible but its clicks are dropped here. For example, with remainingTimes 7 and
    /// enough items for ten, the ten-times click still returns at the check below because 7 &lt;
    /// 10.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        // 沒有達到lv限制 或是剩餘數量=0 直接回傳
        if (exchangeInfo.isReachedLvLimit == false || exchangeInfo.remainingTimes == 0)
            return;

        // 兌換一次
        if (clickedObj == exchangeOneTimeBtnObj)
        {
            if (exchangeInfo.isEnoughOneTimeExchange == false)
                return;

            // 播音效
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // The count is sent to the server and also multiplies the deductions and reward
            // quantities in the success callback.
            SentReceiveApi(1);
        }
        // 兌換十次
        else if (clickedObj == exchangeTenTimeBtnObj)
        {
            if (exchangeInfo.isEnoughTenTimeExchange == false || exchangeInfo.remainingTimes < 10)
                return;

            // 播音效
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            SentReceiveApi(10);
        }
    }

    /// <summary>
    /// Local state changes only inside the success branch; if the request fails, the snapshot, buy
    /// count and buttons stay as they were.
    /// </summary>
    void SentReceiveApi(int count)
    {
        // 播音效
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

        MonoBehaviourSingleton<GameAPI>.Instance.Event_Exchange_Receive(eventId, storeKey, count, (isSuccess, errorCode, userData) =>
        {
            // The cached buy count is raised before exchangeInfo is rebuilt because ExchangeInfo
            // computes remainingTimes as limited_count minus buy_count from that same cache;
            // reversing the order would leave the old remaining count on screen.
            if (isSuccess == true)
            {
                // 要記錄獎勵
                CLASS.ItemInfo[] receiveItemInfoArray = new CLASS.ItemInfo[exchangeInfo.rightItemArray.Length];


                // 兌換前要先扣除
                foreach (APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List rewardData in exchangeInfo.leftItemArray)
                {
                    // Only inventory items are deducted here; currency costs are not adjusted
                    // locally in this callback. For example, a cost of 5 exchanged 10 times
                    // deducts 50.
                    if (rewardData.reward.reward_type == ENUM.ItemOneSlotType.Item.GetHashCode())
                    {
                        MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(rewardData.reward.reward_id, rewardData.reward.quantity * count);
                    }
                }

                

                // 把兌換後的內容存到獎勵紀錄
                for (int i = 0, max = exchangeInfo.rightItemArray.Length; i < max; ++i)
                {
                    // Each reward entry maps to the same index in receiveItemInfoArray, so the
                    // popup lists rewards in rightItemArray order.
                    APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List.Reward rewardData = exchangeInfo.rightItemArray[i].reward;

                    // Quantity is scaled by the exchange count: a reward of 2 exchanged 10 times
                    // is shown as 20.
                    receiveItemInfoArray[i] = new CLASS.ItemInfo(rewardData.reward_id, (ENUM.ItemOneSlotType)rewardData.reward_type, rewardData.quantity * count, rewardData.reward_lv);
                }

                // 增加當前購買次數
                MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_reward_list.GetData(storeKey).buy_count += count;

                // 更新隱藏的tab紅點
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main).RefreshTabRedPoint(eventType, eventId);

                // 重新產生資料
                exchangeInfo = new ExchangeInfo(storeKey);

                // 更新上一層的ui
                if (eventItemExchangeScript != null)
                {
                    // By this point the buy count and the snapshot are both updated, so the parent
                    // sees the new remaining count.
                    eventItemExchangeScript.RefreshOneSlotUI();
                }

                // 跳出下方獎勵框
                MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain
                    (receiveItemInfoArray, true);

            }
        });
    }

    /// <summary>
    /// Each cost entry becomes one pooled Item_OneSlot2 under leftEventItemExchangeObj, showing the
    /// per-exchange quantity rather than a multiplied one.
    /// </summary>
    void CreateLeftItems()
    {
        // 在左邊生成兌換的東西們
        foreach (APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List rewardData in exchangeInfo.leftItemArray)
        {
            // Adding the spawned object to m_eventItemExchangeObjList is what lets Reset return it
            // to the pool later.
            GameObject itemOneSlotObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ITEM_OBJECT_TAG,
                leftEventItemExchangeObj, m_eventItemExchangeObjList);

            Item_OneSlot2 item = itemOneSlotObj.GetComponent<Item_OneSlot2>();
            item.SetInfo(rewardData.reward.reward_id, rewardData.reward.quantity, (ENUM.ItemOneSlotType)rewardData.reward.reward_type).EnableLongPressShowItemDetail();

            itemOneSlotObj.SetActive(true);
        }
    }

    /// <summary>
    /// Builds the right side the same way from rightItemArray, into the same tracking list.
    /// </summary>
    void CreateRightItems()
    {
        // 在右邊生成可以兌換的東西們
        foreach(APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List rewardData in exchangeInfo.rightItemArray)
        {
            GameObject itemOneSlotObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ITEM_OBJECT_TAG,
                rightEventItemExchangeObj, m_eventItemExchangeObjList);

            Item_OneSlot2 item = itemOneSlotObj.GetComponent<Item_OneSlot2>();
            item.SetInfo(rewardData.reward.reward_id, rewardData.reward.quantity, (ENUM.ItemOneSlotType)rewardData.reward.reward_type).EnableLongPressShowItemDetail();

            itemOneSlotObj.SetActive(true);
        }
    }

    /// <summary>
    /// Fields and exchangeInfo must be assigned before the Create calls, because both read
    /// exchangeInfo's item arrays.
    /// </summary>
    public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _storeKey, Event_ItemExchange _eventItemExchangeScript)
    {
        eventType = _eventType;
        eventId = _eventId;
        storeKey = _storeKey;
        exchangeInfo = new ExchangeInfo(storeKey);
        eventItemExchangeScript = _eventItemExchangeScript;

        // 生成左右的東西
        CreateLeftItems();
        CreateRightItems();

        RefreshUI();
    }

    public void Reset()
    {
        // 刪除道具們
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ITEM_OBJECT_TAG, m_eventItemExchangeObjList);
    }

    /// <summary>
    /// When reGetData is false, the existing snapshot is reused, which is the one from SetInfo or
    /// from the last successful exchange.
    /// </summary>
    public void RefreshUI(bool reGetData = false)
    {
        // 重新拿資料
        if (reGetData)
            exchangeInfo = new ExchangeInfo(storeKey);
        // 先把所有activeObj設為false
        {
            // Everything is hidden first so each branch below only switches on what its state
            // needs, and nothing left over from a previous state stays visible.
            lvLimitObj.SetActive(false);
            exchangeOneTimeBtnObj.SetActive(false);
            exchangeTenTimeBtnObj.SetActive(false);
            exchangeCompletedObj.SetActive(false);
            effectObj.SetActive(false);
        }

        // 剩餘數量
        remainingTimeText.text = string.Format(Localization.GetString("041000002"), exchangeInfo.remainingTimes, exchangeInfo.maxTimes);

        // There are three states. If the level is not reached, the hint and both buttons show. If
        // the level is reached with 0 remaining, only the completed marker shows. Otherwise both
        // buttons show, colored by affordability.
        if (exchangeInfo.isReachedLvLimit == true)
        {
            // 兌換完畢
            if (exchangeInfo.remainingTimes == 0)
            {
                exchangeCompletedObj.SetActive(true);
            }
            else
            {
                // 還有剩餘數量，顯示兌換按鈕
                exchangeOneTimeBtnObj.SetActive(true);
                exchangeTenTimeBtnObj.SetActive(true);

                // 顏色
                Color oneBtnColor;
                if (exchangeInfo.isEnoughOneTimeExchange == true)
                    oneBtnColor = Color.white;
                else
                    oneBtnColor = Color.gray;
                Utility.SetColor(exchangeOneTimeBtnObj.transform, oneBtnColor);

                Color tenBtnColor;
                // The ten-times button is white only if the items cover ten exchanges and at least
                // ten remain; with 9 remaining it stays gray even when the items would be enough.
                if (exchangeInfo.isEnoughTenTimeExchange == true && exchangeInfo.remainingTimes >= 10)
                    tenBtnColor = Color.white;
                else
                    tenBtnColor = Color.gray;

                Utility.SetColor(exchangeTenTimeBtnObj.transform, tenBtnColor);

                // The effect follows one-time affordability only, regardless of the ten-times
                // state.
                if (exchangeInfo.isEnoughOneTimeExchange == true)
                    effectObj.SetActive(true);

            }

        }
        else
        {
            // 等級限制
            Utility.GetComponent<Text>(lvLimitObj, "Hint/Text").text = string.Format(Localization.GetString("041000003"),
                    exchangeInfo.lvLimit);

            // 兌換&兌換十次也要跳出來，不然兌換完切回來會沒顯示
            exchangeOneTimeBtnObj.SetActive(true);
            // The buttons are shown in this state, but OnClickFunction ignores their clicks while
            // isReachedLvLimit is false.
            exchangeTenTimeBtnObj.SetActive(true);
            lvLimitObj.SetActive(true);
        }

    }

    /// <summary>
    /// Snapshot of one exchange entry, taken from the cached exchange list and the player's level
    /// and holdings at the moment it is constructed.
    /// </summary>
    class ExchangeInfo
    {
        // 剩餘兌換量
        public int remainingTimes;
        public int maxTimes;

        // lv 限制
        public int lvLimit;
        public bool isReachedLvLimit;

        // 左邊兌換陣列
        public APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List[] leftItemArray;

        // 右邊兌換陣列
        public APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List[] rightItemArray;

        // banner
        public string bannerText;

        /// <summary>
        /// Comes from the activity-wide image URL, so every entry of the same activity gets the
        /// same value.
        /// </summary>
        public string bannerUrl;           // URL

        // 結束時間
        public int endAt;

        // 原始項目是否足夠兌換
        public bool isEnoughOneTimeExchange;
        public bool isEnoughTenTimeExchange;

        /// <summary>
        /// storeKey selects the entry in the cached exchange list.
        /// </summary>
        public ExchangeInfo(string storeKey)
        {
            APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List rewardListData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_reward_list.GetData(storeKey);

            // Example: limited_count 20 and buy_count 13 give remainingTimes 7 against maxTimes
            // 20.
            remainingTimes = rewardListData.limited_count - rewardListData.buy_count;
            maxTimes = rewardListData.limited_count;

            lvLimit = rewardListData.limit_lv;

            isReachedLvLimit = (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= lvLimit);

            leftItemArray = rewardListData.original_reward_list;

            rightItemArray = rewardListData.exchange_reward_list;

            bannerUrl = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_img_url;

            endAt = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_end_at;

            // Both flags start true and can only be cleared by a cost entry the player cannot
            // cover.
            bool tempEnoughOneTimeAward = true;
            bool tempEnoughTenTimeAward = true;

            foreach (APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List rewardData in leftItemArray)
            {
                int playerTotalAmount = 0;

                // Only Currency and Item costs look up a holding; any other reward_type leaves
                // playerTotalAmount at 0, so it counts as unaffordable whenever its quantity is
                // above 0.
                switch ((ENUM.ItemOneSlotType)rewardData.reward.reward_type)
                {
                    case ENUM.ItemOneSlotType.Currency:
                        // Quartz uses DataManager's total, while every other currency is read from
                        // user_data by the name of its Currency enum value.
                        if((ENUM.Currency)Utility.LoadInt(rewardData.reward.reward_id) == ENUM.Currency.quartz)
                        {
                            playerTotalAmount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
                        }
                        else
                        {
                            playerTotalAmount = Utility.GetValue<int>(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data, ((ENUM.Currency)Utility.LoadInt(rewardData.reward.reward_id)).ToString());
                        }
                        break;
                    case ENUM.ItemOneSlotType.Item:
                        playerTotalAmount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(rewardData.reward.reward_id);
                        break;
                }

                // Example: holding 30 against a cost of 5 passes the one-time check, but since 30
                // < 50 the ten-times flag is cleared.
                if (playerTotalAmount < rewardData.reward.quantity)
                {
                    // 代表原始項目一次也不足
                    tempEnoughOneTimeAward = false;
                    tempEnoughTenTimeAward = false;
                }
                else if (playerTotalAmount < rewardData.reward.quantity * 10)
                {
                    tempEnoughTenTimeAward = false;
                }

                // 原始項目一次就都不夠了，不用判斷下一個項目
                if (tempEnoughOneTimeAward == false)
                    break;
            }

            // Once the one-time flag is cleared, no later entry can set it back, so the loop stops
            // at the first cost entry that cannot cover one exchange.
            isEnoughOneTimeExchange = tempEnoughOneTimeAward;
            isEnoughTenTimeExchange = tempEnoughTenTimeAward;
        }
    }
}
