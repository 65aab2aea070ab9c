/*
 * Drives the game through a Session, where tap and wait commands lead from the menus into each
 * kind of fight, and the fight then plays itself out. Each test checks the scene name, what Show
 * prints for part of the UI hierarchy (an object's path, then its quoted text or its sprite), and
 * the server lines gathered in Output, which end with each request's JSON body. Main, Popup,
 * InStages and InChallenge come from Session through the using static, and every test disposes its
 * session with using.
 */
using UnityEngine.SceneManagement;
using Xunit;
using static Session;

// J32-J33, J39, J43, J50 and the battle (census B): each kind of fight is started, fought by the
// units on the field, reported to the server with what they did, and its result popup shows the
// server's reward; a lost fight and a fight left from the pause button. (The prologue's fight, J9: Jobs_Boot.)
[Collection("engine")]
public class Jobs_Battle
{
	/// <summary>
	/// This is the root of the fight screen's UI. Paths under it name the units' portraits (such as
	/// 107), energy_Text and pause_Obj.
	/// </summary>
	const string Battle = Main + "Gameplay_Main/";

	/// <summary>The stage map, then the confirm popup of stage S-4.</summary>
	static Session AtStageConfirm(string scenario = null)
	{
		var game = InStages(scenario);
		// The wait lets the confirm popup open before a caller taps enterStageBtnObj.
		game.Do("tap " + Main + "Stage_Main/s1004", "wait 2");
		return game;
	}

	/// <summary>
	/// A story stage is played end to end: a helper is picked, the fight is won, the win and finish
	/// popups show the server's drops, and the game returns to the stage map.
	/// </summary>
	[Fact] // J32, J33
	public void Story_stage_fought_with_a_friends_helper_reports_its_stars_and_shows_the_servers_drops()
	{
		using var game = AtStageConfirm();
		game.Do("tap " + Popup + "Popup_EnterStageConfirm/enterStageBtnObj", "wait 3");
		string helpers = game.Show(Popup + "Popup_SelectedFriendSupport");
		Assert.Contains("friendCharLayoutObj(Clone)/0/nameText  \"Aki\"", helpers);
		Assert.Contains("friendCharLayoutObj(Clone)/2/nameText  \"Mio\"", helpers);
		// The helper at index 1 sits between Aki at 0 and Mio at 2, so enter_stage must carry
		// support_uid 100003.
		game.Do("tap " + Popup + "Popup_SelectedFriendSupport/friendCharLayoutObj(Clone)/1", "wait 8");
		Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
		Assert.Contains(Battle + "support_Frame", game.Show(Battle));
		// No input is given here: the 40 seconds let the party fight to the end and the win popup
		// open.
		game.Do("wait 40");
		string server = game.Output.ToString();
		Assert.Contains("POST /api/player/enter_stage 200 status 200 enter_stage.support_uid=100003.json {\"stage_id\":\"s1004\",\"party_num\":1,\"support_uid\":\"100003\"}", server);
		Assert.Contains("POST /api/player/stage_victory 200 status 200 stage_victory.json {\"evaluate\":[1,1,1],\"score\":100}", server);
		Assert.Contains("Popup_BattleWin/charGridTransform/105/lv_text_obj(Clone)  \"Lv.32\"", game.Show(Popup + "Popup_BattleWin"));

		game.Do("tap " + Popup + "Popup_BattleWin/continueObj", "wait 5");
		string finish = game.Show(Popup + "Popup_StageFinish");
		// A regex is used because the clear time in seconds depends on how long the fight ran.
		Assert.Matches("clearStageTimeText  \"通關時間：[0-9]+ 秒\"", finish);
		Assert.Contains("conditionObj(Clone)#3/Text  \"全員存活\"", finish);
		Assert.Contains("exp_potion_1/countText  \"2\"", finish);
		Assert.Contains("mat_weapon_1/countText  \"3\"", finish);
		Assert.Contains("itemLayoutObj(Clone)/1/countText  \"600\"", finish);
		Assert.Contains("playerExpText  \"1260/2060\"", finish);
		game.Do("tap " + Popup + "Popup_StageFinish/continueObj", "wait 10");
		Assert.Contains(Main + "Stage_Main/s1004", game.Show(Main + "Stage_Main"));
	}

	/// <summary>
	/// In the low-ap scenario, the buy popup opens instead of the helper list, and no enter_stage
	/// request appears anywhere in Output.
	/// </summary>
	[Fact] // J32: too little AP opens the AP purchase instead of the helpers
	public void Story_stage_with_too_little_AP_offers_to_buy_AP_and_does_not_enter()
	{
		using var game = AtStageConfirm("low-ap");
		game.Do("tap " + Popup + "Popup_EnterStageConfirm/enterStageBtnObj", "wait 3");
		string popups = game.Show(Popup);
		Assert.Contains("Popup_BuyAp", popups);
		Assert.DoesNotContain("Popup_SelectedFriendSupport", popups);
		Assert.DoesNotContain("/api/player/enter_stage", game.Output.ToString());
	}

