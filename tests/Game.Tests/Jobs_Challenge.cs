/*
 * Runs the challenge screens end to end: each test starts a Session through InChallenge,
 * optionally naming a scenario that gives the player a different state, then taps and waits
 * through Do and checks the printed UI tree from Show and the request log in Output. Paths are
 * plain strings joined onto Main, Popup, Message and Toast from Session, so each constant below
 * ends with a slash and the next name is appended directly. Tests that cover two player states
 * open one session per state in turn, each disposed before the next starts. The "engine"
 * collection keeps these tests from running in parallel with other classes in that collection.
 */
using Xunit;
using static Session;

// J37-J59 up to the fights (the fights of J39, J43 and J50: Jobs_Battle): the challenge hub, special
// dungeons, their sweeps and teams, the arena (opponents, tries, hall of fame, teams, battle log,
// rewards), the cave and field exploration.
[Collection("engine")]
public class Jobs_Challenge
{
	/// <summary>
	/// each root ends in a slash because child names are appended straight after it; a root without
	/// the slash yields a path that matches no node
	/// </summary>
	const string Hub = Main + "ImproveMenu_Main/";
	const string Dungeon = Main + "SPStage_Main/";
	/// <summary>
	/// an unsuffixed "(Clone)" segment names the first copy of a row, while later copies print as
	/// "#2", "#3", so Slot taps the first difficulty row
	/// </summary>
	const string Slot = Dungeon + "stageOneSlot_obj(Clone)/";
	/// <summary>
	/// the team bar sits under the Bottom canvas, not Main, and both the dungeon and the
	/// exploration tests tap its change button
	/// </summary>
	const string Team = "MainCamera/Canvas/Bottom/SPStage_Bottom/";
	const string Select = Popup + "Popup_SelectUnit/";
	/// <summary>
	/// unit rows in the selector are named by unit id, so "117/select_btn" taps the select button
	/// of unit 117
	/// </summary>
	const string Unit = Select + "listRoot_obj/";
	const string Arena = Main + "Arena_Main/";
	const string Cave = Main + "Cave_Main/";
	const string Area = Main + "FieldExploration_Main/fieldAreaLayoutObj(Clone)/";

	[Fact] // J37
	public void Challenge_hub_opens_a_mode_and_a_mode_above_the_players_level_names_the_level_and_stays_shut()
	{
		// with null no mode button is passed, so the test reads the hub itself; here no unlock tip
		// shows and the cave opens at floor 6
		using (var game = InChallenge(null))
		{
			string hub = game.Show(Hub);
			Assert.Contains("gold_challenge_btn/main/Btn_Text  \"金幣挑戰\"", hub);
			Assert.Contains("gold_challenge_red_point_obj", hub);
			Assert.DoesNotContain("unLockTip", hub);
			game.Do("tap " + Hub + "cave_btn", "wait 3");
			Assert.Contains("Cave_Main/nowStage_Text  \"第 6 層\"", game.Show(Main));
		}
		// in the "hub-mid-level" scenario the cave is shut: its tip names level 25, and tapping it
		// opens no Cave_Main
		using (var game = InChallenge(null, "hub-mid-level"))
		{
			Assert.Contains("cave_btn/unLockTip/Tip_Text  \"等級 25 開放\"", game.Show(Hub));
			game.Do("tap " + Hub + "cave_btn", "wait 2");
			Assert.DoesNotContain("Cave_Main", game.Show(Main));
		}
	}

	[Fact] // J38
	public void Dungeon_list_shows_each_difficulty_with_its_power_the_tries_left_and_what_opens_a_locked_one()
	{
		using var game = InChallenge("gold_challenge_btn");
		string list = game.Show(Dungeon);
		// four difficulty rows are expected; a locked row puts the text naming what opens it into
		// the power field, so a power value and an unlock condition both appear in that field
		Assert.Equal(4, Rows(list, "stageOneSlot_obj(Clone)", "/stageName_text"));
		Assert.Contains("stageName_text  \"金幣洞 困難\"", list);
		Assert.Contains("stagePower_text  \"戰力12500\"", list);
		Assert.Contains("stagePower_text  \"通關「困難」後開放\"", list);
		// "2 / 2" is the tries left over the daily tries, which the sweep test below counts down
		Assert.Contains("limit_obj/Value_Text  \"2 / 2\"", list);
		game.Do("tap " + Dungeon + "info_btn", "wait 1");
		Assert.Contains("金幣挑戰：擊敗敵人獲得金幣", game.Show(Popup + "Popup_Information"));
	}

