/*
 * Checks summons, shops, gold and stamina buying, store and VIP packs, and each event tab by
 * scripting a Session and asserting on Show text and on the request log in Output. A recurring
 * check is a refused action (short of quartz, sold out, locked, over a limit): the test asserts
 * what the screen shows, then uses game.Count to prove the request was sent no more times than
 * before. AtEvent opens the events screen on one tab, where a tab name like "1_3" ends in the
 * event id that later appears as activity_id in request bodies (1_3 sends "3", 11_12 sends "12").
 * ClaimsTierThenLeadsToStore holds the shared claim-then-store sequence used by three tier events
 * (J111-J113). Like Jobs_Lobby, the class sits in the "engine" collection, so these tests run one
 * at a time.
 */
using Xunit;
using static Session;

// J94-J119: summons, shops, gold and stamina, purchases and VIP (the store answers unpaid), events.
[Collection("engine")]
public class Jobs_Shops
{
	const string Gacha = Main + "GachaInfo_Main/";
	const string Shop = Main + "Shop_Main/";
	const string Event = Main + "Event_Main/";
	/// <summary>
	/// Obtained is the reward grid of the common obtain popup that every claim below reads.
	/// CloseObtain is a complete command string, passed to Do as it stands.
	/// </summary>
	const string Obtained = Popup + "Popup_CommonObtain/item_grid_layout_obj";
	const string CloseObtain = "tap " + Popup + "Popup_CommonObtain/confirm_Obj";

	/// <summary>The events screen on the tab of that event type and id.</summary>
	static Session AtEvent(string tab, string scenario = null)
	{
		// Unlike the lobby tests, these sessions skip any quieting step and tap straight through
		// to the event button.
		var game = InLobby(scenario);
		game.Do("tap " + Lobby + "event_btn", "wait 3", "tap " + Event + tab, "wait 2");
		return game;
	}

	/// <summary>A reached tier's button claims it once (the request, the reward shown); then the tier not reached leads to the store.</summary>
	static void ClaimsTierThenLeadsToStore(Session game, string tier, string action, string request, string reward)
	{
		// The first tap targets the slot's red point, which a claimable tier carries. The long
		// wait covers the claim request and the obtain popup.
		game.Do("tap " + tier + "confirmBtnObj/RedPoint_Image", "wait 4");
		// The log line holds the response name, action.json, followed by the JSON body. For J111
		// that reads grand_total_comsume_receive.json {"activity_id":"5","aid":"2"}.
		Assert.Contains(action + ".json " + request, game.Output.ToString());
		Assert.Contains(reward, game.Show(Obtained));
		// The second tap uses the bare confirmBtnObj path. The assert after it expects the store,
		// not a second claim.
		game.Do(CloseObtain, "wait 1", "tap " + tier + "confirmBtnObj", "wait 3");
		Assert.Contains("IAP_Main/iap_Obj", game.Show(Main + "IAP_Main"));
		// Exactly one claim request in total shows that the store tap sent nothing.
		Assert.Equal(1, game.Count("POST /api/event/" + action));
	}

	// J94
	[Fact]
	public void Summon_machines_switch_left_and_right_and_list_their_rewards()
	{
		using var game = InLobby();
		game.Do("tap " + Lobby + "gacha_btn", "wait 5");
		string machines = game.Show(Gacha + "gachaScrol");
		Assert.Contains("gachaScrol/0/title_text  \"精選召喚\"", machines);
		// The first machine's count reads 1 / 1, and its ten-summon costs 2800.
		Assert.Contains("gachaScrol/0/amount_obj/Value_Text  \"<color=#FFFFFFFF>1</color> / 1\"", machines);
		Assert.Contains("gachaScrol/0/tenGacha_btn/amount_obj/Amount_Text  \"2800\"", machines);
		Assert.Contains("icon_Image  rawimage=110", game.Show(Gacha + "fourAnchorScrollSnap"));
		// Right_Btn moves to the next machine, whose featured reward is Whetstone.
		game.Do("tap " + Gacha + "buttons_obj/Right_Btn", "wait 3");
		Assert.Contains("nameText  \"Whetstone\"", game.Show(Gacha + "fourAnchorScrollSnap"));
		game.Do("tap " + Gacha + "gachaScrol/1/rewardList_btn", "wait 2");
		string rewards = game.Show(Popup + "Popup_GachaInfo");
		Assert.Contains("nameText  \"Silk Thread\"", rewards);
		Assert.Contains("nameText  \"Sora Fragment\"", rewards);
		// tab_Objs[2] filters the list down to fragments, so Silk Thread must drop out.
		game.Do("tap " + Popup + "Popup_GachaInfo/tab_Objs[2]", "wait 1");
		string fragments = game.Show(Popup + "Popup_GachaInfo");
		Assert.Contains("tab_Objs[2]/Label  \"碎片\"", fragments);
		Assert.Contains("nameText  \"Sora Fragment\"", fragments);
		Assert.DoesNotContain("nameText  \"Silk Thread\"", fragments);
		// the tabs are one group: back to all, the fragments tab goes off
		game.Do("tap " + Popup + "Popup_GachaInfo/tab_Objs[0]", "wait 1");
		rewards = game.Show(Popup + "Popup_GachaInfo");
		Assert.Contains("tab_Objs[0]  toggle=on", rewards);
		// Only indexed tab lines end in "]" before the two spaces. With tab_Objs[0] on, three off
		// lines means the other tabs were all switched off by selecting it, four tabs in all.
		Assert.Equal(3, Session.Count(rewards, "]  toggle=off"));
		Assert.Contains("nameText  \"Silk Thread\"", rewards);
	}

