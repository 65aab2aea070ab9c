/*
 * Sends game API calls to a server with UnityWebRequest and hands each response to a ListenPack of
 * callbacks. A request body is serialized with MiniJSON and AES-encrypted; the response is
 * decrypted, parsed into a DataPack, and passed on. Per-API wrappers such as System_Collect_Info
 * register a handler that caches the populated result object for a matching Get method. Calls run
 * at once unless SetStart was called first. Then they are held in m_QueueInfo and m_QueueKey,
 * Execute fires them together, and their responses are delivered in call order once every one has
 * arrived. Session, version and language values set through the setters go out as headers on each
 * request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CLASS;
using CodeStage.AntiCheat.Common;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using APIClass;
public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// Registry of every ListenPack created through createListenPack, keyed by packID so
    /// GetListenPack can find a pack from its number; created lazily on the first pack.
    /// </summary>
    private Dictionary<int, ListenPack> listenPackPool = null;
	/// <summary>
	/// Next packID to hand out; starts at 0 and only goes up, so each pack gets its own key in
	/// listenPackPool.
	/// </summary>
	private int listenPackIDCount = 0;
	public OnError onError = null;
	/// <summary>
	/// Codes passed to ListenPack.callFailed: ERROR_CODE_TIME_OUT for the idle timeout in
	/// OnHttpRequestReceive and ERROR_CODE_INCORRECTFORMAT for parse failures in ParseRequest; HTTP
	/// errors report the server's responseCode instead.
	/// </summary>
	public const int ERROR_CODE_NONE = 0;
    public const int ERROR_CODE_NETWORK_NOT_REACHABLE = 100;
    public const int ERROR_CODE_TIME_OUT = 110;
    public const int ERROR_CODE_HTTP_FAILED = 120;
    public const int ERROR_CODE_INCORRECTFORMAT = 130;
    public const int ERROR_CODE_SERVER_ERROR = 500;
	public const int ERROR_CODE_NEED_UPDATE_APP = 1011;
    public NotificationDelegate onNotification = null;
	/// <summary>
	/// Sent as the ab_version header on each request; SetAssetBundleVersion changes it.
	/// </summary>
	private int assetbunde_version = 0;

    /// <summary>
    /// Number of requests deferred in the current batch, used to keep queue keys distinct;
    /// NextQueue resets it to 0 when the batch has been delivered.
    /// </summary>
    private int m_RequestCount;
    /// <summary>
    /// True while a request made with lockButton is pending; cleared when a direct response is
    /// delivered or when a queued batch is fully delivered.
    /// </summary>
    private bool m_IsQuerying;
    /// <summary>
    /// Progress from 0 to 1 of the latest direct request; queued requests report into
    /// m_ProgressDict instead.
    /// </summary>
    private float m_Progress;
    /// <summary>
    /// Set by SetStart; while true, HttpRequestToServer defers requests into the queue instead of
    /// sending them.
    /// </summary>
    private bool m_Start;
    private string m_CurrentQueueKey;
    private QueueInfo m_CurrentQueueInfo;
    /// <summary>
    /// Base server address, joined with BASE and the action name in GenerateURL.
    /// </summary>
    private string m_URL;
    public string finalurl;
    /// <summary>
    /// Replays the most recent request as a direct call; exposed through GetFinalAction alongside
    /// finalurl.
    /// </summary>
    private UnityAction m_finalAction;

    /// <summary>
    /// Last parsed response of each API, one field per call, filled by the matching On... handler
    /// and returned by its Get method.
    /// </summary>
    private APIClass.System_Collect_Info mSystem_Collect_Info;
    private APIClass.Ab_Version mAb_Version;
    private Cave_Current mCave_Current;
    private Cave_Fight_End mCave_Fight_End;
    private Cave_Fight_Start mCave_Fight_Start;
    private Cave_Special_Fight_Start mCave_Special_Fight_Start;
    private Cave_Sweep mCave_Sweep;
    private Dungeon_Fight_Start mDungeon_Fight_Start;
    private Dungeon_Fight_Victory mDungeon_Fight_Victory;
    private Dungeon_List mDungeon_List;
    private Dungeon_Sweep mDungeon_Sweep;
    private Master_Data_Sometimes mEditor_Data;
    private Event_Activity_Lv_Receive mEvent_Activity_Lv_Receive;
    private Event_Activity_Vip_Lv_Receive mEvent_Activity_Vip_Lv_Receive;
    private Event_Ap_Receive mEvent_Ap_Receive;
    private Event_Check_Activity_Event mEvent_Check_Activity_Event;
    private Event_Continuous_Trade_Receive mEvent_Continuous_Trade_Receive;
    private Event_Dau_Reclaim mEvent_Dau_Reclaim;
    private Event_Dau_Sign_In mEvent_Dau_Sign_In;
    private Event_Exchange_Receive mEvent_Exchange_Receive;
    private Event_First_Reward_List mEvent_First_Reward_List;
    private Event_First_Transaction mEvent_First_Transaction;
    private Event_First_Transaction_Receive mEvent_First_Transaction_Receive;
    private Event_Get_Activity_List mEvent_Get_Activity_List;
    private Event_Get_Activity_Lv_List mEvent_Get_Activity_Lv_List;
    private Event_Get_Activity_Vip_Lv_List mEvent_Get_Activity_Vip_Lv_List;
    private Event_Get_Ap_List mEvent_Get_Ap_List;
    private Event_Get_Continuous_Trade_List mEvent_Get_Continuous_Trade_List;
    private Event_Get_Cost_Reward_List mEvent_Get_Cost_Reward_List;
    private Event_Get_Dau_Reward_List mEvent_Get_Dau_Reward_List;
    private Event_Get_Exchange_List mEvent_Get_Exchange_List;
    private Event_Get_Grand_Total_Comsume_Reward_List mEvent_Get_Grand_Total_Comsume_Reward_List;
    private Event_Get_Grand_Total_Cost_Reward_List mEvent_Get_Grand_Total_Cost_Reward_List;
    private Event_Get_Iap_List mEvent_Get_Iap_List;
    private Event_Get_Push_At mEvent_Get_Push_At;
    private Event_Get_Shop_Sale_List mEvent_Get_Shop_Sale_List;
    private Event_Get_Sign_In_Form mEvent_Get_Sign_In_Form;
    private Event_Get_Sign_In_Reward mEvent_Get_Sign_In_Reward;
    private Event_Get_Turntable_Data mEvent_Get_Turntable_Data;
    private Event_Get_Turntable_List mEvent_Get_Turntable_List;
    private Event_Grand_Total_Comsume_Receive mEvent_Grand_Total_Comsume_Receive;
    private Event_Grand_Total_Cost_Receive mEvent_Grand_Total_Cost_Receive;
    private Event_List_Of_Awards mEvent_List_Of_Awards;
    private Event_Shop_Sale_Receive mEvent_Shop_Sale_Receive;
    private Event_Single_Cost_Receive mEvent_Single_Cost_Receive;
    private Event_Turntable_List_Receive mEvent_Turntable_List_Receive;
    private Event_Turntable_Lottery mEvent_Turntable_Lottery;
    private Explore_Explore_Receive_Award mExplore_Explore_Receive_Award;
    private Explore_Get_Explore_List mExplore_Get_Explore_List;
    private Friend_Agree mFriend_Agree;
    private Friend_Agree_All mFriend_Agree_All;
    private Friend_Agree_List mFriend_Agree_List;
    private Friend_Giftap_All mFriend_Giftap_All;
    private Friend_List mFriend_List;
    private Friend_Receiveap_All mFriend_Receiveap_All;
    private Friend_Recommend_List mFriend_Recommend_List;
    private Friend_Refresh_Recommend mFriend_Refresh_Recommend;
    private Friend_Search mFriend_Search;
    private Gacha_Draw mGacha_Draw;
    private Gacha_List mGacha_List;
    private Login mLogin;
    private Mail_Delete mMail_Delete;
    private Mail_Detail mMail_Detail;
    private Mail_List mMail_List;
    private Mail_Receive mMail_Receive;
    private Mail_Receiveall mMail_Receiveall;
    private Master_Data_Char mMaster_Data_Char;
    private Master_Data_Daily mMaster_Data_Daily;
    private Master_Data_Idle mMaster_Data_Idle;
    private Master_Data_Month mMaster_Data_Month;
    private Master_Data_Seldom mMaster_Data_Seldom;
    private Master_Data_Sometimes mMaster_Data_Sometimes;
    private Master_Version mMaster_Version;
    private Mission_Achievement_Claim_All mMission_Achievement_Claim_All;
    private Mission_Complete mMission_Complete;
    private Mission_Daily_Claim_All mMission_Daily_Claim_All;
    private Mission_List mMission_List;
    private Player_Achievement_Claim_All mPlayer_Achievement_Claim_All;
    private Player_Arena_Mission_List mPlayer_Arena_Mission_List;
    private Player_Arena_Ranking_List mPlayer_Arena_Ranking_List;
    private Player_Blacklist mPlayer_Blacklist;
    private Player_Buy_Ap mPlayer_Buy_Ap;
    private Player_Buy_Gold mPlayer_Buy_Gold;
    private Player_Buy_Quartz_List mPlayer_Buy_Quartz_List;
    private Player_Buy_Quartz_Order mPlayer_Buy_Quartz_Order;
    private Player_Buy_Quartz_Result mPlayer_Buy_Quartz_Result;
    private Player_Chatroom_Ban mPlayer_Chatroom_Ban;
    private Player_Daily_Claim_All mPlayer_Daily_Claim_All;
    private Player_Enter_Stage mPlayer_Enter_Stage;
    private Player_Event_Stage mPlayer_Event_Stage;
    private Player_Get_Lng_List mPlayer_Get_Lng_List;
    private Player_Get_Soul_List mPlayer_Get_Soul_List;
    private Player_Guardian mPlayer_Guardian;
    private Player_Guardian_One_Key_Lv_Up mPlayer_Guardian_One_Key_Lv_Up;
    private Player_Item mPlayer_Item;
    private Player_Item_Use mPlayer_Item_Use;
    private Player_Me mPlayer_Me;
    private Player_Party mPlayer_Party;
    private Player_Practice_Query mPlayer_Practice_Query;
    private Player_Query_Buy_Ap mPlayer_Query_Buy_Ap;
    private Player_Query_Buy_Gold mPlayer_Query_Buy_Gold;
    private Player_Query_Fate mPlayer_Query_Fate;
    private Player_Query_Quartz mPlayer_Query_Quartz;
    private Player_Query_Vip_Pack mPlayer_Query_Vip_Pack;
    private Player_Ranking_List mPlayer_Ranking_List;
    private Player_Ranking_Realtime_Challengebuy mPlayer_Ranking_Realtime_Challengebuy;
    private Player_Ranking_Realtime_Challengeresult mPlayer_Ranking_Realtime_Challengeresult;
    private Player_Ranking_Realtime_Challengetarget mPlayer_Ranking_Realtime_Challengetarget;
    private Player_Ranking_Realtime_Dojo mPlayer_Ranking_Realtime_Dojo;
    private Player_Ranking_Realtime_List mPlayer_Ranking_Realtime_List;
    private Player_Refresh_Ranking_Realtime_List mPlayer_Refresh_Ranking_Realtime_List;
    private Player_Shop_Info mPlayer_Refresh_Shop;
    private Player_Shop_Info mPlayer_Shop_Info;
    private Player_Stage mPlayer_Stage;
    private Player_Stage_Charge_Sweep_Count mPlayer_Stage_Charge_Sweep_Count;
    private Player_Stage_Support mPlayer_Stage_Support;
    private Player_Stage_Sweep mPlayer_Stage_Sweep;
    private Player_Stage_Treasure_Info mPlayer_Stage_Treasure_Info;
    private Player_Stage_Victory mPlayer_Stage_Victory;
    private Player_Unit mPlayer_Unit;
    private Player_Unit_Intimacy_Batch_Up mPlayer_Unit_Intimacy_Batch_Up;
    private Player_Unit_Intimacy_Up mPlayer_Unit_Intimacy_Up;
    private Player_User_Info mPlayer_User_Info;
    private Player_User_Teaminfo mPlayer_User_Teaminfo;
    private Player_Vip_Status mPlayer_Vip_Status;
    private Server_List mServer_List;
    private Story_List mStory_List;
    private Story_Receive_Reward mStory_Receive_Reward;
    private System_Corps_Application_Query mSystem_Corps_Application_Query;
    private System_Corps_Get_Message mSystem_Corps_Get_Message;
    private System_Corps_Query mSystem_Corps_Query;
    private System_Corps_Query_Member mSystem_Corps_Query_Member;
    private System_Get_Banner mSystem_Get_Banner;
    private System_Get_Marquee mSystem_Get_Marquee;
    private System_Get_Setting mSystem_Get_Setting;
    private System_Receive_Collectreward mSystem_Receive_Collectreward;
    private System_Receive_Systemreward mSystem_Receive_Systemreward;
    private System_Spot_List mSystem_Spot_List;
    private Trans_Data mTrans_Data;
    private string m_PlatformID;
    private string m_Token;

    public const string MASTER_VERSION_CHAR = "1536916681";
    public const string MASTER_VERSION_DAILY = "1536916596";
    public const string MASTER_VERSION_IDLE = "1536916756";
    public const string MASTER_VERSION_MONTH = "1536916646";
    public const string MASTER_VERSION_SELDOM = "1536916781";
    public const string MASTER_VERSION_SOMETIMES = "1536918377";
    public const string TRANS_VERSION = "1536935436";

    private string token_9s = "123";
    /// <summary>
    /// Sent as the session_key header; empty until SetSession is called.
    /// </summary>
    private string session_Key = string.Empty;
    private string master_Version = string.Empty;
	private string trans_Version = string.Empty;
    /// <summary>
    /// Per-table master data versions, sent as headers; SetVersion chooses which one to update.
    /// </summary>
    private string m_MasterVersionSometimes = string.Empty;
    private string m_MasterVersionMonth = string.Empty;
    private string m_MasterVersionIdle = string.Empty;
    private string m_MasterVersionDaily = string.Empty;
    private string m_MasterVersionChar = string.Empty;
    private string m_MasterVersionSeldom = string.Empty;
    /// <summary>
    /// Sent as the language header on every request.
    /// </summary>
    private string language = "zh-TW";

    /// <summary>
    /// Keys of deferred requests in the order they were made; NextQueue delivers responses in this
    /// order.
    /// </summary>
    private Queue<string> m_QueueKey = new Queue<string>();
    /// <summary>
    /// Progress per queued request, keyed like m_QueueKey; Progress averages these values.
    /// </summary>
    private Dictionary<string, float> m_ProgressDict = new Dictionary<string, float>();
    /// <summary>
    /// Response handlers of queued requests that have finished, keyed by queue key and waiting for
    /// NextQueue to run them in order.
    /// </summary>
    private Dictionary<string, UnityAction> m_QueueDict = new Dictionary<string, UnityAction>();
    /// <summary>
    /// Deferred request starters; NextActionQueue dequeues and invokes each one.
    /// </summary>
    private Queue<QueueInfo> m_QueueInfo = new Queue<QueueInfo>();

    public readonly ObscuredString PUBLICKEY = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAkEhXSYz7m/2OOJuKAicMMj7LhqxSUhPAIOWrnJ52JRw4zYWnHAzMq1IrF/L/2yBti1hwWnExkF1MSzAdabZzM++oE9I8VKNJNvNXdGW+21vAcOF0LabicXoDrONUY5I0B/tH6mqI29ZA4ECUO9nL4lVkeQ1QXD2LDYgwCtcQ/V09dgvJfrGiBmOFQBWm4kdO/yg7uz2jV40hJOPbNxfhpdR5uN064sQsw+H3395XE3RFhjbaLTDRyC2uIK0NPIO68xYkWa0lFLM+zUZVAt2wKRcw/LgXuIY3xbDqrYqCzSprrnwu+wzqovvvL6y0JjZU2R6Vf7W+ykDtRAdzSYMkRQIDAQAB";

    /// <summary>
    /// Only one handler is kept: a later call replaces the earlier one. HttpRequestToServer logs a
    /// reminder whenever none is set.
    /// </summary>
    public void RegisterErrorMessage(OnError action)
    {
        onError = action;
    }

    /// <summary>
    /// Convenience overload with no userData.
    /// </summary>
    public ListenPack createListenPack(OnReceive receiveback, OnCallback callback)
    {
        return createListenPack(receiveback, callback, null);
    }

    /// <summary>
    /// Builds a pack that bundles the internal receiveback handler with the caller's callback,
    /// gives it the next ID, and records it in the singleton's pool. The pool and counter are read
    /// through Instance, so the state lives on the singleton whichever object makes the call.
    /// </summary>
    public ListenPack createListenPack(OnReceive receiveback, OnCallback callback, object userData)
    {
        ListenPack pack = new ListenPack();
        pack.packID = Instance.listenPackIDCount;
        Instance.listenPackIDCount++;
        pack.receiveback = receiveback;
        pack.callback = callback;
        pack.userData = userData;
        if (Instance.listenPackPool == null)
        {
            Instance.listenPackPool = new Dictionary<int, ListenPack>();
        }
        Instance.listenPackPool.Add(pack.packID, pack);
        return pack;
    }

    /// <summary>
    /// Returns null when no pack has been created yet or the ID is not in the pool.
    /// </summary>
    public ListenPack GetListenPack(int packID)
    {
        if (Instance.listenPackPool == null || !Instance.listenPackPool.ContainsKey(packID))
        {
            return null;
        }
        return Instance.listenPackPool[packID];
    }

    public bool IsQuerying
    {
        get { return m_IsQuerying; }
    }

    public int RequestCount
    {
        get { return m_RequestCount; }
    }

    /// <summary>
    /// Average of the queued requests' progress values. For example, two entries at 0.5 and 1.0
    /// give 0.75.
    /// </summary>
    public float Progress
    {
        get { return m_ProgressDict.Sum(x => x.Value) / m_ProgressDict.Count; }
    }

    public float SingleProgress
    {
        get { return m_Progress / 1f; }
    }

    public int Device
    {
        get { return device; }
    }

    /// <summary>
    /// 0 on an iPhone player and 1 on any other platform; sent as the device header.
    /// </summary>
    private int device
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? 0 : 1; }
    }

    /// <summary>
    /// Takes the server address from GameSettings and keeps this object alive across scene loads,
    /// so pending coroutines and the queue survive scene changes.
    /// </summary>
    protected override void OnAwake()
    {
        SetURL(GameSettings.Instance.URL);
        DontDestroyOnLoad(gameObject);
    }

    public void SetURL(string url)
    {
        m_URL = url;
    }

    /// <summary>
    /// Drops every deferred request and any finished response still waiting, and leaves batch mode.
    /// m_RequestCount and m_IsQuerying are left as they are.
    /// </summary>
    public void Clear()
    {
        m_CurrentQueueInfo = null;
        m_QueueInfo.Clear();
        m_ProgressDict.Clear();
        m_QueueDict.Clear();
        m_QueueKey.Clear();
        m_CurrentQueueKey = string.Empty;
        m_Start = false;
    }

    /// <summary>
    /// Starts batch mode: API calls made after this are deferred until Execute.
    /// </summary>
    public void SetStart()
    {
        m_Start = true;
    }

    /// <summary>
    /// Leaves batch mode first, so requests made from callbacks are sent directly, then starts
    /// every deferred request.
    /// </summary>
    public void Execute()
    {
        m_Start = false;
        NextActionQueue();
    }

    public UnityAction GetFinalAction
    {
        get { return m_finalAction; }
    }

    /// <summary>
    /// Locks only if nothing is locked yet. A request made with lockButton false therefore never
    /// clears a lock set by an earlier request.
    /// </summary>
    private void HttpRequestToServer(string action, Dictionary<string, object> data, RequestType type, ListenPack pack, bool lockButton)
    {
        if (!m_IsQuerying)
        {
            m_IsQuerying = lockButton;
        }
        if (onError == null)
        {
            Utility.DebugLog("OnError delegate is null, Please remember to register it with === RegisterErrorMessage(OnError action) ===");
        }
        // A null or empty data dictionary gives an empty body, which is neither logged nor
        // encrypted.
        string msg = data != null && data.Count > 0 ? MiniJSON.Json.Serialize(data) : string.Empty;
        Utility.DebugLog("<color=orange>Calling API : </color>" + action);
        if (!string.IsNullOrEmpty(msg))
        {
            Utility.DebugLog("msg : " + msg);
            // The JSON becomes Base64 ciphertext. It is only sent as the body of a POST; a GET
            // carries no body.
            msg = AESEncrypt(msg, (string)KEY, (string)IV);
        }
        string url = GenerateURL(action);
        Utility.DebugLog("url : " + url);
        // The UTC timestamp, plus a counter for queued calls, builds the key that links a queued
        // request to its progress and response entries.
        string timestamp = Utility.GetUtcTimestamp().ToString();
        if (m_Start)
        {
            // The counter keeps keys distinct when the same action is queued twice within one
            // timestamp. For example, two calls at timestamp T get keys ending in T_1 and T_2.
            m_RequestCount++;
            timestamp += "_" + m_RequestCount;
            // This key must equal targetApi + "_" + timestamp as rebuilt in OnHttpRequestReceive,
            // or NextQueue would not find the stored response.
            SetQueue(action + "_" + timestamp);
            SetActionQueue(() => StartCoroutine(OnHttpRequestReceive(url, msg, type, pack, action, timestamp, true)));
            finalurl = url;
            // The replay action is stored as a direct, non-queued call even in batch mode.
            m_finalAction = () => StartCoroutine(OnHttpRequestReceive(url, msg, type, pack, action, timestamp, false));
        }
        else
        {
            StartCoroutine(OnHttpRequestReceive(url, msg, type, pack, action, timestamp, false));
            finalurl = url;
            m_finalAction = () => StartCoroutine(OnHttpRequestReceive(url, msg, type, pack, action, timestamp, false));
        }
    }

    /// <summary>
    /// Sends one request and waits for it to finish, with an idle timeout. A direct request
    /// delivers its response at once; a queued request stores the response for NextQueue. Headers
    /// are read when the coroutine starts, so queued requests carry the session and version values
    /// current at Execute, not at the time of the call.
    /// </summary>
    private IEnumerator OnHttpRequestReceive(string url, string data, RequestType type, ListenPack pack, string targetApi, string timestamp, bool isQueue = false)
    {
        UnityWebRequest request = type == RequestType.POST ? new UnityWebRequest(url, "POST") : UnityWebRequest.Get(url);
        if (type == RequestType.POST)
        {
            // The body is the UTF-8 bytes of the Base64 ciphertext built in HttpRequestToServer.
            byte[] body = new UTF8Encoding().GetBytes(data);
            request.uploadHandler = new UploadHandlerRaw(body);
        }
        string queueKey = targetApi + "_" + timestamp;
        if (isQueue)
        {
            m_ProgressDict[queueKey] = 0f;
        }
        else
        {
            m_Progress = 0f;
        }
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("app_version", APPVERSION);
        request.SetRequestHeader("session_key", session_Key);
        request.SetRequestHeader("master_version_sometimes", m_MasterVersionSometimes);
        request.SetRequestHeader("master_version_month", m_MasterVersionMonth);
        request.SetRequestHeader("master_version_idle", m_MasterVersionIdle);
        request.SetRequestHeader("master_version_daily", m_MasterVersionDaily);
        request.SetRequestHeader("master_version_char", m_MasterVersionChar);
        request.SetRequestHeader("master_version_seldom", m_MasterVersionSeldom);
        request.SetRequestHeader("trans_version", trans_Version);
        request.SetRequestHeader("device", device.ToString());
        request.SetRequestHeader("language", language);
        request.SetRequestHeader("ab_version", assetbunde_version.ToString());
        // UnityWebRequest's own timeout, in seconds. If it fires, request.error is set and the
        // loop below ends through the error branch.
        request.timeout = TIME_OUT;

        UnityWebRequestAsyncOperation asyncOp = request.SendWebRequest();
        float duration = 0f;
        float progress = asyncOp.progress > 0f ? asyncOp.progress : 0f;
        // Waits frame by frame until the request is done, an error appears, or TIME_OUT seconds
        // pass with no progress. A TIME_OUT of 0 or less disables the idle check.
        while (!asyncOp.isDone && (TIME_OUT <= 0 || duration < TIME_OUT) && string.IsNullOrEmpty(request.error))
        {
            duration += Time.deltaTime;
            if (asyncOp.progress > progress)
            {
                // Any increase in progress restarts the idle clock. For example, with TIME_OUT 10,
                // a transfer that keeps advancing never times out here, but one stuck at 0.5 for
                // 10 seconds of frame time does.
                duration = 0f;
                if (asyncOp.progress > 0f)
                {
                    progress = asyncOp.progress;
                }
            }
            if (isQueue)
            {
                m_ProgressDict[queueKey] = progress;
            }
            else
            {
                m_Progress = progress;
            }
            yield return null;
        }

        // Builds the delivery step as a closure so a queued request can hold it until earlier
        // requests have been delivered. duration and request are captured, so the checks use their
        // final values.
        UnityAction responseAction = () =>
        {
            // The timeout check comes first, so a stalled transfer reports ERROR_CODE_TIME_OUT
            // even if the request also has an error.
            if (TIME_OUT > 0 && duration >= TIME_OUT)
            {
                pack.callFailed(ERROR_CODE_TIME_OUT, "Timeout");
            }
            else if (!string.IsNullOrEmpty(request.error))
            {
                Utility.DebugLog("<color=aqua>Response(" + targetApi + "): </color>");
                Utility.DebugLog("<color=red>HttpErrorCode</color> : " + request.responseCode);
                Utility.DebugLog("Error : " + request.error);
                pack.callFailed((int)request.responseCode, request.error);
            }
            else
            {
                // A body that fails to decrypt comes back empty, and ParseRequest then reports
                // ERROR_CODE_INCORRECTFORMAT.
                string response = AESDecrypt(request.downloadHandler.text);
                Utility.DebugLog("<color=aqua>Response(" + targetApi + "): </color>" + response);
                ParseRequest(response, pack);
            }
        };

        if (isQueue)
        {
            // Marks this request complete for Progress. Storing the response is what CheckQueue
            // counts toward releasing the batch.
            m_ProgressDict[queueKey] = 1f;
            if (!m_QueueDict.ContainsKey(queueKey))
            {
                m_QueueDict.Add(queueKey, responseAction);
            }
        }
        else
        {
            // A direct response is delivered immediately, then all progress state and the button
            // lock are reset.
            responseAction.Invoke();
            m_ProgressDict.Clear();
            m_Progress = 0f;
            m_IsQuerying = false;
        }
    }

    /// <summary>
    /// Turns decrypted text into a DataPack for the pack. Empty text, non-JSON, a non-object value,
    /// and a missing status field all end in callFailed with ERROR_CODE_INCORRECTFORMAT. Otherwise
    /// callAction receives the result.
    /// </summary>
    private void ParseRequest(string jsonStr, ListenPack pack)
    {
        Dictionary<string, object> result = new Dictionary<string, object>();
        try
        {
            result = (Dictionary<string, object>)MiniJSON.Json.Deserialize(jsonStr);
            if (string.IsNullOrEmpty(jsonStr) || result == null)
            {
                string emptyMessage = "Json parse failed, the data is empty";
                Utility.DebugLog(emptyMessage);
                pack.callFailed(ERROR_CODE_INCORRECTFORMAT, emptyMessage);
                return;
            }
        }
        catch (Exception e)
        {
            string exceptionMessage = "Json parse failed, Exception : " + e;
            Utility.DebugLog(exceptionMessage);
            pack.callFailed(ERROR_CODE_INCORRECTFORMAT, exceptionMessage);
            return;
        }
        if (!result.ContainsKey(KEY_STATUS))
        {
            string formatMessage = "Json parse failed, the data format is incorrect";
            Utility.DebugLog(formatMessage);
            pack.callFailed(ERROR_CODE_INCORRECTFORMAT, formatMessage);
            return;
        }
        // The notification hook sees the raw JSON of every well-formed response before the pack's
        // own handling.
        if (onNotification != null)
        {
            onNotification.Invoke(jsonStr);
        }
        DataPack dataPack = new DataPack();
        dataPack.httpResult = true;
        // httpResult records that the transport succeeded. apiResult is true only when the status
        // field equals 200, and the status itself is also kept as errorCode.
        dataPack.apiResult = Utility.LoadInt(result[KEY_STATUS], 0) == 200;
        dataPack.errorCode = Utility.LoadInt(result[KEY_STATUS], 0);
        dataPack.message = Utility.LoadString(result[KEY_MESSAGE], string.Empty);
        dataPack.apiData = result;
        dataPack.apiText = jsonStr;
        pack.callAction(dataPack);
    }

    /// <summary>
    /// Joins the base URL, BASE and the action with slashes: base U, BASE B and action A give
    /// U/B/A.
    /// </summary>
    private string GenerateURL(string action)
    {
        return m_URL + "/" + BASE + "/" + action;
    }

    /// <summary>
    /// The key and IV are the 16-byte MD5 digests of the UTF-8 strings, so strings of any length
    /// work, and RijndaelManaged runs as AES-128 with its default mode and padding. The output is
    /// Base64.
    /// </summary>
    private string AESEncrypt(string string_secretContent, string key, string iv)
    {
        byte[] content = Encoding.UTF8.GetBytes(string_secretContent);
        byte[] keyBytes = Encoding.UTF8.GetBytes(key);
        byte[] ivBytes = Encoding.UTF8.GetBytes(iv);
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] keyHash = md5.ComputeHash(keyBytes);
        byte[] ivHash = md5.ComputeHash(ivBytes);
        RijndaelManaged rijndael = new RijndaelManaged();
        ICryptoTransform encryptor = rijndael.CreateEncryptor(keyHash, ivHash);
        byte[] encrypted = encryptor.TransformFinalBlock(content, 0, content.Length);
        return Convert.ToBase64String(encrypted);
    }

    /// <summary>
    /// Mirrors AESEncrypt using the stored KEY and IV, so it only opens text encrypted with those
    /// same values. Any failure, such as bad Base64 or wrong padding, is swallowed and returns an
    /// empty string.
    /// </summary>
    public string AESDecrypt(string ciphertext)
    {
        string key = (string)KEY;
        string iv = (string)IV;
        try
        {
            byte[] content = Convert.FromBase64String(ciphertext);
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            byte[] ivBytes = Encoding.UTF8.GetBytes(iv);
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] keyHash = md5.ComputeHash(keyBytes);
            byte[] ivHash = md5.ComputeHash(ivBytes);
            RijndaelManaged rijndael = new RijndaelManaged();
            ICryptoTransform decryptor = rijndael.CreateDecryptor(keyHash, ivHash);
            byte[] decrypted = decryptor.TransformFinalBlock(content, 0, content.Length);
            return Encoding.UTF8.GetString(decrypted);
        }
        catch
        {
        }
        return string.Empty;
    }

    public void SetSession(string session)
    {
        session_Key = session;
    }

    public void SetMasterVersion(string masterVersion)
    {
        master_Version = masterVersion;
    }

    /// <summary>
    /// Updates the header value for one master data table. Trans does the same as SetTransVersion,
    /// and any other value is ignored.
    /// </summary>
    public void SetVersion(MasterType type, string version)
    {
        switch (type)
        {
            case MasterType.Sometimes:
                m_MasterVersionSometimes = version;
                break;
            case MasterType.Month:
                m_MasterVersionMonth = version;
                break;
            case MasterType.Idle:
                m_MasterVersionIdle = version;
                break;
            case MasterType.Daily:
                m_MasterVersionDaily = version;
                break;
            case MasterType.Char:
                m_MasterVersionChar = version;
                break;
            case MasterType.Seldom:
                m_MasterVersionSeldom = version;
                break;
            case MasterType.Trans:
                trans_Version = version;
                break;
        }
    }

    public void SetTransVersion(string transVersion)
    {
        trans_Version = transVersion;
    }

    public void SetAssetBundleVersion(int assetbundleVersion)
    {
        assetbunde_version = assetbundleVersion;
    }

    private void SetQueue(string key)
    {
        m_QueueKey.Enqueue(key);
    }

    private void SetActionQueue(UnityAction action)
    {
        m_QueueInfo.Enqueue(new QueueInfo(action, null));
    }

    /// <summary>
    /// Waits until every queued request has stored its response (the response count equals the key
    /// count), then delivers them all in order.
    /// </summary>
    private IEnumerator CheckQueue()
    {
        yield return new WaitUntil(() => m_QueueDict.Count == m_QueueKey.Count);
        NextQueue();
    }

    /// <summary>
    /// Dequeues and starts every deferred request in turn. Each one runs its coroutine up to its
    /// first yield, so all requests are in flight at once. When the queue is empty, it starts
    /// waiting for the responses.
    /// </summary>
    private void NextActionQueue()
    {
        if (m_QueueInfo.Count <= 0)
        {
            StartCoroutine(CheckQueue());
            return;
        }
        m_CurrentQueueInfo = m_QueueInfo.Dequeue();
        m_CurrentQueueInfo.action.Invoke();
        NextActionQueue();
    }

    /// <summary>
    /// Runs the stored responses in the order the calls were made, whatever order they arrived in,
    /// removing each one after use. Once all are delivered, it resets the counter, the lock and the
    /// progress state, ending the batch.
    /// </summary>
    private void NextQueue()
    {
        if (m_QueueKey.Count <= 0)
        {
            m_RequestCount = 0;
            m_IsQuerying = false;
            m_Progress = 0f;
            m_ProgressDict.Clear();
            return;
        }
        m_CurrentQueueKey = m_QueueKey.Dequeue();
        m_QueueDict[m_CurrentQueueKey].Invoke();
        m_QueueDict.Remove(m_CurrentQueueKey);
        NextQueue();
    }

    /// <summary>
    /// Sends the call as a GET with no body. OnSystem_Collect_Info is the pack's receiveback, and
    /// callback is the caller's hook.
    /// </summary>
    public void System_Collect_Info(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnSystem_Collect_Info, callback, userData);
        HttpRequestToServer(ACTION_SYSTEM_COLLECT_INFO, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// Fills the cached result object from the raw response text using ApiGenerator.
    /// </summary>
    private void OnSystem_Collect_Info(DataPack pack)
    {
        mSystem_Collect_Info = (APIClass.System_Collect_Info)MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.System_Collect_Info), null);
    }

    /// <summary>
    /// Returns the object stored by the last OnSystem_Collect_Info run.
    /// </summary>
    public APIClass.System_Collect_Info Get_System_Collect_Info()
    {
        return mSystem_Collect_Info;
    }

    /// <summary>
    /// Same pattern as System_Collect_Info: a GET with no body, and OnAb_Version caches the parsed
    /// result.
    /// </summary>
    public void Ab_Version(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnAb_Version, callback, userData);
        HttpRequestToServer(ACTION_AB_VERSION, null, RequestType.GET, pack, lockButton);
    }

    private void OnAb_Version(DataPack pack)
    {
        mAb_Version = (APIClass.Ab_Version)MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(APIClass.Ab_Version), null);
    }

    /// <summary>
    /// Returns the object stored by the last OnAb_Version run.
    /// </summary>
    public APIClass.Ab_Version GetAb_Version()
    {
        return mAb_Version;
    }
}
