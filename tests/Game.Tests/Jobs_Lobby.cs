/*
 * Checks the lobby by driving a Session with scripted tap, type, key, hold and wait commands
 * through Do, then asserting on two things: the text Show prints for a UI path, and the request
 * and platform lines collected in Output. Each test builds its own session with InLobby, sometimes
 * passing a scenario name such as "event-offer" or "low-level". InQuietLobby first clears the
 * banners and the sign-in screen that appear on entry, so tests that need the plain lobby start
 * there. PathOf turns a line of Show output back into a path that can be tapped. The class shares
 * the xUnit "engine" collection with Jobs_Shops, so these tests never run in parallel with each
 * other or with the shop tests.
 */
using System.Linq;
using Xunit;
using static Session;

// J11-J25: the lobby's first-entry popups, top bar, main buttons, back key, chat, options.
[Collection("engine")]
public class Jobs_Lobby
{
	/// <summary>
	/// Chat ends in a slash so child names can be appended directly. Options has no slash because
	/// callers append an index such as "[0]". Across the tests below, [0] is settings, [1] customer
	/// service, [2] game transfer, [3] account bind, [4] browser login and [5] gift code.
	/// </summary>
	const string Chat = Popup + "Popup_Chat/";
	const string Options = Popup + "Popup_Options/buttons_obj";

	/// <summary>In the lobby with its first-entry popups gone: both big banners closed, back from the sign-in.</summary>
	static Session InQuietLobby()
	{
		// No scenario is passed, so this is the same lobby the plain InLobby() tests see, entry
		// popups included.
		var game = InLobby();
		// The banner popup is closed twice because closing the first banner brings up a second one
		// (J11 sees its image fetched). The sign-in screen then opens and Back leaves it. The
		// waits let each screen settle before the next command.
		game.Do("tap " + Popup + "Popup_BigBanner/close_btn", "wait 1", "tap " + Popup + "Popup_BigBanner/close_btn", "wait 3",
			Back, "wait 3");
		// Fails here, in the helper, if the entry sequence ever stops ending on the lobby, instead
		// of failing later in some unrelated assert.
		Assert.Contains("GameLobby_Main", game.Show(Main));
		// The session is returned undisposed and the caller owns it; every caller wraps it in
		// using.
		return game;
	}

	/// <summary>The path of the object show prints with this text (a chat line is named by its time).</summary>
	static string PathOf(string show, string text)
	{
		// Show prints one object per line as its path, two spaces, then its state. The first line
		// containing text is kept, and the part before the first double space is returned. For
		// example, the line `A/B/name_Text  "Kai : "` with text `"Kai : "` gives `A/B/name_Text`.
		// First throws InvalidOperationException if no line matches, which fails the test.
		return show.Split('\n').First(l => l.Contains(text)).Split("  ")[0];
	}

	// J11
	[Fact]
	public void First_lobby_entry_shows_the_big_banners_then_sign_in_then_the_event_offer()
	{
		// Uses InLobby rather than InQuietLobby so that the entry popups are still up and can be
		// checked.
		using var game = InLobby("event-offer");
		const string banner = Popup + "Popup_BigBanner/";
		// The skip-for-today toggle starts off, so the test can show that turning it on is its own
		// step.
		Assert.Contains("Popup_BigBanner/skipToday_Toggle  toggle=off", game.Show(banner));
		game.Do("tap " + banner + "close_btn", "wait 1");
		// The GET for banner_1_2 proves that closing the first banner made the popup load the next
		// banner's image.
		Assert.Contains("GET /Banner/banner_1_2.png 200", game.Output.ToString());
		// The toggle is set before the second close. After that the banner popup must be gone and
		// the sign-in screen must follow it.
		game.Do("tap " + banner + "skipToday_Toggle", "tap " + banner + "close_btn", "wait 3");
		Assert.DoesNotContain("Popup_BigBanner", game.Show(Popup));
		Assert.Contains("SignIn_Main", game.Show(Main));
		game.Do(Back, "wait 3");
		// Under "event-offer", leaving sign-in triggers the activity check and lands on the event
		// offer screen. In the default lobby that InQuietLobby uses, the same Back lands on
		// GameLobby_Main instead.
		Assert.Contains("GET /api/event/check_activity_event 200", game.Output.ToString());
		Assert.Contains("EventIAP_Main", game.Show(Main));
	}

