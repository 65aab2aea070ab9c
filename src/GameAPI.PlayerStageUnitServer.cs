/*
 * Wraps player, stage, unit, shop, ranking, story and server-list calls to the game server, and
 * keeps the last parsed reply of many of them. Each public request method builds a ListenPack
 * through createListenPack, which pairs an optional private parser with the caller's callback and
 * userData. It then puts the arguments into a string-keyed dictionary, or passes null for GET
 * calls with no body, and hands everything to HttpRequestToServer with an action constant, a verb
 * and the lockButton flag. Parsers turn pack.apiText into an APIClass type through
 * ApiGenerator.Instance.JSONPopulate and store it in an m-prefixed field. The matching Get method
 * returns that field as it stands, so its value changes only when that parser runs.
 */
using System.Collections.Generic;

using ElneRo;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI> {
	/// <summary>
	/// Sends the chosen target's uid by POST, and the reply is kept for
	/// GetPlayer_Ranking_Realtime_Challengetarget. In every method in this class, lockButton
	/// defaults to true and is passed unchanged to HttpRequestToServer.
	/// </summary>
	public void Player_Ranking_Realtime_Challengetarget(string target_player_uid,OnCallback callback,bool lockButton=true,object userData=null) {
		// The first argument is the parser that stores the reply. The callback and userData go
		// into the same pack, so the caller gets its own object back with the response.
		ListenPack pack=createListenPack(OnPlayer_Ranking_Realtime_Challengetarget,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		// The dictionary key is the field name sent in the request body, so renaming the key
		// changes what the server receives even if the parameter name stays the same.
		values.Add("target_player_uid",target_player_uid);

		HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_CHALLENGETARGET,values,RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Ranking_Realtime_Challengetarget(DataPack pack) {
		// Each parsed reply replaces the field outright, so a second challenge reply discards the
		// first. The text is read as the type passed to JSONPopulate, and the cast must match that
		// type.
		mPlayer_Ranking_Realtime_Challengetarget=(APIClass.Player_Ranking_Realtime_Challengetarget)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Ranking_Realtime_Challengetarget));
	}

	/// <summary>
	/// Returns the cached field with no request made; it only reflects a reply that
	/// OnPlayer_Ranking_Realtime_Challengetarget has already parsed.
	/// </summary>
	public APIClass.Player_Ranking_Realtime_Challengetarget GetPlayer_Ranking_Realtime_Challengetarget() {
		return mPlayer_Ranking_Realtime_Challengetarget;
	}

	public void Player_Ranking_Realtime_Dojo(OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Ranking_Realtime_Dojo,callback,userData);
		// A GET with null values sends no body fields; the action constant alone selects what the
		// server returns.
		HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_DOJO,null,RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Ranking_Realtime_Dojo(DataPack pack) {
		mPlayer_Ranking_Realtime_Dojo=(APIClass.Player_Ranking_Realtime_Dojo)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Ranking_Realtime_Dojo));
	}

	public APIClass.Player_Ranking_Realtime_Dojo GetPlayer_Ranking_Realtime_Dojo() {
		return mPlayer_Ranking_Realtime_Dojo;
	}

	public void Player_Ranking_Realtime_List(OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Ranking_Realtime_List,callback,userData);
		HttpRequestToServer(ACTION_PLAYER_RANKING_REALTIME_LIST,null,RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Ranking_Realtime_List(DataPack pack) {
		// Kept apart from mPlayer_Refresh_Ranking_Realtime_List, so a refresh call does not update
		// what GetPlayer_Ranking_Realtime_List returns.
		mPlayer_Ranking_Realtime_List=(APIClass.Player_Ranking_Realtime_List)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Ranking_Realtime_List));
	}

	public APIClass.Player_Ranking_Realtime_List GetPlayer_Ranking_Realtime_List() {
		return mPlayer_Ranking_Realtime_List;
	}

	public void Player_Redeem_Code(string redeem_code,OnCallback callback,bool lockButton=true,object userData=null) {
		// Passing null as the parser means no field stores this reply, so the caller's callback is
		// the only place the response is handled.
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("redeem_code",redeem_code);

		HttpRequestToServer(ACTION_PLAYER_REDEEM_CODE,values,RequestType.POST,pack,lockButton);
	}

	public void Player_Refresh_Ranking_Realtime_List(OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Refresh_Ranking_Realtime_List,callback,userData);
		HttpRequestToServer(ACTION_PLAYER_REFRESH_RANKING_REALTIME_LIST,null,RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Refresh_Ranking_Realtime_List(DataPack pack) {
		// Stored in its own field, apart from mPlayer_Ranking_Realtime_List, even though both
		// calls fetch a realtime ranking list.
		mPlayer_Refresh_Ranking_Realtime_List=(APIClass.Player_Refresh_Ranking_Realtime_List)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Refresh_Ranking_Realtime_List));
	}

	public APIClass.Player_Refresh_Ranking_Realtime_List GetPlayer_Refresh_Ranking_Realtime_List() {
		return mPlayer_Refresh_Ranking_Realtime_List;
	}

	public void Player_Refresh_Shop(int shop_type,OnCallback callback,bool lockButton=true,object userData=null) {
		// shop_type here is a single int, while Player_Shop_Info sends an int array under the same
		// key.
		ListenPack pack=createListenPack(OnPlayer_Refresh_Shop,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("shop_type",shop_type);

		HttpRequestToServer(ACTION_PLAYER_REFRESH_SHOP,values,RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Refresh_Shop(DataPack pack) {
		// Parsed as the same APIClass.Player_Shop_Info type as the shop info reply, but written to
		// mPlayer_Refresh_Shop. GetPlayer_Shop_Info therefore still returns the older data after a
		// refresh.
		mPlayer_Refresh_Shop=(APIClass.Player_Shop_Info)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Shop_Info));
	}

	public APIClass.Player_Shop_Info GetPlayer_Refresh_Shop() {
		return mPlayer_Refresh_Shop;
	}

	public void Player_Set_Leader(int unit_id,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("unit_id",unit_id);

		HttpRequestToServer(ACTION_PLAYER_SET_LEADER,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// party_num chooses which party slot is written, and party_data is sent as the given int array
	/// with no checks here.
	/// </summary>
	public void Player_Set_Party(int party_num,int[] party_data,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("party_num",party_num);
		values.Add("party_data",party_data);

		HttpRequestToServer(ACTION_PLAYER_SET_PARTY,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Sends several parties in one POST, but only the entries whose key parses to an integer below
	/// 6. For example, keys "0", "3" and "6" send only "0" and "3". A key that is not a number
	/// makes int.Parse throw before any request is sent, and a null list throws when its Keys are
	/// read.
	/// </summary>
	public void Player_Set_Party_All(Dictionary<string,int[]> list, int nowPartyIndex, OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
        // A new dictionary is filled, so the caller's list is only read and keeps every entry,
        // including the dropped ones.
        Dictionary<string, int[]> listwithoutFriend = new Dictionary<string, int[]>();
        foreach (string key in list.Keys)
        {
            // Negative keys also pass this test, because only the upper limit is checked.
            if (int.Parse(key) < 6)
            {
                listwithoutFriend.Add(key, list[key]);
            }
        }
		
        // The filtered dictionary is placed as one nested value. It is the only field in this
        // class whose value is a map of int arrays plus a separate use_party index.
        values.Add("party_list", listwithoutFriend);
		values.Add("use_party", nowPartyIndex);

		HttpRequestToServer(ACTION_PLAYER_SET_PARTY_ALL,values,RequestType.POST,pack,lockButton);
	}

	public void Player_Set_Signature(string signature,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("signature",signature);

		HttpRequestToServer(ACTION_PLAYER_SET_SIGNATURE,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Takes an array so that several shop types can be asked for in one request. The reply is read
	/// into a single Player_Shop_Info.
	/// </summary>
	public void Player_Shop_Info(int[] shop_type,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Shop_Info,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("shop_type",shop_type);

		HttpRequestToServer(ACTION_PLAYER_SHOP_INFO,values,RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Shop_Info(DataPack pack) {
		mPlayer_Shop_Info=(APIClass.Player_Shop_Info)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Shop_Info));
	}

	public APIClass.Player_Shop_Info GetPlayer_Shop_Info() {
		return mPlayer_Shop_Info;
	}

	/// <summary>
	/// Equips a soul on a unit in a given slot. soul_using and space are sent as given, with no
	/// range checks.
	/// </summary>
	public void Player_Soul_Equipped(int unit_id,string soul_id,int soul_using,int space,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("unit_id",unit_id);
		// soul_id arrives as a string but is sent as an int under the key "id", not "soul_id". It
		// is converted by Utility.LoadInt with 0 as the second argument.
		values.Add("id",Utility.LoadInt(soul_id,0));
		values.Add("soul_using",soul_using);
		values.Add("space",space);

		HttpRequestToServer(ACTION_PLAYER_SOUL_EQUIPPED,values,RequestType.POST,pack,lockButton);
	}
	public void Player_Soul_Expansion(int space,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		// The space argument is sent under the key "number", so the server field name differs from
		// the parameter name.
		values.Add("number",space);

		HttpRequestToServer(ACTION_PLAYER_SOUL_EXPANSION,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Sends item_id, number and star by POST. Player_Soul_Star_Up builds the same three fields, so
	/// only the action constant tells the two requests apart.
	/// </summary>
	public void Player_Soul_Frag_Mixing(string item_id,int number,int star,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("item_id",item_id);
		values.Add("number",number);
		values.Add("star",star);
		HttpRequestToServer(ACTION_PLAYER_SOUL_FRAG_MIXING,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Same field set as Player_Soul_Frag_Mixing, sent to ACTION_PLAYER_SOUL_STAR_UP instead.
	/// </summary>
	public void Player_Soul_Star_Up(string item_id,int number,int star,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("item_id",item_id);
		values.Add("number",number);
		values.Add("star",star);
		HttpRequestToServer(ACTION_PLAYER_SOUL_STAR_UP,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// unit_id and equip_type together pick the equipment piece; no parser is set, so the result
	/// goes to the callback only.
	/// </summary>
	public void Player_Special_Equip_Quality_Up(int unit_id,int equip_type,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("unit_id",unit_id);
		values.Add("equip_type",equip_type);

		HttpRequestToServer(ACTION_PLAYER_SPECIAL_EQUIP_QUALITY_UP,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Unlike the other methods, callback defaults to null here, so callers may leave it out. The
	/// pack then carries neither a parser nor a callback.
	/// </summary>
	public void Player_Special_Equip_Strengthen(int unit_id,int equip_type,Dictionary<string,int> item_list,OnCallback callback=null,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("unit_id",unit_id);
		values.Add("equip_type",equip_type);
		// item_list is sent as a nested string-to-int map, for example {"1001": 3}, exactly as the
		// caller built it.
		values.Add("item_list",item_list);

		HttpRequestToServer(ACTION_PLAYER_SPECIAL_EQUIP_STRENGTHEN,values,RequestType.POST,pack,lockButton);
	}
	
	/// <summary>
	/// Fetches stage state by GET; the reply is cached by OnPlayer_Stage for GetPlayer_Stage.
	/// </summary>
	public void Player_Stage(OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Stage,callback,userData);
		HttpRequestToServer(ACTION_PLAYER_STAGE,null,RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Stage(DataPack pack) {
		mPlayer_Stage=(APIClass.Player_Stage)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Stage));
	}

	public APIClass.Player_Stage GetPlayer_Stage() {
		return mPlayer_Stage;
	}

	/// <summary>
	/// Posts the stage_id whose sweep count is charged, and the reply is kept for
	/// GetPlayer_Stage_Charge_Sweep_Count.
	/// </summary>
	public void Player_Stage_Charge_Sweep_Count(string stage_id,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Stage_Charge_Sweep_Count,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("stage_id",stage_id);

		HttpRequestToServer(ACTION_PLAYER_STAGE_CHARGE_SWEEP_COUNT,values,RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Stage_Charge_Sweep_Count(DataPack pack) {
		mPlayer_Stage_Charge_Sweep_Count=(APIClass.Player_Stage_Charge_Sweep_Count)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Stage_Charge_Sweep_Count));
	}

	public APIClass.Player_Stage_Charge_Sweep_Count GetPlayer_Stage_Charge_Sweep_Count() {
		return mPlayer_Stage_Charge_Sweep_Count;
	}

	public void Player_Stage_Support(OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Stage_Support,callback,userData);
		HttpRequestToServer(ACTION_PLAYER_STAGE_SUPPORT,null,RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Stage_Support(DataPack pack) {
		mPlayer_Stage_Support=(APIClass.Player_Stage_Support)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Stage_Support));
	}

	public APIClass.Player_Stage_Support GetPlayer_Stage_Support() {
		return mPlayer_Stage_Support;
	}

	/// <summary>
	/// Posts a stage_id with a sweep count; count is not range-checked here, so zero or a negative
	/// number is sent as given.
	/// </summary>
	public void Player_Stage_Sweep(string stage_id,int count,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Stage_Sweep,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("stage_id",stage_id);
		values.Add("count",count);

		HttpRequestToServer(ACTION_PLAYER_STAGE_SWEEP,values,RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Stage_Sweep(DataPack pack) {
		mPlayer_Stage_Sweep=(APIClass.Player_Stage_Sweep)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Stage_Sweep));
	}

	public APIClass.Player_Stage_Sweep GetPlayer_Stage_Sweep() {
		return mPlayer_Stage_Sweep;
	}

	/// <summary>
	/// The treasure info reply is cached whole, and each new reply replaces the previous one.
	/// </summary>
	public void Player_Stage_Treasure_Info(OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Stage_Treasure_Info,callback,userData);
		HttpRequestToServer(ACTION_PLAYER_STAGE_TREASURE_INFO,null,RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Stage_Treasure_Info(DataPack pack) {
		mPlayer_Stage_Treasure_Info=(APIClass.Player_Stage_Treasure_Info)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Stage_Treasure_Info));
	}

	public APIClass.Player_Stage_Treasure_Info GetPlayer_Stage_Treasure_Info() {
		return mPlayer_Stage_Treasure_Info;
	}

	/// <summary>
	/// Sends the evaluate array and score as given; the parsed victory reply is cached for
	/// GetPlayer_Stage_Victory.
	/// </summary>
	public void Player_Stage_Victory(int[] evaluate,int score,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Stage_Victory,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("evaluate",evaluate);
		values.Add("score",score);

		HttpRequestToServer(ACTION_PLAYER_STAGE_VICTORY,values,RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Stage_Victory(DataPack pack) {
		mPlayer_Stage_Victory=(APIClass.Player_Stage_Victory)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Stage_Victory));
	}

	public APIClass.Player_Stage_Victory GetPlayer_Stage_Victory() {
		return mPlayer_Stage_Victory;
	}

	public void Player_Unit(OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Unit,callback,userData);
		HttpRequestToServer(ACTION_PLAYER_UNIT,null,RequestType.GET,pack,lockButton);
	}
	/// <summary>
	/// Of all the parsers in this class, this is the only one that does more than cache the reply.
	/// After storing it, it copies every unit's power into CharacterStatManager.
	/// </summary>
	private void OnPlayer_Unit(DataPack pack) {
		mPlayer_Unit=(APIClass.Player_Unit)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Unit));
        // The loop reads unit_data.data_Dict directly, so a reply without unit_data throws here
        // after mPlayer_Unit has already been replaced but before any power is set.
        foreach (string key in mPlayer_Unit.unit_data.data_Dict.Keys)
        {
            // Each entry is keyed by the same string key as data_Dict, and power is cast to int.
            // If power is a floating-point value, the fraction is dropped, for example 1234.9
            // becomes 1234.
            CharacterStatManager.Instance.SetPower(key, (int)mPlayer_Unit.unit_data.GetData(key).power);
        }
	} 
	public APIClass.Player_Unit GetPlayer_Unit() {
		return mPlayer_Unit;
	}

	/// <summary>
	/// Sends several materials at once as an int array, while Player_Unit_Intimacy_Up sends one
	/// material_index. Each has its own cached reply.
	/// </summary>
	public void Player_Unit_Intimacy_Batch_Up(int unit_id,int[] material_list,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Unit_Intimacy_Batch_Up,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("unit_id",unit_id);
		values.Add("material_list",material_list);

		HttpRequestToServer(ACTION_PLAYER_UNIT_INTIMACY_BATCH_UP,values,RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Unit_Intimacy_Batch_Up(DataPack pack) {
		mPlayer_Unit_Intimacy_Batch_Up=(APIClass.Player_Unit_Intimacy_Batch_Up)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Unit_Intimacy_Batch_Up));
	}

	public APIClass.Player_Unit_Intimacy_Batch_Up GetPlayer_Unit_Intimacy_Batch_Up() {
		return mPlayer_Unit_Intimacy_Batch_Up;
	}

	/// <summary>
	/// Sends a single material_index; its reply is kept apart from the batch version in
	/// mPlayer_Unit_Intimacy_Up.
	/// </summary>
	public void Player_Unit_Intimacy_Up(int unit_id,int material_index,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Unit_Intimacy_Up,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("unit_id",unit_id);
		values.Add("material_index",material_index);

		HttpRequestToServer(ACTION_PLAYER_UNIT_INTIMACY_UP,values,RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_Unit_Intimacy_Up(DataPack pack) {
		mPlayer_Unit_Intimacy_Up=(APIClass.Player_Unit_Intimacy_Up)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Unit_Intimacy_Up));
	}

	public APIClass.Player_Unit_Intimacy_Up GetPlayer_Unit_Intimacy_Up() {
		return mPlayer_Unit_Intimacy_Up;
	}

	/// <summary>
	/// Posts only the unit_id whose fragments are merged; there is no parser, so the result reaches
	/// the caller's callback alone.
	/// </summary>
	public void Player_Unit_Merge_Fragment(int unit_id,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("unit_id",unit_id);

		HttpRequestToServer(ACTION_PLAYER_UNIT_MERGE_FRAGMENT,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// One request can cover several units, because the whole string-to-int map is sent under
	/// quality_up_list.
	/// </summary>
	public void Player_Unit_Quality_Up(Dictionary<string,int> quality_up_list,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("quality_up_list",quality_up_list);

		HttpRequestToServer(ACTION_PLAYER_UNIT_QUALITY_UP,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Each key maps to an int array, so one call can raise several skills on several units.
	/// </summary>
	public void Player_Unit_Skill_Up(Dictionary<string,int[]> skill_up_list,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("skill_up_list",skill_up_list);

		HttpRequestToServer(ACTION_PLAYER_UNIT_SKILL_UP,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Sent as a single map under star_up_list, in the same form as Player_Unit_Quality_Up.
	/// </summary>
	public void Player_Unit_Star_Up(Dictionary<string,int> star_up_list,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("star_up_list",star_up_list);

		HttpRequestToServer(ACTION_PLAYER_UNIT_STAR_UP,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Pairs one unit_id with a map of items; the map is sent unchanged.
	/// </summary>
	public void Player_Unit_Strengthen(int unit_id,Dictionary<string,int> item_list,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("unit_id",unit_id);
		values.Add("item_list",item_list);

		HttpRequestToServer(ACTION_PLAYER_UNIT_STRENGTHEN,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// The conversion map is sent as given under conversion_list, with no parser.
	/// </summary>
	public void Player_Universal_Fragment(Dictionary<string,int> conversion_list,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("conversion_list",conversion_list);

		HttpRequestToServer(ACTION_PLAYER_UNIVERSAL_FRAGMENT,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Looks up another player by uid; the reply replaces mPlayer_User_Info.
	/// </summary>
	public void Player_User_Info(string uid,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_User_Info,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("uid",uid);

		HttpRequestToServer(ACTION_PLAYER_USER_INFO,values,RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_User_Info(DataPack pack) {
		mPlayer_User_Info=(APIClass.Player_User_Info)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_User_Info));
	}

	public APIClass.Player_User_Info GetPlayer_User_Info() {
		return mPlayer_User_Info;
	}

	/// <summary>
	/// Sends uid and team_id together, so the cached team info belongs to the last pair asked for.
	/// </summary>
	public void Player_User_Teaminfo(string uid,int team_id,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_User_Teaminfo,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("uid",uid);
		values.Add("team_id",team_id);

		HttpRequestToServer(ACTION_PLAYER_USER_TEAMINFO,values,RequestType.POST,pack,lockButton);
	}
	private void OnPlayer_User_Teaminfo(DataPack pack) {
		mPlayer_User_Teaminfo=(APIClass.Player_User_Teaminfo)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_User_Teaminfo));
	}

	public APIClass.Player_User_Teaminfo GetPlayer_User_Teaminfo() {
		return mPlayer_User_Teaminfo;
	}

	/// <summary>
	/// Gets VIP status by GET and caches it for GetPlayer_Vip_Status.
	/// </summary>
	public void Player_Vip_Status(OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnPlayer_Vip_Status,callback,userData);
		HttpRequestToServer(ACTION_PLAYER_VIP_STATUS,null,RequestType.GET,pack,lockButton);
	}
	private void OnPlayer_Vip_Status(DataPack pack) {
		mPlayer_Vip_Status=(APIClass.Player_Vip_Status)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Player_Vip_Status));
	}

	public APIClass.Player_Vip_Status GetPlayer_Vip_Status() {
		return mPlayer_Vip_Status;
	}

	/// <summary>
	/// A bodiless GET with no parser, so any data returned is handled only by the callback.
	/// </summary>
	public void Refresh(OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);
		HttpRequestToServer(ACTION_REFRESH,null,RequestType.GET,pack,lockButton);
	}
	
	/// <summary>
	/// Posts the push token string as given under token_push.
	/// </summary>
	public void Save_Token(string token_push,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("token_push",token_push);
		
		HttpRequestToServer(ACTION_SAVE_TOKEN,values,RequestType.POST,pack,lockButton);
	}

	/// <summary>
	/// Takes no request arguments; the POST body is filled from the PlatformID member.
	/// </summary>
	public void Server_List(OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnServer_List,callback,userData);
        
        Dictionary<string, object> values = new Dictionary<string, object>();
        values.Add("platform_id", PlatformID);
		HttpRequestToServer(ACTION_SERVER_LIST,values,RequestType.POST,pack,lockButton);
	}
	private void OnServer_List(DataPack pack) {
		mServer_List=(APIClass.Server_List)ApiGenerator.Instance.JSONPopulate(pack.apiText,typeof(APIClass.Server_List));
	}

	public APIClass.Server_List GetServer_List() {
		return mServer_List;
	}

	/// <summary>
	/// Sends an array of story ids in one POST, so several checkpoints can be marked in one call.
	/// </summary>
	public void Story_Check_Point(string[] story_id,OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(null,callback,userData);

		Dictionary<string,object> values=new Dictionary<string,object>();
		values.Add("story_id",story_id);

		HttpRequestToServer(ACTION_STORY_CHECK_POINT,values,RequestType.POST,pack,lockButton);
	}
	/// <summary>
	/// A GET with no body, whose reply is passed to OnStory_List through the pack.
	/// </summary>
	public void Story_List(OnCallback callback,bool lockButton=true,object userData=null) {
		ListenPack pack=createListenPack(OnStory_List,callback,userData);
		HttpRequestToServer(ACTION_STORY_LIST,null,RequestType.GET,pack,lockButton);
	}
}
