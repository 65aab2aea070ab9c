/*
 * Shows the event in-app purchase offers: a scrolling list with one slot per activity, and a
 * detail area for the selected slot with banner, rewards, prices, remaining count and countdown.
 * In() asks the store for product info first, via an iOS init step on iPhone; only when that
 * succeeds does it build the slots, pick the selected activity, fill the details and call
 * base.In() to show the panel. The selected activity key, targetIapKey, is the state shared by
 * every method, and tarGetIapActivityData reads the live server data through it. Buying places a
 * server order, runs the store purchase, then asks the server for the result again every two
 * seconds until it succeeds or 15 checks have failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EventIAP_Main : GamePanel
{
    // 活動IAP 確定購買按鈕
    public GameObject confirmBtnObj;
    // 活動IAP 說明按鈕
    public GameObject helpBtnObj;
    // 活動IAP 剩餘時間
    public GameObject remainingTimeObj;
    // 活動IAP 活動List ScrollView
    public GameObject scrollViewContentObj;
    // 活動IAP 大Banner
    public Image bannerImage;
    // 活動IAP 原價
    public Text originalPriceText;
    // 活動IAP 真價
    public Text realPriceText;
    // 活動IAP 剩餘數量
    public Text remainingCountText;
    // 活動IAP 小Slot Prerfab
    public GameObject eventIAPOneSlotObj;
    // 活動IAP 獎勵Reward_OneSlot Prerfab
    public GameObject eventIAPRewardObj;
    // 是否正在處理購買IAP
    private bool buyingIAP;
    // 開始檢查時間
    private bool startCheckTimeLeft;
    // 獎勵物件列表
    private List<GameObject> m_eventIAPRewardObjList = new List<GameObject>();
    // 活動IAP獎勵物件Tag
    private readonly string EVENT_IAP_REWARD_OBJECT_TAG = "EVENT_IAP_REWARD_OBJECT_TAG";
    // 活動產品物件列表
    private List<GameObject> m_eventIAPObjList = new List<GameObject>();
    // 活動產品物件Tag
    private readonly string EVENT_IAP_ONE_SLOT_OBJECT_TAG = "EVENT_IAP_ONE_SLOT_OBJECT_TAG";
    // 特惠類型
    private enum SALE_TYPE
    {
        /// <summary>
        /// These values are compared against the integer sale_type in CreateIAPObjs: Limit turns on
        /// a slot's Fan overlay and New turns on its New overlay.
        /// </summary>
        New = 1,   // 新品活動
        Limit = 2, // 限量優惠
    }

    // 指定特定一個活動IAP產品
    private string targetIapKey = string.Empty;
    /// <summary>
    /// Looks the key up in the server's event IAP list on every access, so it always reflects the
    /// current selection and any change made to that data, such as the remaining_count decrement
    /// after a purchase. It returns null when the key is not in the list, which CheckTimeLeft and
    /// the banner download callback test for.
    /// </summary>
    private APIClass.Event_Get_Iap_List.Iap_Activity_Data tarGetIapActivityData { 
        get {
            if (GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.ContainsKey(targetIapKey)) {
                return GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(targetIapKey);
            }
            return null;
        }
    }

    /// <summary>
    /// Big-banner cache keyed by image URL. Each value is an Image on a new GameObject that serves
    /// as the download target. The entry is added before the download finishes, so selecting the
    /// same activity again reuses the pending or finished sprite instead of downloading it again.
    /// Reset empties it.
    /// </summary>
    private Dictionary<string, Image> bigBannerLoadedDic = new Dictionary<string, Image>();

    /// <summary>
    /// Runs once, before any SetInfo or In call, so the button handlers and fixed labels are in
    /// place for every later opening.
    /// </summary>
    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    #region UI

    /// <summary>
    /// 註冊按鈕
    /// </summary>
    void RegisterBtnsEvent()
    {
        // Both buttons share OnClickFunction, which decides what to do by comparing the clicked
        // object with each button.
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// 讀取介面文字
    /// </summary>
    void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("016000007"); //確定
        // Set on the slot template object itself, not on each slot spawned from it in
        // CreateIAPObjs.
        Utility.GetComponent<Text>(eventIAPOneSlotObj, "Fan/Text").text = Localization.GetString("041000040"); //敬請期待
        Utility.GetComponent<Text>(remainingTimeObj, "Title_Text").text = Localization.GetString("041000039"); //剩餘
    }

    /// <summary>
    /// Handles the confirm button, the help button and the list slots. Any other clicked object is
    /// treated as a slot, and its name is used as the activity key because CreateIAPObjs names each
    /// slot after its key.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        // 防止連點
        if (buyingIAP) return;

        // Confirm plays its sound and then returns without a message when remaining_count is 0 or
        // less, or when the end time has passed. Example: remaining_count 0 means nothing is
        // bought.
        if (clickedObj == confirmBtnObj)
        {
            //播出音效
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            // 如果剩餘數量 至少為1
            if (tarGetIapActivityData.remaining_count <= 0)
                return;

            // IAP時間是否有效
            CLASS.TimeLeftInfo _timeLeftInfo = GameManager.Instance.CheckTimeLeft(tarGetIapActivityData.activity_end_at, true);
            if (_timeLeftInfo.timeOut)
                return;

            // 購買IAP
            BuyIAP();
        }
        else if (clickedObj == helpBtnObj)
        {
            //播出音效
            AudioManager.Instance.PlayEffect("sys_ui_con02");

            // The help popup opens only when the server sent an activity_text table that contains
            // a "help" entry.
            if (GameAPI.Instance.GetEvent_Get_Iap_List().activity_text != null && GameAPI.Instance.GetEvent_Get_Iap_List().activity_text.ContainsKey("help"))
            {
                PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, GameAPI.Instance.GetEvent_Get_Iap_List().activity_text["help"]);
                PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
        // Scroll View內點擊特定產品
        else if (targetIapKey != clickedObj.name)
        {
            // Clicking the slot that is already selected changes nothing, so the banner, rewards
            // and prices are not rebuilt.
            ChangeIAPOneSlot(clickedObj.name);
        }
    }

    /// <summary>
    /// Called before In(). _data[0] becomes the preselected activity key; when it stays empty,
    /// CheckFirstDisplayIAPKey picks the first key later.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        targetIapKey = Utility.LoadString(_data[0]);
    }

    /// <summary>
    /// base.In() is not called here. OnQueryProductInfo calls it only after the store product query
    /// succeeds.
    /// </summary>
    public override void In()
    {
        InitIAPInfo();
    }

    /// <summary>
    /// After tearing down this panel's state, it lets the lobby continue with its queue of pending
    /// popups.
    /// </summary>
    protected override void OnOut()
    {
        Reset();

        PanelManager.Instance.GetPanelScript<GameLobby_Main>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Main).CheckNextPopupQueue();
    }

    /// <summary>
    /// Clears the selection so tarGetIapActivityData stops finding the old activity, stops the
    /// countdown in Update, empties the banner cache, and returns every slot and reward object to
    /// the pool for the next opening.
    /// </summary>
    private void Reset()
    {
        targetIapKey = string.Empty;
        startCheckTimeLeft = false;
        remainingTimeObj.SetActive(false);
        bigBannerLoadedDic.Clear();
        // 回收活動IAP產品物件
        PoolManager.Instance.DespawnList(EVENT_IAP_ONE_SLOT_OBJECT_TAG, m_eventIAPObjList);
        // 回收活動IAP獎勵物件
        PoolManager.Instance.DespawnList(EVENT_IAP_REWARD_OBJECT_TAG, m_eventIAPRewardObjList);
    }

    /// <summary>
    /// Runs every frame, but CheckTimeLeft does nothing until startCheckTimeLeft is set.
    /// </summary>
    private void Update()
    {
        CheckTimeLeft();
    }

    /// <summary>
    /// Runs once per opening, after the slots exist. With no key from SetInfo, it takes the first
    /// key in the dictionary's enumeration order; First() throws when the activity list is empty.
    /// </summary>
    private void CheckFirstDisplayIAPKey()
    {
        if (targetIapKey == string.Empty)
        {
            targetIapKey = GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.data_Dict.Keys.First();
        }
        startCheckTimeLeft = true;
        remainingTimeObj.SetActive(true);
    }

    #endregion

    #region CreateObj

    /// <summary>
    /// 初始化IAP
    /// </summary>
    void InitIAPInfo()
    {
        // 取出當前活動IAP產品Id
        var iapProductList = new List<string>();
        // Product ids are collected in the same key order as the slots. Two activities with the
        // same product id add that id twice.
        foreach (var key in GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.data_Dict.Keys)
            iapProductList.Add(GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(key).product_id);

        // 初始化IAP
        var iapListArray = new string[iapProductList.Count];
        // ToArray creates a new array, so the array allocated on the line above is simply
        // replaced.
        iapListArray = iapProductList.ToArray();

        // Android, the Windows editor and every other platform query product info directly. iPhone
        // first initializes iOS IAP and passes the id array as userData so that OniOSInit can run
        // the same query.
        switch (Application.platform)
        {
            // android iap
            case RuntimePlatform.Android:
            case RuntimePlatform.WindowsEditor:
                API.Instance.QueryProductInfo(iapListArray, GameAPI.Instance.PUBLICKEY, OnQueryProductInfo);
                break;
            // ios iap
            case RuntimePlatform.IPhonePlayer:
                API.Instance.iOSIAPInit(iapListArray, OniOSInit, iapListArray);
                break;
            default:
                API.Instance.QueryProductInfo(iapListArray, GameAPI.Instance.PUBLICKEY, OnQueryProductInfo);
                break;
        }
    }

    /// <summary>
    /// Continues to the product query whether or not the iOS init reported success.
    /// </summary>
    void OniOSInit(bool isSuccess, object userData)
    {
        var iapListArray = (string[])userData;
        API.Instance.QueryProductInfo(iapListArray, GameAPI.Instance.PUBLICKEY, OnQueryProductInfo);
    }

    /// <summary>
    /// 創造所有活動IAP
    /// </summary>
    void CreateIAPObjs()
    {
        // Spawns one pooled slot per activity key, in key order, and names it after its key so
        // OnClickFunction can map a click back to the activity.
        foreach (var key in GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.data_Dict.Keys)
        {
            // 活動
            var _iapItemData = GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(key);
            // 創建活動IAP產品
            GameObject obj = PoolManager.Instance.SpawnInList(EVENT_IAP_ONE_SLOT_OBJECT_TAG, eventIAPOneSlotObj, m_eventIAPObjList);
            // 註冊一個event(用來檢查滑動與點擊用的)
            EventListenerScroll.Get(obj).onClick = OnClickFunction;
            // 設定名稱
            obj.name = key;
            // 設定圖片
            DownloadManager.Instance.DownloadPictureAsSpriteFromUrl(_iapItemData.activity_small_img_url,
                Utility.GetComponent<Image>(obj, "Banner_Image"));
            // 設定特惠類型
            obj.transform.Find("Fan").gameObject.SetActive(_iapItemData.sale_type == (int)SALE_TYPE.Limit);
            // A sale_type other than 1 or 2 leaves both the Fan and New overlays hidden.
            obj.transform.Find("New").gameObject.SetActive(_iapItemData.sale_type == (int)SALE_TYPE.New);
            // 設定Text
            Utility.GetComponent<Text>(obj, "Text").text = _iapItemData.activity_name;
            // 顯示Icon
            obj.SetActive(true);
        }
    }

    #endregion

    #region ChangeObj

    /// <summary>
    /// 成功取得付費消息
    /// </summary>
    /// <param name="isSuccess">成功與否</param>
    /// <param name="userData">getProductInfoList</param>
    void OnQueryProductInfo(bool isSuccess, object userData)
    {
        // The order matters: the slots must exist before ChangeIAPOneSlot highlights one, and a
        // key must be chosen before any detail is read. On failure, a BackPanel-type message shows
        // the load-failure text and the panel is never shown.
        if (isSuccess)
        {
            // 創建所有產品
            CreateIAPObjs();
            // 首次開啟時檢查目標IAPkey
            CheckFirstDisplayIAPKey();
            // 換IAP產品
            ChangeIAPOneSlot(targetIapKey);

            // 成功取得付費消息後才開啟 (如果話依照指定IAP直接打開了會有問題)
            base.In();
        }
        else
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.BackPanel); //"提示", "讀取失敗"
        }
    }

    /// <summary>
    /// 切換點擊右方IAP列表時相關資訊
    /// </summary>
    private void ChangeIAPOneSlot(string _targetIapKey)
    {
        // The key is set first because every helper called below reads the selection through
        // tarGetIapActivityData.
        targetIapKey = _targetIapKey;

        // 找產品資訊
        API.Product mProduct = new API.Product();
        // Scans all store products for the selected activity's product_id, and the last match
        // wins. When nothing matches, mProduct keeps its default fields, and those are what the
        // currency symbol and real price shown below use. The original price comes from the
        // server's original_amount, while the real price comes from the store's price string.
        foreach (var _Product in API.Instance.GetProductInfo().products)
        {
            if (_Product.id == GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(targetIapKey).product_id)
                mProduct = _Product;
        }

        // 切換大Banner
        ChangeBigBanner();
        // 創造點擊IAPslot上的所有獎勵item
        CreateRewardItemAndSetInfo();
        // 目前點擊到的IAPSlot UI更新
        ChangeClickedEffect();
        // 更新剩餘數量
        RefreshRemainingCountText();

        // 原價
        originalPriceText.text = string.Format(Localization.GetString("041000036"),
                                               mProduct.currencySymbol, tarGetIapActivityData.original_amount);

        // 真價
        realPriceText.text = string.Format(Localization.GetString("041000037"),
                                               mProduct.currencySymbol, Utility.LoadFloat(mProduct.price));
    }

    /// <summary>
    /// 剩餘數量
    /// </summary>
    void RefreshRemainingCountText()
    {
        // Shows remaining out of limited, for example 3 and 10. The text turns red only when
        // remaining_count is exactly 0.
        remainingCountText.text = string.Format(Localization.GetString("041000038"),
                                                tarGetIapActivityData.remaining_count, tarGetIapActivityData.limited_count);

        // 是否為0
        remainingCountText.color = (tarGetIapActivityData.remaining_count == 0) ? Color.red : Color.white;
    }

    /// <summary>
    /// 點擊後Slot效果
    /// </summary>
    private void ChangeClickedEffect()
    {
        // Only the slot whose name equals targetIapKey shows Selected_Image; all the others are
        // switched off.
        foreach (var _obj in m_eventIAPObjList)
        {
            _obj.transform.Find("Selected_Image").gameObject.SetActive(_obj.name == targetIapKey);
        }
    }

    /// <summary>
    /// 換左邊大Banner
    /// </summary>
    void ChangeBigBanner()
    {
        // 已經Load Sprite直接用過去的
        if (bigBannerLoadedDic.ContainsKey(tarGetIapActivityData.activity_img_url))
        {
            // On a cache hit while the first download is still running, this may copy a
            // still-empty sprite; the callback of that first download sets the banner later.
            bannerImage.sprite = bigBannerLoadedDic[tarGetIapActivityData.activity_img_url].sprite;
        }
        // 還沒Load過Sprite先下載
        else
        {
            // 先in空的進去產生一個位置下去
            var _go = new GameObject();
            // The temporary Image only receives the downloaded sprite; it is stored in the cache.
            var _image = _go.AddComponent<Image>();
            // Caching before the download starts means quick repeated clicks on this activity
            // never start a second download.
            bigBannerLoadedDic.Add(tarGetIapActivityData.activity_img_url, _image);

            // 下載完成 data active可能已經重設跟換了 先確認是不是主要目標activeData
            UnityAction finishCallback = () =>
            {
                // The callback reads the selection current at completion, not the one that started
                // the download. Example: select A, then B before A finishes; A's callback shows
                // B's cached sprite. The null check covers a completion after Reset has cleared
                // the selection.
                if (bigBannerLoadedDic != null && tarGetIapActivityData != null &&
                    bigBannerLoadedDic.ContainsKey(tarGetIapActivityData.activity_img_url))
                {
                    bannerImage.sprite = bigBannerLoadedDic[tarGetIapActivityData.activity_img_url].sprite;
                }
            };

            // 下載圖片 (圖片比較大不用存在本地)
            DownloadManager.Instance.DownloadPictureAsSpriteFromUrl(tarGetIapActivityData.activity_img_url,
                                                                    bigBannerLoadedDic[tarGetIapActivityData.activity_img_url], finishCallback);
        }
    }

    /// <summary>
    /// 創建獎勵物件(Item_OneSlot2)並設定相關資訊
    /// </summary>
    void CreateRewardItemAndSetInfo()
    {
        // 回池舊有Item
        PoolManager.Instance.DespawnList(EVENT_IAP_REWARD_OBJECT_TAG, m_eventIAPRewardObjList);

        // 創建新Item
        foreach (APIClass.Event_Get_Iap_List.Iap_Activity_Data.Reward_List _reward in tarGetIapActivityData.reward_list)
        {
            // Old reward objects were returned to the pool above, so only the selected activity's
            // rewards are listed.
            GameObject _obj = PoolManager.Instance.SpawnInList(EVENT_IAP_REWARD_OBJECT_TAG, eventIAPRewardObj, m_eventIAPRewardObjList);

            // Passing true lets the search find the component while the spawned object is still
            // inactive.
            var _oneSlotEvent = _obj.GetComponentInChildren<Item_OneSlot2>(true);

            //寶物給Lv、狀態給lv
            if (_reward.reward_type == (int)ENUM.ItemOneSlotType.Item)
            {
                // Treasure and State items also pass reward_lv. Rewards of the Item type get a
                // long-press detail view; other reward types do not.
                if (DataManager.Instance.GetItemType(_reward.reward_id) == (int)ENUM.ItemType.Treasure ||
                    DataManager.Instance.GetItemType(_reward.reward_id) == (int)ENUM.ItemType.State)
                {
                    _oneSlotEvent.SetInfo(_reward.reward_id, _reward.quantity, _reward.reward_lv, (ENUM.ItemOneSlotType)_reward.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    _oneSlotEvent.SetInfo(_reward.reward_id, _reward.quantity, (ENUM.ItemOneSlotType)_reward.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else
                _oneSlotEvent.SetInfo(_reward.reward_id, _reward.quantity, (ENUM.ItemOneSlotType)_reward.reward_type);

            // 顯示Icon
            _obj.SetActive(true);
        }
    }

    #endregion

    #region Buy IAP

    /// <summary>
    /// 購買IAP
    /// </summary>
    void BuyIAP()
    {
        // 鎖住按鈕
        GameManager.Instance.SetButtonLock(true);

        // 通知server下購買訂單
        GameAPI.Instance.Player_Buy_Quartz_Order(tarGetIapActivityData.id, (isSuccess, errorCode, userData) =>
        {
            // server下單成功
            if (isSuccess)
            {
                // These come from the order response just received and tie the store purchase to
                // that server order; ResultCheck later reads the same gameorder.
                string server_number = GameAPI.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.server_number;
                string gameorder = GameAPI.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.gameorder;
                // The button lock set above stays on through the purchase; it is released by
                // BuySuccessAction or by a failure branch in OnPurchase or CheckOrder.
                API.Instance.Purchase(tarGetIapActivityData.product_id
                                      , gameorder, server_number, GameAPI.Instance.PlatformID, GameAPI.Instance.PUBLICKEY, OnPurchase);
            }
            // server下單失敗
            else
            {
                // open confirm message box
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm); //"讀取失敗"
                // unblock no market confirm button
                GameManager.Instance.SetButtonLock(false);
            }
        });

    }

    /// <summary>
    /// 成功付款取得應有貨品後的順序
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="userData"></param>
    void OnPurchase(bool isSuccess, object userData)
    {
        //取得BuyResult成功
        if (isSuccess)
        {
            //先等待取得server的結果
            ResultCheck(0);
        }
        else
        {
            // open confirm message box
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm); //"讀取失敗"
            //已經從msdk上拿到BuyResult確認message復原原狀
            GameManager.Instance.SetButtonLock(false);
        }
    }

    /// <summary>
    /// 購買IAP成功
    /// </summary>
    void BuySuccessAction()
    {
        // 減少剩餘數量
        tarGetIapActivityData.remaining_count--;
        // The count is decremented locally right after the server confirms, so the text and the
        // confirm check see the new value without a reload.
        RefreshRemainingCountText();

        // display 購買結果物品
        CLASS.ItemInfo[] iteminfo = new CLASS.ItemInfo[
            GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(targetIapKey).reward_list.Length];
        // Builds one ItemInfo per reward in reward_list order, passing reward_lv for every reward
        // type, for the obtain display.
        for (int i = 0; i < GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(targetIapKey).reward_list.Length; i++)
        {
            var _reward = GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(targetIapKey).reward_list[i];
            iteminfo[i] = new CLASS.ItemInfo(_reward.reward_id, (ENUM.ItemOneSlotType)_reward.reward_type,
                                       _reward.quantity, _reward.reward_lv);
        }

        // unblock no market confirm button
        GameManager.Instance.SetButtonLock(false);

        // The lock is released before the obtain display opens.
        GameManager.Instance.ShowCommonObtain(iteminfo, true);
    }

    #endregion

    #region 規格要求

    /// <summary>
    /// 確認資訊
    /// </summary>
    void ResultCheck(int retry)
    {
        // 找產品資訊
        API.Product mProduct = new API.Product();
        // The matched product supplies the currency code and price for the two event logs sent
        // after the server confirms the purchase.
        foreach (var _Product in API.Instance.GetProductInfo().products)
        {
            if (_Product.id == GameAPI.Instance.GetEvent_Get_Iap_List().iap_activity_data.GetData(targetIapKey).product_id)
                mProduct = _Product;
        }

        // 先等待取得server的結果
        string gameorder = GameAPI.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.gameorder;
        // Asks the server whether the order placed in BuyIAP has been fulfilled. A failure goes to
        // CheckOrder for a delayed retry.
        GameAPI.Instance.Player_Buy_Quartz_Result(gameorder, (isSuccess, errorCode, userData) =>
        {
            // 檢查購買結果成功
            if (isSuccess)
            {
                // 首次發行虛擬幣 BI STORE_COIN
                if (GameAPI.Instance.GetPlayer_Buy_Quartz_Result().is_first_topup)
                {
                    // FIRST_PAY is logged only when the server marks this as the player's first
                    // top-up; STORE_COIN is logged on every success.
                    API.EventLog("FIRST_PAY", "0", mProduct.currencyCode, Utility.LoadFloat(mProduct.price).ToString());
                }
                // The store type is "1" on Android and stays empty on iPhone and all other
                // platforms.
                string _storeType = string.Empty;
                switch (Application.platform)
                {
                    // android iap
                    case RuntimePlatform.Android:
                        _storeType = "1";
                        break;
                    // ios iap
                    case RuntimePlatform.IPhonePlayer:
                        break;
                }
                API.EventLog("STORE_COIN", _storeType, "0", mProduct.currencyCode,
                             Utility.LoadFloat(mProduct.price).ToString());

                // 購買成功Action
                BuySuccessAction();
            }
            // 檢查購買結果失敗
            else
            {
                // Pre-increments retry and then assigns it to itself, so retry goes up by exactly
                // one.
                retry = ++retry;
                // 確認訂單
                CheckOrder(retry);
            }
        });
    }

    /// <summary>
    /// 確認訂單
    /// </summary>
    void CheckOrder(int retry)
    {
        // ResultCheck(0) is the first server check, and each failure calls CheckOrder with the
        // next number. Values 1 through 14 schedule another check; 15 gives up. That makes 15
        // checks in total, with 14 waits of 2 s each, about 28 s, before the lock is released and
        // the failure message shows.
        if (retry < 15)
        {
            // The DOTween sequence serves only as a 2-second timer before the next check.
            Sequence seq = DOTween.Sequence();
            seq.AppendInterval(2.0f).AppendCallback(delegate ()
            {
                // 先等待取得server的結果
                ResultCheck(retry);
            });
        }
        else
        {
            // unblock no market confirm button
            GameManager.Instance.SetButtonLock(false);

            // open confirm message box
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm); //"讀取失敗"
        }
    }

    /// <summary>
    /// 檢查時間
    /// </summary>
    void CheckTimeLeft()
    {
        // Starts after CheckFirstDisplayIAPKey has run. An activity_end_at of 0 is treated as
        // having no end time and shows no countdown. Once the end time passes, the last displayed
        // value is left unchanged.
        if (startCheckTimeLeft)
        {
            if (tarGetIapActivityData != null && tarGetIapActivityData.activity_end_at != 0)
            {
                CLASS.TimeLeftInfo _timeLeftInfo = GameManager.Instance.CheckTimeLeft(tarGetIapActivityData.activity_end_at, true);

                if (_timeLeftInfo.timeOut) return;

                // 如果activity還沒結束 則顯示倒數時間
                Utility.GetComponent<Text>(remainingTimeObj, "Value_Text").text = _timeLeftInfo.displayString;
            }
        }
    }

    #endregion
}