	// J95
	[Fact]
	public void A_free_summon_opens_its_eggs_and_a_ten_summon_short_of_quartz_offers_the_store()
	{
		using var game = InLobby();
		game.Do("tap " + Lobby + "gacha_btn", "wait 5", "tap " + Gacha + "gachaScrol/0/oneGacha_btn/gacha_btn", "wait 1");
		// The free summon asks first; right_Button accepts.
		Assert.Contains("message_Text  \"是否使用免費召喚？\"", game.Show(Message));
		// The drag starts the egg show and skip ends it. The long waits let the animation reach
		// the skip button and then the results.
		game.Do("tap " + Message + "right_Button", "wait 5", "tap " + Main + "GachaShow_Main/_drag", "wait 20",
			"tap " + Main + "GachaShow_Main/skip_btn", "wait 10");
		Assert.Contains("POST /api/gacha/draw 200 status 200 draw.json {\"gacha_series_id\":\"1\",\"gacha_id\":\"g1_1\"", game.Output.ToString());
		string eggs = game.Show(Main + "GachaShow_Main");
		Assert.Contains("eggName_text  \"Rin\"", eggs);
		Assert.Contains("eggName_text  \"Sora Fragment\"", eggs);
		Assert.Contains("eggName_text  \"Large EXP Potion\"", eggs);
		game.Do("tap " + Main + "GachaShow_Main/close_btn", "wait 5", "tap " + Gacha + "gachaScrol/0/tenGacha_btn/gacha_btn", "wait 1",
			"tap " + Message + "right_Button", "wait 1");
		Assert.Contains("message_Text  \"鑽石不足，是否前往購買？\"", game.Show(Message));
		game.Do("tap " + Message + "right_Button", "wait 3");
		Assert.Contains("IAP_Main/iap_Obj", game.Show(Main + "IAP_Main"));
		// Only the free draw reached the server.
		Assert.Equal(1, game.Count("POST /api/gacha/draw"));
	}

	// J96
	[Fact]
	public void Shop_tabs_show_their_goods_and_currency_and_a_locked_tab_says_its_level()
	{
		using var game = InLobby();
		game.Do("tap " + Lobby + "shop_btn", "wait 3");
		string normal = game.Show(Shop);
		Assert.Contains("exp_potion_1/costObj/Value_Text  \"5,000\"", normal);
		Assert.Contains("gift_box_3/costObj/Value_Text  \"2,000\"", normal);
		// fanObj holds each item's discount label.
		Assert.Contains("frag_101/fanObj/Text  \"8折\"", normal);
		Assert.Contains("practice_item_1/fanObj/Text  \"7折\"", normal);
		Assert.Contains("nextRefreshTimeText  \"<color=#FFFF00FF>1小時", normal);
		game.Do("tap " + Shop + "Tabs/honorGoldTabObj", "wait 2");
		string honor = game.Show(Shop);
		// The honor tab switches the shown currency to its own balance, 1200.
		Assert.Contains("storeMainCurrencyPlayerHaveAmountText  \"1200\"", honor);
		Assert.Contains("frag_105/costObj/Value_Text  \"300\"", honor);
		game.Do("tap " + Shop + "Tabs/honorSilverStoreTabObj", "wait 1");
		// The silver honor tab is locked at level 40, above the default player's level 30, so it
		// shows a message instead of switching.
		Assert.Contains("message_Text  \"等級 40 開放\"", game.Show(Message));
	}

	// J97
	[Fact]
	public void Buying_a_shop_item_sells_it_out_and_a_short_purse_only_says_so()
	{
		using var game = InLobby();
		game.Do("tap " + Lobby + "shop_btn", "wait 3", "tap " + Shop + "shopItemLayoutObj(Clone)/exp_potion_1", "wait 1");
		Assert.Contains("costValueText  \"5000\"", game.Show(Popup + "Popup_ShopBuy"));
		game.Do("tap " + Popup + "Popup_ShopBuy/buyBtn", "wait 1");
		// Normal shop goods use shop_type 1; the first slot is item_index 0 and is not an event
		// item.
		Assert.Contains("POST /api/player/buy_shop_item 200 status 200 buy_shop_item.json {\"shop_type\":1,\"item_index\":0,\"event_item\":false", game.Output.ToString());
		Assert.Contains("exp_potion_1/soldOutObj/Text  \"已售完\"", game.Show(Shop));
		game.Do("tap " + Shop + "shopItemLayoutObj(Clone)/gift_box_3", "wait 1", "tap " + Popup + "Popup_ShopBuy/buyBtn", "wait 0.2");
		// gift_box_3 is refused with a short-of notice, and the unchanged count proves no second
		// buy was sent.
		Assert.Contains("不足", game.Show(Toast));
		Assert.Equal(1, game.Count("POST /api/player/buy_shop_item"));
	}

	// J98
	[Fact]
	public void Shop_stock_refreshes_free_or_for_quartz_until_the_VIP_limit()
	{
		using var game = InLobby();
		game.Do("tap " + Lobby + "shop_btn", "wait 3", "tap " + Shop + "refreshBtnObj", "wait 2");
		// The free refresh of the normal shop is followed by a shop_info reload for the same type.
		Assert.Contains("POST /api/player/refresh_shop 200 status 200 refresh_shop.json {\"shop_type\":1}", game.Output.ToString());
		Assert.Contains("POST /api/player/shop_info 200 status 200 shop_info.json {\"shop_type\":[1]}", game.Output.ToString());
		game.Do("tap " + Shop + "Tabs/honorGoldTabObj", "wait 2", "tap " + Shop + "refreshBtnObj", "wait 1");
		// The honor shop (type 2) asks for 20 quartz before refreshing.
		Assert.Contains("message_Text  \"是否花費 20 鑽石刷新商品？\"", game.Show(Message));
		game.Do("tap " + Message + "right_Button", "wait 2");
		Assert.Contains("refresh_shop.json {\"shop_type\":2}", game.Output.ToString());
		game.Do("tap " + Shop + "Tabs/equipStoreTabObj", "wait 2", "tap " + Shop + "refreshBtnObj", "wait 1", "tap " + Message + "right_Button", "wait 1");
		// The equipment shop (type 5) is already at today's refresh limit, so after the confirm it
		// shows the VIP tip and sends no type 5 refresh.
		Assert.Contains("Popup_VIPTips/UpText  \"今日次數已用完\"", game.Show(Popup + "Popup_VIPTips"));
		Assert.DoesNotContain("{\"shop_type\":5}", game.Output.ToString());
	}

