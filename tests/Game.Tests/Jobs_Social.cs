/*
 * Drives the game from its lobby with taps, typing and waits, then checks two things: the text
 * dump of a UI subtree, and the log of requests each session has sent. It covers missions, mail,
 * friends, the block list, guilds, the leaderboard, the bag, a level story and the common popups.
 * Each test opens one or more sessions through InLobby, and the argument picks a setup whose
 * server answers differ, as the expected texts show. Paths are built from the constants below
 * joined to Main, Popup and Message. Because a session's request log keeps everything from its
 * start, a DoesNotContain check holds only when it runs before any matching request.
 */
using Xunit;
using static Session;

// J120-J140: missions, mail and friends, guild, leaderboard, bag, story and the common popups,
// each reached from the lobby as a player reaches it.
[Collection("engine")]
public class Jobs_Social
{
	/// <summary>
	/// Mail and friends share one screen, and both list paths hang below it, so every friend test
	/// opens the mail screen first and then switches tab.
	/// </summary>
	const string Mail = Main + "Mail_Main/";
	const string Mails = Mail + "mainObj/Info/Mail/";
	/// <summary>
	/// Friend rows, request rows and recommended players all appear under this one path, keyed by
	/// uid, so the rows shown depend on the tab tapped last.
	/// </summary>
	const string Friends = Mail + "mainObj/Info/Friend/";
	/// <summary>
	/// Guild screen for a player outside a guild. Its rows are numbered from 0, and the same path
	/// holds the all, search and waiting lists, depending on the tab.
	/// </summary>
	const string NotJoined = Main + "Guild_Main/noJoinView_obj/";
	/// <summary>
	/// Guild screen once in a guild. The guild-member setups open here, and member rows, applicant
	/// rows and the message board all sit below it.
	/// </summary>
	const string Joined = Main + "Guild_Main/joinedView_obj/";
	/// <summary>
	/// Home panel inside the joined view. Tests that found or quick-join a guild read its name here
	/// to prove the screen switched.
	/// </summary>
	const string Home = Joined + "guildView_obj/";
	const string Bag = Main + "Bag_Main/";
	/// <summary>
	/// Bag rows are keyed by item id, not position, so a tab that filters the list removes rows
	/// instead of renumbering them.
	/// </summary>
	const string Items = Bag + "itemScrollRect/Item_List/";
	/// <summary>
	/// The story dialog is a clone under the event manager, outside Main, so whether it is present
	/// is checked by showing the manager itself.
	/// </summary>
	const string Story = "_Singleton EventManager/Event_Dialog(Clone)/";

	/// <summary>
	/// Reads the text of the shared message popup. The tests dismiss that popup through Message +
	/// middle_Button before their next taps.
	/// </summary>
	static string MessageText(Session game) => game.Show(Message + "message_Text");

	// J120
	[Fact]
	public void Claiming_a_mission_and_a_whole_tab_shows_the_rewards()
	{
		// Mission rows are numbered by position, and row 0 is the mission that the single claim
		// below posts as daily_login.
		using var game = InLobby();
		game.Do("tap " + LobbyTop + "mission_btn", "wait 3");
		string list = game.Show(Main + "Mission_Main");
		Assert.Contains("Mission_Main/0/title_Text  \"每日登入\"", list);
		Assert.Contains("Mission_Main/1/confirm_Text  \"前往\"", list);
		Assert.Contains("Mission_Main/2/title_Text  \"召喚 1 次\"", list);
		Assert.Contains("Mission_Main/3/confirm_Text  \"已完成\"", list);

		// A single claim posts the mission id and opens the common obtain popup. Its rows are
		// keyed by item id, so row 1 and row exp_potion_1 are two rewards.
		game.Do("tap " + Main + "Mission_Main/0/confirm_Btn", "wait 3");
		Assert.Contains("POST /api/mission/complete 200 status 200 complete.json {\"mission_id\":\"daily_login\"}", game.Output.ToString());
		string obtained = game.Show(Popup + "Popup_CommonObtain/item_grid_layout_obj");
		Assert.Contains("1/countText  \"5000\"", obtained);
		Assert.Contains("exp_potion_1/countText  \"2\"", obtained);

		// Ache_Btn picks the tab whose claim-all goes out as achievement_claim_all, a GET with no
		// body, unlike the single claim.
		game.Do("tap " + Main + "Mission_Main/Ache_Btn", "tap " + Main + "Mission_Main/oneKeyGetMission_Btn", "wait 3");
		Assert.Contains("GET /api/mission/achievement_claim_all 200", game.Output.ToString());
		Assert.Contains("gift_box_1/countText  \"1\"", game.Show(Popup + "Popup_CommonObtain/item_grid_layout_obj"));

		// nothing left to claim: the tab has no red dot and claim-all sends nothing
		using var done = InLobby("missions-done");
		// This second session uses a setup with nothing left to claim, and only its own log is
		// searched, so requests from the first session cannot match.
		done.Do("tap " + LobbyTop + "mission_btn", "wait 3", "tap " + Main + "Mission_Main/oneKeyGetMission_Btn", "wait 2");
		Assert.DoesNotContain("Mission_Main/Daily_Btn/RedPoint", done.Show(Main + "Mission_Main"));
		// The bare substring claim_all matches achievement_claim_all and any other route name that
		// contains it.
		Assert.DoesNotContain("claim_all", done.Output.ToString());
	}

