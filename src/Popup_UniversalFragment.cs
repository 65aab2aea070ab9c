/*
 * Shows a popup that converts a shared fragment stock, the item named "universal", into fragments
 * of the character selected in Forging_Main. Fragments convert one at a time or up to ten per
 * click. In reads the character's fragment item name, the fragment cost for the next star level
 * and both owned counts, and SetInfo draws them. A conversion changes the local item counts at
 * once, redraws, and sends the request. The callback undoes the change when the request fails.
 */
using ENUM;
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_UniversalFragment : GamePanel
{
    /// <summary>
    /// The Forging_Main panel, fetched on the first In and reused after that. It supplies char_id
    /// and the star-up view that is refreshed after changes.
    /// </summary>
    Forging_Main main;

    /// <summary>

    /// Transform

    /// </summary>

    public Animation pop_animation; //淡入動畫組件    

    public Image universalFragment_image;//萬用碎片圖片
    public Image charFragment_image;//角色碎片圖片
    public Image amountBar_image;//數量條

    public Text amount_text;//拿到角色碎片/總需要碎片數量
    public Text universalFragment_text;//萬能碎片數量

    public Text charFragment_text;//角色碎片數量

    public Text universalBtn_text;//萬能轉換

    /// <summary>

    /// GameObject

    /// </summary>
    public GameObject close_btn;

    public GameObject change1_btn;

    public GameObject change10_btn;

    /// <summary>

    /// value

    /// </summary>

    private int frag_cost;

    private int charFragment_amount;
    private int universalFragment_amount;


    private string charFragment_name;

    private readonly string universalFragment_name = "universal";

    void Start()
    {
        EventListener.Get(close_btn).onClick += OnClickFunction;

        EventListener.Get(change1_btn).onClick += OnClickFunction;

        EventListener.Get(change10_btn).onClick += OnClickFunction;
    }

    public override void In()
    {
        if (main == null)
            main = PanelManager.Instance.GetPanelScript<Forging_Main>(GamePanelType.Forging, PanelType.Main);

        charFragment_name = (string)GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id.ToString()).frag;
        // The rarity row is keyed by the unit's star level plus one, so a 3-star unit reads row
        // "4" for its fragment cost.
        frag_cost = (int)GameAPI.Instance.GetMaster_Data_Seldom().char_rarity_data.GetData((GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv + 1).ToString()).frag_cost;

        charFragment_amount = DataManager.Instance.GetPlayerItem(charFragment_name);
        universalFragment_amount = DataManager.Instance.GetPlayerItem(universalFragment_name);

        SetInfo();
        base.In();
    }

    private void SetInfo()
    {
        universalFragment_image.sprite = SpriteManager.Instance.LoadSprite("img_" + universalFragment_name);

        charFragment_image.sprite = SpriteManager.Instance.LoadSprite("img_" + charFragment_name);

        amount_text.text = charFragment_amount.ToString() + "/" + frag_cost.ToString();

        // The bulk button shows at most 10 conversions: 7 owned gives 7, and 25 owned gives 10.
        int canUseAmount = (universalFragment_amount >= 10)?10:universalFragment_amount;
        universalBtn_text.text = string.Format("轉化{0}次",canUseAmount);

        universalFragment_text.text = string.Format("{0:00}", universalFragment_amount);//小於10補0

        charFragment_text.text = string.Format("{0:00}", charFragment_amount);//小於10補0

        // The bar fills by owned over needed, so 15 of 30 fills half. Zero owned gives 0 directly,
        // and Unity clamps fillAmount to 0..1 when more are held than needed.
        amountBar_image.fillAmount = charFragment_amount != 0 ? ((float)charFragment_amount / frag_cost) : 0;
    }

    private void ChangePiece(int count)
    {
        // With no shared fragments a toast is shown and nothing changes. This also catches the
        // bulk button at 0 owned, which asks for 0 conversions.
        if (universalFragment_amount <= 0)
            PanelManager.Instance.ShowToastMessage(Localization.GetString("030000036"), 1);
        else
        {
            // The local stock changes before the server request and is rolled back by the
            // callback if the request fails.
            GameAPI.Instance.GetPlayer_Item().item_data[universalFragment_name] -= count;
            GameAPI.Instance.GetPlayer_Item().item_data[charFragment_name] += count;

            universalFragment_amount = GameAPI.Instance.GetPlayer_Item().item_data[universalFragment_name];
            charFragment_amount = GameAPI.Instance.GetPlayer_Item().item_data[charFragment_name];

            SetInfo();

            // The request maps the character id to the number converted. The callback reads that
            // number back from userData.
            Dictionary<string, int> tempDic = new Dictionary<string, int>();
            tempDic.Add(main.char_id.ToString(), count);
            GameAPI.Instance.Player_Universal_Fragment(tempDic, OnPlayerUniversalFragment, true, count);
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        if (!pop_animation.enabled)
            pop_animation.enabled = true;

        if (btn == change1_btn)
            ChangePiece(1);
        else if (btn == change10_btn)
        {
            int canUseAmount = (universalFragment_amount >= 10)?10:universalFragment_amount;
            ChangePiece(canUseAmount);
        }
        else
        {
            // The only other registered button is close. It first refreshes the star-up fragment
            // info so that view shows the conversions made here.
            main.charStarUp.SetFragmentInfo();
            PanelManager.Instance.ClosePopup(PopPanelType.ItemExchange);
        }
    }

    private void OnPlayerUniversalFragment(bool isSuccess, int errorCode, object userData)
    {
        int count = Utility.LoadInt(userData);
        // A success, or a count of 0, needs no rollback, because the local counts already match.
        if (isSuccess || count == 0)
            return;

        // Reverses the early local change for this count, then redraws both this popup and the
        // star-up view.
        GameAPI.Instance.GetPlayer_Item().item_data[universalFragment_name] += count;
        GameAPI.Instance.GetPlayer_Item().item_data[charFragment_name] -= count;

        universalFragment_amount = GameAPI.Instance.GetPlayer_Item().item_data[universalFragment_name];
        charFragment_amount = GameAPI.Instance.GetPlayer_Item().item_data[charFragment_name];

        SetInfo();
        main.charStarUp.SetFragmentInfo();
    }
}