	// J99
	[Fact]
	public void The_travelling_merchant_sells_from_the_lobby_button_and_counts_down()
	{
		using var game = InLobby();
		// The lobby button and the shop screen show the same countdown, under 59 minutes left.
		Assert.Contains("travelShop_btn/LimitTime_Text  \"<color=#FF3000FF>59分", game.Show(Lobby + "travelShop_btn"));
		game.Do("tap " + Lobby + "travelShop_btn", "wait 3");
		const string Travel = Main + "TravelShop_Main/";
		// The travelling merchant is shop_type 6, loaded on entry.
		Assert.Contains("POST /api/player/shop_info 200 status 200 shop_info.json {\"shop_type\":[6]}", game.Output.ToString());
		string goods = game.Show(Travel);
		Assert.Contains("timeLeftText  \"<color=#FF3000FF>59分", goods);
		Assert.Contains("lng_sword_1/costObj/Value_Text  \"30,000\"", goods);
		// Buying the first slot sends shop_type 6 with item_index 0 and sells that slot out.
		game.Do("tap " + Travel + "shopItemLayoutObj(Clone)/frag_110", "wait 1", "tap " + Popup + "Popup_ShopBuy/buyBtn", "wait 1");
		Assert.Contains("buy_shop_item.json {\"shop_type\":6,\"item_index\":0", game.Output.ToString());
		Assert.Contains("frag_110/soldOutObj/Text  \"已售完\"", game.Show(Travel));
		game.Do("tap " + Travel + "shopItemLayoutObj(Clone)/gift_box_2", "wait 1", "tap " + Popup + "Popup_ShopBuy/buyBtn", "wait 0.2");
		Assert.Contains("不足", game.Show(Toast));
		// As in J97, the second, unaffordable item is refused without a request.
		Assert.Equal(1, game.Count("POST /api/player/buy_shop_item"));
	}

	// J100
	[Fact]
	public void Gold_is_bought_free_once_then_for_quartz_until_the_daily_limit()
	{
		using var game = InLobby();
		game.Do("tap " + LobbyTop + "gold_btn", "wait 2");
		// The first gold buy of the day is free.
		Assert.Contains("Left/Charge_Btn/Text  \"免費\"", game.Show(Popup + "Popup_BuyGold"));
		game.Do("tap " + Popup + "Popup_BuyGold/chargeOneBtn", "wait 4");
		Assert.Contains("POST /api/player/buy_gold 200 status 200 buy_gold.json {\"quantity\":1}", game.Output.ToString());
		// One free buy gives 10000 gold.
		Assert.Contains("1/countText  \"10000\"", game.Show(Obtained));
		game.Do(CloseObtain, "wait 1", "tap " + LobbyTop + "gold_btn", "wait 2");
		// After that, a single gold buy costs 140 quartz.
		Assert.Contains("Right/CostQuartz/Text  \"140\"", game.Show(Popup + "Popup_BuyGold"));
		game.Do("tap " + Popup + "Popup_BuyGold/chargeMultipleBtn", "wait 4", CloseObtain, "wait 1", "tap " + LobbyTop + "gold_btn", "wait 2");
		// The multiple button buys 4 at once. With the free one that makes 5, which matches the
		// 0/5 left shown next.
		Assert.Contains("buy_gold.json {\"quantity\":4}", game.Output.ToString());
		Assert.Contains("Right/Hint/Value_Text  \"0/5\"", game.Show(Popup + "Popup_BuyGold"));
		game.Do("tap " + Popup + "Popup_BuyGold/chargeOneBtn", "wait 1");
		// At the limit, the single buy opens the VIP tip titled for gold instead of sending a
		// request, so only 2 buy_gold requests exist.
		Assert.Contains("titleText  \"購買金幣\"", game.Show(Popup + "Popup_VIPTips"));
		Assert.Equal(2, game.Count("POST /api/player/buy_gold"));
	}

	// J101
	[Fact]
	public void Stamina_is_bought_for_quartz_until_the_daily_limit()
	{
		using var game = InLobby();
		game.Do("tap " + LobbyTop + "stamina_btn", "wait 2");
		string offer = game.Show(Popup + "Popup_BuyAp");
		Assert.Contains("Exchange/Quartz/Text  \"100\"", offer);
		// A stamina buy costs 100 quartz; the hint reads 4/5.
		Assert.Contains("Exchange/Hint/Value_Text  \"4/5\"", offer);
		game.Do("tap " + Popup + "Popup_BuyAp/chargeBtn", "wait 2");
		Assert.Contains("GET /api/player/buy_ap 200", game.Output.ToString());
		Assert.DoesNotContain("Popup_BuyAp", game.Show(Popup));
		// Stamina may exceed its cap, shown as 200 over 120. Quartz drops from the default 1,500
		// to 1400.
		Assert.Contains("stamina_Text  \"<color=#FF4500FF>200</color> / 120\"", game.Show(LobbyTop + "stamina_Text"));
		Assert.Contains("diamond_Text  \"1400\"", game.Show(LobbyTop + "diamond_Text"));
		game.Do("tap " + LobbyTop + "stamina_btn", "wait 2", "tap " + Popup + "Popup_BuyAp/chargeBtn", "wait 1");
		// The second buy is refused with the stamina VIP tip, and the count stays at 1.
		Assert.Contains("titleText  \"購買體力\"", game.Show(Popup + "Popup_VIPTips"));
		Assert.Equal(1, game.Count("GET /api/player/buy_ap"));
	}

