/*
 * Popup for buying several units of one discounted shop package at once. The opener calls SetInfo
 * with the event id, the package's activityKey, its own list slot and a maximum count, and SetInfo
 * builds the UI. The buttons and the slider all funnel into UpdateBuyCount, which keeps buyCount,
 * the labels, the cost and the slider position in step. On a successful purchase, it closes
 * itself, adds to the package's buy_count and asks the opener's slot to refresh.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using ElneRo;

public class Popup_LargeQuantityBuy : GamePanel
{

    #region Variables

    // -------------------- UI --------------------
    public GameObject closeBtnObj;      //關閉按鈕

    public Text titleText;              //界面標題文字

    public Text giftPackageTitleText;   //禮包名稱文字

    public GameObject itemObj;          //禮包獎品物件

    public GameObject minBtnObj;        //鈕 - 購買最小數量
    public Text minText;                //字樣

    public GameObject decBtnObj;        //按鈕 - 減少數量

    public Text buyCountTitleText;      //<購買數量>字樣
    public Text buyCountText;           //購買數量文字

    public GameObject addBtnObj;        //按鈕 - 增加數量

    public GameObject maxBtnObj;        //鈕 - 購買最大數量
    public Text maxText;                //字樣

    public Slider buySlider;            //滑桿

                                       
    public Text quartzCostTitleText;    //<價格>字樣
    public Text quartzCostAmountText;   //價格數字

    public GameObject confirmBtnObj;    //按鈕 - 購買

    //-------------------------------- 變數 ----------------------------------
    int      buyCount;              //購買數量
    string   eventId;               //時限商城活動的ID
    string   activityKey;        //優惠商品順序
    /// <summary>
    /// Slot from the opening list, kept so its RefreshUI(false) can be called after a purchase
    /// changes buy_count.
    /// </summary>
    Event_TimeLimitShop_OneSlot eventTimeLimitShopOneSlotScript; //回傳時限商場的OneSlotScipt   
    /// <summary>
    /// Upper bound for the slider and for the add and max buttons, taken from _data[3].
    /// </summary>
    int      maxCount;              //最大購買數量
    #endregion

    #region 變數取得

    /// <summary> 取得折扣禮包資料 </summary>
    APIClass.Event_Get_Shop_Sale_List.Shop_Activity_Data.Activity_Reward_List timeLimitShopData
    {
       // Looked up again on every access by activityKey, so writes such as buy_count += go to the
       // object stored in GameAPI's shop list.
       get{ return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Shop_Sale_List().shop_activity_data.activity_reward_list.GetData(activityKey); }
    }
    #endregion

    #region Unity基礎
    void Awake(){
        // =========================================== 初始化 ============================================
        // 註冊按鈕事件
        RegisterBtnsEvent();

        // 設定 UI 文字
        SetUILocalizationLabel();
    }

    #region 對象池
    readonly string LARGE_QUANTITY_BUY_ITEM_OBJECT_TAG = "LARGE_QUANTITY_BUY_ITEM_OBJECT_TAG";
    List<GameObject> m_LargeQuantityBuyItemList = new List<GameObject>();
    #endregion
    #endregion

    #region 讀取資料 
    /// <summary>
    /// ***** 關於時限商場類型 *****
    /// ***** 關於 Popup_LargeQuantityBuy.SetInfo 是幹嘛?
    /// 1. 保存原本界面的 OneSlot, 購買後用來刷新
    /// 2. 用來判斷購買上限
    /// 3. 用來取得 <優惠禮包> 資料
    /// </summary>
    /// <param name="_data">[0]時限商城ID [1]activityKey [2]原本界面時限商店的OneSlot [3]購買最大上限</param>
    public override void SetInfo(params object[] _data) {
       // Order is fixed by the opener: [0] event id, [1] activityKey, [2] slot script, [3] max
       // count. The cast on [2] throws if that entry is another type.
       eventId                     = Utility.LoadString(_data[0], string.Empty);
       activityKey           = Utility.LoadString(_data[1], string.Empty);
       eventTimeLimitShopOneSlotScript = (Event_TimeLimitShop_OneSlot)_data[2];
       maxCount                    = Utility.LoadInt(_data[3], 0);

       // 更新畫面
       RefreshUI();
    }
    #endregion

    #region 清理

    /// <summary> panel out 的時候做的事情 </summary>
    protected override void OnOut()
    {
       // Only the pooled reward slots are cleared. buyCount and the other fields keep their values
       // until the next SetInfo.
       Reset();
    }
    #endregion

    #region 註冊UI按鈕/事件/清理
    /// <summary> 註冊 UI 按鈕事件 </summary>
    private void RegisterBtnsEvent(){
        EventListener.Get(closeBtnObj).onClick   = OnClickFunction;  // 關閉按鈕
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;  // 按鈕 - 購買
        EventListener.Get(addBtnObj).onClick     = OnClickFunction;  // 按鈕 - 增加數量
        EventListener.Get(decBtnObj).onClick     = OnClickFunction;  // 按鈕 - 減少數量
        EventListener.Get(maxBtnObj).onClick     = OnClickFunction;  // 鈕   - 購買最大數量
        EventListener.Get(minBtnObj).onClick     = OnClickFunction;  // 鈕   - 購買最小數量

        // 監聽滑桿值改變
        buySlider.onValueChanged.AddListener((a) =>{
           // The slider value's float is ignored here; ChangeScrollPos reads buySlider.value
           // itself.
           ChangeScrollPos();
        });
    }

    /// <summary> 值改變事件 </summary>
    public void ChangeScrollPos(){
        // The float is truncated, for example 3.7 becomes 3. UpdateBuyCount sets the slider back
        // to that value, which fires onValueChanged once more. That second pass yields the same
        // integer and does not change the value again, so the chain stops.
        UpdateBuyCount((int)buySlider.value);
    }



    /// <summary> 根據點擊的按鈕做動作 </summary>
    /// <param name="clickedObj">被點擊的按鈕</param>
    public void OnClickFunction(GameObject clickedObj) {
        #region 離開界面
        if (clickedObj == closeBtnObj) {
           MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
           MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.LargeQuantityBuy);
           return;
        }
        #endregion

        #region 購買
        if(clickedObj == confirmBtnObj) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // 打 API 通知伺服器購買
            MonoBehaviourSingleton<GameAPI>.Instance.Event_Shop_Sale_Receive(eventId, activityKey, buyCount, (isSuccess, errorCode, userData) => {
                // On failure nothing changes; the popup stays open with the same count.
                if(isSuccess) {
                    // 取道具 -> 轉型
                    CLASS.ItemInfo[] rewards = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Shop_Sale_Receive().receive_list.Length];

                    // Each receive_list entry becomes a CLASS.ItemInfo at the same index, for
                    // ShowCommonObtain.
                    for(int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Shop_Sale_Receive().receive_list.Length; i++) {
                        APIClass.Event_Shop_Sale_Receive.Receive_List r = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Shop_Sale_Receive().receive_list[i];
                        rewards[i] = new CLASS.ItemInfo(r.reward_id, (ENUM.ItemOneSlotType)r.reward_type, r.quantity, r.reward_lv);
                    }

                    // 購買最大上限界面關閉
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.LargeQuantityBuy);

                    // 前一個界面的 購買數量增加
                    timeLimitShopData.buy_count += buyCount;

                    // 更新 商店時限界面
                    eventTimeLimitShopOneSlotScript.RefreshUI(false);

                    // 顯示獲得東西
                    MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(rewards);
                }
            });
            // Returns before the count handling below, because this click is not a count change.
            return;
        }
        #endregion

        #region 數量管理
        // 按鈕 - 增加數量
        if (clickedObj == addBtnObj) {
           MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
           // Increments before the call, so buyCount already holds the new value. UpdateBuyCount
           // then turns off raycastTarget on the add button's Bg_Image once count reaches
           // maxCount.
           UpdateBuyCount(++buyCount);
           return;
        }

        // 按鈕 - 減少數量
        if (clickedObj == decBtnObj) {
           MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
           // Counterpart of the add button. raycastTarget on Bg_Image is turned off once count
           // reaches 1.
           UpdateBuyCount(--buyCount);
           return;
        }

        // 按鈕 - 購買最大數量
        if (clickedObj == maxBtnObj) {
           MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
           // Jumps straight to maxCount; the slider and the labels follow inside UpdateBuyCount.
           UpdateBuyCount(maxCount);
           return;
        }

        // 把手 - 購買最小數量
        if (clickedObj == minBtnObj) {
           MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
           // Minimum is 1, matching buySlider.minValue set in RefreshUI.
           UpdateBuyCount(1);
           return;
        }
        #endregion
    }
    #endregion

    #region UI 內容更新

    /// <summary> 多國語系文字設定 </summary>
    void SetUILocalizationLabel(){
        // ================================ 靜態文字 ================================
        titleText.text         = Localization.GetString("041000034");  // 標題 -> 數量較多時購買優惠禮包
        buyCountTitleText.text = Localization.GetString("041000035");  // 購買數量 
        quartzCostTitleText.text = Localization.GetString("001000055");// 記得文字是花費鑽石數
        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("016000007");// 確認文字
        minText.text           = Localization.GetString("020000023");  // 最小文字
        maxText.text           = Localization.GetString("020000024");  // 最大文字
    }

    /// <summary> 設定所有 UI 資訊 提供自己用 </summary>
    void RefreshUI() {
        // 購買清單
        CreateRewardItemAndSetInfo();

        // 禮包名稱
        giftPackageTitleText.text = timeLimitShopData.name;

        // 初始購買數量設定
        buyCount = 1; 

        // 滑桿
        buySlider.minValue = 1;         // 設定滑桿最小值
        // minValue is set before maxValue. The UpdateBuyCount(1) below then places the handle and
        // resets the labels.
        buySlider.maxValue = maxCount; // 設定滑桿最大值

        // 更新畫面
        UpdateBuyCount(1);
    }


    /// <summary> 設定所有要買的清單 </summary>
    void CreateRewardItemAndSetInfo() {
        // ========================================== 缺物件清空 ===========================================
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(
            LARGE_QUANTITY_BUY_ITEM_OBJECT_TAG,
            m_LargeQuantityBuyItemList);

        // ======================================= 產生新的格子 ===========================================
        // 針對 reward 內的所有項目
        foreach(APIClass.Event_Get_Shop_Sale_List.Shop_Activity_Data.Activity_Reward_List.Reward_List tRewardItem in timeLimitShopData.reward_list) {
           GameObject itemSlotObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(
               LARGE_QUANTITY_BUY_ITEM_OBJECT_TAG,
               itemObj,
               m_LargeQuantityBuyItemList);

           // 取 ItemOneSlot 元件
           var item = itemSlotObj.GetComponentInChildren<Item_OneSlot2>(true);

           // 根據類型設定是 時裝/裝備 or 角色/代幣/鐵片/ 鑽石/魔石等...
           if(tRewardItem.reward_type == 2) {
               // 裝備才有等級 隨從/道具
               if(MonoBehaviourSingleton<DataManager>.Instance.GetItemType(tRewardItem.reward_id) == (int)ENUM.ItemType.Clother
               || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(tRewardItem.reward_id) == (int)ENUM.ItemType.Equip) {
                   item.SetInfo(tRewardItem.reward_id, tRewardItem.quantity, tRewardItem.reward_lv, (ENUM.ItemOneSlotType)tRewardItem.reward_type).EnableLongPressShowItemDetail(); // 時裝/裝備
               }
               else {
                   item.SetInfo(tRewardItem.reward_id, tRewardItem.quantity, (ENUM.ItemOneSlotType)tRewardItem.reward_type).EnableLongPressShowItemDetail(); // 道具
               }
           }
           else {
               item.SetInfo(tRewardItem.reward_id, tRewardItem.quantity, (ENUM.ItemOneSlotType)tRewardItem.reward_type);          // 角色/代幣/鐵片/鑽石/魔石等...
           }

           // 顯示
           itemSlotObj.SetActive(true);
        }
    }

    /// <summary>
    /// 更新購買數量
    /// </summary>
    /// <param name="count">購買數量</param>
    void UpdateBuyCount(int count){
       // 判斷是否可以再增加數量
       Utility.GetComponent<Image>(decBtnObj, "Bg_Image").raycastTarget = count > 1;         // 是否達到下限
       // Disables raycasts on the add button's Bg_Image at the upper bound, as the line above does
       // for the lower bound.
       Utility.GetComponent<Image>(addBtnObj, "Bg_Image").raycastTarget = count < maxCount; // 是否達到上限

       // 判斷按鈕是否達到最大下線, 並變更字體顏色(氾綠 或 白色)
       Color color = count == maxCount ? Utility.HexToColor("#8FFF72FF") : Color.white;
       // With maxCount 1, both this and the min label turn green at count 1, since the count is at
       // both bounds.
       maxText.color = color;

       //判斷按鈕是否達到最小下線, 並變更字體顏色(氾綠 或 白色)
       color    = count == 1 ? Utility.HexToColor("#8FFF72FF") : Color.white;
       minText.color = color;

       // buyCount is stored here, so the purchase request always sends the last value shown.
       buyCount = count; // 紀錄要購買次數
       buyCountText.text      = count.ToString();         // 更新購買次數文字
       // Total cost is the unit amount times the count, for example 5 × 120 = 600.
       quartzCostAmountText.text = (count * timeLimitShopData.amount).ToString(); // count * 單一項目花費 -> 單價 * 購買次數 
       // Setting the slider fires onValueChanged only when the value changes, which ends the loop
       // through ChangeScrollPos.
       buySlider.value           = count;                     // 設定滑桿位置
    }

    /// <summary> 清理物件 </summary>
    void Reset(){
       // 清理
       MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LARGE_QUANTITY_BUY_ITEM_OBJECT_TAG, m_LargeQuantityBuyItemList);
    }
    #endregion
}
