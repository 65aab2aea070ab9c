/*
 * Drives the game through host commands to check the story chapter map, its star and area boxes,
 * the stage confirm popup, sweeps and elite sweep resets, the level-up popup, and event stages.
 * Each test builds a fresh Session through InLobby, InStages or ToEventStages and taps objects by
 * their full scene paths. It waits in game seconds, then checks the printed object tree from Show,
 * the server log in Output, or request totals from Count. The path constants join the Session
 * layers with screen names. Server lines are matched as printed: method, path, status, reply file
 * and request body.
 */
using Xunit;
using static Session;

// J26-J31, J34-J36: story chapters, their boxes, stage confirm and sweeps, event stages.
[Collection("engine")]
public class Jobs_Stages
{
	/// <summary>
	/// The story chapter map under the Main layer; stage buttons such as s1001 and area boxes such
	/// as box_a1_2 sit directly below it.
	/// </summary>
	const string Map = Main + "Stage_Main/";
	/// <summary>
	/// The map's bottom bar, which holds the star boxes (star_a1_n), the star total and the elite
	/// button; it lies outside the Main layer, so it is spelled out in full.
	/// </summary>
	const string Bottom = "MainCamera/Canvas/Bottom/Stage_Bottom/";
	/// <summary>
	/// Opened by tapping an open stage, whether it is a story, elite or event stage.
	/// </summary>
	const string Confirm = Popup + "Popup_EnterStageConfirm/";
	const string Event = Main + "EventStage_Main/";
	/// <summary>
	/// The first entry of the event chooser; a later sibling would be named with a #n suffix after
	/// (Clone).
	/// </summary>
	const string Choice = Popup + "Popup_ChoiceEventStage/choiceEventStageObj(Clone)/";

	/// <summary>
	/// Goes from the lobby's top bar to the event chooser and enters its first banner, leaving the
	/// caller on that event's map; the caller disposes the session.
	/// </summary>
	static Session ToEventStages()
	{
		var game = InLobby();
		game.Do("tap " + LobbyTop + "event_stage_button", "wait 3", "tap " + Choice + "bannerObj", "wait 4");
		return game;
	}

	[Fact] // J26
	public void Chapter_arrows_and_the_elite_button_show_each_chapter_with_its_stages_and_stars()
	{
		// InStages leaves the map on chapter two, where the player has no stars yet (0/9) and
		// s1006 is listed.
		using var game = InStages();
		string map = game.Show(Map);
		Assert.Contains("chapterText  \"第二章 河之町\"", map);
		Assert.Contains(Map + "s1006/", map);
		Assert.Contains("conditionStarText  \"0/9\"", game.Show(Bottom));

		// Chapter one holds 8 of its 9 stars, so its first star box is drawn as already opened
		// (the _over image).
		game.Do("tap " + Map + "leftArrowObj", "wait 2");
		map = game.Show(Map);
		Assert.Contains("chapterText  \"第一章 森之門\"", map);
		Assert.Contains(Map + "s1002/starImageArray[2]  image=story_icon_starpoint02", map);
		string bottom = game.Show(Bottom);
		Assert.Contains("conditionStarText  \"8/9\"", bottom);
		Assert.Contains("star_a1_1/boxImage  image=story_button_starpoint10_over", bottom);

		// The elite button swaps the map to the elite chapter, whose stage ids start with e, while
		// the top bar keeps the normal story title.
		game.Do("tap " + Bottom + "heavenAreaBtnObj", "wait 2");
		map = game.Show(Map);
		Assert.Contains("chapterText  \"菁英 第一章\"", map);
		Assert.Contains(Map + "e1003/charRawImage  rawimage=107", map);
		Assert.Contains("title_Image  image=title_story_normal", game.Show("MainCamera/Canvas/Top"));
	}

	[Fact] // J26: elite stays closed until its areas are cleared
	public void Elite_button_of_a_player_without_elite_stages_names_the_chapters_to_clear()
	{
		// The elite-locked server scenario has neither normal chapter cleared, so the button
		// carries a Lock_Image.
		using var game = InStages("elite-locked");
		Assert.Contains("heavenAreaBtnObj/Lock_Image", game.Show(Bottom));
		// The toast is read 0.3 s after the tap; it names both required chapters, and the map does
		// not change chapter.
		game.Do("tap " + Bottom + "heavenAreaBtnObj", "wait 0.3");
		string toast = game.Show(Toast);
		Assert.Contains("需先通關 普通「第一章 森之門」", toast);
		Assert.Contains("需先通關 普通「第二章 河之町」", toast);
		Assert.Contains("chapterText  \"第一章 森之門\"", game.Show(Map));
	}

