/*
 * Shows a purchase popup for one shop item and sends the buy request. SetInfo stores the item data
 * and store context, then fills the name, descriptions, price and sold-out state. On buy, the
 * player's balance in the item's currency is checked against the price: if it is short, a toast is
 * shown, otherwise the server request is sent and a success updates inventory, stock and the
 * shop's currency display.
 */
using APIClass;
using ENUM;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using static ElneRo.EventListener;

public class Popup_ShopBuy : GamePanel {
    public GameObject closeBtn;
    public GameObject buyBtn;
    public GameObject itemObj;
    public Text itemNameText;
    public Text soldOutText;
    public Text costTitleText;
    public Image costImage;
    public Text costValueText;
    public Text desc1Text;
    public Text desc2Text;
    /// <summary>
    /// Item record passed in by SetInfo; its currency_type, price, item_stock, item_id and
    /// item_count drive both the display and the purchase.
    /// </summary>
    public Player_Shop_Info.Item_List shopItemInfo = new Player_Shop_Info.Item_List();
    Master_Data_Daily.Item_Data itemDetailInfo;
    /// <summary>
    /// Slot script in the shop list whose stock and sold-out view are updated after a successful
    /// buy.
    /// </summary>
    ShopItem_OneSlot targetShopItemScript;
    private bool isEventItem;
    private int itemIndex;//當前項目的index
    ENUM.SHOP_STORE_TYPE shopStoreType;
    private void Awake() {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }
    private void SetUILocalizationLabel() {
        soldOutText.text = Localization.GetString("001000005");
        costTitleText.text = Localization.GetString("001000055");
    }
    public override void In() {
        // Queries quartz and player data before showing, feeding the balances read when buy is
        // clicked.
        GameManager.Instance.Player_Query_Quartz(null);
        GameManager.Instance.Player_Me(null);
        base.In();
    }
    /// <summary>
    /// Expects at least six arguments in this fixed order; a shorter array or a wrong type throws
    /// at the index or cast.
    /// </summary>
    public override void SetInfo(params object[] _data) {
        shopItemInfo = (Player_Shop_Info.Item_List)_data[0];
        itemDetailInfo = (Master_Data_Daily.Item_Data)_data[1];
        targetShopItemScript = (ShopItem_OneSlot)_data[2];
        isEventItem = Utility.LoadBool(_data[3]);
        itemIndex = Utility.LoadInt(_data[4]);
        shopStoreType = (ENUM.SHOP_STORE_TYPE)_data[5];
        SetItem();
        SetCost();
        CheckSoldOut();
    }
    void SetCost() {
        costImage.sprite = SpriteManager.Instance.LoadSprite(CONST.currencySpriteMapDic[(ENUM.Currency)shopItemInfo.currency_type]);
        costValueText.text = shopItemInfo.price.ToString();
    }
    void CheckSoldOut() {
        // Stock of zero or less hides the buy button and shows the sold-out label, e.g. stock 0
        // leaves only the label visible.
        buyBtn.SetActive(shopItemInfo.item_stock > 0);
        soldOutText.gameObject.SetActive(shopItemInfo.item_stock <= 0);
    }
    void SetItem() {
        desc1Text.text = Localization.GetString(itemDetailInfo.description_1);
        desc2Text.text = Localization.GetString(itemDetailInfo.description_2);
        itemNameText.text = DataManager.Instance.GetItemName(shopItemInfo.item_id);
        itemObj.GetComponent<Item_OneSlot2>().SetInfo(shopItemInfo.item_id, shopItemInfo.item_count, ENUM.ItemOneSlotType.Item, null);
    }
    private void RegisterBtnEvent() {
        EventListener.Get(closeBtn).onClick = (VoidDelegate)((go) => {
            OnClickFunction(go);
        });
        EventListener.Get(buyBtn).onClick = (VoidDelegate)((go) => {
            OnClickFunction(go);
        });
    }

    private void OnClickFunction(GameObject go) {
        if (go == closeBtn) {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.ShopBuy);
        } else if (go == buyBtn) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Holds the item price, compared against the player's balance below.
            int nextRefreshSec = shopItemInfo.price;
            int refreshTime = DataManager.Instance.GetPlayer_Shop_Infos()[shopStoreType].refresh_time;
            int currency;
            // Quartz uses the player's total from DataManager; any other currency is read from
            // user_data by the enum member's name.
            if ((Currency)shopItemInfo.currency_type == Currency.quartz) {
                currency = DataManager.Instance.GetPlayerTotalQuartz();
            } else {
                currency = Utility.GetValue<int>(GameAPI.Instance.GetPlayer_Me().user_data, ((Currency)shopItemInfo.currency_type).ToString());
            }

            // E.g. price 300 with balance 250 shows the not-enough toast and closes the popup
            // without a server call.
            if (currency < nextRefreshSec) {
                PanelManager.Instance.ShowToastMessage(string.Format(Localization.GetString("023000030"), (object)DataManager.Instance.GetCurrencyName(shopItemInfo.currency_type)), 1f);
                PanelManager.Instance.ClosePopPanel(PopPanelType.ShopBuy);
            } else {
                GameAPI.Instance.Player_Buy_Shop_Item((int)shopStoreType, itemIndex, isEventItem, refreshTime, (isSuccess, errorCode, userData) => {
                    if (isSuccess) {
                        DataManager.Instance.AddPlayerItem(shopItemInfo.item_id, shopItemInfo.item_count);
                        // Stock is decremented on both the slot's record and the cached shop list
                        // entry, then the slot re-checks its sold-out state.
                        targetShopItemScript.shopItemInfo.item_stock--;
                        DataManager.Instance.GetPlayer_Shop_Infos()[shopStoreType].item_list[itemIndex].item_stock--;
                        targetShopItemScript.CheckSoldOut();
                        // The currency display is only refreshed when the shop panel is the
                        // current panel.
                        if (PanelManager.Instance.CurrentPanel.type == GamePanelType.Shop) {
                            PanelManager.Instance.GetPanelScript<Shop_Main>(GamePanelType.Shop, PanelType.Main).RefreshCurrency();
                        }
                    }
                    // Closes the popup on both success and failure.
                    PanelManager.Instance.ClosePopPanel(PopPanelType.ShopBuy);
                }, true, null);
            }
        }
    }
}
