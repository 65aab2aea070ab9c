using System.IO;
using UnityEngine.SceneManagement;
using Xunit;
using static Session;

// J4-J10: the title's other buttons, the new player's way to the lobby, the lobby home.
[Collection("engine")]
public class Jobs_Boot
{
	/// <summary>Signs in at the title, so its buttons show (server name, news, account, clear save).</summary>
	static Session AtTitle(string scenario = null)
	{
		var game = new Session(scenario);
		game.Do("wait 6", "tap " + Title + "touchButton_Obj", "wait 5");
		return game;
	}

	// J4
	[Fact]
	public void Choosing_a_server_row_shows_it_on_the_title_and_logs_in_there()
	{
		using var game = AtTitle();
		game.Do("tap " + Title + "serverButton_Obj", "wait 2");
		string rows = game.Show(Popup + "Popup_ChoiceServer");
		Assert.Contains("Popup_ChoiceServer/2/serverNameText  \"楓葉\"", rows);
		Assert.Contains("Popup_ChoiceServer/3/serverNameText  \"明月\"", rows);
		game.Do("tap " + Popup + "Popup_ChoiceServer/2", "wait 2");
		Assert.DoesNotContain("Popup_ChoiceServer", game.Show(Popup));
		Assert.Contains("Server_Text  \"2 楓葉\"", game.Show(Title + "info_Obj"));
		// closing without a pick keeps the choice
		game.Do("tap " + Title + "serverButton_Obj", "wait 2", "tap " + Popup + "Popup_ChoiceServer/closeBtn", "wait 2");
		Assert.DoesNotContain("Popup_ChoiceServer", game.Show(Popup));
		game.Do("tap " + Title + "touchButton_Obj", "wait 2");
		Assert.Contains("POST /api/login 200 status 200 login.json {\"platform_id\":\"local-user\",\"server_number\":\"2\"", game.Output.ToString());
	}

	// J6
	[Fact]
	public void Notices_open_from_the_title_switch_tabs_and_close()
	{
		using var game = AtTitle();
		game.Do("tap " + Title + "newsButton_Obj", "wait 2");
		string news = game.Show(Popup + "Popup_News");
		Assert.Contains("title_text  \"公告\"", news);
		Assert.Contains("gameNewsTab_btn/Image  image=common_tab_horizontal02", news);
		Assert.Contains("[WebView] LoadURL https://www.news-portal.example/Portal/GAnnounce?gameid=PNN&ostype=1&type=1&language=zh-TW", game.Output.ToString());
		game.Do("tap " + Popup + "Popup_News/systemTab_btn", "wait 1");
		Assert.Contains("systemTab_btn/Image  image=common_tab_horizontal02", game.Show(Popup + "Popup_News"));
		Assert.Contains("type=2&language=zh-TW", game.Output.ToString());
		game.Do("tap " + Popup + "Popup_News/close_btn", "wait 2");
		Assert.DoesNotContain("Popup_News", game.Show(Popup));
	}

	// J7
	[Fact]
	public void Binding_the_account_asks_for_a_restart_that_goes_back_through_the_logo_to_the_title()
	{
		using var game = AtTitle();
		game.Do("tap " + Title + "accountButton_Obj", "wait 2");
		Assert.Contains("[PlatformSDK] AccountSwitchAndBind: local-user bound", game.Output.ToString());
		Assert.Contains("message_Text  \"帳號已綁定，請重新啟動遊戲。\"", game.Show(Message));
		game.Do("tap " + Message + "middle_Button", "wait 8");
		Assert.DoesNotContain("Popup_CommonMessage", game.Show(Popup));
		Assert.Equal("Title", SceneManager.GetActiveScene().name);
		// the restarted title signs in again, logs in and loads the lobby
		game.ToLobby();
		Assert.Equal(2, game.Count("GalleTecAuth cht: signed in"));
	}