	[Fact] // J40
	public void Sweeping_a_cleared_dungeon_shows_the_loot_and_bonus_and_sweeps_again_until_no_tries_are_left()
	{
		using var game = InChallenge("gold_challenge_btn");
		// one tap on start sweeps the first row; the result shows a gold line, one material line
		// and a second slot titled as the bonus
		game.Do("tap " + Slot + "start_btn", "wait 3");
		string result = game.Show(Popup + "Popup_SPStageSweepResult");
		Assert.Contains("rewardOneSlot_obj(Clone)/gold_text  \"+ 12000\"", result);
		Assert.Contains("rewardOneSlot_obj(Clone)/mat_weapon_1/countText  \"1\"", result);
		Assert.Contains("rewardOneSlot_obj(Clone)#2/title_text  \"額外獎勵\"", result);
		Assert.Contains("Popup_SPStageSweepResult/complete_obj", result);
		// tries trace: 2 / 2 before, 1 / 2 after the first sweep, 0 / 2 after "again"
		Assert.Contains("limit_obj/Value_Text  \"1 / 2\"", game.Show(Dungeon));
		game.Do("tap " + Popup + "Popup_SPStageSweepResult/again_btn", "wait 3");
		Assert.Contains("limit_obj/Value_Text  \"0 / 2\"", game.Show(Dungeon));
		// the third tap must not reach the server: the out-of-tries message shows, and the sweep
		// request for type 1 and difficulty 1 is counted exactly twice, once per sweep
		game.Do("tap " + Popup + "Popup_SPStageSweepResult/close_btn", "wait 1", "tap " + Slot + "start_btn", "wait 1");
		Assert.Contains("message_Text  \"今日挑戰次數已用完\"", game.Show(Message));
		Assert.Equal(2, game.Count("POST /api/dungeon/sweep 200 status 200 sweep.json {\"type\":1,\"difficult\":1}"));
	}

	[Fact] // J41
	public void Dungeon_team_change_swaps_a_member_saves_every_team_and_refuses_a_sixth_member()
	{
		using var game = InChallenge("gold_challenge_btn");
		// the team starts full with power 14238, so adding unit 117 is refused with the team-full
		// toast
		Assert.Contains("power_text  \"戰力14238\"", game.Show(Team));
		game.Do("tap " + Team + "change_btn", "wait 2", "tap " + Unit + "117/select_btn", "wait 0.3");
		Assert.Contains("\"隊伍已滿\"", game.Show(Toast));
		// tapping member 108 removes it and 117 then joins, keeping 5 / 5 while the power drops
		// from 14238 to 14187
		game.Do("wait 1", "tap " + Unit + "108/select_btn", "wait 0.5", "tap " + Unit + "117/select_btn", "wait 0.5");
		string select = game.Show(Select);
		Assert.Contains("partys_obj/Value_Text  \"5 / 5\"", select);
		Assert.Contains("partyPower_text  \"戰力 14187\"", select);
		// closing the selector saves all teams in one set_party_all call; party 1 reads
		// 105,101,107,115,117, so 108 is gone and 117 takes the last slot
		game.Do("tap " + Select + "close_btn", "wait 2");
		Assert.Contains("POST /api/player/set_party_all 200 status 200 set_party_all.json {\"party_list\":{\"1\":[105,101,107,115,117]", game.Output.ToString());
		Assert.DoesNotContain("Popup_SelectUnit", game.Show(Popup));
	}