	// J12
	[Fact]
	public void Profile_opens_from_the_top_bar_and_renames_the_player()
	{
		using var game = InLobby();
		const string info = Popup + "Popup_PlayerInfo/";
		game.Do("tap " + LobbyTop + "playerInfo_btn", "wait 2");
		string profile = game.Show(info);
		// These values come from the default scenario's player. The level 30 here matches the
		// level logged by the transfer in J23, and uid 100001 matches the options UID in J15.
		Assert.Contains("name_Text  \"Tester\"", profile);
		Assert.Contains("level_Text  \"等級 30\"", profile);
		Assert.Contains("rank_Text  \"競技場排名 57\"", profile);
		Assert.Contains("power_Text  \"戰力 16907\"", profile);
		Assert.Contains("signature_InputField  input=\"Hello from Tester\"", profile);
		// Confirming with the name field still empty must raise the empty-name prompt instead of
		// renaming.
		game.Do("tap " + info + "changeName_btn", "wait 1", "tap " + Popup + "Popup_ChangeName/confirm_btn", "wait 1");
		Assert.Contains("\"請輸入名稱\"", game.Show(Message + "message_Text"));
		// middle_Button dismisses the single-button message. Only then is the new name typed and
		// confirmed.
		game.Do("tap " + Message + "middle_Button", "wait 1",
			"type " + Popup + "Popup_ChangeName/name_InputField Explorer", "tap " + Popup + "Popup_ChangeName/confirm_btn", "wait 2");
		// The logged request ends with its JSON body, so this checks both that the request
		// succeeded and that the typed name was sent.
		Assert.Contains("POST /api/player/modify_nickname 200 status 200 modify_nickname.json {\"new_nickname\":\"Explorer\"}", game.Output.ToString());
		Assert.Contains("name_Text  \"Explorer\"", game.Show(info + "name_Text"));
		// The top bar must show the new name too, not only the popup.
		Assert.Contains("name_Text  \"Explorer\"", game.Show(LobbyTop + "name_Text"));
	}

	// J13
	[Fact]
	public void Currency_shortcuts_open_the_gold_stamina_and_quartz_shops()
	{
		using var game = InQuietLobby();
		game.Do("tap " + LobbyTop + "gold_btn", "wait 2");
		Assert.Contains("Popup_BuyGold", game.Show(Popup));
		// Closing each shop before opening the next makes sure every shortcut is tested from the
		// lobby top bar.
		game.Do("tap " + Popup + "Popup_BuyGold/closeBtn", "wait 1", "tap " + LobbyTop + "stamina_btn/Plus_Btn", "wait 2");
		Assert.Contains("Popup_BuyAp", game.Show(Popup));
		game.Do("tap " + Popup + "Popup_BuyAp/closeBtn", "wait 1", "tap " + LobbyTop + "vipCollider", "wait 3");
		Assert.Contains("IAP_Main", game.Show(Main));
		// The store's own top bar shows quartz with a thousands separator. The default player's
		// 1,500 is the figure from which J101 expects 1400 after a 100-quartz stamina buy.
		Assert.Contains("Equip_Top/GemAmount_Text  \"1,500\"", game.Show("MainCamera/Canvas/Top"));
		// The gold shortcut inside the store opens the same BuyGold popup over the store.
		game.Do("tap MainCamera/Canvas/Top/Equip_Top/GetGold_Button", "wait 2");
		Assert.Contains("Popup_BuyGold", game.Show(Popup));
		// Back still leaves the store after that popup has been closed.
		game.Do("tap " + Popup + "Popup_BuyGold/closeBtn", "wait 1", Back, "wait 3");
		Assert.Contains("GameLobby_Main", game.Show(Main));
	}

