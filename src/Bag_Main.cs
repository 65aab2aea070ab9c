/*
 * Shows the player's bag as a scrollable grid of pooled item slots, with tabs that filter the
 * slots by item type and a slider kept in step with the scroll view. Opening the panel clears the
 * old slots and asks the server for the player's items. The reply callback builds one slot per
 * owned item, pads the grid with empty slots and selects the All tab. Only after that does it load
 * the background and preload assets, and then it finishes the base open. Later gains or losses can
 * be applied to the slots on screen through the two UpdateItemCount overloads, without another
 * request.
 */
using APIClass;
using CLASS;
using ENUM;
using ElneRo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


/// <summary>
/// 背包
/// </summary>
public class Bag_Main : GamePanel
{
    /// <summary>
    /// Indexed by BAG_TAB_TYPE value; tabs 0 to 3 take part in tab switching and labels.
    /// </summary>
    public GameObject[] tabs;
    /// <summary>
    /// Item key to owned count, replaced on each server reply.
    /// </summary>
    private Dictionary<string, int> playerItems;
    /// <summary>
    /// Starts at the enum's zero value, so the first ChangeTab switches off the image of tab 0.
    /// </summary>
    private BAG_TAB_TYPE nowTab;
    
    public GameObject itemObj;
    public GameObject emptyObj;
    public ScrollRect itemScrollRect;
    public Slider slider;
    public RawImage background_rawImage;

