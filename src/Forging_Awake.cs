/*
 * Drives the star-up section of the forging screen for the character in main.char_id.
 * SetFragmentInfo has to run first. It loads into fields the rarity row for the next star level,
 * the character's fragment item name and the player's fragment count, then fills the cost texts,
 * progress bar and item slot. The fragment button checks quality, gold, fragments and the star cap
 * in that order. If all pass, it sends a star-up request, and the success callback updates local
 * data and opens the StarUp popup. The other button opens an item exchange popup using the
 * "universal" item, and OnStarUpShowEnd refreshes this section and the other panels.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;

public class Forging_Awake : MonoBehaviour 
{
	public Forging_Main main;
	public Text fragmentAmount_text;							//解封所需碎片數量
	public Text goldCost_text;									//解封所需金額數量
	public GameObject charFragment_btn;							//解封按鈕
	public GameObject multiFragment_btn;						//使用萬能星魂
	string fragment_name;
	/// <summary>
	/// Cached by SetFragmentInfo and not re-read on click, so it only changes when SetFragmentInfo
	/// runs again.
	/// </summary>
	int fragment_amount;										//身上碎片數量
	/// <summary>
	/// Row of the rarity table for star_lv + 1, filled by SetFragmentInfo. The click handler and
	/// the success callback read it, so SetFragmentInfo must have run before any click.
	/// </summary>
	APIClass.Master_Data_Seldom.Char_Rarity_Data rarity_data;
	public Image bar_Image;

	public GameObject fragItem_Obj;
	public GameObject goldicon_obj;

	Color starEffect = new Color(1, 1, 1, 0.5f);
	float duration = 0.5f;
	int loopCount = -1;


	void Start()
	{
		// Both buttons share one handler, which tells them apart by comparing the sender to these
		// two fields.
		EventListener.Get(charFragment_btn).onClick += OnClickFunction;
		EventListener.Get(multiFragment_btn).onClick += OnClickFunction;

		Utility.GetComponent<Text>(charFragment_btn, "Btn_Text").text = Localization.GetString("036000051");
		Utility.GetComponent<Text>(multiFragment_btn, "Btn_Text").text = Localization.GetString("036000054");
	}

	void OpenGetWay()
	{
		// Only names found in the daily master item table open the source popup; for any other
		// name the tap does nothing.
		if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.ContainsKey(fragment_name))
		{
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, fragment_name);
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
		}
	}

	public void SetFragmentInfo()
	{
		// Keyed by star_lv + 1 as a string, so a character at 3 stars reads row "4" and the costs
		// shown are those of the next step.
		rarity_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_rarity_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv + 1).ToString());
		fragment_name = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id.ToString()).frag;
		fragment_amount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(fragment_name);

		fragItem_Obj.GetComponent<Item_OneSlot2>().SetInfo(fragment_name, fragment_amount, rarity_data.frag_cost, OpenGetWay).EnableLongPressShowItemDetail().HideCountText();

		// White when the owned count reaches the frag_cost of the row keyed by the current
		// star_lv, red otherwise.
		string AmountColor = (fragment_amount >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_rarity_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv.ToString()).frag_cost) ? "<color=#FFFFFFFF>" : "<color=#FF0000FF>";

		// While the next star is within char_rarity_max, the count and gold cost are shown. At the
		// cap the count is cleared, a localized text replaces the gold amount, the text moves from
		// x 429 to 390, and the gold icon is hidden.
		if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_rarity_max >= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv + 1)
		{		
			fragmentAmount_text.text = AmountColor + fragment_amount + "</color>/" + rarity_data.frag_cost;
			goldCost_text.text = rarity_data.gold_cost.ToString();

			goldCost_text.gameObject.transform.localPosition = new Vector3(429, -90, 0);
			goldicon_obj.SetActive(true);
		}
		else
		{
			fragmentAmount_text.text = string.Empty;
			goldCost_text.text = Localization.GetString("016000086");

			goldCost_text.gameObject.transform.localPosition = new Vector3(390, -90, 0);
			goldicon_obj.SetActive(false);
		}

		// Float division gives the fill ratio, e.g. 30 owned of 60 needed gives 0.5. Unity clamps
		// fillAmount to 0..1, so a surplus shows a full bar.
		bar_Image.fillAmount = (float)fragment_amount / rarity_data.frag_cost;

		MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).SetCharactertInfo(main.char_id);
	}

	/// <summary>
	/// True only when quality, gold and fragments all meet the next-star row; the star cap is not
	/// checked here.
	/// </summary>
	bool CheckStarUp()
	{
		if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv < rarity_data.quality_limit ||
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold < rarity_data.gold_cost ||
			fragment_amount < rarity_data.frag_cost)
		{
			return false;
		}
		return true;
	}

	void OnClickFunction(GameObject btn)
	{
		if (btn == charFragment_btn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

			// Only the first failing check shows its one-second toast, so a player short on both
			// gold and fragments sees only the gold message.
			if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).quality_lv < rarity_data.quality_limit)
			{
				MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000026", rarity_data.quality_limit), 1f);
			}
			else if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold < rarity_data.gold_cost)
			{
				MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("810000001"), 1f);
			}
			else if (fragment_amount < rarity_data.frag_cost)
			{
				MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("030000036"), 1f);
			}
			else if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_rarity_max < (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv + 1))
			{
				MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000029"), 1f);
			}
			else
			{
				// The request maps the character id string to 1, and OnPlayerUnitStarUp handles
				// the reply.
				Dictionary<string, int> send_dict = new Dictionary<string, int>();
				send_dict.Add(main.char_id.ToString(), 1);
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit_Star_Up(send_dict, OnPlayerUnitStarUp, true, null);
			}
		}
		else if (btn == multiFragment_btn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

			// The popup is shown before its info is set. It receives the fragment's item data, the
			// player's "universal" count, the "universal" key and the fragment name.
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemExchange);
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemExchange
				, MonoBehaviourSingleton<DataManager>.Instance.GetItemData(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id.ToString()).frag)
				, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("universal")
				, "universal"
				, MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(main.char_id.ToString()).frag);
		}
	}

	void OnPlayerUnitStarUp(bool isSuccess, int errorCode, object userData)
	{
		// Nothing happens here on failure. On success the local cache is brought in line:
		// fragments are deducted and star_lv rises by one before the bottom panel and the StarUp
		// popup read it.
		if (isSuccess)
		{
			MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(main.char_id);
			MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(fragment_name, rarity_data.frag_cost);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(main.char_id).star_lv += 1;
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).ResetUnitData(main.char_id);
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.StarUp, main.char_id);
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.StarUp);
		}
	}

	/// <summary>
	/// Refresh after a star-up. SetFragmentInfo now reads the row for the new star_lv + 1, then the
	/// bottom panel and the character card are redrawn.
	/// </summary>
	public void OnStarUpShowEnd()
	{
		SetFragmentInfo();
		MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Forging, ENUM.PanelType.Bottom).ResetUnitData(main.char_id);
		main.charInfo.SetCharInfo();
	}
}
