/*
 * Drives the game through the party, roster, profile, gift, collection, forging and equipment
 * screens with scripted steps ("tap path", "wait seconds", "hold path seconds"). Each test then
 * checks two things: the text that Show returns, with one line per object in the form path, two
 * spaces and then its text or image, and the request lines gathered in Output. The path constants
 * and the helpers that build on each other (ToGifts on ToParty, ToForging on ToRosterCard, ToEquip
 * on ToParty) open a new session already parked on one screen. A test that needs a second save
 * state opens a second session with its own using. The xUnit collection attribute keeps these
 * tests from running in parallel with others in the "engine" collection.
 */
using Xunit;
using static Session;

// J60-J80: party, roster, character profile, gifts, collection, forging, equipment.
[Collection("engine")]
public class Jobs_Party
{
	/// <summary>
	/// Each prefix ends in "/" so that a child name or an index can be appended directly. For
	/// example, Party + 5 + "/EquipIcon_RawImage" gives Main + "Party_Main/5/EquipIcon_RawImage".
	/// PartyBot is an absolute path under the camera's canvas rather than a child of Main.
	/// </summary>
	const string Party = Main + "Party_Main/";
	const string PartyBot = "MainCamera/Canvas/Bottom/Party_Bot/";
	const string Roster = Main + "PartyUnitSelect_Main/";
	const string Info = Main + "PartyUnitInfo_Main/";
	const string Forging = Main + "Forging_Main/";
	/// <summary>
	/// The upgrade board sits inside Equip_Main, so the Board paths reach the same screen that the
	/// Equip_obj[n] paths built from Main do.
	/// </summary>
	const string Board = Main + "Equip_Main/EquipUpgradeBoard/";
	const string Gifts = Popup + "Popup_Relationship2/";

	// Lobby party button, then a member of the bottom bar (0 the leader .. 4).
	static Session ToParty(int member = 0)
	{
		// Always starts from the lobby of the save that InLobby loads with no scenario argument,
		// so party tests cannot choose other data through this helper.
		var game = InLobby();
		// The member number is appended as a child name, so ToParty(3) taps ".../Party_Bot/3". In
		// the default party [105,101,107,108,115] that slot holds unit 108, which matches the
		// unit_id in the equipment requests.
		game.Do("tap " + LobbyBottom + "party_btn", "wait 3", "tap " + PartyBot + member, "wait 1");
		return game;
	}

	// Lobby roster button, then the detail frame of a card (party members first: 105 101 107 108 115, then 117).
	static Session ToRosterCard(int card, string scenario = null)
	{
		// The scenario goes straight to InLobby, which lets the low-level test reuse this path
		// with its own save.
		var game = InLobby(scenario);
		// The card index becomes a child of the roster, so card 1 taps
		// "PartyUnitSelect_Main/1/charDetail_Btn" and opens the frame whose detail button shows
		// Hana.
		game.Do("tap " + LobbyBottom + "unit_btn", "wait 3", "tap " + Roster + card + "/charDetail_Btn", "wait 1");
		return game;
	}

	// The party screen's leader (Sora), her profile, then the gifts popup.
	static Session ToGifts()
	{
		var game = ToParty();
		// The profile shown is the one for the current bar member (the leader after ToParty()), so
		// the gift requests that follow carry unit_id 105.
		game.Do("tap " + Party + "charInfo_btn", "wait 3", "tap " + Info + "intimate_btn", "wait 2");
		return game;
	}

	/// <summary>
	/// enchance_Btn acts on the card whose detail frame is open. ToForging(3) therefore sends
	/// requests for unit 108, ToForging(2) for 107, ToForging(1) for 101 and ToForging(5) for 117.
	/// </summary>
	static Session ToForging(int card)
	{
		var game = ToRosterCard(card);
		game.Do("tap " + Roster + "enchance_Btn", "wait 3");
		return game;
	}

	// The equipment screen of a party member (1 = Hana 101 .. 3 = Yuki 108, 2 = Kaede 107) on one of its slots.
	static Session ToEquip(int member, int slot)
	{
		var game = ToParty(member);
		// The slot index tapped on the party screen becomes the equip_type or list position in the
		// requests. Slot 0 is the weapon (equip_type 0), slot 1 is clothes (1), slot 2 is the
		// level-break item (position 2 of quality_up_list) and slot 4 is the medal (equip_type 4).
		game.Do("tap " + Party + slot, "wait 3");
		return game;
	}

	/// <summary>
	/// Reads the Toast subtree only 0.3 s after the tap, so a message that stays up briefly is
	/// caught. The extra second is spent before the caller's next step, so that step does not land
	/// right on the tap.
	/// </summary>
	static string ToastAfter(Session game, string tap)
	{
		game.Do("tap " + tap, "wait 0.3");
		string toast = game.Show(Toast);
		game.Do("wait 1");
		return toast;
	}