	[Fact] // J42
	public void Arena_shows_the_opponents_rank_and_tries_and_the_change_button_brings_new_opponents()
	{
		using var game = InChallenge("arena_btn");
		string arena = game.Show(Arena);
		// arena rows are named by the opponent's player id, so name, power and rank are read per
		// id
		Assert.Contains("Arena_Main/100003/PlayerName_Text  \"Ren\"", arena);
		Assert.Contains("Arena_Main/100003/Power/Value_Text  \"16900\"", arena);
		Assert.Contains("Arena_Main/100004/TextRank/Value_Text  \"63\"", arena);
		Assert.Contains("titleRankObj/Value_Text  \"57\"", arena);
		// the tries value carries its rich-text color tag and is compared with it; 3 / 5 means
		// tries remain, so the bottom button changes the batch
		Assert.Contains("challengeTimesObj/Value_Text  \"<color=white>3 / 5</color>\"", arena);
		// the new batch comes from refresh_ranking_realtime_list and replaces the rows: 100007
		// appears and 100003 is gone
		game.Do("tap " + Arena + "bottomNodeObj/changeBatchBtnObj", "wait 3");
		arena = game.Show(Arena);
		Assert.Contains("GET /api/player/refresh_ranking_realtime_list 200", game.Output.ToString());
		Assert.Contains("Arena_Main/100007/PlayerName_Text  \"Kei\"", arena);
		Assert.DoesNotContain("Arena_Main/100003", arena);
	}

	[Fact] // J44
	public void With_no_tries_left_the_change_button_buys_one_after_confirming_and_at_the_VIP_cap_shows_the_VIP_tips()
	{
		// in "arena-spent" no tries are left, so the same button reads as a buy button with a cost
		// of 30
		using (var game = InChallenge("arena_btn", "arena-spent"))
		{
			string bottom = game.Show(Arena + "bottomNodeObj");
			Assert.Contains("cost/challengeTimesCostText  \"30\"", bottom);
			Assert.Contains("changeBatchBtnObj/Text  \"購買次數\"", bottom);
			game.Do("tap " + Arena + "bottomNodeObj/changeBatchBtnObj", "wait 1");
			// the prompt names the 30-quartz price and four buys still left today; after
			// confirming, challengebuy is sent, the tries read 1 / 5 and the button goes back to
			// changing the batch
			Assert.Contains("\"花費 30 鑽石購買 1 次挑戰次數？（今日還可購買 4 次）\"", game.Show(Message + "message_Text"));
			game.Do("tap " + Message + "right_Button", "wait 2");
			Assert.Contains("GET /api/player/ranking_realtime_challengebuy 200", game.Output.ToString());
			bottom = game.Show(Arena + "bottomNodeObj");
			Assert.Contains("challengeTimesObj/Value_Text  \"<color=white>1 / 5</color>\"", bottom);
			Assert.Contains("changeBatchBtnObj/Text  \"換一批\"", bottom);
		}
		// in "arena-capped" the buys are used up, so the tap opens the VIP tips popup and no buy
		// request goes out
		using (var game = InChallenge("arena_btn", "arena-capped"))
		{
			game.Do("tap " + Arena + "bottomNodeObj/changeBatchBtnObj", "wait 1");
			Assert.Contains("Popup_VIPTips/titleText  \"系統訊息\"", game.Show(Popup));
			Assert.DoesNotContain("/api/player/ranking_realtime_challengebuy", game.Output.ToString());
		}
	}

	[Fact] // J45
	public void Hall_of_fame_lists_the_top_players_with_their_badges_and_hides_the_bottom_bar_until_toggled_back()
	{
		using var game = InChallenge("arena_btn");
		// the same button toggles: the first tap shows the hall of fame with rank badges and hides
		// the bottom bar, the second restores the normal list and the bar
		game.Do("tap " + Arena + "hallOfFameBtnObj", "wait 2");
		string arena = game.Show(Arena);
		Assert.Contains("Arena_Main/100011/PlayerName_Text  \"Hikari\"", arena);
		Assert.Contains("Arena_Main/100011/TextureRank/Image  image=guild_button_level4", arena);
		Assert.Contains("Arena_Main/100014/TextureRank/Text  \"No.4\"", arena);
		Assert.Contains("hallOfFameBtnObj/Text  \"返回挑戰\"", arena);
		Assert.DoesNotContain("bottomNodeObj", arena);
		game.Do("tap " + Arena + "hallOfFameBtnObj", "wait 1");
		arena = game.Show(Arena);
		Assert.Contains("Arena_Main/100002/PlayerName_Text  \"Aki\"", arena);
		Assert.Contains("bottomNodeObj/changeBatchBtnObj", arena);
	}

