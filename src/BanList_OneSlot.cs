/*
 * One row in a blocked-players list that shows a player's avatar, nickname, level and last-login
 * text, and lets the user unblock them. SetInfo stores the uid key, and every later read looks up
 * that player's entry in the cached blacklist again through banListData. Pressing the confirm
 * button sends the cancel request. On success the row shows a toast, drops the key from the cached
 * dictionary and asks the mail panel to remove this row's GameObject. SetInfo has to run before
 * any refresh or click, because every lookup goes through uidKey.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;

public class BanList_OneSlot : MonoBehaviour, IReset
{
	public RawImage charRawImage;
	public Text nicknameText;
	public Text lvText;
	public Text loginStatusText;
	public Text confirmBtnText;
	public GameObject confirmBtnObj;

	private string uidKey;

	/// <summary>
	/// Not stored: each read looks up uidKey in the blacklist data that GameAPI holds at that
	/// moment.
	/// </summary>
	private APIClass.Player_Blacklist.List banListData
	{
		get
		{
			return GameAPI.Instance.GetPlayer_Blacklist().list.GetData(uidKey);
		}
	}

	void Awake()
	{
		// 所有按鈕監聽事件
		RegisterBtnsEvent();
		// 顯示 UI 靜態文字
		SetUILocalizationLabel();
	}

	private void SetUILocalizationLabel()
	{
		confirmBtnText.text = Localization.GetString("015000091");
	}

	private void RegisterBtnsEvent()
	{
		EventListenerScroll.Get(confirmBtnObj).onClick = OnClickFunction;
	}

	public void OnClickFunction(GameObject clickedObj)
	{
		if (clickedObj == confirmBtnObj)
		{
			GameAPI.Instance.Player_Blacklist_Cancel(uidKey, delegate (bool isSuccess, int errorCode, object userData)
			{
				if (isSuccess)
				{
					// The toast reads banListData before the entry is removed below, so the
					// nickname lookup still finds this player.
					PanelManager.Instance.ShowToastMessage(string.Format(Localization.GetString("015000092"), DataManager.Instance.GetNickName(banListData.nickname)), 1f);

					// The key is checked before removal because the cached dictionary may already
					// lack this uid.
					if (GameAPI.Instance.GetPlayer_Blacklist().list.data_Dict.ContainsKey(uidKey))
					{
						GameAPI.Instance.GetPlayer_Blacklist().list.data_Dict.Remove(uidKey);
					}

					PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RemovePeopleFromBanList(gameObject);
				}

			}, true, null);
		}
	}

	public void SetInfo(string _uidKey)
	{
		uidKey = _uidKey;

		// The GameObject takes the uid as its name, which gives each row a distinct name.
		name = _uidKey;

		RefreshUI();
	}

	/// <summary>
	/// Hides the avatar and drops its texture. RefreshUI makes it visible again only inside the
	/// load callback, so an old head is never shown while a new one loads.
	/// </summary>
	public void Reset()
	{
		charRawImage.transform.SetAlpha (0);
		charRawImage.texture = null;
	}

	private void RefreshUI()
	{
		CLASS.TimeLeftInfo timeLeftInfo = GameManager.Instance.CheckTimeLeft(banListData.last_login, true);

		AssetBundleManager.Instance.LoadCharacterHead(banListData.leader_unit, charRawImage, false, delegate
		{
			charRawImage.transform.SetAlpha (1);
		});

		nicknameText.text = DataManager.Instance.GetNickName(banListData.nickname);
		lvText.text = Localization.GetString("005000024") + banListData.level;
		loginStatusText.text = GetLastLoginTimeString(banListData.last_login);
	}

	/// <summary>
	/// Converts the minutes since the last login into one of four texts, using integer division.
	/// For example, 0 minutes gives the first text, 45 gives "45" minutes, 150 gives 2 hours, and
	/// 3000 gives 2 days (3000 / 1440).
	/// </summary>
	private string GetLastLoginTimeString(int lastLoginTime)
	{
		System.DateTime lastLoginTimestamp = Utility.ReturnTimestamp(lastLoginTime);
		System.TimeSpan t = System.DateTime.Now.Subtract(lastLoginTimestamp);
		int timeOffset = (int)t.TotalMinutes;

		string tmpStr;

		if (timeOffset < 1)
		{
			tmpStr = string.Format(Localization.GetString("005000034"));
		}
		else if (timeOffset < 60)
		{
			tmpStr = string.Format(Localization.GetString("005000033"), timeOffset);
		}
		else if (timeOffset < 24 * 60)
		{
			tmpStr = string.Format(Localization.GetString("005000032"), timeOffset / 60);
		}
		else
		{
			tmpStr = string.Format(Localization.GetString("005000031"), timeOffset / (24 * 60));
		}

		return tmpStr;
	}
}