	[Fact] // J27
	public void Chapter_reward_tip_shows_on_the_first_visit_and_from_the_tip_button()
	{
		using var game = InLobby();
		// Walked by hand because InStages closes this tip, which opens on its own at the first
		// story visit.
		game.Do("tap " + Lobby + "story_btn", "wait 3");
		string tip = game.Show(Popup + "Popup_ChapterTip");
		Assert.Contains("title_text  \"通關第二章\"", tip);
		Assert.Contains("msg_text  \"通關第二章即可獲得 Sora！\"", tip);
		Assert.Contains("talk_text  \"一起出發吧！\"", tip);
		game.Do("tap " + Popup + "Popup_ChapterTip/close_btn", "wait 1");
		Assert.DoesNotContain("Popup_ChapterTip", game.Show(Popup));

		// The map's tip button reopens the same tip after it was closed.
		game.Do("tap " + Map + "chapterTipBtn", "wait 2");
		tip = game.Show(Popup + "Popup_ChapterTip");
		Assert.Contains("title_text  \"通關第二章\"", tip);
		Assert.Contains("unit_rawImage  rawimage=105", tip);
		game.Do("tap " + Popup + "Popup_ChapterTip/close_btn", "wait 1");

		// The next visit offers the previous chapter's reward unit.
		game.Do(Back, "wait 3");
		// Going back from the map can pass through SignIn_Main before the lobby, so a second Back
		// is needed there.
		if (game.Show(Main).Contains("SignIn_Main"))
			game.Do(Back, "wait 3");
		game.Do("tap " + Lobby + "story_btn", "wait 3");
		tip = game.Show(Popup + "Popup_ChapterTip");
		Assert.Contains("title_text  \"通關第一章\"", tip);
		Assert.Contains("getReward_btn/Text  \"領取角色\"", tip);
		// Claiming from the tip grants the unit it showed (rawimage 105) through Popup_GetNewUnit.
		game.Do("tap " + Popup + "Popup_ChapterTip/getReward_btn", "wait 4");
		string unit = game.Show(Popup + "Popup_GetNewUnit");
		Assert.Contains("unit_rawImage  rawimage=105", unit);
		Assert.Contains("type_text  \"前衛\"", unit);
		Assert.Contains("cv_text  \"CV：測試聲優\"", unit);
		game.Do("tap " + Popup + "Popup_GetNewUnit/ok_btn", "wait 2");
		Assert.DoesNotContain("Popup_GetNewUnit", game.Show(Popup));
	}

	[Fact] // J28
	public void Star_and_area_boxes_that_can_open_are_claimed_and_a_locked_one_only_shows_its_condition()
	{
		using var game = InStages();
		// With 8 of 9 stars on chapter one, star_a1_2 can open and star_a1_3 (9 stars) cannot.
		game.Do("tap " + Map + "leftArrowObj", "wait 2", "tap " + Bottom + "star_a1_2", "wait 2");
		string box = game.Show(Popup + "Popup_TreasureBoxConfirm");
		Assert.Contains("confirmBtnObj/Text  \"領取\"", box);
		Assert.Contains("treasureBoxImage  image=story_button_starpoint20_on", box);
		Assert.Contains("/gift_box_1/countText  \"1\"", box);
		Assert.Contains("/mat_gem_1/countText  \"2\"", box);
		// Claiming posts the box id with box_type 1 for a star box; the loot then shows in
		// Popup_CommonObtain.
		game.Do("tap " + Popup + "Popup_TreasureBoxConfirm/confirmBtnObj", "wait 5");
		Assert.Contains("POST /api/player/accept_stage_treasure 200 status 200 accept_stage_treasure.json {\"box_id\":\"star_a1_2\",\"box_type\":1}", game.Output.ToString());
		Assert.Contains("item_grid_layout_obj/mat_cloth_1/countText  \"5\"", game.Show(Popup + "Popup_CommonObtain"));
		game.Do("tap " + Popup + "Popup_CommonObtain/confirm_Obj", "wait 1");
		Assert.Contains("star_a1_2/boxImage  image=story_button_starpoint20_over", game.Show(Bottom));

		// An area box on the map posts box_type 2, and its gold image is removed once claimed.
		game.Do("tap " + Map + "box_a1_2", "wait 2", "tap " + Popup + "Popup_TreasureBoxConfirm/confirmBtnObj", "wait 5");
		Assert.Contains("{\"box_id\":\"box_a1_2\",\"box_type\":2}", game.Output.ToString());
		game.Do("tap " + Popup + "Popup_CommonObtain/confirm_Obj", "wait 1");
		Assert.DoesNotContain("box_a1_2/goldImageObj", game.Show(Map));

		// Opened now: the box shows as received and the confirm button only closes.
		game.Do("tap " + Bottom + "star_a1_2", "wait 2");
		// An opened box's button reads as already received and only closes the popup, posting
		// nothing.
		Assert.Contains("confirmBtnObj/Text  \"已領取\"", game.Show(Popup + "Popup_TreasureBoxConfirm"));
		game.Do("tap " + Popup + "Popup_TreasureBoxConfirm/confirmBtnObj", "wait 1");

		game.Do("tap " + Bottom + "star_a1_3", "wait 2");
		// The locked box shows its 9-star condition; confirming just closes it.
		Assert.Contains("conditionsText  \"累積 9 顆星後可開啟\"", game.Show(Popup + "Popup_TreasureBoxConfirm"));
		game.Do("tap " + Popup + "Popup_TreasureBoxConfirm/confirmBtnObj", "wait 1");
		Assert.DoesNotContain("Popup_TreasureBoxConfirm", game.Show(Popup));
		// Only the star box and the area box were posted; the re-tap and the locked box added no
		// request.
		Assert.Equal(2, game.Count("POST /api/player/accept_stage_treasure"));
	}