	[Fact] // J46
	public void Attack_team_is_saved_with_every_team_and_the_defence_team_on_its_own()
	{
		using var game = InChallenge("arena_btn");
		// the defence team opens the same selector under its own title
		game.Do("tap " + Arena + "bottomNodeObj/defenseTeamBtnObj", "wait 2");
		Assert.Contains("title_text  \"設定防守隊伍\"", game.Show(Select));
		// the saved list puts 105 first and the tapped 101 and 115 after it in tap order, for
		// power 8724
		game.Do("tap " + Unit + "101/select_btn", "wait 0.3", "tap " + Unit + "115/select_btn", "wait 0.3");
		Assert.Contains("partyPower_text  \"戰力 8724\"", game.Show(Select));
		game.Do("tap " + Select + "close_btn", "wait 2");
		// the defence team is saved alone with set_party as party 6, padded to five slots with 0
		Assert.Contains("POST /api/player/set_party 200 status 200 set_party.json {\"party_num\":6,\"party_data\":[105,101,115,0,0]}", game.Output.ToString());
		// tapping 101 in the attack team removes it; the other four keep their order, 0 fills the
		// fifth slot, and the result is sent as party 1 of set_party_all
		game.Do("tap " + Arena + "bottomNodeObj/teamBtnObj", "wait 2", "tap " + Unit + "101/select_btn", "wait 0.3", "tap " + Select + "close_btn", "wait 2");
		Assert.Contains("POST /api/player/set_party_all 200 status 200 set_party_all.json {\"party_list\":{\"1\":[105,107,108,115,0]", game.Output.ToString());
	}

	[Fact] // J47
	public void Battle_log_lists_each_fight_with_its_opponent_and_result()
	{
		using var game = InChallenge("arena_btn");
		// report rows are keyed by opponent id, each with a win or loss text and a rank
		game.Do("tap " + Arena + "arenaReportObj", "wait 2");
		string log = game.Show(Popup + "Popup_ArenaReport");
		Assert.Contains("Popup_ArenaReport/100002/PlayerName/Text  \"Aki\"", log);
		Assert.Contains("Popup_ArenaReport/100002/Result/Text  \"勝利\"", log);
		Assert.Contains("Popup_ArenaReport/100003/Result/Text  \"失敗\"", log);
		Assert.Contains("Popup_ArenaReport/100005/Rank/Value_Text  \"45\"", log);
	}

	[Fact] // J48
	public void Arena_rewards_claim_one_mission_then_the_rest_and_claim_all_does_nothing_with_none_complete()
	{
		using var game = InChallenge("arena_btn");
		game.Do("tap " + Arena + "rewarBtnObj", "wait 2");
		// Rewards is local because only this test opens the reward popup
		const string Rewards = Popup + "Popup_ArenaChallengeReward/";
		string rewards = game.Show(Rewards);
		// the header joins the best rank, 40, and the current rank, 57; daily mission 5 shows
		// progress 3/5
		Assert.Contains("titleRankText  \"最高排名：40　目前排名：57\"", rewards);
		Assert.Contains("MissionTitle/Text  \"第 11~100 名獎勵\"", rewards);
		Assert.Contains("arena_daily_3/titleText  \"挑戰競技場 3 次\"", rewards);
		Assert.Contains("arena_daily_5/progressObj/Progress_Text  \"3/5\"", rewards);
		// claiming one mission sends mission/complete with its id, marks its button done and opens
		// the obtain popup
		game.Do("tap " + Rewards + "arena_daily_1/confirmBtn", "wait 2");
		Assert.Contains("POST /api/mission/complete 200 status 200 complete.json {\"mission_id\":\"arena_daily_1\"}", game.Output.ToString());
		Assert.Contains("arena_daily_1/confirmBtn/Text  \"已完成\"", game.Show(Rewards));
		Assert.Contains("Popup_CommonObtain", game.Show(Popup));
		// claim all on the daily tab uses daily_claim_all; the obtain row named 3 shows 70
		game.Do("tap " + Rewards + "receiveAllMissionBtnObj", "wait 2");
		Assert.Contains("GET /api/player/daily_claim_all 200", game.Output.ToString());
		Assert.Contains("item_grid_layout_obj/3/countText  \"70\"", game.Show(Popup + "Popup_CommonObtain"));
		// on the highest-rank tab, claim all sends no achievement_claim_all request
		game.Do("tap " + Rewards + "highestRewardTabObj", "wait 1", "tap " + Rewards + "receiveAllMissionBtnObj", "wait 1");
		Assert.Contains("arena_rank_50/progressTextTypeObj/TargetRank/Value_Text  \"50\"", game.Show(Rewards));
		Assert.DoesNotContain("/api/player/achievement_claim_all", game.Output.ToString());
	}