	[Fact] // J60
	public void Party_screen_shows_the_leader_with_fates_and_equipment_switches_parties_and_saves_them_on_leaving()
	{
		using var game = ToParty();
		string party = game.Show(Party);
		Assert.Contains("name_Text  \"Sora\"", party);
		Assert.Contains(Party + "char_Texture  rawimage=105", party);
		Assert.Contains("fate_105_6  \"印章之力\"", party);
		Assert.Contains(Party + "5/EquipIcon_RawImage  rawimage=icon_equip_seal", party);
		// The power figure belongs to party 1 as a whole; after the switch to party 2 the same
		// text reads 5721.
		Assert.Contains("power_text  \"戰力14238\"", game.Show(PartyBot + "power_text"));

		game.Do("tap " + Party + "fate_105_1", "wait 1");
		string fate = game.Show(Party + "fateEffect_Text");
		// The fate detail shows its bonus in green markup ending in "＋ 20", which is the same +20
		// the profile screen shows in J64.
		Assert.Contains("\"<color=#60FD5F>", fate);
		Assert.Contains(" ＋ 20</color>\"", fate);
		// the next press closes the detail (its click then lands while it closes); a tap after that opens the other bond
		game.Do("tap " + Party + "fate_105_6", "wait 1");
		// This first tap on fate_105_6 only closes the open fate_105_1 detail, so the name text
		// must not yet hold the sixth fate's name.
		Assert.DoesNotContain("印章之力", game.Show(Party + "fateName_Text"));
		game.Do("tap " + Party + "fate_105_6", "wait 1");
		Assert.Contains("fateName_Text  \"印章之力\"", game.Show(Party + "fateName_Text"));

		// The right arrow moves to party 2, whose first member is 101 (shown as "Hana + 1"), and
		// the bar label becomes 隊伍 2.
		game.Do("tap " + PartyBot + "ArrowR_Btn", "wait 2");
		Assert.Contains("name_Text  \"Hana + 1\"", game.Show(Party + "name_Text"));
		Assert.Contains("partyNumber_Text  \"隊伍 2\"", game.Show(PartyBot + "partyNumber_Text"));
		Assert.Contains("power_text  \"戰力5721\"", game.Show(PartyBot + "power_text"));

		// Nothing is sent while parties are edited; leaving the screen sends set_party_all once,
		// carrying every party. Empty places go out as 0 ([101,107,0,0,0]), and use_party is the
		// party shown when leaving, here 2.
		game.Do(Back, "wait 2");
		Assert.Contains("POST /api/player/set_party_all 200 status 200 set_party_all.json {\"party_list\":{\"1\":[105,101,107,108,115],\"2\":[101,107,0,0,0]", game.Output.ToString());
		Assert.Contains("\"use_party\":2}", game.Output.ToString());
	}

	[Fact] // J61
	public void Change_button_opens_the_roster_and_the_chosen_character_takes_the_members_slot()
	{
		// Member 3 of party 1 is unit 108, so after the swap the fourth entry of the sent list
		// changes from 108 to 117.
		using var game = ToParty(3);
		Assert.Contains("name_Text  \"Yuki\"", game.Show(Party + "name_Text"));
		game.Do("tap " + Party + "changeChar_btn", "wait 3");
		Assert.Contains("5/name_Text  \"Mei+2\"", game.Show(Roster + "5"));
		// Reached through the change button, the roster lists only owned characters, so the
		// not-owned toggle is absent.
		Assert.DoesNotContain(Roster + "uncollected_Obj", game.Show(Roster));

		game.Do("tap " + Roster + "5/unused_Obj/use_Obj", "wait 3");
		Assert.Contains("name_Text  \"Mei\"", game.Show(Party + "name_Text"));
		game.Do(Back, "wait 2");
		Assert.Contains("{\"party_list\":{\"1\":[105,101,107,117,115]", game.Output.ToString());
	}

	[Fact] // J61
	public void An_empty_slot_of_the_bar_offers_the_owned_characters_and_the_chosen_one_fills_it()
	{
		using var game = ToParty();
		// Party 2 holds [101,107,0,0,0], so bar slot 3 is empty and tapping it opens the roster
		// instead of a member.
		game.Do("tap " + PartyBot + "ArrowR_Btn", "wait 2", "tap " + PartyBot + "3", "wait 3");
		string roster = game.Show(Roster);
		Assert.DoesNotContain(Roster + "uncollected_Obj", roster);
		// Hana is in party 2: no use button on her card
		Assert.Contains("0/name_Text  \"Hana+3\"", roster);
		Assert.DoesNotContain(Roster + "0/unused_Obj", roster);
		game.Do("tap " + Roster + "5/unused_Obj/use_Obj", "wait 3");
		Assert.Contains("name_Text  \"Mei\"", game.Show(Party + "name_Text"));
		game.Do(Back, "wait 2");
		// Bar slot 3 was tapped, yet 117 lands at index 2, the first 0 of the list, which leaves
		// the last two entries empty.
		Assert.Contains("\"2\":[101,107,117,0,0]", game.Output.ToString());
	}

	[Fact] // J62
	public void Roster_lists_owned_and_not_owned_characters_and_a_card_opens_its_detail_frame()
	{
		using var game = ToRosterCard(1);
		string roster = game.Show(Roster);
		Assert.Contains("0/name_Text  \"Sora+4\"", roster);
		// Card 1 (unit 101) shows its power with no thousands separator here, while the forging
		// screen shows "2,720" with one.
		Assert.Contains("1/powerRect_Obj/Value_Text  \"2927\"", roster);
		Assert.Contains("5/level_Text  \"Lv.20\"", roster);
		Assert.Contains(Roster + "detailFrame_Obj/ButtonRect", roster);
		Assert.Contains(Roster + "redPointEnchance_Obj", roster);

		game.Do("tap " + Roster + "detail_Btn", "wait 3");
		Assert.Contains("unitInfo/name_text  \"Hana\"", game.Show(Info + "unitInfo/name_text"));

		// The uncollected toggle switches to characters not owned. Their fragment bars read
		// owned/needed, so card 0 at 24/20 can be summoned and card 2 at 4/20 cannot, which is
		// what J63 relies on.
		game.Do(Back, "wait 3", "tap " + Roster + "uncollected_Obj", "wait 2");
		roster = game.Show(Roster);
		Assert.Contains("0/uncollected_Obj/FragmentBar/Amount_Text  \"24/20\"", roster);
		Assert.Contains("1/uncollected_Obj/FragmentBar/Amount_Text  \"18/20\"", roster);
		Assert.Contains("2/uncollected_Obj/FragmentBar/Amount_Text  \"4/20\"", roster);
	}

