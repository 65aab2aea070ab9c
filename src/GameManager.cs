/*
 * Central controller that lives across scene loads and links server callbacks, input handled every
 * frame, and state shared between scenes. OnAwake sets the frame rate and keeps the object alive.
 * It also hooks the GameAPI notification and error callbacks, then sends the first login. From
 * then on, server push messages flow through CheckRefreshNotification into the cached player data
 * and the top-bar panels. Update drives the click effect, the Escape key and the stamina countdown
 * on every frame. Scene switches go through LoadScene, and purchases chain order creation, the
 * store purchase and a polled result check while the global button lock is held.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System;
using ElneRo;
using APIClass;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Reached through Instance from the singleton base type; several methods here also go through
/// GameManager.Instance to reach this same object.
/// </summary>
public class GameManager : MonoBehaviourSingleton<GameManager>
{
	#region public delegate
	/// <summary>
	/// onStamina receives the countdown formatted as "mm:ss" by StaminaTimer on every frame while
	/// time remains; when it is null the countdown is computed but not shown.
	/// </summary>
	public delegate void StaminaDelegate(string text);
	public StaminaDelegate onStamina;
	/// <summary>
	/// When onBack is set, it replaces the scene-based Escape handling in BackButton. LoadScene
	/// clears it so a handler from the previous scene cannot fire in the next one.
	/// </summary>
	public delegate void BackDelegate();
	public BackDelegate onBack;
	
	/// <summary>
	/// Manual lock changed only through SetButtonLock; Purchase, for example, holds it from order
	/// creation until the result check ends.
	/// </summary>
	private bool m_ButtonLocked;
	/// <summary>
	/// Set true by BackReset after every handled back press and cleared half a second later by the
	/// tween callback.
	/// </summary>
	private bool m_BackButtonLocked;
	private string m_FromSceneName;
	private ENUM.GamePanelType m_TargetPanelType;
	/// <summary>
	/// One pending action, stored by SetSceneAction and run at most once by ExecuteSceneAction.
	/// </summary>
	private UnityAction m_SceneAction;
	/// <summary>
	/// Kept so BackReset can kill a running unlock timer before it starts a new one, leaving only
	/// one timer alive.
	/// </summary>
	private Sequence m_BackSequence;
	/// <summary>
	/// True while a GameAPI query is in flight, while a panel transition runs and no event is
	/// playing, or during the back cooldown; otherwise it falls back to the manual lock. Example:
	/// no query, no transition, cooldown over, m_ButtonLocked false gives false.
	/// </summary>
	public bool IsButtonLocked { get { return GameAPI.Instance.IsQuerying || (PanelManager.Instance.InTransition && !EventManager.Instance.IsPlaying) || m_BackButtonLocked ? true : m_ButtonLocked; } }
	public string FromSceneName { get { return m_FromSceneName; } }
	public ENUM.GamePanelType TargetPanelType { get { return m_TargetPanelType; } }
	public UnityAction SceneAction { get { return m_SceneAction; } }
	/// <summary>
	/// Read from ObscuredPrefs on every access. The default is off, so SetFPS picks 60 on a fresh
	/// install.
	/// </summary>
	public bool IsBatterySaving { get { return ObscuredPrefs.GetBool("BatterySaving", false); } }
	/// <summary>
	/// The default is on; when it is off, OnApplicationFocus clears local notifications instead of
	/// scheduling new ones.
	/// </summary>
	public bool IsNotificationOn { get { return ObscuredPrefs.GetBool("Notification", true); } }
	/// <summary>
	/// Falls back to "zh-TW" when no language preference is stored.
	/// </summary>
	public string Language { get {return ObscuredPrefs.GetString("Language", "zh-TW"); }}
	#endregion

	#region firebase
	/// <summary>
	/// Returns 0 only on the iPhone player. Every other runtime, including the editor and desktop
	/// builds, reports 1.
	/// </summary>
	public int Device //0 IOS 1 ANDROID 
	{
		get
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer) 
			{
				return 0;

			}
			else 
			{
				return 1;
			}
		}
	}
	/// <summary>
	/// Stays empty until onTokenRecive runs, which then stores the token or "0".
	/// </summary>
	private string m_FirebaseToken = string.Empty;
	public string FirebaseToken { get { return m_FirebaseToken; } }
	private GameObject clickEffectObj;
	/// <summary>
	/// Single instance reused by CheckTimeLeft. Each call overwrites its fields and returns the
	/// same object, so a caller that keeps the reference sees later results.
	/// </summary>
	private CLASS.TimeLeftInfo timeLeftInfo = new CLASS.TimeLeftInfo();
	/// <summary>
	/// CheckRefreshNotification writes the previous level and exp here and raises the level-up
	/// animation flag for whatever panel shows it.
	/// </summary>
	public CLASS.PlayerExpLvData playerExpLvData = new CLASS.PlayerExpLvData();
	/// <summary>
	/// Stored by InitIAPInfo and cleared only after a successful product query in
	/// OnQueryProductInfo.
	/// </summary>
	private UnityAction actionAfterInitComplete;
	#endregion

	#region init
	/// <summary>
	/// The frame rate is set first, and DontDestroyOnLoad keeps this object, and the click effects
	/// parented to it, alive across scenes. The GameAPI callbacks are assigned before the login
	/// request is sent.
	/// </summary>
	protected override void OnAwake()
	{
		SetFPS();
		DontDestroyOnLoad(gameObject);
		GameAPI.Instance.onNotification = CheckRefreshNotification;
		GameAPI.Instance.onError = ServerErrorCallBack;
		clickEffectObj = Resources.Load("Effect/Light/ClickEffect") as  GameObject;
		LogRouterManager.Instance.Init();
		FBAPI.Instance.Init();
		// On success OnInformalLogin switches to the logo scene; on failure nothing happens here.
		API.Instance.InformalLogin(OnInformalLogin);
        // Registers OnVipBindBack to run when the VIP binding flow reports back.
        API.Instance.ToollistVIPCallback(GameManager.Instance.OnVipBindBack);
	}

	/// <summary>
	/// Not called from OnAwake, so Firebase starts only when some other code calls Init.
	/// </summary>
	public void Init()
	{
        FirebaseInit();
	}
	#endregion

	#region master
	/// <summary>
	/// 取得需求檔案內容
	/// </summary>
	public string GetMasterData(MasterType type)
	{
		// Returns the in-memory text last stored by SetMasterData. A type that was never set gives
		// null, since string fields default to null, and an unlisted type gives an empty string.
		switch (type)
		{
			case MasterType.Sometimes	: return m_MasterDataSometimes;
			case MasterType.Month		: return m_MasterDataMonth;
			case MasterType.Idle		: return m_MasterDataIdle;
			case MasterType.Daily		: return m_MasterDataDaily;
			case MasterType.Char		: return m_MasterDataChar;
			case MasterType.Seldom		: return m_MasterDataSeldom;
			default						: return string.Empty;
		}
	}

	/// <summary>
	/// 寫入需求檔案內容
	/// </summary>
	public void SetMasterData(MasterType type, string text)
	{
		// Only caches the text in memory; nothing is persisted, and an unlisted type is ignored.
		switch (type)
		{
			case MasterType.Sometimes	: m_MasterDataSometimes = text; break;
			case MasterType.Month		: m_MasterDataMonth = text; break;
			case MasterType.Idle		: m_MasterDataIdle = text; break;
			case MasterType.Daily		: m_MasterDataDaily = text; break;
			case MasterType.Char		: m_MasterDataChar = text; break;
			case MasterType.Seldom		: m_MasterDataSeldom = text; break;
		}
	}

	/// <summary>
	/// 刪除需求檔案內容
	/// </summary>
	public void ResetMasterData(MasterType type)
	{
		// Removes the persisted version key and data key for the type from ObscuredPrefs; the
		// in-memory strings stay as they are. For an unlisted type both keys stay empty, and each
		// delete runs only when StringCheck passes on its key.
		string keyVersion = string.Empty;
		string keyData = string.Empty;
		
		switch (type)
		{
			case MasterType.Sometimes:
			{
				keyVersion = CONST.MASTER_VERSION_SOMETIMES;
				keyData = CONST.MASTER_DATA_SOMETIMES;
				break;
			}
			case MasterType.Month:
			{
				keyVersion = CONST.MASTER_VERSION_MONTH;
				keyData = CONST.MASTER_DATA_MONTH;
				break;
			}
			case MasterType.Idle:
			{
				keyVersion = CONST.MASTER_VERSION_IDLE;
				keyData = CONST.MASTER_DATA_IDLE;
				break;
			}
			case MasterType.Daily:
			{
				keyVersion = CONST.MASTER_VERSION_DAILY;
				keyData = CONST.MASTER_DATA_DAILY;
				break;
			}
			case MasterType.Char:
			{
				keyVersion = CONST.MASTER_VERSION_CHAR;
				keyData = CONST.MASTER_DATA_CHAR;
				break;
			}
			case MasterType.Seldom:
			{
				keyVersion = CONST.MASTER_VERSION_SELDOM;
				keyData = CONST.MASTER_DATA_SELDOM;
				break;
			}
		}
		
		if (keyVersion.StringCheck())
		{
			ObscuredPrefs.DeleteKey(keyVersion);
		}
		
		if (keyData.StringCheck())
		{
			ObscuredPrefs.DeleteKey(keyData);
		}
	}

	/// <summary>
	/// 讀取targetText需求檔案內容
	/// </summary>
	public void LoadMasterData(MasterType type, string targetText = "", ApiGenerator.OnComplete onComplete = null)
	{
		// Text passed by the caller wins. Only when it fails StringCheck is the cached text for
		// the type used. If that also fails, the method logs, reports false through onComplete and
		// returns before any parsing.
		targetText = !targetText.StringCheck() ? GetMasterData(type) : targetText;
		if (!targetText.StringCheck())
		{
			Debug.LogError(string.Format("Master Data {0} Not found ", type));

			if (onComplete != null)
			{
				onComplete(false);
			}

			return;
		}

		// Each type goes to its own GameAPI loader, which takes over the onComplete callback.
		switch (type)
		{
			case MasterType.Sometimes	: GameAPI.Instance.LoadMaster_Data_Sometimes(targetText, onComplete); break;
			case MasterType.Month		: GameAPI.Instance.LoadMaster_Data_Month(targetText, onComplete); break;
			case MasterType.Idle		: GameAPI.Instance.LoadMaster_Data_Idle(targetText, onComplete); break;
			case MasterType.Daily		: GameAPI.Instance.LoadMaster_Data_Daily(targetText, onComplete); break;
			case MasterType.Char		: GameAPI.Instance.LoadMaster_Data_Char(targetText, onComplete); break;
			case MasterType.Seldom		: GameAPI.Instance.LoadMaster_Data_Seldom(targetText, onComplete); break;
		}
	}
	#endregion

	#region Trans_Data 

	/// <summary>
	/// Plain stored values with setter methods; the code here neither reads nor interprets them
	/// beyond the getters.
	/// </summary>
	private bool m_IsTransUpdate;
	private bool m_ShouldCheckBL;
	private string m_TransData;
	public string TransData { get { return m_TransData; } }
	public bool IsTransUpdate { get { return m_IsTransUpdate; } }
	public bool ShouldCheckBL { get { return m_ShouldCheckBL; } }

	public void SetTransData(string text)
	{
		m_TransData = text;
	}

	public void SetShouldCheckBL(bool shouldCheck)
	{
		m_ShouldCheckBL = shouldCheck;
	}

	public void SetIsTransUpdate(bool isUpdate)
	{
		m_IsTransUpdate = isUpdate;
	}
	#endregion
	
	#region Master Data
	string m_MasterDataSometimes;
	string m_MasterDataMonth;
	string m_MasterDataIdle;
	string m_MasterDataDaily;
	string m_MasterDataChar;
	string m_MasterDataSeldom;
	/// <summary>
	/// Per-type update flag; a type with no entry counts as not updated.
	/// </summary>
	Dictionary<MasterType, bool> m_MasterUpdateDict = new Dictionary<MasterType, bool>();

	/// <summary>
	/// True only when an entry exists and equals true; hasData is just the constant compared
	/// against.
	/// </summary>
	public bool IsMasterUpdate(MasterType type)
	{
		bool hasData = true;
		if (!m_MasterUpdateDict.ContainsKey(type) || m_MasterUpdateDict[type] != hasData)
			return false;
		return true;
	}
	public void SetIsMasterUpdate(MasterType type, bool isUpdate)
	{
		// The indexer adds a missing entry or overwrites an existing one.
		m_MasterUpdateDict[type] = isUpdate;
	}
	#endregion
	
	#region iOS APIStore to Google IAP
	/// <summary>
	/// 註冊全轉iOS檢查的CallBack事件
	/// </summary>
	public void SetIOSSwitchCallback()
	{
		// On a successful switch check it shows a message with RestartGame; a failed check
		// produces no feedback.
		API.Instance.RegisteriOSSwitchCallback((bool isSuccess, object userData) => 
		{
			if(isSuccess) 
			{
				PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000048"), MessageType.RestartGame);
			}	
		});
	}
	#endregion
		
	#region callback
	/// <summary>
	/// Success moves to the logo scene by name; failure leaves the current scene in place.
	/// </summary>
	private void OnInformalLogin(bool isSuccess, object userData)
	{
		if (isSuccess)
		{
			SceneManager.LoadScene("GalleTecLogo");
		}
	}

	/// <summary>
	/// Turns an error code into a title, a message and an action type, then acts on that type. It
	/// uses localized text only when the "Sometimes" master data, its error table and the trans
	/// data are all loaded; otherwise it falls back to fixed built-in messages.
	/// </summary>
	public void ServerErrorCallBack(int error_code, UnityAction action, object userData)
	{
		//顯示提示
		string title = "";
		string msg = "";
		SERVER_ERROR_ACTION_TYPE type;
		if (GameAPI.Instance.GetMaster_Data_Sometimes() != null
			&& GameAPI.Instance.GetMaster_Data_Sometimes().error_code_data != null
			&& GameAPI.Instance.GetTrans_Data() != null)
		{
			//多語系提示
			title = Localization.GetString("016000012");
			// Known codes take their action type from the master table. Unknown codes get a
			// formatted generic message and SHOW_HINT.
			if (GameAPI.Instance.GetMaster_Data_Sometimes().error_code_data.ContainsKey(error_code.ToString()))
			{
				msg = Localization.GetString(error_code.ToString());
				// The table stores plain integers, which are cast directly, so they must match the
				// numbering of SERVER_ERROR_ACTION_TYPE.
				type = (SERVER_ERROR_ACTION_TYPE)GameAPI.Instance.GetMaster_Data_Sometimes().error_code_data[error_code.ToString()];
			}
			else
			{
				//找不到錯誤代碼
				msg = string.Format(Localization.GetString("040000008"),error_code);
				type = SERVER_ERROR_ACTION_TYPE.SHOW_HINT;
			}
		}
		else
		{
			//寫死的提示
			title = "系統訊息";
			// Fallback used before master data is available. Code 0 is handled like NO_NETWORK;
			// network, timeout and busy errors retry, a parse error restarts, a version update
			// leads to the store, and any other code restarts.
			switch (error_code)
			{
				case 0         :
				case (int)CONST.SERVER_ERROR_CODE.NO_NETWORK: msg = "請檢查您的網路環境，目前沒有網路。";		   type = SERVER_ERROR_ACTION_TYPE.RETRY;           break;
				case (int)CONST.SERVER_ERROR_CODE.REQUEST_TIMEOUT: msg = "伺服器沒有回應，請稍待片刻再重新嘗試。";	   type = SERVER_ERROR_ACTION_TYPE.RETRY;           break;
				case (int)CONST.SERVER_ERROR_CODE.SERVER_REJECT_REQUEST: msg = "當前伺服器繁忙，請稍待片刻再重新嘗試。";	   type = SERVER_ERROR_ACTION_TYPE.RETRY;           break;
				case (int)CONST.SERVER_ERROR_CODE.JSON_PARSE_ERROR: msg = "資料格式有誤，請稍待片刻再重新嘗試。"; type = SERVER_ERROR_ACTION_TYPE.GOTO_TITLE;       break;
				case (int)CONST.SERVER_ERROR_CODE.CLIENT_VERSION_UPDATE: msg = "版本已更新 請至商店更新";	   type = SERVER_ERROR_ACTION_TYPE.GOTO_APP_STORE; break;
				default                    : msg = "發生無法預期的錯誤" + error_code;	   type = SERVER_ERROR_ACTION_TYPE.GOTO_TITLE;       break;
			}
		}
		
		// On the Title panel the title-maintenance code is forced to NONE, so only the caller's
		// action runs and no dialog appears.
		if (PanelManager.Instance.CurrentPanel != null && PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Title &&
			error_code == (int)CONST.MAINTENANCE_CODE.Title_Maintenance)
		{
			type = SERVER_ERROR_ACTION_TYPE.NONE;
		}
		
		switch (type)
		{
			// NONE shows nothing and runs the action directly when one is given.
			case SERVER_ERROR_ACTION_TYPE.NONE:
				if (action != null) { action(); }
				break;
			// With an action, the dialog carries it; without one, it is a plain confirm dialog.
			case SERVER_ERROR_ACTION_TYPE.SHOW_HINT:
				//顯示提示
				if (action == null)
				{
					PanelManager.Instance.ShowCommonMessage(title, msg, MessageType.Confirm);
				}
				else
				{
					PanelManager.Instance.ShowCommonMessage(title, msg, action);
				}
				break;
			// The remaining types ignore action; the message type alone decides what the dialog
			// does next.
			case SERVER_ERROR_ACTION_TYPE.GOTO_APP_STORE:
				//跳到AppStore
				PanelManager.Instance.ShowCommonMessage(title, msg, MessageType.Update);
				break;
			case SERVER_ERROR_ACTION_TYPE.GOTO_TITLE:
				//跳到Title
				PanelManager.Instance.ShowCommonMessage(title, msg, MessageType.RestartGame);
				break;
			case SERVER_ERROR_ACTION_TYPE.RETRY:
				//Retry
				PanelManager.Instance.ShowCommonMessage(title, msg, MessageType.RetryApi);
				break;
		}
	}

	/// <summary>
	/// VIP 註冊返回檢查
	/// </summary>
	public void OnVipBindBack(bool isSuccess,object mobj)
	{
		// After a successful bind, it claims the system reward under a fixed key. Every
		// REWARD-typed entry is then added to local items through DataManager, and other reward
		// types are skipped. A failure at either step adds nothing.
		if(isSuccess)
		{
            GameAPI.Instance.System_Receive_Systemreward("vip_phone_test", (isSuccess2, errorCode, userData) =>
            {
                if (isSuccess2 && GameAPI.Instance.GetSystem_Receive_Systemreward().reward_list.Length > 0)
                {
                    for (int i = 0; i < GameAPI.Instance.GetSystem_Receive_Systemreward().reward_list.Length; ++i)
                    {
                        if (GameAPI.Instance.GetSystem_Receive_Systemreward().reward_list[i].reward_type == (int)ENUM.ItemOneSlotType.REWARD)
                        {
                            DataManager.Instance.AddPlayerItem(GameAPI.Instance.GetSystem_Receive_Systemreward().reward_list[i].reward_id, GameAPI.Instance.GetSystem_Receive_Systemreward().reward_list[i].quantity);
                        }
                    }
                }
            }, true, null);
		}
	}

	private void OnSystem_Receive_Systemreward(bool isSuccess, int errorCode, object mobj)
	{
		// Success shows a localized confirmation; failure shows a toast naming the API call.
		if(isSuccess)
		{
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000058"), MessageType.Confirm);
		}
		else
		{
			PanelManager.Instance.ShowToastMessage("System_Receive_Systemreward Error");
		}
	}

	#endregion

	#region update
	/// <summary>
	/// Runs on every frame in a fixed order: the click effect, then the back key, then the stamina
	/// countdown.
	/// </summary>
	void Update()
	{
		CheckMouseClickEffect();
		BackButton();
        StaminaTimer();
	}
	#endregion

	#region mouse click
    void CheckMouseClickEffect()
    {
        // On each press of the primary button, a pooled click effect is spawned at the pointer's
        // world position with depth fixed at 60 and placed under this object. It is returned to
        // the pool after a delay.
        if(Input.GetMouseButtonDown(0))
        {
            GameObject effectObj = PoolManager.Instance.Spawn(MOUSE_TAG, clickEffectObj);
            var point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            point.z = 60;
            effectObj.transform.localPosition = point;
            effectObj.transform.SetParent(gameObject.transform);
            effectObj.SetActive(true);
            StartCoroutine(DelayDespawnObj(effectObj));
        }
    }

    /// <summary>
    /// The 0.8 second wait uses scaled time, so a changed Time.timeScale stretches or shortens it.
    /// </summary>
    IEnumerator DelayDespawnObj(GameObject obj)
    {
        yield return new WaitForSeconds(0.8f);
        // Returns the effect to the same MOUSE_TAG pool it was spawned from.
        PoolManager.Instance.Despawn(MOUSE_TAG,obj);
    }
    #endregion

	#region firebase
	private void FirebaseInit()
	{
		FirebaseAPI.Instance.Init(onTokenRecive, OnMessage);
	}
	/// <summary>
	/// Pool key shared by CheckMouseClickEffect and DelayDespawnObj.
	/// </summary>
	const string MOUSE_TAG = "MOUSE_TAG";
	//顯示Firebase Token
	public void onTokenRecive(string token)
	{
		// An empty token is stored as "0", so FirebaseToken is not empty once this has run. The
		// raw token still goes to AFUninstall and the log.
		m_FirebaseToken = token.StringCheck() ? token : "0";
		API.Instance.AFUninstall(token);
		Utility.DebugLog("Firebase Message Token => " + token);
	}
	//訊息
	public void OnMessage(string from, IDictionary<string, string> message)
	{
		// Only logs the sender and the message object; nothing else reacts to Firebase messages
		// here.
		Utility.DebugLog("Firebase Message From => " + from + "message => " + message);
	}
	#endregion

	#region BackButton
	/// <summary>
	/// Acts on Escape only when buttons are unlocked and no event is playing. A registered onBack
	/// handler wins; otherwise the active scene chooses the behaviour. Every handled press,
	/// including onBack, ends in BackReset, so a second press within 0.5 seconds is ignored through
	/// IsButtonLocked.
	/// </summary>
	void BackButton()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !IsButtonLocked && !EventManager.Instance.IsPlaying)
		{
			if (onBack != null)
				onBack();
			else
			{
				switch (SceneManager.GetActiveScene().name)
				{
					// In Menu, with no popup open or only the loading popup open, it goes back one
					// panel. With another popup open, it quits if the exit popup is showing;
					// otherwise it closes the current popup.
					case "Menu":
						if (PanelManager.Instance.CurrentPopPanelType == ENUM.PopPanelType.None || //沒有打開的Popup Panel
							PanelManager.Instance.CurrentPopPanelType == ENUM.PopPanelType.Loading)  //打開的Popup Panel是Loading Panel
						{
							PanelManager.Instance.ShowPreviousPanel();
						}
						else
						{
							if (PanelManager.Instance.IsExitPop)
							{
								//離開遊戲Popup面板，再按Back離開遊戲
								Application.Quit();
							}
							else
							{
								//關閉打開的Popup Panel
								PanelManager.Instance.ClosePopPanel(PanelManager.Instance.CurrentPopPanelType);
							}
						}

						break;
					// In Title there is no previous panel. It first opens the exit confirmation
					// and marks IsExitPop, so the next back press while that popup is open quits
					// the application.
					case "Title":

						if (PanelManager.Instance.CurrentPopPanelType == ENUM.PopPanelType.None || //沒有打開的Popup Panel
							PanelManager.Instance.CurrentPopPanelType == ENUM.PopPanelType.Loading)  //打開的Popup Panel是Loading Panel
						{
							//開啟離開遊戲Popup面板
							PanelManager.Instance.SetIsExitPop(true);
							PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000054"), MessageType.ExitGame);
						}
						else
						{
							if (PanelManager.Instance.IsExitPop)
							{
								//離開遊戲Popup面板，再按Back離開遊戲
								Application.Quit();
							}
							else
							{
								//關閉打開的Popup Panel
								PanelManager.Instance.ClosePopPanel(PanelManager.Instance.CurrentPopPanelType);
							}
						}

						break;
				}
			}

			BackReset();
		}
	}

	/// <summary>
	/// Locks the back key for 0.5 seconds by tween. Any older sequence is killed first so only one
	/// unlock callback is ever pending.
	/// </summary>
	void BackReset()
	{
		m_BackButtonLocked = true;
		if (m_BackSequence != null) m_BackSequence.Kill();
		m_BackSequence = DOTween.Sequence();
		m_BackSequence.AppendInterval(0.5f).AppendCallback(() => { m_BackButtonLocked = false; });
	}
	#endregion

	#region Frame
	/// <summary>
	/// Reads the battery preference each time it is called: 30 frames per second when saving, 60
	/// otherwise. It must be called again after the preference changes.
	/// </summary>
	public void SetFPS()
	{
		Application.targetFrameRate = IsBatterySaving ? 30 : 60;
	}
	#endregion

	#region "" Scene
	/// <summary>
	/// Removing before adding keeps exactly one subscription however often this runs, because
	/// removing a handler that was never added does nothing.
	/// </summary>
	public void RegisterSceneListener()
	{
		SceneManager.activeSceneChanged -= OnSceneChanged;
		SceneManager.activeSceneChanged += OnSceneChanged;
	}
		
	public void LoadScenes(string target)
	{
		// Wraps the LoadScene coroutine so callers do not need to start it themselves.
		StartCoroutine(LoadScene(target));
	}

	/// <summary>
	/// Clears the chat delegates and onBack before loading, so callbacks from the old scene cannot
	/// fire. It records FromSceneName while the old scene is still active, then waits until the
	/// asynchronous load finishes.
	/// </summary>
	public IEnumerator LoadScene(string target)
	{
		ChatManager.Instance.onNotification = null;
		ChatManager.Instance.onGuildNotice = null;
		GameManager.Instance.onBack = null;
		m_FromSceneName = SceneManager.GetActiveScene().name;
		// Uses the default single mode, which replaces the loaded scenes instead of adding to
		// them.
		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(target);
		while (!asyncLoad.isDone)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Stores the action together with the panel type it targets; TargetPanelType can also be
	/// changed alone through SetTargetPanelType.
	/// </summary>
	public void SetSceneAction(UnityAction action, ENUM.GamePanelType type)
	{
		m_SceneAction = action;
		m_TargetPanelType = type;
	}

	public void SetTargetPanelType(ENUM.GamePanelType type)
	{
		m_TargetPanelType = type;	
	}
		
	/// <summary>
	/// Clears the action after running it so it fires once. Because the reset comes after the call,
	/// a new action set from inside the action is cleared as well.
	/// </summary>
	public void ExecuteSceneAction()
	{
		if (m_SceneAction != null)
		{
			m_SceneAction();
			m_SceneAction = null;
		}
	}

	/// <summary>
	/// Runs on every active-scene change once RegisterSceneListener has been called. It clears
	/// panels and pools, unloads unused assets, and shows the Loading panel for every scene except
	/// the logo, opening movie and title scenes.
	/// </summary>
	void OnSceneChanged(Scene from, Scene to)
	{
		PanelManager.Instance.Clear();
		PoolManager.Instance.ClearAll();
		Resources.UnloadUnusedAssets();

		if (to.name != "GalleTecLogo" && to.name != "OpeningMovie" && to.name != "Title")
		{
			PanelManager.Instance.ShowPanel(ENUM.GamePanelType.Loading);
		}
	}
	#endregion

	#region button
	/// <summary>
	/// Only decides the result of IsButtonLocked when none of its other conditions already lock the
	/// buttons.
	/// </summary>
	public void SetButtonLock(bool isLocked)
	{
		m_ButtonLocked = isLocked;
	}
	#endregion

	#region  stamina timer
	/// <summary>
	/// Computes the seconds left until the next stamina point from ap_surplus_timestamp against the
	/// current UTC time. While time remains, it sends "mm:ss" to onStamina. Once time has run out,
	/// it schedules the next restore ap_restore_sec from now, raises ap locally and refreshes the
	/// stamina label; on that frame no text is sent.
	/// </summary>
	public void StaminaTimer()
	{
		Player_Me me = GameAPI.Instance.GetPlayer_Me();
		if(me != null && me.user_data != null)
		{
			int lastTime = me.user_data.ap_surplus_timestamp - (int)Utility.GetUtcTimestamp();
			float timerCount = 0;
			
			if (lastTime > 0)
			{
				timerCount = lastTime;
			}
			else
			{
				DateTime surplusTime = System.DateTime.Now.AddSeconds(me.user_data.ap_restore_sec);
				me.user_data.ap_surplus_timestamp = (int)Utility.GetTimestamp(surplusTime);
				// The value is raised by one and capped at ap_max, and a value already above the
				// cap stays as it is. Examples: ap 9 with max 10 gives 10, ap 10 with max 10 gives
				// 10, and ap 12 with max 10 stays 12.
				me.user_data.ap = (me.user_data.ap <= me.user_data.ap_max) ? ((me.user_data.ap + 1 < me.user_data.ap_max)? me.user_data.ap + 1 : me.user_data.ap_max) : me.user_data.ap;
                CheckRefreshTopText(needRefreshApText: true);
			}

			if (timerCount > 0)
			{
				// Example: 125 seconds left gives min 2 and sec 5, which is sent as "02:05".
				int min = (int)(timerCount / 60);
				int sec = (int)(timerCount % 60);
				if (onStamina != null)
					onStamina(String.Format("{0:00}", min) + ":" + String.Format("{0:00}", sec));
			}
		}
	}
	#endregion

	#region 鑽石 / Quartz
    public void Player_Query_Quartz(UnityAction action = null)
	{
        // On success it refreshes the quartz label on the lobby top bar or, for any other panel
        // except Loading, on the Member_Top bar. No current panel skips the refresh. The action
        // runs only on success.
        GameAPI.Instance.Player_Query_Quartz((isSuccess, errorCode, userData) => 
        {
            if(isSuccess)
            {
				if (PanelManager.Instance.CurrentPanel != null)
				{
					if (PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.GameLobby)
					{
                        PanelManager.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).RefreshQuartzLabel();
					}
					else if (PanelManager.Instance.CurrentPanel.type != ENUM.GamePanelType.Loading)
					{
                        PanelManager.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Equip, ENUM.PanelType.Top).RefreshQuartzLabel();
					}
				}

                if (action != null) { action(); }
            }
        }, true, null);
	}
	#endregion

	#region Player_Me
	/// <summary>
	/// Player Me api
	/// 更新Available Ap相關
	/// </summary>
	public void Player_Me(UnityAction action = null)
	{
		// Refreshes the cached player and the matching top bar. The lobby gets gold, stamina,
		// nickname and level; other panels except Gameplay and Loading get gold and stamina on
		// Member_Top. The action runs only on success.
		GameAPI.Instance.Player_Me((isSuccess, errorCode, mobj) => 
		{
			if(isSuccess)
			{
				if (PanelManager.Instance.CurrentPanel != null)
				{
					if (PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.GameLobby)
					{
						PanelManager.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).RefreshGoldLabel();
						PanelManager.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).RefreshStaminaLabel();
                       PanelManager.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).RefreshNickNameLabel();
                       PanelManager.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).RefreshLevelLabel();
					}
					else if (PanelManager.Instance.CurrentPanel.type != ENUM.GamePanelType.Gameplay
					   && PanelManager.Instance.CurrentPanel.type != ENUM.GamePanelType.Loading)
					{
                        PanelManager.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Equip, ENUM.PanelType.Top).RefreshGoldLabel();
                        PanelManager.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Equip, ENUM.PanelType.Top).RefreshStaminaLabel();
					}
				}

				if (action != null) { action(); }
			}
		}, true, null);
	}

	#endregion

	#region refresh notification
	/// <summary>
	/// Handles pushed notification JSON. It is parsed twice: MiniJSON shows which sections are
	/// present, and JSONPopulate supplies the typed values. Each section patches the cached player
	/// or quartz data in place and sets flags, and CheckRefreshTopText then updates only the labels
	/// that changed.
	/// </summary>
	private void CheckRefreshNotification(string jsonStr)
	{
		bool shouldRefreshTopText = false;
		bool needReQueryPlayerMe = false;
		bool needRefreshApText = false;
		bool needRefreshGoldText = false;
		bool needRefreshQuartzText = false;
		bool needRefreshPlayerLvText = false;
		bool needRefreshPlayerExpText = false;

		Dictionary<string, object> tmpDic = new Dictionary<string, object>();
		tmpDic = (Dictionary<string, object>)MiniJSON.Json.Deserialize(jsonStr);

		// Messages without the refresh key are ignored entirely.
		if (!tmpDic.ContainsKey(CONST.Refresh_Notification_Key))
			return;

		Dictionary<string, object> tmpDataDic = (Dictionary<string, object>)tmpDic[CONST.Refresh_Notification_Key];

		Refresh_Notification myJson = (Refresh_Notification)ApiGenerator.Instance.JSONPopulate(jsonStr, typeof(Refresh_Notification), null);

		if (tmpDataDic.ContainsKey(CONST.Refresh_Notification_Key_Currency) ||
			tmpDataDic.ContainsKey(CONST.Refresh_Notification_Key_Ap))
		{
			// With currency or AP changes but no cached player, a full Player_Me query is sent
			// instead. needReQueryPlayerMe then stops the local patching below and the label
			// refresh that Player_Me performs itself.
			if (GameAPI.Instance.GetPlayer_Me() == null)
			{
				needReQueryPlayerMe = true;
				Player_Me(null);
			}
		}

		if (tmpDataDic.ContainsKey(CONST.Refresh_Notification_Key_Currency))
		{
			Dictionary<string, object> currencyDataDic = new Dictionary<string, object>();
			currencyDataDic = (Dictionary<string, object>)tmpDataDic[CONST.Refresh_Notification_Key_Currency];

			shouldRefreshTopText = true;

			if (!needReQueryPlayerMe)
			{
				// Goes through every currency enum value except quartz and exp_point. The JSON key
				// is the enum's numeric value as a string, and the target field is the user_data
				// field with the enum's name. Only gold raises a label flag.
				foreach (ENUM.Currency keyValue in Enum.GetValues(typeof(ENUM.Currency)))
				{
					if (keyValue == ENUM.Currency.quartz ||
						keyValue == ENUM.Currency.exp_point)
					{
						continue;
					}
					APIClass.Player_Me.User_Data playerMe = GameAPI.Instance.GetPlayer_Me().user_data;
					if (currencyDataDic.ContainsKey(((int)keyValue).ToString()))
					{
                        if (CONST.Enable_Debug_Refresh_Notification)
                        {
                            Utility.DebugLog("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Currency + ") before " + keyValue + " : " + Utility.GetValue<int>(playerMe, keyValue.ToString()));
                        }
						// Writes by member name through Utility.SetValue, so user_data field names
						// must match the currency enum names.
						Utility.SetValue(playerMe, keyValue.ToString(), myJson.refresh_notification.currency[((int)keyValue).ToString()]);
                        if (CONST.Enable_Debug_Refresh_Notification)
                        {
                            Utility.DebugLog("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Currency + ") after " + keyValue + " : " + Utility.GetValue<int>(playerMe, keyValue.ToString()));
                        }
						if (keyValue == ENUM.Currency.gold)
						{
							needRefreshGoldText = true;
						}
					}
				}
			}
		}

		if (tmpDataDic.ContainsKey(CONST.Refresh_Notification_Key_Ap))
		{
			shouldRefreshTopText = true;

			if (!needReQueryPlayerMe)
			{
				Player_Me.User_Data playerMe = GameAPI.Instance.GetPlayer_Me().user_data;
				// Each ap_info key is written to the user_data member of the same name, and any
				// key raises the stamina label flag.
				foreach(string key in myJson.refresh_notification.ap_info.Keys)
				{
                    if (CONST.Enable_Debug_Refresh_Notification)
                    {
                        Utility.DebugLog("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Ap + ") before " + key + " : " + Utility.GetValue<int>(playerMe, key));
                    }
					Utility.SetValue(playerMe, key,  myJson.refresh_notification.ap_info[key]);
                    if (CONST.Enable_Debug_Refresh_Notification)
                    {
                        Utility.DebugLog("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Ap + ") after " + key + " : " + Utility.GetValue<int>(playerMe, key));
                    }
					needRefreshApText = true;
				}
			}
		}

		// The level from before this message is saved for the level-up display; with no cached
		// player, the earlier oldLv value stays.
		if (GameAPI.Instance.GetPlayer_Me() != null)
		{
			playerExpLvData.oldLv = GameAPI.Instance.GetPlayer_Me().user_data.level;
		}
		
		if (tmpDataDic.ContainsKey(CONST.Refresh_Notification_Key_Player_Level))
		{
			shouldRefreshTopText = true;
			needRefreshPlayerLvText = true;
			// The animation flag is set whenever the level section is present, even if the new
			// level equals the old one.
			playerExpLvData.needShowLvUpAnimation = true;

			// The first event argument is "0" for level; the exp section below sends "1".
			API.EventLog("GET_LEVEL", new string[] { "0", myJson.refresh_notification.player_level.ToString() });
			
			if (!needReQueryPlayerMe)
			{
                if (CONST.Enable_Debug_Refresh_Notification)
                {
                    Utility.DebugLog("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Player_Level + ") before " + GameAPI.Instance.GetPlayer_Me().user_data.level);
                }
				GameAPI.Instance.GetPlayer_Me().user_data.level = myJson.refresh_notification.player_level;
                if (CONST.Enable_Debug_Refresh_Notification)
                {
                    Utility.DebugLog("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Player_Level + ") after " + GameAPI.Instance.GetPlayer_Me().user_data.level);
                }
			}
		}
		
		// Captured after the level update but before the exp update, so oldExp is always the value
		// from before this message.
		if (GameAPI.Instance.GetPlayer_Me() != null)
		{
			playerExpLvData.oldExp = GameAPI.Instance.GetPlayer_Me().user_data.exp;
		}
		
		if (tmpDataDic.ContainsKey(CONST.Refresh_Notification_Key_Player_Exp))
		{
			shouldRefreshTopText = true;
			needRefreshPlayerExpText = true;

			API.EventLog("GET_LEVEL", new string[] { "1", myJson.refresh_notification.player_exp.ToString() });
			
			if (!needReQueryPlayerMe)
			{
                if (CONST.Enable_Debug_Refresh_Notification)
                {
                    Utility.DebugLog("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Player_Exp + ") before " + GameAPI.Instance.GetPlayer_Me().user_data.exp);
                }
				GameAPI.Instance.GetPlayer_Me().user_data.exp = myJson.refresh_notification.player_exp;
                if (CONST.Enable_Debug_Refresh_Notification)
                {
                    Utility.DebugLog("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Player_Exp + ") after " + GameAPI.Instance.GetPlayer_Me().user_data.exp);
                }
			}
		}

		// With no quartz cache, a full quartz query refreshes the labels itself. Otherwise only
		// keys already in the cache are overwritten; keys new to the cache are skipped.
		if (tmpDataDic.ContainsKey(CONST.Refresh_Notification_Key_Quartz))
		{
			shouldRefreshTopText = true;

			if (GameAPI.Instance.GetPlayer_Query_Quartz() == null)
			{
				Player_Query_Quartz();
			}
			else
			{
				Dictionary<string, int> quartzData = GameAPI.Instance.GetPlayer_Query_Quartz().quartz_data;

				foreach(string key in myJson.refresh_notification.quartz.Keys)
				{
					if (quartzData.ContainsKey(key))
					{
                        if (CONST.Enable_Debug_Refresh_Notification)
                        {
                            Utility.DebugLog("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Quartz + ") before " + key + " : " + quartzData[key]);
                        }
						quartzData[key] = myJson.refresh_notification.quartz[key];
                        if (CONST.Enable_Debug_Refresh_Notification)
                        {
                            Utility.DebugLog("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Quartz + ") after " + key + " : " + quartzData[key]);
                        }
						needRefreshQuartzText = true;
					}
				}
			}
		}
		
		// Skipped when the message contained none of the handled sections.
		if (shouldRefreshTopText)
		{
			CheckRefreshTopText(needReQueryPlayerMe, needRefreshApText, needRefreshGoldText, needRefreshQuartzText, needRefreshPlayerLvText, needRefreshPlayerExpText);
		}
	}
	
	/// <summary>
	/// Refreshes whichever top bars currently exist. The lobby bar can update all five labels,
	/// while Member_Top only handles quartz, stamina and gold. When reQueryPlayerMe is true, only
	/// quartz is refreshed here. Any exception is caught and logged with the flag values instead of
	/// being thrown.
	/// </summary>
	private void CheckRefreshTopText(bool reQueryPlayerMe = false, 
	                                 bool needRefreshApText = false,
	                                 bool needRefreshGoldText = false,
	                                 bool needRefreshQuartzText = false,
	                                 bool needRefreshPlayerLvText = false,
	                                 bool needRefreshPlayerExpText = false)
	{
		try
		{
			if (PanelManager.Instance.ContainsPanel(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top))
			{
				GameLobby_Top gameLobbyTop = PanelManager.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top);
				if (needRefreshQuartzText)
				{
					gameLobbyTop.RefreshQuartzLabel();
				}
				if (!reQueryPlayerMe)
				{
					if (needRefreshApText)
					{
						gameLobbyTop.RefreshStaminaLabel();
					}
					if (needRefreshGoldText)
					{
						gameLobbyTop.RefreshGoldLabel();
					}
					if (needRefreshPlayerLvText)
					{
						gameLobbyTop.RefreshLevelLabel();
					}
					if (needRefreshPlayerExpText)
					{
						gameLobbyTop.RefreshExpLabel();
					}
				}
			}
			if (PanelManager.Instance.ContainsPanel(ENUM.GamePanelType.Equip, ENUM.PanelType.Top))
			{
				Member_Top memberTop = PanelManager.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Equip, ENUM.PanelType.Top);
				if (needRefreshQuartzText)
				{
					memberTop.RefreshQuartzLabel();
				}
				if (!reQueryPlayerMe)
				{
					if (needRefreshApText)
					{
						memberTop.RefreshStaminaLabel();
					}
					if (needRefreshGoldText)
					{
						memberTop.RefreshGoldLabel();
					}
				}
			}
		}
		catch
		{
			string logStr = string.Format("reQueryPlayerMe = {0}; needRefreshApText = {1}; needRefreshGoldText = {2}; needRefreshQuartzText = {3}; needRefreshPlayerLvText = {4}; needRefreshPlayerExpText = {5};", 
			                              reQueryPlayerMe, 
			                              needRefreshApText, 
			                              needRefreshGoldText,
			                              needRefreshQuartzText,
			                              needRefreshPlayerLvText,
			                              needRefreshPlayerExpText);
			Utility.DebugLog("Refresh notification error : " + logStr);
		}
	}
	#endregion

	#region internal function

	/// <summary>
	/// Typed shape for JSONPopulate: member names must match the JSON keys, and the dictionaries
	/// map string keys to integer values.
	/// </summary>
	public class Refresh_Notification
	{
        public Refresh_Notification_Data refresh_notification;
		
		public class Refresh_Notification_Data : ApiGenerator.ApiResponseData
		{
			public Dictionary<string, int> quartz;
			public Dictionary<string, int> currency;
			public Dictionary<string, int> ap_info;
			public int player_level;
			public int player_exp;
		}
	}

	/// <summary>
	/// Sound effect ids played through AudioManager.PlayEffect.
	/// </summary>
	public static class AudioEffects
	{
		public const string sys_ui_bo = "sys_ui_bo";
		public const string sys_ui_con02 = "sys_ui_con02";
		public const string sys_ui_su02 = "sys_ui_su02";
	}

	/// <summary>
	/// Values must match the integers stored in the error code table, which ServerErrorCallBack
	/// casts directly.
	/// </summary>
	private enum SERVER_ERROR_ACTION_TYPE
	{
		NONE = 0,
		GOTO_APP_STORE = 1,
		SHOW_HINT = 2,
		GOTO_TITLE = 3,
		RETRY = 4,
	}

	#endregion

	#region 友情點
	public void Friend_Receiveap(string uid)
	{
		// On success DataManager is told that stamina was received from this single uid; failure
		// changes nothing.
		GameAPI.Instance.Friend_Receiveap(uid, (isSuccess, errorCode, userData) => 
		{
			if(isSuccess)
			{
				DataManager.Instance.SuccessReceiveApFromFriendPage(new string[] { uid });
			}
		});
	}
	#endregion

	#region 遠征相關
	public void Player_Accept_Stage_Treasure(string boxId, ENUM.TreasureBoxType boxType, UnityAction action = null)
	{
		// On success the box is recorded locally as accepted, the confirm popup closes, and the
		// drop list for the box is turned into an obtain popup. The action then runs.
		GameAPI.Instance.Player_Accept_Stage_Treasure(boxId, boxType, (isSuccess, errorCode, userData) => 
		{
			if(isSuccess)
			{
				// Array.Resize makes a new array one longer and assigns it back through ref.
				// Example: 3 accepted boxes become 4, with boxId stored at index 3.
				Array.Resize(ref GameAPI.Instance.GetPlayer_Stage_Treasure_Info().treasure_data, GameAPI.Instance.GetPlayer_Stage_Treasure_Info().treasure_data.Length + 1);
				GameAPI.Instance.GetPlayer_Stage_Treasure_Info().treasure_data[GameAPI.Instance.GetPlayer_Stage_Treasure_Info().treasure_data.Length - 1] = boxId;

				PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.TreasureBoxConfirm);
				
				// The drop id comes from the area box table for Area boxes and from the star box
				// table for all other box types.
				string dropId = (boxType == ENUM.TreasureBoxType.Area) ? 
                    GameAPI.Instance.GetMaster_Data_Month().area_box_data.GetData(boxId).drop_id :
                    	GameAPI.Instance.GetMaster_Data_Month().star_box_data.GetData(boxId).drop_id;
				
				CLASS.ItemInfo[] itemInfoArray = new CLASS.ItemInfo[GameAPI.Instance.GetMaster_Data_Daily().stage_drop_data.GetData(dropId).drop_list.Length];
				for (int i = 0; i < GameAPI.Instance.GetMaster_Data_Daily().stage_drop_data.GetData(dropId).drop_list.Length; ++i)
				{
					var dropData = GameAPI.Instance.GetMaster_Data_Daily().stage_drop_data.GetData(dropId).drop_list[i];
					// Each drop entry becomes an ItemInfo with its item id, its type cast to
					// ItemOneSlotType, its count and 0 as the last argument.
					itemInfoArray[i] = new CLASS.ItemInfo(dropData.item_id, (ENUM.ItemOneSlotType)(int)dropData.type, dropData.count, 0);
				}
				ShowCommonObtain(itemInfoArray, true);
				
				if (action != null) { action(); }
			}
		});
	}

    

	public void Player_Stage_sweep(string stageId, int count, UnityAction action = null)
	{
		GameAPI.Instance.Player_Stage_Sweep(stageId, count, (isSuccess, errorCode, userData) => 
		{
			if(isSuccess)
			{
                // Only Elite stages track a sweep count locally, so only they get count added to
                // their cached sweep_count.
                if (DataManager.Instance.GetStageAreaType(stageId) == ENUM.AreaType.Elite)
                {
                    GameAPI.Instance.GetPlayer_Stage().stage_data.GetData(((int)DataManager.Instance.GetStageAreaType(stageId)).ToString()).stage.GetData(stageId).sweep_count += count;
                }
                
				APIClass.Player_Stage_Sweep.Stage_Loot [][] sweepArray = GameAPI.Instance.GetPlayer_Stage_Sweep().stage_loot;
				
				// Every entry of every inner loot array whose reward type is REWARD is added to
				// local items; other reward types are skipped.
				for (int i = 0; i < sweepArray.Length; ++i)
				{
					for (int j = 0; j < sweepArray[i].Length; ++j)
					{
                        if ((int)sweepArray[i][j].reward_type == (int)ENUM.ItemOneSlotType.REWARD)
                        {
                            DataManager.Instance.AddPlayerItem(sweepArray[i][j].reward_id, sweepArray[i][j].quantity);
                        }
					}
				}
                CheckSetGetTravelShopDataFlag(GameAPI.Instance.GetPlayer_Stage_Sweep().shop_mystic_is_active);
				if (action != null) { action(); }
			}
		});
	}

    public void CheckSetGetTravelShopDataFlag(bool shouldGet)
    {
        // The flag changes only after the travel shop close time has passed and only if it is not
        // already set. The hint is then set true even when shouldGet is false. Example: closed
        // shop, flag false, shouldGet false leaves the flag false but turns the hint on.
        if (TimeUtility.GetLocalUnix() > DataManager.Instance.travelShopCloseTime)
        {
            if (!DataManager.Instance.shouldGetTravelShopDataInGameLobby)
            {
                DataManager.Instance.shouldGetTravelShopDataInGameLobby = shouldGet;
                DataManager.Instance.showTravelShopHint = true;
            }
        }
    }

	public void Player_Stage_Victory(int[] evaluate, int score, UnityAction action = null)
	{
		GameAPI.Instance.Player_Stage_Victory(evaluate, score, (isSuccess, errorCode, userData) => 
		{
			if(isSuccess)
			{
                // On success the travel shop flag is updated from the response, and then the
                // optional action runs.
                CheckSetGetTravelShopDataFlag(GameAPI.Instance.GetPlayer_Stage_Victory().shop_mystic_is_active);
				if (action != null) { action(); }
			}
		});
	}
	#endregion

	#region Player info panel
	public void ShowPlayerInfoPanel(string uid)
	{
		// The requested uid is passed as userData so OnGetPlayerData knows whose info came back.
		GameAPI.Instance.Player_User_Info(uid, OnGetPlayerData, true, uid);
	}

	private void OnGetPlayerData(bool isSuccess, int errorCode, object userData)
	{
		if (!isSuccess) return;

		// A uid equal to the logged-in uid is tagged "GetMyInfo" and opens the panel at once. Any
		// other uid is tagged "GetFriendInfo" and first needs that player's team info.
		object obj_param = GameAPI.Instance.GetLogin().uid == Utility.LoadString(userData, string.Empty) ? "GetMyInfo" : "GetFriendInfo";

		if (Utility.LoadString(obj_param, string.Empty) == "GetFriendInfo")
		{
			// used_team_id is cast to string and parsed with int.Parse, so it must hold digits
			// only.
			GameAPI.Instance.Player_User_Teaminfo(Utility.LoadString(userData, string.Empty), int.Parse((string)GameAPI.Instance.GetPlayer_User_Info().userinfo_data.used_team_id), OnPlayer_User_Teaminfo, true, obj_param);
		}
		else
		{
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.PlayerInfo, new object[] { Utility.LoadString(obj_param, string.Empty) });
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.PlayerInfo);
		}
	}
	
	private void OnPlayer_User_Teaminfo(bool isSuccess, int errorCode, object userData)
	{
		if (!isSuccess)
			return;

        // userData here is the info tag passed through from OnGetPlayerData, not the uid.
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.PlayerInfo, new object[] { Utility.LoadString(userData, string.Empty) });
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.PlayerInfo);
	}
	#endregion
	
	#region 抓取大橫幅公告
	public void System_Get_Big_Banner(UnityAction action = null)
	{
		// Uses the fixed arguments 1 and "zh-TW" rather than the Language property. On success it
		// collects every banner id and hands both the ids and the full response to DataManager,
		// then runs the action.
		GameAPI.Instance.System_Get_Banner(1, "zh-TW", (isSuccess, errorCode, userData) => 
		{
			if(isSuccess)
			{
				List<string> idList = new List<string>();

				foreach(string bannerId in GameAPI.Instance.GetSystem_Get_Banner().banner_data.data_Dict.Keys)
				{
					idList.Add(bannerId);
				}

				DataManager.Instance.CheckSaveBigBannerId(idList);
				DataManager.Instance.SaveBigBannerData(GameAPI.Instance.GetSystem_Get_Banner());

				if (action != null) { action(); }
			}
		});
	}
	#endregion
	
	#region helper
	/// <summary>
	/// 角色屬性Api轉換成字串
	/// </summary>
	public string GetCharAttributeStr(object type)
	{
		// Appends the two-digit attribute number to a fixed prefix to form a localization key.
		// Example: 3 gives "03", and so the key "036000003".
		string key = "0360000";
        string value = Utility.LoadInt(type, 0).ToString("00");
        return Localization.GetString(key + value);
	}

	/// <summary>
	/// endTime is either a Unix timestamp or a number of seconds from now. The span is shown in the
	/// two largest units with a colour tag: white for days and hours, yellow for hours and minutes,
	/// and red for minutes and seconds.
	/// </summary>
	public CLASS.TimeLeftInfo CheckTimeLeft(double endTime, bool isUnixTimestamp = false)
	{
        const string WHITE = "<color=#FFFFFFFF>";
        const string YELLOW = "<color=#FFFF00FF>";
        const string RED = "<color=#FF3000FF>";
        const string NONE = "</color>";

        string displayString = string.Empty;
        bool isTimeOut = false;

        DateTime dateTime = isUnixTimestamp ? 
                            Utility.ReturnTimestamp((long)endTime) : 
                            DateTime.Now.AddSeconds(endTime);
        // Measured against DateTime.Now; for example, endTime 3725 seconds gives 1 hour 2 minutes
        // 5 seconds and takes the yellow branch.
        TimeSpan timeSpan = dateTime.Subtract(DateTime.Now);

        if (timeSpan.Days > 0)
        {
            displayString = WHITE + string.Format(Localization.GetString("001000044"), timeSpan.Days) + " " + 
                            string.Format(Localization.GetString("001000045"), timeSpan.Hours) + 
                            NONE;
        }
        else if (timeSpan.Hours > 0)
        {
            displayString = YELLOW + string.Format(Localization.GetString("001000045"), timeSpan.Hours) + " " + 
                            string.Format(Localization.GetString("001000046"), timeSpan.Minutes) + 
                            NONE;
        }
        else if (timeSpan.Minutes > 0 || timeSpan.Seconds > 0)
        {
            displayString = RED + string.Format(Localization.GetString("001000046"), timeSpan.Minutes) + " " +
                            string.Format(Localization.GetString("001000047"), timeSpan.Seconds) + 
                            NONE;
        }
        else if (timeSpan.Seconds <= 0)
        {
            // Reached once days, hours, minutes and seconds are all zero or below, so past end
            // times and spans under one second show zeros and set timeOut.
            displayString = RED + string.Format(Localization.GetString("001000046"), 0) + " " + 
                            string.Format(Localization.GetString("001000047"), 0) + 
                            NONE;
            isTimeOut = true;
        }

        timeLeftInfo.dateTime = dateTime;
        timeLeftInfo.timeSpan = timeSpan;
        timeLeftInfo.displayString = displayString;
        timeLeftInfo.timeOut = isTimeOut;
        return timeLeftInfo;
	}

    /// <summary>
    /// 確認道具獲得Popup
    /// </summary>
    public void ShowCommonObtain(CLASS.ItemInfo[] itemInfoArray, bool refreshLocalPlayerItemData = false, UnityAction actionAfterClickOK = null)
    {
        // The array is stored in DataManager before the popup opens so the popup can read it. An
        // empty array is still stored, but no popup is shown.
        DataManager.Instance.commonObtainItemInfoArray = itemInfoArray;
        if (DataManager.Instance.commonObtainItemInfoArray.Length > 0)
        {
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.CommonObtain, new object[] { refreshLocalPlayerItemData, actionAfterClickOK });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.CommonObtain);
        }
    }

	public bool CheckTextBytes(string txt, int targetCount)
	{
		// Counts UTF-8 bytes, not characters: each Chinese character takes 3 bytes, so "ab中" is 5
		// bytes and fails a limit of 4.
		if (Encoding.UTF8.GetBytes(txt).Length > targetCount)
			return false;
		return true;
	}

	public bool CheckTextLegal(string txt)
	{
		// The text is rejected when it equals, ignoring case, any localized string whose key is
		// "022" plus a six-digit index from 1 below maxStrIndex, such as "022000007". Only whole
		// matches count, not substrings.
		int maxStrIndex = 642;
		for (int i = 1; i < maxStrIndex; ++i)
		{
			if (string.Compare(txt, Localization.GetString("022" + string.Format("{0:000000}", i)), true, System.Globalization.CultureInfo.InvariantCulture) == 0)
			{
				return false;
			}
		}
		return true;
	}

	public void SetCharTexture(ENUM.CharDisplayType mType, string charID, RawImage mTexture)
    {
		// Both layouts offset the anchored position from the current local position and apply a
		// uniform scale from the character master data. The narrow layout also sets a z rotation.
		// Other display types change nothing.
		switch (mType)
        {
            case ENUM.CharDisplayType.wide:
            {
                float _X = GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(charID.ToString()).picture_big_x;
                float _Y = GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(charID.ToString()).picture_big_y;
                Vector2 vecPosition = new Vector2(mTexture.transform.localPosition.x + _X, mTexture.transform.localPosition.y + _Y);
				mTexture.GetComponent<RectTransform>().anchoredPosition = vecPosition;
                
				float _Scale = GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(charID.ToString()).picture_big_scale_xy;
                Vector2 vecScale = new Vector2(_Scale, _Scale);
                mTexture.transform.localScale = vecScale;
            }
				break;
            case ENUM.CharDisplayType.narrow:
            {
                float _X = GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(charID.ToString()).picture_small_x;
                float _Y = GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(charID.ToString()).picture_small_y;
                Vector2 vecPosition = new Vector2(mTexture.transform.localPosition.x + _X, mTexture.transform.localPosition.y + _Y);
                mTexture.GetComponent<RectTransform>().anchoredPosition = vecPosition;

                float _Scale = GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(charID.ToString()).picture_small_scale_xy;
                Vector2 vecScale = new Vector2(_Scale, _Scale);
                mTexture.transform.localScale = vecScale;

                float _Rotation = GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(charID.ToString()).picture_rotation;
                // eulerAngles sets the world rotation, so a rotated parent does not add to this
                // angle.
                mTexture.transform.eulerAngles = new Vector3(0f, 0f, _Rotation);
            }
				break;
        }
	}

	#endregion
	#region Log

	private void OnApplicationQuit()
	{
		// Sends the quit event with no arguments.
		API.EventLog("GAME_QUIT", null);

	}

	private void OnApplicationFocus(bool isFocus)
	{
		// Losing focus schedules local notifications, or clears them all when notifications are
		// turned off. Regaining focus logs a resume and clears them all again, so they are rebuilt
		// each time focus is lost.
		if (!isFocus)
		{
			if (!IsNotificationOn)
			{
				API.Instance.ClearLocalNotification();
				return;
			}
            if (GameAPI.Instance.GetLogin() != null && GameAPI.Instance.GetLogin().uid.StringCheck())
			{
                if (GameAPI.Instance.GetPlayer_Me() != null && GameAPI.Instance.GetPlayer_Me().user_data != null)
				{
					// Seconds until stamina is full; zero or less means it is already full and no
					// notification is scheduled.
					long second = (long)(GameAPI.Instance.GetPlayer_Me().user_data.ap_full_timestamp - Utility.GetUtcTimestamp());
					if (second > 0)
					{
						DateTime dtLocal = DateTime.Now.AddSeconds(second);
						// Uses the local hour of the fire time. Stamina that fills at 03:00 gets
						// no notification, while 09:30 is scheduled.
						if (dtLocal.Hour >= 9)
						{
							string title = Localization.GetString("015000044");
							string message = Localization.GetString("015000045");

							API.Instance.RegisterLocalNotification(title, message, (int)second);
						}
					}
				}

                RegisterReceiveEventApNotification();
			}
		}
		else
		{
			API.EventLog("GAME_RESUME", null);
			API.Instance.ClearLocalNotification();
		}
	}

	/// <summary>
	/// 註冊領取活動AP獎勵通知
	/// </summary>
	private void RegisterReceiveEventApNotification()
	{
		// For each server push time, it schedules a notification at the same time of day for the
		// coming seven days, skipping any already past. Each one gets one of two messages chosen
		// at random.
		System.Random rand = new System.Random();

		string title = Localization.GetString("015000082");
		string[] messageArray = new string[2]{ Localization.GetString("015000083"), Localization.GetString("015000084") };

		if (GameAPI.Instance.GetEvent_Get_Push_At() != null &&
		GameAPI.Instance.GetEvent_Get_Push_At().time.Length > 0)
		{
			long now = Utility.GetTimestamp(DateTime.Now);
			for (int i = 0; i < GameAPI.Instance.GetEvent_Get_Push_At().time.Length; ++i)
			{
				long push = GameAPI.Instance.GetEvent_Get_Push_At().time[i] - now;

				for (int j = 0; j < 7; ++j) //未來的七天內推播
				{
					// Example: a push time one hour ago gives -3600, which is skipped, then 82800,
					// 169200 and so on, for six notifications in total.
					if (push + (86400 * j) > 0)
					{
						API.Instance.RegisterLocalNotification(title, messageArray[rand.Next(2)], (int)push + (86400 * j));
					}
				}
			}
		}
	}

	#endregion	

	public string OpenStageConfirm(string stageKey)
	{
		string sub_title = string.Empty;
		string returnString = string.Empty;
		string tmp = string.Empty;
        bool checkReturn;

		// Builds the text explaining why a stage is still locked: one line for each unfinished
		// prerequisite stage and one for a missing player level. An empty result means nothing
		// blocks the stage.
		APIClass.Master_Data_Daily.Stage_Data stageData = GameAPI.Instance.GetMaster_Data_Daily().stage_data.GetData(stageKey);
		if (stageData.conditions.stage_clear.Length > 0)
		{
			string area_type;
			APIClass.Master_Data_Daily.Stage_Data tmpStage;
			string tmpStageString;
			foreach (string stageId in stageData.conditions.stage_clear)
			{
                checkReturn = true;
				area_type = ((int)DataManager.Instance.GetStageAreaType(stageId)).ToString();
				// IsEventStage is asked about the target stageKey, so every prerequisite is looked
				// up in the progress table (event or main) chosen by the target stage.
				if (GameManager.Instance.IsEventStage(stageKey))        //判斷獎勵關卡主線
				{
					if (GameAPI.Instance.GetPlayer_Event_Stage().stage_data.ContainsKey(area_type) &&
						GameAPI.Instance.GetPlayer_Event_Stage().stage_data.GetData(area_type).stage.ContainsKey(stageId) &&
						GameAPI.Instance.GetPlayer_Event_Stage().stage_data.GetData(area_type).stage.GetData(stageId).is_finished)
					{
                        checkReturn = false;
					}
				}
				else
				{
					if (GameAPI.Instance.GetPlayer_Stage().stage_data.ContainsKey(area_type) &&
						GameAPI.Instance.GetPlayer_Stage().stage_data.GetData(area_type).stage.ContainsKey(stageId) && 
						GameAPI.Instance.GetPlayer_Stage().stage_data.GetData(area_type).stage.GetData(stageId).is_finished)
				    {
                        checkReturn = false;
				    }
				}
				// A prerequisite whose area or stage is missing from progress counts as unfinished
				// and is listed.
				if (checkReturn)
				{
					tmpStage = GameAPI.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId);
					if ((int)tmpStage.type == (int)ENUM.StageType.Main) //主線
					{
						sub_title = Localization.GetString("010000047");
					}
					else if ((int)tmpStage.type == (int)ENUM.StageType.Event) //活動
					{
						sub_title = Localization.GetString("010000048");
					}
					else
					{
						sub_title = string.Empty;
					}

					tmpStageString = string.Format(Localization.GetString("010000069"), sub_title, Localization.GetString(tmpStage.sub_title), Localization.GetString(tmpStage.name));
					// Lines are joined with a newline, and the first line has no leading
					// separator.
					returnString = returnString == string.Empty ? tmpStageString : returnString + "\n" + tmpStageString;
				}
			}
		}
		// Compares the cached player level against the required level; a required level of 0 or
		// less never adds a line.
		if ((int)stageData.conditions.user_lv > 0 && GameAPI.Instance.GetPlayer_Me().user_data.level < (int)stageData.conditions.user_lv)
		{
			tmp = string.Format(Localization.GetString("010000068"),stageData.conditions.user_lv);
			returnString = returnString == string.Empty ? tmp : returnString + "\n" + tmp;
		}

		return returnString;
	}

	/// <summary>
	/// Opens the shop store red point.
	/// </summary>
	System.Collections.Generic.List<long> openRedPointTimeList = new System.Collections.Generic.List<long>();
	/// <summary>
	/// openRedPointTimeList keeps every time already scheduled, and it is not emptied, so the same
	/// time is never scheduled twice. openShopStoreRedPoint is set true by the coroutine once a
	/// scheduled time has passed.
	/// </summary>
	public bool openShopStoreRedPoint = false;
	public void RegisterOpenShopStoreRedPoint(long time)
	{
		//超過設定時間不重複註冊
		if (Utility.GetTimestamp(DateTime.Now) >= time)
			return;
		//重複時間註冊不重複註冊
		if (openRedPointTimeList.Contains(time))
			return;

		openRedPointTimeList.Add(time);

		StartCoroutine(OpenRedPoint(time));
	}
	private IEnumerator OpenRedPoint(long time)
	{
		// The condition is checked on every frame. Because it is strictly greater than, the flag
		// flips in the first frame after the timestamp's second has passed.
		yield return new WaitUntil(() => { return Utility.GetTimestamp(DateTime.Now) > time; });
		openShopStoreRedPoint = true;
	}

	#region PlayerPrefs

	/// <returns><c>true</c>, if perfs contain key was playered, <c>false</c> otherwise.</returns>
	/// <param name="playerPerfsKey">Player perfs key.</param>
	/// <param name="targetKey">Target key.</param>
	public bool PlayerPerfsContainKey(string playerPerfsKey, string targetKey)
	{
		// The stored value is a comma-separated list, and only exact elements match. Example:
		// "a,b,c" contains "b" but not "bc".
		if (ObscuredPrefs.HasKey(playerPerfsKey))
		{
            string rawValueString = ObscuredPrefs.GetString(playerPerfsKey);
            List<string> valueList = rawValueString.Split(',').ToList();
			if (valueList.Contains(targetKey))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Appends with a comma and does not check for duplicates. A first value is stored alone, and a
	/// second "b" after "a" gives "a,b".
	/// </summary>
	public void SetPlayerPerfsValue(string playerPerfsKey, string targetValue)
	{
		if (ObscuredPrefs.HasKey(playerPerfsKey))
		{
			string totalValue = ObscuredPrefs.GetString(playerPerfsKey);
			ObscuredPrefs.SetString(playerPerfsKey, totalValue + "," + targetValue);
		}
		else
		{
			ObscuredPrefs.SetString(playerPerfsKey, targetValue);
		}
	}
	#endregion

	#region
	/// <summary>
	/// 取得使用隊伍中的第一個CHAR ID，給RECOMMAND LIST使用
	/// </summary>
	/// <returns>The first char identifier in use party.</returns>
	public string GetFirstCharIdInUseParty()
	{
		// Looks up the active party by its number as a string and returns the first non-zero id,
		// since 0 marks an empty slot. All-zero slots give an empty string.
		foreach (int id in GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()])
		{
			if (id != 0)
				return id.ToString();
		}
		return string.Empty;
	}
	#endregion

	#region UI Restrict  裝備 合成 背包 角色
	/// <summary>
	/// 檢查UI是否可用
	/// </summary>
	public void CheckUIActive(
		GameObject button, 
		EventListener.VoidDelegate buttonClickedAction, 
		ENUM.UI_ACTIVE_TYPE uiActiveType,
		string hintKey = "016000076")
	{
		// Unlocked buttons show in white with their click handler and a hidden tip. Locked buttons
		// turn gray, lose their click handler and show the hint text with the activation level
		// formatted in. The button needs "main", "unLockTip" and "unLockTip/Tip_Text" children.
		int playerLv = GameAPI.Instance.GetPlayer_Me().user_data.level;
		int activeLv = GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData(((int)uiActiveType).ToString()).act_lv;
		bool isAchieve = playerLv >= activeLv;
		Color viewColor = isAchieve ? Color.white : Color.gray;
		EventListener.VoidDelegate viewClickedAction = isAchieve ? buttonClickedAction : null;
		string hintText = isAchieve ? string.Empty : Localization.GetString(hintKey, activeLv);

		Utility.SetColor(button.transform.Find("main"), viewColor);
		button.transform.Find("unLockTip").gameObject.SetActive(!isAchieve);
		EventListener.Get(button).onClick = viewClickedAction;
		Utility.GetComponent<Text>(button, "unLockTip/Tip_Text").text = hintText;
	}

	public bool UIAchieveActiveLv(ENUM.UI_ACTIVE_TYPE uiActiveType)
	{
		// Same level comparison as CheckUIActive without touching any UI; reaching the level
		// exactly counts as unlocked.
		int playerLv = GameAPI.Instance.GetPlayer_Me().user_data.level;
		int activeLv = GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData(((int)uiActiveType).ToString()).act_lv;
		return playerLv >= activeLv;
	}
	#endregion

	#region 活動關卡及區域判斷
	/// <summary>
	/// 判斷是否為活動關卡
	/// </summary>
	/// <returns><c>true</c>, if event stage was ised, <c>false</c> otherwise.</returns>
	/// <param name="stageId">Stage identifier.</param>
    public bool IsEventStage(string stageId)
	{
        // Both range bounds are inclusive, so a stage type equal to either bonus map bound counts
        // as an event stage.
        return (GameAPI.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId).type >=
		        GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.bonus_map_type_min) &&
            (GameAPI.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId).type <=
		         GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.bonus_map_type_max);
	}

	/// <summary>
	/// 判斷是否為活動區域
	/// </summary>
	/// <returns><c>true</c>, if event Area was ised, <c>false</c> otherwise.</returns>
	/// <param name="areaId">Area identifier.</param>
	public bool IsEventArea(string areaId)
	{
        // Uses the area's group against the same inclusive range that IsEventStage uses for stage
        // types.
        return (GameAPI.Instance.GetMaster_Data_Month().area_data.area.GetData(areaId).group >=
		        GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.bonus_map_type_min) &&
            (GameAPI.Instance.GetMaster_Data_Month().area_data.area.GetData(areaId).group <=
		         GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.bonus_map_type_max);
	}

	/// <summary>
	/// 取得同群組區域的關卡總星數
	/// </summary>
	public int GetEventStageTotalStarCount(string areaId)
	{
        // Sums the star counts of every stage in every area that shares this area's group,
        // including the area itself. Groups are compared as strings.
        string group = GameAPI.Instance.GetMaster_Data_Month().area_data.area.GetData(areaId).group.ToString();
		int starCount = 0;

		foreach(string tmpAreaId in GameAPI.Instance.GetMaster_Data_Month().area_data.area.data_Dict.Keys)
		{
			APIClass.Master_Data_Month.Area areaData = GameAPI.Instance.GetMaster_Data_Month().area_data.area.GetData(tmpAreaId);
			if (Utility.LoadString(areaData.group, string.Empty) == group)
			{
				foreach(string stageId in areaData.stages.Keys)
				{
					starCount += DataManager.Instance.GetStageStarCount(stageId);
				}
			}
		}
		
		return starCount;
	}
	#endregion
	
    #region IAP
    public void InitIAPInfo(string[] productIdArray, UnityAction _actionAfterInitComplete = null)
    {
        // The callback is stored until the product query succeeds. On iPhone the store is
        // initialized first and the product id array is carried through userData to OniOSInit;
        // other platforms query product info directly.
        actionAfterInitComplete = _actionAfterInitComplete;

        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                API.Instance.iOSIAPInit(productIdArray, OniOSInit, productIdArray);
                break;
            default:
                API.Instance.QueryProductInfo(productIdArray, GameAPI.Instance.PUBLICKEY, OnQueryProductInfo);
                break;
        }
    }

    void OniOSInit (bool isSuccess, object userData)
    {
        // The product query runs whatever isSuccess says, using the id array passed through
        // userData.
        string[] productIdArray = userData as string[];
        API.Instance.QueryProductInfo(productIdArray, GameAPI.Instance.PUBLICKEY, OnQueryProductInfo);
    }

    void OnQueryProductInfo(bool isSuccess, object userData)
    {
        // On success the stored callback runs once and is cleared. On failure a message with
        // BackPanel is shown and the callback stays stored.
        if (isSuccess)
        {
            if (actionAfterInitComplete != null)
            {
                actionAfterInitComplete();
            }
            actionAfterInitComplete = null;
        }
		else
		{
			PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.BackPanel);
		}
    }

    public void Purchase(string product_serial_number, string product_id, UnityAction buy_success_action = null)
    {
        // The button lock is held from here until the result check succeeds or gives up, and any
        // failure on the way releases it.
        GameManager.Instance.SetButtonLock(true);

        GameAPI.Instance.Player_Buy_Quartz_Order(product_serial_number, (isSuccess, errorCode, userData) => 
        {
            if(isSuccess)
            {
				// The server order number and the game order id from the order response are both
				// passed to the store purchase.
				string orderId = GameAPI.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.server_number;
                string gameOrderId = GameAPI.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.gameorder;
				
				API.Instance.Purchase(product_id, gameOrderId, orderId, GameAPI.Instance.PlatformID, GameAPI.Instance.PUBLICKEY, (isSuccess2, userData2) => 
				{
					if (isSuccess2)
					{
						// The result check starts at retry 0 once the store purchase reports
						// success.
						ResultCheck(0, product_id, buy_success_action);
					}
					else
					{
						GameManager.Instance.SetButtonLock(false);
						buy_success_action = null;
						PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm);
                    }
				});
            }
			else
			{
				GameManager.Instance.SetButtonLock(false);
				buy_success_action = null;
				PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm);
			}
        }, true, null);
    }
    
    void ResultCheck(int retry, string product_id, UnityAction buy_success_action = null)
    {
        API.Product mProduct = new API.Product();

        // Reads the game order id again from the cached order response. If several products share
        // the id, the last one wins; with no match, a default Product is used in the event logs.
        string _gameOrderId = GameAPI.Instance.GetPlayer_Buy_Quartz_Order().buy_quartz_order.gameorder;
        foreach(API.Product product in API.Instance.GetProductInfo().products)
        {
            if(product.id == product_id)
            {
                mProduct = product;
            }
        }

        GameAPI.Instance.Player_Buy_Quartz_Result(_gameOrderId, (isSuccess, errorCode, userData) => 
        {
            if(isSuccess)
            {
                if(GameAPI.Instance.GetPlayer_Buy_Quartz_Result().is_first_topup)
                {
                    API.EventLog("FIRST_PAY", new string[]{ "0", mProduct.currencyCode, Utility.LoadFloat(mProduct.price, 0f).ToString()});
                }

                // The store event's first argument is "1" on Android and empty on other platforms.
                string google_iap_bool = string.Empty;
                switch(Application.platform)
                {
                    case RuntimePlatform.Android:
                    {
                        google_iap_bool = "1";
                        break;
                    }
                    case RuntimePlatform.IPhonePlayer:
                    {
                        break;
                    }
                }
                API.EventLog("STORE_COIN", new string[]{ google_iap_bool, "0", mProduct.currencyCode, Utility.LoadFloat(mProduct.price, 0f).ToString()});
               
                if(buy_success_action != null) { buy_success_action(); }
                buy_success_action = null;
                GameManager.Instance.SetButtonLock(false);
            }
            else
            {
                // A failed result check increases the retry count and goes through CheckOrder,
                // which decides whether to wait and try again.
                retry ++;
                CheckOrder(retry, product_id, buy_success_action);
            }
        }, true, null);
    }

    void CheckOrder(int retry, string product_id, UnityAction buy_success_action = null)
    {
        // Retries every 2 seconds while retry stays below 15. ResultCheck therefore runs with
        // retry 0 through 14, which is 15 calls with 28 seconds of waiting. After that, buttons
        // unlock and a failure message is shown.
        if(retry < 15)
        {
            Sequence part1Sequence = DOTween.Sequence();
            part1Sequence.AppendInterval(2f).AppendCallback(()=>
            {
                ResultCheck(retry, product_id, buy_success_action);
            });
        }
        else
        {
            GameManager.Instance.SetButtonLock(false);
            buy_success_action = null;
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("001000027"), MessageType.Confirm);
        }
    }
    #endregion
}