	// J102
	[Fact]
	public void The_VIP_hint_leads_to_the_VIP_page_of_the_store()
	{
		using var game = InLobby();
		// The same two stamina buys as J101 reach the VIP tip, whose confirm is the step under
		// test.
		game.Do("tap " + LobbyTop + "stamina_btn", "wait 2", "tap " + Popup + "Popup_BuyAp/chargeBtn", "wait 2",
			"tap " + LobbyTop + "stamina_btn", "wait 2", "tap " + Popup + "Popup_BuyAp/chargeBtn", "wait 1",
			"tap " + Popup + "Popup_VIPTips/confirmBtn", "wait 3");
		string store = game.Show(Main + "IAP_Main");
		// The store opens on its VIP page (the VIP type button image) with the VIP rows listed,
		// and the tip is closed.
		Assert.Contains("typeButton_Obj/Background_Image  image=vip_button02", store);
		Assert.Contains("vip_Obj/3/title_Text  \"VIP 03\"", store);
		Assert.DoesNotContain("Popup_VIPTips", game.Show(Popup));
	}

	// J103
	[Fact]
	public void A_quartz_pack_left_unpaid_says_so_and_a_paid_one_tops_up_and_raises_VIP()
	{
		using var game = InLobby();
		game.Do("tap " + Lobby + "IAP_btn", "wait 3");
		const string Packs = Main + "IAP_Main/iap_Obj/iapLayout_Obj(Clone)/";
		Assert.Contains("com.example.quartz.4/bonus_Text  \"+400\"", game.Show(Packs));
		game.Do("tap " + Packs + "com.example.quartz.2", "wait 1");
		Assert.Contains("message_Text  \"是否購買此商品？\"", game.Show(Message));
		game.Do("tap " + Message + "right_Button", "wait 2");
		// The order for pack 2 is logged with id 2. The store's order id is G100001- followed by
		// the pack number: G100001-2 here, G100001-4 below.
		Assert.Contains("buy_quartz_order.id=2.json {\"id\":\"2\"}", game.Output.ToString());
		Assert.Contains("Purchase com.example.quartz.2 order=G100001-2 server=1: not paid", game.Output.ToString());
		Assert.Contains("message_Text  \"購買失敗\"", game.Show(Message));
		// An unpaid purchase must never report a result to the server.
		Assert.DoesNotContain("/api/player/buy_quartz_result", game.Output.ToString());
		game.Do("tap " + Message + "middle_Button", "wait 1");
		// PayForTest(true) comes between the unpaid and the paid purchase. The asserts after it
		// expect the quartz.4 order to reach buy_quartz_result.
		ElneRo.API.PayForTest(true);
		game.Do("tap " + Packs + "com.example.quartz.4", "wait 1", "tap " + Message + "right_Button", "wait 3");
		Assert.Contains("POST /api/player/buy_quartz_result 200 status 200 buy_quartz_result.json {\"gameorder\":\"G100001-4\"}", game.Output.ToString());
		Assert.Contains("message_Text  \"儲值成功\"", game.Show(Message));
		game.Do("tap " + Message + "middle_Button", "wait 2");
		// Dismissing the success message brings the VIP level-up popup.
		Assert.Contains("Popup_VipUp", game.Show(Popup));
	}

	// J104
	[Fact]
	public void A_VIP_pack_of_a_reached_level_is_bought_once_and_higher_levels_stay_closed()
	{
		using var game = InLobby();
		game.Do("tap " + Lobby + "IAP_btn", "wait 3", "tap " + Main + "IAP_Main/typeButton_Obj", "wait 1");
		const string Vip = Main + "IAP_Main/vip_Obj/";
		Assert.Contains("vip_Obj/1/buy_Obj  button=disabled", game.Show(Vip + "1/buy_Obj"));
		Assert.Contains("vip_Obj/5/buy_Obj  button=disabled", game.Show(Vip + "5/buy_Obj"));
		Assert.Contains("vip_Obj/2/buy_Obj  button", game.Show(Vip + "2/buy_Obj"));
		Assert.Contains("vip_Obj/2/content_Obj(Clone)/Text  \"每日可購買體力 4 次\"", game.Show(Vip + "2"));
		game.Do("tap " + Vip + "5/buy_Obj", "wait 1");
		// The disabled VIP 5 button opens no message at all.
		Assert.DoesNotContain("Popup_CommonMessage", game.Show(Popup));
		game.Do("tap " + Vip + "2/buy_Obj", "wait 1");
		// VIP 2's pack costs 120 quartz and is sent as vip_lv 2.
		Assert.Contains("message_Text  \"是否花費 120 鑽石購買VIP禮包？\"", game.Show(Message));
		game.Do("tap " + Message + "right_Button", "wait 2");
		Assert.Contains("POST /api/player/buy_vip_pack 200 status 200 buy_vip_pack.json {\"vip_lv\":2}", game.Output.ToString());
		Assert.Contains("message_Text  \"購買成功\"", game.Show(Message));
		// Once bought, VIP 2's button becomes disabled too, so the pack can be bought only once.
		Assert.Contains("vip_Obj/2/buy_Obj  button=disabled", game.Show(Vip + "2/buy_Obj"));
	}

