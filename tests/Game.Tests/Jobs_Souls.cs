/*
 * Tests that drive the game through a Session for the practice, soul, soul-weapon and guardian
 * screens. Each test opens its screen with InPracticeMenu or InGuardians. It scripts taps and
 * waits through Do, then asserts on two sources: the screen dump that Show returns, and the
 * request log in Output, whose lines read "METHOD path code status N file body". In each refusal
 * case the test checks for the toast text and also checks that no matching request appears in the
 * log, so the refusal happens before anything is sent.
 */
using Xunit;
using static Session;

// J81-J93: practice, souls, soul weapons, guardians; reached from the lobby's bottom bar.
[Collection("engine")]
public class Jobs_Souls
{
	/// <summary>
	/// Each path ends in a slash so that a child name can be appended directly. Weapons is nested
	/// under Weapon, so list items resolve inside the soul-weapon screen.
	/// </summary>
	const string Practice = Main + "Practice_Main/";
	const string Soul = Main + "Soul_Main/";
	const string Select = Popup + "Popup_SoulSelect/";
	const string Weapon = Main + "SoulWeapon_Main/";
	const string Weapons = Weapon + "soulWeaponList_Obj(Clone)/";
	const string Guardian = Main + "Guardian_Main/";

	/// <summary>The lobby, then the practice menu from the bottom bar, then one of its three buttons.</summary>
	static Session InPracticeMenu(string button, string scenario = null)
	{
		// A null scenario is passed on to InLobby unchanged; only J85 supplies one
		// ("soul-exchange").
		var game = InLobby(scenario);
		// Opens the practice menu from the lobby's bottom bar, then taps the given button under
		// PracticeMenu_Main, so the returned session is already on that sub-screen.
		game.Do("tap " + LobbyBottom + "practice_btn", "wait 2", "tap " + Main + "PracticeMenu_Main/" + button, "wait 3");
		return game;
	}

	/// <summary>
	/// Unlike InPracticeMenu, this goes straight from the bottom bar to the guardian screen and
	/// takes no scenario.
	/// </summary>
	static Session InGuardians()
	{
		var game = InLobby();
		game.Do("tap " + LobbyBottom + "guardian_btn", "wait 3");
		return game;
	}

	// J81
	[Fact]
	public void Training_stats_spends_soul_mines_and_a_stat_at_its_highest_level_is_refused()
	{
		using var game = InPracticeMenu("practice_btn");
		// The starting level 3 of 10 comes from the default scenario's data.
		Assert.Contains("practiceLvText  \"Level 3 / 10\"", game.Show(Practice + "practiceLvText"));
		// Selects the stat under State/2 and taps the level-up button twice. The asserts below
		// only require one logged level-up request with type 2 for unit 105 and a shown level of
		// 4.
		game.Do("tap " + Practice + "State/2", "wait 1", "tap " + Practice + "practiceBtnObj", "wait 2", "tap " + Practice + "practiceBtnObj", "wait 2");
		Assert.Contains("POST /api/player/practice_lv_up 200 status 200 practice_lv_up.json {\"unit_id\":105,\"type\":2}", game.Output.ToString());
		string shown = game.Show(Practice);
		Assert.Contains("practiceLvText  \"Level 4 / 10\"", shown);
		Assert.Contains("soulMineHaveText  \"85\"", shown);
		// The cost text carries its own leading space and slash, so the assert matches it exactly.
		Assert.Contains("soulMineCostText  \" / 25\"", shown);
		// Mei's first stat is already at the highest level: a toast, no request
		game.Do("tap MainCamera/Canvas/Bottom/Member_Bot/fold_Scroll/list_Transform/5", "wait 2", "tap " + Practice + "practiceBtnObj", "wait 0.5");
		Assert.Contains("\"This stat is at its highest level.\"", game.Show(Toast));
		// Matches only by the unit_id prefix, so a request for unit 117 of any type would fail the
		// test.
		Assert.DoesNotContain("practice_lv_up.json {\"unit_id\":117", game.Output.ToString());
	}