	[Fact] // J29
	public void Stage_confirm_shows_the_stage_and_a_locked_stage_only_a_toast()
	{
		using var game = InStages();
		game.Do("tap " + Map + "s1004", "wait 2");
		string confirm = game.Show(Confirm);
		Assert.Contains("stageNameLabel  \"River Town\"", confirm);
		Assert.Contains("chapterNameLabel  \"S-4\"", confirm);
		Assert.Contains("stageDescriptionLabel  \"前方傳來了異樣的氣息……\"", confirm);
		Assert.Contains("leftCharacterDescriptionText  \"河之町的守護者\"", confirm);
		Assert.Contains("leftCharacterRawImage  rawimage=110", confirm);
		Assert.Contains("Sushi/Cost_Text  \"6\"", confirm);
		Assert.Contains("exp_potion_2/nameText  \"Large EXP Potion\"", confirm);
		// Rows counts the lines ending right at itemLayoutObj(Clone) or a #n sibling, here two
		// rows of loot.
		Assert.Equal(2, Rows(confirm, Confirm + "itemLayoutObj(Clone)", "\n"));
		Assert.Contains("itemLayoutObj(Clone)#2/mat_gem_1/nameText  \"寶石碎片\"", confirm);
		game.Do("tap " + Confirm + "closeBtnObj", "wait 1");

		// s1006 is locked both by the previous stage and by player level 40; the toast lists both
		// and no confirm popup opens.
		game.Do("tap " + Map + "s1006", "wait 0.3");
		string toast = game.Show(Toast);
		Assert.Contains("需先通關 普通 S-5 River Bank", toast);
		Assert.Contains("需要玩家等級 40", toast);
		Assert.DoesNotContain("Popup_EnterStageConfirm", game.Show(Popup));

		// a stage without a boss hides only the boss's description
		game.Do("tap " + Map + "leftArrowObj", "wait 2", "tap " + Map + "s1001", "wait 2");
		confirm = game.Show(Confirm);
		Assert.Contains("stageNameLabel  \"Forest Gate\"", confirm);
		Assert.DoesNotContain("leftCharacterDescriptionText", confirm);
	}

	[Fact] // J30
	public void Sweep_once_shows_the_loot_and_a_stage_without_three_stars_cannot_be_swept()
	{
		using var game = InStages();
		// s1001 can be swept, so one sweep posts count 1 and the top bar's Sushi total drops to
		// 74.
		game.Do("tap " + Map + "leftArrowObj", "wait 2", "tap " + Map + "s1001", "wait 2", "tap " + Confirm + "sweepOnceBtnObj", "wait 3");
		Assert.Contains("POST /api/player/stage_sweep 200 status 200 stage_sweep.json {\"stage_id\":\"s1001\",\"count\":1}", game.Output.ToString());
		string result = game.Show(Popup + "Popup_StageSweepResult");
		Assert.Contains("Title/Text  \"第 1 次\"", result);
		Assert.Contains("Gold/Text  \"1200\"", result);
		Assert.Contains("Content/mat_weapon_1/countText  \"2\"", result);
		Assert.Contains("SushiAmount_Text  \"74\"", game.Show("MainCamera/Canvas/Top"));
		game.Do("tap " + Popup + "Popup_StageSweepResult/confirmBtnObj", "wait 1", "tap " + Confirm + "closeBtnObj", "wait 1");

		// s1002 lacks three stars: a message popup opens and the sweep request total stays at the
		// single one from s1001.
		game.Do("tap " + Map + "s1002", "wait 2", "tap " + Confirm + "sweepOnceBtnObj", "wait 1");
		Assert.Contains("message_Text  \"三星通關後才能掃蕩\"", game.Show(Popup + "Popup_CommonMessage"));
		Assert.Equal(1, game.Count("POST /api/player/stage_sweep"));
	}