	[Fact] // J62, J64, J72, J75: screens opened below their unlock level
	public void Below_the_unlock_levels_the_collection_gifts_skills_and_equipment_enhancing_are_refused()
	{
		// Every check in this test comes from the party-low-level save, where the player level is
		// under the 10 and 25 that the toasts name.
		using var game = ToRosterCard(1, "party-low-level");
		Assert.Contains("玩家等級 10 開放", ToastAfter(game, Roster + "relationship_Btn"));
		Assert.Contains("玩家等級 25 開放", ToastAfter(game, Roster + "collection_Btn"));
		Assert.DoesNotContain("Collection_Main", game.Show(Main));

		// The collection refusal leaves the roster open, so card 1's frame can be opened again and
		// its forging screen entered.
		game.Do("tap " + Roster + "1/charDetail_Btn", "wait 1", "tap " + Roster + "enchance_Btn", "wait 3");
		Assert.Contains("玩家等級不足，無法強化技能", ToastAfter(game, Forging + "skillUp_btn"));

		game.Do(Back, "wait 3", "tap " + Roster + "1/charDetail_Btn", "wait 1", "tap " + Roster + "equip_Btn", "wait 3");
		Assert.Contains("玩家等級不足，無法強化裝備", ToastAfter(game, Board + "enhance_Btn"));
		// Equip_obj[4] is the medal slot; below its unlock it answers with the not-yet-open toast
		// instead of opening the board.
		Assert.Contains("尚未開放", ToastAfter(game, Main + "Equip_Main/Equip_obj[4]"));
		// None of the refused taps reach the server, so no equip_strengthen line may appear in the
		// whole log.
		Assert.DoesNotContain("POST /api/player/equip_strengthen", game.Output.ToString());
	}

	[Fact] // J63
	public void A_not_owned_character_with_enough_fragments_is_summoned_and_one_with_too_few_is_refused()
	{
		using var game = InLobby();
		game.Do("tap " + LobbyBottom + "unit_btn", "wait 3", "tap " + Roster + "uncollected_Obj", "wait 2");
		// Card 2 holds only 4 of 20 fragments, so the refusal toast appears and no merge request
		// is made.
		Assert.Contains("數量不足", ToastAfter(game, Roster + "2/lock_Obj"));
		Assert.DoesNotContain("unit_merge_fragment", game.Output.ToString());

		// Card 0 holds 24 of 20 fragments and merges into unit 102, which then shows in the
		// new-unit popup.
		game.Do("tap " + Roster + "0/lock_Obj", "wait 4");
		Assert.Contains("POST /api/player/unit_merge_fragment 200 status 200 unit_merge_fragment.json {\"unit_id\":102}", game.Output.ToString());
		Assert.Contains("unit_rawImage  rawimage=102", game.Show(Popup + "Popup_GetNewUnit"));
		Assert.Contains("0/name_Text  \"Sora+4\"", game.Show(Roster + "0"));
	}

	[Fact] // J64
	public void Profile_shows_stats_skills_fates_and_the_story_tab()
	{
		using var game = ToParty();
		game.Do("tap " + Party + "charInfo_btn", "wait 3");
		string info = game.Show(Info);
		// Opening the profile queries the fates from the server before the lists are shown.
		Assert.Contains("POST /api/player/query_fate 200", game.Output.ToString());
		Assert.Contains("測試聲優\"", info);
		Assert.Contains("intimate_btn/Title_Text  \"陌生\"", info);
		Assert.Contains("unitInfo/position_obj/Value_Text  \"前衛\"", info);
		Assert.Contains(" + 20>\"", info);
		// Each fate line lists the units it needs, and each name is coloured; here the last one,
		// Rin, is grey (#969696FF) while the rest are white.
		Assert.Contains("fates_obj[1]/info_text  \"同時擁有：<color=#FFFFFFFF>Sora</color>、<color=#FFFFFFFF>Tsubaki</color>、<color=#FFFFFFFF>Mei</color>、<color=#969696FF>Rin</color>\"", info);
		Assert.Contains("fates_obj[5]/name_text  \"印章之力\"", info);
		Assert.Contains("skill_image  image=skill_icon_105_6", info);

		game.Do("tap " + Info + "tabs_obj[1]", "wait 1");
		string wiki = game.Show(Info + "unitWiki");
		Assert.Contains("160cm\"", wiki);
		// The story tab shows the held fragments against the requirement, 30 against 20, in green.
		Assert.Contains("amount_text  \"（<color=#99E05EFF>30</color> / 20）\"", wiki);
	}

	[Fact] // J65
	public void Gifts_raise_affection_to_a_grade_up_and_a_gift_not_held_is_refused()
	{
		using var game = ToGifts();
		string gifts = game.Show(Gifts);
		// gift_box_2 appears as the third entry, gift_exp_text[2], worth +400, which equals the
		// 400 needed to fill the bar.
		Assert.Contains("gift_box_2/countText  \"4\"", gifts);
		Assert.Contains("gift_exp_text[2]  \"+ 400\"", gifts);
		Assert.Contains("bar_max_exp_text  \"400\"", gifts);

		// Two taps on box 3 are sent as one request with material_index 2, so the request index is
		// the box number minus one.
		game.Do("tap " + Gifts + "gift_box_3", "wait 1", "tap " + Gifts + "gift_box_3", "wait 1");
		Assert.Contains("POST /api/player/unit_intimacy_up 200 status 200 unit_intimacy_up.json {\"unit_id\":105,\"material_index\":2}", game.Output.ToString());
		gifts = game.Show(Gifts);
		Assert.Contains("level_text  \"3\"", gifts);
		Assert.Contains("gift_box_3/countText  \"0\"", gifts);
		// Box 3's count is now 0, so a third tap is refused without a request.
		Assert.Contains("數量不足", ToastAfter(game, Gifts + "gift_box_3"));

		game.Do("tap " + Gifts + "gift_box_1", "wait 2");
		// Box 1 now tips affection into the next grade, and the grade-up popup lists +8 as a stat
		// gain.
		Assert.Contains("Popup_RelationshipGradeUp_Test/add_state_obj(Clone)/Number_Text  \"+8\"", game.Show(Popup + "Popup_RelationshipGradeUp_Test"));
	}