	// J121
	[Fact]
	public void Reading_a_mail_shows_it_and_claims_its_attachments()
	{
		using var game = InLobby();
		// Mail rows are keyed by mail id: row 1 is the mail whose id is posted as [1] when its
		// detail popup is confirmed.
		game.Do("tap " + LobbyBottom + "mail_btn", "wait 3", "tap " + Mails + "1/mailDetailBtn", "wait 2");
		string detail = game.Show(Popup + "Popup_MailDetail");
		Assert.Contains("subjectObj/Value_Text  \"歡迎禮物\"", detail);
		Assert.Contains("senderObj/Value_Text  \"系統\"", detail);
		Assert.Contains("mailContentText  \"歡迎來到遊戲，請收下這份禮物。", detail);
		Assert.Contains("exp_potion_2/countText  \"3\"", detail);
		Assert.Contains("gift_box_1/countText  \"1\"", detail);

		game.Do("tap " + Popup + "Popup_MailDetail/confirmBtn", "wait 2");
		Assert.Contains("POST /api/mail/receive 200 status 200 receive.json {\"mail_id\":[1]}", game.Output.ToString());
		Assert.Contains("\"附件已領取\"", MessageText(game));
		// After the claim the same row stays in the list and shows its received label, unlike
		// deletion in J123, which removes rows.
		Assert.Contains("1/alreadyReceiveText  \"已領取\"", game.Show(Mails + "1"));
	}

	// J122
	[Fact]
	public void Claiming_ticked_mails_needs_a_ticked_mail_with_an_attachment()
	{
		using var game = InLobby();
		// Receive with nothing ticked shows a message and sends no request.
		game.Do("tap " + LobbyBottom + "mail_btn", "wait 3", "tap " + Mail + "receiveBtn", "wait 1");
		Assert.Contains("\"請選擇信件\"", MessageText(game));
		// Mail 2 ticked alone has no attachment, so a second message appears and no receive is
		// sent. The next DoesNotContain depends on running before any claim in this session.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + Mails + "2/checkBoxObj", "tap " + Mail + "receiveBtn", "wait 1");
		Assert.Contains("\"沒有可領取的附件\"", MessageText(game));
		Assert.DoesNotContain("/api/mail/receive", game.Output.ToString());

		// Ticking mails 1 and 3 posts both ids in one list, [1,3], and both rows then show their
		// received label.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + Mails + "1/checkBoxObj", "tap " + Mails + "3/checkBoxObj",
			"tap " + Mail + "receiveBtn", "wait 2");
		Assert.Contains("POST /api/mail/receive 200 status 200 receive.json {\"mail_id\":[1,3]}", game.Output.ToString());
		Assert.Contains("\"附件已領取\"", MessageText(game));
		string mails = game.Show(Mails);
		Assert.Contains("Mail/1/alreadyReceiveText  \"已領取\"", mails);
		Assert.Contains("Mail/3/alreadyReceiveText  \"已領取\"", mails);