	[Fact] // J49
	public void Cave_shows_the_floor_rule_enemies_and_team_and_its_buff_drop_and_reward_lists()
	{
		using var game = InChallenge("cave_btn");
		string cave = game.Show(Cave);
		Assert.Contains("nowStage_Text  \"第 6 層\"", cave);
		Assert.Contains("rule_Text  \"Sora 出戰時全隊攻擊提升 2 成\"", cave);
		Assert.Contains("pass_Text  \"全員存活\"", cave);
		Assert.Contains("powerValue_Text  \"6600\"", cave);
		// three enemy rows at Lv.16 are expected
		Assert.Equal(3, Rows(cave, "enemy_Obj(Clone)", "/lv_Text  \"Lv.16\""));
		Assert.Contains("partyPowerValue_Text  \"14238\"", cave);
		// buff, drop and reward each open their own popup, which is closed before the next button
		// is tapped
		game.Do("tap " + Cave + "buff_Btn", "wait 1");
		Assert.Contains("info_Text  \"生命提升 3 層\"", game.Show(Popup + "Popup_CaveBuffList"));
		game.Do("tap " + Popup + "Popup_CaveBuffList/clost_Btn", "wait 1", "tap " + Cave + "drop_Btn", "wait 1");
		Assert.Contains("Popup_CaveDrop/mat_cloth_1/countText  \"2\"", game.Show(Popup + "Popup_CaveDrop"));
		game.Do("tap " + Popup + "Popup_CaveDrop/confirm_Btn", "wait 1", "tap " + Cave + "reward_Btn", "wait 1");
		string list = game.Show(Popup + "Popup_CaveRewardList");
		// the reward list holds three rows, one of them titled floor 15
		Assert.Equal(3, Rows(list, "rewardList_Obj(Clone)", "/title_Text"));
		Assert.Contains("title_Text  \"第 15 層\"", list);
	}

	[Fact] // J51
	public void Strong_enemies_list_their_power_and_tries_and_one_is_challenged_by_its_cave_id_and_with_none_the_button_does_nothing()
	{
		using (var game = InChallenge("cave_btn"))
		{
			// the second strong enemy row, "#2", shows power 23500; the first row's start sends
			// special_fight_start with its cave id 1003
			game.Do("tap " + Cave + "enemy_Btn", "wait 1");
			string enemies = game.Show(Popup + "Popup_CaveStrongEnemy");
			Assert.Contains("strongEnemy_Obj(Clone)/name_Text  \"Mei\"", enemies);
			Assert.Contains("strongEnemy_Obj(Clone)#2/power_Text  \"戰力 23500\"", enemies);
			Assert.Contains("strongEnemy_Obj(Clone)/tip_Text  \"剩餘挑戰次數：2\"", enemies);
			game.Do("tap " + Popup + "Popup_CaveStrongEnemy/strongEnemy_Obj(Clone)/start_Btn", "wait 1");
			Assert.Contains("POST /api/cave/special_fight_start 200 status 200 special_fight_start.json {\"cave_id\":1003}", game.Output.ToString());
		}
		// in "cave-new" the button opens no strong-enemy popup
		using (var game = InChallenge("cave_btn", "cave-new"))
		{
			game.Do("tap " + Cave + "enemy_Btn", "wait 1");
			Assert.DoesNotContain("Popup_CaveStrongEnemy", game.Show(Popup));
		}
	}