	[Fact] // J31
	public void Elite_sweep_reset_is_bought_with_quartz_until_the_vip_allowance_is_used()
	{
		using var game = InStages();
		// Elite e1002 starts with 0 sweeps left today.
		game.Do("tap " + Bottom + "heavenAreaBtnObj", "wait 2", "tap " + Map + "e1002", "wait 2");
		Assert.Contains("Value_Text  \"0\"", game.Show(Confirm + "sweepRemainingTimesObj"));
		game.Do("tap " + Confirm + "refreshSweepTimesBtnObj", "wait 1");
		Assert.Contains("花費 <color=#60fdfbff>30</color> 鑽石重置今日次數？", game.Show(Popup + "Popup_CommonMessage"));
		// The message popup's right button buys the reset for 30, which posts
		// stage_charge_sweep_count for e1002.
		game.Do("tap " + Popup + "Popup_CommonMessage/right_Button", "wait 2");
		Assert.Contains("POST /api/player/stage_charge_sweep_count 200 status 200 stage_charge_sweep_count.json {\"stage_id\":\"e1002\"}", game.Output.ToString());
		// After the reset, 3 sweeps remain and the multi-sweep button offers 3.
		Assert.Contains("Value_Text  \"3\"", game.Show(Confirm + "sweepRemainingTimesObj"));
		Assert.Contains("sweepMultipleBtnObj/Text  \"掃蕩 3 次\"", game.Show(Confirm + "sweepMultipleBtnObj"));
		Assert.Contains("GemAmount_Text  \"1,470\"", game.Show("MainCamera/Canvas/Top"));
		// an elite sweep x3 opens at the first VIP level with elite_sweep_3 (5), above the player's 3
		game.Do("tap " + Confirm + "sweepMultipleBtnObj", "wait 0.3");
		Assert.Contains("message_Text  \"VIP 5 開放掃蕩 3 次\"", game.Show(Toast));
		Assert.Equal(0, game.Count("POST /api/player/stage_sweep"));
		game.Do("wait 1", "tap " + Confirm + "closeBtnObj", "wait 1");

		// The one purchase used the day's resets, so on e1001 the reset only toasts and the charge
		// total stays at 1.
		game.Do("tap " + Map + "e1001", "wait 2", "tap " + Confirm + "refreshSweepTimesBtnObj", "wait 0.3");
		Assert.Contains("message_Text  \"今日重置次數已用完\"", game.Show(Toast));
		Assert.Equal(1, game.Count("POST /api/player/stage_charge_sweep_count"));
	}

	[Fact] // J34 (reached through a sweep x10, J30)
	public void Level_up_from_a_sweep_shows_the_new_level_ap_and_unlocks()
	{
		using var game = InStages();
		// The multi-sweep on s1001 posts count 10; the long wait lets the ten results and the
		// level-up popup appear.
		game.Do("tap " + Map + "leftArrowObj", "wait 2", "tap " + Map + "s1001", "wait 2", "tap " + Confirm + "sweepMultipleBtnObj", "wait 12");
		Assert.Contains("{\"stage_id\":\"s1001\",\"count\":10}", game.Output.ToString());
		Assert.Contains("Title/Text  \"第 10 次\"", game.Show(Popup + "Popup_StageSweepResult"));
		// The level-up popup shows the new level, the stamina change, newly opened features and
		// the next unlock.
		string up = game.Show(Popup + "Popup_PlayerLevelUp");
		Assert.Contains("level_text  \"31\"", up);
		Assert.Contains("beforeStamina_text  \"120\"", up);
		Assert.Contains("afterStamina_text  \"121\"", up);
		Assert.Contains("tip_text  \"體力 +10\"", up);
		Assert.Contains("newOneSlot_obj(Clone)/Name_Text  \"競技場\"", up);
		Assert.Contains("newOneSlot_obj(Clone)#2/Name_Text  \"公會\"", up);
		Assert.Contains("nextOneSlot_obj(Clone)/title_text  \"洞窟\"", up);
		Assert.Contains("unLockBonus_text  \"升級禮盒\"", up);
		game.Do("tap " + Popup + "Popup_PlayerLevelUp/ok_btn", "wait 1");
		Assert.DoesNotContain("Popup_PlayerLevelUp", game.Show(Popup));
	}

