/*
 * Fills the forging screen's character card for main.char_id from master tables and the player's
 * unit data. The card shows the name colored and suffixed by quality, the stars, level, experience
 * bar, five stat rows, combat power and rarity image. SetChar styles the power row with a
 * yellow-to-red gradient and then calls SetCharInfo, which starts by calling SetExp. SetExp can
 * also be called alone to update only level and experience. Every call reads the singletons'
 * current data, so the card reflects the latest star, quality and level values. SetCharInfo also
 * writes the recomputed power back into the unit data.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;
using CodeStage.AntiCheat.ObscuredTypes;

public class Forging_CharInfo : MonoBehaviour
{
	public Forging_Main main;

	public Text name_text;
	public Text exp_text;

	public Image exp_slider;
	public Image rarity_Image;

	public GameObject lv_obj;
	public GameObject power_obj;
	public GameObject attack_obj;
	public GameObject hp_obj;
	public GameObject pDef_obj;
	public GameObject mDef_obj;

	public StarControl mStarControl;

	private int[] point_Posi = {-137, 231};
	/// <summary>
	/// Static, so one list is shared by every instance of this component.
	/// </summary>
	static List<GameObject> m_starObjects = new List<GameObject>();

	public void SetChar(string key)
	{
		// The power row's title and value texts both get a top-to-bottom gradient, yellow to red,
		// before the data is drawn.
		Utility.GetComponent<TextGradient>(power_obj, "Title_Text").topColor = new Color32(255, 240, 1, 255);
		Utility.GetComponent<TextGradient>(power_obj, "Title_Text").bottomColor = new Color32(238, 48, 61, 255);

		Utility.GetComponent<TextGradient>(power_obj, "Value_Text").topColor = new Color32(255, 240, 1, 255);
		Utility.GetComponent<TextGradient>(power_obj, "Value_Text").bottomColor = new Color32(238, 48, 61, 255);

        SetCharInfo();
	}

	public void SetCharInfo()
	{
		APIClass.Master_Data_Char.Character_Data character_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id);
		APIClass.Master_Data_Seldom.Char_Quality_Data quality_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_quality_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv.ToString());
		
		SetExp();

		MonoBehaviourSingleton<ObjValueManager>.Instance.ResetStarSlot();

        // The quality level keys the display table, which supplies both the name color and the
        // extra star count.
        int quality = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv;
        // The table color is prefixed with '#' for ColorUtility.TryParseHtmlString. If parsing
        // fails, the name keeps its previous color and only a debug log is written.
        string colorStr = "#" + MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(quality.ToString()).color;
        Color newCol;
        if (ColorUtility.TryParseHtmlString(colorStr, out newCol))
        {
            name_text.color = newCol;
        }
        else
        {
            Utility.DebugLog("色碼錯誤");
        }

        // A positive quality_star appends a suffix, e.g. 2 turns the name into "Name + 2"; zero or
        // less adds nothing.
        int starNum = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(quality.ToString()).quality_star;
        string starString = "";
        if (starNum > 0)
        {
            starString = " + " + starNum.ToString();
        }

        name_text.text = Localization.GetString(character_Data.name.ToString()) + starString;

        // The star widget shows star_lv, the value Forging_Awake increments after a successful
        // star-up.
        mStarControl.SetAmount((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv);

		// SetExp above already set this level text with the same value.
		MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(lv_obj, "Lv.", MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv.ToString());

        // Stats come from CharacterStatManager's conversion of the unit data, and every row below
        // reads from this one snapshot.
        CharacterStatManager.Data charData = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(main.char_id, MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(main.char_id));

        // Career type 0 shows physical attack with type index 1 and p_atk. Any other type shows
        // magic attack with index 2 and m_atk. The index selects the label, the value format and
        // the icon name suffix.
        if ((int)MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(main.char_id.ToString()) == 0)
		{
            //顯示文字
            Utility.GetComponent<Text>(attack_obj, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(1) + "：";
            //顯示數值
            Utility.GetComponent<Text>(attack_obj, "Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString(1, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(charData, ENUM.StatType.p_atk));
            //圖標
            Utility.GetComponent<Image>(attack_obj, "type_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 1);
		}
		else
		{
            //顯示文字
            Utility.GetComponent<Text>(attack_obj, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(2) + "：";
            //顯示數值
            Utility.GetComponent<Text>(attack_obj, "Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString(2, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(charData, ENUM.StatType.m_atk));
            //圖標
            Utility.GetComponent<Image>(attack_obj, "type_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 2);
		}
        //HP
        Utility.GetComponent<Text>(hp_obj, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(3) + "：";
        // HP, physical defence and magic defence use fixed indexes 3, 4 and 5 for the label, value
        // format and member_icon_fightingValue_ icon.
        Utility.GetComponent<Text>(hp_obj, "Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString(3, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(charData, ENUM.StatType.hp));
        Utility.GetComponent<Image>(hp_obj, "type_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 3);
        //物防
        Utility.GetComponent<Text>(pDef_obj, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(4) + "：";
        Utility.GetComponent<Text>(pDef_obj, "Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString(4, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(charData, ENUM.StatType.p_def));
        Utility.GetComponent<Image>(pDef_obj, "type_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 4);
        //魔防
        Utility.GetComponent<Text>(mDef_obj, "Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(5) + "：";
        Utility.GetComponent<Text>(mDef_obj, "Value_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString(5, MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(charData, ENUM.StatType.m_def));
        Utility.GetComponent<Image>(mDef_obj, "type_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 5);
        //power
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).power = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(main.char_id);
        // The displayed value comes from a second GetPower call, not from the power field set just
        // above. ToString("N0") adds group separators, so 12345 shows as 12,345 in an en-US
        // culture.
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(power_obj, Localization.GetString("010000062"), MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(main.char_id).ToString("N0"));
        // Power uses icon index 0, outside the 1 to 5 range of the stat rows.
        Utility.GetComponent<Image>(power_obj, "type_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_0");

		// The rarity image is looked up by character id through SpriteManager.
		rarity_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.GetTalentImage(main.char_id);
    }

	/// <summary>
	/// Public, so level and experience can be redrawn without rebuilding the whole card.
	/// </summary>
	public void SetExp()
	{
		APIClass.Master_Data_Char.Character_Data character_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id);

		MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(lv_obj, "Lv.", MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).lv.ToString());

		// Shows current over required experience. The requirement comes from main.GetCharNextExp
		// with this character's master data.
		exp_text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp.ToString() + "/" + main.GetCharNextExp(character_Data).ToString();
		// The float cast makes the division fractional, e.g. 150 of 300 gives 0.5.
		exp_slider.fillAmount = (float)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).exp / main.GetCharNextExp(character_Data);
	}
}