	// J105
	[Fact]
	public void A_first_purchase_pack_shows_its_rewards_and_an_unpaid_purchase_says_so()
	{
		using var game = InLobby();
		game.Do("tap " + LobbyTop + "firstpay_btn", "wait 3");
		const string First = Main + "FirstPurchase_Main/";
		string packs = game.Show(First);
		Assert.Contains("leftRewardItemObj(Clone)/1/countText  \"50000\"", packs);
		Assert.Contains("rightRewardItemObj(Clone)/frag_110/nameText  \"Rin Fragment\"", packs);
		// Tapping pack "0" orders id 1, the small first-purchase pack, which the store leaves
		// unpaid.
		game.Do("tap " + First + "0", "wait 3");
		Assert.Contains("buy_quartz_order.json {\"id\":\"1\"}", game.Output.ToString());
		Assert.Contains("Purchase com.example.first.small order=G100001-1 server=1: not paid", game.Output.ToString());
		Assert.Contains("message_Text  \"購買未完成\"", game.Show(Message));
	}

	// J106
	[Fact]
	public void A_limited_offer_is_ordered_from_the_store_and_a_sold_out_one_is_not()
	{
		using var game = InLobby();
		game.Do("tap " + LobbyTop + "iap_btn", "wait 3");
		const string Offer = Main + "EventIAP_Main/";
		string offers = game.Show(Offer);
		Assert.Contains("EventIAP_Main/2/Text  \"Fragment Pack\"", offers);
		Assert.Contains("EventIAP_Main/3/Text  \"Gold Pack\"", offers);
		game.Do("tap " + Offer + "helpBtnObj", "wait 1");
		// The help button opens an information popup that is closed before buying.
		Assert.Contains("Popup_Information/text  \"限時優惠商品。\"", game.Show(Popup + "Popup_Information"));
		game.Do("tap " + Popup + "Popup_Information/closeBtnObj", "wait 1");
		game.Do("tap " + Offer + "2", "wait 1", "tap " + Offer + "confirmBtnObj", "wait 3");
		Assert.Contains("Purchase com.example.pack.2 order=G100001-2 server=1: not paid", game.Output.ToString());
		Assert.Contains("message_Text  \"購買未完成\"", game.Show(Message));
		// Offer 3 shows 0 of 1 left.
		game.Do("tap " + Message + "middle_Button", "wait 1", "tap " + Offer + "3", "wait 1");
		Assert.Contains("remainingCountText  \"剩餘 0/1\"", game.Show(Offer + "remainingCountText"));
		game.Do("tap " + Offer + "confirmBtnObj", "wait 2");
		// Confirming the sold-out offer sends no order, so only pack 2's order exists.
		Assert.Equal(1, game.Count("POST /api/player/buy_quartz_order"));
	}

	// J107
	[Fact]
	public void Daily_sign_in_claims_today_then_makes_up_a_missed_day_for_quartz()
	{
		using var game = InLobby();
		game.Do("tap " + LobbyTop + "login_btn", "wait 3", "tap " + Main + "SignIn_Main/confirmBtnObj", "wait 4");
		Assert.Contains("GET /api/event/get_sign_in_reward 200", game.Output.ToString());
		// Today's claim gives 15000 gold and marks day 3 received.
		Assert.Contains("1/countText  \"15000\"", game.Show(Obtained));
		Assert.Contains("SignIn_Main/3/Received", game.Show(Main + "SignIn_Main/3"));
		game.Do(CloseObtain, "wait 1", "tap " + Main + "SignIn_Main/patchBtnObj", "wait 1");
		// Making up a missed day costs 20 quartz and claims day 4 through the same
		// get_sign_in_reward request, which is why the count reaches 2.
		Assert.Contains("message_Text  \"是否花費 <color=#60fdfbff>20</color> 鑽石補領？\"", game.Show(Message));
		game.Do("tap " + Message + "right_Button", "wait 3");
		Assert.Equal(2, game.Count("GET /api/event/get_sign_in_reward"));
		Assert.Contains("SignIn_Main/4/Received", game.Show(Main + "SignIn_Main/4"));
		// a reward held half a second shows its detail
		game.Do("hold " + Main + "SignIn_Main/2/exp_potion_1 0.6");
		Assert.Contains("detailDescriptionObj/Count_Text  \"擁有：25\"", game.Show(Main + "SignIn_Main/2"));
		// the next press closes it and its mask; a tap alone shows none
		game.Do("tap " + Main + "SignIn_Main/3", "tap " + Main + "SignIn_Main/2/exp_potion_1", "wait 1");
		Assert.DoesNotContain("BackgroundMaskObj", game.Show(Main + "SignIn_Main/2"));
	}

	// J108
	[Fact]
	public void A_login_bonus_day_is_claimed_a_missed_one_made_up_and_a_claimed_one_left_alone()
	{
		using var game = AtEvent("1_3");
		const string Day = Event + "Event_TimeLimitLogin/eventTimeLimitLoginOneSlotObj(Clone)/";
		// The bare confirm tap is the claimed-day case from the test name and must send nothing.
		game.Do("tap " + Day + "confirmBtnObj", "wait 1");
		Assert.DoesNotContain("/api/event/dau_sign_in", game.Output.ToString());
		game.Do("tap " + Day + "confirmBtnObj/RedPoint_Image", "wait 4");
		// The red point claims day 3 of activity 3.
		Assert.Contains("POST /api/event/dau_sign_in 200 status 200 dau_sign_in.json {\"activity_id\":\"3\",\"day\":\"3\"}", game.Output.ToString());
		Assert.Contains("exp_potion_2/countText  \"3\"", game.Show(Obtained));
		// The missed day 2 is made up through dau_reclaim, a separate request from the day claim.
		game.Do(CloseObtain, "wait 1", "tap " + Day + "patchBtnObj", "wait 1", "tap " + Message + "right_Button", "wait 4");
		Assert.Contains("dau_reclaim.json {\"activity_id\":\"3\",\"day\":\"2\"}", game.Output.ToString());
		Assert.Contains("exp_potion_1/countText  \"5\"", game.Show(Obtained));
	}