		// Receive-all does not use the ticks and goes out as a GET with no body.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + Mail + "receiveAllBtn", "wait 2");
		Assert.Contains("GET /api/mail/receiveall 200", game.Output.ToString());
	}

	// J123
	[Fact]
	public void Deleting_ticked_mails_removes_them_from_the_list()
	{
		using var game = InLobby();
		// Delete with nothing ticked shows the same message as receive in J122 and sends nothing;
		// this is checked before any deletion.
		game.Do("tap " + LobbyBottom + "mail_btn", "wait 3", "tap " + Mail + "deleteBtn", "wait 1");
		Assert.Contains("\"請選擇信件\"", MessageText(game));
		Assert.DoesNotContain("/api/mail/delete", game.Output.ToString());

		// Ticking 2 and 4 posts [2,4]. The deleted rows leave the list, so rows 1 and 3 remain and
		// no path under Mail/2/ or Mail/4/ is left.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + Mails + "2/checkBoxObj", "tap " + Mails + "4/checkBoxObj",
			"tap " + Mail + "deleteBtn", "wait 2");
		Assert.Contains("POST /api/mail/delete 200 status 200 delete.json {\"mail_id\":[2,4]}", game.Output.ToString());
		Assert.Contains("\"信件已刪除\"", MessageText(game));
		string mails = game.Show(Mails);
		Assert.Contains("Mail/1/titleText", mails);
		Assert.Contains("Mail/3/titleText", mails);
		Assert.DoesNotContain("Mail/2/", mails);
		Assert.DoesNotContain("Mail/4/", mails);
	}

	// J124
	[Fact]
	public void Sending_and_receiving_stamina_with_friends()
	{
		using var game = InLobby();
		// The friend tab lists three friends keyed by uid, and the count label reads 3/30.
		game.Do("tap " + LobbyBottom + "mail_btn", "wait 3", "tap " + Mail + "rightFriendTabObj", "wait 1");
		string friends = game.Show(Friends);
		Assert.Contains("100002/friendNameText  \"Aki\"", friends);
		Assert.Contains("100003/friendNameText  \"Ren\"", friends);
		Assert.Contains("100004/friendNameText  \"Mio\"", friends);
		Assert.Contains("friendCountObj/Value_Text  \"3/30\"", game.Show(Mail + "friendCountObj"));

		// Per-friend send and receive each post that friend's uid, and each is followed by
		// dismissing the message popup.
		game.Do("tap " + Friends + "100002/sentStrBtn", "wait 1");
		Assert.Contains("POST /api/friend/giftap 200 status 200 giftap.json {\"uid\":\"100002\"}", game.Output.ToString());
		Assert.Contains("\"已贈送體力\"", MessageText(game));
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + Friends + "100002/receiveStrBtn", "wait 1");
		Assert.Contains("POST /api/friend/receiveap 200 status 200 receiveap.json {\"uid\":\"100002\"}", game.Output.ToString());

		// The one-key send and receive are GETs that carry no uid. After the send-all, the
		// remaining-send label reads 16.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + Mail + "oneKeySentStrBtn", "wait 1");
		Assert.Contains("GET /api/friend/giftap_all 200", game.Output.ToString());
		Assert.Contains("\"已向好友贈送體力\"", MessageText(game));
		Assert.Contains("remainderSentStrCountObj/Value_Text  \"16\"", game.Show(Mail + "remainderSentStrCountObj"));
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + Mail + "oneKeyReceiveStrBtn", "wait 1");
		Assert.Contains("GET /api/friend/receiveap_all 200", game.Output.ToString());
		Assert.Contains("\"已領取好友贈送的體力\"", MessageText(game));
	}

	// J125
	[Fact]
	public void Removing_a_friend_after_confirming()
	{
		// Tapping delete only opens a confirm popup naming the friend. Closing it sends nothing,
		// and this is checked before the confirmed removal below.
		using var game = InLobby();
		game.Do("tap " + LobbyBottom + "mail_btn", "wait 3", "tap " + Mail + "rightFriendTabObj", "wait 1",
			"tap " + Friends + "100003/deleteBtn", "wait 1");
		Assert.Contains("playerNickNameText  \"Ren\"", game.Show(Popup + "Popup_DeleteFriendConfirm"));
		game.Do("tap " + Popup + "Popup_DeleteFriendConfirm/closeBtn", "wait 1");
		Assert.DoesNotContain("/api/friend/remove", game.Output.ToString());

		// Confirming posts uid 100003, removes that row, and drops the count label from the 3/30
		// of J124 to 2/30.
		game.Do("tap " + Friends + "100003/deleteBtn", "wait 1", "tap " + Popup + "Popup_DeleteFriendConfirm/confirmBtn", "wait 1");
		Assert.Contains("POST /api/friend/remove 200 status 200 remove.json {\"uid\":\"100003\"}", game.Output.ToString());
		Assert.DoesNotContain("Friend/100003/", game.Show(Friends));
		Assert.Contains("friendCountObj/Value_Text  \"2/30\"", game.Show(Mail + "friendCountObj"));
	}

	// J126
	[Fact]
	public void Accepting_and_rejecting_friend_requests()
	{
		// Opening the request tab by itself posts disable_new with type 1, before any request is
		// handled.
		using var game = InLobby();
		game.Do("tap " + LobbyBottom + "mail_btn", "wait 3", "tap " + Mail + "rightFriendTabObj", "wait 1",
			"tap " + Mail + "verifyTabObj", "wait 1");
		string requests = game.Show(Friends);
		Assert.Contains("100021/friendNameText  \"Taro\"", requests);
		Assert.Contains("100022/friendNameText  \"Emi\"", requests);
		Assert.Contains("POST /api/friend/disable_new 200 status 200 disable_new.json {\"type\":1}", game.Output.ToString());

		// Accept and reject each post the requester's uid, and the rejected row leaves the list.
		game.Do("tap " + Friends + "100021/acceptBtn", "wait 1");
		Assert.Contains("POST /api/friend/agree 200 status 200 agree.json {\"uid\":\"100021\"}", game.Output.ToString());
		Assert.Contains("\"已成為好友\"", MessageText(game));
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + Friends + "100022/rejectBtn", "wait 1");
		Assert.Contains("POST /api/friend/reject 200 status 200 reject.json {\"uid\":\"100022\"}", game.Output.ToString());
		Assert.DoesNotContain("friendNameText  \"Emi\"", game.Show(Friends));

		// no request left to accept
		game.Do("tap " + Mail + "acceptAllBtn", "wait 1");
		Assert.Contains("\"沒有可處理的對象\"", MessageText(game));
		Assert.DoesNotContain("/api/friend/agree_all", game.Output.ToString());

		// a full friend list accepts nobody
		using var full = InLobby("friends-full");
		// In a setup with a full friend list, accepting shows the limit message. The trailing
		// space in the check matches only the single agree route, not agree_all.
		full.Do("tap " + LobbyBottom + "mail_btn", "wait 3", "tap " + Mail + "rightFriendTabObj", "wait 1",
			"tap " + Mail + "verifyTabObj", "wait 1", "tap " + Friends + "100021/acceptBtn", "wait 1");
		Assert.Contains("\"好友人數已達上限\"", MessageText(full));
		Assert.DoesNotContain("/api/friend/agree ", full.Output.ToString());
	}

	// J127
	[Fact]
	public void Finding_players_and_asking_them_to_be_friends()
	{
		using var game = InLobby();
		game.Do("tap " + LobbyBottom + "mail_btn", "wait 3", "tap " + Mail + "rightFriendTabObj", "wait 1",
			"tap " + Mail + "recommendTabObj", "wait 1");
		string found = game.Show(Friends);
		Assert.Contains("100011/friendNameText  \"Kana\"", found);
		Assert.Contains("100013/friendNameText  \"Yuna\"", found);

		game.Do("tap " + Friends + "100011/applyBtn", "wait 1");
		Assert.Contains("POST /api/friend/apply 200 status 200 apply.json {\"uid\":\"100011\"}", game.Output.ToString());
		Assert.Contains("\"已送出好友申請\"", MessageText(game));
		Assert.DoesNotContain("friendNameText  \"Kana\"", game.Show(Friends));

		// Refresh is a GET and brings a new candidate, 100014, into the list.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + Mail + "refreshRecommendBtn", "wait 1");
		Assert.Contains("GET /api/friend/refresh_recommend 200", game.Output.ToString());
		Assert.Contains("100014/friendNameText  \"Haru\"", game.Show(Friends));

		// an empty search box sends nothing
		game.Do("tap " + Mail + "searchPlayerBtn", "wait 1");
		Assert.DoesNotContain("/api/friend/search", game.Output.ToString());
		// Typing fills the input without a tap. The search then posts the nickname, and the match
		// appears as a row keyed by uid.
		game.Do("type " + Mail + "searchPlayerText Seeker", "tap " + Mail + "searchPlayerBtn", "wait 1");
		Assert.Contains("POST /api/friend/search 200 status 200 search.json {\"nickname\":\"Seeker\"}", game.Output.ToString());
		Assert.Contains("100031/friendNameText  \"Seeker\"", game.Show(Friends));
	}

	// J128
	[Fact]
	public void Unblocking_a_player_from_the_block_list()
	{
		using var game = InLobby();
		// Block-list rows sit under mainObj/Info/BanList, keyed by uid, and carry nicknameText
		// rather than the friend name label.
		game.Do("tap " + LobbyBottom + "mail_btn", "wait 3", "tap " + Mail + "rightBanListTabObj", "wait 1");
		string blocked = game.Show(Mail + "mainObj/Info/BanList");
		Assert.Contains("100009/nicknameText  \"Noisy\"", blocked);
		Assert.Contains("100010/nicknameText  \"Spammer\"", blocked);

		// Unblocking has no confirm step. Within a 0.3 second wait the cancel is posted, a toast
		// names the player and the row is gone.
		game.Do("tap " + Mail + "mainObj/Info/BanList/100009/confirmBtnObj", "wait 0.3");
		Assert.Contains("POST /api/player/blacklist_cancel 200 status 200 blacklist_cancel.json {\"uid\":\"100009\"}", game.Output.ToString());
		Assert.Contains("\"已將 Noisy 移出黑名單\"", game.Show(Toast));
		Assert.DoesNotContain("Noisy", game.Show(Mail + "mainObj/Info/BanList"));
	}

	// J129
	[Fact]
	public void Browsing_and_searching_guilds()
	{
		using var game = InLobby();
		game.Do("tap " + LobbyBottom + "guild_btn", "wait 3");
		// Opening the guild screen outside a guild posts corps_query with type ALL. The logged
		// file name carries the query type, which is how the waiting tab's APPLICATION query is
		// told apart later.
		Assert.Contains("POST /api/system/corps_query 200 status 200 corps_query.query_type=ALL.json", game.Output.ToString());
		string list = game.Show(NotJoined);
		Assert.Contains("0/name_text  \"Moonlight\"", list);
		// Row 1 shows a join rule and a level bar, and row 2 shows a full 30 / 30 member count.
		Assert.Contains("1/state_text  \"需審核\"", list);
		Assert.Contains("1/joinLevel_text  \"等級 20 以上\"", list);
		Assert.Contains("2/member_text  \"30 / 30\"", list);
		Assert.Contains("3/name_text  \"Dawn\"", list);

		// Searching posts query type NAME with the typed name, and the match replaces the list as
		// row 0.
		game.Do("tap " + NotJoined + "searchTab_btn", "wait 1", "type " + NotJoined + "search_input Sunrise", "tap " + NotJoined + "search_btn", "wait 1");
		Assert.Contains("{\"query_type\":\"NAME\",\"corps_name\":\"Sunrise\"}", game.Output.ToString());
		Assert.Contains("0/name_text  \"Sunrise\"", game.Show(NotJoined));
		// A name with no match fills searchMsg_text instead of listing rows.
		game.Do("type " + NotJoined + "search_input Nobody", "tap " + NotJoined + "search_btn", "wait 1");
		Assert.Contains("searchMsg_text  \"找不到公會\"", game.Show(NotJoined + "searchMsg_text"));
		// A 26-letter name raises a message as soon as it is typed, with no tap on search.
		game.Do("type " + NotJoined + "search_input ABCDEFGHIJKLMNOPQRSTUVWXYZ", "wait 1");
		Assert.Contains("\"名稱過長\"", MessageText(game));

		// The waiting tab queries APPLICATION and lists Dawn, the guild already applied to, as row
		// 0.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + NotJoined + "waitingTab_btn", "wait 1");
		Assert.Contains("corps_query.query_type=APPLICATION.json", game.Output.ToString());
		Assert.Contains("0/name_text  \"Dawn\"", game.Show(NotJoined));
	}

	// J130
	[Fact]
	public void Applying_to_a_guild_cancelling_and_joining_quickly()
	{
		using var game = InLobby();
		// Row 1 of the all list opens Sunrise, and its join posts corps_id 302.
		game.Do("tap " + LobbyBottom + "guild_btn", "wait 3", "tap " + NotJoined + "1", "wait 1");
		Assert.Contains("guildName_text  \"Sunrise\"", game.Show(NotJoined + "guildView_obj"));
		game.Do("tap " + NotJoined + "guildView_obj/join_btn", "wait 1");
		Assert.Contains("POST /api/system/corps_application 200 status 200 corps_application.json {\"corps_id\":302}", game.Output.ToString());
		Assert.Contains("\"已送出入會申請\"", MessageText(game));

		// Row 0 of the waiting tab is Dawn, corps_id 304. Its cancel asks first: left keeps the
		// application, which is checked before right sends the cancel.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + NotJoined + "waitingTab_btn", "wait 1", "tap " + NotJoined + "0", "wait 1",
			"tap " + NotJoined + "guildView_obj/cancel_btn", "wait 1");
		Assert.Contains("\"確定要取消對 Dawn 的申請嗎？\"", MessageText(game));
		game.Do("tap " + Message + "left_Button", "wait 1");
		Assert.DoesNotContain("/api/system/corps_application_cancel", game.Output.ToString());
		game.Do("tap " + NotJoined + "guildView_obj/cancel_btn", "wait 1", "tap " + Message + "right_Button", "wait 1");
		Assert.Contains("POST /api/system/corps_application_cancel 200 status 200 corps_application_cancel.json {\"corps_id\":304}", game.Output.ToString());
		Assert.Contains("\"已取消申請\"", MessageText(game));

		// Quick join on the join tab is a GET with no guild id, and the screen switches to the
		// joined home showing Lantern.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + NotJoined + "joinTab_btn", "wait 1", "tap " + NotJoined + "0", "wait 1",
			"tap " + NotJoined + "guildView_obj/fastJoin_btn", "wait 2");
		Assert.Contains("GET /api/system/corps_join_quickly 200", game.Output.ToString());
		Assert.Contains("guildName_text  \"Lantern\"", game.Show(Home + "guildName_text"));
	}

	// J131
	[Fact]
	public void Founding_a_guild_with_a_name_and_an_icon()
	{
		using var game = InLobby();
		// Create with an empty name shows a message and sends nothing.
		game.Do("tap " + LobbyBottom + "guild_btn", "wait 3", "tap " + NotJoined + "createTab_btn", "wait 1",
			"tap " + NotJoined + "create_btn", "wait 1");
		Assert.Contains("\"請輸入名稱\"", MessageText(game));
		Assert.DoesNotContain("/api/system/corps_create", game.Output.ToString());

		// Icon buttons count from 0, while icon names and the posted image count from 1:
		// icon_btns[3] selects guild_icon_guild4 and is posted as image 4.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + NotJoined + "IconSelect_btn", "wait 1",
			"tap " + Popup + "Popup_SetGuildIcon/icon_btns[3]", "wait 1");
		Assert.Contains("guildIcon_image  image=guild_icon_guild4", game.Show(NotJoined + "guildIcon_image"));
		// Create first posts corps_create_check with the name and image, then asks for
		// confirmation. corps_create, with the same body, follows only after the right button.
		game.Do("type " + NotJoined + "create_input Lantern", "tap " + NotJoined + "create_btn", "wait 1");
		Assert.Contains("POST /api/system/corps_create_check 200 status 200 corps_create_check.json {\"name\":\"Lantern\",\"image\":\"4\"}", game.Output.ToString());
		Assert.Contains("\"確定要建立公會「Lantern」嗎？\"", MessageText(game));

		game.Do("tap " + Message + "right_Button", "wait 2");
		Assert.Contains("POST /api/system/corps_create 200 status 200 corps_create.json {\"name\":\"Lantern\",\"image\":\"4\"}", game.Output.ToString());
		Assert.Contains("\"公會建立成功\"", MessageText(game));
		// The new guild's home opens at once, with the player shown in the leader field.
		string home = game.Show(Home);
		Assert.Contains("guildName_text  \"Lantern\"", home);
		Assert.Contains("leader_obj/Value_Text  \"Tester\"", home);
	}

	// J132
	[Fact]
	public void Guild_home_edits_notice_name_and_icon_then_leaves()
	{
		// The guild-member setup opens straight on the joined home, with 5 of 30 members.
		using var game = InLobby("guild-member");
		game.Do("tap " + LobbyBottom + "guild_btn", "wait 3");
		Assert.Contains("member_obj/Value_Text  \"5/30\"", game.Show(Home));
		// Typing into the notice input is enough to post corps_info_setting; no save button is
		// tapped.
		game.Do("type " + Home + "info_input Raid every night at nine.", "wait 1");
		Assert.Contains("POST /api/system/corps_info_setting 200 status 200 corps_info_setting.json {\"corps_info\":\"Raid every night at nine.\"}", game.Output.ToString());
		Assert.Contains("\"設定成功\"", MessageText(game));

		// Rename with an empty field shows a message and sends no corps_edit. A typed name then
		// posts and updates the home title.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + Home + "changeName_btn", "wait 1", "tap " + Popup + "Popup_ChangeName/confirm_btn", "wait 1");
		Assert.Contains("\"請輸入名稱\"", MessageText(game));
		game.Do("tap " + Message + "middle_Button", "wait 1", "type " + Popup + "Popup_ChangeName/name_InputField Beacon",
			"tap " + Popup + "Popup_ChangeName/confirm_btn", "wait 1");
		Assert.Contains("POST /api/system/corps_edit 200 status 200 corps_edit.json {\"name\":\"Beacon\"}", game.Output.ToString());
		Assert.Contains("guildName_text  \"Beacon\"", game.Show(Home + "guildName_text"));

		// Picking icon_btns[5] posts image 6 at once and updates the home icon, with the same
		// 0-to-1 offset as in J131.
		game.Do("tap " + Home + "icon_btn", "wait 1", "tap " + Popup + "Popup_SetGuildIcon/icon_btns[5]", "wait 1");
		Assert.Contains("POST /api/system/corps_edit_icon 200 status 200 corps_edit_icon.json {\"image\":\"6\"}", game.Output.ToString());
		Assert.Contains("icon_btn  image=guild_icon_guild6", game.Show(Home + "icon_btn"));

		// Leaving asks for confirmation first. After right, corps_exit goes out as a GET and the
		// screen returns to the not-joined list, with Moonlight at row 0 as in J129.
		game.Do("tap " + Home + "leave_btn", "wait 1");
		Assert.Contains("\"確定要離開公會 Lantern 嗎？\"", MessageText(game));
		game.Do("tap " + Message + "right_Button", "wait 2");
		Assert.Contains("GET /api/system/corps_exit 200", game.Output.ToString());
		Assert.Contains("\"已離開公會 Lantern\"", MessageText(game));
		Assert.Contains("0/name_text  \"Moonlight\"", game.Show(NotJoined));
	}

	// J133
	[Fact]
	public void Guild_message_board_shows_sends_and_refreshes_messages()
	{
		using var game = InLobby("guild-member");
		// Board rows are clones of one slot object. Later ones carry #2, #3 and so on in the dump,
		// so #4 is the fourth message.
		game.Do("tap " + LobbyBottom + "guild_btn", "wait 3", "tap " + Joined + "msgBoardTab_btn", "wait 1");
		string board = game.Show(Joined);
		Assert.Contains("playerMsgOneSlot_obj(Clone)  \"Welcome to Lantern!\"", board);
		Assert.Contains("playerMsgOneSlot_obj(Clone)#2/Name_Text  \"Aki\"", board);
		Assert.Contains("playerMsgOneSlot_obj(Clone)#4  \"Thanks for the help today.\"", board);

		game.Do("type " + Joined + "message_input See you all at nine.", "tap " + Joined + "send_btn", "wait 1");
		Assert.Contains("POST /api/system/corps_send_message 200 status 200 corps_send_message.json {\"message\":\"See you all at nine.\"}", game.Output.ToString());
		// Counting matches rather than searching for one tells repeated fetches apart: the log
		// holds two corps_get_message fetches once the board is open and a message is sent.
		Assert.Equal(2, game.Count("GET /api/system/corps_get_message 200"));

		// the refresh button cools down for a second after each use
		game.Do("tap " + Joined + "refresh_btn", "wait 0.3", "tap " + Joined + "refresh_btn", "wait 0.3");
		// Still 3: the first tap fetched, and the second, 0.3 seconds later, fell inside the
		// one-second cooldown.
		Assert.Equal(3, game.Count("GET /api/system/corps_get_message 200"));
		// After another full second, about 1.3 seconds have passed since the fetching tap, so this
		// tap fetches again and the count reaches 4.
		game.Do("wait 1", "tap " + Joined + "refresh_btn", "wait 0.3");
		Assert.Equal(4, game.Count("GET /api/system/corps_get_message 200"));
	}

	// J134
	[Fact]
	public void Reviewing_applicants_accepts_them_all()
	{
		using var game = InLobby("guild-member");
		// The review tab fetches applicants with a GET, and their rows follow the member rows
		// under Joined.
		game.Do("tap " + LobbyBottom + "guild_btn", "wait 3", "tap " + Joined + "reViewTab_btn", "wait 1");
		Assert.Contains("GET /api/system/corps_application_query 200", game.Output.ToString());
		string review = game.Show(Joined);
		Assert.Contains("name_text  \"Rookie\"", review);
		Assert.Contains("power_text  \"9450\"", review);
		// the applicant rows are named 0, 1... as the member rows before them: the second applicant is 1#2
		Assert.Contains("1#2/name_text  \"Nova\"", review);
		// The option menu on an applicant row approves one applicant, posting their id with type
		// 2. Approve-all posts type 2 alone and confirms with a message.
		game.Do("tap " + Joined + "1#2/option_btn", "wait 1", "tap " + Joined + "1#2/option_btn/guildOption/add_btn", "wait 1");
		Assert.Contains("POST /api/system/corps_approved 200 status 200 corps_approved.json {\"id\":100042,\"type\":2}", game.Output.ToString());

		game.Do("tap " + Joined + "allOK_btn", "wait 1");
		Assert.Contains("POST /api/system/corps_approved_all 200 status 200 corps_approved_all.json {\"type\":2}", game.Output.ToString());
		Assert.Contains("\"已同意所有申請\"", MessageText(game));

		// nobody waiting: nothing to accept
		using var quiet = InLobby("guild-quiet");
		// In a setup with nobody waiting, approve-all shows a message and sends no request.
		quiet.Do("tap " + LobbyBottom + "guild_btn", "wait 3", "tap " + Joined + "reViewTab_btn", "wait 1",
			"tap " + Joined + "allOK_btn", "wait 1");
		Assert.Contains("\"目前沒有待審核的申請\"", MessageText(quiet));
		Assert.DoesNotContain("/api/system/corps_approved_all", quiet.Output.ToString());
	}

	// J135
	[Fact]
	public void Leader_promotes_and_removes_members()
	{
		using var game = InLobby("guild-member");
		game.Do("tap " + LobbyBottom + "guild_btn", "wait 3");
		Assert.Contains("2/position_text  \"精英\"", game.Show(Joined + "2"));
		// Member row 2 is Ren. Promoting asks first, then posts position_list mapping uid 100003
		// to position 2, and the row's position label changes.
		game.Do("tap " + Joined + "2/option_btn", "wait 1", "tap " + Joined + "2/option_btn/guildOption/changeViceLeader_btn", "wait 1");
		Assert.Contains("\"確定要將 Ren 設為 副會長 嗎？\"", MessageText(game));
		game.Do("tap " + Message + "right_Button", "wait 1");
		Assert.Contains("POST /api/system/corps_edit_position 200 status 200 corps_edit_position.json {\"position_list\":{\"100003\":2}}", game.Output.ToString());
		Assert.Contains("2/position_text  \"副會長\"", game.Show(Joined + "2"));

		// Row 4 is Kai. Left on the kick confirm sends nothing, which is checked before the kick
		// that follows. The kick posts id 100005 and drops the count from 5/30 to 4/30.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + Joined + "4/option_btn", "wait 1", "tap " + Joined + "4/option_btn/guildOption/kick_btn", "wait 1");
		Assert.Contains("\"確定要將 Kai 踢出公會嗎？\"", MessageText(game));
		game.Do("tap " + Message + "left_Button", "wait 1");
		Assert.DoesNotContain("/api/system/corps_kick_member", game.Output.ToString());
		game.Do("tap " + Joined + "4/option_btn", "wait 1", "tap " + Joined + "4/option_btn/guildOption/kick_btn", "wait 1", "tap " + Message + "right_Button", "wait 1");
		Assert.Contains("POST /api/system/corps_kick_member 200 status 200 corps_kick_member.json {\"id\":100005}", game.Output.ToString());
		Assert.Contains("\"已將成員踢出公會\"", MessageText(game));
		Assert.Contains("member_obj/Value_Text  \"4/30\"", game.Show(Home + "member_obj"));
	}

	// J136
	[Fact]
	public void Join_settings_change_the_join_rule_and_level()
	{
		using var game = InLobby("guild-member");
		// The settings popup opens with the guild's current rule and a level of 15.
		game.Do("tap " + LobbyBottom + "guild_btn", "wait 3", "tap " + Joined + "setting_btn", "wait 1");
		string setting = game.Show(Popup + "Popup_ApplyGuildLimitSetting");
		Assert.Contains("targetJoinTypeText  \"需審核\"", setting);
		Assert.Contains("lvText  \"15\"", setting);

		// closed to joining: the level row goes, the popup stays
		game.Do("tap " + Popup + "Popup_ApplyGuildLimitSetting/joinLimitLeftBtnObj", "wait 1");
		setting = game.Show(Popup + "Popup_ApplyGuildLimitSetting");
		Assert.Contains("targetJoinTypeText  \"不可加入\"", setting);
		Assert.DoesNotContain("lvText", setting);

		// Starting from the closed rule, two right taps reach the rule posted as corps_type 3, and
		// one level tap raises 15 to 20. Confirm posts both values, closes the popup and updates
		// the tip text.
		game.Do("tap " + Popup + "Popup_ApplyGuildLimitSetting/joinLimitRightBtnObj", "tap " + Popup + "Popup_ApplyGuildLimitSetting/joinLimitRightBtnObj",
			"tap " + Popup + "Popup_ApplyGuildLimitSetting/lvLimit/lvLimitRightBtnObj",
			"tap " + Popup + "Popup_ApplyGuildLimitSetting/confirmBtnObj", "wait 1");
		Assert.Contains("POST /api/system/corps_setting 200 status 200 corps_setting.json {\"corps_type\":3,\"level_limit\":20}", game.Output.ToString());
		Assert.Contains("settingTip_text  \"加入條件：<color=#60fdfb>自由加入</color>\"", game.Show(Joined + "settingTip_text"));
		Assert.DoesNotContain("Popup_ApplyGuildLimitSetting", game.Show(Popup));

		// reopened, the popup shows the rule and level saved
		game.Do("tap " + Joined + "setting_btn", "wait 1");
		// The reopened popup reads back what the confirm saved, not its first state.
		setting = game.Show(Popup + "Popup_ApplyGuildLimitSetting");
		Assert.Contains("targetJoinTypeText  \"自由加入\"", setting);
		Assert.Contains("lvText  \"20\"", setting);
	}

	// J137
	[Fact]
	public void Leaderboard_lists_players_shows_the_top_one_and_asks_for_friendship()
	{
		using var game = InLobby();
		game.Do("tap " + Lobby + "rank_btn", "wait 3");
		// Opening the board posts ranking_list for type 1, page 1, with ten rows per page.
		Assert.Contains("POST /api/player/ranking_list 200 status 200 ranking_list.ranking_type=1.json {\"ranking_type\":1,\"page\":1,\"page_size\":10}", game.Output.ToString());
		string board = game.Show(Main + "Leaderboard_Main");
		Assert.Contains("no1name_Text  \"Ren\"", board);
		// Values carry thousands separators, and rows are clones suffixed #2 onward, as on the
		// guild message board.
		Assert.Contains("ranking_obj(Clone)/value_Text  \"52,000\"", board);
		Assert.Contains("ranking_obj(Clone)#7/name_Text  \"Yuna\"", board);
		Assert.Contains("myRank_obj/rank_Text  \"10\"", board);
		Assert.Contains("myRank_obj/value_Text  \"14,238\"", board);

		// detail_Btn opens the top player's info. Adding a friend there posts apply with uid
		// 100003, the uid Ren has in J125 and J135.
		game.Do("tap " + Main + "Leaderboard_Main/detail_Btn", "wait 2");
		string info = game.Show(Popup + "Popup_LeaderboardPlayerInfo");
		Assert.Contains("name_Text  \"Ren\"", info);
		Assert.Contains("level_Text  \"等級 35\"", info);
		game.Do("tap " + Popup + "Popup_LeaderboardPlayerInfo/addFriend_Obj", "wait 1");
		Assert.Contains("POST /api/friend/apply 200 status 200 apply.json {\"uid\":\"100003\"}", game.Output.ToString());

		// not ranked on the tutorial board: jumping to one's own page only says so
		game.Do("tap " + Message + "middle_Button", "tap " + Popup + "Popup_LeaderboardPlayerInfo/close_btn", "wait 1",
			"tap " + Main + "Leaderboard_Main/tab_obj[3]", "wait 1", "tap " + Main + "Leaderboard_Main/myRank_obj", "wait 0.3");
		// tab_obj[3] posts ranking type 4. Tapping one's own rank then shows only a toast, so the
		// log holds exactly two ranking_list posts, for types 1 and 4.
		Assert.Contains("ranking_list.ranking_type=4.json", game.Output.ToString());
		Assert.Contains("\"你尚未進入此排行榜\"", game.Show(Toast));
		Assert.Equal(2, game.Count("POST /api/player/ranking_list"));
	}

	// J138
	[Fact]
	public void Bag_lists_items_by_tab_uses_one_and_sells_some()
	{
		using var game = InLobby();
		game.Do("tap " + LobbyBottom + "bag_btn", "wait 3");
		// The first tab lists items of several kinds keyed by id. Tab 3 holds frag_105 but no
		// gift_box_1.
		string bag = game.Show(Items);
		Assert.Contains("gift_box_1/countText  \"3\"", bag);
		Assert.Contains("mat_cloth_1/nameText  \"Silk Thread\"", bag);
		Assert.Contains("frag_101/nameText  \"Hana Fragment\"", bag);
		Assert.Contains("gift_box_3/nameText  \"豪華禮盒\"", bag);
		game.Do("tap " + Bag + "Tabs/tabs[3]", "wait 1");
		Assert.Contains("frag_105/countText  \"30\"", game.Show(Items));
		Assert.DoesNotContain("gift_box_1", game.Show(Items));

		// Back on tab 0, using one gift box posts quantity 1 with an empty exchange id, and the
		// obtain popup lists what it gave.
		game.Do("tap " + Bag + "Tabs/tabs[0]", "wait 1", "tap " + Items + "gift_box_1", "wait 1");
		Assert.Contains("name_Text  \"Gift Box\"", game.Show(Popup + "Popup_ItemInfo"));
		game.Do("tap " + Popup + "Popup_ItemInfo/use_btn", "wait 4");
		Assert.Contains("POST /api/player/item_use 200 status 200 item_use.json {\"item_id\":\"gift_box_1\",\"exchange_item_id\":\"\",\"quantity\":1}", game.Output.ToString());
		string obtained = game.Show(Popup + "Popup_CommonObtain/item_grid_layout_obj");
		Assert.Contains("1/countText  \"10000\"", obtained);
		Assert.Contains("mat_weapon_1/countText  \"5\"", obtained);

		game.Do("tap " + Popup + "Popup_CommonObtain/confirm_Obj", "wait 1");
		// Confirming the obtain popup returns to the bag, where the box count has dropped from 3
		// to 2.
		Assert.Contains("gift_box_1/countText  \"2\"", game.Show(Items));
		// Selling mat_cloth_1 opens the exchange popup, and one + tap moves the amount to 2.
		game.Do("tap " + Items + "mat_cloth_1", "wait 1",
			"tap " + Popup + "Popup_ItemInfo/sell_btn", "wait 1", "tap " + Popup + "Popup_UniversalExchange/addBtnObj", "wait 0.2");
		Assert.Contains("exchangeAmountText  \"2\"", game.Show(Popup + "Popup_UniversalExchange"));
		// at the most held, + takes no tap
		game.Do("tap " + Popup + "Popup_UniversalExchange/maxBtnObj", "tap " + Popup + "Popup_UniversalExchange/addBtnObj", "wait 0.2");
		// max sets the amount to the count held, 15, and the + tap after it leaves 15.
		Assert.Contains("exchangeAmountText  \"15\"", game.Show(Popup + "Popup_UniversalExchange"));
		// Exchange needs a second confirm. The sale posts quantity 15, and the obtain popup shows
		// 1500 for item 1.
		game.Do("tap " + Popup + "Popup_UniversalExchange/exchangeBtnObj", "wait 1", "tap " + Popup + "Popup_ExchangeConfirm/confirm_btn", "wait 3");
		Assert.Contains("POST /api/player/item_sell 200 status 200 item_sell.json {\"item_id\":\"mat_cloth_1\",\"quantity\":15}", game.Output.ToString());
		Assert.Contains("1/countText  \"1500\"", game.Show(Popup + "Popup_CommonObtain/item_grid_layout_obj"));
	}

	// J139
	[Fact]
	public void A_level_story_plays_in_the_lobby_and_skipping_claims_its_reward()
	{
		// The level-story setup opens with the dialog already on its first line, and each tap on
		// Touch_Obj moves to the next line and speaker.
		using var game = InLobby("level-story");
		// the first line, typed out, waits for a tap
		string story = game.Show(Story + "Dialog");
		Assert.Contains("Dialog/Text  \"Tester，你已經到達三十級了！\"", story);
		Assert.Contains("Name_Text  \"Sora\"", story);
		Assert.Contains("Dialog/Next_Button", story);
		game.Do("tap " + Story + "Touch_Obj", "wait 2");
		story = game.Show(Story + "Dialog");
		Assert.Contains("Dialog/Text  \"接下來的路會更難走。\"", story);
		Assert.Contains("Name_Text  \"Kaede\"", story);
		game.Do("tap " + Story + "Touch_Obj", "wait 2");
		Assert.Contains("Dialog/Text  \"收下這份禮物吧。\"", game.Show(Story + "Dialog"));

		// Skip on the third line claims the level_30 reward, removes the dialog and leaves a big
		// banner popup.
		game.Do("tap " + Story + "Button/Skip_Button", "wait 2");
		Assert.Contains("POST /api/story/receive_reward 200 status 200 receive_reward.json {\"story_id\":\"level_30\"}", game.Output.ToString());
		Assert.DoesNotContain("Event_Dialog", game.Show("_Singleton EventManager"));
		Assert.Contains("Popup_BigBanner", game.Show(Popup));

		// a player who has seen it gets no story
		using var seen = InLobby();
		Assert.DoesNotContain("Event_Dialog", seen.Show("_Singleton EventManager"));

		// watched to its end, it claims the reward as well
		using var watched = InLobby("level-story");
		// Three taps pass all three lines, and the end of the story posts the same reward claim as
		// skipping.
		watched.Do("tap " + Story + "Touch_Obj", "wait 2", "tap " + Story + "Touch_Obj", "wait 2", "tap " + Story + "Touch_Obj", "wait 2");
		Assert.Contains("POST /api/story/receive_reward 200 status 200 receive_reward.json {\"story_id\":\"level_30\"}", watched.Output.ToString());

		// skipped while auto play waits to go on, the reward is claimed once
		using var auto = InLobby("level-story");
		auto.Do("tap " + Story + "Button/Auto_Button", "wait 1.5", "tap " + Story + "Button/Skip_Button", "wait 3");
		// Counting every story POST, not only the claim, shows that auto play followed by skip
		// sends a single request.
		Assert.Equal(1, auto.Count("POST /api/story/"));
	}

	// J140
	[Fact]
	public void Common_popups_show_help_and_rewards_and_close()
	{
		using var game = InLobby();
		// The help button on the not-joined guild screen opens the information popup, and its
		// close button removes it from Popup.
		game.Do("tap " + LobbyBottom + "guild_btn", "wait 3", "tap " + Main + "Guild_Main/help_btn", "wait 1");
		Assert.Contains("text  \"選擇一個公會加入，或建立自己的公會。\"", game.Show(Popup + "Popup_Information"));
		game.Do("tap " + Popup + "Popup_Information/closeBtnObj", "wait 1");
		Assert.DoesNotContain("Popup_Information", game.Show(Popup));

		// Back leaves the guild screen. Claim-all on missions opens the obtain popup, and
		// skip_Obj, tapped half a second later, brings up the full reward list with its confirm
		// button.
		game.Do(Back, "wait 2", "tap " + LobbyTop + "mission_btn", "wait 3",
			"tap " + Main + "Mission_Main/oneKeyGetMission_Btn", "wait 0.5", "tap " + Popup + "Popup_CommonObtain/skip_Obj", "wait 0.3");
		string obtained = game.Show(Popup + "Popup_CommonObtain");
		Assert.Contains("8/countText  \"20\"", obtained);
		Assert.Contains("Popup_CommonObtain/confirm_Obj", obtained);
		// Confirm closes the obtain popup, leaving no Popup_CommonObtain under Popup.
		game.Do("tap " + Popup + "Popup_CommonObtain/confirm_Obj", "wait 1");
		Assert.DoesNotContain("Popup_CommonObtain", game.Show(Popup));
	}
}