	/// <summary>
	/// A dungeon fight starts from the exp challenge's slot button and runs for 40 seconds.
	/// fight_victory must report three stars, and the finish popup must show the gold, the potions
	/// and the loot's names.
	/// </summary>
	[Fact] // J39
	public void Dungeon_fight_reports_its_stars_and_shows_the_start_loot_and_victory_bonus()
	{
		using var game = InChallenge("exp_challenge_btn");
		const string Start = Main + "SPStage_Main/stageOneSlot_obj(Clone)/start_btn";
		Assert.Contains(Start + "/Text  \"挑戰\"", game.Show(Main + "SPStage_Main"));
		game.Do("tap " + Start, "wait 40");
		Assert.Contains("POST /api/dungeon/fight_start 200 status 200 fight_start.json {\"type\":2,\"difficult\":1}", game.Output.ToString());
		Assert.Contains("POST /api/dungeon/fight_victory 200 status 200 fight_victory.json {\"star\":3}", game.Output.ToString());
		string finish = game.Show(Popup + "Popup_SPStageFinish");
		Assert.Contains("gold_text  \"+9500\"", finish);
		Assert.Contains("exp_potion_1/countText  \"2\"", finish);
		Assert.Contains("exp_potion_2/nameText  \"Large EXP Potion\"", finish);
		Assert.Matches("time_text  \"通關時間：[0-9]+ 秒\"", finish);
		game.Do("tap " + Popup + "Popup_SPStageFinish/tap_btn", "wait 10");
		Assert.Contains(Main + "SPStage_Main/stageOneSlot_obj(Clone)", game.Show(Main + "SPStage_Main"));
	}

	/// <summary>
	/// After a won cave floor, the finish popup is skipped. Back on Cave_Main the buff-select popup
	/// is open, and tapping Box_Btn[1] shows the buff it holds.
	/// </summary>
	[Fact] // J50
	public void Cave_floor_won_shows_the_floor_loot_and_back_in_the_cave_a_box_holds_the_buff_won()
	{
		using var game = InChallenge("cave_btn");
		game.Do("tap " + Main + "Cave_Main/start_Btn", "wait 6");
		// the floor's coins are counted against what its loot holds
		Assert.Contains("coin_Text  \"0 / 5,000\"", game.Show(Main + "Gameplay_Main/coin_Text"));
		// With the 6 seconds already waited, the floor has 40 seconds in all to end.
		game.Do("wait 34");
		Assert.Contains("GET /api/cave/fight_start 200 status 200 fight_start.json", game.Output.ToString());
		Assert.Contains("POST /api/cave/fight_end 200 status 200 fight_end.json {\"is_win\":1}", game.Output.ToString());
		game.Do("tap " + Popup + "Popup_BattleWin/continueObj", "wait 5");
		string finish = game.Show(Popup + "Popup_CaveFinish");
		Assert.Contains("itemLayoutObj(Clone)/1/countText  \"5000\"", finish);
		Assert.Contains("mat_cloth_1/countText  \"2\"", finish);
		game.Do("tap " + Popup + "Popup_CaveFinish/skipObj", "wait 8");
		Assert.Contains(Main + "Cave_Main/start_Btn", game.Show(Main + "Cave_Main"));
		game.Do("tap " + Popup + "Popup_CaveBuffSelect/Box_Btn[1]", "wait 1");
		Assert.Contains("Box_Btn[1]/GetBuff/Text  \"防禦強化\"", game.Show(Popup + "Popup_CaveBuffSelect"));
	}

	/// <summary>
	/// Tapping opponent 100003 starts the challenge. Output must hold the target, that player's
	/// team lookup and a true result, each checked on its own and so in any order.
	/// </summary>
	[Fact] // J43
	public void Arena_challenge_reports_the_win_and_shows_both_ranks_the_reward_and_drops()
	{
		using var game = InChallenge("arena_btn");
		game.Do("tap " + Main + "Arena_Main/100003", "wait 40");
		string server = game.Output.ToString();
		Assert.Contains("POST /api/player/ranking_realtime_challengetarget 200 status 200 ranking_realtime_challengetarget.json {\"target_player_uid\":\"100003\"}", server);
		Assert.Contains("POST /api/player/user_teaminfo 200 status 200 user_teaminfo.json {\"uid\":\"100003\",\"team_id\":5}", server);
		Assert.Contains("POST /api/player/ranking_realtime_challengeresult 200 status 200 ranking_realtime_challengeresult.json {\"battle_results\":true}", server);
		string result = game.Show(Popup + "Popup_ArenaBattleResult");
		// image= gives the name of the sprite an Image shows, as HostUI.Describe writes it.
		Assert.Contains("resultImage  image=common_icon_winner", result);
		Assert.Contains("selfRankText  \"競技場排名 41\"", result);
		Assert.Contains("enemyPlayerNameText  \"Ren\"", result);
		Assert.Contains("enemyRankText  \"競技場排名 52\"", result);
		Assert.Contains("rewardObj(Clone)/Image  image=common_icon_honorg", result);
		Assert.Contains("rewardObj(Clone)#2/Text  \"3000\"", result);
		Assert.Contains("mat_cloth_1/nameText  \"Silk Thread\"", result);
		game.Do("tap " + Popup + "Popup_ArenaBattleResult", "wait 10");
		Assert.Contains(Main + "Arena_Main/bottomNodeObj/changeBatchBtnObj", game.Show(Main + "Arena_Main"));
	}