	// J109
	[Fact]
	public void Items_are_exchanged_once_and_ten_at_a_time_only_with_ten_left()
	{
		using var game = AtEvent("0_2");
		const string Slot = Event + "Event_ItemExchange/eventItemExchangeOneSlotObj(Clone)/";
		Assert.Contains("mat_weapon_1/nameText  \"Whetstone\"", game.Show(Event + "Event_ItemExchange"));
		game.Do("tap " + Slot + "exchangeOneTimeBtnObj", "wait 4");
		Assert.Contains("POST /api/event/exchange_receive 200 status 200 exchange_receive.json {\"activity_id\":\"2\",\"store_id\":\"1\",\"exchange_count\":1}", game.Output.ToString());
		Assert.Contains("exp_potion_2/countText  \"1\"", game.Show(Obtained));
		game.Do(CloseObtain, "wait 1");
		// One exchange uses one of 5, leaving 4.
		Assert.Contains("remainingTimeText  \"可兌換 4/5\"", game.Show(Slot + "remainingTimeText"));
		game.Do("tap " + Slot + "exchangeTenTimeBtnObj", "wait 2");
		// Ten at a time needs 10 left, and only 4 remain, so no second exchange is sent.
		Assert.Equal(1, game.Count("POST /api/event/exchange_receive"));
	}

	// J110
	[Fact]
	public void Limited_shop_packs_are_bought_singly_or_in_bulk_and_a_sold_out_one_is_not()
	{
		using var game = AtEvent("3_4");
		const string Pack = Event + "Event_TimeLimitShop/eventTimeLimitShopOneSlotObj(Clone)/";
		// The "#3" suffix picks a later clone of the same slot object, here a Gold Box with 0 of 2
		// left.
		const string SoldOut = Event + "Event_TimeLimitShop/eventTimeLimitShopOneSlotObj(Clone)#3/";
		string soldOut = game.Show(SoldOut);
		Assert.Contains("titleText  \"Gold Box(0/2)\"", soldOut);
		// A sold-out pack hides its original price, and its confirm sends nothing.
		Assert.DoesNotContain("orignPriceText", soldOut);
		game.Do("tap " + SoldOut + "confirmBtnObj", "wait 1");
		Assert.DoesNotContain("/api/event/shop_sale_receive", game.Output.ToString());
		game.Do("tap " + Pack + "confirmBtnObj", "wait 4");
		Assert.Contains("shop_sale_receive.json {\"activity_id\":\"4\",\"store_id\":\"1\",\"buy_count\":1}", game.Output.ToString());
		Assert.Contains("1/countText  \"20000\"", game.Show(Obtained));
		// Buying the first pack once brings its count to 0 of 1.
		Assert.Contains("titleText  \"Potion Box(0/1)\"", game.Show(Pack));
		game.Do(CloseObtain, "wait 1", "tap " + Pack + "confirmBtnObj/Quartz", "wait 2",
			"tap " + Popup + "Popup_LargeQuantityBuy/addBtnObj", "tap " + Popup + "Popup_LargeQuantityBuy/addBtnObj", "wait 1");
		// 450 quartz for 3 is 150 each, and buy_count 3 is sent for store 2.
		Assert.Contains("quartzCostAmountText  \"450\"", game.Show(Popup + "Popup_LargeQuantityBuy"));
		game.Do("tap " + Popup + "Popup_LargeQuantityBuy/confirmBtnObj", "wait 4");
		Assert.Contains("shop_sale_receive.json {\"activity_id\":\"4\",\"store_id\":\"2\",\"buy_count\":3}", game.Output.ToString());
		// After the bulk buy the Fragment Box shows 2 of 5 left.
		Assert.Contains("titleText  \"Fragment Box(2/5)\"", game.Show(Event + "Event_TimeLimitShop"));
	}

	// J111
	[Fact]
	public void A_reached_spending_tier_is_claimed_and_one_not_reached_leads_to_the_store()
	{
		using var game = AtEvent("4_5");
		const string Tier = Event + "Event_AccumulationConsumption/eventAccumulationConsumptionOneSlotObj(Clone)/";
		// Activity 5 shows the quartz spent so far as 800.
		Assert.Contains("accumulateQuartzCostValueText  \"800\"", game.Show(Event + "Event_AccumulationConsumption"));
		ClaimsTierThenLeadsToStore(game, Tier, "grand_total_comsume_receive", "{\"activity_id\":\"5\",\"aid\":\"2\"}", "exp_potion_2/countText  \"3\"");
	}

	// J112
	[Fact]
	public void A_reached_top_up_tier_is_claimed_and_one_not_reached_leads_to_the_store()
	{
		using var game = AtEvent("6_7");
		const string Tier = Event + "Event_AccumulationPurchase/eventAccumulationPurchaseOneSlotObj(Clone)/";
		ClaimsTierThenLeadsToStore(game, Tier, "grand_total_cost_receive", "{\"activity_id\":\"7\",\"aid\":\"2\"}", "1/countText  \"20000\"");
	}

	// J113
	[Fact]
	public void A_reached_single_top_up_reward_is_claimed_and_one_not_reached_leads_to_the_store()
	{
		using var game = AtEvent("5_6");
		const string Tier = Event + "Event_OneTimesPurchase/eventOneTimesPurchaseOneSlotObj(Clone)/";
		ClaimsTierThenLeadsToStore(game, Tier, "single_cost_receive", "{\"activity_id\":\"6\",\"aid\":\"2\"}", "exp_potion_2/countText  \"3\"");
	}

