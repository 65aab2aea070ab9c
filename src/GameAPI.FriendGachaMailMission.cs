/*
 * Wraps server endpoints for friends, gacha, login, mail, master data, missions, arena lists, the
 * blacklist and player purchases as methods on the GameAPI singleton. Every request method builds
 * a ListenPack from a response handler or null, the caller's callback and userData. It may fill a
 * string-keyed form dictionary, then passes both to HttpRequestToServer with an action constant,
 * GET or POST, and the lockButton flag. Most handlers receive a DataPack and parse its apiText
 * through the ApiGenerator singleton into a typed APIClass object, stored in a field that the
 * matching Get method returns. The six Master_Data fetch handlers never assign that field: they
 * hand the raw text to GameManager and save it in ObscuredPrefs, and only the matching Load method
 * here parses text into the field. Requests built with a null handler cache nothing and report
 * only through the callback.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using ElneRo;

public sealed partial class GameAPI : ElneRo.MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// Friend_Reject
    /// 拒絕收取朋友邀請
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="uid"></param>
    /// <param name="lockButton"></param>
    public void Friend_Reject(string uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // A null handler means the response is neither parsed nor cached here, so this request has
        // no Get method and its outcome reaches the caller only through callback and userData.
        ListenPack pack = createListenPack(null, callback, userData);
        // A new dictionary per call keeps form fields from one request out of the next;
        // Dictionary.Add throws ArgumentException on a repeated key, so each field name may be
        // added only once.
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        postData.Add("uid", uid);
        // POST because uid travels as form data; lockButton and userData are forwarded exactly as
        // given, with lockButton defaulting to true.
        HttpRequestToServer(ACTION_FRIEND_REJECT, postData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// Friend_Reject_All
    /// 拒絕所有朋友邀請
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Friend_Reject_All(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // No handler and no body: the action constant alone identifies the operation, so postData
        // is null and the verb is GET.
        ListenPack pack = createListenPack(null, callback, userData);
        HttpRequestToServer(ACTION_FRIEND_REJECT_ALL, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// Friend_Remove
    /// 刪除朋友
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="uid"></param>
    /// <param name="lockButton"></param>
    public void Friend_Remove(string uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Same shape as Friend_Reject with a different action constant; nothing is cached, so the
        // caller must read what it needs inside callback.
        ListenPack pack = createListenPack(null, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        // The uid string is added as is; a null uid would still be added, because Dictionary
        // accepts null values and nothing here checks it.
        postData.Add("uid", uid);
        HttpRequestToServer(ACTION_FRIEND_REMOVE, postData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// Friend_Search
    /// 依暱稱搜尋朋友
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="nickname"></param>
    /// <param name="lockButton"></param>
    public void Friend_Search(string nickname, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Unlike the friend mutations above, search registers OnFriend_Search so the parsed result
        // can later be read through GetFriend_Search.
        ListenPack pack = createListenPack(OnFriend_Search, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        // The nickname is posted unmodified; no trimming or length check happens on this side.
        postData.Add("nickname", nickname);
        HttpRequestToServer(ACTION_FRIEND_SEARCH, postData, RequestType.POST, pack, lockButton);
    }
    /// <summary>
    /// Replaces the cached search result on every response, so GetFriend_Search reflects only the
    /// most recent response to arrive, not necessarily the most recent search sent.
    /// </summary>
    void OnFriend_Search(GameAPI.DataPack pack)
    {
        // The as cast turns a returned object of any other type into null instead of throwing, so
        // the cached value can become null after a response.
        mFriend_Search = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Friend_Search)) as APIClass.Friend_Search;
    }
    /// <summary>
    /// Returns the cached field without checking it; in this code it is assigned only by
    /// OnFriend_Search, so read it after a search has completed and check for null.
    /// </summary>
    public APIClass.Friend_Search GetFriend_Search()
    {
        return mFriend_Search;
    }

    /// <summary>
    /// Gacha_Draw
    /// 執行扭蛋抽取
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="gacha_series_id"></param>
    /// <param name="gacha_id"></param>
    /// <param name="allow_10_draw"></param>
    /// <param name="lockButton"></param>
    public void Gacha_Draw(string gacha_series_id, string gacha_id, int allow_10_draw, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // OnGacha_Draw parses the response and caches it for GetGacha_Draw.
        ListenPack pack = createListenPack(OnGacha_Draw, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        // The series id and the gacha id are sent as two separate string fields.
        postData.Add("gacha_series_id", gacha_series_id);
        postData.Add("gacha_id", gacha_id);
        // allow_10_draw is an int, not a bool, so the number passed is posted exactly as given and
        // nothing here restricts its range.
        postData.Add("allow_10_draw", allow_10_draw);
        HttpRequestToServer(ACTION_GACHA_DRAW, postData, RequestType.POST, pack, lockButton);
    }
    /// <summary>
    /// Each response overwrites mGacha_Draw, so a second draw discards the first result; read or
    /// copy it before the next draw response arrives.
    /// </summary>
    void OnGacha_Draw(GameAPI.DataPack pack)
    {
        mGacha_Draw = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Gacha_Draw)) as APIClass.Gacha_Draw;
    }
    /// <summary>
    /// Returns whatever the last draw response parsed into, or null if the cast in OnGacha_Draw
    /// failed.
    /// </summary>
    public APIClass.Gacha_Draw GetGacha_Draw()
    {
        return mGacha_Draw;
    }

    /// <summary>
    /// Gacha_List
    /// 取得扭蛋列表
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Gacha_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // GET with a null body; the list depends only on the action constant and whatever
        // HttpRequestToServer attaches.
        ListenPack pack = createListenPack(OnGacha_List, callback, userData);
        HttpRequestToServer(ACTION_GACHA_LIST, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Overwrites mGacha_List with the parsed list on each response.
    /// </summary>
    void OnGacha_List(GameAPI.DataPack pack)
    {
        mGacha_List = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Gacha_List)) as APIClass.Gacha_List;
    }
    /// <summary>
    /// Returns the last parsed gacha list for callers that run after the list request has
    /// completed.
    /// </summary>
    public APIClass.Gacha_List GetGacha_List()
    {
        return mGacha_List;
    }

    ///<summary>
    ///Login
    ///通過 platform_id，確認數據使用者身份
    ///
    ///如有資料，返回玩家資訊
    ///如無資料，新創一個玩家，返回玩家資訊
    ///</summary>
    /// <param name="server_number"></param>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Login(string server_number, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // OnLogin caches the parsed player record so GetLogin can serve it after the response.
        ListenPack pack = createListenPack(OnLogin, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        // PlatformID and Token are read from the GameAPI singleton at call time, so they must
        // already be set before Login is called or the values in place at that moment are sent.
        postData.Add("platform_id", GameAPI.Instance.PlatformID);
        postData.Add("server_number", server_number);
        postData.Add("token_9s", GameAPI.Instance.Token);
        // Falls back to the literal "0" when Utility.StringCheck rejects the Firebase token; for
        // example a token that fails the check sends token_push as "0", while one that passes is
        // sent as its own text.
        postData.Add("token_push", Utility.StringCheck(GameManager.Instance.FirebaseToken) ? GameManager.Instance.FirebaseToken : "0");
        // POST because all four fields travel as form data.
        HttpRequestToServer(ACTION_LOGIN, postData, RequestType.POST, pack, lockButton);
    }
    /// <summary>
    /// Replaces the cached login record with each response, so a second Login overwrites the first
    /// result.
    /// </summary>
    void OnLogin(GameAPI.DataPack pack)
    {
        mLogin = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Login)) as APIClass.Login;
    }
    /// <summary>
    /// Returns the last parsed login record; in this code mLogin is assigned only by OnLogin.
    /// </summary>
    public APIClass.Login GetLogin()
    {
        return mLogin;
    }

    /// <summary>
    /// Mail_Delete
    /// 刪除信件
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="mail_id"></param>
    /// <param name="lockButton"></param>
    public void Mail_Delete(int[] mail_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // mail_id is an int array, so several mails go in one request; the array object itself is
        // placed in postData and its encoding is left to HttpRequestToServer.
        ListenPack pack = createListenPack(OnMail_Delete, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        // An empty or null array is still added; nothing here checks its length.
        postData.Add("mail_id", mail_id);
        HttpRequestToServer(ACTION_MAIL_DELETE, postData, RequestType.POST, pack, lockButton);
    }
    /// <summary>
    /// Caches the parsed delete response for GetMail_Delete, replacing any earlier one.
    /// </summary>
    void OnMail_Delete(GameAPI.DataPack pack)
    {
        mMail_Delete = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mail_Delete)) as APIClass.Mail_Delete;
    }
    public APIClass.Mail_Delete GetMail_Delete()
    {
        return mMail_Delete;
    }

    /// <summary>
    /// Mail_Detail
    /// 信件詳細資料
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="mail_id"></param>
    /// <param name="lockButton"></param>
    public void Mail_Detail(int mail_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Takes a single int, unlike Mail_Delete and Mail_Receive which take arrays.
        ListenPack pack = createListenPack(OnMail_Detail, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        // The int is boxed into the object-valued dictionary and posted as one value.
        postData.Add("mail_id", mail_id);
        HttpRequestToServer(ACTION_MAIL_DETAIL, postData, RequestType.POST, pack, lockButton);
    }
    /// <summary>
    /// Caches the last detail response, so opening a second mail replaces the first mail's detail.
    /// </summary>
    void OnMail_Detail(GameAPI.DataPack pack)
    {
        mMail_Detail = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mail_Detail)) as APIClass.Mail_Detail;
    }
    public APIClass.Mail_Detail GetMail_Detail()
    {
        return mMail_Detail;
    }

    /// <summary>
    /// Mail_List
    /// 取得信件列表
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Mail_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // GET with no body; OnMail_List caches the parsed list.
        ListenPack pack = createListenPack(OnMail_List, callback, userData);
        HttpRequestToServer(ACTION_MAIL_LIST, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Overwrites mMail_List on every response.
    /// </summary>
    void OnMail_List(GameAPI.DataPack pack)
    {
        mMail_List = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mail_List)) as APIClass.Mail_List;
    }
    public APIClass.Mail_List GetMail_List()
    {
        return mMail_List;
    }

    /// <summary>
    /// Mail_Receive
    /// 接收附件
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="mail_id"></param>
    /// <param name="lockButton"></param>
    public void Mail_Receive(int[] mail_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Mirrors Mail_Delete: an int array of ids posted under mail_id, with the result parsed by
        // its own handler.
        ListenPack pack = createListenPack(OnMail_Receive, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        // As with Mail_Delete, empty or null arrays are not filtered here.
        postData.Add("mail_id", mail_id);
        HttpRequestToServer(ACTION_MAIL_RECEIVE, postData, RequestType.POST, pack, lockButton);
    }
    /// <summary>
    /// Caches the parsed receive result for GetMail_Receive.
    /// </summary>
    void OnMail_Receive(GameAPI.DataPack pack)
    {
        mMail_Receive = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mail_Receive)) as APIClass.Mail_Receive;
    }
    public APIClass.Mail_Receive GetMail_Receive()
    {
        return mMail_Receive;
    }

    /// <summary>
    /// Mail_Receiveall
    /// 接收所有附件
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Mail_Receiveall(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Receiving all attachments needs no ids, so the request is a GET with a null body.
        ListenPack pack = createListenPack(OnMail_Receiveall, callback, userData);
        HttpRequestToServer(ACTION_MAIL_RECEIVEALL, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Replaces mMail_Receiveall on each response.
    /// </summary>
    void OnMail_Receiveall(GameAPI.DataPack pack)
    {
        mMail_Receiveall = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mail_Receiveall)) as APIClass.Mail_Receiveall;
    }
    public APIClass.Mail_Receiveall GetMail_Receiveall()
    {
        return mMail_Receiveall;
    }

    /// <summary>
    /// Master_Data_Char
    /// 角色主資料表
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Master_Data_Char(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // The handler here stores raw text rather than parsing it, so after this request
        // GetMaster_Data_Char still returns whatever LoadMaster_Data_Char last produced.
        ListenPack pack = createListenPack(OnMaster_Data_Char, callback, userData);
        HttpRequestToServer(ACTION_MASTER_DATA_CHAR, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Writes the same apiText to two places: GameManager for use now, ObscuredPrefs for later
    /// runs.
    /// </summary>
    void OnMaster_Data_Char(GameAPI.DataPack pack)
    {
        // Guards both writes; when StringCheck rejects the text, neither GameManager nor the saved
        // prefs change, so a previously saved table stays in place.
        if (Utility.StringCheck(pack.apiText))
        {
            // GameManager receives the unparsed JSON string tagged with MasterType.Char.
            GameManager.Instance.SetMasterData(MasterType.Char, pack.apiText);
            // ObscuredPrefs is the Anti-Cheat Toolkit's obscured counterpart of PlayerPrefs, so
            // the text persists under CONST.MASTER_DATA_CHAR across restarts.
            ObscuredPrefs.SetString(CONST.MASTER_DATA_CHAR, pack.apiText);
        }
    }
    /// <summary>
    /// Parses text supplied by the caller into mMaster_Data_Char; this is the only assignment of
    /// that field here, so the getter returns the parsed table only after a Load call.
    /// </summary>
    public void LoadMaster_Data_Char(string apiText, ApiGenerator.OnComplete onComplete)
    {
        // onComplete is passed straight to JSONPopulate, and the field receives whatever
        // JSONPopulate returns at once, cast with as so a mismatched type stores null.
        mMaster_Data_Char = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(apiText, typeof(APIClass.Master_Data_Char), onComplete) as APIClass.Master_Data_Char;
    }
    public APIClass.Master_Data_Char GetMaster_Data_Char()
    {
        return mMaster_Data_Char;
    }

    /// <summary>
    /// Master_Data_Daily
    /// 每日資料表
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Master_Data_Daily(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Same fetch pattern as Master_Data_Char, using the daily action constant and handler.
        ListenPack pack = createListenPack(OnMaster_Data_Daily, callback, userData);
        HttpRequestToServer(ACTION_MASTER_DATA_DAILY, null, RequestType.GET, pack, lockButton);
    }
    void OnMaster_Data_Daily(GameAPI.DataPack pack)
    {
        // Empty or rejected text leaves the stored daily table untouched.
        if (Utility.StringCheck(pack.apiText))
        {
            GameManager.Instance.SetMasterData(MasterType.Daily, pack.apiText);
            // Saved under CONST.MASTER_DATA_DAILY; each table uses its own key, so tables never
            // overwrite one another.
            ObscuredPrefs.SetString(CONST.MASTER_DATA_DAILY, pack.apiText);
        }
    }
    /// <summary>
    /// Parses into mMaster_Data_Daily only when called; fetching alone does not update
    /// GetMaster_Data_Daily.
    /// </summary>
    public void LoadMaster_Data_Daily(string apiText, ApiGenerator.OnComplete onComplete)
    {
        mMaster_Data_Daily = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(apiText, typeof(APIClass.Master_Data_Daily), onComplete) as APIClass.Master_Data_Daily;
    }
    public APIClass.Master_Data_Daily GetMaster_Data_Daily()
    {
        return mMaster_Data_Daily;
    }

    /// <summary>
    /// Master_Data_Idle
    /// 部屬/探險資料表
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Master_Data_Idle(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Same fetch pattern with the idle action constant.
        ListenPack pack = createListenPack(OnMaster_Data_Idle, callback, userData);
        HttpRequestToServer(ACTION_MASTER_DATA_IDLE, null, RequestType.GET, pack, lockButton);
    }
    void OnMaster_Data_Idle(GameAPI.DataPack pack)
    {
        // Rejected text skips both the GameManager update and the saved copy.
        if (Utility.StringCheck(pack.apiText))
        {
            GameManager.Instance.SetMasterData(MasterType.Idle, pack.apiText);
            // Saved under CONST.MASTER_DATA_IDLE with MasterType.Idle passed to GameManager above.
            ObscuredPrefs.SetString(CONST.MASTER_DATA_IDLE, pack.apiText);
        }
    }
    /// <summary>
    /// Fills mMaster_Data_Idle from the given text; onComplete is forwarded unchanged.
    /// </summary>
    public void LoadMaster_Data_Idle(string apiText, ApiGenerator.OnComplete onComplete)
    {
        mMaster_Data_Idle = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(apiText, typeof(APIClass.Master_Data_Idle), onComplete) as APIClass.Master_Data_Idle;
    }
    public APIClass.Master_Data_Idle GetMaster_Data_Idle()
    {
        return mMaster_Data_Idle;
    }

    /// <summary>
    /// Master_Data_Month
    /// 每月資料表
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Master_Data_Month(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Same fetch pattern with the monthly action constant.
        ListenPack pack = createListenPack(OnMaster_Data_Month, callback, userData);
        HttpRequestToServer(ACTION_MASTER_DATA_MONTH, null, RequestType.GET, pack, lockButton);
    }
    void OnMaster_Data_Month(GameAPI.DataPack pack)
    {
        // Guard keeps an earlier monthly table when the new text fails StringCheck.
        if (Utility.StringCheck(pack.apiText))
        {
            GameManager.Instance.SetMasterData(MasterType.Month, pack.apiText);
            // Saved under CONST.MASTER_DATA_MONTH.
            ObscuredPrefs.SetString(CONST.MASTER_DATA_MONTH, pack.apiText);
        }
    }
    /// <summary>
    /// Parses into mMaster_Data_Month; read GetMaster_Data_Month only after this has run.
    /// </summary>
    public void LoadMaster_Data_Month(string apiText, ApiGenerator.OnComplete onComplete)
    {
        mMaster_Data_Month = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(apiText, typeof(APIClass.Master_Data_Month), onComplete) as APIClass.Master_Data_Month;
    }
    public APIClass.Master_Data_Month GetMaster_Data_Month()
    {
        return mMaster_Data_Month;
    }

    /// <summary>
    /// Master_Data_Seldom
    /// 偶爾執行一次
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Master_Data_Seldom(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Same fetch pattern with the seldom action constant.
        ListenPack pack = createListenPack(OnMaster_Data_Seldom, callback, userData);
        HttpRequestToServer(ACTION_MASTER_DATA_SELDOM, null, RequestType.GET, pack, lockButton);
    }
    void OnMaster_Data_Seldom(GameAPI.DataPack pack)
    {
        // Rejected text leaves the seldom table and its saved copy unchanged.
        if (Utility.StringCheck(pack.apiText))
        {
            GameManager.Instance.SetMasterData(MasterType.Seldom, pack.apiText);
            // Saved under CONST.MASTER_DATA_SELDOM, paired with MasterType.Seldom.
            ObscuredPrefs.SetString(CONST.MASTER_DATA_SELDOM, pack.apiText);
        }
    }
    /// <summary>
    /// Parses into mMaster_Data_Seldom; onComplete goes to JSONPopulate as is.
    /// </summary>
    public void LoadMaster_Data_Seldom(string apiText, ApiGenerator.OnComplete onComplete)
    {
        mMaster_Data_Seldom = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(apiText, typeof(APIClass.Master_Data_Seldom), onComplete) as APIClass.Master_Data_Seldom;
    }
    public APIClass.Master_Data_Seldom GetMaster_Data_Seldom()
    {
        return mMaster_Data_Seldom;
    }

    /// <summary>
    /// Master_Data_Sometimes
    /// 偶爾執行
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Master_Data_Sometimes(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Same fetch pattern with the sometimes action constant.
        ListenPack pack = createListenPack(OnMaster_Data_Sometimes, callback, userData);
        HttpRequestToServer(ACTION_MASTER_DATA_SOMETIMES, null, RequestType.GET, pack, lockButton);
    }
    void OnMaster_Data_Sometimes(GameAPI.DataPack pack)
    {
        // Rejected text skips both stores, as in the other five master tables.
        if (Utility.StringCheck(pack.apiText))
        {
            GameManager.Instance.SetMasterData(MasterType.Sometimes, pack.apiText);
            // Saved under CONST.MASTER_DATA_SOMETIMES, paired with MasterType.Sometimes.
            ObscuredPrefs.SetString(CONST.MASTER_DATA_SOMETIMES, pack.apiText);
        }
    }
    /// <summary>
    /// Parses into mMaster_Data_Sometimes; fetch alone never fills this field.
    /// </summary>
    public void LoadMaster_Data_Sometimes(string apiText, ApiGenerator.OnComplete onComplete)
    {
        mMaster_Data_Sometimes = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(apiText, typeof(APIClass.Master_Data_Sometimes), onComplete) as APIClass.Master_Data_Sometimes;
    }
    public APIClass.Master_Data_Sometimes GetMaster_Data_Sometimes()
    {
        return mMaster_Data_Sometimes;
    }

    /// <summary>
    /// Master_Version
    /// 取得此次 Master 版本，紀錄該次紀錄
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Master_Version(OnCallback callback = null, bool lockButton = true, object userData = null)
    {
        // callback defaults to null, so Master_Version() can be called with no arguments and still
        // caches the parsed version through OnMaster_Version.
        ListenPack pack = createListenPack(OnMaster_Version, callback, userData);
        HttpRequestToServer(ACTION_MASTER_VERSION, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Unlike the Master_Data handlers, this one parses immediately and stores nothing in prefs.
    /// </summary>
    void OnMaster_Version(GameAPI.DataPack pack)
    {
        mMaster_Version = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Master_Version)) as APIClass.Master_Version;
    }
    /// <summary>
    /// Returns the last parsed version response, or null if the cast failed.
    /// </summary>
    public APIClass.Master_Version GetMaster_Version()
    {
        return mMaster_Version;
    }

    /// <summary>
    /// Mission_Achievement_Claim_All
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Mission_Achievement_Claim_All(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // GET with no body; the claimed result is parsed and cached by its handler.
        ListenPack pack = createListenPack(OnMission_Achievement_Claim_All, callback, userData);
        HttpRequestToServer(ACTION_MISSION_ACHIEVEMENT_CLAIM_ALL, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Overwrites the cached claim-all result on each response.
    /// </summary>
    void OnMission_Achievement_Claim_All(GameAPI.DataPack pack)
    {
        mMission_Achievement_Claim_All = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mission_Achievement_Claim_All)) as APIClass.Mission_Achievement_Claim_All;
    }
    public APIClass.Mission_Achievement_Claim_All GetMission_Achievement_Claim_All()
    {
        return mMission_Achievement_Claim_All;
    }

    /// <summary>
    /// Mission_Complete
    /// 成功完成任務，取得獎勵
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="mission_id"></param>
    /// <param name="lockButton"></param>
    public void Mission_Complete(string mission_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // mission_id is a string and is posted as the only form field.
        ListenPack pack = createListenPack(OnMission_Complete, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        postData.Add("mission_id", mission_id);
        HttpRequestToServer(ACTION_MISSION_COMPLETE, postData, RequestType.POST, pack, lockButton);
    }
    /// <summary>
    /// Replaces mMission_Complete with each response, so consecutive completions keep only the
    /// latest reward data.
    /// </summary>
    void OnMission_Complete(GameAPI.DataPack pack)
    {
        mMission_Complete = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mission_Complete)) as APIClass.Mission_Complete;
    }
    public APIClass.Mission_Complete GetMission_Complete()
    {
        return mMission_Complete;
    }

    /// <summary>
    /// Mission_Daily_Claim_All
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Mission_Daily_Claim_All(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // GET with no body, same shape as the achievement claim-all request.
        ListenPack pack = createListenPack(OnMission_Daily_Claim_All, callback, userData);
        HttpRequestToServer(ACTION_MISSION_DAILY_CLAIM_ALL, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Overwrites mMission_Daily_Claim_All on each response.
    /// </summary>
    void OnMission_Daily_Claim_All(GameAPI.DataPack pack)
    {
        mMission_Daily_Claim_All = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mission_Daily_Claim_All)) as APIClass.Mission_Daily_Claim_All;
    }
    public APIClass.Mission_Daily_Claim_All GetMission_Daily_Claim_All()
    {
        return mMission_Daily_Claim_All;
    }

    /// <summary>
    /// Mission_List
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Mission_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // GET with no body; the parsed mission list is cached for GetMission_List.
        ListenPack pack = createListenPack(OnMission_List, callback, userData);
        HttpRequestToServer(ACTION_MISSION_LIST, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Replaces the cached mission list on each response.
    /// </summary>
    void OnMission_List(GameAPI.DataPack pack)
    {
        mMission_List = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Mission_List)) as APIClass.Mission_List;
    }
    public APIClass.Mission_List GetMission_List()
    {
        return mMission_List;
    }

    /// <summary>
    /// Player_Accept_Stage_Treasure
    /// 接收過關寶箱
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="box_id"></param>
    /// <param name="boxType"></param>
    /// <param name="lockButton"></param>
    public void Player_Accept_Stage_Treasure(string box_id, ENUM.TreasureBoxType boxType, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Null handler: the treasure result is not cached, so the caller reads it only in
        // callback.
        ListenPack pack = createListenPack(null, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        postData.Add("box_id", box_id);
        // The enum is cast to its underlying int before posting; a TreasureBoxType member whose
        // value is 2 sends box_type 2, so renumbering the enum changes what the server receives.
        postData.Add("box_type", (int)boxType);
        HttpRequestToServer(ACTION_PLAYER_ACCEPT_STAGE_TREASURE, postData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// Player_Achievement_Claim_All
    /// 領取所有成就獎勵
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Player_Achievement_Claim_All(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // GET with no body; OnPlayer_Achievement_Claim_All caches the parsed response.
        ListenPack pack = createListenPack(OnPlayer_Achievement_Claim_All, callback, userData);
        HttpRequestToServer(ACTION_PLAYER_ACHIEVEMENT_CLAIM_ALL, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Overwrites the cached achievement claim result on each response.
    /// </summary>
    void OnPlayer_Achievement_Claim_All(GameAPI.DataPack pack)
    {
        mPlayer_Achievement_Claim_All = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Achievement_Claim_All)) as APIClass.Player_Achievement_Claim_All;
    }
    public APIClass.Player_Achievement_Claim_All GetPlayer_Achievement_Claim_All()
    {
        return mPlayer_Achievement_Claim_All;
    }

    /// <summary>
    /// Player_Arena_Mission_List
    /// 賽中轉蛋任務列表
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Player_Arena_Mission_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // GET with no body; the arena mission list is parsed and cached.
        ListenPack pack = createListenPack(OnPlayer_Arena_Mission_List, callback, userData);
        HttpRequestToServer(ACTION_PLAYER_ARENA_MISSION_LIST, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Replaces mPlayer_Arena_Mission_List on each response.
    /// </summary>
    void OnPlayer_Arena_Mission_List(GameAPI.DataPack pack)
    {
        mPlayer_Arena_Mission_List = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Arena_Mission_List)) as APIClass.Player_Arena_Mission_List;
    }
    public APIClass.Player_Arena_Mission_List GetPlayer_Arena_Mission_List()
    {
        return mPlayer_Arena_Mission_List;
    }

    /// <summary>
    /// Player_Arena_Ranking_List
    /// 賽中轉蛋排名列表
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Player_Arena_Ranking_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // GET with no body; the ranking list is parsed and cached.
        ListenPack pack = createListenPack(OnPlayer_Arena_Ranking_List, callback, userData);
        HttpRequestToServer(ACTION_PLAYER_ARENA_RANKING_LIST, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Replaces mPlayer_Arena_Ranking_List on each response, so the getter shows the latest ranking
    /// that arrived.
    /// </summary>
    void OnPlayer_Arena_Ranking_List(GameAPI.DataPack pack)
    {
        mPlayer_Arena_Ranking_List = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Arena_Ranking_List)) as APIClass.Player_Arena_Ranking_List;
    }
    public APIClass.Player_Arena_Ranking_List GetPlayer_Arena_Ranking_List()
    {
        return mPlayer_Arena_Ranking_List;
    }

    /// <summary>
    /// Player_Blacklist
    /// 取得黑名單列表
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Player_Blacklist(OnCallback callback = null, bool lockButton = true, object userData = null)
    {
        // callback defaults to null, so the blacklist can be refreshed into the cache without a
        // listener.
        ListenPack pack = createListenPack(OnPlayer_Blacklist, callback, userData);
        HttpRequestToServer(ACTION_PLAYER_BLACKLIST, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Overwrites mPlayer_Blacklist on each response; the add and cancel calls below do not refresh
    /// it, so call Player_Blacklist again to see their effect through the getter.
    /// </summary>
    void OnPlayer_Blacklist(GameAPI.DataPack pack)
    {
        mPlayer_Blacklist = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Blacklist)) as APIClass.Player_Blacklist;
    }
    public APIClass.Player_Blacklist GetPlayer_Blacklist()
    {
        return mPlayer_Blacklist;
    }

    /// <summary>
    /// Player_Blacklist_Add
    /// 把玩家放進黑名單
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="uid"></param>
    /// <param name="lockButton"></param>
    public void Player_Blacklist_Add(string uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Null handler: nothing is cached and the cached blacklist keeps its old contents.
        ListenPack pack = createListenPack(null, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        postData.Add("uid", uid);
        HttpRequestToServer(ACTION_PLAYER_BLACKLIST_ADD, postData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// Player_Blacklist_Cancel
    /// 移除黑名單中的玩家
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="uid"></param>
    /// <param name="lockButton"></param>
    public void Player_Blacklist_Cancel(string uid, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // Same shape as Player_Blacklist_Add with the cancel action constant; uid is posted
        // unchecked.
        ListenPack pack = createListenPack(null, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        postData.Add("uid", uid);
        HttpRequestToServer(ACTION_PLAYER_BLACKLIST_CANCEL, postData, RequestType.POST, pack, lockButton);
    }

    /// <summary>
    /// Player_Buy_Ap
    /// 購買行動力(體力)
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Player_Buy_Ap(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // GET with no body; the purchase result is parsed and cached.
        ListenPack pack = createListenPack(OnPlayer_Buy_Ap, callback, userData);
        HttpRequestToServer(ACTION_PLAYER_BUY_AP, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Overwrites mPlayer_Buy_Ap on each response.
    /// </summary>
    void OnPlayer_Buy_Ap(GameAPI.DataPack pack)
    {
        mPlayer_Buy_Ap = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Buy_Ap)) as APIClass.Player_Buy_Ap;
    }
    public APIClass.Player_Buy_Ap GetPlayer_Buy_Ap()
    {
        return mPlayer_Buy_Ap;
    }

    /// <summary>
    /// Player_Buy_Gold
    /// 購買金幣
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="quantity"></param>
    /// <param name="lockButton"></param>
    public void Player_Buy_Gold(int quantity, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // The purchase response is cached by OnPlayer_Buy_Gold.
        ListenPack pack = createListenPack(OnPlayer_Buy_Gold, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        // quantity is posted as given; no range check happens here, so zero or negative values go
        // out unchanged.
        postData.Add("quantity", quantity);
        HttpRequestToServer(ACTION_PLAYER_BUY_GOLD, postData, RequestType.POST, pack, lockButton);
    }
    /// <summary>
    /// Replaces mPlayer_Buy_Gold on each response.
    /// </summary>
    void OnPlayer_Buy_Gold(GameAPI.DataPack pack)
    {
        mPlayer_Buy_Gold = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Buy_Gold)) as APIClass.Player_Buy_Gold;
    }
    public APIClass.Player_Buy_Gold GetPlayer_Buy_Gold()
    {
        return mPlayer_Buy_Gold;
    }

    /// <summary>
    /// Player_Buy_Quartz_List
    /// 取得可以購買的水晶數量
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="lockButton"></param>
    public void Player_Buy_Quartz_List(OnCallback callback, bool lockButton = true, object userData = null)
    {
        // GET with no body; the parsed list of offers is cached for GetPlayer_Buy_Quartz_List.
        ListenPack pack = createListenPack(OnPlayer_Buy_Quartz_List, callback, userData);
        HttpRequestToServer(ACTION_PLAYER_BUY_QUARTZ_LIST, null, RequestType.GET, pack, lockButton);
    }
    /// <summary>
    /// Overwrites the cached quartz list on each response.
    /// </summary>
    void OnPlayer_Buy_Quartz_List(GameAPI.DataPack pack)
    {
        mPlayer_Buy_Quartz_List = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Buy_Quartz_List)) as APIClass.Player_Buy_Quartz_List;
    }
    public APIClass.Player_Buy_Quartz_List GetPlayer_Buy_Quartz_List()
    {
        return mPlayer_Buy_Quartz_List;
    }

    /// <summary>
    /// Player_Buy_Quartz_Order
    /// 新增水晶訂單
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="id"></param>
    /// <param name="lockButton"></param>
    public void Player_Buy_Quartz_Order(string id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // id is a string and is posted as the only field.
        ListenPack pack = createListenPack(OnPlayer_Buy_Quartz_Order, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        postData.Add("id", id);
        HttpRequestToServer(ACTION_PLAYER_BUY_QUARTZ_ORDER, postData, RequestType.POST, pack, lockButton);
    }
    /// <summary>
    /// Caches the parsed order response, replacing any earlier order.
    /// </summary>
    void OnPlayer_Buy_Quartz_Order(GameAPI.DataPack pack)
    {
        mPlayer_Buy_Quartz_Order = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Buy_Quartz_Order)) as APIClass.Player_Buy_Quartz_Order;
    }
    public APIClass.Player_Buy_Quartz_Order GetPlayer_Buy_Quartz_Order()
    {
        return mPlayer_Buy_Quartz_Order;
    }

    /// <summary>
    /// Player_Buy_Quartz_Result
    /// 處理水晶訂單機制
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="gameorder"></param>
    /// <param name="lockButton"></param>
    public void Player_Buy_Quartz_Result(string gameorder, OnCallback callback, bool lockButton = true, object userData = null)
    {
        // gameorder is a string and is posted as the only field.
        ListenPack pack = createListenPack(OnPlayer_Buy_Quartz_Result, callback, userData);
        System.Collections.Generic.Dictionary<string, object> postData = new System.Collections.Generic.Dictionary<string, object>();
        postData.Add("gameorder", gameorder);
        HttpRequestToServer(ACTION_PLAYER_BUY_QUARTZ_RESULT, postData, RequestType.POST, pack, lockButton);
    }
    /// <summary>
    /// Parses the result response into mPlayer_Buy_Quartz_Result, replacing the previous value.
    /// </summary>
    void OnPlayer_Buy_Quartz_Result(GameAPI.DataPack pack)
    {
        // The as cast yields null if JSONPopulate returns another type, so the stored result can
        // be null after a response.
        mPlayer_Buy_Quartz_Result = MonoBehaviourSingleton<ElneRo.ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Player_Buy_Quartz_Result)) as APIClass.Player_Buy_Quartz_Result;
    }
}
