/*
 * Wraps server endpoints for events, exploration and friends as request methods on the GameAPI
 * singleton. Each request method builds a ListenPack from an optional reply handler, the caller's
 * callback and userData. It puts its arguments into a dictionary keyed by field name and passes it
 * to HttpRequestToServer with an action constant, GET or POST, and the lockButton flag. Where a
 * handler is given, the private On method deserializes pack.apiText with
 * ApiGenerator.Instance.JSONPopulate into the matching APIClass type and stores it in a field. The
 * public Get accessor returns that field, so it reflects only the latest reply that was handled.
 * Requests made with a null handler store nothing, and their reply reaches the caller only through
 * the callback.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;

/// <summary>
/// Util function for GameApi
/// </summary>
public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// Reply handler for the exchange list. Each reply replaces the stored object, so only the
    /// latest result is kept.
    /// </summary>
    private void OnEvent_Get_Exchange_List(DataPack pack)
    {
        // JSONPopulate receives the target Type at runtime, and its result is cast back to that
        // type. A non-null result of another type would throw InvalidCastException here instead of
        // being stored.
        mEvent_Get_Exchange_List = (APIClass.Event_Get_Exchange_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Exchange_List));
    }

    /// <summary>
    /// Reads the stored field without any network call. It returns whatever the last handled
    /// exchange-list reply stored.
    /// </summary>
    public APIClass.Event_Get_Exchange_List GetEvent_Get_Exchange_List()
    {
        return mEvent_Get_Exchange_List;
    }

    /// <summary>
    /// POSTs a body with one entry. For activity_id "A1" the dictionary is {"activity_id": "A1"}.
    /// The reply is parsed by OnEvent_Get_Grand_Total_Comsume_Reward_List.
    /// </summary>
    public void Event_Get_Grand_Total_Comsume_Reward_List(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // The handler registered here is how the reply reaches the stored field. callback and
        // userData travel with it in the same listen pack.
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Get_Grand_Total_Comsume_Reward_List), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        HttpRequestToServer(ACTION_EVENT_GET_GRAND_TOTAL_COMSUME_REWARD_LIST, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Overwrites the stored consume-reward list with the parsed reply. The object from any earlier
    /// call is replaced.
    /// </summary>
    private void OnEvent_Get_Grand_Total_Comsume_Reward_List(DataPack pack)
    {
        mEvent_Get_Grand_Total_Comsume_Reward_List = (APIClass.Event_Get_Grand_Total_Comsume_Reward_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Grand_Total_Comsume_Reward_List));
    }

    /// <summary>
    /// Returns the last parsed consume-reward list, which is held in the field until the next reply
    /// replaces it.
    /// </summary>
    public APIClass.Event_Get_Grand_Total_Comsume_Reward_List GetEvent_Get_Grand_Total_Comsume_Reward_List()
    {
        return mEvent_Get_Grand_Total_Comsume_Reward_List;
    }

    /// <summary>
    /// Same shape as the consume variant but sent under a different action constant. It stores its
    /// result in its own field, so the two lists never overwrite each other.
    /// </summary>
    public void Event_Get_Grand_Total_Cost_Reward_List(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Get_Grand_Total_Cost_Reward_List), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        HttpRequestToServer(ACTION_EVENT_GET_GRAND_TOTAL_COST_REWARD_LIST, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Parses the cost-reward list reply into the type used by
    /// GetEvent_Get_Grand_Total_Cost_Reward_List.
    /// </summary>
    private void OnEvent_Get_Grand_Total_Cost_Reward_List(DataPack pack)
    {
        mEvent_Get_Grand_Total_Cost_Reward_List = (APIClass.Event_Get_Grand_Total_Cost_Reward_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Grand_Total_Cost_Reward_List));
    }

    public APIClass.Event_Get_Grand_Total_Cost_Reward_List GetEvent_Get_Grand_Total_Cost_Reward_List()
    {
        return mEvent_Get_Grand_Total_Cost_Reward_List;
    }

    /// <summary>
    /// Takes no request arguments, so the call is a GET with no body. The reply is still parsed and
    /// stored by OnEvent_Get_Iap_List.
    /// </summary>
    public void Event_Get_Iap_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Get_Iap_List), callback, userData);
        // Passing null for data is the pattern used by every argument-free request here, each of
        // them paired with RequestType.GET.
        HttpRequestToServer(ACTION_EVENT_GET_IAP_LIST, null, RequestType.GET, listen, lockButton);
    }

    /// <summary>
    /// Stores the parsed IAP list, replacing any earlier one.
    /// </summary>
    private void OnEvent_Get_Iap_List(DataPack pack)
    {
        mEvent_Get_Iap_List = (APIClass.Event_Get_Iap_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Iap_List));
    }

    public APIClass.Event_Get_Iap_List GetEvent_Get_Iap_List()
    {
        return mEvent_Get_Iap_List;
    }

    /// <summary>
    /// Argument-free GET whose reply is parsed into APIClass.Event_Get_Push_At and kept for
    /// GetEvent_Get_Push_At.
    /// </summary>
    public void Event_Get_Push_At(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Get_Push_At), callback, userData);
        HttpRequestToServer(ACTION_EVENT_GET_PUSH_AT, null, RequestType.GET, listen, lockButton);
    }

    /// <summary>
    /// Replaces the stored push-at object with the newly parsed reply.
    /// </summary>
    private void OnEvent_Get_Push_At(DataPack pack)
    {
        mEvent_Get_Push_At = (APIClass.Event_Get_Push_At)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Push_At));
    }

    public APIClass.Event_Get_Push_At GetEvent_Get_Push_At()
    {
        return mEvent_Get_Push_At;
    }

    /// <summary>
    /// POSTs the activity_id so the reply is parsed into the shop sale list of that activity. A
    /// later call for another activity overwrites the same field.
    /// </summary>
    public void Event_Get_Shop_Sale_List(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Get_Shop_Sale_List), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        HttpRequestToServer(ACTION_EVENT_GET_SHOP_SALE_LIST, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Because one field is shared across activity ids, the accessor holds only the most recently
    /// received activity's sale list.
    /// </summary>
    private void OnEvent_Get_Shop_Sale_List(DataPack pack)
    {
        mEvent_Get_Shop_Sale_List = (APIClass.Event_Get_Shop_Sale_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Shop_Sale_List));
    }

    public APIClass.Event_Get_Shop_Sale_List GetEvent_Get_Shop_Sale_List()
    {
        return mEvent_Get_Shop_Sale_List;
    }

    /// <summary>
    /// Argument-free GET for the sign-in form. The parsed result goes to the field read by
    /// GetEvent_Get_Sign_In_Form.
    /// </summary>
    public void Event_Get_Sign_In_Form(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Get_Sign_In_Form), callback, userData);
        HttpRequestToServer(ACTION_EVENT_GET_SIGN_IN_FORM, null, RequestType.GET, listen, lockButton);
    }

    private void OnEvent_Get_Sign_In_Form(DataPack pack)
    {
        // Replaces the stored sign-in form with the deserialized reply.
        mEvent_Get_Sign_In_Form = (APIClass.Event_Get_Sign_In_Form)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Sign_In_Form));
    }

    public APIClass.Event_Get_Sign_In_Form GetEvent_Get_Sign_In_Form()
    {
        return mEvent_Get_Sign_In_Form;
    }

    /// <summary>
    /// Sent as a GET with no body even though it concerns a reward. The reply is still parsed and
    /// stored by OnEvent_Get_Sign_In_Reward.
    /// </summary>
    public void Event_Get_Sign_In_Reward(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Get_Sign_In_Reward), callback, userData);
        HttpRequestToServer(ACTION_EVENT_GET_SIGN_IN_REWARD, null, RequestType.GET, listen, lockButton);
    }

    private void OnEvent_Get_Sign_In_Reward(DataPack pack)
    {
        // Stores the parsed sign-in reward result, overwriting any previous one.
        mEvent_Get_Sign_In_Reward = (APIClass.Event_Get_Sign_In_Reward)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Sign_In_Reward));
    }

    public APIClass.Event_Get_Sign_In_Reward GetEvent_Get_Sign_In_Reward()
    {
        return mEvent_Get_Sign_In_Reward;
    }

    /// <summary>
    /// POSTs activity_id for the turntable data. Like the other activity-keyed requests, results
    /// for different activities share one stored field.
    /// </summary>
    public void Event_Get_Turntable_Data(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Get_Turntable_Data), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        HttpRequestToServer(ACTION_EVENT_GET_TURNTABLE_DATA, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Replaces the stored turntable data with the parsed reply.
    /// </summary>
    private void OnEvent_Get_Turntable_Data(DataPack pack)
    {
        mEvent_Get_Turntable_Data = (APIClass.Event_Get_Turntable_Data)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Turntable_Data));
    }

    public APIClass.Event_Get_Turntable_Data GetEvent_Get_Turntable_Data()
    {
        return mEvent_Get_Turntable_Data;
    }

    /// <summary>
    /// POSTs activity_id for the turntable list, kept separately from the turntable data above.
    /// </summary>
    public void Event_Get_Turntable_List(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Get_Turntable_List), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        HttpRequestToServer(ACTION_EVENT_GET_TURNTABLE_LIST, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Parses the turntable list reply and stores it for GetEvent_Get_Turntable_List.
    /// </summary>
    private void OnEvent_Get_Turntable_List(DataPack pack)
    {
        mEvent_Get_Turntable_List = (APIClass.Event_Get_Turntable_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Get_Turntable_List));
    }

    public APIClass.Event_Get_Turntable_List GetEvent_Get_Turntable_List()
    {
        return mEvent_Get_Turntable_List;
    }

    /// <summary>
    /// Sends two keys. For activity_id "A1" and aid "7" the body is {"activity_id": "A1", "aid":
    /// "7"}.
    /// </summary>
    public void Event_Grand_Total_Comsume_Receive(string activity_id, string aid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Grand_Total_Comsume_Receive), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        // Dictionary.Add throws ArgumentException on a repeated key. Each key is added exactly
        // once, so the body is always built without error.
        data.Add("aid", aid);
        HttpRequestToServer(ACTION_EVENT_GRAND_TOTAL_COMSUME_RECEIVE, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Stores the parsed result of the consume-reward claim, replacing the previous claim result.
    /// </summary>
    private void OnEvent_Grand_Total_Comsume_Receive(DataPack pack)
    {
        mEvent_Grand_Total_Comsume_Receive = (APIClass.Event_Grand_Total_Comsume_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Grand_Total_Comsume_Receive));
    }

    public APIClass.Event_Grand_Total_Comsume_Receive GetEvent_Grand_Total_Comsume_Receive()
    {
        return mEvent_Grand_Total_Comsume_Receive;
    }

    /// <summary>
    /// Same two-key POST as the consume claim, under the cost action constant and with its own
    /// result field.
    /// </summary>
    public void Event_Grand_Total_Cost_Receive(string activity_id, string aid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Grand_Total_Cost_Receive), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        data.Add("aid", aid);
        HttpRequestToServer(ACTION_EVENT_GRAND_TOTAL_COST_RECEIVE, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Stores the parsed cost-reward claim result, overwriting the earlier one.
    /// </summary>
    private void OnEvent_Grand_Total_Cost_Receive(DataPack pack)
    {
        mEvent_Grand_Total_Cost_Receive = (APIClass.Event_Grand_Total_Cost_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Grand_Total_Cost_Receive));
    }

    public APIClass.Event_Grand_Total_Cost_Receive GetEvent_Grand_Total_Cost_Receive()
    {
        return mEvent_Grand_Total_Cost_Receive;
    }

    /// <summary>
    /// POSTs activity_id for the awards list. The reply is parsed by OnEvent_List_Of_Awards.
    /// </summary>
    public void Event_List_Of_Awards(string activity_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_List_Of_Awards), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        HttpRequestToServer(ACTION_EVENT_LIST_OF_AWARDS, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Replaces the stored awards list with the deserialized reply.
    /// </summary>
    private void OnEvent_List_Of_Awards(DataPack pack)
    {
        mEvent_List_Of_Awards = (APIClass.Event_List_Of_Awards)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_List_Of_Awards));
    }

    public APIClass.Event_List_Of_Awards GetEvent_List_Of_Awards()
    {
        return mEvent_List_Of_Awards;
    }

    /// <summary>
    /// Mixes string and int values in one object-typed dictionary. buy_count is boxed as an int, so
    /// it is passed as a number and not as text.
    /// </summary>
    public void Event_Shop_Sale_Receive(string activity_id, string store_id, int buy_count, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Shop_Sale_Receive), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        data.Add("store_id", store_id);
        // For activity_id "A1", store_id "S2" and buy_count 3, the body holds three entries: "A1",
        // "S2" and the integer 3.
        data.Add("buy_count", buy_count);
        HttpRequestToServer(ACTION_EVENT_SHOP_SALE_RECEIVE, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Stores the parsed shop purchase result, overwriting any earlier purchase result.
    /// </summary>
    private void OnEvent_Shop_Sale_Receive(DataPack pack)
    {
        mEvent_Shop_Sale_Receive = (APIClass.Event_Shop_Sale_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Shop_Sale_Receive));
    }

    public APIClass.Event_Shop_Sale_Receive GetEvent_Shop_Sale_Receive()
    {
        return mEvent_Shop_Sale_Receive;
    }

    /// <summary>
    /// Two-key POST (activity_id, aid) whose result is kept in a field separate from the
    /// grand-total claims.
    /// </summary>
    public void Event_Single_Cost_Receive(string activity_id, string aid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Single_Cost_Receive), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        data.Add("aid", aid);
        HttpRequestToServer(ACTION_EVENT_SINGLE_COST_RECEIVE, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Parses the single-cost claim reply into its own type and stores it.
    /// </summary>
    private void OnEvent_Single_Cost_Receive(DataPack pack)
    {
        mEvent_Single_Cost_Receive = (APIClass.Event_Single_Cost_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Single_Cost_Receive));
    }

    public APIClass.Event_Single_Cost_Receive GetEvent_Single_Cost_Receive()
    {
        return mEvent_Single_Cost_Receive;
    }

    /// <summary>
    /// Two-key POST to claim an entry of the turntable list. The parsed result is stored by
    /// OnEvent_Turntable_List_Receive.
    /// </summary>
    public void Event_Turntable_List_Receive(string activity_id, string aid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Turntable_List_Receive), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        data.Add("aid", aid);
        HttpRequestToServer(ACTION_EVENT_TURNTABLE_LIST_RECEIVE, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Replaces the stored turntable claim result with the newly parsed reply.
    /// </summary>
    private void OnEvent_Turntable_List_Receive(DataPack pack)
    {
        mEvent_Turntable_List_Receive = (APIClass.Event_Turntable_List_Receive)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Turntable_List_Receive));
    }

    public APIClass.Event_Turntable_List_Receive GetEvent_Turntable_List_Receive()
    {
        return mEvent_Turntable_List_Receive;
    }

    /// <summary>
    /// POSTs activity_id with the integer buy_count. For "A1" and 10 the body is {"activity_id":
    /// "A1", "buy_count": 10}.
    /// </summary>
    public void Event_Turntable_Lottery(string activity_id, int buy_count, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnEvent_Turntable_Lottery), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("activity_id", activity_id);
        data.Add("buy_count", buy_count);
        HttpRequestToServer(ACTION_EVENT_TURNTABLE_LOTTERY, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Stores the parsed lottery result, so only the outcome of the latest draw is kept.
    /// </summary>
    private void OnEvent_Turntable_Lottery(DataPack pack)
    {
        mEvent_Turntable_Lottery = (APIClass.Event_Turntable_Lottery)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Event_Turntable_Lottery));
    }

    public APIClass.Event_Turntable_Lottery GetEvent_Turntable_Lottery()
    {
        return mEvent_Turntable_Lottery;
    }

    /// <summary>
    /// Registers a null handler, so the reply is never parsed or stored here. The callback is the
    /// caller's only way to see it.
    /// </summary>
    public void Explore_Explore_Finish_Quartz(string map_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(null, callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("map_id", map_id);
        HttpRequestToServer(ACTION_EXPLORE_EXPLORE_FINISH_QUARTZ, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Unlocks by map_id with no reply handler. Nothing is cached, and no Get accessor exists for
    /// this call.
    /// </summary>
    public void Explore_Explore_Id_Unlock(string map_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(null, callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("map_id", map_id);
        HttpRequestToServer(ACTION_EXPLORE_EXPLORE_ID_UNLOCK, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// The bool useItem is boxed into the body next to map_id. For "M1" and true the body is
    /// {"map_id": "M1", "useItem": true}.
    /// </summary>
    public void Explore_Explore_Lv_Up(string map_id, bool useItem, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(null, callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("map_id", map_id);
        data.Add("useItem", useItem);
        HttpRequestToServer(ACTION_EXPLORE_EXPLORE_LV_UP, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Unlike its neighbouring explore calls, this one registers a handler, so the award reply is
    /// parsed and kept.
    /// </summary>
    public void Explore_Explore_Receive_Award(string map_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnExplore_Explore_Receive_Award), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("map_id", map_id);
        HttpRequestToServer(ACTION_EXPLORE_EXPLORE_RECEIVE_AWARD, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Stores the parsed explore award reply for GetExplore_Explore_Receive_Award, replacing any
    /// earlier one.
    /// </summary>
    private void OnExplore_Explore_Receive_Award(DataPack pack)
    {
        mExplore_Explore_Receive_Award = (APIClass.Explore_Explore_Receive_Award)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Explore_Explore_Receive_Award));
    }

    public APIClass.Explore_Explore_Receive_Award GetExplore_Explore_Receive_Award()
    {
        return mExplore_Explore_Receive_Award;
    }

    /// <summary>
    /// Sends four values. unit_list goes into the dictionary as the array reference itself, and the
    /// two ints are boxed. There is no reply handler, so the start result is not stored.
    /// </summary>
    public void Explore_Explore_Start(string map_id, int difficulty_type, string[] unit_list, int explore_timereward_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(null, callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("map_id", map_id);
        data.Add("difficulty_type", difficulty_type);
        data.Add("unit_list", unit_list);
        data.Add("explore_timereward_id", explore_timereward_id);
        HttpRequestToServer(ACTION_EXPLORE_EXPLORE_START, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Argument-free GET whose parsed explore list is kept for GetExplore_Explore_List.
    /// </summary>
    public void Explore_Get_Explore_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnExplore_Get_Explore_List), callback, userData);
        HttpRequestToServer(ACTION_EXPLORE_GET_EXPLORE_LIST, null, RequestType.GET, listen, lockButton);
    }

    /// <summary>
    /// Replaces the stored explore list with the deserialized reply.
    /// </summary>
    private void OnExplore_Get_Explore_List(DataPack pack)
    {
        mExplore_Get_Explore_List = (APIClass.Explore_Get_Explore_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Explore_Get_Explore_List));
    }

    public APIClass.Explore_Get_Explore_List GetExplore_Get_Explore_List()
    {
        return mExplore_Get_Explore_List;
    }

    /// <summary>
    /// POSTs the uid to agree to. The reply is parsed and stored by OnFriend_Agree.
    /// </summary>
    public void Friend_Agree(string uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnFriend_Agree), callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("uid", uid);
        HttpRequestToServer(ACTION_FRIEND_AGREE, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Stores the parsed reply of the single-friend agree, overwriting earlier results.
    /// </summary>
    private void OnFriend_Agree(DataPack pack)
    {
        mFriend_Agree = (APIClass.Friend_Agree)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Agree));
    }

    public APIClass.Friend_Agree GetFriend_Agree()
    {
        return mFriend_Agree;
    }

    /// <summary>
    /// Takes no uid and is sent as a GET with no body. Its result is kept apart from the
    /// single-agree result.
    /// </summary>
    public void Friend_Agree_All(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnFriend_Agree_All), callback, userData);
        HttpRequestToServer(ACTION_FRIEND_AGREE_ALL, null, RequestType.GET, listen, lockButton);
    }

    private void OnFriend_Agree_All(DataPack pack)
    {
        mFriend_Agree_All = (APIClass.Friend_Agree_All)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Agree_All));
    }

    public APIClass.Friend_Agree_All GetFriend_Agree_All()
    {
        return mFriend_Agree_All;
    }

    /// <summary>
    /// Argument-free GET for the agree list, parsed into APIClass.Friend_Agree_List.
    /// </summary>
    public void Friend_Agree_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnFriend_Agree_List), callback, userData);
        HttpRequestToServer(ACTION_FRIEND_AGREE_LIST, null, RequestType.GET, listen, lockButton);
    }

    private void OnFriend_Agree_List(DataPack pack)
    {
        mFriend_Agree_List = (APIClass.Friend_Agree_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Agree_List));
    }

    public APIClass.Friend_Agree_List GetFriend_Agree_List()
    {
        return mFriend_Agree_List;
    }

    /// <summary>
    /// POSTs a uid with a null handler, so the apply reply is only delivered to the callback and
    /// never cached.
    /// </summary>
    public void Friend_Apply(string uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(null, callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("uid", uid);
        HttpRequestToServer(ACTION_FRIEND_APPLY, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// callback defaults to null, so a caller may pass only type. The integer goes into the body
    /// boxed, and no reply is stored.
    /// </summary>
    public void Friend_Disable_New(int type, OnCallback callback = null, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(null, callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("type", type);
        HttpRequestToServer(ACTION_FRIEND_DISABLE_NEW, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Per-uid POST with no reply handler. The all-friends variant below does parse and store its
    /// reply.
    /// </summary>
    public void Friend_Giftap(string uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(null, callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("uid", uid);
        HttpRequestToServer(ACTION_FRIEND_GIFTAP, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// GET with no body. Its reply is parsed by OnFriend_Giftap_All, unlike the per-uid call.
    /// </summary>
    public void Friend_Giftap_All(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnFriend_Giftap_All), callback, userData);
        HttpRequestToServer(ACTION_FRIEND_GIFTAP_ALL, null, RequestType.GET, listen, lockButton);
    }

    private void OnFriend_Giftap_All(DataPack pack)
    {
        mFriend_Giftap_All = (APIClass.Friend_Giftap_All)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Giftap_All));
    }

    public APIClass.Friend_Giftap_All GetFriend_Giftap_All()
    {
        return mFriend_Giftap_All;
    }

    /// <summary>
    /// Can be called with no arguments at all because callback defaults to null. The reply is still
    /// stored through OnFriend_List, so GetFriend_List works without a callback.
    /// </summary>
    public void Friend_List(OnCallback callback = null, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnFriend_List), callback, userData);
        HttpRequestToServer(ACTION_FRIEND_LIST, null, RequestType.GET, listen, lockButton);
    }

    /// <summary>
    /// Replaces the stored friend list with the newly parsed reply.
    /// </summary>
    private void OnFriend_List(DataPack pack)
    {
        mFriend_List = (APIClass.Friend_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_List));
    }

    public APIClass.Friend_List GetFriend_List()
    {
        return mFriend_List;
    }

    /// <summary>
    /// Per-uid POST with a null handler, so nothing is cached. Only the all-friends variant keeps
    /// its reply.
    /// </summary>
    public void Friend_Receiveap(string uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(null, callback, userData);
        var data = new Dictionary<string, object>();
        data.Add("uid", uid);
        HttpRequestToServer(ACTION_FRIEND_RECEIVEAP, data, RequestType.POST, listen, lockButton);
    }

    /// <summary>
    /// Argument-free GET whose result is parsed and kept by OnFriend_Receiveap_All.
    /// </summary>
    public void Friend_Receiveap_All(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnFriend_Receiveap_All), callback, userData);
        HttpRequestToServer(ACTION_FRIEND_RECEIVEAP_ALL, null, RequestType.GET, listen, lockButton);
    }

    private void OnFriend_Receiveap_All(DataPack pack)
    {
        mFriend_Receiveap_All = (APIClass.Friend_Receiveap_All)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Receiveap_All));
    }

    public APIClass.Friend_Receiveap_All GetFriend_Receiveap_All()
    {
        return mFriend_Receiveap_All;
    }

    /// <summary>
    /// Like Friend_List, callback is optional, and the reply is still stored for
    /// GetFriend_Recommend_List.
    /// </summary>
    public void Friend_Recommend_List(OnCallback callback = null, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnFriend_Recommend_List), callback, userData);
        HttpRequestToServer(ACTION_FRIEND_RECOMMEND_LIST, null, RequestType.GET, listen, lockButton);
    }

    /// <summary>
    /// Overwrites the stored recommendation list with the parsed reply.
    /// </summary>
    private void OnFriend_Recommend_List(DataPack pack)
    {
        mFriend_Recommend_List = (APIClass.Friend_Recommend_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Recommend_List));
    }

    public APIClass.Friend_Recommend_List GetFriend_Recommend_List()
    {
        return mFriend_Recommend_List;
    }

    /// <summary>
    /// Refreshes recommendations with a GET. The result goes to its own field, separate from
    /// Friend_Recommend_List.
    /// </summary>
    public void Friend_Refresh_Recommend(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack listen = createListenPack(new OnReceive(OnFriend_Refresh_Recommend), callback, userData);
        HttpRequestToServer(ACTION_FRIEND_REFRESH_RECOMMEND, null, RequestType.GET, listen, lockButton);
    }

    /// <summary>
    /// Stores the parsed refresh reply, which GetFriend_Refresh_Recommend returns until the next
    /// refresh overwrites it.
    /// </summary>
    private void OnFriend_Refresh_Recommend(DataPack pack)
    {
        mFriend_Refresh_Recommend = (APIClass.Friend_Refresh_Recommend)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Refresh_Recommend));
    }

    public APIClass.Friend_Refresh_Recommend GetFriend_Refresh_Recommend()
    {
        return mFriend_Refresh_Recommend;
    }

}