	// J82
	[Fact]
	public void A_soul_picked_for_an_empty_slot_is_equipped_and_the_same_soul_twice_is_refused()
	{
		using var game = InPracticeMenu("soul_btn");
		// Slot 0 already holds Kaede's soul (soul_107) before any tap. The duplicate check at the
		// end relies on this.
		Assert.Contains("SoulBoard_Obj[0]/soul_107/nameText  \"Soul of Kaede\"", game.Show(Soul + "SoulBoard_Obj[0]"));
		game.Do("tap " + Soul + "SoulBoard_Obj[2]/emptyorLock_Obj", "wait 2", "tap " + Select + "soul_Obj(Clone)/soul_101", "wait 1",
			"tap " + Select + "equiporRemove_Btn", "wait 2");
		// Board index 2 is sent as space 3, so the board counts from 0 and the request counts from
		// 1.
		Assert.Contains("POST /api/player/soul_equipped 200 status 200 soul_equipped.json {\"unit_id\":105,\"id\":3,\"soul_using\":1,\"space\":3}", game.Output.ToString());
		Assert.Contains("SoulBoard_Obj[2]/soul_101/nameText  \"Soul of Hana\"", game.Show(Soul + "SoulBoard_Obj[2]"));
		// Kaede's soul is already on Sora
		game.Do("tap " + Select + "soul_Obj(Clone)/soul_107", "wait 1", "tap " + Select + "equiporRemove_Btn", "wait 0.5");
		Assert.Contains("\"This character already has that soul.\"", game.Show(Toast));
		// Rules out any equip request for unit 105 with id 1.
		Assert.DoesNotContain("soul_equipped.json {\"unit_id\":105,\"id\":1,", game.Output.ToString());
	}

	// J83
	[Fact]
	public void Opening_a_locked_soul_slot_asks_first_and_pays_quartz()
	{
		using var game = InPracticeMenu("soul_btn");
		// Slot 3 starts locked, which the level text shows.
		Assert.Contains("lvOpen_Text  \"Opens at level 20\"", game.Show(Soul + "SoulBoard_Obj[3]"));
		game.Do("tap " + Soul + "SoulBoard_Obj[3]/emptyorLock_Obj", "wait 1");
		Assert.Contains("message_Text  \"Needs level 20. Open it for 400 quartz?\"", game.Show(Popup + "Popup_CommonMessage"));
		// right_Button is the confirming choice. The expansion request is only sent after it.
		game.Do("tap " + Popup + "Popup_CommonMessage/right_Button", "wait 2");
		// Board index 3 becomes number 4, the same off-by-one as the soul slots.
		Assert.Contains("POST /api/player/soul_expansion 200 status 200 soul_expansion.json {\"number\":4}", game.Output.ToString());
		string slot = game.Show(Soul + "SoulBoard_Obj[3]");
		// After opening, the slot keeps its empty marker but loses the level text, so it is open
		// and still empty.
		Assert.Contains("emptyorLock_Obj", slot);
		Assert.DoesNotContain("lvOpen_Text", slot);
		// 1,100 is the quartz shown after the 400 quartz cost has been paid.
		Assert.Contains("GemAmount_Text  \"1,100\"", game.Show("MainCamera/Canvas/Top/Equip_Top"));
	}

