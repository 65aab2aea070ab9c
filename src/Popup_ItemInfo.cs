using APIClass;
using CLASS;
using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Item detail opened from the bag: icon, name, count held and descriptions, with the actions the
/// item allows. Use (items of the Item tab) opens one with Player_Item_Use and shows what it gave;
/// sell (items with a sale price) goes on to Popup_UniversalExchange and Popup_ExchangeConfirm;
/// convert (items with a fragment rate) turns the whole stack into equipment fragments with
/// Player_Item_Frag.
/// </summary>
public class Popup_ItemInfo : GamePanel
{
    public GameObject close_btn;
    public GameObject use_btn;
    public GameObject sell_btn;
    public GameObject frag_btn;
    public GameObject item_Obj;
    public Text name_Text;
    public Text count_Text;
    public Text desc1_Text;
    public Text desc2_Text;

    private Master_Data_Daily.Item_Data itemData;
    private int count;
    private string itemId;

    private void Awake()
    {
        EventListener.Get(close_btn).onClick = OnClickFunction;
        EventListener.Get(use_btn).onClick = OnClickFunction;
        EventListener.Get(sell_btn).onClick = OnClickFunction;
        EventListener.Get(frag_btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// _data is the item's master data, the count held and the item id. The bag shows the popup
    /// before it sets the data, so everything is filled here rather than in In.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        itemData = (Master_Data_Daily.Item_Data)_data[0];
        count = Utility.LoadInt(_data[1]);
        itemId = Utility.LoadString(_data[2]);

        item_Obj.GetComponent<Item_OneSlot2>().SetInfo(itemId, count, ItemOneSlotType.Item);
        name_Text.text = DataManager.Instance.GetItemName(itemId);
        count_Text.text = count.ToString();
        desc1_Text.text = Localization.GetString(itemData.description_1);
        desc2_Text.text = Localization.GetString(itemData.description_2);

        use_btn.SetActive(itemData.type == (int)BAG_TAB_TYPE.Item);
        sell_btn.SetActive(itemData.sale_price > 0);
        frag_btn.SetActive(itemData.frag_ex_rate > 0);
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == close_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.ItemInfo);
        }
        else if (btn == use_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            GameAPI.Instance.Player_Item_Use(itemId, string.Empty, 1, OnPlayer_Item_Use);
        }
        else if (btn == sell_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // The exchange popup takes the same three values: it picks how many to sell.
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.UniversalExchange, itemData, count, itemId);
            PanelManager.Instance.ShowPopPanel(PopPanelType.UniversalExchange);
        }
        else if (btn == frag_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            int fragBefore = DataManager.Instance.GetPlayerItem(CONST.EQUIP_FRAGMENT_KEY);
            GameAPI.Instance.Player_Item_Frag(itemId, count, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    // The reply carries no items, so the bag is fetched again to learn how many
                    // fragments the stack gave.
                    GameAPI.Instance.Player_Item((isSuccess2, errorCode2, userData2) =>
                    {
                        if (isSuccess2)
                        {
                            OnFragDone(DataManager.Instance.GetPlayerItem(CONST.EQUIP_FRAGMENT_KEY) - fragBefore);
                        }
                    });
                }
            });
        }
    }

    private void OnPlayer_Item_Use(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
        {
            return;
        }

        DataManager.Instance.DeductPlayerItem(itemId, 1);

        Player_Item_Use.Receive_List[] receiveList = GameAPI.Instance.GetPlayer_Item_Use().receive_list;
        ItemInfo[] items = new ItemInfo[receiveList == null ? 0 : receiveList.Length];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = new ItemInfo(receiveList[i].reward_id, (ItemOneSlotType)receiveList[i].reward_type, receiveList[i].quantity, receiveList[i].reward_lv);
        }

        Bag_Main bag = GetBag();
        if (bag != null)
        {
            bag.UpdateItemCount(itemId, -1);
            bag.UpdateItemCount(items);
        }

        PanelManager.Instance.ClosePopPanel(PopPanelType.ItemInfo);
        // true: the items are added to the local bag data when the obtain popup is confirmed.
        GameManager.Instance.ShowCommonObtain(items, true);
    }

    private void OnFragDone(int fragGained)
    {
        Bag_Main bag = GetBag();
        if (bag != null)
        {
            bag.UpdateItemCount(itemId, -count);
            if (fragGained > 0)
            {
                bag.UpdateItemCount(CONST.EQUIP_FRAGMENT_KEY, fragGained);
            }
        }

        PanelManager.Instance.ClosePopPanel(PopPanelType.ItemInfo);
        if (fragGained > 0)
        {
            // The bag data was fetched fresh, so nothing is added locally.
            GameManager.Instance.ShowCommonObtain(new ItemInfo[] { new ItemInfo(CONST.EQUIP_FRAGMENT_KEY, ItemOneSlotType.Item, fragGained, 0) });
        }
    }

    /// <summary>
    /// The bag screen, when it is the one shown.
    /// </summary>
    private static Bag_Main GetBag()
    {
        if (PanelManager.Instance.CurrentPanel == null || PanelManager.Instance.CurrentPanel.type != GamePanelType.Bag)
        {
            return null;
        }
        return PanelManager.Instance.GetPanelScript<Bag_Main>(GamePanelType.Bag, PanelType.Main);
    }
}