	[Fact] // J65
	public void Holding_a_gift_gives_it_again_and_again_and_sends_the_gifts_given_on_release()
	{
		using var game = ToGifts();
		// A 2 s hold repeats the gift three times but sends a single batch request. Its
		// material_list has one count per box, so [3,0,0] means three of box 1.
		game.Do("hold " + Gifts + "gift_box_1 2", "wait 2");
		Assert.Contains("unit_intimacy_batch_up.json {\"unit_id\":105,\"material_list\":[3,0,0]}", game.Output.ToString());
		string gifts = game.Show(Gifts);
		Assert.Contains("gift_box_1/countText  \"0\"", gifts);
		Assert.Contains("bar_now_exp_text  \"190\"", gifts);
	}

	[Fact] // J66
	public void Collection_claims_a_complete_set_shares_for_a_reward_and_sends_an_incomplete_set_to_the_gacha()
	{
		using var game = InLobby();
		game.Do("tap " + LobbyBottom + "unit_btn", "wait 3", "tap " + Roster + "collection_Btn", "wait 3");
		string collection = game.Show(Main + "Collection_Main");
		Assert.Contains("0/Btn_Text  \"森之門的夥伴\"", collection);
		Assert.Contains("1/RedPoint", collection);
		Assert.Contains("charRaw_Obj(Clone)#3/character_RawImage  rawimage=107", collection);

		game.Do("tap " + Main + "Collection_Main/1", "wait 1", "tap " + Main + "Collection_Main/goGacha_Btn", "wait 2");
		// Tab 1 shows a red dot because its set is complete, so goGacha_Btn claims the reward
		// there instead of going to the gacha. The group_id is sent as the string "2".
		Assert.Contains("POST /api/system/receive_collectreward 200 status 200 receive_collectreward.json {\"group_id\":\"2\"}", game.Output.ToString());
		Assert.Contains("Popup_CommonObtain", game.Show(Popup));
		Assert.Contains("goGacha_Btn/Btn_Text  \"已領取\"", game.Show(Main + "Collection_Main/goGacha_Btn"));

		game.Do("tap " + Main + "Collection_Main/share_Btn", "wait 2");
		// Sharing is a separate reward from the set claim and is requested by reward id.
		Assert.Contains("POST /api/system/receive_systemreward 200 status 200 receive_systemreward.reward_id=collect_reward.json", game.Output.ToString());

		game.Do("tap " + Main + "Collection_Main/2", "wait 1");
		// Tab 2 is incomplete, so a tip lists an item and the same button opens GachaInfo_Main
		// instead.
		Assert.Contains("gachaTip_Obj/Grid/Item_RawImage  rawimage=icon_exp_water_03", game.Show(Main + "Collection_Main/gachaTip_Obj"));
		game.Do("tap " + Main + "Collection_Main/goGacha_Btn", "wait 3");
		Assert.Contains("GachaInfo_Main", game.Show(Main));

		// the set's three gift boxes are held: 4 before the claim
		game.Do(Back, "wait 3", "tap " + Main + "Collection_Main/back_Btn", "wait 3", "tap " + Roster + "0/charDetail_Btn", "wait 1",
			"tap " + Roster + "detail_Btn", "wait 3", "tap " + Info + "intimate_btn", "wait 2");
		// The claimed set reward arrives as held gifts: box 2 goes from 4 to 7.
		Assert.Contains("gift_box_2/countText  \"7\"", game.Show(Gifts));
	}

	[Fact] // J67
	public void Exp_waters_level_a_character_up_and_a_character_at_the_players_level_is_refused()
	{
		// Card 3 is unit 108; the power is shown with a thousands separator.
		using var game = ToForging(3);
		Assert.Contains("power_obj/Value_Text  \"2,720\"", game.Show(Forging + "charInfo/power_obj"));
		game.Do("tap " + Forging + "charUpGrade/exp_water_02", "wait 1", "tap " + Forging + "charUpGrade/exp_water_03", "wait 2");
		// Only exp_water_03 appears in this request. The raise takes the unit to level 27 and its
		// power from 2,720 to 2,750.
		Assert.Contains("POST /api/player/unit_strengthen 200 status 200 unit_strengthen.json {\"unit_id\":108,\"item_list\":{\"exp_water_03\":1}}", game.Output.ToString());
		Assert.Contains("lv_obj/Value_Text  \"27\"", game.Show(Forging + "charInfo/lv_obj"));
		Assert.Contains("power_obj/Value_Text  \"2,750\"", game.Show(Forging + "charInfo/power_obj"));
		Assert.Contains("countText  \"<color=white>11</color>\"", game.Show(Forging + "charUpGrade/exp_water_02"));
		// held, a water is spent again and again, and the lot goes out on release
		game.Do("hold " + Forging + "charUpGrade/exp_water_02 2", "wait 2");
		// Holding sends all 11 remaining exp_water_02 in one request. The count then turns red at
		// 0 and the level reaches 29.
		Assert.Contains("{\"unit_id\":108,\"item_list\":{\"exp_water_02\":11}}", game.Output.ToString());
		Assert.Contains("countText  \"<color=#FF3000FF>0</color>\"", game.Show(Forging + "charUpGrade/exp_water_02"));
		Assert.Contains("lv_obj/Value_Text  \"29\"", game.Show(Forging + "charInfo/lv_obj"));

		// Card 1 (unit 101) is already at the player's level, so any water is refused with the
		// level-cap toast.
		using var capped = ToForging(1);
		Assert.Contains("角色等級不可超過玩家等級", ToastAfter(capped, Forging + "charUpGrade/exp_water_03"));

		// left in the Spine view, the screen opens again on the still image
		capped.Do("tap " + Forging + "change_Btn", "wait 2", Back, "wait 3", "tap " + Roster + "enchance_Btn", "wait 3");
		// After leaving from the Spine view and returning, the still image of unit 101 shows
		// again. None of these steps may send unit_strengthen.
		Assert.Contains("char_rawImage  rawimage=101", capped.Show(Forging + "char_rawImage"));
		Assert.DoesNotContain("player/unit_strengthen", capped.Output.ToString());
	}