	// J14
	[Fact]
	public void Top_bar_shortcuts_open_missions_sign_in_first_purchase_offer_and_event_stages()
	{
		using var game = InQuietLobby();
		// A flat array of pairs: each even index is a top-bar button name, and the following odd
		// index is the Main screen it should open. The array length must stay even, or screens[i +
		// 1] throws.
		string[] screens = { "iap_btn", "EventIAP_Main", "mission_btn", "Mission_Main", "firstpay_btn", "FirstPurchase_Main", "login_btn", "SignIn_Main" };
		for (int i = 0; i < screens.Length; i += 2)
		{
			game.Do("tap " + LobbyTop + screens[i], "wait 3");
			Assert.Contains(screens[i + 1], game.Show(Main));
			// Each round ends with Back to the lobby, so the next tap starts from the same place.
			game.Do(Back, "wait 3");
		}
		// The event stage shortcut opens a chooser popup instead of a Main screen, so it is
		// checked outside the loop.
		game.Do("tap " + LobbyTop + "event_stage_button", "wait 2");
		Assert.Contains("Popup_ChoiceEventStage", game.Show(Popup));
	}

	// J14: every event stage over
	[Fact]
	public void Event_stage_shortcut_hides_with_a_notice_when_every_event_has_ended()
	{
		using var game = InLobby("event-ended");
		// The short wait after the tap reads the notice soon after it appears.
		game.Do("wait 2", "tap " + LobbyTop + "event_stage_button", "wait 0.5");
		Assert.Contains("\"活動關卡已結束\"", game.Show(Toast));
		// When every event stage has ended, the button itself is removed from the top bar, and no
		// chooser opens.
		Assert.DoesNotContain("event_stage_button", game.Show(LobbyTop));
		Assert.DoesNotContain("Popup_ChoiceEventStage", game.Show(Popup));
	}

	// J15
	[Fact]
	public void Lobby_buttons_open_their_screens()
	{
		using var game = InQuietLobby();
		// Same pair layout and Back-per-round loop as J14, this time for the lobby's own buttons.
		string[] screens = { "story_btn", "Stage_Main", "improve_btn", "ImproveMenu_Main", "rank_btn", "Leaderboard_Main", "IAP_btn", "IAP_Main" };
		for (int i = 0; i < screens.Length; i += 2)
		{
			game.Do("tap " + Lobby + screens[i], "wait 3");
			Assert.Contains(screens[i + 1], game.Show(Main));
			game.Do(Back, "wait 3");
		}
		game.Do("tap " + Lobby + "news_btn", "wait 2");
		Assert.Contains("Popup_News", game.Show(Popup));
		// Each popup is closed before the next button is tapped, so each one is read on its own.
		game.Do("tap " + Popup + "Popup_News/close_btn", "wait 1", "tap " + Lobby + "options_btn", "wait 2");
		Assert.Contains("Popup_Options/uid_text  \"UID：100001\"", game.Show(Popup));
		game.Do("tap " + Popup + "Popup_Options/close_obj", "wait 1", "tap " + Lobby + "chat_btn", "wait 2");
		Assert.Contains("Popup_Chat/Tab_World/Text  \"世界\"", game.Show(Popup));
	}

	// J15: below the unlock level
	[Fact]
	public void Rank_and_improve_below_their_unlock_levels_show_the_level_needed()
	{
		// In "low-level", rank unlocks at level 12 and improve at level 15. Each tap shows a
		// notice naming its level instead of opening a screen.
		using var game = InLobby("low-level");
		game.Do("tap " + Lobby + "rank_btn", "wait 0.5");
		Assert.Contains("\"玩家等級 12 開放\"", game.Show(Toast));
		game.Do("wait 2", "tap " + Lobby + "improve_btn", "wait 0.5");
		Assert.Contains("\"玩家等級 15 開放\"", game.Show(Toast));
		// Neither locked tap may navigate away from the lobby.
		Assert.Contains("GameLobby_Main", game.Show(Main));
	}

