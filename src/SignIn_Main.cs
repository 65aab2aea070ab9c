/*
 * Shows this month's daily sign-in rewards, a featured character for the current day, and buttons
 * to claim today's reward or pay quartz for an extra patch sign-in. In() loads the background and,
 * once preloading finishes, RefreshUI builds the character, the pooled reward tiles and the button
 * state from the sign-in form and the master data, keyed by the current month and day. All clicks
 * go through OnClickFunction. After a successful reward request it updates the sign-in data
 * locally, marks the tile, resets the buttons and shows the obtained item. OnOut clears textures,
 * despawns the tiles and, unless an event is playing, lets the lobby continue its popup queue.
 */
using APIClass;
using CLASS;
using ENUM;
using ElneRo;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SignIn_Main : GamePanel
{
	/// <summary>
	/// CreateDailyRewardsAndSetInfo picks this tile background when the day's show_reward_effect is
	/// false.
	/// </summary>
	private const string SIGN_IN_BG_WITHOUT_EFFECT_SPRITE_NAME = "sign_button1";
	/// <summary>
	/// CreateDailyRewardsAndSetInfo picks this tile background when the day's show_reward_effect is
	/// true.
	/// </summary>
	private const string SIGN_IN_BG_WITH_EFFECT_SPRITE_NAME = "sign_button2";
	public RawImage bg_RawImage;
	// Full scroll rect
	public ScrollRect scrollRect;
	// Character spine image 
	public SkeletonGraphic charSpineScript;
	// Character murmur text 
	public Text charMurmurText;

	//Switch to character info button
	public GameObject switchToCharInfoBtnObj;
	// patchButton
	public GameObject patchBtnObj;
	/// Confirm button
	public GameObject confirmBtnObj;
	/// Help button
	public GameObject helpBtnObj;
	/// Daily reward obj
	public GameObject dailyRewardObj;

	// Player info

	private APIClass.Event_Get_Sign_In_Form.Daily_Reward_Data playerSignInData {
		// Read through GameAPI on every access instead of being stored in a field.
		get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Sign_In_Form ().daily_reward_data; }
	}
	private int patchQuartzCost {
		// The first paid patch costs 20, and each later one costs 10 more. For example, a count of
		// 0 or 1 gives 20, and a count of 3 gives 20 + 2*10 = 40. The count goes up after each
		// successful patch, so the button text and the next dialog show the higher price.
		get { return playerSignInData.buy_sign_in_conut < 1 ? 20 : 20 + (playerSignInData.buy_sign_in_conut - 1) * 10; }
	}

	/// <summary>
	/// Tiles are kept in spawn order, and SetRewarObjAsReceived looks them up as index day - 1. The
	/// month's day keys must therefore be walked from day 1 upward for that lookup to hit the right
	/// tile.
	/// </summary>
	private List<GameObject> m_dailyRewardItemObjList = new List<GameObject> ();
	private readonly string DAILY_REWARD_ITEM_OBJECT_TAG = "DAILY_REWARD_ITEM_OBJECT_TAG";

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake ()
	{
		// Awake runs once per component, so buttons and static labels are wired once, while In can
		// run on every visit.
		RegisterBtnsEvent ();
		//Localization
		SetUILocalizationLabel ();
	}

	/// <summary>
	/// Registers the btns event.
	/// </summary>
	private void RegisterBtnsEvent ()
	{
		// Button onclick event
		EventListener.Get (confirmBtnObj).onClick = OnClickFunction;
		// All four buttons share one handler, which branches on which object was clicked.
		EventListener.Get (patchBtnObj).onClick = OnClickFunction;
		EventListener.Get (switchToCharInfoBtnObj).onClick = OnClickFunction;
		EventListener.Get (helpBtnObj).onClick = OnClickFunction;
	}

	/// <summary>
	/// Sets the UI localization label.
	/// </summary>
	private void SetUILocalizationLabel ()
	{
		// patchButton
		patchBtnObj.GetComponent<Text> ("Text").text = Localization.GetString ("041000005");
	}

	/// <summary>
	/// Raises the click function event.
	/// </summary>
	/// <param name="clickedObj">Clicked object.</param>
	public void OnClickFunction (GameObject clickedObj)
	{
		// Confirm button
		if (clickedObj == confirmBtnObj) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_con02");
			// If today signed,return
			if (playerSignInData.today_sign_in) {
				return;
			}

			// On success the local data is updated instead of fetched again. Setting today_sign_in
			// blocks a second claim, and the month count goes up by one, so a count of 4 becomes 5
			// and tile index 4 (day 5) is marked received.
			MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Sign_In_Reward (
				(isSuccess, errorCode, userData) => {
					if (isSuccess) {
						API.EventLog ("DAILY_CHECK", new string[] { "1" });
						// Add new variable and refresh UI
						playerSignInData.today_sign_in = true;
						playerSignInData.month_sign_in_count++;
						SetRewarObjAsReceived (playerSignInData.month_sign_in_count);
						SetButton ();
						ShowReceivedReward ();
					}
				});

		} 
		// Patch button
		else if (clickedObj == patchBtnObj) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_con02");
			// If today is not signed,return
			if (!playerSignInData.today_sign_in) {
				return;
			}

			// Quartz is read once, when the dialog opens. The confirm action compares this
			// snapshot with patchQuartzCost as it stands at confirm time.
			int playerQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz ();

			// The cost is wrapped in a rich-text color tag before it is put into the localized
			// message.
			string message = string.Format (Localization.GetString ("041000006"),"<color=#60fdfbff>" +patchQuartzCost+"</color>");
			UnityAction patchConfirmFunction = () => {
				MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_con02");
				// Buy a patch sign in if quartz is enough
				if (playerQuartz >= patchQuartzCost) {
					// A patch uses the same reward request as a normal claim. On success it raises
					// buy_sign_in_conut, which raises the next price by 10, and the month count,
					// while today_sign_in stays true. The dialog closes only on success.
					MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Sign_In_Reward (
						(isSuccess, errorCode, userData) => {
							if (isSuccess) {
								playerSignInData.buy_sign_in_conut++;
								playerSignInData.month_sign_in_count++;
								SetRewarObjAsReceived (playerSignInData.month_sign_in_count);
								SetButton ();
								MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.CommonMessage);
								ShowReceivedReward ();
							}
						});
				} else {
					// Not enough quartz, go to buy quartz
					MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage (Localization.GetString ("016000012"), Localization.GetString ("810000002"), MessageType.GotoBuyQuartz);
				}
			};

			// Cancel only plays the close sound and closes the dialog; nothing is sent to the
			// server.
			UnityAction patchCancelFunction = () => {
				// Close message
				MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_clo");
				MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (PopPanelType.CommonMessage);
			};


		
			MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage (Localization.GetString ("016000012"), message, patchConfirmFunction, patchCancelFunction);
		} 
		// Switch to character info button
		else if (clickedObj == switchToCharInfoBtnObj) {
			// The month comes from the device clock and the day from the sign-in data. Together
			// they select the master-data entry for the featured character.
			string monthStr = Utility.LoadString (DateTime.Now.Month, string.Empty);
			string daystr = Utility.LoadString (playerSignInData.now_day, string.Empty);

			string modelId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes ().daily_reward_data.GetData (monthStr).day.GetData (daystr).model_id;
			// Nothing happens when the day has no model id that passes StringCheck.
			if (modelId.StringCheck ()) {
				MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_con02");
				// Open character info panel
				MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo (GamePanelType.PartyUnitInfo, PanelType.Main, modelId);
				MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel (GamePanelType.PartyUnitInfo);
			}
		} 
		// Help button
		else if (clickedObj == helpBtnObj) {
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_con02");
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo (PopPanelType.Information, "041000097");
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel (PopPanelType.Information);
		}
	}

	/// <summary>
	/// Call in PanelManager.
	/// </summary>
	public override void In ()
	{
		// Reset sets the background alpha to 0, so it only becomes visible in this callback, after
		// the texture has loaded.
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground ("lobby_bg", bg_RawImage, true,()=>{
			Utility.SetAlpha( bg_RawImage.transform , 1);
		});

		// The UI refresh and base.In wait for preloading, so the panel is not shown before its
		// assets are ready.
		MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload (() => {
			
			RefreshUI ();
			base.In ();
		});
	}

	/// <summary>
	/// Call in SetIn of class GamePanel.
	/// </summary>
	protected override void OnIn ()
	{
		// Each time the panel is entered, the reward list scrolls back to the top.
		scrollRect.verticalNormalizedPosition = 1;
	}

	private void Reset ()
	{
		// Returns the scroll position, background alpha and pooled tiles to their starting state
		// so the next visit rebuilds from scratch.
		scrollRect.verticalScrollbar.value = 1;
		Utility.SetAlpha(bg_RawImage.transform,0);
		// Despawn all objects
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList (DAILY_REWARD_ITEM_OBJECT_TAG, m_dailyRewardItemObjList);
	}

	/// <summary>
	/// Call in SetOut and SetOutOnTop of class GamePanel.
	/// </summary>
	protected override void OnOut ()
	{   
		// Textures and the spine asset are released on leaving and loaded again by In and SetChar
		// on the next visit.
		bg_RawImage.texture = null;
		charSpineScript.skeletonDataAsset = null;
		Reset ();

		// For sign in tip popup
		if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying) {
			// Closing this panel hands control back to the lobby so it can show its next queued
			// popup.
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Main> (GamePanelType.GameLobby, PanelType.Main).CheckNextPopupQueue ();
		}
	}

	/// <summary>
	/// Refreshes the user interface.
	/// </summary>
	private void RefreshUI ()
	{
		// Builds the whole view: character, then reward tiles, then buttons.
		SetChar ();
		CreateDailyRewardsAndSetInfo ();
		SetButton ();
	}

	/// <summary>
	/// Sets the char.
	/// </summary>
	private void SetChar ()
	{
		string monthStr = Utility.LoadString (DateTime.Now.Month, string.Empty);
		string daystr = Utility.LoadString (playerSignInData.now_day, string.Empty);
		// Tentative clear
		charSpineScript.transform.localScale = Vector3.zero;
		// Set char
		if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes ().daily_reward_data.GetData (monthStr).day.GetData (daystr).model_id.StringCheck ()) {
			// The character stays at zero scale until its spine data has loaded. It is then shown
			// at 1.2 size, mirrored horizontally by the negative x.
			UnityAction loadCharacterSpineSuccessAction = () => {
				charSpineScript.Initialize (true);
				charSpineScript.AnimationState.SetAnimation (0, "idle", true);
				charSpineScript.transform.localScale = new Vector3 (-1.2f, 1.2f, 1.0f);
			};
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes ().daily_reward_data.GetData (monthStr).day.GetData (daystr).model_id, charSpineScript, false, loadCharacterSpineSuccessAction);
		} else {
			// Hide switch button
			switchToCharInfoBtnObj.SetActive (false);
		}
		// Set char murmur
		if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes ().daily_reward_data.GetData (monthStr).day.GetData (daystr).char_text.StringCheck ()) {
			charMurmurText.gameObject.SetActive (true);
			charMurmurText.text = Localization.GetString (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes ().daily_reward_data.GetData (monthStr).day.GetData (daystr).char_text);
		} else {
			charMurmurText.transform.parent.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Show received gift item
	/// </summary>
	void ShowReceivedReward ()
	{
		// Builds a one-entry list from the most recent sign-in reward response for the common
		// obtain popup.
		ItemInfo[] itemInfo = new ItemInfo[1];
		itemInfo [0] = new ItemInfo ();
		itemInfo [0].count = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Sign_In_Reward ().receive_list.quantity;
		itemInfo [0].id = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Sign_In_Reward ().receive_list.reward_id;
		itemInfo [0].type = (ItemOneSlotType)MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Sign_In_Reward ().receive_list.reward_type;
		itemInfo [0].lv = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Sign_In_Reward ().receive_list.reward_lv;
		MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain (itemInfo, true);
	}

	/// <summary>
	/// Creates the daily rewards and set info.
	/// </summary>
	private void CreateDailyRewardsAndSetInfo ()
	{
		// Old tiles are despawned first so that repeated visits do not stack duplicate tiles in
		// the list.
		string monthStr = Utility.LoadString (DateTime.Now.Month, string.Empty);
		// Despawn daily reward items
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList (DAILY_REWARD_ITEM_OBJECT_TAG, m_dailyRewardItemObjList);

		// Create daily rewards
		foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().daily_reward_data.GetData (monthStr).day.data_Dict.Keys) {
			APIClass.Master_Data_Sometimes.Daily_Reward_Data.Day dayInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().daily_reward_data.GetData (monthStr).day.GetData (key);
			GameObject dailyRewardItemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList (DAILY_REWARD_ITEM_OBJECT_TAG, dailyRewardObj, m_dailyRewardItemObjList);
			// Set name
			dailyRewardItemObj.name = key;
			// Set vip info
			if (dayInfo.vip_lv > 0) {
				dailyRewardItemObj.transform.Find ("Vip").gameObject.SetActive (true);
				// Shows the VIP level in yellow, followed by "X" and the VIP bonus in white.
				dailyRewardItemObj.GetComponent<Text> ("Vip/Text").text = "<color=#FAFF65FF>" + dayInfo.vip_lv + "</color> <color=white>X" + dayInfo.vip_add + "</color>";
			} else {
				dailyRewardItemObj.transform.Find ("Vip").gameObject.SetActive (false);
			}
			string reewardId = dayInfo.reward_id;
			Item_OneSlot2 item_OneSlot = dailyRewardItemObj.GetComponentInChildren<Item_OneSlot2> (true);
			for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily ().giftbox_reward_data.GetData (reewardId).reward_list.Length; ++i) {
				APIClass.Master_Data_Daily.Reward_Data.Reward_List_Data rewardInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily ().giftbox_reward_data.GetData (reewardId).reward_list [i];
				if (rewardInfo.type == (int)ItemOneSlotType.Item) {
					if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType (rewardInfo.item_id) == 6 || MonoBehaviourSingleton<DataManager>.Instance.GetItemType (rewardInfo.item_id) == 4) {
						item_OneSlot.SetInfo (rewardInfo.item_id, rewardInfo.count, rewardInfo.lv, (ItemOneSlotType)rewardInfo.type).EnableLongPressShowItemDetail ().UsePreload();
					} else {
						item_OneSlot.SetInfo (rewardInfo.item_id, rewardInfo.count, (ItemOneSlotType)rewardInfo.type).EnableLongPressShowItemDetail ().UsePreload();
					}
				} else {
					item_OneSlot.SetInfo (rewardInfo.item_id, rewardInfo.count, (ItemOneSlotType)rewardInfo.type).UsePreload();
				}
			}
			// Set bg according to reward effect
			string bgSpriteName = dayInfo.show_reward_effect ? SIGN_IN_BG_WITH_EFFECT_SPRITE_NAME : SIGN_IN_BG_WITHOUT_EFFECT_SPRITE_NAME;
			dailyRewardItemObj.GetComponent<Image> ("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite (bgSpriteName);
			// Sign received
			dailyRewardItemObj.transform.Find ("Received").gameObject.SetActive (Utility.LoadInt (key) <= playerSignInData.month_sign_in_count);
			// Day numbers are padded to two digits, so 7 is shown as "07".
			dailyRewardItemObj.GetComponent<Text> ("Text").text = Utility.LoadInt (key).ToString ("00");
			// Sign passed current day
			if (Utility.LoadInt (key) > playerSignInData.now_day) {
				Utility.SetAlpha (dailyRewardItemObj.transform, 0.5f);
				Utility.SetAlpha (dailyRewardItemObj.GetComponentInChildren<Item_OneSlot2> (true).gameObject.transform.Find ("DetailDescription").transform, 1);
			} else {
				Utility.SetAlpha (dailyRewardItemObj.transform, 1);
			}
			// Received
			if (Utility.LoadInt (key) <= playerSignInData.month_sign_in_count) {
				Utility.SetAlpha (dailyRewardItemObj.transform.Find ("Received/whiteBg_Image"), 0.5f);
			}

			// The slot's black mask is cleared on every tile, whether it is received or a future
			// day.
			item_OneSlot.SetBlackMaskAlpha (0);

			// Active reward item object
			dailyRewardItemObj.SetActive (true);

			
		}
	}

	/// <summary>
	/// Sets the quartz button action
	/// </summary>
	private void SetButton ()
	{
		// If there are still something to sign
		if (playerSignInData.now_day > playerSignInData.month_sign_in_count) {
			// If today sign
			confirmBtnObj.SetActive (!playerSignInData.today_sign_in);
			patchBtnObj.SetActive (playerSignInData.today_sign_in);
			// Days remain to claim. If today is already signed, only the patch button shows, with
			// the current cost; otherwise only the confirm button shows, at full alpha with the
			// claim label.
			if (playerSignInData.today_sign_in) {
				patchBtnObj.GetComponent<Text> ("Quartz/Text").text = patchQuartzCost.ToString();
				confirmBtnObj.SetActive (false);
				patchBtnObj.SetActive (true);
			} else {
				Utility.SetAlpha (confirmBtnObj.transform, 1);
				confirmBtnObj.GetComponent<Text> ("Text").text = Localization.GetString ("041000004");
				confirmBtnObj.SetActive (true);
				patchBtnObj.SetActive (false);
			}
		} else {
			// All rewards have received
			Utility.SetColor (confirmBtnObj.transform, new Color(0.5f,0.5f,0.5f));
			// Every day up to now_day is claimed: confirm stays visible but is greyed out, its red
			// point is hidden and its label changes, while patch is hidden.
			confirmBtnObj.GetGameObject ("RedPoint_Image").SetActive(false);
			confirmBtnObj.GetComponent<Text> ("Text").text = Localization.GetString("005000042");
			confirmBtnObj.SetActive (true);
			patchBtnObj.SetActive (false);
		}
	}

	/// <summary>
	/// Sets the rewar object as received 
	/// </summary>
	/// <param name="day">Day.</param>
	private void SetRewarObjAsReceived (int day)
	{
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect ("sys_ui_su02");
		// Day numbers start at 1, so day 5 is index 4. A day beyond the number of spawned tiles
		// would throw.
		GameObject dailyRewardItemObj = m_dailyRewardItemObjList [day - 1];
		dailyRewardItemObj.transform.Find ("Received").gameObject.SetActive (true);
		// Color is a value type, so it is copied, changed and assigned back to take effect.
		Color color = dailyRewardItemObj.GetComponent<Image> ("Received/whiteBg_Image").color;
		color.a = 0.5f;
		dailyRewardItemObj.GetComponent<Image> ("Received/whiteBg_Image").color = color;
	}

}