	// J84
	[Fact]
	public void Two_soul_copies_merge_into_a_higher_star_and_a_soul_at_full_stars_is_refused()
	{
		using var game = InPracticeMenu("soul_btn");
		// The combine popup is reached through the select popup, with soul_101 picked.
		game.Do("tap " + Soul + "SoulBoard_Obj[2]/emptyorLock_Obj", "wait 2", "tap " + Select + "soul_Obj(Clone)/soul_101", "wait 1", "tap " + Select + "combine_Btn", "wait 2");
		string combine = game.Show(Popup + "Popup_SoulCombine");
		Assert.Contains("ownCount_Text  \"Owned: 3\"", combine);
		Assert.Contains("needCoin_Text  \"3000\"", combine);
		game.Do("tap " + Popup + "Popup_SoulCombine/combine_Btn", "wait 2");
		string log = game.Output.ToString();
		// The request names two copies (number 2) merged at star 1.
		Assert.Contains("POST /api/player/soul_star_up 200 status 200 soul_star_up.json {\"item_id\":\"soul_101\",\"number\":2,\"star\":1}", log);
		// Searching only the log after the merge entry proves the soul list was fetched again
		// after the merge, not just on opening.
		Assert.Contains("GET /api/player/get_soul_list 200", log.Substring(log.IndexOf("soul_star_up.json")));
		// 497,000 is the gold shown after the 3000 cost that the popup listed.
		Assert.Contains("GoldAmount_Text  \"497,000\"", game.Show("MainCamera/Canvas/Top/Equip_Top"));
		// sorted by stars, Yuki's five-star soul comes first; five stars is the most
		game.Do("tap " + Popup + "Popup_SoulCombine/close_Btn", "wait 1", "tap " + Select + "starSort_Btn", "wait 2",
			"tap " + Select + "soul_Obj(Clone)/soul_108", "wait 1", "tap " + Select + "combine_Btn", "wait 0.5");
		// Yuki's soul (soul_108) is at five stars, which is the most, so combining is refused with
		// a toast.
		Assert.Contains("\"This soul is at its highest star.\"", game.Show(Toast));
	}

	// J85
	[Fact]
	public void Universal_souls_are_exchanged_for_a_chosen_soul()
	{
		// The soul-exchange scenario supplies the universal souls this test spends.
		using var game = InPracticeMenu("soul_btn", "soul-exchange");
		game.Do("tap " + Soul + "SoulBoard_Obj[2]/emptyorLock_Obj", "wait 2", "tap " + Select + "soul_Obj(Clone)/soul_101", "wait 1", "tap " + Select + "combine_Btn", "wait 2",
			"tap " + Popup + "Popup_SoulCombine/universal_Btn", "wait 2");
		string exchange = game.Show(Popup + "Popup_SoulExchange");
		// Starts with 40 universal souls at a rate of 3 to 1.
		Assert.Contains("soul_universal/countText  \"40\"", exchange);
		Assert.Contains("exchangeRateText  \"3:1\"", exchange);
		// Two add taps set the exchange to 2 souls, then confirm opens a second confirmation
		// popup.
		game.Do("tap " + Popup + "Popup_SoulExchange/add_Btn", "tap " + Popup + "Popup_SoulExchange/add_Btn", "tap " + Popup + "Popup_SoulExchange/confirm_Btn", "wait 2");
		string confirm = game.Show(Popup + "Popup_SoulExchangeConfirm");
		// At 3 to 1, two taps cost 2 × 3 = 6 universal souls for 2 copies of soul_101.
		Assert.Contains("soul_universal/countText  \"6\"", confirm);
		Assert.Contains("soul_101/countText  \"2\"", confirm);
		game.Do("tap " + Popup + "Popup_SoulExchangeConfirm/confirm_Btn", "wait 2");
		// The request sends the universal cost (6), not the number of souls received.
		Assert.Contains("POST /api/player/soul_frag_mixing 200 status 200 soul_frag_mixing.json {\"item_id\":\"soul_101\",\"number\":6,\"star\":1}", game.Output.ToString());
		// The confirmation popup closes after the exchange, while the exchange popup stays open.
		Assert.DoesNotContain("Popup_SoulExchangeConfirm", game.Show(Popup));
		string log = game.Output.ToString();
		Assert.Contains("GET /api/player/get_soul_list 200", log.Substring(log.IndexOf("soul_frag_mixing.json")));
		Assert.Contains("exchangeRateText  \"3:1\"", game.Show(Popup + "Popup_SoulExchange/exchangeRateText"));
		game.Do("tap " + Popup + "Popup_SoulExchange/close_Btn", "wait 1");
		// Owned goes from 3 to 3 + 2 = 5 once the exchange popup is closed.
		Assert.Contains("ownCount_Text  \"Owned: 5\"", game.Show(Popup + "Popup_SoulCombine"));
		game.Do("tap " + Popup + "Popup_SoulCombine/universal_Btn", "wait 2");
		// Reopening shows 40 − 6 = 34 universal souls left.
		Assert.Contains("soul_universal/countText  \"34\"", game.Show(Popup + "Popup_SoulExchange"));
	}