	[Fact] // J68
	public void One_key_level_up_lists_the_waters_used_and_levels_the_character_on_confirm()
	{
		using var game = ToForging(3);
		game.Do("tap " + Forging + "charUpGrade/levelUp_Btn", "wait 2");
		string popup = game.Show(Popup + "Popup_OneKeyLevelUp");
		// The one-key popup plans from 25 to 30 and lists the waters it will spend. The request
		// that follows spends exp_water_04:1, exp_water_03:2 and exp_water_02:3, largest first.
		Assert.Contains("beforeLv_text  \"25\"", popup);
		Assert.Contains("afterLv_text  \"30\"", popup);
		Assert.Contains("exp_water_04/countText  \"<color=white>1</color>\"", popup);
		Assert.Contains("exp_water_02/countText  \"<color=white>3</color>\"", popup);

		game.Do("tap " + Popup + "Popup_OneKeyLevelUp/confirm_btn", "wait 3");
		Assert.Contains("{\"unit_id\":108,\"item_list\":{\"exp_water_04\":1,\"exp_water_03\":2,\"exp_water_02\":3}}", game.Output.ToString());
		Assert.Contains("lv_obj/Value_Text  \"30\"", game.Show(Forging + "charInfo/lv_obj"));
		// At 30 a further one-key raise hits the player-level cap, so 30 is the limit for this
		// save.
		Assert.Contains("角色等級不可超過玩家等級", ToastAfter(game, Forging + "charUpGrade/levelUp_Btn"));
	}

	[Fact] // J69
	public void Limit_break_shows_the_new_rank_and_is_refused_below_the_rank_level()
	{
		using var game = ToForging(3);
		game.Do("tap " + Forging + "limit_btn", "wait 2");
		// Held and needed gems are shown as 20/3 in green because there are enough for the break.
		Assert.Contains("mat_gem_1/countText  \"<color=#3FFF87FF>20</color><color=#3FFF87FF>/</color><color=#3FFF87FF>3</color>\"", game.Show(Forging + "charLimitBreak"));
		game.Do("tap " + Forging + "charLimitBreak/limitBreak_btn", "wait 3");
		// quality_up_list maps the unit id to the ranks gained, here one for 108.
		Assert.Contains("POST /api/player/unit_quality_up 200 status 200 unit_quality_up.json {\"quality_up_list\":{\"108\":1}}", game.Output.ToString());
		string success = game.Show(Popup + "Popup_LimitBreakSuccess");
		Assert.Contains("newQuality_text  \"Yuki + 1\"", success);
		Assert.Contains("mats_obj[3]/Item_RawImage  rawimage=icon_breath", success);

		// Card 5 (unit 117) is Lv.20 in the roster of J62, and the toast asks for 21, so the break
		// is refused and never requested.
		using var low = ToForging(5);
		low.Do("tap " + Forging + "limit_btn", "wait 2");
		Assert.Contains("角色等級需達到 21", ToastAfter(low, Forging + "charLimitBreak/limitBreak_btn"));
		Assert.DoesNotContain("unit_quality_up", low.Output.ToString());
	}

	[Fact] // J70
	public void Star_up_with_fragments_shows_the_new_stars_and_too_few_fragments_are_refused()
	{
		using var game = ToForging(2);
		game.Do("tap " + Forging + "starUp_btn", "wait 1");
		// Card 2 is unit 107 with 36 of 30 fragments in white; spending them raises it one star,
		// shown as "Kaede + 1".
		Assert.Contains("fragmentAmount_text  \"<color=#FFFFFFFF>36</color>/30\"", game.Show(Forging + "charStarUp"));
		game.Do("tap " + Forging + "charStarUp/charFragment_btn", "wait 3");
		Assert.Contains("POST /api/player/unit_star_up 200 status 200 unit_star_up.json {\"star_up_list\":{\"107\":1}}", game.Output.ToString());
		Assert.Contains("name_text  \"Kaede + 1\"", game.Show(Popup + "Popup_StarUp/name_text"));

		using var few = ToForging(5);
		few.Do("tap " + Forging + "starUp_btn", "wait 1");
		// Unit 117 has 0 of 20 fragments, shown in red, so the star-up is refused.
		Assert.Contains("fragmentAmount_text  \"<color=#FF0000FF>0</color>/20\"", few.Show(Forging + "charStarUp"));
		Assert.Contains("frag_117/itemRawImage  rawimage=117", few.Show(Forging + "charStarUp"));
		Assert.Contains("碎片不足", ToastAfter(few, Forging + "charStarUp/charFragment_btn"));
	}

