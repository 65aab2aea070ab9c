/*
 * Wraps story, guild (corps), system and test endpoints of the game server as methods on the
 * GameAPI singleton, and holds the platform ID and token. Each request method builds a ListenPack
 * from an optional parse handler, the caller's callback and userData. It then fills a string-keyed
 * field dictionary, or passes null for GET, and hands both to HttpRequestToServer with an endpoint
 * constant, verb and lockButton flag. Endpoints with a response model pair the request with a
 * private On... handler that parses pack.apiText through ApiGenerator.Instance.JSONPopulate into a
 * field, which the matching Get... method returns. Transfer data differs: its handler gives the
 * text to GameManager and saves it in ObscuredPrefs, and LoadTrans_Data builds the model later.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ElneRo;

public sealed partial class GameAPI :MonoBehaviourSingleton<GameAPI>
{
    #region 功能集合
    /// <summary>
    /// 關卡劇情
    /// </summary>
    void OnStory_List(DataPack pack)
    {
        // Overwrites mStory_List with the model parsed from the raw response text, so a new
        // response replaces the previous list rather than merging with it.
        mStory_List = (APIClass.Story_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Story_List));
    }

    /// <summary>
    /// Returns the cached model from the last OnStory_List parse; calling it never contacts the
    /// server.
    /// </summary>
    public APIClass.Story_List GetStory_List()
    {
        return this.mStory_List;
    }

    /// <summary>
    /// 領取劇情獎勵
    /// </summary>
    public void Story_Receive_Reward(string story_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // OnStory_Receive_Reward is registered as the parse handler so the reward response lands
        // in mStory_Receive_Reward; the caller's callback and userData travel in the same pack.
        ListenPack pack = createListenPack(OnStory_Receive_Reward, callback, userData);
        // Despite its name, this dictionary carries only this request's fields; every POST method
        // below builds one the same way.
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
        // story_id is sent as the caller's string without parsing or checks, so an empty or null
        // id reaches the request unchanged.
        LoginData.Add("story_id", story_id);
        // lockButton is forwarded untouched; every method in this region defaults it to true.
        HttpRequestToServer(ACTION_STORY_RECEIVE_REWARD, LoginData, RequestType.POST, pack, lockButton);
    }

    void OnStory_Receive_Reward(DataPack pack)
    {
        // Replaces the cached reward model wholesale with the parse of this response.
        mStory_Receive_Reward = (APIClass.Story_Receive_Reward)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Story_Receive_Reward));
    }

    /// <summary>
    /// Returns the result of the most recent reward parse, not the result of any call still in
    /// flight.
    /// </summary>
    public APIClass.Story_Receive_Reward GetStory_Receive_Reward()
    {
        return this.mStory_Receive_Reward;
    }

    /// <summary>
    /// 清空關卡進度
    /// </summary>
    public void Story_Reset(int story_type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // A null handler means no response model is stored for this endpoint, and there is no
        // matching Get method.
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // story_type is sent as an int, unlike story_id in Story_Receive_Reward, which stays a
        // string.
        LoginData.Add("story_type", story_type);
        HttpRequestToServer(ACTION_STORY_RESET, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 申請入隊
    /// </summary>
    public void System_Corps_Application(string corps_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // int.Parse converts the id before sending. A non-numeric id throws FormatException, null
        // throws ArgumentNullException, and a value outside Int32 range throws OverflowException,
        // each before any request is made. Example: "1024" is sent as the number 1024.
        LoginData.Add("corps_id", int.Parse(corps_id));
        HttpRequestToServer(ACTION_SYSTEM_CORPS_APPLICATION, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 取消申請
    /// </summary>
    public void System_Corps_Application_Cancel(string corps_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // Uses the same conversion as System_Corps_Application, so a malformed id fails with the
        // same exceptions before the cancel request is built.
        LoginData.Add("corps_id", int.Parse(corps_id));
        HttpRequestToServer(ACTION_SYSTEM_CORPS_APPLICATION_CANCEL, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 申請列表
    /// </summary>
    public void System_Corps_Application_Query(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnSystem_Corps_Application_Query, callback, userData);
        // GET with a null field dictionary, because the query takes no parameters; the handler
        // below caches the parsed application list.
        HttpRequestToServer(ACTION_SYSTEM_CORPS_APPLICATION_QUERY, null, RequestType.GET, pack, lockButton);
    }

    void OnSystem_Corps_Application_Query(DataPack pack)
    {
        // Each query response fully replaces mSystem_Corps_Application_Query.
        mSystem_Corps_Application_Query = (APIClass.System_Corps_Application_Query)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Corps_Application_Query));
    }

    public APIClass.System_Corps_Application_Query GetSystem_Corps_Application_Query()
    {
        return this.mSystem_Corps_Application_Query;
    }

    /// <summary>
    /// 審批(世代長用)
    /// </summary>
    public void System_Corps_Approved(int id, int type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // id and type are both forwarded as ints with no range check on this side.
        LoginData.Add("id", id);
        LoginData.Add("type", type);
        HttpRequestToServer(ACTION_SYSTEM_CORPS_APPROVED, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 一鍵審批
    /// </summary>
    public void System_Corps_Approved_All(int type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // Only type is sent, with no id, which is what separates this request from
        // System_Corps_Approved.
        LoginData.Add("type", type);
        HttpRequestToServer(ACTION_SYSTEM_CORPS_APPROVED_ALL, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 創建軍團
    /// </summary>
    public void System_Corps_Create(string name, string image, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // name and image go out as raw strings; no trimming, length or null check happens here.
        LoginData.Add("name", name);
        LoginData.Add("image", image);
        HttpRequestToServer(ACTION_SYSTEM_CORPS_CREATE, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 創建軍團(檢查用)
    /// </summary>
    public void System_Corps_Create_Check(string name, string image, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Builds exactly the same fields as System_Corps_Create and differs only in the endpoint
        // constant, so field changes must be made to both methods together.
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        LoginData.Add("name", name);
        LoginData.Add("image", image);
        HttpRequestToServer(ACTION_SYSTEM_CORPS_CREATE_CHECK, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 軍團更名
    /// </summary>
    public void System_Corps_Edit(string name, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // Only the new name is sent; nothing identifies the corps in the payload.
        LoginData.Add("name", name);
        HttpRequestToServer(ACTION_SYSTEM_CORPS_EDIT, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 軍團修改Icon
    /// </summary>
    public void System_Corps_Edit_Icon(string image, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // The icon string is sent without any check, the same way System_Corps_Create sends its
        // image.
        LoginData.Add("image", image);
        HttpRequestToServer(ACTION_SYSTEM_CORPS_EDIT_ICON, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 修改職位
    /// </summary>
    public void System_Corps_Edit_Position(string id, int position, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
        // position_list is sent as a map from member id to position, built fresh on each call with
        // exactly one entry. Example: id "42" and position 2 yield {"42": 2}.
        Dictionary<string, int> pairs = new Dictionary<string, int>();
   
        // Dictionary.Add throws ArgumentNullException when id is null, so the request is never
        // sent in that case.
        pairs.Add(id , position);
        LoginData.Add("position_list", pairs);
 
        HttpRequestToServer(ACTION_SYSTEM_CORPS_EDIT_POSITION, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 退出軍團
    /// </summary>
    public void System_Corps_Exit(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        // Exit is a GET with no fields, so the payload names neither the member nor the corps.
        HttpRequestToServer(ACTION_SYSTEM_CORPS_EXIT, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// 取得軍團留言訊息
    /// </summary>
    public void System_Corps_Get_Message(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // OnSystem_Corps_Get_Message is registered so the message list is cached for
        // GetSystem_Corps_Get_Message.
        ListenPack pack = createListenPack(OnSystem_Corps_Get_Message, callback, userData);
        HttpRequestToServer(ACTION_SYSTEM_CORPS_GET_MESSAGE, null, RequestType.GET, pack, lockButton);
    }

    void OnSystem_Corps_Get_Message(DataPack pack)
    {
        // Replaces the cached message model with each new response.
        mSystem_Corps_Get_Message = (APIClass.System_Corps_Get_Message)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Corps_Get_Message));
    }

    public APIClass.System_Corps_Get_Message GetSystem_Corps_Get_Message()
    {
        return this.mSystem_Corps_Get_Message;
    }

    /// <summary>
    /// 修改軍團Info
    /// </summary>
    public void System_Corps_Info_Setting(string corps_info, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // corps_info is sent as given, with no length or content check here.
        LoginData.Add("corps_info", corps_info);
        HttpRequestToServer(ACTION_SYSTEM_CORPS_INFO_SETTING, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 快速入隊
    /// </summary>
    public void System_Corps_Join_Quickly(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        // Like System_Corps_Exit, this is a parameterless GET, and no response model is cached.
        HttpRequestToServer(ACTION_SYSTEM_CORPS_JOIN_QUICKLY, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// 踢出成員
    /// </summary>
    public void System_Corps_Kick_Member(int id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // Here the member id is already an int, unlike the string ids that the application methods
        // parse.
        LoginData.Add("id", id);
        HttpRequestToServer(ACTION_SYSTEM_CORPS_KICK_MEMBER, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 軍團查詢(暫住用列表)
    /// </summary>
    public void System_Corps_Query(string query_type, string corps_name, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Uses POST with two string fields even though it only fetches data; the parsed result is
        // cached by OnSystem_Corps_Query.
        ListenPack pack = createListenPack(OnSystem_Corps_Query, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // Both strings are forwarded unchanged, including empty or null values.
        LoginData.Add("query_type", query_type);
        LoginData.Add("corps_name", corps_name);
        HttpRequestToServer(ACTION_SYSTEM_CORPS_QUERY, LoginData, RequestType.POST, pack, lockButton);
    }

    void OnSystem_Corps_Query(DataPack pack)
    {
        // Overwrites mSystem_Corps_Query, so a later search replaces the earlier result.
        mSystem_Corps_Query = (APIClass.System_Corps_Query)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Corps_Query));
    }

    public APIClass.System_Corps_Query GetSystem_Corps_Query()
    {
        return this.mSystem_Corps_Query;
    }

    /// <summary>
    /// 軍團成員查詢
    /// </summary>
    public void System_Corps_Query_Member(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Parameterless GET whose response is cached by OnSystem_Corps_Query_Member.
        ListenPack pack = createListenPack(OnSystem_Corps_Query_Member, callback, userData);
        HttpRequestToServer(ACTION_SYSTEM_CORPS_QUERY_MEMBER, null, RequestType.GET, pack, lockButton);
    }

    void OnSystem_Corps_Query_Member(DataPack pack)
    {
        // Each member query fully replaces the cached member model.
        mSystem_Corps_Query_Member = (APIClass.System_Corps_Query_Member)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Corps_Query_Member));
    }

    public APIClass.System_Corps_Query_Member GetSystem_Corps_Query_Member()
    {
        return this.mSystem_Corps_Query_Member;
    }

    /// <summary>
    /// 軍團留言
    /// </summary>
    public void System_Corps_Send_Message(string message, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // The message text is sent without trimming or length checks.
        LoginData.Add("message", message);
        HttpRequestToServer(ACTION_SYSTEM_CORPS_SEND_MESSAGE, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 設定軍團
    /// </summary>
    public void System_Corps_Setting(int corps_type, int level_limit, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // Both settings are sent together as ints, so a caller changing one must still supply the
        // current value of the other.
        LoginData.Add("corps_type", corps_type);
        LoginData.Add("level_limit", level_limit);
        HttpRequestToServer(ACTION_SYSTEM_CORPS_SETTING, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// CS回報
    /// </summary>
    public void System_Error_Report(string condition, string stack_trace, OnCallback callback = null, bool lockButton = true, object userData = null)
    {
        // callback defaults to null here, unlike the other methods, so a report can be sent
        // without a listener; that null is passed to createListenPack as-is.
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // condition and stack_trace are sent as separate raw strings.
        LoginData.Add("condition", condition);
        LoginData.Add("stack_trace", stack_trace);
        HttpRequestToServer(ACTION_SYSTEM_ERROR_REPORT, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 取得廣告
    /// </summary>
    public void System_Get_Banner(int type, string language, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Uses POST because the banner type and language are sent as fields; the response is
        // cached by OnSystem_Get_Banner.
        ListenPack pack = createListenPack(OnSystem_Get_Banner, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // type is sent as an int and language as a string, both unchecked.
        LoginData.Add("type", type);
        LoginData.Add("language", language);
        HttpRequestToServer(ACTION_SYSTEM_GET_BANNER, LoginData, RequestType.POST, pack, lockButton);
    }

    void OnSystem_Get_Banner(DataPack pack)
    {
        // Replaces the cached banner model, so banners fetched for another type or language are
        // overwritten.
        mSystem_Get_Banner = (APIClass.System_Get_Banner)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Get_Banner));
    }

    public APIClass.System_Get_Banner GetSystem_Get_Banner()
    {
        return this.mSystem_Get_Banner;
    }

    /// <summary>
    /// 取得走馬燈
    /// </summary>
    public void System_Get_Marquee(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Parameterless GET; the marquee response is cached for GetSystem_Get_Marquee.
        ListenPack pack = createListenPack(OnSystem_Get_Marquee, callback, userData);
        HttpRequestToServer(ACTION_SYSTEM_GET_MARQUEE, null, RequestType.GET, pack, lockButton);
    }

    void OnSystem_Get_Marquee(DataPack pack)
    {
        // Each marquee response overwrites the previous cached model.
        mSystem_Get_Marquee = (APIClass.System_Get_Marquee)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Get_Marquee));
    }

    public APIClass.System_Get_Marquee GetSystem_Get_Marquee()
    {
        return this.mSystem_Get_Marquee;
    }

    /// <summary>
    /// 取得現在設置
    /// </summary>
    public void System_Get_Setting(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Parameterless GET whose parsed settings are cached for GetSystem_Get_Setting.
        ListenPack pack = createListenPack(OnSystem_Get_Setting, callback, userData);
        HttpRequestToServer(ACTION_SYSTEM_GET_SETTING, null, RequestType.GET, pack, lockButton);
    }

    void OnSystem_Get_Setting(DataPack pack)
    {
        // The cached settings reflect the last fetch, not changes sent later through
        // System_Set_Setting.
        mSystem_Get_Setting = (APIClass.System_Get_Setting)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Get_Setting));
    }

    public APIClass.System_Get_Setting GetSystem_Get_Setting()
    {
        return this.mSystem_Get_Setting;
    }

    /// <summary>
    /// 領取系統獎勵
    /// </summary>
    public void System_Receive_Collectreward(string groupKey, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Registers OnSystem_Receive_Collectreward so the claim result is cached.
        ListenPack pack = createListenPack(OnSystem_Receive_Collectreward, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // The groupKey parameter is sent under the field name group_id, so the parameter name and
        // the wire name differ.
        LoginData.Add("group_id", groupKey);
        HttpRequestToServer(ACTION_SYSTEM_RECEIVE_COLLECTREWARD, LoginData, RequestType.POST, pack, lockButton);
    }

    void OnSystem_Receive_Collectreward(DataPack pack)
    {
        mSystem_Receive_Collectreward = (APIClass.System_Receive_Collectreward)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Receive_Collectreward));
    }

    public APIClass.System_Receive_Collectreward GetSystem_Receive_Collectreward()
    {
        return this.mSystem_Receive_Collectreward;
    }

    /// <summary>
    /// 領取系統獎勵
    /// </summary>
    public void System_Receive_Systemreward(string reward_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Registers OnSystem_Receive_Systemreward, which caches this claim's result separately
        // from the collect-reward result.
        ListenPack pack = createListenPack(OnSystem_Receive_Systemreward, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // reward_id is sent as the caller's string without conversion.
        LoginData.Add("reward_id", reward_id);
        HttpRequestToServer(ACTION_SYSTEM_RECEIVE_SYSTEMREWARD, LoginData, RequestType.POST, pack, lockButton);
    }

    void OnSystem_Receive_Systemreward(DataPack pack)
    {
        mSystem_Receive_Systemreward = (APIClass.System_Receive_Systemreward)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Receive_Systemreward));
    }

    public APIClass.System_Receive_Systemreward GetSystem_Receive_Systemreward()
    {
        return this.mSystem_Receive_Systemreward;
    }

    /// <summary>
    /// 變更設置
    /// </summary>
    public void System_Set_Setting(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // Values are read from GameManager at call time rather than taken as parameters, so
        // GameManager must hold the new settings before this is called.
        LoginData.Add("language", GameManager.Instance.Language);
        // The flag is sent as an int: true becomes 1 and false becomes 0.
        LoginData.Add("push_notification_on", GameManager.Instance.IsNotificationOn ? 1 : 0);
        HttpRequestToServer(ACTION_SYSTEM_SET_SETTING, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 取得狀態列表
    /// </summary>
    public void System_Spot_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Parameterless GET whose parsed list is cached by OnSystem_Spot_List.
        ListenPack pack = createListenPack(OnSystem_Spot_List, callback, userData);
        HttpRequestToServer(ACTION_SYSTEM_SPOT_LIST, null, RequestType.GET, pack, lockButton);
    }

    void OnSystem_Spot_List(DataPack pack)
    {
        mSystem_Spot_List = (APIClass.System_Spot_List)ApiGenerator.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Spot_List));
    }

    public APIClass.System_Spot_List GetSystem_Spot_List()
    {
        return this.mSystem_Spot_List;
    }

    /// <summary>
    /// 刷新狀態列表
    /// </summary>
    public void System_Spot_Set(string[] spot_list, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // The array is stored in the field dictionary as one value; it is not copied or validated
        // here.
        LoginData.Add("spot_list", spot_list);
        HttpRequestToServer(ACTION_SYSTEM_SPOT_SET, LoginData, RequestType.POST, pack, lockButton);
    }

    public void Test_Add_Point(Dictionary<string , int > itemDic, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // A null handler means nothing is cached; the caller's map is sent under point_list as one
        // field.
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        LoginData.Add("point_list", itemDic);
        HttpRequestToServer(ACTION_TEST_ADD_POINT, LoginData, RequestType.POST, pack, lockButton);
    }

    public void Test_Item(Dictionary<string, int> itemDic, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Same pattern as Test_Add_Point, with the map sent under item_list.
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        LoginData.Add("item_list", itemDic);
        HttpRequestToServer(ACTION_TEST_ITEM, LoginData, RequestType.POST, pack, lockButton);
    }

    public void Test_Quartz_Add(int point, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // A single int amount is sent under point, with no range check.
        LoginData.Add("point", point);
        HttpRequestToServer(ACTION_TEST_QUARTZ_ADD, LoginData, RequestType.POST, pack, lockButton);
    }

    public void Test_Unit_Equip_Reset(int[] unit_id_list, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        Dictionary<string, object> LoginData = new Dictionary<string, object>();
   
        // The id array is sent as one value under unit_id_list.
        LoginData.Add("unit_id_list", unit_id_list);
        HttpRequestToServer(ACTION_TEST_UNIT_EQUIP_RESET, LoginData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// 轉移資料
    /// </summary>
    public void Trans_Data(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Registers OnTrans_Data, which saves the text instead of filling mTrans_Data;
        // GetTrans_Data only changes after a LoadTrans_Data overload runs.
        ListenPack pack = createListenPack(OnTrans_Data, callback, userData);
        HttpRequestToServer(ACTION_TRANS_DATA, null, RequestType.GET, pack, lockButton);
    }

    public void LoadTrans_Data()
    {
        // Reads the copy saved by OnTrans_Data; when no copy exists, the default string.Empty is
        // passed to JSONPopulate.
        string apiText = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(CONST.TRANS_DATA, string.Empty);
        mTrans_Data = (APIClass.Trans_Data)ApiGenerator.Instance.JSONPopulate(apiText, typeof(APIClass.Trans_Data));
    }

    /// <summary>
    /// Parses a caller-supplied string instead of the saved copy, and forwards onComplete to
    /// JSONPopulate.
    /// </summary>
    public void LoadTrans_Data(string apiText, ApiGenerator.OnComplete onComplete)
    {
        mTrans_Data = (APIClass.Trans_Data)ApiGenerator.Instance.JSONPopulate(apiText, typeof(APIClass.Trans_Data), onComplete);
    }

    void OnTrans_Data(DataPack pack)
    {
        // Only text accepted by Utility.StringCheck is applied and saved, so a rejected response
        // leaves both GameManager and the saved copy unchanged.
        if (Utility.StringCheck(pack.apiText))
        {
            GameManager.Instance.SetTransData(pack.apiText);
            // Saved under CONST.TRANS_DATA, the same key that LoadTrans_Data() reads back.
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(CONST.TRANS_DATA, pack.apiText);
        }
    }

    /// <summary>
    /// Keeps its previous value after Trans_Data responses until one of the LoadTrans_Data
    /// overloads parses again.
    /// </summary>
    public APIClass.Trans_Data GetTrans_Data()
    {
        return this.mTrans_Data;
    }
    #endregion

    #region 參數

    /// <summary>
    /// Read-only view of m_PlatformID; the only writer here is SetPlatformID.
    /// </summary>
    public string PlatformID { get { return m_PlatformID; } }

    public string Token { get { return m_Token; } }

    /// <summary>
    /// Stores the id as given, with no null or format check.
    /// </summary>
    public void SetPlatformID(string id)
    {
        this.m_PlatformID = id;
    }

    /// <summary>
    /// Replaces the stored token as given, with no validation; Token returns it afterwards.
    /// </summary>
    public void SetToken(string token)
    {
        this.m_Token = token;
    }

    #endregion

}