	// J8
	[Fact]
	public void Clearing_the_local_save_asks_first_then_empties_the_saved_data_and_reloads_the_title()
	{
		using var game = InLobby();
		string prefs = Path.Combine(Engine.DataDir, "playerprefs.json");
		Assert.Contains("Event_CheckPoint_100001", File.ReadAllText(prefs));
		// a later start of the app, with what it saved
		game.Launch();
		game.Do("wait 6", "tap " + Title + "touchButton_Obj", "wait 5", "tap " + Title + "clearSaveButton_Obj", "wait 2");
		Assert.Contains("message_Text  \"確定要清除本機存檔嗎？\"", game.Show(Message));
		// cancel keeps everything
		game.Do("tap " + Message + "left_Button", "wait 2");
		Assert.Contains("Event_CheckPoint_100001", File.ReadAllText(prefs));
		game.Do("tap " + Title + "clearSaveButton_Obj", "wait 2", "tap " + Message + "right_Button", "wait 8");
		Assert.DoesNotContain("Event_CheckPoint_100001", File.ReadAllText(prefs));
		Assert.Equal("Title", SceneManager.GetActiveScene().name);
		Assert.Contains("Title_Main/touchButton_Obj", game.Show(Title));
	}

	// J9, a new player
	[Fact]
	public void A_new_player_is_created_plays_the_prologue_battle_and_reaches_the_lobby()
	{
		using var game = AtTitle("new-player");
		game.Do("tap " + Title + "touchButton_Obj", "wait 5", "tap " + Message + "right_Button", "wait 20");
		string log = game.Output.ToString();
		Assert.Contains("POST /api/login 200 status 601", log);
		Assert.Contains("POST /api/player/create 200 status 200", log);
		Assert.Equal(2, Count(log, "POST /api/login 200"));
		Assert.Equal("GameplayPrologue", SceneManager.GetActiveScene().name);
		Assert.Contains(Main + "Gameplay_Main/wave_Text  \"1 / 1\"", game.Show(Main));
		// the limit is 3 minutes; its heroes win well inside it, and the prologue has no result
		// screen and reports no result
		game.Do("wait 60");
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		Assert.Contains("GameLobby_Top/name_Text  \"Tester\"", game.Show(LobbyTop));
		Assert.DoesNotContain("stage_victory", game.Output.ToString());
	}

	// J10
	[Fact]
	public void Lobby_home_shows_red_dots_banners_guardian_lines_marquee_and_stage_tip()
	{
		using var game = InLobby();
		string home = game.Show(Lobby);
		Assert.Contains(Lobby + "improve_red_point_obj", home);
		Assert.DoesNotContain(Lobby + "gacha_red_point_obj", home);
		Assert.Contains("practice_btn/RedPoint_Image", game.Show("MainCamera/Canvas/Bottom"));
		Assert.Contains(Lobby + "bannerList/2/Banner_Image", home);
		Assert.Matches("stageTip_obj/Tip_Text  \"[^\"]+\"", home);
		Assert.DoesNotContain("ArgumentOutOfRangeException", game.Output.ToString());

		// first entry: today's big banners, then the sign-in board; closing them starts the marquee
		game.Do("tap " + Popup + "Popup_BigBanner/close_btn", "wait 1", "tap " + Popup + "Popup_BigBanner/close_btn", "wait 2");
		Assert.Contains("SignIn_Main/confirmBtnObj/Text  \"簽到\"", game.Show(Main));
		game.Do(Back, "wait 1");
		home = game.Show(Lobby);
		Assert.Contains("GET /api/system/get_marquee 200", game.Output.ToString());
		Assert.Contains("marqueeTextOneSlot(Clone)#2  \"歡迎來到測試伺服器！\"", home);
		Assert.Contains("marqueeTextOneSlot(Clone)  \"Aki 召喚到了 Kaede！\"", home);

		// the guardian answers a touch with one of its three lines
		game.Do("tap " + Lobby + "guard_btn", "wait 5.5");
		Assert.Matches("talk_obj/Talk_Text  \"(怎麼了？|不要戳我啦！|我是Sora。)\"", game.Show(Lobby + "talk_obj"));

		// banners act by their move: 5 notices, 6 the stage map
		game.Do("tap " + Lobby + "bannerList/0", "wait 2");
		Assert.Contains("Popup_News/title_text", game.Show(Popup));
		game.Do("tap " + Popup + "Popup_News/close_btn", "wait 2", "tap " + Lobby + "bannerList/2", "wait 3");
		Assert.Contains("GET /api/player/stage 200", game.Output.ToString().Substring(game.Output.ToString().LastIndexOf("bannerList/2")));
		Assert.Contains(Main + "Stage_Main", game.Show(Main));
	}
}