	/// <summary>
	/// The cave's strong enemy beats the party. Before that, one special is cast by hand to check
	/// that it costs 40 energy.
	/// </summary>
	[Fact] // census B: a fight the party loses
	public void Fight_against_a_too_strong_enemy_is_lost_and_the_lose_popup_leads_back_to_the_cave()
	{
		using var game = InChallenge("cave_btn");
		game.Do("tap " + Main + "Cave_Main/enemy_Btn", "wait 1", "tap " + Popup + "Popup_CaveStrongEnemy/strongEnemy_Obj(Clone)/start_Btn", "wait 5");
		// a special costs 40 energy: its portrait lights once its cooldown is done and the pool holds 40, and a tap spends them
		Assert.Contains("107/cost_Text  \"40\"", game.Show(Battle + "107"));
		// This polls in half-second steps, at most 30 times (15 seconds), until the portrait shows
		// light_Image. It gives up without failing, so only the checks below decide.
		for (int i = 0; i < 30 && !game.Show(Battle + "107").Contains("light_Image"); i++)
			game.Do("wait 0.5");
		game.Do("wait 0.3"); // the portrait takes a quarter second to rise before it casts
		int before = Energy(game);
		Assert.True(before >= 40);
		game.Do("tap " + Battle + "107", "wait 0.03");
		// Energy reads whole numbers, so the drop is 40, or 39 when the regained third tips the
		// shown value up.
		Assert.InRange(before - Energy(game), 39, 40); // the press's frame and the next add a third of a point
		game.Do("wait 40");
		// The loss goes out as is_win 0, and the lose popup opens, not the win popup.
		Assert.Contains("POST /api/cave/fight_end 200 status 200 fight_end.is_win=0.json {\"is_win\":0}", game.Output.ToString());
		string lose = game.Show(Popup + "Popup_BattleLose");
		Assert.Contains("continue_Text  \"點擊繼續\"", lose);
		Assert.DoesNotContain("Popup_BattleWin", game.Show(Popup));
		game.Do("tap " + Popup + "Popup_BattleLose/continue_Obj", "wait 10");
		Assert.Contains(Main + "Cave_Main/start_Btn", game.Show(Main + "Cave_Main"));
		// Unlike a won floor, a lost one leaves no buff-select popup waiting in the cave.
		Assert.DoesNotContain("Popup_CaveBuffSelect", game.Show(Popup));
	}

	/// <summary>
	/// Reads the energy counter as the number between the first pair of quotes in Show's line, so
	/// energy_Text  "52" gives 52. int.Parse throws if that text is not a whole number.
	/// </summary>
	static int Energy(Session game)
	{
		return int.Parse(game.Show(Battle + "energy_Text").Split('"')[1]);
	}

	/// <summary>
	/// Stage s1004 is entered with the first helper, the fight is paused while loot flies, and the
	/// player leaves through the pause question. Nothing is reported, and the Menu scene shows the
	/// stage map again.
	/// </summary>
	[Fact] // census B: pause, then leave without a result
	public void Pausing_a_fight_and_leaving_goes_back_without_reporting_a_result()
	{
		using var game = AtStageConfirm();
		game.Do("tap " + Popup + "Popup_EnterStageConfirm/enterStageBtnObj", "wait 3",
			"tap " + Popup + "Popup_SelectedFriendSupport/friendCharLayoutObj(Clone)/0", "wait 8");
		// paused while loot flies to its counter
		for (int i = 0; i < 20 && !game.Show("MainCamera/Gameplay_Canvas/Loot").Contains("Loot(Clone)"); i++)
			game.Do("wait 0.5");
		game.Do("wait 1.5", "tap " + Battle + "pause_Obj", "wait 1");
		string question = game.Show(Popup + "Popup_CommonMessage");
		Assert.Contains("message_Text  \"確定要離開戰鬥嗎？離開不會獲得獎勵。\"", question);
		Assert.Contains("left_Button/Text  \"繼續戰鬥\"", question);
		Assert.Contains("right_Button/Text  \"離開戰鬥\"", question);
		// Output's length is noted before leaving, so the last check sees only what is logged
		// after the tap.
		int left = game.Output.ToString().Length;
		game.Do("tap " + Popup + "Popup_CommonMessage/right_Button", "wait 10");
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		Assert.Contains(Main + "Stage_Main/s1004", game.Show(Main + "Stage_Main"));
		Assert.DoesNotContain("/api/player/stage_victory", game.Output.ToString());
		// the loot left flying gets no more updates
		Assert.DoesNotContain("LootManager", game.Output.ToString().Substring(left));
	}
}