	// J114
	[Fact]
	public void A_day_of_consecutive_top_ups_is_claimed_per_grade_and_days_to_come_stay_closed()
	{
		using var game = AtEvent("9_10");
		const string Board = Event + "Event_ContinuousPurchase/";
		// The tabs are per daily top-up grade, and days not yet reached show a not-open text.
		Assert.Contains("Tabs/300/Text  \"單日儲值 300\"", game.Show(Board + "Tabs"));
		Assert.Contains("notOpenText  \"尚未開放\"", game.Show(Board));
		game.Do("tap " + Board + "eventContinuousPurchaseOneSlotObj(Clone)/confirmBtnObj/RedPoint_Image", "wait 4");
		// The default grade claims amount 60, id 2.
		Assert.Contains("continuous_trade_receive.json {\"activity_id\":\"10\",\"amount\":\"60\",\"id\":\"2\"}", game.Output.ToString());
		Assert.Contains("exp_potion_1/countText  \"5\"", game.Show(Obtained));
		game.Do(CloseObtain, "wait 1", "tap " + Board + "Tabs/300", "wait 1");
		Assert.Contains("frag_110/countText  \"5\"", game.Show(Board));
		game.Do("tap " + Board + "eventContinuousPurchaseOneSlotObj(Clone)/confirmBtnObj/RedPoint_Image", "wait 4");
		// After switching to the 300 tab, the same slot path claims amount 300 with id 1.
		Assert.Contains("continuous_trade_receive.json {\"activity_id\":\"10\",\"amount\":\"300\",\"id\":\"1\"}", game.Output.ToString());
	}

	// J115
	[Fact]
	public void Meal_time_stamina_is_claimed_a_missed_meal_made_up_and_a_claimed_one_left_alone()
	{
		using var game = AtEvent("8_9");
		const string Meals = Event + "Event_ReceiveAP/receiveApObjArray";
		// Meal slot [2] is still preparing.
		Assert.Contains("prepareText  \"準備中\"", game.Show(Meals + "[2]"));
		game.Do("tap " + Meals + "[1]/confirmBtnObj", "wait 4");
		Assert.Contains("ap_receive.json {\"activity_id\":\"9\",\"receive_id\":\"1\"}", game.Output.ToString());
		Assert.Contains("countText  \"60\"", game.Show(Obtained));
		// A second tap on the meal just claimed sends nothing.
		game.Do(CloseObtain, "wait 1", "tap " + Meals + "[1]/confirmBtnObj", "wait 1");
		Assert.Equal(1, game.Count("POST /api/event/ap_receive"));
		// Missed meal [0] costs 20 quartz and, unlike J108, is claimed through the same ap_receive
		// request with receive_id 0.
		game.Do("tap " + Meals + "[0]/patchBtnObj", "wait 1");
		Assert.Contains("message_Text  \"是否花費 <color=#60fdfbff>20</color> 鑽石補領？\"", game.Show(Message));
		game.Do("tap " + Message + "right_Button", "wait 2");
		Assert.Contains("ap_receive.json {\"activity_id\":\"9\",\"receive_id\":\"0\"}", game.Output.ToString());
	}

	// J116
	[Fact]
	public void The_first_purchase_tab_claims_a_bought_tier_and_orders_the_other()
	{
		using var game = AtEvent("2_1");
		const string Board = Event + "Event_FirstPurchase/";
		Assert.Contains("rightBotRewardObj(Clone)/frag_110/countText  \"20\"", game.Show(Board));
		// The top button claims the bought tier, aid 1. The bottom one orders the large pack,
		// which stays unpaid.
		game.Do("tap " + Board + "rightTopConfirmBtnObj", "wait 4");
		Assert.Contains("first_transaction_receive.json {\"activity_id\":\"1\",\"aid\":\"1\"}", game.Output.ToString());
		Assert.Contains("1/countText  \"50000\"", game.Show(Obtained));
		game.Do(CloseObtain, "wait 1", "tap " + Board + "rightBotConfirmBtnObj", "wait 3");
		Assert.Contains("Purchase com.example.first.large order=G100001-2 server=1: not paid", game.Output.ToString());
		Assert.Contains("message_Text  \"購買未完成\"", game.Show(Message));
	}

	// J117
	[Fact]
	public void A_level_pack_is_claimed_and_one_not_reached_turns_over_and_leads_to_the_stages()
	{
		using var game = AtEvent("10_11");
		const string Pack = Event + "Event_LevelIAP/eventLevelIAPOneSlotObj(Clone)/";
		// The level pack with id 30 is claimed, matching the player's level 30.
		game.Do("tap " + Pack + "confirmBtnObj/RedPoint_Image", "wait 4");
		Assert.Contains("activity_lv_receive.json {\"activity_id\":\"11\",\"id\":\"30\"}", game.Output.ToString());
		Assert.Contains("1/countText  \"30000\"", game.Show(Obtained));
		game.Do(CloseObtain, "wait 1", "tap " + Pack + "confirmBtnObj", "wait 2");
		// Tapping an unreached pack first flips its button to a go-to-upgrade label. A second tap
		// opens the stage screen, and the claim count stays at 1.
		Assert.Contains("confirmBtnObj/Text  \"前往升級\"", game.Show(Pack + "confirmBtnObj"));
		game.Do("tap " + Pack + "confirmBtnObj", "wait 3");
		Assert.Contains("Stage_Main/chapterText", game.Show(Main + "Stage_Main"));
		Assert.Equal(1, game.Count("POST /api/event/activity_lv_receive"));
	}

