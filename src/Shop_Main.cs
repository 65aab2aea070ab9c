/*
 * Runs the shop panel, which has four tabs that map to store types. SetInfo picks the starting tab
 * from a store type. In clears the panel, loads the art and fetches shop data for four store
 * types. When the data arrives, CheckTabLockStatus locks tabs that have no items or need a higher
 * player level, then walks forward to the first open tab. ChangeTab then redraws the tab art, the
 * currency bar, the pooled item slots and the refresh row. Once preloading finishes, ChangeTab
 * calls base.In. After a successful load, Update polls the current store's refresh countdown and
 * fetches the data again when it runs out. The refresh button refreshes for free, or asks for
 * confirmation when the refresh costs quartz.
 */
using CLASS;
using APIClass;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.DemiLib.Extensions;
using DG.Tweening;
using ENUM;
using ElneRo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class Shop_Main : GamePanel
{
    public RawImage characterRawImage;
    public RawImage background_RawImage;
    public GameObject shopItemLayoutObj;
    public GameObject shopItemObj;
    public ScrollSnap shopItemSnap;
    public ScrollRect shopItemScrollRect;
    public GameObject normalStoreTabObj;
    public Text normalStoreTabText;
    public GameObject honorGoldTabObj;
    public Text honorGoldTabText;
    public GameObject honorSilverStoreTabObj;
    public Text honorSilverStoreTabText;
    public GameObject equipStoreTabObj;
    public Text equipStoreTabText;
    public GameObject leftArrowBtnObj;
    public GameObject rightArrowBtnObj;
    public GameObject storeMainCurrencyObj;
    public Image storeMainCurrencyImage;
    public Text storeMainCurrencyPlayerHaveAmountText;
    public Text storeMainCurrencyTipText;
    public GameObject nextRefreshTimeObj;
    public Text nextRefreshTimeTitleText;
    public Text nextRefreshTimeText;
    public GameObject refreshBtnObj;
    public Text refreshBtnText;

    /// <summary>
    /// Items are placed six per layout page. For example, 14 items make layouts at i = 0, 6 and 12,
    /// holding 6, 6 and 2 items.
    /// </summary>
    readonly int MAX_SHOP_ITEM_AMOUNT_IN_ONE_GROUP = 6;
    /// <summary>
    /// These pool tags keep item slots and layout pages in separate pools.
    /// </summary>
    readonly string SHOP_ITEM_OBJ_TAG = "SHOP_ITEM_OBJ";
    readonly string SHOP_ITEM_LAYOUT_OBJ_TAG = "SHOP_ITEM_LAYOUT_OBJ_TAG";

    /// <summary>
    /// Used as the number of tabs when the lock walk wraps around; tabs holds four entries.
    /// </summary>
    static readonly int SHOP_STORE_INFO_API_REPONSE_COUNT = 4;

    /// <summary>
    /// These lists track the pooled objects spawned for the current tab, so they can be handed back
    /// to the pool as a group.
    /// </summary>
    List<GameObject> m_ShopItemObjList = new List<GameObject>();
    List<GameObject> m_ShopItemLayOutObjList = new List<GameObject>();

    /// <summary>
    /// Maps each tab object to its store type. The tabs list below keeps the order that the lock
    /// walk follows.
    /// </summary>
    Dictionary<GameObject, SHOP_STORE_TYPE> shopTabMapToTypeDic = new Dictionary<GameObject, SHOP_STORE_TYPE>();
    Dictionary<GameObject, List<GameObject>> shopItemsDic = new Dictionary<GameObject, List<GameObject>>();
    List<GameObject> tabs = new List<GameObject>();

    /// <summary>
    /// Colour parts are given on the 0–255 scale and divided by 255 for Unity's 0–1 range.
    /// </summary>
    readonly Color UNSELECTED_TEXT_COLOR = new Color(216f / 255f, 171f / 255f, 148f / 255f);
    readonly Color SELECTED_TEXT_COLOR = new Color(250f / 255f, 248f / 255f, 217f / 255f);
    readonly Color LOCK_TEXT_COLOR = new Color(162f / 255f, 161f / 255f, 161f / 255f);

    /// <summary>
    /// defaultTabObj is the tab to open after the next successful fetch. nowTabObj is the tab shown
    /// right now.
    /// </summary>
    GameObject defaultTabObj;
    GameObject nowTabObj;

    /// <summary>
    /// Lets Update poll the countdown. GetShopInfos clears it so that an expired timer cannot send
    /// a new request every frame while one is still pending.
    /// </summary>
    bool startCheckRefreshTime;

    void Awake()
    {
        InitShopTab();
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    void Start()
    {
        startCheckRefreshTime = false;
    }

    void Update()
    {
        CheckRefreshShop();
    }

    private void InitShopTab()
    {
        // Both Awake and SetInfo call this method. The Count check stops Dictionary.Add from
        // throwing on duplicate keys the second time.
        if (shopTabMapToTypeDic.Count != 0)
        {
            return;
        }
        shopTabMapToTypeDic.Add(normalStoreTabObj, SHOP_STORE_TYPE.Normal);
        shopTabMapToTypeDic.Add(honorGoldTabObj, SHOP_STORE_TYPE.HonorGold);
        shopTabMapToTypeDic.Add(honorSilverStoreTabObj, SHOP_STORE_TYPE.HonorSilver);
        shopTabMapToTypeDic.Add(equipStoreTabObj, SHOP_STORE_TYPE.Equip);

        tabs.Add(normalStoreTabObj);
        tabs.Add(honorGoldTabObj);
        tabs.Add(honorSilverStoreTabObj);
        tabs.Add(equipStoreTabObj);
    }

    public override void SetInfo(params object[] _data)
    {
        InitShopTab();
        // _data[0] must be a boxed SHOP_STORE_TYPE, or the unboxing cast throws.
        SetDefaultTabObj((SHOP_STORE_TYPE)_data[0]);
    }

    public override void In()
    {
        Reset();
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("lobby_bg", background_RawImage);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter("142", characterRawImage);

        // All four store types are fetched in one request, and OnGetShopInfos handles the
        // response.
        GetShopInfos(new int[] { 1, 2, 3, 5 });
    }


    protected override void OnOut()
    {
        Reset();
    }

    private void Reset()
    {
        characterRawImage.texture = null;
        ClearShopItemList();
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHOP_ITEM_LAYOUT_OBJ_TAG, m_ShopItemLayOutObjList);
    }

    private void ClearShopItemList()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);
        foreach (var shopItemsKey in shopItemsDic.Keys)
        {
            // Empties each tab's list before the dictionary itself is replaced.
            shopItemsDic[shopItemsKey]?.Clear();
        }
        shopItemsDic = new Dictionary<GameObject, List<GameObject>>();
    }


    private void RegisterBtnEvent()
    {
        EventListener.Get(refreshBtnObj).onClick = OnClickFunction;
        shopItemSnap.onPageChange += OnPageChange;
    }

    private void OnPageChange(int page)
    {
        // Page 0 hides the left arrow and the last page (MaxPage - 1) hides the right arrow. With
        // a single page, both arrows are hidden.
        leftArrowBtnObj.SetActive(page != 0);
        rightArrowBtnObj.SetActive(page != shopItemSnap.MaxPage - 1);
    }

    private void SetUILocalizationLabel()
    {
        normalStoreTabText.text = Localization.GetString("001000009");
        honorGoldTabText.text = Localization.GetString("001000010");
        honorSilverStoreTabText.text = Localization.GetString("001000011");
        equipStoreTabText.text = Localization.GetString("001000012");
        nextRefreshTimeTitleText.text = Localization.GetString("001000001");
    }

    private void OnClickFunction(GameObject clickedObj)
    {
        // Tabs are recognised by their parent being named "Tabs". Tapping the tab already shown
        // only plays the sound.
        if (clickedObj.transform.parent.name == "Tabs")
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            if (nowTabObj == clickedObj)
            {
                return;
            }
            ChangeTab(clickedObj);
        }
        else if (clickedObj == refreshBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            var playerShopInfo = MonoBehaviourSingleton<DataManager>.Instance.GetPlayer_Shop_Infos()[shopTabMapToTypeDic[nowTabObj]];
            // A free refresh calls the API straight away, with no confirmation.
            if (playerShopInfo.refresh_free)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Refresh_Shop((int)shopTabMapToTypeDic[nowTabObj], (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        // Makes the reload reopen this tab rather than the default that
                        // OnGetShopInfos falls back to.
                        defaultTabObj = nowTabObj;
                        // Resets the arrows as if on the first page, to match ChangeTab moving the
                        // scroll back to the start.
                        OnPageChange(0);
                        GetShopInfos(new int[] { (int)shopTabMapToTypeDic[nowTabObj] });
                    }
                });
            }
            else
            {
                // Quartz, cost, refresh count and limit are read once here. The confirm callback
                // checks these captured values and does not read them again.
                var playerQuartzAmount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
                var cost = (int)(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.shop_refresh_cost);
                var vipLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level;
                var playerRefreshCount = playerShopInfo.refresh_count;
                var refreshCountMax = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData($"{vipLv}").shop_refresh_count;

                UnityEngine.Events.UnityAction rightCallBack = () =>
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                };

                UnityEngine.Events.UnityAction leftCallBack = () =>
                {
                    // The VIP limit is checked before quartz. For example, a refresh count of 3
                    // with a limit of 3 shows the VIP tip even when the player has enough quartz.
                    if (playerRefreshCount >= refreshCountMax)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.VIPTips, Localization.GetString("016000012"));
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.VIPTips);
                    }
                    else if (playerQuartzAmount < cost)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                    }
                    else
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.Player_Refresh_Shop((int)shopTabMapToTypeDic[nowTabObj], (isSuccess, errorCode, userData) =>
                        {
                            if (isSuccess)
                            {
                                defaultTabObj = nowTabObj;
                                GetShopInfos(new int[] { (int)shopTabMapToTypeDic[nowTabObj] });
                                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                            }
                        });
                    }
                };
                // The left button runs the checks and the paid refresh. The right button only
                // closes the message.
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), string.Format(Localization.GetString("001000056"), cost), new UnityEngine.Events.UnityAction[] { leftCallBack, rightCallBack });
            }
        }
    }

    private void GetShopInfos(int[] shopType)
    {
        // Polling pauses here until OnGetShopInfos turns it back on after a successful response.
        startCheckRefreshTime = false;
        MonoBehaviourSingleton<DataManager>.Instance.Player_Shop_Info(shopType,OnGetShopInfos);
    }

    private void OnGetShopInfos(bool isSuccess, int errorCode, object userData)
    {
        // On failure, neither branch runs, so base.In is not called from this method.
        if (isSuccess)
        {
            if (CheckTabLockStatus())
            {
                ChangeTab(defaultTabObj, true);
                // Falls back to the normal tab after each load. The refresh handlers set it to the
                // current tab before fetching again.
                defaultTabObj = normalStoreTabObj;
                startCheckRefreshTime = true;
            }
            else
            {
                // When every tab is locked, CheckTabLockStatus has already shown a message and
                // asked for the previous panel, and base.In runs without any items being built.
                base.In();
            }
        }
    }

    private void ChangeTab(GameObject selectedTabObj,bool needCallBaseIn = false)
    {
        // nowTabObj must be set first, because SetCurrency reads nowTabObj.
        nowTabObj = selectedTabObj;
        ChangeTabImage(nowTabObj);
        SetCurrency(nowTabObj);
        CreateShopItemsAndSetInfo(nowTabObj);
        SetRefreshRelatedUI(nowTabObj);
        shopItemScrollRect.horizontalNormalizedPosition = 0;

        // base.In waits for queued preloads, which include the slots that call UsePreload, so the
        // panel appears once their assets have loaded.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            if (needCallBaseIn)
            {
                base.In();
            }
           
        });
    }

    private void SetRefreshRelatedUI(GameObject _tabObj)
    {
        var playerShopInfo = MonoBehaviourSingleton<DataManager>.Instance.GetPlayer_Shop_Infos()[shopTabMapToTypeDic[_tabObj]];

        refreshBtnText.text = playerShopInfo.refresh_free ? Localization.GetString("016000020") : Localization.GetString("016000010");
        // A refresh_time of 0 means no countdown, so the timer row is hidden.
        if (playerShopInfo.refresh_time == 0)
        {
            if (nextRefreshTimeObj.activeSelf)
            {
                nextRefreshTimeObj.SetActive(false);
            }
        }
        else
        {
            if (!nextRefreshTimeObj.activeSelf)
            {
                nextRefreshTimeObj.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Runs every frame. When the countdown ends, it fetches the current store again, and
    /// GetShopInfos pauses polling until the reply arrives.
    /// </summary>
    private void CheckRefreshShop()
    {
        if (!startCheckRefreshTime)
        {
            return;
        }

        var playerShopInfo = MonoBehaviourSingleton<DataManager>.Instance.GetPlayer_Shop_Infos()[shopTabMapToTypeDic[nowTabObj]];
        if (playerShopInfo.refresh_time != 0)
        {
            TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(playerShopInfo.refresh_time, true);
            if (timeLeftInfo.timeOut)
            {
                GetShopInfos(new int[] { (int)shopTabMapToTypeDic[nowTabObj] });
            }
            // The countdown text is updated even on the frame that starts the new fetch.
            nextRefreshTimeText.text = timeLeftInfo.displayString;
        }
    }

    private void ChangeTabImage(GameObject _tabObj)
    {
        foreach (var element in tabs)
        {
            // The selected tab gets the "on" sprite and colour, and every other tab gets the "off"
            // ones.
            element.GetComponent<Image>("Image").sprite = element==_tabObj ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
            element.GetComponent<Text>("Text").color = element == _tabObj ? SELECTED_TEXT_COLOR : UNSELECTED_TEXT_COLOR;
        }
    }

    private void SetCurrency(GameObject _tabObj)
    {
        // The Normal store has no currency bar of its own, so it is hidden.
        if (shopTabMapToTypeDic[_tabObj] == SHOP_STORE_TYPE.Normal)
        {
            storeMainCurrencyObj.SetActive(false);
        }
        else
        {
            storeMainCurrencyObj.SetActive(true);
            var currency = CONST.shopStoreCurrencyMapDic[shopTabMapToTypeDic[nowTabObj]];
            storeMainCurrencyImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.currencySpriteMapDic[currency]);
            // The player's amount is read from the user_data value named after the currency.
            storeMainCurrencyPlayerHaveAmountText.text = Utility.GetValue<int>(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data, currency.ToString()).ToString();

            if (_tabObj == honorGoldTabObj)
            {
                // Each tip fills the same template with that tab's own label.
                storeMainCurrencyTipText.text = Localization.GetString("001000054", Localization.GetString("001000010"));
            }
            else if (_tabObj == honorSilverStoreTabObj)
            {
                storeMainCurrencyTipText.text = Localization.GetString("001000054", Localization.GetString("001000011"));
            }
            else if (_tabObj == equipStoreTabObj)
            {
                storeMainCurrencyTipText.text = Localization.GetString("001000054", Localization.GetString("001000012"));
            }
        }
    }

    /// <summary>
    /// Redraws the currency bar for the tab shown now.
    /// </summary>
    public void RefreshCurrency()
    {
        SetCurrency(nowTabObj);
    }

    private void ResetScrollView()
    {
        LayoutRebuilder.ForceRebuildLayoutImmediate(shopItemScrollRect.GetComponent<RectTransform>());
    }

    private void SetDefaultTabObj(SHOP_STORE_TYPE defaultShopStoreType)
    {
        // If no tab matches, defaultTabObj keeps its previous value.
        foreach (var tab in tabs)
        {
            if (shopTabMapToTypeDic[tab] == defaultShopStoreType)
            {
                defaultTabObj = tab;
                break;
            }
        }
    }

    private void UnlockAllTabs()
    {
        foreach (var tab in tabs)
        {
            tab.transform.Find("Lock_Image").gameObject.SetActive(false);
            tab.transform.Find("Text").gameObject.transform.localPosition = Vector3.zero;
            tab.GetComponent<Text>("Text").color = UNSELECTED_TEXT_COLOR;
            tab.GetComponent<Image>("Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_button_tab2");
        }
    }

    /// <summary>
    /// Returns true and sets defaultTabObj to an open tab. Returns false when all tabs are locked.
    /// </summary>
    private bool CheckTabLockStatus()
    {
        var playerLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level;
        int index = 0;

        int checkTabIndex = 0;
        int loopCount = 1;

        if (defaultTabObj == null)
        {
            defaultTabObj = normalStoreTabObj;
        }

        // A tab is locked when both item lists are null or empty, or when the player's level is
        // below open_lv. Each lock reason gets its own click message, and open tabs go back to
        // OnClickFunction. The lock state is stored as the active flag of Lock_Image.
        foreach (GameObject tab in tabs)
        {
            SHOP_STORE_TYPE type = shopTabMapToTypeDic[tab];
            Player_Shop_Info.Shop_Type playerShopInfo = MonoBehaviourSingleton<DataManager>.Instance.GetPlayer_Shop_Infos()[type];
            if (tab == defaultTabObj)
            {
                checkTabIndex = index;
            }

            if ((playerShopInfo.item_list == null || playerShopInfo.item_list.Length == 0)
                && (playerShopInfo.event_item_list == null || playerShopInfo.event_item_list.Length == 0))
            {
                tab.GetComponent<Text>("Text").color = LOCK_TEXT_COLOR;
                tab.transform.Find("Lock_Image").gameObject.SetActive(true);
                EventListener.Get(tab).onClick = (go) =>
                 {
                     MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000004"), MessageType.Confirm);
                 };
            }
            else
            {
                if (playerLv < playerShopInfo.open_lv)
                {
                    tab.GetComponent<Text>("Text").color = LOCK_TEXT_COLOR;
                    tab.transform.Find("Lock_Image").gameObject.SetActive(true);
                    EventListener.Get(tab).onClick = (go) =>
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), string.Format(Localization.GetString("015000050"), playerShopInfo.open_lv), MessageType.Confirm);
                    };
                }
                else
                {
                    tab.transform.Find("Lock_Image").gameObject.SetActive(false);
                    EventListener.Get(tab).onClick = OnClickFunction;
                }
            }


            index++;
        }

        // The walk moves forward with wrap-around from the default tab. For example, from index 2
        // with tabs 2 and 3 locked and tab 0 open, it goes 2 → 3 → 0 and stops. At most four tabs
        // are tried.
        while (TabIsLock(tabs[checkTabIndex]) && loopCount < SHOP_STORE_INFO_API_REPONSE_COUNT)
        {
            checkTabIndex = (checkTabIndex + 1) % SHOP_STORE_INFO_API_REPONSE_COUNT;
            loopCount++;
        }

        // The tab where the walk stopped is still locked only when every tab tried was locked.
        if (TabIsLock(tabs[checkTabIndex]))
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000051"), MessageType.Confirm);
            // Leaves the shop when there is no tab to show.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
            return false;
        }
        else
        {
            defaultTabObj = tabs[checkTabIndex];
            return true;
        }
    }
   
    private void CreateShopItemsAndSetInfo(GameObject tabObj)
    {
        // A locked tab keeps whatever slots are already spawned.
        if (TabIsLock(tabObj))
        {
            return;
        }

        // Returns the previous tab's slots and pages to their pools before new ones are spawned.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHOP_ITEM_OBJ_TAG, m_ShopItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SHOP_ITEM_LAYOUT_OBJ_TAG, m_ShopItemLayOutObjList);

        SHOP_STORE_TYPE currentShopStoreType = shopTabMapToTypeDic[tabObj];
        Player_Shop_Info.Shop_Type playerShopInfo = MonoBehaviourSingleton<DataManager>.Instance.GetPlayer_Shop_Infos()[currentShopStoreType];

        var showNew = ShopItemShouldShowNew(currentShopStoreType);

        if (playerShopInfo.item_list != null && playerShopInfo.item_list.Length > 0)
        {
            GameObject shopLayoutObj = null;

            for (int i = 0; i < playerShopInfo.item_list.Length; i++)
            {
                if (i % MAX_SHOP_ITEM_AMOUNT_IN_ONE_GROUP == 0)
                {
                    shopLayoutObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SHOP_ITEM_LAYOUT_OBJ_TAG, shopItemLayoutObj, m_ShopItemLayOutObjList);
                    // New pages are parented next to the layout template, inside the same scroll
                    // content.
                    shopLayoutObj.transform.SetParent(shopItemLayoutObj.transform.parent);
                    shopLayoutObj.SetActive(true);
                }
                var shopItemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SHOP_ITEM_OBJ_TAG, this.shopItemObj, m_ShopItemObjList);
                shopItemObj.transform.SetParent(shopLayoutObj.transform);
                // The NEW badge is the same for every item in the tab, because it comes from the
                // per-store daily check.
                shopItemObj.transform.Find("NEW_Text").gameObject.SetActive(showNew);
                // Items from item_list are never marked as event items, and each is given its list
                // index.
                shopItemObj.GetComponent<ShopItem_OneSlot>().SetInfo(playerShopInfo.item_list[i], false, i, currentShopStoreType);
                shopItemObj.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Stores the day of the month for each player and store type. For example, if 14 is stored and
    /// today is the 15th, it returns true and saves 15. Opening again on the 15th returns false.
    /// </summary>
    private bool ShopItemShouldShowNew(SHOP_STORE_TYPE shopStoreType)
    {
        bool shouldShowNew = false;
        var key = CONST.Player_Perfs_Key_Shop_Store_Type + CONST.Player_Uid + "_" + shopStoreType.ToString();
        if (ObscuredPrefs.HasKey(key))
        {
            var prefValue = ObscuredPrefs.GetInt(key);
            if (prefValue == DateTime.Now.Day)
            {
                shouldShowNew = false;
            }
            else
            {
                shouldShowNew = true;
                ObscuredPrefs.SetInt(key, DateTime.Now.Day);
            }
        }
        else
        {
            shouldShowNew = true;
            ObscuredPrefs.SetInt(key, DateTime.Now.Day);
        }

        return shouldShowNew;
    }

    private bool TabIsLock(GameObject tabObj)
    {
        // The lock state is the active flag of the tab's Lock_Image, which CheckTabLockStatus
        // sets.
        return tabObj.transform.Find("Lock_Image").gameObject.activeSelf;
    }
}