	[Fact] // J52
	public void Cave_sweep_lists_each_floors_loot_and_a_player_below_floor_10_is_told_it_is_not_open()
	{
		using (var game = InChallenge("cave_btn"))
		{
			// the sweep returns five result rows; after confirming, the cave moves from floor 6 to
			// floor 11, that is 6 + 5
			game.Do("tap " + Cave + "sweep_Btn", "wait 5");
			string sweep = game.Show(Popup + "Popup_CaveSweepResult");
			Assert.Equal(5, Rows(sweep, "sweepOneSlotObj(Clone)", "/Title/Text"));
			Assert.Contains("ScrollView/Content/1/countText  \"7000\"", sweep);
			Assert.Contains("sweepCompleteObj(Clone)/Text  \"掃蕩完成\"", sweep);
			game.Do("tap " + Popup + "Popup_CaveSweepResult/confirmBtnObj", "wait 2");
			Assert.Contains("nowStage_Text  \"第 11 層\"", game.Show(Cave));
		}
		// in "cave-new" a toast refuses the sweep, naming floor 10 as the best floor needed, and
		// no cave sweep request is sent
		using (var game = InChallenge("cave_btn", "cave-new"))
		{
			game.Do("tap " + Cave + "sweep_Btn", "wait 0.3");
			Assert.Contains("\"最高到達第 10 層後開放掃蕩\"", game.Show(Toast));
			Assert.DoesNotContain("/api/cave/sweep", game.Output.ToString());
		}
	}

	[Fact] // J53
	public void Cave_reset_is_confirmed_and_sent_and_with_the_VIP_resets_bought_the_cap_is_shown()
	{
		// one reset is left; confirming the warning that play restarts at floor 1 sends cave/reset
		using (var game = InChallenge("cave_btn"))
		{
			Assert.Contains("resetTime_Text  \"剩餘重置次數：1\"", game.Show(Cave));
			game.Do("tap " + Cave + "restart_Btn", "wait 1");
			Assert.Contains("\"確定要重置洞窟嗎？將從第 1 層重新開始。\"", game.Show(Message + "message_Text"));
			game.Do("tap " + Message + "right_Button", "wait 2");
			Assert.Contains("GET /api/cave/reset 200", game.Output.ToString());
		}
		// in "cave-capped" the button reads as a buy, the tap shows the daily-cap message and
		// buy_reset_count is not called
		using (var game = InChallenge("cave_btn", "cave-capped"))
		{
			Assert.Contains("restart_Btn/Title_Text  \"購買重置\"", game.Show(Cave));
			game.Do("tap " + Cave + "restart_Btn", "wait 1");
			Assert.Contains("\"今日購買重置次數已達上限\"", game.Show(Message + "message_Text"));
			Assert.DoesNotContain("/api/cave/buy_reset_count", game.Output.ToString());
		}
	}

	[Fact] // J54
	public void Exploration_shows_idle_exploring_finished_and_locked_areas()
	{
		using var game = InChallenge("explore_btn");
		// the first three areas show idle with a blessing bonus, exploring with the time left, and
		// finished; area 4 is locked with its quartz price
		string areas = game.Show(Main + "FieldExploration_Main");
		Assert.Contains(Area + "1/titleText  \"森之門\"", areas);
		Assert.Contains(Area + "1/blessingAdditionText  \"森之祝福\\n探索獎勵提升 15%\"", areas);
		Assert.Contains(Area + "2/exploreObj/Status/Text  \"探索中\"", areas);
		Assert.Contains(Area + "2/timeLeftText  \"<color=#FFFF00FF>1小時 29分</color>\"", areas);
		Assert.Contains(Area + "3/exploreObj/Status/Text  \"探索完成\"", areas);
		Assert.Contains("fieldAreaLayoutObj(Clone)#2/4/unlockHintObj/Btn/Text  \"500 鑽石解鎖\"", areas);

		// back from an area, the exploring area's walking character starts again
		game.Do("tap " + Area + "1", "wait 3", Back, "wait 3");
		// Unity logs this text when a coroutine is started on an inactive object, so its absence
		// is the check that coming back does not start the walk on an inactive object
		Assert.DoesNotContain("Coroutine couldn't be started", game.Output.ToString());
	}

