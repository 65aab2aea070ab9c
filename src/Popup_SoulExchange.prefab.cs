/*
 * Lets the player pick how many universal souls to trade for copies of one soul at a target star,
 * then passes that choice to the confirmation popup. SetInfo stores the soul id, target star and
 * owned count. In derives the exchange rate from those values, so it must run after SetInfo. The
 * slider and the min, max, minus and plus buttons all go through UpdateExchangeCount, which clamps
 * the amount and rounds it down to a multiple of the rate. After a successful trade, the
 * confirmation popup calls ResetInfo.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_SoulExchange : GamePanel
{
	private string mainSoulID;
	/// <summary>
	/// Universal souls chosen to spend, kept a whole multiple of exchangeRate by
	/// UpdateExchangeCount.
	/// </summary>
	private int exchangeCount;
	/// <summary>
	/// Universal souls the player owns, used as the upper bound for exchangeCount.
	/// </summary>
	private int itemCount;
	private int targetStar;

	public GameObject close_Btn;
	public GameObject itmeForExchange;
	public GameObject getSoul;

	public Text forExchangeItemTitleText;
	public Text getSoulTitleText;
	public Text minText;
	public Text maxText;
	public GameObject min_Btn;
	public GameObject max_Btn;
	public GameObject dec_Btn;
	public GameObject add_Btn;
	public Text ExchangeAmountText;
	public Text ExchangeAmountTitleText;
	public Text exchangeRateText;
	public Text exchangeRateTitleText;
	public Slider exchangeSlider;
	public GameObject confirm_Btn;

	/// <summary>
	/// Universal souls needed per target soul, set in In and ResetInfo.
	/// </summary>
	int exchangeRate;

    public Text Title_Text;

	void Start()
	{
		this.forExchangeItemTitleText.text = Localization.GetString("020000019");
		this.getSoulTitleText.text = Localization.GetString("020000020");
        this.minText.text = Localization.GetString("020000023");
        this.maxText.text = Localization.GetString("020000024");
		ExchangeAmountTitleText.text = Localization.GetString("020000021");
        this.exchangeRateTitleText.text = Localization.GetString("020000006");
		
		EventListener.Get(close_Btn).onClick = OnClickFunction;
        // Slider moves and button presses share UpdateExchangeCount, so both follow the same
        // clamping and rounding.
        this.exchangeSlider.onValueChanged.AddListener((a) => { this.ChangeScrollPos(); });
        EventListener.Get(this.min_Btn).onClick = OnClickFunction;
        EventListener.Get(this.max_Btn).onClick = OnClickFunction;
        EventListener.Get(this.dec_Btn).onClick = OnClickFunction;
        EventListener.Get(this.add_Btn).onClick = OnClickFunction;
        EventListener.Get(this.confirm_Btn).onClick = OnClickFunction;

		Utility.GetComponent<Text>(confirm_Btn, "Text").text = Localization.GetString("020000022");

        Title_Text.text = Localization.GetString("020000022");
	}
	

	void Update()
	{
	}

	public void ChangeScrollPos()
	{
        UpdateExchangeCount((int)(this.exchangeSlider.value));
	}
	private void UpdateExchangeCount(int count)
	{
		// Out-of-range requests are clamped and the matching min or max label turns green. For
		// example, pressing plus at 80 owned with rate 40 asks for 120, which is cut to 80.
		if(count > itemCount)
		{
			count = itemCount;
			this.maxText.color = new Color(143 / 255f, 255 / 255f, 114 / 255f);
            this.minText.color = Color.white;
		} else if (count < 0)
		{
			count = 0;
			this.minText.color = new Color(143 / 255f, 255 / 255f, 114 / 255f);
            this.maxText.color = Color.white;
        } else
		{
			this.minText.color = Color.white;
			this.maxText.color = Color.white;
		}
        this.exchangeCount = count;
        // Rounds down to whole exchanges. With rate 40, a slider value of 95 loses 95 % 40 = 15
        // and becomes 80, which yields 80 / 40 = 2 souls.
        if(this.exchangeCount % this.exchangeRate != 0)
        {
            this.exchangeCount -= this.exchangeCount % this.exchangeRate;
        }
		// The spent slot shows a negative count, and the gained slot shows the whole souls
		// obtained.
		this.itmeForExchange.GetComponent<Item_OneSlot2>().UpdateCountText(-this.exchangeCount, false, true);
        this.getSoul.GetComponent<Item_OneSlot2>().UpdateCountText(this.exchangeCount / this.exchangeRate, true, true);

        this.ExchangeAmountText.text = this.exchangeCount.ToString();
        // Writing the slider back fires onValueChanged and re-enters this method with the already
        // rounded value. That call sets the same value again, so the event stops there.
        this.exchangeSlider.value = this.exchangeCount;
    }
    public override void SetInfo(params object[] _data)
    {
		this.mainSoulID = Utility.LoadString(_data[0], string.Empty);
		this.targetStar = Utility.LoadInt(_data[1], 0);
        // The slider spans the whole owned count, so positions past the last full exchange snap
        // down in UpdateExchangeCount.
        this.exchangeSlider.maxValue = DataManager.Instance.GetPlayerItem("soul_universal");
        this.itemCount = DataManager.Instance.GetPlayerItem("soul_universal");
	}
	public override void In()
	{
        this.itmeForExchange.GetComponent<Item_OneSlot2>().SetInfo("soul_universal", DataManager.Instance.GetPlayerItem("soul_universal"), ENUM.ItemOneSlotType.Item, null);
		this.getSoul.GetComponent<Item_OneSlot2>().SetInfo(mainSoulID, 0, targetStar, ENUM.ItemOneSlotType.Item, null);
        this.ExchangeAmountText.text = "0";
        // The rate doubles per star above one. Target star 3 with a base of 10 from plus_img gives
        // 2^2 * 10 = 40 universal souls per soul.
        this.exchangeRate = (int)Math.Pow(2, (targetStar - 1)) * Utility.LoadInt(DataManager.Instance.GetItemData(mainSoulID).plus_img, 0);
        this.exchangeRateText.text = exchangeRate + ":1";

        // Must follow the exchangeRate assignment, because the rounding step takes a modulo by it.
        this.UpdateExchangeCount(0);
        
        base.In();
	}

    /// <summary>
    /// Re-reads the owned count after a trade so the slider range and spent slot match the new
    /// balance. It recomputes the rate but leaves exchangeCount and the slider position unchanged.
    /// </summary>
    public void ResetInfo()
    {
        this.itemCount = DataManager.Instance.GetPlayerItem("soul_universal");
        this.exchangeSlider.maxValue = DataManager.Instance.GetPlayerItem("soul_universal");
        this.itmeForExchange.GetComponent<Item_OneSlot2>().SetInfo("soul_universal", DataManager.Instance.GetPlayerItem("soul_universal"), ENUM.ItemOneSlotType.Item, null);
        this.getSoul.GetComponent<Item_OneSlot2>().SetInfo(mainSoulID, 0, targetStar, ENUM.ItemOneSlotType.Item, null);
        this.ExchangeAmountText.text = this.exchangeCount.ToString();
        this.exchangeRate = (int)Math.Pow(2, (targetStar - 1)) * Utility.LoadInt(DataManager.Instance.GetItemData(mainSoulID).plus_img, 0);
        this.exchangeRateText.text = exchangeRate + ":1";
    }

    void OnClickFunction(GameObject btn)
	{
		if (btn == close_Btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.SoulExchange);
		}
        else if(btn == this.min_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            this.UpdateExchangeCount(0);
        }
        else if (btn == this.max_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            this.UpdateExchangeCount(this.itemCount);
        }
        else if (btn == this.dec_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            this.UpdateExchangeCount(this.exchangeCount - this.exchangeRate);
        }
        else if (btn == this.add_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            this.UpdateExchangeCount(this.exchangeCount + this.exchangeRate);
        }
        else if (btn == this.confirm_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Arguments follow the order Popup_SoulExchangeConfirm.SetInfo reads them: spent item
            // id, target soul id, amount spent, souls gained, target star.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ExchangeSoulConfirm, "soul_universal", this.mainSoulID, this.exchangeCount, this.exchangeCount / this.exchangeRate, this.targetStar);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ExchangeSoulConfirm);
        }
	}
}