	[Fact] // J71
	public void Universal_fragments_turn_into_character_fragments_until_none_are_left()
	{
		using var game = ToForging(3);
		game.Do("tap " + Forging + "starUp_btn", "wait 1", "tap " + Forging + "charStarUp/multiFragment_btn", "wait 2");
		const string Exchange = Popup + "Popup_UniversalFragment/";
		Assert.Contains("universalFragment_text  \"25\"", game.Show(Exchange + "universalFragment_text"));
		// The 25 universal fragments go out as 1 + 10 + 10, which leaves 4. The last change10
		// therefore asks for only 4 ({"108":4}), and the counter drops to the two-digit "00".
		game.Do("tap " + Exchange + "change1_btn", "wait 1", "tap " + Exchange + "change10_btn", "wait 1",
			"tap " + Exchange + "change10_btn", "wait 1", "tap " + Exchange + "change10_btn", "wait 1");
		Assert.Contains("POST /api/player/universal_fragment 200 status 200 universal_fragment.json {\"conversion_list\":{\"108\":10}}", game.Output.ToString());
		Assert.Contains("{\"conversion_list\":{\"108\":4}}", game.Output.ToString());
		Assert.Contains("universalFragment_text  \"00\"", game.Show(Exchange + "universalFragment_text"));
		Assert.Contains("charFragment_text  \"25\"", game.Show(Exchange + "charFragment_text"));
		// With no universal fragments left, even a single conversion is refused.
		Assert.Contains("碎片不足", ToastAfter(game, Exchange + "change1_btn"));
	}

	[Fact] // J72
	public void Skill_up_raises_a_skill_for_a_skill_point_and_a_skill_at_the_characters_level_is_refused()
	{
		using var game = ToForging(3);
		game.Do("tap " + Forging + "skillUp_btn", "wait 2", "tap " + Forging + "charSkillUp/skills_btn[3]/up_btn", "wait 1");
		// skill_up_list holds one entry per skill slot, seven in all. Raising skills_btn[3] sends
		// 1 at index 3.
		Assert.Contains("POST /api/player/unit_skill_up 200 status 200 unit_skill_up.json {\"skill_up_list\":{\"108\":[0,0,0,1,0,0,0]}}", game.Output.ToString());
		string skills = game.Show(Forging + "charSkillUp");
		Assert.Contains("skills_btn[3]/skillLevel_Obj/SkillLevel_Text  \"2\"", skills);
		// One raise takes the points from 10 to 9/20, which is the starting pool J73 relies on.
		Assert.Contains("skill_obj/Value_Text  \"9/20\"", skills);

		// the special costs 40 of the energy pool, on the page and in its info popup
		Assert.Contains("skills_btn[2]/skillUseCost_Text  \"消耗魔力 40\"", skills);
		game.Do("tap " + Forging + "charSkillUp/skills_btn[2]/skill_info", "wait 1");
		string info = game.Show(Popup + "Popup_SkillInfo");
		Assert.Contains("name_text  \"覺醒技\"", info);
		Assert.Contains("SkillUseCost_Text  \"消耗魔力 40\"", info);

		// Card 5's skills are already at its character level, so the first skill's raise is
		// refused.
		using var capped = ToForging(5);
		capped.Do("tap " + Forging + "skillUp_btn", "wait 2");
		Assert.Contains("技能等級不可超過角色等級", ToastAfter(capped, Forging + "charSkillUp/skills_btn[0]/up_btn"));
	}

	[Fact] // J73
	public void Without_skill_points_the_buy_popup_opens_and_refills_them_until_the_daily_purchases_run_out()
	{
		using var game = ToForging(3);
		game.Do("tap " + Forging + "skillUp_btn", "wait 2");
		// The pool starts at 10, so ten taps spend it and the eleventh finds no points and opens
		// the buy popup.
		for (int i = 0; i < 11; i++)
			game.Do("tap " + Forging + "charSkillUp/skills_btn[3]/up_btn", "wait 0.3");
		Assert.Contains("Popup_BuySkillPoint/buy_btn", game.Show(Popup + "Popup_BuySkillPoint"));
		game.Do("tap " + Popup + "Popup_BuySkillPoint/buy_btn", "wait 1");
		Assert.Contains("GET /api/player/buy_skill_point 200", game.Output.ToString());
		// One purchase refills the pool to its maximum of 20.
		Assert.Contains("skill_obj/Value_Text  \"20/20\"", game.Show(Forging + "charSkillUp/skill_obj"));

		// The party-sp-spent save starts with no skill points and no purchases left. A single
		// raise opens the buy popup, and buying is refused without a request.
		using var spent = InLobby("party-sp-spent");
		spent.Do("tap " + LobbyBottom + "unit_btn", "wait 3", "tap " + Roster + "3/charDetail_Btn", "wait 1",
			"tap " + Roster + "enchance_Btn", "wait 3", "tap " + Forging + "skillUp_btn", "wait 2",
			"tap " + Forging + "charSkillUp/skills_btn[3]/up_btn", "wait 1");
		Assert.Contains("今日購買次數已用完", ToastAfter(spent, Popup + "Popup_BuySkillPoint/buy_btn"));
		Assert.DoesNotContain("buy_skill_point", spent.Output.ToString());
	}