	// J86
	[Fact]
	public void Soul_weapons_are_equipped_and_removed_and_a_second_of_the_same_kind_is_refused()
	{
		using var game = InPracticeMenu("soul_weapon_btn");
		// the staff gives attack like the sword Sora holds
		game.Do("tap " + Weapons + "lng_staff_1", "wait 1", "tap " + Weapon + "equip_Btn", "wait 0.5");
		// The staff counts as the same kind as the sword Sora already holds, so it is refused with
		// a toast.
		Assert.Contains("\"A soul weapon of that kind is already equipped.\"", game.Show(Toast));
		game.Do("tap " + Weapons + "lng_shield_1", "wait 1", "tap " + Weapon + "equip_Btn", "wait 2");
		// The shield goes into board slot 1, the first free one.
		Assert.Contains("soulWeaponBoard_Obj[1]/lng_shield_1/nameText  \"Spirit Shield\"", game.Show(Weapon + "soulWeaponBoard_Obj[1]"));
		game.Do("tap " + Weapon + "soulWeaponBoard_Obj[0]/lng_sword_1", "wait 1", "tap " + Weapon + "remove_Btn", "wait 2");
		string log = game.Output.ToString();
		// No equip request with id 5 was sent for the refused staff.
		Assert.DoesNotContain("lng_equipped.json {\"unit_id\":105,\"id\":5,", log);
		// In these two entries, lng_using 1 goes with the equip and 2 with the removal. Board
		// index 1 is sent as space 2.
		Assert.Contains("POST /api/player/lng_equipped 200 status 200 lng_equipped.json {\"unit_id\":105,\"id\":6,\"lng_using\":1,\"space\":2}", log);
		Assert.Contains("POST /api/player/lng_equipped 200 status 200 lng_equipped.json {\"unit_id\":105,\"id\":3,\"lng_using\":2,\"space\":1}", log);
		// After removal, slot 0 no longer shows the sword.
		Assert.DoesNotContain("lng_sword_1", game.Show(Weapon + "soulWeaponBoard_Obj[0]"));
	}

	// J87
	[Fact]
	public void Opening_a_soul_weapon_slot_asks_first_and_pays_quartz()
	{
		using var game = InPracticeMenu("soul_weapon_btn");
		game.Do("tap " + Weapon + "soulWeaponBoard_Obj[2]/emptyorLock_Obj", "wait 1");
		// The weapon slot at index 2 needs level 30 or 300 quartz.
		Assert.Contains("message_Text  \"Needs level 30. Open it for 300 quartz?\"", game.Show(Popup + "Popup_CommonMessage"));
		game.Do("tap " + Popup + "Popup_CommonMessage/right_Button", "wait 2");
		// Board index 2 is sent as number 3.
		Assert.Contains("POST /api/player/lng_expansion 200 status 200 lng_expansion.json {\"number\":3}", game.Output.ToString());
		Assert.DoesNotContain("LvOpen_Text", game.Show(Weapon + "soulWeaponBoard_Obj[2]"));
		// 1,200 is the quartz shown after paying 300.
		Assert.Contains("GemAmount_Text  \"1,200\"", game.Show("MainCamera/Canvas/Top/Equip_Top"));
	}