	// J118
	[Fact]
	public void The_growth_fund_is_bought_for_quartz_then_pays_by_level()
	{
		using var game = AtEvent("11_12");
		const string Fund = Event + "Event_GrowFunds/";
		// The fund costs 1000 quartz. Buying it sends check_activity_vip_iap, and id 20 then pays
		// out by level.
		game.Do("tap " + Fund + "bannerConfirmBtnObj", "wait 1");
		Assert.Contains("message_Text  \"是否花費 <color=#60fdfbff>1000</color> 鑽石購買成長基金？\"", game.Show(Message));
		game.Do("tap " + Message + "right_Button", "wait 2");
		Assert.Contains("check_activity_vip_iap.json {\"activity_id\":\"12\"}", game.Output.ToString());
		game.Do("tap " + Fund + "eventGrowFundsOneSlotObj(Clone)/confirmBtnObj/RedPoint_Image", "wait 4");
		Assert.Contains("activity_vip_lv_receive.json {\"activity_id\":\"12\",\"id\":\"20\"}", game.Output.ToString());
		Assert.Contains("2/countText  \"100\"", game.Show(Obtained));
		// A level not reached leads to the stage screen.
		game.Do(CloseObtain, "wait 1", "tap " + Fund + "eventGrowFundsOneSlotObj(Clone)/confirmBtnObj", "wait 3");
		Assert.Contains("Stage_Main/chapterText", game.Show(Main + "Stage_Main"));
	}

	// J119
	[Fact]
	public void The_lucky_wheel_spins_once_or_ten_times_pays_milestones_and_needs_the_quartz()
	{
		using var game = AtEvent("7_8");
		const string Wheel = Event + "Event_Turntable/";
		// The third wheel button costs 2000 quartz, more than the default 1,500, so tapping it
		// later is refused.
		Assert.Contains("roulettes_Btn[2]/Message_Text  \"2000 鑽石\"", game.Show(Wheel + "roulettes_Btn[2]"));
		// The single spin plays its animation, hence the long wait. The ten-spin below is skipped
		// instead and sends buy_count 10.
		game.Do("tap " + Wheel + "roulettes_Btn[0]", "wait 12");
		Assert.Contains("turntable_lottery.json {\"activity_id\":\"8\",\"buy_count\":1}", game.Output.ToString());
		Assert.Contains("exp_potion_2/countText  \"2\"", game.Show(Obtained));
		game.Do(CloseObtain, "wait 1", "tap " + Wheel + "roulettes_Btn[1]", "wait 1", "tap " + Wheel + "skip_btn", "wait 4");
		Assert.Contains("turntable_lottery.buy_count=10.json", game.Output.ToString());
		Assert.Contains("frag_105/countText  \"5\"", game.Show(Obtained));
		game.Do(CloseObtain, "wait 1", "tap " + Wheel + "roulettes_Btn[2]", "wait 1");
		Assert.Contains("message_Text  \"鑽石不足，是否前往購買？\"", game.Show(Message));
		// Only the single and ten spins reached the server.
		Assert.Equal(2, game.Count("POST /api/event/turntable_lottery"));
		// left_Button declines the store. The reward list then pays the milestone with aid 2.
		game.Do("tap " + Message + "left_Button", "wait 1", "tap " + Wheel + "reward_btn", "wait 2",
			"tap " + Popup + "Popup_GetTurntableList/rewardOneSlot_obj(Clone)/get_btn", "wait 4");
		Assert.Contains("turntable_list_receive.json {\"activity_id\":\"8\",\"aid\":\"2\"}", game.Output.ToString());
		Assert.Contains("2/countText  \"50\"", game.Show(Obtained));
	}

	// J107, J108, J110, J115, J118: short of quartz
	[Fact]
	public void Make_ups_and_buys_short_of_quartz_offer_the_store_and_send_nothing()
	{
		// "low-quartz" leaves too little quartz for every paid action below.
		using var game = InLobby("low-quartz");
		const string Short = "message_Text  \"鑽石不足，是否前往購買？\"";
		game.Do("tap " + Lobby + "event_btn", "wait 3");
		// Each pair is an event tab and the paid control on it: a login make-up, a meal make-up,
		// and the growth fund.
		foreach (var (tab, tap) in new[]
		{
			("1_3", "Event_TimeLimitLogin/eventTimeLimitLoginOneSlotObj(Clone)/patchBtnObj"),
			("8_9", "Event_ReceiveAP/receiveApObjArray[0]/patchBtnObj"),
			("11_12", "Event_GrowFunds/bannerConfirmBtnObj"),
		})
		{
			// The first right_Button accepts the cost prompt; only then does the short-of-quartz
			// prompt appear. left_Button declines it, so the next round starts on the events
			// screen.
			game.Do("tap " + Event + tab, "wait 2", "tap " + Event + tap, "wait 1", "tap " + Message + "right_Button", "wait 1");
			Assert.Contains(Short, game.Show(Message));
			Assert.Contains("right_Button/Text  \"前往\"", game.Show(Message));
			game.Do("tap " + Message + "left_Button", "wait 1");
		}
		// The limited-shop pack shows the short prompt with no cost prompt before it.
		game.Do("tap " + Event + "3_4", "wait 2", "tap " + Event + "Event_TimeLimitShop/eventTimeLimitShopOneSlotObj(Clone)/confirmBtnObj", "wait 1");
		Assert.Contains(Short, game.Show(Message));
		// Back to the lobby, a free sign-in claim, then a make-up that must be refused.
		game.Do("tap " + Message + "left_Button", "wait 1", Back, "wait 3",
			"tap " + LobbyTop + "login_btn", "wait 3", "tap " + Main + "SignIn_Main/confirmBtnObj", "wait 4", CloseObtain, "wait 1",
			"tap " + Main + "SignIn_Main/patchBtnObj", "wait 1", "tap " + Message + "right_Button", "wait 1");
		Assert.Contains(Short, game.Show(Message));
		// Only the free sign-in claim reached the server.
		Assert.Equal(1, game.Count("GET /api/event/get_sign_in_reward"));
		string log = game.Output.ToString();
		// None of the refused actions sent its request.
		foreach (string action in new[] { "dau_reclaim", "ap_receive", "check_activity_vip_iap", "shop_sale_receive" })
			Assert.DoesNotContain("/api/event/" + action, log);
	}
}