    /// <summary>
    /// Pool keys that keep item slots and filler slots in separate pools.
    /// </summary>
    private readonly string ITEM_OBJ_TAG = "ITEM_OBJ";
    private readonly string EMPTY_OBJ_TAG = "EMPTY_OBJ";
    /// <summary>
    /// Every item slot spawned from the pool, visible or hidden by the current tab.
    /// </summary>
    private List<GameObject> m_ItemObjList = new List<GameObject>();
    private List<GameObject> m_EmptyObjList = new List<GameObject>();

    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
        // The scroll view and the slider mirror each other in opposite directions: a scroll
        // position of 1 (top) matches a slider value of 0.
        itemScrollRect.onValueChanged.AddListener(delegate (Vector2 a)
        {
            ChangeScrollPos();
        });
        slider.onValueChanged.AddListener(delegate (float a)
        {
            ChangeSliderPos();
        });
    }

    /// <summary>
    /// 修改拉霸位置
    /// </summary>
    public void ChangeScrollPos()
    {
        slider.value = 1 - itemScrollRect.verticalNormalizedPosition;
    }

    /// <summary>
    /// 修改捲軸位置
    /// </summary>
    public void ChangeSliderPos()
    {
        itemScrollRect.verticalNormalizedPosition = 1 - slider.value;
    }

    public override void In()
    {
        // Returns the previous session's item slots to the pool before the new request fills the
        // grid again.
        Reset();

        //發送獲取道具請求
        GetPlayerItems();
    }
    
    /// <summary>
    /// 發送獲取道具請求
    /// </summary>
    private void GetPlayerItems()
    {
        // The reply comes back through OnGetPlayerItems, which also completes the panel's open.
        GameAPI.Instance.Player_Item(OnGetPlayerItems);
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
    }

    /// <summary>
    /// 當取得玩家道具後要做的是
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="errorCode"></param>
    /// <param name="userData"></param>
    private void OnGetPlayerItems(bool isSuccess, int errorCode, object userData)
    {
        // Read from the API cache before the success flag is checked, so the cached data replaces
        // playerItems even when the request failed.
        playerItems = GameAPI.Instance.GetPlayer_Item().item_data;

        if (isSuccess)
        {
            // An empty bag still gets a full grid of filler slots; CreateEmptySlot(0) spawns 20 of
            // them.
            if (playerItems == null || playerItems.Count == 0)
            {
                //建立空物件
                CreateEmptySlot(0);
                itemScrollRect.verticalNormalizedPosition = 1;
            }
            else
            {
                CreateItemsAndSetInfo();
            }

            //背包預設顯示全部
            ChangeTab(BAG_TAB_TYPE.All);
        }

        //讀取背景
        AssetBundleManager.Instance.LoadBackground("lobby_bg", background_rawImage);

        // base.In runs only after the preload callback, on failure as well as success, so the
        // panel is shown only once assets are ready.
        AssetBundleManager.Instance.Preload(() => {
            base.In();
        });
    }

    /// <summary>
    /// 更換頁籤
    /// </summary>
    /// <param name="bagTabType"></param>
    private void ChangeTab(BAG_TAB_TYPE bagTabType)
    {
        // Switches off the old tab's look before nowTab changes, so exactly one tab is
        // highlighted.
        ChangeTabImage(nowTab, false);
        nowTab = bagTabType;
        ChangeTabImage(nowTab, true);
        OpenItemsWithTargetTab(nowTab);
    }

    /// <summary>
    /// 更換頁籤，改變按鈕圖片
    /// </summary>
    /// <param name="bagTabType"></param>
    /// <param name="turnOn"></param>
    private void ChangeTabImage(BAG_TAB_TYPE bagTabType, bool turnOn = false)
    {
        // The selected tab gets the "on" sprite and the lighter text colour; SetNativeSize is
        // needed because the two sprites may differ in size.
        tabs[((int)bagTabType)].GetComponent<Image>("Image").sprite = turnOn ? SpriteManager.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME) : SpriteManager.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
        tabs[((int)bagTabType)].GetComponent<Image>("Image").SetNativeSize();
        tabs[((int)bagTabType)].GetComponent<Text>("Text").color = turnOn ? new Color(250f / 255f, 248f / 255f, 217f / 255f) : new Color(216f / 255f, 171f / 255f, 148f / 255f); ;
    }

    /// <summary>
    /// 根據目標分頁打開道具
    /// 並判斷道具數量不足時顯示幾個空道具
    /// 根據道具分類排序
    /// </summary>
    /// <param name="tabType"></param>
    private void OpenItemsWithTargetTab(BAG_TAB_TYPE tabType)
    {
        List<GameObject> tempItemObj = new List<GameObject>();
        foreach (GameObject item in m_ItemObjList)
        {
            // Types above 3 are neither shown nor hidden here, so such slots keep whatever active
            // state they already had.
            int type = item.GetComponent<Item_OneSlot2>().itemData.type;
            
            //不是道具就跳過
            if (type > 3)
                continue;

            // Tab value 0 is All; any other tab shows only slots whose item type equals the tab's
            // value.
            if ((int)tabType == type || (int)tabType == 0)
            {
                item.SetActive(true);
                tempItemObj.Add(item);
            }
            else
            {
                item.SetActive(false);
            }
        }
        ReSortBagItem(tempItemObj);
        // Filler slots are sized from the visible item count; the layout is rebuilt right after so
        // the scroll view knows the new content height before it jumps to the top.
        CreateEmptySlot(tempItemObj.Count);

        //先更新畫面(讓滾動視窗知道長度)
        LayoutRebuilder.ForceRebuildLayoutImmediate(itemScrollRect.GetComponent<RectTransform>());
        //讓滾動視窗滾動到最上面
        itemScrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// 根據道具類別和優先級做道具排序
    /// </summary>
    /// <param name="itemList"></param>
    private void ReSortBagItem(List<GameObject> itemList)
    {
        itemList.Sort(delegate (GameObject frontObj, GameObject secondObj)
        {
            int fType = frontObj.GetComponent<Item_OneSlot2>().itemData.type;
            int fPriority = frontObj.GetComponent<Item_OneSlot2>().itemData.priority;
            // Type dominates the key: type 2, priority 5 gives 20005, which beats type 1, priority
            // 9999 at 19999. This holds while priorities stay below 10000.
            int front = fType * 10000 + fPriority;

            int sType = secondObj.GetComponent<Item_OneSlot2>().itemData.type;
            int sPriority = secondObj.GetComponent<Item_OneSlot2>().itemData.priority;
            int second = sType * 10000 + sPriority;
            return front.CompareTo(second);
        });
        // Sorting is ascending, so reversing puts the highest type and then the highest priority
        // first.
        itemList.Reverse();

        int index = 0;
        foreach (GameObject item in itemList)
        {
            // Moves the visible slots to the front of their parent in sorted order, so the layout
            // draws them first.
            item.transform.SetSiblingIndex(index);
            index++;
        }
    }

    /// <summary>
    /// 將道具一個個生成到背包裡
    /// </summary>
    private void CreateItemsAndSetInfo()
    {
        // Clears existing slots first so a repeated reply does not duplicate them.
        PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);

        // Entries with a count of zero or less get no slot.
        foreach (string key in playerItems.Keys)
        {
            //不顯示為 0 或小於 0 的道具
            if (playerItems[key] <= 0)
                continue;

            CreateItem(key);
        }
    }

    /// <summary>
    /// 生成道具到背包裡
    /// </summary>
    /// <param name="itemKey"></param>
    /// <param name="usePreload"></param>
    /// <param name="count">the count a slot created after the panel opened shows</param>
    private void CreateItem(string itemKey, bool usePreload = true, int count = 0)
    {
        // The item's static data, captured by the click handler below together with its key.
        Master_Data_Daily.Item_Data itemData = GameAPI.Instance.GetMaster_Data_Daily().item_data.GetData(itemKey);
        GameObject newObj = PoolManager.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);

        // The count shown in the info popup is read from playerItems when the slot is clicked, not
        // when the slot is created.
        UnityAction itemOneSlotClickEvent = delegate
        {
            PanelManager.Instance.ShowPopPanel(PopPanelType.ItemInfo);
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.ItemInfo, new object[] { itemData, playerItems[itemKey], itemKey });
        };

        // Slots created after the panel is already open (from UpdateItemCount) skip preload and show
        // the gained count: the bag data gets it when the obtain popup is confirmed.
        if (usePreload)
        {
            newObj.GetComponent<Item_OneSlot2>().
                   SetInfo(itemKey, playerItems[itemKey], ItemOneSlotType.Item, itemOneSlotClickEvent).
                   EnableLongPressShowItemDetail().UsePreload();
        }
        else
        {
            newObj.GetComponent<Item_OneSlot2>().
                   SetInfo(itemKey, count, ItemOneSlotType.Item, itemOneSlotClickEvent).
                   EnableLongPressShowItemDetail();
        }

        newObj.SetActive(true);
    }

    /// <summary>
    /// 建立空物件
    /// </summary>
    /// <param name="count"></param>
    private void CreateEmptySlot(int count)
    {
        // Old filler slots are always despawned, so each call replaces the filler rather than
        // adding to it.
        PoolManager.Instance.DespawnList(EMPTY_OBJ_TAG, m_EmptyObjList);

        int number;
        // Up to 10 items, the grid is filled to 20 cells in total: 3 items give 17 empties. These
        // values are 10 or more and skip the next branch.
        if (count <= 10)
        {
            number = 20 - count;
        }
        else
        {
            // Above 10 items, the remainder by 5 decides how many empties are added: 12 items give
            // 2, which becomes 8; 15 give 0, which becomes 5.
            number = count % 5;
        }

        if (number < 10)
        {
            number = (number == 0) ? 5 : 10 - number;
        }

        // Each filler is spawned into m_EmptyObjList so the next call can despawn all of them.
        for (int j = 0; j < number; j++)
        {
            GameObject newObj = PoolManager.Instance.SpawnInList(EMPTY_OBJ_TAG, emptyObj, m_EmptyObjList);
            newObj.SetActive(true);
        }
    }

    /// <summary>
    /// 回收背包中的道具物件
    /// </summary>
    private void Reset()
    {
        // Only item slots are returned here; filler slots are replaced by the next CreateEmptySlot
        // call.
        PoolManager.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
    }

    /// <summary>
    /// 註冊按鈕事件
    /// </summary>
    private void RegisterBtnsEvent()
    {
        foreach (GameObject go in tabs)
        {
            // All tab buttons share one handler, which works out which tab was pressed.
            EventListener.Get(go).onClick = OnClickFunction;
        }
    }

    /// <summary>
    /// 設置標籤多語系
    /// </summary>
    private void SetUILocalizationLabel()
    {
        // Labels are set by position, so the order of the tabs array must match these four keys.
        tabs[0].GetComponent<Text>("Text").text = Localization.GetString("020000001");
        tabs[1].GetComponent<Text>("Text").text = Localization.GetString("020000002");
        tabs[2].GetComponent<Text>("Text").text = Localization.GetString("020000003");
        tabs[3].GetComponent<Text>("Text").text = Localization.GetString("020000004");
    }

    /// <summary>
    /// 按鈕集中式監聽事件
    /// </summary>
    /// <param name="obj"></param>
    public void OnClickFunction(GameObject obj)
    {
        // Only clicks on buttons whose parent is named "Tabs" are handled; others are ignored.
        if (obj.transform.parent.name == "Tabs")
        {
            // Enum values of 4 and above have no tab button and are skipped; clicking the current
            // tab still plays the sound and rebuilds the view.
            foreach (BAG_TAB_TYPE bagType in Enum.GetValues(typeof(BAG_TAB_TYPE)))
            {

                //要在道具分頁裡找到有選取道具和配件的按鈕
                if ((int)bagType >= 4)
                    continue;

                if (obj == tabs[(int)bagType])
                {
                    AudioManager.Instance.PlayEffect("sys_ui_bo");
                    ChangeTab(bagType);
                }
            }
        }
    }

    /// <summary>
    /// 更新畫面上的道具
    /// </summary>
    /// <param name="addItemArray"></param>
    public void UpdateItemCount(ItemInfo[] addItemArray)
    {
        // Only entries of type Item are applied; other reward types are ignored.
        for (int i = 0; i < addItemArray.Length; i++)
        {
            if (addItemArray[i].type == ItemOneSlotType.Item)
            {
                //原有道具，直接加到現有數量
                if (itemScrollRect.gameObject.transform.Find("Item_List/" + addItemArray[i].id) != null)
                {
                    // An existing slot is found by a child named with the item id under Item_List;
                    // its count is added to, not replaced.
                    int newCount = addItemArray[i].count;
                    if (newCount > 0)
                    {
                        GameObject itemObj = itemScrollRect.transform.Find("Item_List/" + addItemArray[i].id).gameObject;
                        itemObj.GetComponent<Item_OneSlot2>().count += newCount;
                        itemObj.GetComponent<Item_OneSlot2>().SetCountAndCostAndExpText();
                    }
                    else
                    {
                        // A zero count also reaches this branch and is logged.
                        Debug.LogError("禮包開啟後贈送的道具(" + addItemArray[i].id + ")的數量是負數的");
                    }
                }
                //新道具，判斷是否為道具後新增
                else if (GameAPI.Instance.GetMaster_Data_Daily().item_data.ContainsKey(addItemArray[i].id))
                {
                    // A new item gets a slot only if its type is 3 or less; no slot is made for
                    // higher types, and nothing is logged.
                    int itemType = GameAPI.Instance.GetMaster_Data_Daily().item_data.GetData(addItemArray[i].id).type;
                    if (itemType <= 3)
                        CreateItem(addItemArray[i].id, false, addItemArray[i].count);
                }
                else
                {
                    Debug.LogError(addItemArray[i].id + " 不在 Master_Data_Daily.Item_Data 中");
                }
            }
        }

        //更新元件在背包中顯示
        OpenItemsWithTargetTab(nowTab);
    }

    /// <summary>
    /// 更新畫面上的道具
    /// </summary>
    /// <param name="id"></param>
    /// <param name="count"></param>
    public void UpdateItemCount(string id, int count)
    {
        // Here count is a change that can be negative: a slot holding 3 that gets -3 reaches 0 and
        // is removed.
        if (itemScrollRect.gameObject.transform.Find("Item_List/" + id) != null)
        {
            var itemObj = itemScrollRect.transform.Find("Item_List/" + id).gameObject;
            if (itemObj.GetComponent<Item_OneSlot2>().count + count <= 0)
            {
                PoolManager.Instance.Despawn(ITEM_OBJ_TAG, itemObj);
                // It must also leave m_ItemObjList, or a later DespawnList or tab filter would
                // still touch the returned object.
                m_ItemObjList.Remove(itemObj);
            }
            else
            {
                itemObj.GetComponent<Item_OneSlot2>().count += count;
                itemObj.GetComponent<Item_OneSlot2>().SetCountAndCostAndExpText();
            }
        }
        else if (id == CONST.EQUIP_FRAGMENT_KEY)
        {
            // The equipment-fragment key is the one unknown id that gets a new slot here; it is
            // not re-sorted, and the filler slots are not rebuilt.
            Master_Data_Daily.Item_Data itemData = GameAPI.Instance.GetMaster_Data_Daily().item_data.GetData(CONST.EQUIP_FRAGMENT_KEY);
            GameObject newObj = PoolManager.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);

            // The popup shows the count passed in when this slot was made, even if later calls
            // change the slot's count.
            UnityAction itemOneSlotClickEvent = delegate
            {
                PanelManager.Instance.ShowPopPanel(PopPanelType.ItemInfo);
                PanelManager.Instance.SetPopPanelInfo(PopPanelType.ItemInfo, new object[] { itemData, count, CONST.EQUIP_FRAGMENT_KEY });
            };

            newObj.GetComponent<Item_OneSlot2>().SetInfo(CONST.EQUIP_FRAGMENT_KEY, count, ItemOneSlotType.Item, itemOneSlotClickEvent);
            // The slot is shown only if the All tab or the fragment's own type tab is open,
            // matching the rule in OpenItemsWithTargetTab.
            if ((int)nowTab == 0 || (int)nowTab == GameAPI.Instance.GetMaster_Data_Daily().item_data.GetData(CONST.EQUIP_FRAGMENT_KEY).type)
            {
                newObj.SetActive(true);
            }
            else
            {
                newObj.SetActive(false);
            }
        }
        else
        {
            // Any other unknown id only shows a short toast with a localized text followed by the
            // id.
            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000055") + id, 1);
        }

        //先更新畫面(讓滾動視窗知道長度)
        LayoutRebuilder.ForceRebuildLayoutImmediate(itemScrollRect.GetComponent<RectTransform>());
        //讓滾動視窗滾動到最上面
        itemScrollRect.verticalNormalizedPosition = 1;
    }
}