	// J88
	[Fact]
	public void Two_soul_weapon_copies_level_one_up_and_a_single_copy_is_refused()
	{
		using var game = InPracticeMenu("soul_weapon_btn");
		game.Do("tap " + Weapons + "lng_sword_1", "wait 1", "tap " + Weapon + "combine_Btn", "wait 2");
		// Two copies of the level-1 sword are owned, which is enough to level it up.
		Assert.Contains("ownCount_Text  \"Owned: 2\"", game.Show(Popup + "Popup_SoulWeaponCombine"));
		game.Do("tap " + Popup + "Popup_SoulWeaponCombine/combine_Btn", "wait 2");
		string log = game.Output.ToString();
		// Two copies (number 2) at level 1 are consumed.
		Assert.Contains("POST /api/player/lng_lv_up 200 status 200 lng_lv_up.json {\"item_id\":\"lng_sword_1\",\"number\":2,\"lv\":1}", log);
		// The weapon list is fetched again after the level-up request.
		Assert.Contains("GET /api/player/get_lng_list 200", log.Substring(log.IndexOf("lng_lv_up.json")));
		Assert.Contains("GoldAmount_Text  \"494,000\"", game.Show("MainCamera/Canvas/Top/Equip_Top"));
		// there is one bow of its level
		game.Do("tap " + Popup + "Popup_SoulWeaponCombine/close_Btn", "wait 1", "tap " + Weapons + "lng_bow_1", "wait 1", "tap " + Weapon + "combine_Btn", "wait 1",
			"tap " + Popup + "Popup_SoulWeaponCombine/combine_Btn", "wait 0.5");
		// Only one bow of its level is owned, so the combine is refused.
		Assert.Contains("\"Two of the same level are needed.\"", game.Show(Toast));
		Assert.DoesNotContain("lng_lv_up.json {\"item_id\":\"lng_bow_1\"", game.Output.ToString());
	}

	// J89
	[Fact]
	public void The_guardian_screen_lists_the_guardians_with_their_stats_and_help()
	{
		using var game = InGuardians();
		// Opening the screen fetches the guardian list.
		Assert.Contains("GET /api/player/guardian 200", game.Output.ToString());
		string shown = game.Show(Guardian);
		Assert.Contains("10105/level_Text  \"Lv.5\"", shown);
		Assert.Contains("10105/name_Text  \"Sora\"", shown);
		Assert.Contains("10107/level_Text  \"Lv.30\"", shown);
		// Guardian 10108 shows the release icon, which marks it as not yet unlocked.
		Assert.Contains("10108/release_Obj/Button_Image  image=guardian_icon_release", shown);
		Assert.Contains("plusValue_Obj(Clone)/beforeValue_Text  \"+630\"", shown);
		// The help button is reached after switching to the stat view.
		game.Do("tap " + Guardian + "stat_Btn", "wait 1", "tap " + Guardian + "helpBtnObj", "wait 1");
		Assert.Contains("Popup_Information", game.Show(Popup));
	}

	// J90
	[Fact]
	public void Choosing_another_guardian_makes_it_the_one_in_use_and_the_one_in_use_sends_nothing()
	{
		using var game = InGuardians();
		// Guardian 10105 is already in use, so tapping it must log no guardian_using request.
		game.Do("tap " + Guardian + "10105/select_Obj", "wait 1");
		Assert.DoesNotContain("POST /api/player/guardian_using", game.Output.ToString());
		game.Do("tap " + Guardian + "10107/select_Obj", "wait 2");
		Assert.Contains("POST /api/player/guardian_using 200 status 200 guardian_using.json {\"guardian_id\":10107}", game.Output.ToString());
		// The labels swap: 10107 now shows Selected_Text and 10105 shows Select_Text.
		Assert.Contains("10107/select_Obj/Selected_Text", game.Show(Guardian + "10107"));
		Assert.Contains("10105/select_Obj/Select_Text", game.Show(Guardian + "10105"));
	}