	[Fact] // J74
	public void Tapping_a_missing_material_lists_where_to_get_it_and_a_stage_source_opens_that_stage()
	{
		using var game = ToForging(3);
		game.Do("tap " + Forging + "charUpGrade/exp_water_05", "wait 2");
		string ways = game.Show(Popup + "Popup_ItemGetWayList");
		// exp_water_05 is held at 0, so tapping it lists its sources. Stage rows join the stage
		// name and stage code, and other rows carry a shop or activity icon.
		Assert.Contains("amount_obj/Value_Text  \"0\"", ways);
		Assert.Contains("title_obj/Value_Text  \"Moon BridgeS-3\"", ways);
		Assert.Contains("title_obj/Value_Text  \"Old Shrine (elite)E-2\"", ways);
		Assert.Contains("icon_image  image=lobby_icon_shop01", ways);
		Assert.Contains("title_obj/Value_Text  \"精選召喚\"", ways);
		Assert.Contains("icon_image  image=gamelobby_icon_activity", ways);
		Assert.Contains("go_btn/Btn_Text  \"前往\"", ways);

		// The first source row is the Moon Bridge stage, and its go button opens that stage's
		// entry confirm.
		game.Do("tap " + Popup + "Popup_ItemGetWayList/getWay_obj(Clone)/go_btn", "wait 2");
		Assert.Contains("stageNameLabel  \"Moon Bridge\"", game.Show(Popup + "Popup_EnterStageConfirm/stageNameLabel"));
	}

	[Fact] // J75
	public void Enhance_raises_the_weapon_one_level()
	{
		using var game = ToEquip(3, 0);
		Assert.Contains("EquipLevel_Text  \"10 / 15\"", game.Show(Board + "enhanceEquipLv_Obj"));
		// Yuki is in the party
		Assert.Contains("Equip_Main/Go_Obj", game.Show(Main + "Equip_Main/Go_Obj"));
		game.Do("tap " + Board + "enhance_Btn", "wait 2");
		// strengthen_list gives each unit four counts, one per upgradeable slot. [1,0,0,0] raises
		// slot 0, the weapon, from 10 to 11 of 15.
		Assert.Contains("POST /api/player/equip_strengthen 200 status 200 equip_strengthen.json {\"strengthen_list\":{\"108\":[1,0,0,0]}}", game.Output.ToString());
		Assert.Contains("EquipLevel_Text  \"11 / 15\"", game.Show(Board + "enhanceEquipLv_Obj"));
		Assert.Contains("Level_Text  \"LV.11\"", game.Show(Main + "Equip_Main/Equip_obj[0]"));
	}

	[Fact] // J76
	public void One_key_enhance_raises_the_weapon_to_its_cap_and_is_refused_there()
	{
		using var game = ToEquip(3, 0);
		game.Do("tap " + Board + "oneKeyEnhance_Btn", "wait 2");
		// One-key sends the five levels from 10 to the cap of 15 in one request. Tapping again at
		// 15 shows the coin toast.
		Assert.Contains("{\"strengthen_list\":{\"108\":[5,0,0,0]}}", game.Output.ToString());
		Assert.Contains("EquipLevel_Text  \"15 / 15\"", game.Show(Board + "enhanceEquipLv_Obj"));
		Assert.Contains("金幣不足", ToastAfter(game, Board + "oneKeyEnhance_Btn"));
	}

	[Fact] // J77
	public void Medal_materials_feed_the_medal_and_a_material_not_held_is_refused()
	{
		using var game = ToEquip(3, 4);
		Assert.Contains("token_exp_02/countText  \"<color=white>6</color>\"", game.Show(Board + "token_exp_02"));
		// After feeding one token_exp_02, its count drops from 6 to 5. The token_exp_01 count
		// reads 19 and the medal reaches LV.2 at 70/90.
		game.Do("tap " + Board + "token_exp_01", "wait 1", "tap " + Board + "token_exp_02", "wait 1");
		Assert.Contains("POST /api/player/special_equip_strengthen 200 status 200 special_equip_strengthen.json {\"unit_id\":108,\"equip_type\":4,\"item_list\":{\"token_exp_02\":1}}", game.Output.ToString());
		Assert.Contains("token_exp_01/countText  \"<color=white>19</color>\"", game.Show(Board + "token_exp_01"));
		Assert.Contains("token_exp_02/countText  \"<color=white>5</color>\"", game.Show(Board + "token_exp_02"));
		Assert.Contains("ExpValue_Text  \"70/90\"", game.Show(Board + "expNode"));
		Assert.Contains("Level_Text  \"LV.2\"", game.Show(Main + "Equip_Main/Equip_obj[4]"));
		// token_exp_04 is not held, so it is refused with the materials toast.
		Assert.Contains("材料不足", ToastAfter(game, Board + "token_exp_04"));
		// held, a material is fed again and again, and the lot goes out on release
		game.Do("hold " + Board + "token_exp_01 2.2", "wait 2");
		Assert.Contains("\"item_list\":{\"token_exp_01\":2}}", game.Output.ToString());
		Assert.Contains("token_exp_01/countText  \"<color=white>17</color>\"", game.Show(Board + "token_exp_01"));
		// a hold released before the first tick feeds one, as a tap; the next hold's first tick comes a full second in
		game.Do("hold " + Board + "token_exp_01 0.8", "wait 1", "hold " + Board + "token_exp_01 1.5", "wait 2");
		// The 0.8 s hold feeds one, and the 1.5 s hold ticks only once. Each sends a single item,
		// so the two-item request still appears exactly once, and the count goes 17 → 16 → 15.
		Assert.Equal(1, game.Count("special_equip_strengthen.json {\"unit_id\":108,\"equip_type\":4,\"item_list\":{\"token_exp_01\":2}}"));
		Assert.Contains("token_exp_01/countText  \"<color=white>15</color>\"", game.Show(Board + "token_exp_01"));
	}

