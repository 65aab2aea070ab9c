/*
 * Shows the first-purchase event panel: a banner, a title, two reward columns (left and right) and
 * a row of confirm buttons. The panel's state comes from the event data returned by GameAPI's
 * GetEvent_First_Transaction. In() fetches IAP info when the status is 0, then RefreshUI fills
 * every section, and the panel only appears after AssetBundleManager finishes its Preload. Reward
 * slots and confirm buttons are pooled objects, tracked in two lists and despawned in Reset when
 * the panel goes out. After a purchase, the event status is fetched again and only the bottom
 * buttons are rebuilt.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using ElneRo;

/// <summary>
/// Each visible section is rebuilt from the event data every time In() runs. The click handlers
/// read that same data again at click time instead of caching it.
/// </summary>
public class FirstPurchase_Main : GamePanel {
    // 立即購買和領取禮包 (精選)
    // ============================================================ Variables ==============================================================
    // --------------------------------------- UI ---------------------------------------
    public RawImage bannerRawImage;             //Banner

    public Text titleText;                      //標題文字

    public GameObject helpBtnObj;               //按鈕 - 說明

    public GameObject leftCharDetailInfoBtnObj; //按鈕 - 詳細角色資訊(左) 
    public Text leftHintText;                   //詳細角色資訊文字說明(左)
    public GameObject leftRewardItemObj;        //獲得角色/裝備/時裝項目(左)

    public GameObject rightCharDetailInfoBtnObj; //按鈕 - 詳細角色資訊(右)
    public Text rightHintText;                  //詳細角色資訊說明(右)
    /// <summary>
    /// Template passed to SpawnInList for each bottom button. Spawned copies are renamed "0" or "1"
    /// so OnClickConfirmBtn can tell the left product from the right.
    /// </summary>
    public GameObject confirmBtnObj;            //Dynamic Button
    public GameObject rightRewardItemObj;       //獲得角色/裝備/時裝項目(右)

    // ------------------------------ 底部 Dynamic Button ------------------------------
    List<GameObject> m_ConfirmBtnObjList     = new List<GameObject>();
    /// <summary>
    /// Pool tag shared by SetBottomButton, the purchase callback and Reset, so all three act on the
    /// same pooled buttons.
    /// </summary>
    readonly string  FIRST_PURCHASE_CONFIRM_BUTTON_OBJECT_TAG = "FIRST_PURCHASE_CONFIRM_BUTTON_OBJECT_TAG";

    // ------------------------------ 兩側角色/裝備/時裝 ------------------------------
    List<GameObject> m_FirstPurchaseRewardList = new List<GameObject>();
    /// <summary>
    /// Rewards from both the left and right columns go into m_FirstPurchaseRewardList, so one
    /// DespawnList call clears both sides.
    /// </summary>
    readonly string  FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG = "FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG";

    // ============================================================ Functions ==============================================================

    #region Unity基礎
    private void Awake() {
        // Register UI Event
        RegisterBtnsEvent();
    }

    void Reset() {
        // 對象池 塞回去
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FIRST_PURCHASE_CONFIRM_BUTTON_OBJECT_TAG, m_ConfirmBtnObjList);
        // RefreshUI spawns into these lists without despawning first, so this Reset on panel out
        // is what keeps repeated entries from piling up slots.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_FirstPurchaseRewardList);

        // Banner 設定清空
        bannerRawImage.texture = null;
        // Alpha 0 hides the banner until SetBackGround's load callback sets it back to 1, so an
        // old or empty texture is never shown.
        Utility.SetAlpha(bannerRawImage.transform, 0);
    }
    #endregion

    #region UI註冊 按鈕/事件/清理
    /// <summary> 註冊基礎 UI 按鈕事件 </summary>
    void RegisterBtnsEvent() {
        // 預設按鈕
        EventListener.Get(helpBtnObj).onClick              = OnClickFunction; // 說明
        // The three fixed buttons share OnClickFunction, which tells them apart by reference. The
        // confirm buttons get OnClickConfirmBtn later, because they are spawned at refresh time.
        EventListener.Get(leftCharDetailInfoBtnObj).onClick  = OnClickFunction; // 詳細角色資訊(左)
        EventListener.Get(rightCharDetailInfoBtnObj).onClick = OnClickFunction; // 詳細角色資訊(右)
    }

    /// <summary>
    /// +++++++++++++++ 按鈕事件 +++++++++++++++
    /// </summary>
    /// <param name="clickedObj">按鈕本身</param>
    public void OnClickFunction(GameObject clickedObj) {
        // 角色資訊(左) 角色資訊(右) 說明
        if(clickedObj == leftCharDetailInfoBtnObj) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // left_role is passed to ShowCharInfo as the character id for the PartyUnitInfo panel.
            ShowCharInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().left_role);
        }
        else if(clickedObj == rightCharDetailInfoBtnObj) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            ShowCharInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().right_role);
        }
        else if(clickedObj == helpBtnObj) {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The pop panel's content must be set before ShowPopPanel, so this pair has to stay in
            // this order.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().help);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
    }

    /// <summary>
    /// +++++ 確認按鈕事件 +++++
    /// </summary>
    /// <param name="clickedObj">按鈕本身</param>
    public void OnClickConfirmBtn(GameObject clickedObj) {
        // received_status is read at click time, so it reflects the latest event data, including
        // any refresh done after a purchase.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

        // 判斷領獎狀況
        switch((BUTTON_RECEVIE_STATUS)MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().received_status) {
            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE: // 按鈕 - 購買
                // 取得該按鈕代表的 產品編號/商品ID
                string serial    = clickedObj.name == "0" ? MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().left_product_serial_number : MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().right_product_serial_number;
                // A button named "0" maps to the left product and any other name maps to the
                // right. The same test picks the serial on the line above, so the two values
                // always come from the same side.
                string productId = clickedObj.name == "0" ? MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().left_product_id : MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().right_product_id;

                // 購買
                MonoBehaviourSingleton<GameManager>.Instance.Purchase(serial, productId, () => {
                    // 原本購買界面按鈕 塞回去
                    MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FIRST_PURCHASE_CONFIRM_BUTTON_OBJECT_TAG, m_ConfirmBtnObjList);
                    // 重新取得活動狀態
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_First_Transaction((isSuccess, errorCode, userData) => {
                        // The confirm buttons were already despawned before this request. If it
                        // fails, the bottom row stays empty until the panel is entered again.
                        if(isSuccess) {
                            SetBottomButton(); // 根據狀態設定按鈕
                        }
                    });
                });
                break;

            // In this state only one button exists, named "0", and its name is not used here.
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE: // 按鈕 - 等待領取
                // 開啟等待領取界面
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.Event, ENUM.PanelType.Main, MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().activity_id.ToString());
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Event, 0);
                break;
        }
    }

    /// <summary> panel out 的時候做的事情 </summary>
    protected override void OnOut() {
        // OnOut runs when the panel leaves, and returns pooled objects and resets the banner.
        Reset();
    }

    #endregion

    #region 资料设置
    /// <summary>
    /// With status 0, InitIAPInfo is given both product ids and the UI is built only in its
    /// callback. Other statuses build at once. base.In() is deferred until Preload finishes, so the
    /// panel is shown already filled.
    /// </summary>
    public override void In() {
        // 首次交易活动回调
        UnityAction action = () => {
            // RefreshUI starts the banner download and spawns slots before Preload, so both
            // overlap the preload wait.
            RefreshUI();
            MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() => {
                base.In();
            });
        };

        // 0: 前往購買, 需先取得IAP資訊
        if(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().received_status == 0) { // 去購買
              // 取各產品編號與ID
              string[] productIDs = new string[] {
                    MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().left_product_id,
                    MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().right_product_id
              };
              // 取得IAP資訊
              MonoBehaviourSingleton<GameManager>.Instance.InitIAPInfo(productIDs, () => {
                    action();
              });
        }
        else {
            // Statuses other than 0 skip the IAP lookup, because no purchase button will be shown.
            action();
        }
    }

    /// <summary> 首次交易 UI更新 </summary>
    void RefreshUI() {
        // 設定通用 UI 元件
        SetBackGround(); // 設定 Banner
        SetTitleText();  // 設定標題

        // 取得兩側(左 右)資訊
        SetLeftInfo();  // 設定左側教訊
        SetRightInfo(); // 設定右側資訊

        // 底部按鈕 (0前往購買, 1等待領取)
        SetBottomButton();
    }

    /// <summary> 設定右側資訊 </summary>
    void SetRightInfo() {
       // 取 Key 值, 依左右側 index
       string key = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().first_activity_data.data_Dict.Keys.Last((item) => true);

       // The key above is the last key in data_Dict and the left side uses the first. With a
       // single key, both columns show the same rewards. With an empty dictionary, Last throws
       // InvalidOperationException before the text is set.
       rightHintText.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().right_text); // 提示文字

       // 設定獎勵角色/時裝/裝備
       CreateItems(key, rightRewardItemObj);
    }

    /// <summary> 設定左側資訊 </summary>
    void SetLeftInfo() {
       // 取 Key 值, 依左右側 index
       string key = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().first_activity_data.data_Dict.Keys.First((item) => true);

       // Left hint text is set after the key lookup, so an empty data_Dict stops here, as it does
       // on the right.
       leftHintText.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().left_text);   // 提示文字

       // 設定獎勵角色/時裝/裝備
       CreateItems(key, leftRewardItemObj);
    }

    /// <summary> 設定標題 </summary>
    void SetTitleText() {

       // Title comes from the event's localization key.
       titleText.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().title);
    }

    /// <summary> 設定Banner </summary>
    void SetBackGround() {
       // 透過 URL + tw 下載圖片做顯示
       MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().img_url + "tw", bannerRawImage, true, () => {
           // 設定 Banner 透明背景
           Utility.SetAlpha(bannerRawImage.transform, 1);
       });
    }

    /// <summary>
    /// +++++ 底部按鈕 (0前往購買 1等待領取) +++++
    /// </summary>
    void SetBottomButton() {
       // Defaults apply when no case matches. For status 2 (RECEIVED), one button is still
       // spawned, with both the text key and the sprite id left empty.
       int number = 1; // 要產生底部幾個按鈕

       // 按鈕文字資訊
       string localization = string.Empty; // 按鈕文字
       string colorCode    = string.Empty; // 按鈕顏色 ID      

       // 判斷是前往購買 或是 領取
       switch((BUTTON_RECEVIE_STATUS)MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().received_status) {
            // Two purchase buttons, index 0 for the left product and 1 for the right, matching the
            // name test in OnClickConfirmBtn.
            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE: // 是否是購買
                 // 成立左右 2個購買按鈕
                 number = 2;
                 // 初始文字與顏色
                 localization = "041000125";                // 前往購買
                 colorCode    = CONST.COMMON_BUTTON_YELLOW_TYPE_ONE; // 黃色珍珠按鈕
                 break;

           // A single claim button. Clicking it opens the Event panel instead of buying.
           case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE: // 是否是領取
                number       = 1; // 建立底部 1個領取按鈕
                localization = "005000026";             // 領取
                colorCode    = CONST.COMMON_BUTTON_RED_TYPE_ONE; // 領取紅色珍珠按鈕
                break;
       }

       // 設定底部按鈕
       for(int i = 0; i < number; i++) { // 可能成立2個購買按鈕
           // Each spawn is added to m_ConfirmBtnObjList, so the purchase callback and Reset can
           // despawn the whole row with one call.
           GameObject confirmBtn = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(
               FIRST_PURCHASE_CONFIRM_BUTTON_OBJECT_TAG,
               confirmBtnObj,
               m_ConfirmBtnObjList);

           // 根據按鈕狀況設定按鈕本身 (0 左側按鈕/購買 1 右側按鈕/購買)
           confirmBtn.name = i.ToString();

           // 事件
           EventListener.Get(confirmBtn).onClick = OnClickConfirmBtn;

           // 設定按鈕文字
           Utility.GetComponent<Text>(confirmBtn, "Text").text = Localization.GetString(localization);

           // 設定圖片/按鈕顏色
           Utility.GetComponent<Image>(confirmBtn, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(colorCode);

           // 展示
           confirmBtn.SetActive(true);
       }
    }

    /// <summary> [通用]設定兩側角色/時裝/裝備 </summary>
    /// <param name="targetRewardObj">左側/右側 item 產生器</param>
    /// <param name="activityKey">活動順序KEY</param>
    void CreateItems(string activityKey, GameObject targetRewardObj) {
        // For Item-type rewards, clothes and equipment also pass reward_lv, and all Item-type
        // rewards get long-press detail. Any other reward_type, such as a character, is set
        // without a level and without long press.
        foreach(var reward in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().first_activity_data.GetData(activityKey).reward_list) {

            // Slots are spawned from the side's object given as targetRewardObj, but all of them
            // are tracked in the one shared list.
            GameObject itemSlotObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(
                FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG,
                targetRewardObj, 
                m_FirstPurchaseRewardList);

            // 取 ItemOneSlot 元件
            var item = itemSlotObj.GetComponentInChildren<Item_OneSlot2>(true);


            // 如果是 時裝/裝備 為了要長按顯示信息, 多傳了一個等級資訊
            if(reward.reward_type ==(int) ENUM.ItemOneSlotType.Item) {
            // 隨從/道具
            if(MonoBehaviourSingleton<DataManager>.Instance.GetItemType(reward.reward_id) == (int)ENUM.ItemType.Clother || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(reward.reward_id) == (int)ENUM.ItemType.Equip)
                    item.SetInfo(reward.reward_id, reward.quantity, reward.reward_lv, (ENUM.ItemOneSlotType)reward.reward_type).EnableLongPressShowItemDetail(); // 時裝/裝備
                else
                    item.SetInfo(reward.reward_id, reward.quantity, (ENUM.ItemOneSlotType)reward.reward_type).EnableLongPressShowItemDetail(); // 道具
            }
            else
                item.SetInfo(reward.reward_id, reward.quantity, (ENUM.ItemOneSlotType)reward.reward_type); // 角色

            // 展示
            itemSlotObj.SetActive(true);
        }
    }

    /// <summary>
    /// +++++ 觀看角色資訊界面 +++++
    /// </summary>
    /// <param name="charId">角色Id</param>
    public void ShowCharInfo(string charId) {
        // Sets the PartyUnitInfo panel's info to charId before ShowPanel, the same set-then-show
        // order used for the other panels.
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitInfo, ENUM.PanelType.Main, charId);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitInfo, 0);
    }
    #endregion

    /// <summary> 領獎狀態 </summary>
    enum BUTTON_RECEVIE_STATUS {
        /// <summary>
        /// Values match the integer received_status from the event data, which the switches cast to
        /// this enum.
        /// </summary>
        GOTO_PURCHASE    = 0, // 前往購買
        WAIT_FOR_RECEIVE = 1, // 等待領取
        /// <summary>
        /// No switch in this class has a RECEIVED case, so this state only reaches
        /// SetBottomButton's defaults.
        /// </summary>
        RECEIVED         = 2  // 已領取
    }
}