	[Fact] // J55
	public void Locked_area_unlocks_after_confirming_its_price_and_with_too_little_quartz_offers_to_buy_some()
	{
		using (var game = InChallenge("explore_btn"))
		{
			// the unlock request sends map_id as the string "4", and the unlocked area then shows
			// blessing Lv.0
			game.Do("tap " + Area + "4/unLockBtnObj", "wait 1");
			Assert.Contains("\"花費 500 鑽石解鎖「星之塔」？\"", game.Show(Message + "message_Text"));
			game.Do("tap " + Message + "right_Button", "wait 2");
			Assert.Contains("POST /api/explore/explore_id_unlock 200 status 200 explore_id_unlock.json {\"map_id\":\"4\"}", game.Output.ToString());
			Assert.Contains(Area + "4/blessingLvText  \"Lv.0\"", game.Show(Area + "4"));
		}
		using (var game = InChallenge("explore_btn", "low-quartz"))
		{
			// right_Button confirms the price prompt; in "low-quartz" the shortage message
			// follows, only its opening words are matched, and no unlock request goes out
			game.Do("tap " + Area + "4/unLockBtnObj", "wait 1", "tap " + Message + "right_Button", "wait 1");
			Assert.Contains("\"鑽石不足", game.Show(Message + "message_Text"));
			Assert.DoesNotContain("/api/explore/explore_id_unlock", game.Output.ToString());
		}
	}

	[Fact] // J56
	public void Exploration_starts_with_the_chosen_team_and_time_and_an_empty_team_or_too_little_power_is_refused()
	{
		using var game = InChallenge("explore_btn");
		game.Do("tap " + Area + "1", "wait 3");
		// Difficulty is local; only this test reaches the difficulty screen, entered by tapping
		// area 1
		const string Difficulty = Main + "ExploreChoiceDifficulty_Main/";
		Assert.Contains("Difficulty_Text  \"極難\"", game.Show(Difficulty));
		// with an empty team, picking a difficulty is refused by a toast instead of opening the
		// time popup
		game.Do("tap " + Difficulty + "1", "wait 0.3");
		Assert.Contains("\"請先選擇探索角色\"", game.Show(Toast));
		// units 105 and 107 give power 5783, enough for difficulty 1 but refused for difficulty 4
		game.Do("wait 1", "tap " + Team + "change_btn", "wait 2", "tap " + Unit + "105/select_btn", "wait 0.3",
			"tap " + Unit + "107/select_btn", "wait 0.3", "tap " + Select + "close_btn", "wait 1");
		Assert.Contains("power_text  \"戰力5783\"", game.Show(Team));
		game.Do("tap " + Difficulty + "4", "wait 0.3");
		Assert.Contains("\"隊伍戰力不足\"", game.Show(Toast));
		game.Do("wait 1", "tap " + Difficulty + "1", "wait 1");
		// the tapped time row 2 is the four-hour choice, and its index is sent as
		// explore_timereward_id 2, with the unit ids as strings
		Assert.Contains("Popup_SelectExploreTime/2/Text  \"4 小時\"", game.Show(Popup + "Popup_SelectExploreTime"));
		game.Do("tap " + Popup + "Popup_SelectExploreTime/2", "wait 0.3", "tap " + Popup + "Popup_SelectExploreTime/startExploreBtnObj", "wait 1");
		Assert.Contains("\"確定要探索 4 小時 嗎？\"", game.Show(Message + "message_Text"));
		game.Do("tap " + Message + "right_Button", "wait 3");
		Assert.Contains("POST /api/explore/explore_start 200 status 200 explore_start.json {\"map_id\":\"1\",\"difficulty_type\":1,\"unit_list\":[\"105\",\"107\"],\"explore_timereward_id\":2}", game.Output.ToString());
		Assert.Contains(Area + "1/exploreObj/Status/Text  \"探索中\"", game.Show(Main + "FieldExploration_Main"));
	}