	// J16
	[Fact]
	public void Back_key_closes_the_popup_then_leaves_the_screen_and_on_the_title_asks_to_quit()
	{
		// Two separate using blocks, so the lobby session is disposed before the title session
		// starts.
		using (var game = InQuietLobby())
		{
			// Escape with a popup open closes only the popup. The next Escape then leaves the
			// screen underneath.
			game.Do("tap " + Lobby + "news_btn", "wait 2", "key Escape", "wait 1");
			Assert.DoesNotContain("Popup_News", game.Show(Popup));
			game.Do("tap " + Lobby + "improve_btn", "wait 3");
			Assert.Contains("ImproveMenu_Main", game.Show(Main));
			game.Do("key Escape", "wait 3");
			Assert.Contains("GameLobby_Main", game.Show(Main));
		}
		// A bare Session, not InLobby, stays on the title, where Escape asks to quit instead of
		// going back.
		using (var title = new Session())
		{
			title.Do("wait 6", "key Escape", "wait 1");
			Assert.Contains("\"確定要離開遊戲嗎？\"", title.Show(Message + "message_Text"));
			// A second Escape while the quit prompt is up quits; this is checked through the
			// "[Application] Quit" log line.
			title.Do("key Escape");
			Assert.Contains("[Application] Quit", title.Output.ToString());
		}
	}

	// J17
	[Fact]
	public void World_chat_shows_what_was_said_and_the_sent_message_and_holds_a_second_one_back()
	{
		using var game = InLobby();
		game.Do("tap " + Lobby + "chat_btn", "wait 3");
		string chat = game.Show(Chat);
		Assert.Contains("\"Aki : \"", chat);
		Assert.Contains("\"Kai : \"", chat);
		// One scripted sender's lines must not appear in the history at all.
		Assert.DoesNotContain("Noisy", chat);
		game.Do("tap " + Chat + "send_Button", "wait 1");
		// Sending with an empty input must send nothing to the world channel.
		Assert.DoesNotContain("[PhotonChat] World", game.Output.ToString());
		// Two sends back to back. The first is shown; the second is stopped by the
		// sending-too-often notice and never logged as sent.
		game.Do("type " + Chat + "chat_InputField Hello world", "tap " + Chat + "send_Button", "wait 1",
			"type " + Chat + "chat_InputField Again", "tap " + Chat + "send_Button", "wait 1");
		chat = game.Show(Chat);
		Assert.Contains("message_Text  \"Hello world\"", chat);
		Assert.Contains("system_Text  \"發言過於頻繁，請於 ", chat);
		Assert.DoesNotContain("[PhotonChat] World <- Tester: Again", game.Output.ToString());
		game.Do("tap " + Chat + "Tab_System", "wait 1");
		chat = game.Show(Chat);
		// On the system tab the input shows that the channel cannot be spoken in, while system
		// messages such as the maintenance note still appear.
		Assert.Contains("chat_InputField  input=\"系統頻道無法發言\"", chat);
		Assert.Contains("system_Text  \"Maintenance ends at 15:00\"", chat);
	}

	// J17: the guild channel
	[Fact]
	public void Guild_chat_sends_to_the_players_guild()
	{
		// "guild-member" gives the player a guild. The send is logged against the guild's channel
		// name, 1Lantern, not against World.
		using var game = InLobby("guild-member");
		game.Do("tap " + Lobby + "chat_btn", "wait 3", "tap " + Chat + "Tab_Guild", "wait 1",
			"type " + Chat + "chat_InputField Hello guild", "tap " + Chat + "send_Button", "wait 1");
		Assert.Contains("[PhotonChat] 1Lantern <- Tester: Hello guild", game.Output.ToString());
		string chat = game.Show(Chat);
		Assert.Contains("message_Text  \"Guild boss at nine tonight\"", chat);
		Assert.Contains("message_Text  \"Hello guild\"", chat);
		// The guild tab shows only guild history, so a world line must be absent.
		Assert.DoesNotContain("Anyone for the forest stages?", chat);
	}

