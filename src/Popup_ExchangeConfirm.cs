using CLASS;
using ElneRo;
using ENUM;
using UnityEngine;

/// <summary>
/// Last step of selling from the bag, after Popup_UniversalExchange: shows the items given and
/// the currency received, and on confirm sells them with Player_Item_Sell.
/// </summary>
public class Popup_ExchangeConfirm : GamePanel
{
    public GameObject close_btn;
    public GameObject confirm_btn;
    public GameObject item_Obj;
    public GameObject target_Obj;

    private string itemId;
    private int count;
    private string targetId;
    private int amount;

    private void Awake()
    {
        EventListener.Get(close_btn).onClick = OnClickFunction;
        EventListener.Get(confirm_btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// _data is the item id, how many are sold, the currency id received and how much of it.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        itemId = Utility.LoadString(_data[0]);
        count = Utility.LoadInt(_data[1]);
        targetId = Utility.LoadString(_data[2]);
        amount = Utility.LoadInt(_data[3]);

        item_Obj.GetComponent<Item_OneSlot2>().SetInfo(itemId, count, ItemOneSlotType.Item);
        target_Obj.GetComponent<Item_OneSlot2>().SetInfo(targetId, amount, ItemOneSlotType.Currency);
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == close_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.ExchangeConfirm);
        }
        else if (btn == confirm_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            GameAPI.Instance.Player_Item_Sell(itemId, count, OnPlayer_Item_Sell);
        }
    }

    /// <summary>
    /// The currency itself arrives with the reply's refresh notification; here the items leave
    /// the local bag and the popups of the sale close.
    /// </summary>
    private void OnPlayer_Item_Sell(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
        {
            return;
        }

        DataManager.Instance.DeductPlayerItem(itemId, count);
        if (PanelManager.Instance.CurrentPanel != null && PanelManager.Instance.CurrentPanel.type == GamePanelType.Bag)
        {
            PanelManager.Instance.GetPanelScript<Bag_Main>(GamePanelType.Bag, PanelType.Main).UpdateItemCount(itemId, -count);
        }

        PanelManager.Instance.ClosePopPanel(PopPanelType.ExchangeConfirm);
        PanelManager.Instance.ClosePopPanel(PopPanelType.UniversalExchange);
        PanelManager.Instance.ClosePopPanel(PopPanelType.ItemInfo);
        GameManager.Instance.ShowCommonObtain(new ItemInfo[] { new ItemInfo(targetId, ItemOneSlotType.Currency, amount, 0) });
    }
}