	[Fact] // J78
	public void Level_break_raises_the_weapons_quality_and_is_refused_below_the_character_level()
	{
		using var game = ToEquip(3, 2);
		game.Do("tap " + Board + "levelBreak_Btn", "wait 3");
		// quality_up_list is by slot position, and slot 2 breaks once.
		Assert.Contains("POST /api/player/equip_quality_up 200 status 200 equip_quality_up.json {\"unit_id\":108,\"quality_up_list\":[0,0,1,0]}", game.Output.ToString());
		Assert.Contains("Popup_EquipQualityUp/equip_control/EquipIcon_RawImage  rawimage=icon_equip_artifact_a", game.Show(Popup + "Popup_EquipQualityUp"));

		using var low = ToRosterCard(5);
		low.Do("tap " + Roster + "equip_Btn", "wait 3");
		// Unit 117 is below the level of 25 that the weapon break asks for, so nothing is sent.
		Assert.Contains("角色等級需達到 25", ToastAfter(low, Board + "levelBreak_Btn"));
		Assert.DoesNotContain("equip_quality_up", low.Output.ToString());
	}

	[Fact] // J79
	public void Star_up_adds_a_star_to_the_weapon_until_the_stones_run_out()
	{
		using var game = ToEquip(3, 0);
		game.Do("tap " + Board + "upgradeTab_Obj", "wait 1");
		// The stones read held/needed as 80/20, both green.
		Assert.Contains("rarity_stone/countText  \"<color=#3FFF87FF>80</color><color=#3FFF87FF>/</color><color=#3FFF87FF>20</color>\"", game.Show(Board + "rarity_stone"));
		game.Do("tap " + Board + "starUp_Btn", "wait 3");
		Assert.Contains("POST /api/player/equip_star_up 200 status 200 equip_star_up.json {\"unit_id\":108,\"equip_type\":0}", game.Output.ToString());
		Assert.Contains("Popup_EquipStarUp/name_text", game.Show(Popup + "Popup_EquipStarUp"));

		// 80 stones: 20 for the second star, 30 for the third, and the fourth needs 40
		game.Do("tap " + Board + "starUp_Btn", "wait 3");
		// After 20 and 30 stones, 30 are left and 40 are needed, so the third attempt is refused
		// and exactly two star-up requests exist.
		Assert.Contains("材料不足", ToastAfter(game, Board + "starUp_Btn"));
		Assert.Equal(2, game.Count("POST /api/player/equip_star_up 200"));

		// Clothes take no material but the stones
		using var clothes = ToEquip(2, 1);
		clothes.Do("tap " + Board + "upgradeTab_Obj", "wait 1", "tap " + Board + "starUp_Btn", "wait 3");
		Assert.Contains("POST /api/player/equip_star_up 200 status 200 equip_star_up.json {\"unit_id\":107,\"equip_type\":1}", clothes.Output.ToString());
	}

	[Fact] // J80
	public void Star_down_asks_first_and_gives_the_stones_back_and_an_equipment_without_stars_is_refused()
	{
		using var game = ToEquip(3, 0);
		game.Do("tap " + Board + "upgradeTab_Obj", "wait 1", "tap " + Board + "starDown_Btn", "wait 1");
		string confirm = game.Show(Popup + "Popup_EquipDowngradeConfirm");
		// The confirm lists what comes back (10 rarity stones, 5 mat_weapon_1) and the diamond
		// cost of going down to 0 stars.
		Assert.Contains("rarity_stone/countText  \"10\"", confirm);
		Assert.Contains("mat_weapon_1/countText  \"5\"", confirm);
		Assert.Contains("cost_Text  \"降至 0 星需花費 20 鑽石", confirm); // the cost the confirm checks
		game.Do("tap " + Popup + "Popup_EquipDowngradeConfirm/confirmBtn", "wait 2");
		Assert.Contains("POST /api/player/equip_star_down 200 status 200 equip_star_down.json {\"unit_id\":108,\"equip_type\":0}", game.Output.ToString());
		Assert.DoesNotContain("Star_Control/0", game.Show(Main + "Equip_Main/Equip_obj[0]"));
		// The stones return to the pool: 80 + 10 = 90, and the weapon shows no star anymore.
		Assert.Contains("rarity_stone/countText  \"<color=#3FFF87FF>90</color>", game.Show(Board + "rarity_stone"));

		// Slot 2 has no stars, so star-down on it is refused before any confirm.
		game.Do("tap " + Main + "Equip_Main/Equip_obj[2]", "wait 1");
		Assert.Contains("裝備沒有星級可降", ToastAfter(game, Board + "starDown_Btn"));

		// too little quartz: nothing is sent, the star stays and no stones come back
		using var poor = InLobby("low-quartz");
		// ToEquip takes no scenario, so the low-quartz save walks the same route by hand: party 1,
		// member 3 (unit 108), weapon slot 0.
		poor.Do("tap " + LobbyBottom + "party_btn", "wait 3", "tap " + PartyBot + "3", "wait 1", "tap " + Party + "0", "wait 3",
			"tap " + Board + "upgradeTab_Obj", "wait 1", "tap " + Board + "starDown_Btn", "wait 1");
		Assert.Contains("鑽石不足", ToastAfter(poor, Popup + "Popup_EquipDowngradeConfirm/confirmBtn"));
		Assert.DoesNotContain("equip_star_down", poor.Output.ToString());
		poor.Do("tap " + Main + "Equip_Main/Equip_obj[2]", "wait 1");
		// The rarity stones shown from slot 2 still read 80, so the refused star-down gave no
		// stones back.
		Assert.Contains("rarity_stone/countText  \"<color=#3FFF87FF>80</color>", poor.Show(Board + "rarity_stone"));
	}
}
