/*
 * Shows the universal souls to be spent and the souls to be gained, and sends the trade to the
 * server on confirm. SetInfo must run before In, which fills both item slots from the stored
 * values. Confirm calls Player_Soul_Frag_Mixing with OnExchange as the callback, while cancel only
 * closes the popup.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_SoulExchangeConfirm : GamePanel
{
    public GameObject forExchangeItem_Obj;
    public GameObject getSoulItem_Obj;
    public GameObject confirm_Btn;
    public GameObject cancel_Btn;

    /// <summary>
    /// Universal souls spent, which is also the amount deducted locally on success.
    /// </summary>
    private int exchangeCount;
    /// <summary>
    /// Souls gained, used only to fill the gained slot.
    /// </summary>
    private int exchangeNum;
    private string ItemId;
    private string afterItemId;
    private int targetStar;

    public Text title_Text;
    public Text exchangeTitle_Text;
    public Text getTitle_Text;
    public Text confirm_Text;

    void Start()
    {
        EventListener.Get(confirm_Btn).onClick = OnClickFunction;
        EventListener.Get(cancel_Btn).onClick = OnClickFunction;

        title_Text.text = Localization.GetString("016000012");
        getTitle_Text.text = Localization.GetString("020000026");
        exchangeTitle_Text.text = Localization.GetString("020000025");
        confirm_Text.text = Localization.GetString("020000026");

        Utility.GetComponent<Text>(cancel_Btn, "Text").text = Localization.GetString("016000006");
        Utility.GetComponent<Text>(confirm_Btn, "Text").text = Localization.GetString("016000005");
    }

    void Update()
    {
    }
    
    public override void SetInfo(params object[] _data)
    {
        // Indexes match the argument order passed by Popup_SoulExchange when confirm is pressed.
        this.ItemId = Utility.LoadString(_data[0], string.Empty);
        this.afterItemId = Utility.LoadString(_data[1], string.Empty);
        this.exchangeCount = Utility.LoadInt(_data[2], 0);
        this.exchangeNum = Utility.LoadInt(_data[3], 0);
        this.targetStar = Utility.LoadInt(_data[4], 0);
    }
    public override void In()
    {
        this.forExchangeItem_Obj.GetComponent<Item_OneSlot2>().SetInfo(this.ItemId, this.exchangeCount, ENUM.ItemOneSlotType.Item, null);
        this.getSoulItem_Obj.GetComponent<Item_OneSlot2>().SetInfo(this.afterItemId, this.exchangeNum, 1, ENUM.ItemOneSlotType.Item, null);
        base.In();
    }

    void OnClickFunction(GameObject btn)
    {
        if (btn == confirm_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // The request carries the target soul, the amount spent and the target star; the
            // gained count is not sent.
            GameAPI.Instance.Player_Soul_Frag_Mixing(this.afterItemId, this.exchangeCount, this.targetStar, this.OnExchange, true, null);
        }
        else if (btn == cancel_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExchangeSoulConfirm);
        }
    }

    /// <summary>
    /// The panel closes only on success; on failure it stays open so the player can retry or
    /// cancel. On success the spent souls are deducted, the exchange popup is redrawn and the soul
    /// list is fetched again for the combine popup.
    /// </summary>
    void OnExchange(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            // Deduction comes before ResetInfo so that the exchange popup reads the reduced
            // balance.
            DataManager.Instance.DeductPlayerItem(this.ItemId, this.exchangeCount);
            PanelManager.Instance.GetPopPanelScript<Popup_SoulExchange>(ENUM.PopPanelType.SoulExchange).ResetInfo();
            // Refreshes the combine popup's soul list through its OnRefresh callback once the
            // server responds.
            GameAPI.Instance.Player_Get_Soul_List(PanelManager.Instance.GetPopPanelScript<Popup_SoulCombine>(ENUM.PopPanelType.SoulCombine).OnRefresh);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ExchangeSoulConfirm);
        }
    }
}
