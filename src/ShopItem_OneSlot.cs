/*
 * Shows one item in the shop list and opens the buy pop-up when the item is tapped. SetInfo stores
 * the server entry and looks up the item's master data. For stores other than Normal and Travel,
 * it rebuilds the price from that master data and clears the discount. It then fills in the icon,
 * the cost and the sold-out look. OnClick passes the stored entry, master data, index and store
 * type to the ShopBuy pop panel.
 */
using APIClass;
using ENUM;
using ElneRo;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopItem_OneSlot : MonoBehaviourExtend, IReset
{
    public GameObject itemObj;
    public GameObject costObj;
    public GameObject newObj;
    public GameObject fanObj;
    public GameObject soldOutObj;
    public Material grayMaterial;

    public Text itemNameText;

    /// <summary>
    /// Created here so the field is never null before SetInfo first replaces it.
    /// </summary>
    public Player_Shop_Info.Item_List shopItemInfo = new Player_Shop_Info.Item_List();

    Master_Data_Daily.Item_Data itemDetailInfo;

    SHOP_STORE_TYPE shopStoreType;

    int itemIndex;
    bool isEventItem;

    /// <summary>
    /// Clears the cost sprite and the inner item slot so a pooled slot shows nothing from its last
    /// use.
    /// </summary>
    public void Reset()
    {
        costObj.GetComponent<Image>("Image").sprite = null;
        itemObj.GetComponent<Item_OneSlot2>().Reset();
    }

    private void Awake()
    {
        // Clicks anywhere on the slot open the buy pop-up.
        EventListenerScroll.Get(gameObject).onClick = OnClick;
    }

    private void OnClick(GameObject go)
    {
        // Passes this component and the index along with the item data, so the pop panel has
        // everything it needs to buy this exact entry.
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.ShopBuy, shopItemInfo, itemDetailInfo, GetComponent<ShopItem_OneSlot>(), isEventItem, itemIndex, shopStoreType);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.ShopBuy);
    }

    public void SetInfo(Player_Shop_Info.Item_List itemInfo, bool _isEventItem, int index ,SHOP_STORE_TYPE _shopStoreType)
    {
        shopItemInfo = itemInfo;
        itemDetailInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(shopItemInfo.item_id);

        isEventItem = _isEventItem;
        itemIndex = index;
        shopStoreType = _shopStoreType;

        if (shopStoreType != SHOP_STORE_TYPE.Normal && shopStoreType != SHOP_STORE_TYPE.Travel)
        {
            // The price is read from the master-data field named "buy_" plus the currency enum
            // name, times item_count. For example, a value of 50 with a count of 3 gives 150.
            shopItemInfo.price = Utility.GetValue<int>(itemDetailInfo, "buy_" + (Currency)shopItemInfo.currency_type) * shopItemInfo.item_count;
            shopItemInfo.discount = 0;
        }

        SetItem();
        SetCost();
        CheckSoldOut();
    }

    public void CheckSoldOut()
    {
        // A stock of zero or below counts as sold out.
        var soldOut = shopItemInfo.item_stock <= 0;
        var SoldOutText = soldOutObj.GetComponent<Text>("Text");

        itemObj.GetComponent<RawImage>("Item_RawImage").material = soldOut ? grayMaterial : null;
        itemObj.GetComponent<Image>("Frame_Image").material = soldOut ? grayMaterial : null;
        itemObj.GetComponent<Image>("Currency_Image").material = soldOut ? grayMaterial : null;

        fanObj.SetActive(!soldOut && shopItemInfo.discount > 0);
        // When the item is not sold out, the discount table is indexed with the discount's string
        // even when it is 0, so that key must exist for the lookup to succeed.
        fanObj.GetComponent<Text>("Text").text = soldOut ? string.Empty : Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().shop_discount_data[shopItemInfo.discount.ToString()]);

        soldOutObj.SetActive(soldOut);
        SoldOutText.text = soldOut ? Localization.GetString("001000005") : string.Empty;
    }

    private void SetCost()
    {
        costObj.GetComponent<Image>("Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.currencySpriteMapDic[(Currency)shopItemInfo.currency_type]);
        // "N0" prints the price with group separators and no decimals, using the current culture.
        costObj.GetComponent<Text>("Value_Text").text = shopItemInfo.price.ToString("N0");
    }

    private void SetItem()
    {
        // The GameObject is renamed to the item id.
        gameObject.name = shopItemInfo.item_id;
        itemNameText.text = MonoBehaviourSingleton<DataManager>.Instance.GetItemName(shopItemInfo.item_id);

        // A tap on the inner item icon goes through the same OnClick as a tap on the slot.
        UnityAction onclickFunc = () =>
        {
            OnClick(gameObject);
        };
        itemObj.GetComponent<Item_OneSlot2>().SetInfo(shopItemInfo.item_id, shopItemInfo.item_count, ItemOneSlotType.Item, onclickFunc)
            .UsePreload();
    }
}