	[Fact] // J57
	public void Exploring_area_finishes_early_for_quartz_and_with_too_little_quartz_offers_to_buy_some()
	{
		using (var game = InChallenge("explore_btn"))
		{
			// area 2 is exploring, so its button offers to finish now for 100 quartz; after
			// explore_finish_quartz the area reads finished
			game.Do("tap " + Area + "2/confirmBtnObj", "wait 1");
			Assert.Contains("\"花費 100 鑽石立即完成探索？\"", game.Show(Message + "message_Text"));
			game.Do("tap " + Message + "right_Button", "wait 2");
			Assert.Contains("POST /api/explore/explore_finish_quartz 200 status 200 explore_finish_quartz.json {\"map_id\":\"2\"}", game.Output.ToString());
			Assert.Contains(Area + "2/exploreObj/Status/Text  \"探索完成\"", game.Show(Area + "2"));
		}
		using (var game = InChallenge("explore_btn", "low-quartz"))
		{
			game.Do("tap " + Area + "2/confirmBtnObj", "wait 1", "tap " + Message + "right_Button", "wait 1");
			Assert.Contains("\"鑽石不足", game.Show(Message + "message_Text"));
			Assert.DoesNotContain("/api/explore/explore_finish_quartz", game.Output.ToString());
		}
	}

	[Fact] // J58
	public void Finished_area_gives_its_rewards_and_returns_to_idle()
	{
		using var game = InChallenge("explore_btn");
		// area 3 is finished, so one tap claims its rewards with explore_receive_award and opens
		// the reward popup
		game.Do("tap " + Area + "3/confirmBtnObj", "wait 2");
		Assert.Contains("POST /api/explore/explore_receive_award 200 status 200 explore_receive_award.json {\"map_id\":\"3\"}", game.Output.ToString());
		string reward = game.Show(Popup + "Popup_ReceiveExploreReward");
		Assert.Contains("descript1Text  \"霧之谷（困難）探索完成\"", reward);
		Assert.Contains("exploreRewardItemObj(Clone)/1/countText  \"24000\"", reward);
		Assert.Contains("exploreRewardItemObj(Clone)#3/mat_gem_1/countText  \"4\"", reward);
		game.Do("tap " + Popup + "Popup_ReceiveExploreReward/confirmBtnObj", "wait 1");
		string area = game.Show(Area + "3");
		// after the popup's confirm, the area shows its enter hint and no explore status
		Assert.Contains(Area + "3/enterHintTextObj", area);
		Assert.DoesNotContain("exploreObj", area);

		// closed instead, the popup goes and the area is idle as well
		using var closed = InChallenge("explore_btn");
		closed.Do("tap " + Area + "3/confirmBtnObj", "wait 2", "tap " + Popup + "Popup_ReceiveExploreReward/closeBtnObj", "wait 1");
		Assert.DoesNotContain("Popup_ReceiveExploreReward", closed.Show(Popup));
		Assert.Contains(Area + "3/enterHintTextObj", closed.Show(Area + "3"));
	}

	[Fact] // J59
	public void Blessing_rises_a_level_for_charms_and_is_refused_while_exploring_and_at_the_top_level()
	{
		using var game = InChallenge("explore_btn");
		// blessing is refused by toast on area 2 while it explores and on area 3 at its top level
		game.Do("tap " + Area + "2/blessingBtnObj", "wait 0.3");
		Assert.Contains("\"探索中無法祈願\"", game.Show(Toast));
		game.Do("wait 1", "tap " + Area + "3/blessingBtnObj", "wait 0.3");
		Assert.Contains("\"祈願等級已達上限\"", game.Show(Toast));
		// area 1 opens the confirm popup, where the bonus rises from 15% to 20% for 4 charms, and
		// the level-up request sets useItem true
		game.Do("wait 1", "tap " + Area + "1/blessingBtnObj", "wait 1");
		const string Bless = Popup + "Popup_ExploreBlessingLvUpConfirm/";
		string confirm = game.Show(Bless);
		Assert.Contains("beforeAdditionText  \"探索獎勵提升 15%\"", confirm);
		Assert.Contains("afterAdditionText  \"探索獎勵提升 20%\"", confirm);
		Assert.Contains("itemCostConfrimBtnObj/Text  \"消耗\\n4\"", confirm);
		game.Do("tap " + Bless + "itemCostConfrimBtnObj", "wait 1");
		Assert.Contains("POST /api/explore/explore_lv_up 200 status 200 explore_lv_up.json {\"map_id\":\"1\",\"useItem\":true}", game.Output.ToString());
		Assert.Contains("blessingLvText  \"Lv.5\"", game.Show(Bless));
		Assert.Contains(Area + "1/blessingLvText  \"Lv.4\"", game.Show(Area + "1"));
	}
}