	// J18
	[Fact]
	public void Private_message_needs_a_recipient_then_goes_to_that_player()
	{
		using var game = InLobby();
		game.Do("tap " + Lobby + "chat_btn", "wait 3", "tap " + Chat + "Tab_Private", "wait 1",
			"type " + Chat + "chat_InputField Hi there", "tap " + Chat + "send_Button", "wait 1");
		// With no recipient, the send is stopped by a prompt asking for one.
		Assert.Contains("\"請輸入私訊對象\"", game.Show(Message + "message_Text"));
		game.Do("tap " + Message + "middle_Button", "wait 1", "type " + Chat + "name_InputField Aki", "wait 1",
			"type " + Chat + "chat_InputField Hi there", "tap " + Chat + "send_Button", "wait 1");
		string log = game.Output.ToString();
		// After the recipient is named, the nickname is checked with chatroom_check before the
		// private line is logged as sent.
		Assert.Contains("POST /api/player/chatroom_check 200 status 200 chatroom_check.json {\"nickname\":\"Aki\"}", log);
		Assert.Contains("[PhotonChat] private Tester:Aki: Hi there", log);
		Assert.Contains("name_Text  \"私訊給 Aki : \"", game.Show(Chat));
	}

	// J19
	[Fact]
	public void Tapping_a_chat_sender_offers_friend_request_block_profile_and_whisper()
	{
		using var game = InLobby();
		game.Do("tap " + Lobby + "chat_btn", "wait 3");
		string chat = game.Show(Chat);
		// The rows are located once from Show output and reused after popups close, which relies
		// on the chat rows keeping their paths.
		string kai = PathOf(chat, "\"Kai : \"");
		string aki = PathOf(chat, "\"Aki : \"");
		game.Do("tap " + kai, "wait 1");
		Assert.Contains("Name_Text  \"Kai\"", game.Show(Chat + "popupInfo_Rect"));
		game.Do("tap " + Chat + "addFriend_Button", "wait 1");
		Assert.Contains("\"已送出好友申請\"", game.Show(Message + "message_Text"));
		// Kai is not a friend, so the info popup offers a friend request. Blacklisting him sends
		// his uid, 100005.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + kai, "wait 1", "tap " + Chat + "blacklist_Button", "wait 1");
		Assert.Contains("\"已加入黑名單\"", game.Show(Message + "message_Text"));
		Assert.Contains("POST /api/player/blacklist_add 200 status 200 blacklist_add.json {\"uid\":\"100005\"}", game.Output.ToString());
		// Aki is a friend already: no friend request, but the profile and a whisper
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + aki, "wait 1");
		// The add-friend button is hidden for a sender who is already a friend.
		Assert.DoesNotContain("addFriend_Button", game.Show(Chat));
		game.Do("tap " + Chat + "playerInfo_Button", "wait 2");
		Assert.Contains("name_Text  \"Aki\"", game.Show(Popup + "Popup_LeaderboardPlayerInfo"));
		game.Do("tap " + Popup + "Popup_LeaderboardPlayerInfo/close_btn", "wait 1", "tap " + aki, "wait 1", "tap " + Chat + "privateMessage_Button", "wait 1");
		// Whisper fills the private recipient field with the sender's name.
		Assert.Contains("name_InputField  input=\"Aki\"", game.Show(Chat + "name_InputField"));
	}

	// J20
	[Fact]
	public void Game_settings_toggle_and_the_notification_change_is_sent_on_close()
	{
		using var game = InLobby();
		const string page = Popup + "Popup_Setting/setting_obj/";
		// Options[0] opens the settings page.
		game.Do("tap " + Lobby + "options_btn", "wait 2", "tap " + Options + "[0]", "wait 2");
		Assert.Contains("bgm_btn/Btn_Text  \"開\"", game.Show(page + "bgm_btn"));
		// Both taps go in before the wait, and the sound-effect toggle that was not tapped must
		// stay on.
		game.Do("tap " + page + "bgm_btn", "tap " + page + "notification_btn", "wait 1");
		Assert.Contains("bgm_btn/Btn_Text  \"關\"", game.Show(page + "bgm_btn"));
		Assert.Contains("notification_btn/Btn_Text  \"關\"", game.Show(page + "notification_btn"));
		Assert.Contains("se_btn/Btn_Text  \"開\"", game.Show(page + "se_btn"));
		game.Do("tap " + Popup + "Popup_Setting/close_btn", "wait 1");
		string log = game.Output.ToString();
		// Splitting the log at the echoed tap command and reading the part after it proves the
		// local notifications were cleared after the toggle tap, not earlier. The index throws if
		// that echo is missing.
		Assert.Contains("[PlatformSDK] ClearLocalNotification", log.Split("> tap " + page + "notification_btn")[1]);
		// The setting is sent only on close, with push_notification_on 0 and the current language.
		Assert.Contains("POST /api/system/set_setting 200 status 200 set_setting.json {\"language\":\"zh-TW\",\"push_notification_on\":0}", log);
	}

	// J21
	[Fact]
	public void Customer_service_opens_the_support_page()
	{
		using var game = InLobby();
		// Options[1] has no popup; the only effect checked is the URL being opened.
		game.Do("tap " + Lobby + "options_btn", "wait 2", "tap " + Options + "[1]");
		Assert.Contains("[Application] OpenURL https://member.gamehub.example/Customer/CustomerPro", game.Output.ToString());
	}

	// J22
	[Fact]
	public void Gift_code_needs_a_code_then_is_redeemed()
	{
		using var game = InLobby();
		const string page = Popup + "Popup_Setting/exchangeCode_obj/";
		game.Do("tap " + Lobby + "options_btn", "wait 2", "tap " + Options + "[5]", "wait 2", "tap " + page + "change_btn", "wait 0.3");
		Assert.Contains("\"請輸入序號\"", game.Show(Toast));
		Assert.DoesNotContain("redeem_code", game.Output.ToString());
		// The typed code is sent verbatim, and success says the reward went to the mailbox.
		game.Do("type " + page + "code_input GIFT2024", "tap " + page + "change_btn", "wait 2");
		Assert.Contains("POST /api/player/redeem_code 200 status 200 redeem_code.json {\"redeem_code\":\"GIFT2024\"}", game.Output.ToString());
		Assert.Contains("\"兌換成功，獎勵已送至信箱。\"", game.Show(Message + "message_Text"));
	}

	// J23
	[Fact]
	public void Game_transfer_asks_for_a_restart()
	{
		using var game = InLobby();
		game.Do("tap " + Lobby + "options_btn", "wait 2", "tap " + Options + "[2]", "wait 1");
		// Transfer hands the player's uid and level to the platform SDK, then asks for a restart.
		Assert.Contains("[PlatformSDK] TransferAccount uid=100001 level=30", game.Output.ToString());
		Assert.Contains("\"遊戲轉移完成，請重新啟動遊戲。\"", game.Show(Message + "message_Text"));
	}

	// J24
	[Fact]
	public void Account_switch_or_bind_asks_for_a_restart()
	{
		using var game = InLobby();
		game.Do("tap " + Lobby + "options_btn", "wait 2", "tap " + Options + "[3]", "wait 1");
		Assert.Contains("\"帳號已綁定，請重新啟動遊戲。\"", game.Show(Message + "message_Text"));
	}

	// J25
	[Fact]
	public void Browser_login_shows_the_account_and_code_and_copies_them()
	{
		using var game = InLobby();
		const string page = Popup + "Popup_Setting/webLogin_obj/";
		// Options[4] shows the account and login code of the local test sign-in.
		game.Do("tap " + Lobby + "options_btn", "wait 2", "tap " + Options + "[4]", "wait 2");
		string login = game.Show(page);
		Assert.Contains("account_input  input=\"local-user\"", login);
		Assert.Contains("loginCode_input  input=\"local-token\"", login);
		game.Do("tap " + page + "loginCodeCopy_btn", "wait 0.3");
		// Copying goes through the platform SDK clipboard call and is confirmed by a notice.
		Assert.Contains("[PlatformSDK] CopyTextToClipboard local-token", game.Output.ToString());
		Assert.Contains("\"已複製\"", game.Show(Toast));
	}
}
