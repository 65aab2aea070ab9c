/*
 * Wraps the game server's player endpoints as asynchronous request methods on the GameAPI
 * singleton, one public method per server action. Each request method bundles an optional private
 * response handler with the caller's callback and userData through createListenPack, puts its
 * arguments into a dictionary keyed by the server's field names, and hands both to
 * HttpRequestToServer with an ACTION_ constant, a request type and the lockButton flag. Requests
 * that carry fields go as POST, and those without go as GET with null data. When a handler is
 * given, it parses pack.apiText into the matching APIClass type with ApiGenerator and overwrites
 * one m-prefixed field. The paired Get method then returns that field, so callers should read it
 * only after the response has come back, usually from inside their callback.
 */
using System;
using System.Collections.Generic;
using ElneRo;

public sealed partial class GameAPI : ElneRo.MonoBehaviourSingleton<GameAPI>
{
	/// <summary>
	/// Only returns the stored mPlayer_Buy_Quartz_Result field; this method neither sends a request
	/// nor parses anything.
	/// </summary>
	public APIClass.Player_Buy_Quartz_Result GetPlayer_Buy_Quartz_Result()
	{
		return mPlayer_Buy_Quartz_Result;
	}

	/// <summary>
	/// Passes a null handler to createListenPack, so the response is not parsed or stored here and
	/// only reaches the caller's callback. shop_type, item_index, event_item and refresh_time are
	/// sent unchanged under keys of the same names.
	/// </summary>
	public void Player_Buy_Shop_Item(int shop_type, int item_index, bool event_item, int refresh_time, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"shop_type", shop_type}
			, {"item_index", item_index}
			, {"event_item", event_item}
			, {"refresh_time", refresh_time}
		};
		// lockButton is forwarded as given, true by default, on this and every other request in
		// the class; the calling UI chooses it per call.
		HttpRequestToServer(ACTION_PLAYER_BUY_SHOP_ITEM, data, RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Has no arguments, so it sends a GET with null data; with no handler, the outcome reaches the
	/// caller only through callback.
	/// </summary>
	public void Player_Buy_Skill_Point(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_BUY_SKILL_POINT, null, RequestType.GET,pack,lockButton);
	}

	/// <summary>
	/// Sends vip_lv as the only POST field and stores no result; compare Player_Query_Vip_Pack,
	/// which does keep its response.
	/// </summary>
	public void Player_Buy_Vip_Pack(int vip_lv, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"vip_lv", vip_lv}
		};
		HttpRequestToServer(ACTION_PLAYER_BUY_VIP_PACK, data, RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Takes no arguments, so it sends a GET. OnPlayer_Chatroom_Ban is registered as the handler,
	/// and its parsed result is what GetPlayer_Chatroom_Ban returns later.
	/// </summary>
	public void Player_Chatroom_Ban(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Chatroom_Ban, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_CHATROOM_BAN, null, RequestType.GET,pack,lockButton);
	}
	/// <summary>
	/// Replaces mPlayer_Chatroom_Ban with a new object parsed from the raw response text, so an
	/// earlier result is dropped rather than merged. The same replace-on-response rule holds for
	/// every On handler in this class.
	/// </summary>
	private void OnPlayer_Chatroom_Ban(DataPack pack)
	{
		mPlayer_Chatroom_Ban = (APIClass.Player_Chatroom_Ban)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Chatroom_Ban),null);
	}
	/// <summary>
	/// Returns the most recently parsed ban response without contacting the server.
	/// </summary>
	public APIClass.Player_Chatroom_Ban GetPlayer_Chatroom_Ban()
	{
		return mPlayer_Chatroom_Ban;
	}

	/// <summary>
	/// Posts the nickname string as given, with no trimming or null check, and keeps no copy of the
	/// response.
	/// </summary>
	public void Player_Chatroom_Check(string nickname, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"nickname", nickname}
		};
		HttpRequestToServer(ACTION_PLAYER_CHATROOM_CHECK, data, RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Only server_number comes from the caller. platform_id and token_9s are read from the
	/// singleton's PlatformID and Token at call time, so both must already be set on Instance
	/// before this is called.
	/// </summary>
	public void Player_Create(string server_number, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"platform_id", Instance.PlatformID}
			, {"server_number", server_number}
			, {"token_9s", Instance.Token}
		};
		HttpRequestToServer(ACTION_PLAYER_CREATE, data, RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Sends a GET with no fields. The parsed response is cached in mPlayer_Daily_Claim_All for
	/// GetPlayer_Daily_Claim_All.
	/// </summary>
	public void Player_Daily_Claim_All(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Daily_Claim_All, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_DAILY_CLAIM_ALL, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Daily_Claim_All(DataPack pack)
	{
		mPlayer_Daily_Claim_All = (APIClass.Player_Daily_Claim_All)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Daily_Claim_All),null);
	}
	public APIClass.Player_Daily_Claim_All GetPlayer_Daily_Claim_All()
	{
		return mPlayer_Daily_Claim_All;
	}

	/// <summary>
	/// Posts stage_id, party_num and support_uid. support_uid is a string and is sent as given even
	/// if null or empty, since this method does no checks. The parsed response is kept in
	/// mPlayer_Enter_Stage.
	/// </summary>
	public void Player_Enter_Stage(string stage_id, int party_num, string support_uid, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Enter_Stage, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"stage_id", stage_id}
			, {"party_num", party_num}
			, {"support_uid", support_uid}
		};
		HttpRequestToServer(ACTION_PLAYER_ENTER_STAGE, data, RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Enter_Stage(DataPack pack)
	{
		mPlayer_Enter_Stage = (APIClass.Player_Enter_Stage)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Enter_Stage),null);
	}
	public APIClass.Player_Enter_Stage GetPlayer_Enter_Stage()
	{
		return mPlayer_Enter_Stage;
	}

	/// <summary>
	/// quality_up_list is put into the payload as an int array object, so how it is encoded is left
	/// to HttpRequestToServer.
	/// </summary>
	public void Player_Equip_Quality_Up(int unit_id, int[] quality_up_list, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"unit_id", unit_id}
			, {"quality_up_list", quality_up_list}
		};
		HttpRequestToServer(ACTION_PLAYER_EQUIP_QUALITY_UP, data, RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Star_Down and Star_Up send the same two fields, unit_id and equip_type, and differ only in
	/// the action constant; neither stores a response.
	/// </summary>
	public void Player_Equip_Star_Down(int unit_id, int equip_type, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"unit_id", unit_id}
			, {"equip_type", equip_type}
		};
		HttpRequestToServer(ACTION_PLAYER_EQUIP_STAR_DOWN, data, RequestType.POST,pack,lockButton);
	}

	public void Player_Equip_Star_Up(int unit_id, int equip_type, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"unit_id", unit_id}
			, {"equip_type", equip_type}
		};
		HttpRequestToServer(ACTION_PLAYER_EQUIP_STAR_UP, data, RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// The whole nested dictionary of string keys to int arrays is put into the payload as one
	/// value under strengthen_list.
	/// </summary>
	public void Player_Equip_Strengthen(Dictionary<string, int[]> strengthen_list, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"strengthen_list", strengthen_list}
		};
		HttpRequestToServer(ACTION_PLAYER_EQUIP_STRENGTHEN, data, RequestType.POST,pack,lockButton);
	}

	public void Player_Event_Stage(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Event_Stage, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_EVENT_STAGE, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Event_Stage(DataPack pack)
	{
		mPlayer_Event_Stage = (APIClass.Player_Event_Stage)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Event_Stage),null);
	}
	public APIClass.Player_Event_Stage GetPlayer_Event_Stage()
	{
		return mPlayer_Event_Stage;
	}

	/// <summary>
	/// Sends a GET with no fields. OnPlayer_Get_Lng_List then parses the response and also fills in
	/// the id of each entry.
	/// </summary>
	public void Player_Get_Lng_List(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Get_Lng_List, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_GET_LNG_LIST, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Get_Lng_List(DataPack pack)
	{
		mPlayer_Get_Lng_List = (APIClass.Player_Get_Lng_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Get_Lng_List),null);
		// Walks every key of lng_data.data_Dict and writes that key into the id of the entry
		// GetData returns. Afterwards each entry carries its own dictionary key, for example an
		// entry stored under "12" ends with id "12". Only the id field is assigned; the dictionary
		// itself is not changed while it is enumerated.
		foreach(string key in mPlayer_Get_Lng_List.lng_data.data_Dict.Keys)
		{
			mPlayer_Get_Lng_List.lng_data.GetData(key).id = key;
		}
	}
	public APIClass.Player_Get_Lng_List GetPlayer_Get_Lng_List()
	{
		return mPlayer_Get_Lng_List;
	}

	/// <summary>
	/// Same shape as Player_Get_Lng_List, but it caches the soul list in mPlayer_Get_Soul_List.
	/// </summary>
	public void Player_Get_Soul_List(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Get_Soul_List, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_GET_SOUL_LIST, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Get_Soul_List(DataPack pack)
	{
		mPlayer_Get_Soul_List = (APIClass.Player_Get_Soul_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Get_Soul_List),null);
		// Copies each soul_data key into the id of its entry, as in the lng handler, so entries
		// read through GetData know the key they are filed under.
		foreach(string key in mPlayer_Get_Soul_List.soul_data.data_Dict.Keys)
		{
			mPlayer_Get_Soul_List.soul_data.GetData(key).id = key;
		}
	}
	public APIClass.Player_Get_Soul_List GetPlayer_Get_Soul_List()
	{
		return mPlayer_Get_Soul_List;
	}

	/// <summary>
	/// Sends a GET with no fields and keeps the parsed guardian data in mPlayer_Guardian.
	/// </summary>
	public void Player_Guardian(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Guardian, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_GUARDIAN, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Guardian(DataPack pack)
	{
		mPlayer_Guardian = (APIClass.Player_Guardian)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Guardian),null);
	}
	public APIClass.Player_Guardian GetPlayer_Guardian()
	{
		return mPlayer_Guardian;
	}

	/// <summary>
	/// Sends guardian_id as an int and stores no response; Player_Guardian_Unlock and
	/// Player_Guardian_Using build the same payload under their own action constants.
	/// </summary>
	public void Player_Guardian_Lv_Up(int guardian_id, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"guardian_id", guardian_id}
		};
		HttpRequestToServer(ACTION_PLAYER_GUARDIAN_LV_UP, data, RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Unlike the other guardian requests, guardian_id is a string here, but it still goes under
	/// the same guardian_id key. This is also the only guardian write whose response is parsed and
	/// stored.
	/// </summary>
	public void Player_Guardian_One_Key_Lv_Up(string guardian_id, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Guardian_One_Key_Lv_Up, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"guardian_id", guardian_id}
		};
		HttpRequestToServer(ACTION_PLAYER_GUARDIAN_ONE_KEY_LV_UP, data, RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Guardian_One_Key_Lv_Up(DataPack pack)
	{
		mPlayer_Guardian_One_Key_Lv_Up = (APIClass.Player_Guardian_One_Key_Lv_Up)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Guardian_One_Key_Lv_Up),null);
	}
	public APIClass.Player_Guardian_One_Key_Lv_Up GetPlayer_Guardian_One_Key_Lv_Up()
	{
		return mPlayer_Guardian_One_Key_Lv_Up;
	}

	public void Player_Guardian_Unlock(int guardian_id, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"guardian_id", guardian_id}
		};
		HttpRequestToServer(ACTION_PLAYER_GUARDIAN_UNLOCK, data, RequestType.POST,pack,lockButton);
	}

	public void Player_Guardian_Using(int guardian_id, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"guardian_id", guardian_id}
		};
		HttpRequestToServer(ACTION_PLAYER_GUARDIAN_USING, data, RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Sends a GET with no fields; the parsed response is cached in mPlayer_Item for
	/// GetPlayer_Item.
	/// </summary>
	public void Player_Item(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Item, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_ITEM, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Item(DataPack pack)
	{
		mPlayer_Item = (APIClass.Player_Item)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Item),null);
	}
	public APIClass.Player_Item GetPlayer_Item()
	{
		return mPlayer_Item;
	}

	/// <summary>
	/// Player_Item_Frag and Player_Item_Sell post the same item_id and quantity pair under
	/// different actions. quantity is not checked for zero or negative values before sending.
	/// </summary>
	public void Player_Item_Frag(string item_id, int quantity, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"item_id", item_id}
			, {"quantity", quantity}
		};
		HttpRequestToServer(ACTION_PLAYER_ITEM_FRAG, data, RequestType.POST,pack,lockButton);
	}

	public void Player_Item_Sell(string item_id, int quantity, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"item_id", item_id}
			, {"quantity", quantity}
		};
		HttpRequestToServer(ACTION_PLAYER_ITEM_SELL, data, RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// exchange_item_id is always included, even when the caller passes null. The parsed response
	/// is stored in mPlayer_Item_Use.
	/// </summary>
	public void Player_Item_Use(string item_id, string exchange_item_id, int quantity, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Item_Use, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"item_id", item_id}
			, {"exchange_item_id", exchange_item_id}
			, {"quantity", quantity}
		};
		HttpRequestToServer(ACTION_PLAYER_ITEM_USE, data, RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Item_Use(DataPack pack)
	{
		mPlayer_Item_Use = (APIClass.Player_Item_Use)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Item_Use),null);
	}
	public APIClass.Player_Item_Use GetPlayer_Item_Use()
	{
		return mPlayer_Item_Use;
	}

	/// <summary>
	/// lng_id arrives as a string, but it is sent as a number under the key id rather than lng_id.
	/// </summary>
	public void Player_Lng_Equipped(int unit_id, string lng_id, int lng_using, int space, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		// The string is converted with Utility.LoadInt, using 0 as its second argument, before it
		// is placed in the payload.
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"unit_id", unit_id}
			, {"id", Utility.LoadInt(lng_id, 0) }
			, {"lng_using", lng_using}
			, {"space", space}
		};
		HttpRequestToServer(ACTION_PLAYER_LNG_EQUIPPED, data, RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// The caller's space argument is sent under the server key number, not space.
	/// </summary>
	public void Player_Lng_Expansion(int space, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"number", space },
		};
		HttpRequestToServer(ACTION_PLAYER_LNG_EXPANSION, data, RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Posts item_id, number and lv unchanged and keeps no copy of the response.
	/// </summary>
	public void Player_Lng_Lv_Up(string item_id, int number, int lv, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"item_id", item_id}
			, {"number", number}
			, {"lv", lv}
		};
		HttpRequestToServer(ACTION_PLAYER_LNG_LV_UP, data, RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Sends a GET with no fields. Its handler both caches the player data and restarts two
	/// client-side countdown timers.
	/// </summary>
	public void Player_Me(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Me, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_ME, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Me(DataPack pack)
	{
		mPlayer_Me = (APIClass.Player_Me)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Me),null);
		// Right after parsing, it schedules the timers keyed by CONST.APTIMEKEY and
		// CONST.SPTIMEKEY from user_data.ap_countdown and user_data.skill_point_countdown. Each
		// fresh Player_Me response therefore resets both timers to the server's values.
		Utility.ScheduleTimer(CONST.APTIMEKEY, mPlayer_Me.user_data.ap_countdown); 
		Utility.ScheduleTimer(CONST.SPTIMEKEY, mPlayer_Me.user_data.skill_point_countdown); 
	}
	public APIClass.Player_Me GetPlayer_Me()
	{
		return mPlayer_Me;
	}

	/// <summary>
	/// The parameter nickName is sent under the server key new_nickname.
	/// </summary>
	public void Player_Modify_Nickname(string nickName, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"new_nickname", nickName }
		};
		HttpRequestToServer(ACTION_PLAYER_MODIFY_NICKNAME, data, RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Sends a GET with no fields; the parsed party data replaces mPlayer_Party.
	/// </summary>
	public void Player_Party(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Party, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_PARTY, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Party(DataPack pack)
	{
		// Whatever party_data the server returned is stored whole; no per-entry fields are filled
		// in here.
		mPlayer_Party = (APIClass.Player_Party)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Party),null);
		foreach(string key in mPlayer_Party.party_data.Keys)
		{
		}
	}
	public APIClass.Player_Party GetPlayer_Party()
	{
		return mPlayer_Party;
	}

	/// <summary>
	/// Posts unit_id and type and stores no response; Player_Practice_Query is the request that
	/// fetches practice state.
	/// </summary>
	public void Player_Practice_Lv_Up(int unit_id, int type, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(null, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"unit_id", unit_id}
			, {"type", type}
		};
		HttpRequestToServer(ACTION_PLAYER_PRACTICE_LV_UP, data, RequestType.POST,pack,lockButton);
	}

	public void Player_Practice_Query(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Practice_Query, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_PRACTICE_QUERY, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Practice_Query(DataPack pack)
	{
		mPlayer_Practice_Query = (APIClass.Player_Practice_Query)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Practice_Query),null);
	}
	public APIClass.Player_Practice_Query GetPlayer_Practice_Query()
	{
		return mPlayer_Practice_Query;
	}

	/// <summary>
	/// Player_Query_Buy_Ap, Player_Query_Buy_Gold, Player_Query_Quartz and Player_Query_Vip_Pack
	/// all send a GET with no fields. Each caches its own typed response for its matching getter.
	/// </summary>
	public void Player_Query_Buy_Ap(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Query_Buy_Ap, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_QUERY_BUY_AP, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Query_Buy_Ap(DataPack pack)
	{
		mPlayer_Query_Buy_Ap = (APIClass.Player_Query_Buy_Ap)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Query_Buy_Ap),null);
	}
	public APIClass.Player_Query_Buy_Ap GetPlayer_Query_Buy_Ap()
	{
		return mPlayer_Query_Buy_Ap;
	}

	public void Player_Query_Buy_Gold(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Query_Buy_Gold, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_QUERY_BUY_GOLD, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Query_Buy_Gold(DataPack pack)
	{
		mPlayer_Query_Buy_Gold = (APIClass.Player_Query_Buy_Gold)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Query_Buy_Gold),null);
	}
	public APIClass.Player_Query_Buy_Gold GetPlayer_Query_Buy_Gold()
	{
		return mPlayer_Query_Buy_Gold;
	}

	/// <summary>
	/// This query needs a unit, so it goes as a POST carrying unit_id even though it only reads
	/// data; the result is cached in mPlayer_Query_Fate.
	/// </summary>
	public void Player_Query_Fate(int unit_id, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Query_Fate, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"unit_id", unit_id}
		};
		HttpRequestToServer(ACTION_PLAYER_QUERY_FATE, data, RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Query_Fate(DataPack pack)
	{
		mPlayer_Query_Fate = (APIClass.Player_Query_Fate)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Query_Fate),null);
	}
	public APIClass.Player_Query_Fate GetPlayer_Query_Fate()
	{
		return mPlayer_Query_Fate;
	}

	public void Player_Query_Quartz(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Query_Quartz, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_QUERY_QUARTZ, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Query_Quartz(DataPack pack)
	{
		mPlayer_Query_Quartz = (APIClass.Player_Query_Quartz)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Query_Quartz),null);
	}
	public APIClass.Player_Query_Quartz GetPlayer_Query_Quartz()
	{
		return mPlayer_Query_Quartz;
	}

	public void Player_Query_Vip_Pack(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Query_Vip_Pack, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_QUERY_VIP_PACK, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Query_Vip_Pack(DataPack pack)
	{
		mPlayer_Query_Vip_Pack = (APIClass.Player_Query_Vip_Pack)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Query_Vip_Pack),null);
	}
	public APIClass.Player_Query_Vip_Pack GetPlayer_Query_Vip_Pack()
	{
		return mPlayer_Query_Vip_Pack;
	}

	/// <summary>
	/// Paging values are sent as given. Each response replaces mPlayer_Ranking_List, so only the
	/// latest page fetched is kept; for example, asking for page 2 after page 1 leaves only page 2
	/// stored.
	/// </summary>
	public void Player_Ranking_List(int ranking_type, int page, int page_size, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Ranking_List, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"ranking_type", ranking_type}
			, {"page", page}
			, {"page_size", page_size}
		};
		HttpRequestToServer(ACTION_PLAYER_RANKING_LIST, data, RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Ranking_List(DataPack pack)
	{
		mPlayer_Ranking_List = (APIClass.Player_Ranking_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Ranking_List),null);
	}
	public APIClass.Player_Ranking_List GetPlayer_Ranking_List()
	{
		return mPlayer_Ranking_List;
	}

	/// <summary>
	/// Sends a GET with no fields and caches the purchase response in
	/// mPlayer_Ranking_Realtime_Challengebuy.
	/// </summary>
	public void Player_Ranking_Realtime_Challengebuy(OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Ranking_Realtime_Challengebuy, callback,userData);
		HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_CHALLENGEBUY, null, RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Ranking_Realtime_Challengebuy(DataPack pack)
	{
		mPlayer_Ranking_Realtime_Challengebuy = (APIClass.Player_Ranking_Realtime_Challengebuy)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Ranking_Realtime_Challengebuy),null);
	}
	public APIClass.Player_Ranking_Realtime_Challengebuy GetPlayer_Ranking_Realtime_Challengebuy()
	{
		return mPlayer_Ranking_Realtime_Challengebuy;
	}

	/// <summary>
	/// Posts battle_results as a bool, and the server's reply to that result is stored in
	/// mPlayer_Ranking_Realtime_Challengeresult.
	/// </summary>
	public void Player_Ranking_Realtime_Challengeresult(bool battle_results, OnCallback callback, bool lockButton = true, object userData= null)
	{
		GameAPI.ListenPack pack =  createListenPack(OnPlayer_Ranking_Realtime_Challengeresult, callback,userData);
		Dictionary<string, object> data = new Dictionary<string, object>{
			{"battle_results", battle_results}
		};
		HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_CHALLENGERESULT, data, RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Ranking_Realtime_Challengeresult(DataPack pack)
	{
		mPlayer_Ranking_Realtime_Challengeresult = (APIClass.Player_Ranking_Realtime_Challengeresult)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Ranking_Realtime_Challengeresult),null);
	}
	/// <summary>
	/// Returns the reply stored for the most recent challenge result and sends nothing to the
	/// server.
	/// </summary>
	public APIClass.Player_Ranking_Realtime_Challengeresult GetPlayer_Ranking_Realtime_Challengeresult()
	{
		return mPlayer_Ranking_Realtime_Challengeresult;
	}

}
