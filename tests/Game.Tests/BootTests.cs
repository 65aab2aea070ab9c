/*
 * Drives one Session from the first scene to the lobby by tapping the title's button twice and
 * accepting the download prompt, then checks the lobby's texts, the logged requests and the main
 * view.
 */
using Xunit;

// J1-J3, J5 and J9 for a player who has a character: from the first scene through the title to the lobby.
[Collection("engine")]
public class BootTests
{
	[Fact]
	public void First_scene_signs_in_downloads_logs_in_and_shows_the_player_in_the_lobby()
	{
		using var game = new Session();
		game.Do("wait 6");
		Assert.Contains("Title_Main/touchButton_Obj", game.Show(Session.Title));
		game.Do("tap " + Session.Title + "touchButton_Obj", "wait 5", "tap " + Session.Title + "touchButton_Obj", "wait 5");
		string prompt = game.Show("MainCamera/Canvas/Popup/Popup_CommonMessage");
		Assert.Contains("KB", prompt);
		// The prompt shown before this names a size in KB; tapping right_Button accepts it, and
		// the long wait gives the later steps time to finish.
		game.Do("tap MainCamera/Canvas/Popup/Popup_CommonMessage/right_Button", "wait 20");
		string top = game.Show("MainCamera/Canvas/Top/GameLobby_Top");
		Assert.Contains("name_Text  \"Tester\"", top);
		Assert.Contains("lv_Text  \"30\"", top);
		Assert.Contains("gold_Text  \"500000\"", top);
		Assert.Contains("diamond_Text  \"1500\"", top);
		// The session's output holds the request log, so both calls are checked for a status of
		// 200.
		string log = game.Output.ToString();
		Assert.Contains("POST /api/login 200", log);
		Assert.Contains("GET /api/player/me 200", log);
		Assert.Contains("GameLobby_Main", game.Show("MainCamera/Canvas/Main"));
	}
}
