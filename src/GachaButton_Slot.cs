/*
 * Drives one draw button for a single gacha entry: it shows the draw count, price, currency icon
 * and state hints, and runs a purchase when clicked. SetInfo stores the list data, the entry index
 * (gachaSeries) and the display index, and every later method reads them. A click opens a
 * confirmation dialog. Its confirm action, GoGacha, chooses how to pay (held items, daily free
 * draws or currency). The draw request then calls back into OnGachaDraw, which opens the result
 * panel. With reGacha set, only the button label and its visibility are refreshed.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GachaButton_Slot : MonoBehaviour
{
    public GameObject state_obj;
    public GameObject point_obj;
    public VerticalLayoutGroup amount_root;
    public GameObject discountAmount_obj;
    public GameObject amount_obj;
    public GameObject gacha_btn;
    /// <summary>
    /// The whole list the button belongs to; gachaSeries indexes its gachas array, and gachaIndex
    /// is passed on to the result panel.
    /// </summary>
    APIClass.Gacha_List.Gacha_List_Data gacha_Data;
    int gachaSeries, gachaIndex;
    bool isReGacha;

    void Start()
    {
        // Adds to any existing click handlers rather than replacing them.
        EventListener.Get(gacha_btn).onClick += OnClickFunction;
    }

    public void SetInfo(APIClass.Gacha_List.Gacha_List_Data data, int series, int index, bool reGacha = false)
    {
        // The fields are stored before branching so a re-draw button still has the data that the
        // click path reads.
        isReGacha = reGacha;
        gacha_Data = data;
        gachaSeries = series;
        gachaIndex = index;
        if (!reGacha)
        {
            // Init must run before CheckState, because the Discount branch writes the tip text
            // without enabling state_obj and relies on Init having made it visible.
            Init();
            // A frequency above 10 is shown as a bonus draw: frequency 11 gives "10 + 1", and
            // frequency 1 gives "1".
            string chunkStr = (int)gacha_Data.gachas[gachaSeries].frequency > 10 ? "10 + 1" : ElneRo.Utility.LoadString(gacha_Data.gachas[gachaSeries].frequency);
            Utility.GetComponent<Text>(gacha_btn, "Btn_Text").text = string.Format(Localization.GetString("023000003"), chunkStr);
            // Init has just reset the colors to white, so only a stopped entry ends up gray.
            if (MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.Stop)
            {
                Utility.GetComponent<Text>(gacha_btn, "Btn_Text").color = Color.gray;
                Utility.GetComponent<Image>(gacha_btn, "Btn_Image").color = Color.gray;
            }
            CheckState();
            GetIcon();
        }
        else
        {
            // On the re-draw path a stopped entry hides the button entirely instead of graying it
            // out.
            if (MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)data.gachas[series].state) == ENUM.GACHA_STATE.Stop)
            {
                gacha_btn.SetActive(false);
            }
            else
            {
                gacha_btn.SetActive(true);
                string chunkStr = (int)data.gachas[series].frequency > 10 ? "10 + 1" : ElneRo.Utility.LoadString(data.gachas[series].frequency);
                Utility.GetComponent<Text>(gacha_btn, "Btn_Text").text = Localization.GetString("023000012", chunkStr);
            }
        }
    }

    void CheckState()
    {
        // The point marker shows only for a single draw while daily free draws remain; for
        // example, frequency 10 hides it even with free draws left.
        point_obj.SetActive((int)gacha_Data.daily_free_last_count != 0 && (int)gacha_Data.gachas[gachaSeries].frequency == 1);
        switch (MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)gacha_Data.gachas[gachaSeries].state))
        {
            case ENUM.GACHA_STATE.Discount:
                Utility.GetComponent<Text>(state_obj, "Tip_Text").text = Localization.GetString("023000007");
                discountAmount_obj.SetActive(true);
                // Rebuilds the vertical layout input after the discount row is switched on, so the
                // stacked amounts account for the extra row.
                amount_root.CalculateLayoutInputVertical();
                // The struck price is shown as double the cost: a cost of 150 displays 300 above
                // the actual 150.
                Utility.GetComponent<Text>(discountAmount_obj, "Amount_Text").text = ElneRo.Utility.LoadString((int)gacha_Data.gachas[gachaSeries].cost * 2);
                Utility.GetComponent<Text>(amount_obj, "Amount_Text").text = ElneRo.Utility.LoadString(gacha_Data.gachas[gachaSeries].cost);
                break;
            case ENUM.GACHA_STATE.Free:
                state_obj.SetActive(true);
                Utility.GetComponent<Text>(state_obj, "Tip_Text").text = Localization.GetString("023000024");
                discountAmount_obj.SetActive(false);
                Utility.GetComponent<Text>(amount_obj, "Amount_Text").text = ElneRo.Utility.LoadString(gacha_Data.gachas[gachaSeries].cost);
                break;
            case ENUM.GACHA_STATE.Normal:
            case ENUM.GACHA_STATE.UseItem:
            case ENUM.GACHA_STATE.Stop:
                // Outside the Discount and Free states, the tip is shown under the same condition
                // as the point marker.
                state_obj.SetActive((int)gacha_Data.daily_free_last_count != 0 && (int)gacha_Data.gachas[gachaSeries].frequency == 1);
                discountAmount_obj.SetActive(false);
                Utility.GetComponent<Text>(amount_obj, "Amount_Text").text = ElneRo.Utility.LoadString(gacha_Data.gachas[gachaSeries].cost);
                break;
        }
    }

    void GetIcon()
    {
        // Both price rows use the same currency sprite, so the discount row matches the real price
        // row.
        Utility.GetComponent<Image>(discountAmount_obj, "Icon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(GetCurrencyIcon());
        Utility.GetComponent<Image>(amount_obj, "Icon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(GetCurrencyIcon());
    }

    /// <summary>
    /// Returns the player's balance in the currency this list consumes. Quartz comes from a
    /// DataManager total, and the others come from the player's user data. An unmapped currency
    /// returns 0, so any positive cost counts as unaffordable.
    /// </summary>
    int GetCurrencyAmount()
    {
        switch (GetCurrency((int)gacha_Data.consumption))
        {
            case ENUM.Currency.gold:
                return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold;
            case ENUM.Currency.honor_gold:
                return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold;
            case ENUM.Currency.honor_silver:
                return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_silver;
            case ENUM.Currency.guild_gold:
                return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.guild_gold;
            case ENUM.Currency.equip_frag_gold:
                return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.equip_frag_gold;
            case ENUM.Currency.quartz:
                return MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
            case ENUM.Currency.friend_point:
                return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.friend_point;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Maps the consumed currency to a sprite name, falling back to the gem icon for any currency
    /// not listed.
    /// </summary>
    string GetCurrencyIcon()
    {
        switch (GetCurrency((int)gacha_Data.consumption))
        {
            case ENUM.Currency.gold:
                return "common_icon_coin";
            case ENUM.Currency.honor_gold:
                return "common_icon_honorg";
            case ENUM.Currency.honor_silver:
                return "common_icon_honors";
            case ENUM.Currency.guild_gold:
                return "common_icon_fcoin";
            case ENUM.Currency.quartz:
                return "common_icon_gem";
            case ENUM.Currency.equip_frag_gold:
                return "common_icon_bcoin";
            case ENUM.Currency.friend_point:
                return "common_icon_friend";
            default:
                return "common_icon_gem";
        }
    }

    /// <summary>
    /// Clicks on a stopped entry do nothing; otherwise the confirmation dialog's confirm action is
    /// GoGacha.
    /// </summary>
    void CheckGacha()
    {
        if (MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)gacha_Data.gachas[gachaSeries].state) != ENUM.GACHA_STATE.Stop)
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), GetGachaMessage(), new UnityAction(GoGacha), null);
    }

    /// <summary>
    /// When the balance covers the cost, item-paid draws deduct the items locally before the draw
    /// request is sent. Otherwise the player is routed to the gold shop or the quartz store, or
    /// shown a notice naming the missing item or currency.
    /// </summary>
    void CheckCurrencyAmount(int amount, int targetCost, ENUM.GACHA_STATE state)
    {
        if (amount >= targetCost)
        {
            if (state == ENUM.GACHA_STATE.UseItem)
            {
                MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(gacha_Data.reception_item_id, targetCost);
            }

            MonoBehaviourSingleton<GameAPI>.Instance.Gacha_Draw(gacha_Data.gacha_series_id, gacha_Data.gachas[gachaSeries].gacha_id, 0, OnGachaDraw, true);
        }
        else
        {
            if (GetCurrency((int)gacha_Data.consumption) == ENUM.Currency.gold)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000001"), new UnityAction(GoBuyGold), null);
            }
            else if (GetCurrency((int)gacha_Data.consumption) == ENUM.Currency.quartz)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), new UnityAction(GoBuyQuartz), null);
            }
            else
            {
                string currencyName = string.Empty;
                // For item-paid entries the notice names the item, not the list's consumption
                // currency.
                if (MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.UseItem)
                {
                    currencyName = MonoBehaviourSingleton<DataManager>.Instance.GetItemName(gacha_Data.reception_item_id);
                }
                else
                {
                    currencyName = MonoBehaviourSingleton<DataManager>.Instance.GetCurrencyName(gacha_Data.consumption);
                }
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), string.Format(Localization.GetString("023000030"), currencyName), MessageType.Confirm);
            }
        }
    }

    /// <summary>
    /// The integer is turned into a string and parsed with Enum.Parse, which accepts a numeric
    /// string and yields the enum value with that number, even an undefined one, which then falls
    /// into the callers' default branches.
    /// </summary>
    ENUM.Currency GetCurrency(int value)
    {
        return (ENUM.Currency)System.Enum.Parse(typeof(ENUM.Currency), Utility.LoadString(value));
    }

    void GoBuyGold()
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuyGold);
    }

    void GoBuyQuartz()
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP, 0);
    }

    /// <summary>
    /// Builds the dialog text. An item-paid entry needs its frequency capped at 10 in items
    /// (frequency 11 needs 10), while other entries need their cost.
    /// </summary>
    string GetGachaMessage()
    {
        int targetCost = 0;
        if (MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.UseItem)
        {
            targetCost = (int)gacha_Data.gachas[gachaSeries].frequency > 10 ? 10 : (int)gacha_Data.gachas[gachaSeries].frequency;
        }
        else
        {
            targetCost = (int)gacha_Data.gachas[gachaSeries].cost;
        }

        // Only the Free state with daily free draws remaining gets the free-draw message.
        if (MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.Free && (int)gacha_Data.daily_free_last_count > 0)
        {
            return Localization.GetString("023000029");
        }
        else
        {
            // The item branch checks only that an item id exists and enough is held; it does not
            // check the gacha state. The price argument is left empty because no currency cost
            // applies.
            if (gacha_Data.reception_item_id != null && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(gacha_Data.reception_item_id) >= targetCost)
                return string.Format(Localization.GetString("023000025"), MonoBehaviourSingleton<DataManager>.Instance.GetItemName(gacha_Data.reception_item_id), string.Empty);
            else
                return string.Format(Localization.GetString("023000025"), MonoBehaviourSingleton<DataManager>.Instance.GetCurrencyIconKey(gacha_Data.consumption), gacha_Data.gachas[gachaSeries].cost);
        }
    }

    void GoGacha()
    {
        // Closes the confirmation dialog before any payment path runs.
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

        int targetCost = 0;
        if (MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.UseItem || MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.Free)
        {
            // Item-paid and free draws are counted in draws, capped at 10: a "10 + 1" entry with
            // frequency 11 needs 10 items or 10 remaining free draws, and a single draw needs 1.
            targetCost = (int)gacha_Data.gachas[gachaSeries].frequency > 10 ? 10 : (int)gacha_Data.gachas[gachaSeries].frequency;
        }
        else
        {
            targetCost = (int)gacha_Data.gachas[gachaSeries].cost;
        }

        // Items are used only when enough are held; CheckCurrencyAmount then takes its "enough"
        // branch and deducts them.
        if (MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.UseItem && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(gacha_Data.reception_item_id) >= targetCost)
        {
            CheckCurrencyAmount(MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(gacha_Data.reception_item_id), targetCost, ENUM.GACHA_STATE.UseItem);
        }
        else if (MonoBehaviourSingleton<DataManager>.Instance.GetGahaState((int)gacha_Data.gachas[gachaSeries].state) == ENUM.GACHA_STATE.Free && (int)gacha_Data.daily_free_last_count >= targetCost)
        {
            // A free draw calls the draw API directly, with no local deduction.
            MonoBehaviourSingleton<GameAPI>.Instance.Gacha_Draw(gacha_Data.gacha_series_id, gacha_Data.gachas[gachaSeries].gacha_id, 0, OnGachaDraw, true);
        }
        else
        {
            // Any other case, including an item or free entry without enough, pays the currency
            // cost with state Normal, so no items are deducted.
            CheckCurrencyAmount(GetCurrencyAmount(), (int)gacha_Data.gachas[gachaSeries].cost, ENUM.GACHA_STATE.Normal);
        }
    }

    /// <summary>
    /// Resets visuals that an earlier SetInfo may have changed: both rows visible, default tip
    /// text, and white button colors.
    /// </summary>
    void Init()
    {
        state_obj.SetActive(true);
        discountAmount_obj.SetActive(true);
        Utility.GetComponent<Text>(state_obj, "Tip_Text").text = Localization.GetString("023000024");
        Utility.GetComponent<Text>(gacha_btn, "Btn_Text").color = Color.white;
        Utility.GetComponent<Image>(gacha_btn, "Btn_Image").color = Color.white;
    }

    /// <summary>
    /// Failed draws do nothing here. On success the draw results, the list, the display index and
    /// the re-draw flag go to the result panel before it is shown.
    /// </summary>
    void OnGachaDraw(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.GachaShow, ENUM.PanelType.Main, MonoBehaviourSingleton<GameAPI>.Instance.GetGacha_Draw().draw_list, gacha_Data, gachaIndex, isReGacha);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.GachaShow);
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        }
    }

    void OnClickFunction(GameObject btn)
    {
        // Several buttons may share the listener, so only this slot's own button is acted on.
        if (btn == gacha_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            CheckGacha();
        }
    }
}
