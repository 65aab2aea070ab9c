/*
 * Wraps the server's cave, dungeon, data-conversion and activity-event endpoints as request
 * methods on the GameAPI singleton. Each request method bundles an optional response handler, the
 * caller's callback and userData into a ListenPack, adds any arguments to a string-keyed parameter
 * dictionary, and hands everything to HttpRequestToServer with an action constant, GET or POST,
 * and the lockButton flag. Where a handler is given, it deserializes pack.apiText with
 * ApiGenerator.Instance.JSONPopulate into a typed object and stores it in a matching m-prefixed
 * field, which the paired Get method returns. The Cave_Current handler also schedules one timer
 * per enemy.
 */
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;
using ElneRo;
using UnityEngine.Networking;

using APIClass;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// Passes null as the response handler, so no field is updated and the parsed result is
    /// reachable only through the callback's own DataPack handling, like Cave_Reset and the
    /// Convert_* requests below.
    /// </summary>
    public void Cave_Buy_Reset_Count(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		// GET requests in this file send null instead of an empty parameter dictionary; the action
		// constant alone selects the endpoint.
		HttpRequestToServer(ACTION_CAVE_BUY_RESET_COUNT, null, RequestType.GET, pack, lockButton);
	}

    /// <summary>
    /// Fetches the player's current cave state; its handler both caches the result and starts
    /// per-enemy timers, so callers that need those timers must issue this request rather than only
    /// reading GetCave_Current.
    /// </summary>
    public void Cave_Current(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Cave_Current_OnReceive, callback, userData);
		HttpRequestToServer(ACTION_CAVE_CURRENT, null, RequestType.GET, pack, lockButton);
	}

	/// <summary>
	/// Runs when the Cave_Current response arrives: it replaces the cached state wholesale, then
	/// walks every enemy in the new state.
	/// </summary>
	private void Cave_Current_OnReceive(DataPack pack)
	{
		// The result is cast to Cave_Current, so JSONPopulate must return an object of the
		// requested type; the old mCave_Current is discarded, not merged.
		mCave_Current = ( Cave_Current)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Cave_Current));
        // Keys come from a dictionary, so each enemy id is visited once per response; an empty
        // enemy_list schedules nothing.
        foreach (string id in mCave_Current.enemy_list.data_Dict.Keys)
        {
            // Schedules a timer named by the enemy id with that enemy's last_fight_count, read
            // through GetData on the freshly parsed list. A second Cave_Current response repeats
            // this for every id, so the handling of an existing timer with the same id is left to
            // Utility.ScheduleTimer.
            Utility.ScheduleTimer(id, mCave_Current.enemy_list.GetData(id).last_fight_count);
        }
	}

	/// <summary>
	/// Returns the most recently stored Cave_Current object; it reflects the last parsed response,
	/// not live server state.
	/// </summary>
	public Cave_Current GetCave_Current()
	{
		return mCave_Current;
	}

    /// <summary>
    /// is_win is sent as an int rather than a bool, so callers choose the encoding (for example 1
    /// for a win, 0 for a loss) and the value is posted as given.
    /// </summary>
    public void Cave_Fight_End(int is_win, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Cave_Fight_End_OnReceive, callback, userData);
		// A new dictionary per call keeps parameters from leaking between concurrent requests;
		// keys added here must be distinct because Dictionary.Add throws on a duplicate key.
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("is_win", is_win);
		HttpRequestToServer(ACTION_CAVE_FIGHT_END, parameters, RequestType.POST, pack, lockButton);
	}

	/// <summary>
	/// Stores the fight-end response so GetCave_Fight_End can return it after the callback; each
	/// new response overwrites the previous one.
	/// </summary>
	private void Cave_Fight_End_OnReceive(DataPack pack)
	{
		mCave_Fight_End = ( Cave_Fight_End)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Cave_Fight_End));
	}

	public Cave_Fight_End GetCave_Fight_End()
	{
		return mCave_Fight_End;
	}

    /// <summary>
    /// Starts a normal cave fight with no arguments, over GET; compare Cave_Special_Fight_Start,
    /// which posts a cave_id.
    /// </summary>
    public void Cave_Fight_Start(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Cave_Fight_Start_OnReceive, callback, userData);
		HttpRequestToServer(ACTION_CAVE_FIGHT_START, null, RequestType.GET, pack, lockButton);
	}

	private void Cave_Fight_Start_OnReceive(DataPack pack)
	{
		// Like the other handlers, it keeps only the last parsed object, so two overlapping
		// fight-start requests leave whichever response was handled last.
		mCave_Fight_Start = ( Cave_Fight_Start)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Cave_Fight_Start));
	}

	public Cave_Fight_Start GetCave_Fight_Start()
	{
		return mCave_Fight_Start;
	}

    /// <summary>
    /// Sends the reset with no handler, so nothing cached in this class changes; a caller wanting
    /// fresh cave data afterwards must request Cave_Current again.
    /// </summary>
    public void Cave_Reset(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		HttpRequestToServer(ACTION_CAVE_RESET, null, RequestType.GET, pack, lockButton);
	}

    /// <summary>
    /// Unlike Cave_Fight_Start this is a POST carrying the target cave_id, and its result is cached
    /// in a separate field so the two fight-start results never overwrite each other.
    /// </summary>
    public void Cave_Special_Fight_Start(int cave_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Cave_Special_Fight_Start_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("cave_id", cave_id);
		HttpRequestToServer(ACTION_CAVE_SPECIAL_FIGHT_START, parameters, RequestType.POST, pack, lockButton);
	}

	private void Cave_Special_Fight_Start_OnReceive(DataPack pack)
	{
		mCave_Special_Fight_Start = ( Cave_Special_Fight_Start)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Cave_Special_Fight_Start));
	}

	public Cave_Special_Fight_Start GetCave_Special_Fight_Start()
	{
		return mCave_Special_Fight_Start;
	}

    /// <summary>
    /// Requests a sweep over GET with no arguments; the parsed result is kept in mCave_Sweep for
    /// GetCave_Sweep.
    /// </summary>
    public void Cave_Sweep(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Cave_Sweep_OnReceive, callback, userData);
		HttpRequestToServer(ACTION_CAVE_SWEEP, null, RequestType.GET, pack, lockButton);
	}

	private void Cave_Sweep_OnReceive(DataPack pack)
	{
		mCave_Sweep = ( Cave_Sweep)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Cave_Sweep));
	}

	public Cave_Sweep GetCave_Sweep()
	{
		return mCave_Sweep;
	}

    /// <summary>
    /// The three Convert_* requests share one shape: no parameters, GET, and no response handler,
    /// so only the callback sees the outcome.
    /// </summary>
    public void Convert_Editor_Data(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		HttpRequestToServer(ACTION_CONVERT_EDITOR_DATA, null, RequestType.GET, pack, lockButton);
	}

    public void Convert_Master_Data(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		HttpRequestToServer(ACTION_CONVERT_MASTER_DATA, null, RequestType.GET, pack, lockButton);
	}

    public void Convert_Trans_Data(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		HttpRequestToServer(ACTION_CONVERT_TRANS_DATA, null, RequestType.GET, pack, lockButton);
	}

    /// <summary>
    /// Both arguments are posted under the server's own keys, "type" and "difficult", exactly as
    /// spelled here; renaming a key changes what the server receives.
    /// </summary>
    public void Dungeon_Fight_Start(int type, int difficult, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Dungeon_Fight_Start_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("type", type);
		parameters.Add("difficult", difficult);
		// The POST carries the two-entry dictionary; lockButton is forwarded unchanged, defaulting
		// to true when the caller omits it.
		HttpRequestToServer(ACTION_DUNGEON_FIGHT_START, parameters, RequestType.POST, pack, lockButton);
	}

	private void Dungeon_Fight_Start_OnReceive(DataPack pack)
	{
		mDungeon_Fight_Start = ( Dungeon_Fight_Start)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Dungeon_Fight_Start));
	}

	public Dungeon_Fight_Start GetDungeon_Fight_Start()
	{
		return mDungeon_Fight_Start;
	}

    /// <summary>
    /// Reports a dungeon victory with a star value posted under "star"; the value is sent
    /// unchecked, so any range rule belongs to the caller or server.
    /// </summary>
    public void Dungeon_Fight_Victory(int star, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Dungeon_Fight_Victory_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("star", star);
		HttpRequestToServer(ACTION_DUNGEON_FIGHT_VICTORY, parameters, RequestType.POST, pack, lockButton);
	}

	private void Dungeon_Fight_Victory_OnReceive(DataPack pack)
	{
		// Replaces mDungeon_Fight_Victory with the parsed response; GetDungeon_Fight_Victory
		// returns this object until the next victory response.
		mDungeon_Fight_Victory = ( Dungeon_Fight_Victory)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Dungeon_Fight_Victory));
	}

	public Dungeon_Fight_Victory GetDungeon_Fight_Victory()
	{
		return mDungeon_Fight_Victory;
	}

    /// <summary>
    /// Fetches the dungeon list for one type; although it only reads data, it is sent as POST
    /// because it carries a parameter, matching every parameterized request in this file.
    /// </summary>
    public void Dungeon_List(int type, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Dungeon_List_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("type", type);
		HttpRequestToServer(ACTION_DUNGEON_LIST, parameters, RequestType.POST, pack, lockButton);
	}

	private void Dungeon_List_OnReceive(DataPack pack)
	{
		mDungeon_List = ( Dungeon_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Dungeon_List));
	}

	public Dungeon_List GetDungeon_List()
	{
		return mDungeon_List;
	}

    /// <summary>
    /// Takes the same type and difficult pair as Dungeon_Fight_Start, posted under the same keys,
    /// but stores its result in mDungeon_Sweep.
    /// </summary>
    public void Dungeon_Sweep(int type, int difficult, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Dungeon_Sweep_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("type", type);
		parameters.Add("difficult", difficult);
		HttpRequestToServer(ACTION_DUNGEON_SWEEP, parameters, RequestType.POST, pack, lockButton);
	}

	private void Dungeon_Sweep_OnReceive(DataPack pack)
	{
		mDungeon_Sweep = ( Dungeon_Sweep)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Dungeon_Sweep));
	}

	public Dungeon_Sweep GetDungeon_Sweep()
	{
		return mDungeon_Sweep;
	}

    /// <summary>
    /// Requests editor data over GET with a handler registered, so the callback fires through the
    /// same ListenPack path as the other cached requests.
    /// </summary>
    public void Editor_Data(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Editor_Data_OnReceive, callback, userData);
		HttpRequestToServer(ACTION_EDITOR_DATA, null, RequestType.GET, pack, lockButton);
	}

	private void Editor_Data_OnReceive(DataPack pack)
	{
	}

	/// <summary>
	/// Returns mEditor_Data, typed Master_Data_Sometimes rather than a type named after this
	/// request.
	/// </summary>
	public Master_Data_Sometimes GetEditor_Data()
	{
		return mEditor_Data;
	}

    /// <summary>
    /// The activity and level-reward ids are both strings and are posted under "activity_id" and
    /// "id"; the VIP variant below uses the same keys with a different action constant.
    /// </summary>
    public void Event_Activity_Lv_Receive(string activity_id, string id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Activity_Lv_Receive_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		parameters.Add("id", id);
		HttpRequestToServer(ACTION_EVENT_ACTIVITY_LV_RECEIVE, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_Activity_Lv_Receive_OnReceive(DataPack pack)
	{
		// Keeps the parsed level-reward claim for GetEvent_Activity_Lv_Receive; a later claim
		// replaces it.
		mEvent_Activity_Lv_Receive = ( Event_Activity_Lv_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Activity_Lv_Receive));
	}

	public Event_Activity_Lv_Receive GetEvent_Activity_Lv_Receive()
	{
		return mEvent_Activity_Lv_Receive;
	}

    /// <summary>
    /// Mirrors Event_Activity_Lv_Receive, but targets ACTION_EVENT_ACTIVITY_VIP_LV_RECEIVE and
    /// caches into its own field, so normal and VIP claims never overwrite each other.
    /// </summary>
    public void Event_Activity_Vip_Lv_Receive(string activity_id, string id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Activity_Vip_Lv_Receive_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		parameters.Add("id", id);
		HttpRequestToServer(ACTION_EVENT_ACTIVITY_VIP_LV_RECEIVE, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_Activity_Vip_Lv_Receive_OnReceive(DataPack pack)
	{
		mEvent_Activity_Vip_Lv_Receive = ( Event_Activity_Vip_Lv_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Activity_Vip_Lv_Receive));
	}

	public Event_Activity_Vip_Lv_Receive GetEvent_Activity_Vip_Lv_Receive()
	{
		return mEvent_Activity_Vip_Lv_Receive;
	}

    /// <summary>
    /// Posts the activity id with receive_id, a key distinct from the "id" used by the level-reward
    /// claims above.
    /// </summary>
    public void Event_Ap_Receive(string activity_id, string receive_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Ap_Receive_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		parameters.Add("receive_id", receive_id);
		HttpRequestToServer(ACTION_EVENT_AP_RECEIVE, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_Ap_Receive_OnReceive(DataPack pack)
	{
		mEvent_Ap_Receive = ( Event_Ap_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Ap_Receive));
	}

	public Event_Ap_Receive GetEvent_Ap_Receive()
	{
		return mEvent_Ap_Receive;
	}

    /// <summary>
    /// Checks activity events with no parameters; the parsed response is stored for
    /// GetEvent_Check_Activity_Event.
    /// </summary>
    public void Event_Check_Activity_Event(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Check_Activity_Event_OnReceive, callback, userData);
		HttpRequestToServer(ACTION_EVENT_CHECK_ACTIVITY_EVENT, null, RequestType.GET, pack, lockButton);
	}

	private void Event_Check_Activity_Event_OnReceive(DataPack pack)
	{
		mEvent_Check_Activity_Event = ( Event_Check_Activity_Event)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Check_Activity_Event));
	}

	public Event_Check_Activity_Event GetEvent_Check_Activity_Event()
	{
		return mEvent_Check_Activity_Event;
	}

    /// <summary>
    /// Posts the activity id but registers no handler, so nothing is stored here and the callback
    /// alone receives the result.
    /// </summary>
    public void Event_Check_Activity_Vip_Iap(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		HttpRequestToServer(ACTION_EVENT_CHECK_ACTIVITY_VIP_IAP, parameters, RequestType.POST, pack, lockButton);
	}

    /// <summary>
    /// amount is passed as a string, not a number, so any formatting is the caller's; the three
    /// keys are posted in insertion order, though the server reads them by name.
    /// </summary>
    public void Event_Continuous_Trade_Receive(string activity_id, string amount, string id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Continuous_Trade_Receive_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		parameters.Add("amount", amount);
		parameters.Add("id", id);
		HttpRequestToServer(ACTION_EVENT_CONTINUOUS_TRADE_RECEIVE, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_Continuous_Trade_Receive_OnReceive(DataPack pack)
	{
		mEvent_Continuous_Trade_Receive = ( Event_Continuous_Trade_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Continuous_Trade_Receive));
	}

	public Event_Continuous_Trade_Receive GetEvent_Continuous_Trade_Receive()
	{
		return mEvent_Continuous_Trade_Receive;
	}

    /// <summary>
    /// Reclaim and sign-in take the same activity_id and day pair, both as strings, and differ only
    /// in action constant and cache field.
    /// </summary>
    public void Event_Dau_Reclaim(string activity_id, string day, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Dau_Reclaim_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		parameters.Add("day", day);
		HttpRequestToServer(ACTION_EVENT_DAU_RECLAIM, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_Dau_Reclaim_OnReceive(DataPack pack)
	{
		mEvent_Dau_Reclaim = ( Event_Dau_Reclaim)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Dau_Reclaim));
	}

	public Event_Dau_Reclaim GetEvent_Dau_Reclaim()
	{
		return mEvent_Dau_Reclaim;
	}

    /// <summary>
    /// Posts a sign-in for one day of a daily-activity event; the day string is forwarded as given.
    /// </summary>
    public void Event_Dau_Sign_In(string activity_id, string day, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Dau_Sign_In_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		parameters.Add("day", day);
		HttpRequestToServer(ACTION_EVENT_DAU_SIGN_IN, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_Dau_Sign_In_OnReceive(DataPack pack)
	{
		mEvent_Dau_Sign_In = ( Event_Dau_Sign_In)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Dau_Sign_In));
	}

	public Event_Dau_Sign_In GetEvent_Dau_Sign_In()
	{
		return mEvent_Dau_Sign_In;
	}

    /// <summary>
    /// exchange_count is the only int in this request, sent alongside the string activity and store
    /// ids.
    /// </summary>
    public void Event_Exchange_Receive(string activity_id, string store_id, int exchange_count, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Exchange_Receive_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		parameters.Add("store_id", store_id);
		// A count of zero or a negative count is still posted; this method performs no check on
		// it.
		parameters.Add("exchange_count", exchange_count);
		HttpRequestToServer(ACTION_EVENT_EXCHANGE_RECEIVE, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_Exchange_Receive_OnReceive(DataPack pack)
	{
		mEvent_Exchange_Receive = ( Event_Exchange_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Exchange_Receive));
	}

	public Event_Exchange_Receive GetEvent_Exchange_Receive()
	{
		return mEvent_Exchange_Receive;
	}

    /// <summary>
    /// Fetches the first-reward list for one activity and caches it in mEvent_First_Reward_List.
    /// </summary>
    public void Event_First_Reward_List(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_First_Reward_List_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		HttpRequestToServer(ACTION_EVENT_FIRST_REWARD_LIST, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_First_Reward_List_OnReceive(DataPack pack)
	{
		mEvent_First_Reward_List = ( Event_First_Reward_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_First_Reward_List));
	}

	public Event_First_Reward_List GetEvent_First_Reward_List()
	{
		return mEvent_First_Reward_List;
	}

    /// <summary>
    /// Fetches first-transaction data over GET with no arguments; claiming a reward from it is done
    /// by Event_First_Transaction_Receive.
    /// </summary>
    public void Event_First_Transaction(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_First_Transaction_OnReceive, callback, userData);
		HttpRequestToServer(ACTION_EVENT_FIRST_TRANSACTION, null, RequestType.GET, pack, lockButton);
	}

	private void Event_First_Transaction_OnReceive(DataPack pack)
	{
		mEvent_First_Transaction = ( Event_First_Transaction)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_First_Transaction));
	}

	public Event_First_Transaction GetEvent_First_Transaction()
	{
		return mEvent_First_Transaction;
	}

    /// <summary>
    /// Posts the activity id and aid to claim a first-transaction reward; the result goes to a
    /// field separate from the one filled by Event_First_Transaction.
    /// </summary>
    public void Event_First_Transaction_Receive(string activity_id, string aid, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_First_Transaction_Receive_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		parameters.Add("aid", aid);
		HttpRequestToServer(ACTION_EVENT_FIRST_TRANSACTION_RECEIVE, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_First_Transaction_Receive_OnReceive(DataPack pack)
	{
		mEvent_First_Transaction_Receive = ( Event_First_Transaction_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_First_Transaction_Receive));
	}

	public Event_First_Transaction_Receive GetEvent_First_Transaction_Receive()
	{
		return mEvent_First_Transaction_Receive;
	}

    /// <summary>
    /// Fetches the activity list over GET; the parsed list stays in mEvent_Get_Activity_List until
    /// the next response replaces it.
    /// </summary>
    public void Event_Get_Activity_List(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Get_Activity_List_OnReceive, callback, userData);
		HttpRequestToServer(ACTION_EVENT_GET_ACTIVITY_LIST, null, RequestType.GET, pack, lockButton);
	}

	private void Event_Get_Activity_List_OnReceive(DataPack pack)
	{
		mEvent_Get_Activity_List = ( Event_Get_Activity_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Get_Activity_List));
	}

	public Event_Get_Activity_List GetEvent_Get_Activity_List()
	{
		return mEvent_Get_Activity_List;
	}

    /// <summary>
    /// Each per-activity list request below posts a single "activity_id" and caches its result in
    /// its own field, so fetching one list never overwrites another.
    /// </summary>
    public void Event_Get_Activity_Lv_List(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Get_Activity_Lv_List_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		HttpRequestToServer(ACTION_EVENT_GET_ACTIVITY_LV_LIST, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_Get_Activity_Lv_List_OnReceive(DataPack pack)
	{
		mEvent_Get_Activity_Lv_List = ( Event_Get_Activity_Lv_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Get_Activity_Lv_List));
	}

	public Event_Get_Activity_Lv_List GetEvent_Get_Activity_Lv_List()
	{
		return mEvent_Get_Activity_Lv_List;
	}

    /// <summary>
    /// Fetches the VIP level list for an activity; its result is kept apart from the non-VIP level
    /// list.
    /// </summary>
    public void Event_Get_Activity_Vip_Lv_List(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Get_Activity_Vip_Lv_List_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		HttpRequestToServer(ACTION_EVENT_GET_ACTIVITY_VIP_LV_LIST, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_Get_Activity_Vip_Lv_List_OnReceive(DataPack pack)
	{
		mEvent_Get_Activity_Vip_Lv_List = ( Event_Get_Activity_Vip_Lv_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Get_Activity_Vip_Lv_List));
	}

	public Event_Get_Activity_Vip_Lv_List GetEvent_Get_Activity_Vip_Lv_List()
	{
		return mEvent_Get_Activity_Vip_Lv_List;
	}

    /// <summary>
    /// Fetches the AP reward list for an activity, whose entries are claimed through
    /// Event_Ap_Receive.
    /// </summary>
    public void Event_Get_Ap_List(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Get_Ap_List_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		HttpRequestToServer(ACTION_EVENT_GET_AP_LIST, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_Get_Ap_List_OnReceive(DataPack pack)
	{
		mEvent_Get_Ap_List = ( Event_Get_Ap_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Get_Ap_List));
	}

	public Event_Get_Ap_List GetEvent_Get_Ap_List()
	{
		return mEvent_Get_Ap_List;
	}

    /// <summary>
    /// Fetches the continuous-trade list, whose entries are claimed through
    /// Event_Continuous_Trade_Receive.
    /// </summary>
    public void Event_Get_Continuous_Trade_List(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Get_Continuous_Trade_List_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		HttpRequestToServer(ACTION_EVENT_GET_CONTINUOUS_TRADE_LIST, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_Get_Continuous_Trade_List_OnReceive(DataPack pack)
	{
		mEvent_Get_Continuous_Trade_List = ( Event_Get_Continuous_Trade_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Get_Continuous_Trade_List));
	}

	public Event_Get_Continuous_Trade_List GetEvent_Get_Continuous_Trade_List()
	{
		return mEvent_Get_Continuous_Trade_List;
	}

    /// <summary>
    /// Fetches the cost-reward list for one activity and caches it in mEvent_Get_Cost_Reward_List.
    /// </summary>
    public void Event_Get_Cost_Reward_List(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Get_Cost_Reward_List_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		HttpRequestToServer(ACTION_EVENT_GET_COST_REWARD_LIST, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_Get_Cost_Reward_List_OnReceive(DataPack pack)
	{
		mEvent_Get_Cost_Reward_List = ( Event_Get_Cost_Reward_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Get_Cost_Reward_List));
	}

	public Event_Get_Cost_Reward_List GetEvent_Get_Cost_Reward_List()
	{
		return mEvent_Get_Cost_Reward_List;
	}

    /// <summary>
    /// Fetches the daily-activity reward list, whose days are claimed through Event_Dau_Sign_In or
    /// Event_Dau_Reclaim.
    /// </summary>
    public void Event_Get_Dau_Reward_List(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(Event_Get_Dau_Reward_List_OnReceive, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		HttpRequestToServer(ACTION_EVENT_GET_DAU_REWARD_LIST, parameters, RequestType.POST, pack, lockButton);
	}

	private void Event_Get_Dau_Reward_List_OnReceive(DataPack pack)
	{
		mEvent_Get_Dau_Reward_List = ( Event_Get_Dau_Reward_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof( Event_Get_Dau_Reward_List));
	}

	public Event_Get_Dau_Reward_List GetEvent_Get_Dau_Reward_List()
	{
		return mEvent_Get_Dau_Reward_List;
	}

    /// <summary>
    /// Fetches the exchange list for an activity, whose entries are redeemed through
    /// Event_Exchange_Receive.
    /// </summary>
    public void Event_Get_Exchange_List(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
	{
		// Registers OnEvent_Get_Exchange_List as the response handler, a name that does not follow
		// the Name_OnReceive pattern used everywhere else in this file.
		ListenPack pack = createListenPack(OnEvent_Get_Exchange_List, callback, userData);
		Dictionary<string, object> parameters = new Dictionary<string, object >();
		parameters.Add("activity_id", activity_id);
		HttpRequestToServer(ACTION_EVENT_GET_EXCHANGE_LIST, parameters, RequestType.POST, pack, lockButton);
	}
}