	[Fact] // J35
	public void Event_stage_list_shows_open_events_and_an_ended_one_only_says_so()
	{
		using var game = InLobby();
		// Opened straight from the lobby, the chooser lists only the open event at first, with its
		// time left and star total.
		game.Do("tap " + LobbyTop + "event_stage_button", "wait 3");
		string list = game.Show(Popup + "Popup_ChoiceEventStage");
		Assert.Contains("timeLeftText  \"剩餘 <color=#FFFFFFFF>1天 23小時</color>\"", list);
		Assert.Contains("totalStarText  \"7 / 12\"", list);
		Assert.Contains("star_a1201_1/boxImage  image=story_button_starpoint10_on", list);
		Assert.DoesNotContain("1 / 6", list);
		game.Do("tap " + Choice + "helpBtnObj", "wait 2");
		Assert.Contains("通關活動關卡收集星數領取寶箱。", game.Show(Popup + "Popup_Information"));
		game.Do("tap " + Popup + "Popup_Information/closeBtnObj", "wait 1", "tap " + Choice + "bannerObj", "wait 4");
		Assert.Contains("chapterText  \"活動 花見之宴 下\"", game.Show(Event));

		// From the event map the chooser also lists the ended event; its banner only says it ended.
		game.Do("tap " + Event + "switchEventStageBtnObj", "wait 3");
		Assert.Contains("timeLeftText  \"<color=red>活動已結束</color>\"", game.Show(Popup + "Popup_ChoiceEventStage"));
		// Opened from the event map, the first entry is now the ended event: its banner only
		// toasts and the map stays on the open event.
		game.Do("tap " + Choice + "bannerObj", "wait 0.3");
		Assert.Contains("message_Text  \"活動已結束\"", game.Show(Toast));
		Assert.Contains("chapterText  \"活動 花見之宴 下\"", game.Show(Event));
	}

	[Fact] // J36
	public void Event_map_moves_between_chapters_and_opens_a_stage_confirm_but_not_a_locked_stage()
	{
		// ToEventStages lands on the event's second chapter.
		using var game = ToEventStages();
		string map = game.Show(Event);
		Assert.Contains("timeLeftText  \"剩餘 <color=#FFFFFFFF>1天 23小時</color>\"", map);
		Assert.Contains("title_Image  image=title_event", game.Show("MainCamera/Canvas/Top"));
		// The left arrow moves to the event's first chapter, where v1201 shows its sss mark.
		game.Do("tap " + Event + "leftArrowObj", "wait 2");
		map = game.Show(Event);
		Assert.Contains("chapterText  \"活動 花見之宴 上\"", map);
		Assert.Contains(Event + "v1201/sssTextImageObj", map);
		// Back on the second chapter, v1204 is open and its confirm shows a Sushi cost of 8.
		game.Do("tap " + Event + "rightArrowObj", "wait 2", "tap " + Event + "v1204", "wait 2");
		string confirm = game.Show(Confirm);
		Assert.Contains("stageNameLabel  \"Night Garden\"", confirm);
		Assert.Contains("Sushi/Cost_Text  \"8\"", confirm);
		game.Do("tap " + Confirm + "closeBtnObj", "wait 1");

		// v1205 needs elite V-4 cleared first, so it only toasts.
		game.Do("tap " + Event + "v1205", "wait 0.3");
		Assert.Contains("需先通關 菁英 V-4 Night Garden", game.Show(Toast));
		Assert.DoesNotContain("Popup_EnterStageConfirm", game.Show(Popup));

		// an event stage takes the friend's helper into the fight
		game.Do("wait 2", "tap " + Event + "v1204", "wait 2", "tap " + Confirm + "enterStageBtnObj", "wait 3",
			"tap " + Popup + "Popup_SelectedFriendSupport/friendCharLayoutObj(Clone)/0", "wait 8");
		// The entry request carries party 1 and the uid of the first friend slot, whose unit then
		// sits in the battle's support frame.
		Assert.Contains("{\"stage_id\":\"v1204\",\"party_num\":1,\"support_uid\":\"100002\"}", game.Output.ToString());
		Assert.Contains("support_Frame/char_RawImage  rawimage=107", game.Show(Main + "Gameplay_Main"));
	}
}