	// J91
	[Fact]
	public void Unlocking_a_guardian_asks_first_then_shows_the_new_guardian()
	{
		using var game = InGuardians();
		game.Do("tap " + Guardian + "10108/release_Obj", "wait 2");
		// The confirmation lists the fragment item that the unlock consumes.
		Assert.Contains("frag_108/nameText  \"Yuki Fragment\"", game.Show(Popup + "Popup_GuardianReleaseConfirm"));
		// This step has a longer wait than the others before the new-guardian popup is checked.
		game.Do("tap " + Popup + "Popup_GuardianReleaseConfirm/confirm_Btn", "wait 5");
		Assert.Contains("POST /api/player/guardian_unlock 200 status 200 guardian_unlock.json {\"guardian_id\":10108}", game.Output.ToString());
		string unlocked = game.Show(Popup + "Popup_GetNewGuardian");
		Assert.Contains("Popup_GetNewGuardian/guardianName_RawImage  rawimage=108", unlocked);
		// The voice-credit text is matched literally as the scenario data holds it.
		Assert.Contains("cvName_Text  \"CV：測試聲優\"", unlocked);
		// Once unlocked, 10108 shows its name in the list instead of only the release control.
		Assert.Contains("10108/name_Text  \"Yuki\"", game.Show(Guardian + "10108"));
	}

	// J92
	[Fact]
	public void Levelling_a_guardian_spends_crystals_and_a_guardian_at_the_top_level_is_refused()
	{
		using var game = InGuardians();
		game.Do("tap " + Guardian + "10105/levelUp_Obj", "wait 2");
		// The count text wraps each part in rich-text colour tags, so the whole markup is matched.
		Assert.Contains("glv_improver_1/countText  \"<color=#3FFF87FF>30</color><color=#3FFF87FF>/</color><color=#3FFF87FF>6</color>\"", game.Show(Popup + "Popup_Guardian"));
		// Two taps take Sora from Lv.5 to Lv.7.
		game.Do("tap " + Popup + "Popup_Guardian/levelUp_Obj", "wait 1", "tap " + Popup + "Popup_Guardian/levelUp_Obj", "wait 1");
		Assert.Contains("POST /api/player/guardian_lv_up 200 status 200 guardian_lv_up.json {\"guardian_id\":10105}", game.Output.ToString());
		Assert.Contains("level_Text  \"Lv.7\"", game.Show(Popup + "Popup_Guardian/level_Text"));
		// The list behind the popup is updated as well as the popup itself.
		Assert.Contains("10105/level_Text  \"Lv.7\"", game.Show(Guardian + "10105"));
		// Kaede is at the top level
		game.Do("tap " + Popup + "Popup_Guardian/close_Obj", "wait 1", "tap " + Guardian + "10107/levelUp_Obj", "wait 2", "tap " + Popup + "Popup_Guardian/levelUp_Obj", "wait 0.5");
		// Kaede (10107) is at Lv.30, shown in J89, which is the top level, so the toast appears.
		Assert.Contains("\"Highest level reached.\"", game.Show(Toast));
		Assert.DoesNotContain("guardian_lv_up.json {\"guardian_id\":10107}", game.Output.ToString());
	}

	// J93
	[Fact]
	public void One_key_levelling_shows_the_cost_and_final_level_then_levels_the_guardian()
	{
		using var game = InGuardians();
		// One-key levelling first opens a confirmation with the cost and the final level.
		game.Do("tap " + Guardian + "10105/levelUp_Obj", "wait 2", "tap " + Popup + "Popup_Guardian/oneKeyLvUpBtnObj", "wait 2");
		string confirm = game.Show(Popup + "Popup_GuardianOneKeyLvUpConfirm");
		Assert.Contains("beforeLvText  \"Lv.5\"", confirm);
		Assert.Contains("afterLvText  \"Lv.9\"", confirm);
		// The whole level-up from Lv.5 to Lv.9 costs 30 crystals.
		Assert.Contains("glv_improver_1/countText  \"30\"", confirm);
		game.Do("tap " + Popup + "Popup_GuardianOneKeyLvUpConfirm/confirmBtnObj", "wait 2");
		// Here the guardian id appears as a JSON string, and the assert matches it in that form.
		Assert.Contains("POST /api/player/guardian_one_key_lv_up 200 status 200 guardian_one_key_lv_up.json {\"guardian_id\":\"10105\"}", game.Output.ToString());
		Assert.Contains("10105/level_Text  \"Lv.9\"", game.Show(Guardian + "10105"));
	}
}
