/*
 * Fills one row of a guild list and keeps its highlight styling in step with the data.
 * SetGuildInfo must be called first: it fills the localization-key table, caches the guild record,
 * writes name and member count, then SetState chooses between showing the guild's join mode and
 * the player's application status. Both enum lookups read the cached guildData. OnDisable undoes
 * every style change, so a reused row starts from the default look.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;

public class Guild_OneSlot : MonoBehaviour
{
	private APIClass.System_Corps_Query.CorpsList_Data guildData;
	public Text name_text;
	public Text member_text;
	public Text state_text;
	public Text joinLevel_text;

	private int maxGuildMember;

	private Dictionary<string, string> keyList = new Dictionary<string, string>();
	private string textColorOriginal = "3e210d";
	private string textColorRed = "ff3000";
	private string textColorGreen = "97ee00";

	/// <summary>
	/// SetGuildInfo and SetStateText only ever turn the colored, outlined style on, so this reset
	/// is what clears it before the row shows another guild.
	/// </summary>
	private void OnDisable()
	{
		joinLevel_text.gameObject.SetActive(false);
		member_text.color = Utility.HexToColor(textColorOriginal);
		member_text.GetComponent<BetterOutline>().enabled = false;
		state_text.color = Utility.HexToColor(textColorOriginal);
		state_text.GetComponent<BetterOutline>().enabled = false;
	}

	// 設定公會資訊
	public void SetGuildInfo(APIClass.System_Corps_Query.CorpsList_Data data)
	{
		// The Count check makes this fill the table only once, since Dictionary.Add throws on a
		// duplicate key when SetGuildInfo runs again on the same row.
		KeyListInit();
		guildData = data;
		maxGuildMember = (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.corps_people_max;

		name_text.text = data.corps_name;
		member_text.text = data.persons + " / " + maxGuildMember;

		// Only exact equality turns the count red: with 30 members and a maximum of 30 the text
		// reads "30 / 30" in red.
		if(data.persons == maxGuildMember)
		{
			member_text.color = Utility.HexToColor(textColorRed);
			member_text.GetComponent<BetterOutline>().enabled = true;        
		}

		SetState();
	}

	void SetState()
	{
		// ---設定狀態color---
		ENUM.GuildState stateType = GetStateType();
		switch (stateType)
		{
			// These three states show the guild's join mode in the default color, while Waiting
			// and Refuse replace it with a colored application status.
			case ENUM.GuildState.Null:
		    case ENUM.GuildState.Joined:
			case ENUM.GuildState.Leave:
				SetGuildType();
				break;
			case ENUM.GuildState.Waiting:
				SetStateText(keyList["Waiting"], textColorGreen);
				break;
			case ENUM.GuildState.Refuse:
				SetStateText(keyList["Refuse"], textColorRed);
				break;

		}


	}

	void SetGuildType()
	{
		// The key is looked up by the enum's name, so only CanJoin, Free and CanNotJoin resolve;
		// any other setting throws KeyNotFoundException.
		state_text.text = Localization.GetString(keyList[GetGuildSetting().ToString()]);

		if (GetGuildSetting() == ENUM.GuildSetting.CanJoin)
		{
			joinLevel_text.gameObject.SetActive(true);
			// The level-limit line is shown only for guilds that can be joined, with level_limit
			// passed as the format argument.
			joinLevel_text.text = Localization.GetString(keyList["LevelLimit"], guildData.level_limit);
		}
	}

	void SetStateText(string txtKey, string color)
	{
		state_text.text = Localization.GetString(txtKey);
		state_text.color = Utility.HexToColor(color);
		state_text.GetComponent<BetterOutline>().enabled = true;
	}

	// 設定選取參數
	public void SetSelect(GameObject effect_obj)
	{
		effect_obj.transform.SetParent(this.transform);
		effect_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		effect_obj.transform.localScale = Vector3.one;
		// Index 0 puts the effect first among the row's children, so it draws behind the row's
		// text.
		effect_obj.transform.SetSiblingIndex(0);
	}

	ENUM.GuildSetting GetGuildSetting()
	{
		// 申請模式
		return (ENUM.GuildSetting)System.Enum.Parse(typeof(ENUM.GuildSetting), guildData.corps_type.ToString());
	}

	ENUM.GuildState GetStateType()
	{
		// 玩家狀態
		return (ENUM.GuildState)System.Enum.Parse(typeof(ENUM.GuildState), guildData.application_type.ToString());
	}

	private void KeyListInit()
	{
		// 設定模式
		if (keyList.Count <= 0)
		{
			keyList.Add("CanJoin", "024000010");
			keyList.Add("Free", "024000011");
			keyList.Add("CanNotJoin", "024000005");

			keyList.Add("LevelLimit", "024000006");
			keyList.Add("Waiting", "024000018");
			keyList.Add("Refuse", "024000095");
		}
	}
}
