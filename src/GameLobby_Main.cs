/*
 * Runs the game's main lobby screen. It wires up the menu buttons and shows a scrolling banner
 * strip. It animates the player's active guardian character with speech bubbles and voice lines,
 * and it keeps red-dot badges and the travel shop countdown in step with server and local data.
 * Entering the lobby (In) requests spot flags, banners and guardian assets, and it calls base.In
 * only after asset preloading finishes. OnIn then starts chat and runs tutorial story checks one
 * at a time through m_QueueInfo; once those are done it walks a second queue of automatic pop-ups
 * (big banner, daily sign-in, event purchase offer, then a closing step). OnOut kills the looping
 * tweens and clears the badges.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using ElneRo;
using System;
using CLASS;

using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using ENUM;
using Spine.Unity;
using System.Collections;

public class GameLobby_Main : GamePanel
{
    public RawImage bg_RawImage;
    /// <summary>
    /// Scroller that calls UpdateBanner with a page index; OnGetBanner sets it up with the banner
    /// count and the page to start on.
    /// </summary>
    public InfiniteScroll _bannerScroll;

	/// <summary>
	/// Spine graphic for the guardian in use. In keeps it transparent and inactive, and ShowSpine
	/// reveals it only after its animation state exists and tracks are set.
	/// </summary>
	public SkeletonGraphic guardian_obj;

    /// <summary>
    /// Speech bubble that ShowCharLog scales between 0 and 1; Out snaps it to scale zero.
    /// </summary>
    public GameObject talk_obj;

    public GameObject banner_obj;

    /// <summary>
    /// Tip bubble that ShowStageTip pops in and out, only when the area of the player's latest
    /// stage has a map reward entry.
    /// </summary>
    public GameObject stageTip_obj;

    /// <summary>
    /// Parent whose children are named by banner index ("0", "1", ...). UpdateBanner finds a page
    /// by that name and BannerActionFunction parses the name back into an index.
    /// </summary>
    public GameObject bannerList;

    public GameObject travelShop_btn;
    public GameObject shop_btn;
    public GameObject IAP_btn;
    public GameObject improve_btn;
    public GameObject improve_red_point_obj;
    public GameObject gacha_btn;
    public GameObject gacha_red_point_obj;
    public GameObject event_btn;
    public GameObject event_red_point_obj;
    public GameObject story_btn;
    public GameObject rank_btn;
    public GameObject news_btn;
    public GameObject guard_btn;
    public GameObject options_btn;
    public GameObject chat_btn;

    public Marquee marqueeScript;

    /// <summary>
    /// Speech sequence. ShowCharLog kills the old one before building a new one, so only one line
    /// cycle runs at a time.
    /// </summary>
    Sequence m_DialogSequence;

	/// <summary>
	/// Repeating blink timer for the guardian, built in ShowSpine.
	/// </summary>
	Sequence spineSequence;
    Sequence stageTipSequence;

	/// <summary>
	/// Key of the guardian marked in use. While it is empty, In skips the Spine load and OnIn skips
	/// the login line.
	/// </summary>
	string guardkey = string.Empty;
	/// <summary>
	/// Parallel arrays: one random index picks both a touch line and its voice clip, so both need
	/// three entries in matching order.
	/// </summary>
	string[] touchVoice = new string[3];
	string[] touchMsg = new string[3];

	/// <summary>
	/// Banner page shown last; OnGetBanner passes it to SetInfo so a reloaded list opens on the
	/// same page.
	/// </summary>
	int viewIndex = 0;

	/// <summary>
	/// Tutorial story checks, run one at a time by NextQueue; m_CurrentQueueInfo holds the step
	/// that was last taken off the queue.
	/// </summary>
	Queue<QueueInfo> m_QueueInfo = new Queue<QueueInfo>();
	QueueInfo m_CurrentQueueInfo;

    /// <summary>
    /// Automatic lobby pop-up checks, run in order by CheckNextPopupQueue and refilled by it when
    /// the queue runs dry.
    /// </summary>
    Queue<UnityEngine.Events.UnityAction> checkPopupQueue = new Queue<UnityEngine.Events.UnityAction>();

    public Text improve_Btn_Title_Text;
    public Text gacha_Btn_Title_Text;
    public Text event_Btn_Title_Text;
    public Text story_Btn_Title_Text;


    bool m_IsNotification = false;

	/// <summary>
	/// URLs whose download has already been started, so a page shown again before its sprite
	/// arrives does not start a second download. mSpriteDic maps URLs to sprites and is handed to
	/// the downloader.
	/// </summary>
	List<string> alreadyLoad = new List<string>();
	Dictionary<string, Sprite> mSpriteDic = new Dictionary<string, Sprite>();
	public Image loading_Image;

    /// <summary>
    /// All buttons share OnClickFunction, which tells them apart by comparing references. Each
    /// button label lives in a child named "Btn_Text" and is filled from a localization key.
    /// </summary>
    void Start()
    {
        EventListener.Get(travelShop_btn).onClick = OnClickFunction;
        EventListener.Get(shop_btn).onClick = OnClickFunction;
        EventListener.Get(IAP_btn).onClick = OnClickFunction;
        EventListener.Get(gacha_btn).onClick = OnClickFunction;
        EventListener.Get(event_btn).onClick = OnClickFunction;
        EventListener.Get(story_btn).onClick = OnClickFunction;
        EventListener.Get(news_btn).onClick = OnClickFunction;
        EventListener.Get(options_btn).onClick = OnClickFunction;
        EventListener.Get(chat_btn).onClick = OnClickFunction;
        EventListener.Get(rank_btn).onClick = OnClickFunction;
        EventListener.Get(improve_btn).onClick = OnClickFunction;
        EventListener.Get(guard_btn.gameObject).onClick = OnClickFunction;

        Utility.GetComponent<Text>(travelShop_btn, "Btn_Text").text = Localization.GetString("001000042");
        Utility.GetComponent<Text>(shop_btn, "Btn_Text").text = Localization.GetString("026000033");
        Utility.GetComponent<Text>(IAP_btn, "Btn_Text").text = Localization.GetString("016000092");
        Utility.GetComponent<Text>(rank_btn, "Btn_Text").text = Localization.GetString("031000024");
        Utility.GetComponent<Text>(news_btn, "Btn_Text").text = Localization.GetString("017000012");
        Utility.GetComponent<Text>(options_btn, "Btn_Text").text = Localization.GetString("016000055");

        improve_Btn_Title_Text.text = Localization.GetString("016000056");
        gacha_Btn_Title_Text.text = Localization.GetString("009000023");
        event_Btn_Title_Text.text = Localization.GetString("016000057");
        story_Btn_Title_Text.text = Localization.GetString("016000058");

        // Fills the pop-up queue once per component lifetime. After that, CheckNextPopupQueue
        // refills it whenever it is found empty.
        AddCheckPopupQueueList();
    }

    void Update()
    {
        // Polled every frame, so the travel shop button's visibility and countdown follow the
        // clock without a separate timer.
        CheckGetTravelShopOpenStatus();
    }

    /// <summary>
    /// Repeats the unlock tints from In so the buttons match the player's current level whenever
    /// the lobby regains focus.
    /// </summary>
    public override void OnFocus()
    {
        
        // ui_activate_data entry "3" gives the unlock level for the rank button and entry "7" the
        // level for the improve button. For example, with act_lv 10, a level 10 player gets a
        // white button and a level 9 player gets a gray one.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("3").act_lv)
        {
            rank_btn.transform.SetColor(Color.white);
        }
        else
        {
            rank_btn.transform.SetColor(Color.gray);
        }


        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("7").act_lv)
        {
            improve_btn.transform.parent.SetColor(Color.white);
            // Both branches set this overlay to fully transparent, so only the parent's tint shows
            // whether the button is locked.
            Utility.GetComponent<Image>(improve_btn, "Image").color = new Color(0, 0, 0, 0);
        }
        else
        {
            improve_btn.transform.parent.SetColor(Color.gray);
            Utility.GetComponent<Image>(improve_btn, "Image").color = new Color(0, 0, 0, 0);
        }

        // Replaces any chat notification handler with this panel's own, then syncs the badge with
        // whatever notification is already pending.
        MonoBehaviourSingleton<ChatManager>.Instance.onNotification = OnNotification;
        SetChatNotification(MonoBehaviourSingleton<ChatManager>.Instance.HasNotification());
    }

    /// <summary>
    /// Only ever turns the badge on. Clicking the chat button is what turns it off.
    /// </summary>
    private void OnNotification(ChatManager.Channel channel, bool isOn)
    {
        if (isOn)
        {
            m_IsNotification = true;
            SetChatNotification(true);
        }
    }

    private void SetChatNotification(bool isOn)
    {

        if (chat_btn != null)
        {
            Utility.GetGameObject(chat_btn, "RedPoint_Image").SetActive(isOn);
        }

    }

    /// <summary>
    /// Callback for the spot list request made in In. On failure every badge keeps its current
    /// state.
    /// </summary>
    private void OnSystem_Spot_List(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The top bar panel may not be available, so it is fetched and null-checked before its
            // event stage badge is set.
            if (PanelManager.Instance.GetPanelScript<GameLobby_Top>(GamePanelType.GameLobby, PanelType.Top) != null)
            {
                PanelManager.Instance.GetPanelScript<GameLobby_Top>(GamePanelType.GameLobby, PanelType.Top).SetEventStageBtnRedPoint(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.event_stage);
            }
 
            // The improve badge lights if any of six content flags is set, but only once the
            // improve button is unlocked. A player below the unlock level never sees it.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("7").act_lv)
            {
                improve_red_point_obj.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.dungeon_coin ||
                    MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.dungeon_exp ||
                    MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.dungeon_frag ||
                    MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.explore ||
                    MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.arena ||
                    MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.cave);
            }
            else
            {
                improve_red_point_obj.SetActive(false);
            }


            gacha_red_point_obj.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.gacha);

            // Turns the event badge on at the first true activity flag and stops looking. Nothing
            // here turns it off; OnOut does that when the lobby closes.
            foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.activity.Keys)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.activity[key])
                {
                    event_red_point_obj.SetActive(true);
                    break;
                }
            }

            // The bottom bar's practice badge shows when either the practice flag or the soul flag
            // is set.
            bool isShow = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.practice || MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Spot_List().spot_list.soul;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Bottom>(GamePanelType.GameLobby, PanelType.Bottom).SetPracticeBtnRedPoint(isShow);
        }
    }

    public override void In()
    {
        // Both server requests here are asynchronous. Their results arrive later in
        // OnSystem_Spot_List and OnGetBanner.
        MonoBehaviourSingleton<GameAPI>.Instance.System_Spot_List(OnSystem_Spot_List,true);

        guardian_obj.color = new Color(1, 1, 1, 0);

        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("3").act_lv)
        {
            rank_btn.transform.SetColor(Color.white);
        }
        else
        {
            rank_btn.transform.SetColor(Color.gray);
        }

        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("7").act_lv)
        {
            improve_btn.transform.parent.SetColor(Color.white);
            Utility.GetComponent<Image>(improve_btn, "Image").color = new Color(0, 0, 0, 0);
        }
        else
        {
            improve_btn.transform.parent.SetColor(Color.gray);
            Utility.GetComponent<Image>(improve_btn, "Image").color = new Color(0, 0, 0, 0);
        }

        // The answer arrives in OnGetBanner; the arguments 2 and "zh-TW" are passed through
        // unchanged.
        MonoBehaviourSingleton<GameAPI>.Instance.System_Get_Banner(2, "zh-TW",  OnGetBanner, true);
        
		guardian_obj.gameObject.SetActive(false);

        // Looks for a guardian with guardian_using == 1. If more than one is marked, the last one
        // enumerated wins, because each match overwrites guardkey and both touch arrays.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian() != null)
        {
            foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.data_Dict.Keys)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(key).guardian_using == 1)
                {
                    guardkey = key;
                    touchMsg = new string[3] { MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(key).touch_word_1,
                        MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(key).touch_word_2,
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(key).touch_word_3 };

                    touchVoice = new string[3] { MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(key).touch_voice_1,
                        MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(key).touch_voice_2,
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(key).touch_voice_3 };

                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianSpine(key);
                }
            }
        }

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("lobby_bg", bg_RawImage);
        MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");
        // With a guardian key set, the Spine data is loaded into guardian_obj, and the load
        // callback starts ShowSpine as a coroutine on this component.
        if (Utility.StringCheck(guardkey))
		{
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianSpine(guardkey, guardian_obj, true, () =>
			{
				StartCoroutine(ShowSpine());
			});
		}

        CheckShowShopStoreRedPoint();

        // Asks for travel shop data at most once for each time the DataManager flag is raised.
        CheckGetTravelShopData();

		// Spins the loading icon one full turn per second with no loop limit (-1). UpdateBanner
		// and onBannerDownload only show or hide it.
		loading_Image.transform.DOLocalRotate(new Vector3(0, 0, -360), 1, RotateMode.FastBeyond360).SetLoops(-1);
        // base.In runs only after preloading completes, so the panel's own entry waits for the
        // assets. The lobby music is requested again at that point.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload( () => {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");
            base.In();
        } , true , false);
    }

	/// <summary>
	/// Waits one frame at a time until Initialize has produced an AnimationState, since setting
	/// animations or activating the graphic earlier would have nothing to drive.
	/// </summary>
	IEnumerator ShowSpine()
	{
		guardian_obj.Initialize(true);

		yield return new WaitUntil(() => guardian_obj.AnimationState != null);

		guardian_obj.gameObject.SetActive(true);

		// Track 0 loops the idle pose, track 2 loops an effect, and track 1 plays a one-shot eye
		// animation on top without interrupting either.
		guardian_obj.AnimationState.SetAnimation(0, "idle", true);
		guardian_obj.AnimationState.SetAnimation(2, "fx_A", true);

		spineSequence = DOTween.Sequence();
        // Random.Range is evaluated once, when the sequence is built. Every loop therefore waits
        // the same time, for example 4.2 s between blinks, until the next visit builds a new
        // sequence.
        spineSequence.AppendInterval(UnityEngine.Random.Range(3f, 6f)).AppendCallback(() =>
        {
            guardian_obj.AnimationState.SetAnimation(1, "eye", false);
        }).SetLoops(-1);

        // Alpha goes back to 1 only after the animations are running, so the character never
        // appears in a still pose.
        guardian_obj.color = new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// If chat is already connected, the badge is synced now. If a connection has to be made, the
    /// badge is left to OnNotification.
    /// </summary>
    protected override void OnIn()
    {
        MonoBehaviourSingleton<ChatManager>.Instance.onNotification = OnNotification;

        if (!MonoBehaviourSingleton<ChatManager>.Instance.IsConnected)
        {
            MonoBehaviourSingleton<ChatManager>.Instance.Connect();
        }
        else
        {
            SetChatNotification(MonoBehaviourSingleton<ChatManager>.Instance.HasNotification());
        }

        // With no story playing, queues the force, level and event story checks (unless tutorials
        // are disabled) and starts the queue. If nothing was queued, NextQueue goes straight to
        // the pop-up checks.
        if (!EventManager.Instance.IsPlaying)
        {
            if (!GameSettings.Instance.DisableTutorial)
            {
                SetQueue(CheckForceEvent);
                SetQueue(CheckLevelEvent);
                SetQueue(CheckEventEvent);
            }


            NextQueue();
        }
        else
        {
            // While a story event is playing, shows the guardian's login line and then keeps
            // cycling idle lines.
            if (guardkey != string.Empty)
            {
                ShowCharLog("In", true);
            }
        }

        // The last key of stage group "1" is taken as the latest stage. This needs at least one
        // entry, relies on the dictionary's enumeration order, and throws if area_of_stage has no
        // entry for that stage.
        string laststage_id = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData("1").stage.data_Dict.Keys.Last();

        string area_id = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area_of_stage[laststage_id];

        if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().map_reward_data.ContainsKey(area_id))
        {
            ShowStageTip();
        }
        _bannerScroll.AutoScroll();
    }

    /// <summary>
    /// Kill(true) completes each sequence before killing it. Clearing skeletonDataAsset drops the
    /// guardian, so the next In has to load it again.
    /// </summary>
    protected override void OnOut()
    {
        improve_red_point_obj.SetActive(false);
        gacha_red_point_obj.SetActive(false);
        event_red_point_obj.SetActive(false);
        guardian_obj.skeletonDataAsset = null;

        m_DialogSequence.Kill(true);
        spineSequence.Kill(true);
        stageTipSequence.Kill(true);
        marqueeScript.Stop();
        _bannerScroll.Reset();
    }

    /// <summary>
    /// Passes itself as the finish callback, so after each forced story ends it checks for another
    /// one. The queue moves on only when no forced story ID is left.
    /// </summary>
    void CheckForceEvent()
    {
        string forceStoryID = EventManager.Instance.GetForceStoryID();
        if (forceStoryID.StringCheck())
        {
            EventManager.Instance.CheckEvent(EventManager.StoryType.ForceTutorial, forceStoryID, CheckForceEvent);
        }
        else
        {
            NextQueue();
        }
    }

    /// <summary>
    /// Skips to the next step if the lobby is no longer in. The story ID it looks up depends on the
    /// player's current level, and it re-checks after each story in the same way as
    /// CheckForceEvent.
    /// </summary>
    void CheckLevelEvent()
    {
        if (!IsIn)
        {
            NextQueue();
            return;
        }

        string levelStoryID = EventManager.Instance.GetLevelStoryID(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level);
        if (levelStoryID.StringCheck())
        {
            EventManager.Instance.CheckEvent(EventManager.StoryType.LevelTutorial, levelStoryID, CheckLevelEvent);
        }
        else
        {
            NextQueue();
        }
    }
    /// <summary>
    /// Same repeat-until-none pattern as the other checks, for event stories. It is the last step
    /// queued by OnIn.
    /// </summary>
    void CheckEventEvent()
    {
        if (!IsIn)
        {
            NextQueue();
            return;
        }

        string EventStoryID = EventManager.Instance.GetEventStoryID();
        if (EventStoryID.StringCheck())
        {
            EventManager.Instance.CheckEvent(EventManager.StoryType.EventTutorial, EventStoryID, CheckEventEvent);
        }
        else
        {
            NextQueue();
        }

        
    }


    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        // Snaps the bubble shut at once instead of tweening, so it starts hidden the next time the
        // lobby opens.
        talk_obj.transform.localScale = Vector3.zero;
        base.Out(action);
    }

    /// <summary>
    /// One cycle lasts about 4.5 s: the bubble stays hidden for 2 s, pops in over 0.25 s, gets its
    /// text, shows for 2 s, then shrinks over 0.25 s. The reward check is repeated when the text is
    /// set, so the bubble stays blank if the area no longer has a reward entry.
    /// </summary>
    void ShowStageTip()
    {
        stageTipSequence.Kill(true);

        stageTipSequence = DOTween.Sequence()
            .PrependCallback(() =>
            {
                Utility.GetComponent<Text>(stageTip_obj, "Tip_Text").text = string.Empty;
            }).AppendInterval(2)
            .Append(stageTip_obj.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), .25f).SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                string laststage_id = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData("1").stage.data_Dict.Keys.Last();

                string area_id = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area_of_stage[laststage_id];

                if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().map_reward_data.ContainsKey(area_id))
                {
                    Utility.GetComponent<Text>(stageTip_obj, "Tip_Text").text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().map_reward_data.GetData(area_id).lobby_word);
                }
            }).AppendInterval(2)
            .Append(stageTip_obj.GetComponent<RectTransform>().DOScale(new Vector3(0, 0, 1), .25f).SetEase(Ease.InBack))
            .AppendCallback(() =>
            {
                // Restarts by rebuilding the sequence rather than using SetLoops, so each cycle
                // re-reads the stage data. The cycle continues until OnOut kills it.
                ShowStageTip();
            });
    }

	void ShowCharLog(string type, bool isLoop)
	{
		// type "touch" picks a random touch line and type "In" picks the login line. Any other
		// type gives the idle line, but only when isLoop is true; otherwise word and voice stay
		// empty.
		m_DialogSequence.Kill(true);

        // One cycle takes about 13.5 seconds: a 0.25 s pop-in, then the line is set and the voice
        // plays, 5 s of showing the line, a 0.25 s shrink, then 8 s of silence before the next idle line.
        m_DialogSequence = DOTween.Sequence()
            .PrependCallback(() =>
            {
                Utility.GetComponent<Text>(talk_obj, "Talk_Text").text = string.Empty ;
            })
            .Append(talk_obj.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), .25f).SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                string word = string.Empty;
                string voice = string.Empty;
                if (type == "touch")
                {
                    System.Random rand = new System.Random();
                    // Next(0, 3) returns 0, 1 or 2, matching the three entries of the touch
                    // arrays.
                    int index = rand.Next(0, 3);

                    word = touchMsg[index];
                    voice = touchVoice[index];
                }
                else
                {
                    if (type == "In")
                    {
                        word = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(guardkey).login_word;
                        voice = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(guardkey).login_voice;
                    }
                    else if (isLoop)
                    {
                        word = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(guardkey).idle_word;
                        voice = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(guardkey).idle_voice;
                    }
                }


                // word is a localization key and voice is a clip name, both taken from the
                // guardian master data.
                Utility.GetComponent<Text>(talk_obj, "Talk_Text").text  = Localization.GetString(word);
                MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(voice);
            })
            .AppendInterval(5)
            .Append(talk_obj.GetComponent<RectTransform>().DOScale(new Vector3(0, 0, 0), .25f).SetEase(Ease.InBack))
            .AppendInterval(8)
            .AppendCallback(() =>
            {
                // Rebuilds with an empty type, so a touch or login line is followed by idle lines
                // every cycle, for as long as the sequence is not killed.
                if (isLoop)
                {
                    ShowCharLog(string.Empty, true);
                }
            });


	}

	//check banner

	public void UpdateBanner(int _index)
	{
        try
        {
            // There are three cases. If the sprite for the URL is cached, it is assigned at once.
            // If no download has started yet, the spinner is shown and a download begins. If a
            // download is already under way, nothing happens. Any exception, such as a missing
            // child or a bad index, is caught and logged.
            viewIndex = _index;

            APIClass.System_Get_Banner.Banner_Data banner_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Banner().banner_data.GetDataByIndex(viewIndex);
            // The click handler is assigned again each time a page is shown, so the child named by
            // the index must already exist.
            EventListener.Get(bannerList.transform.Find(viewIndex.ToString()).gameObject).onClick = BannerActionFunction;

            if (mSpriteDic.ContainsKey(banner_Data.url))
            {
                Utility.GetComponent<Image>(bannerList.transform.Find(viewIndex.ToString()).gameObject, "Banner_Image").sprite = mSpriteDic[banner_Data.url];

            }
            else if (!alreadyLoad.Contains(banner_Data.url))
            {
                loading_Image.gameObject.SetActive(true);
                MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(banner_Data.url, Utility.GetComponent<Image>(bannerList.transform.Find(viewIndex.ToString()).gameObject, "Banner_Image"), onBannerDownload, mSpriteDic);
                // The URL is recorded as soon as the request is made, so later calls for the same
                // page wait on this download instead of starting another.
                alreadyLoad.Add(banner_Data.url);
            }

        }
        catch
        {
            Utility.DebugLog("UpdateBanner Error!");
        }
	}

    /// <summary>
    /// Completion callback for a banner download. It only hides the spinner, and the try block
    /// turns a missing spinner into a log line.
    /// </summary>
    private void onBannerDownload()
    {
        try
        {
            loading_Image.gameObject.SetActive(false);
        }
        catch
        {
            Utility.DebugLog("Banner download complete but gameobject is no found.");
        }
    }

    #region Click Event Handler

    void OnClickFunction(GameObject btn)
    {
        // Clicks are ignored until the lobby has fully entered.
        if (!IsIn)
            return;
        if (btn == travelShop_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.ShowPanel(GamePanelType.TravelShop); //旅行商人
            Utility.DebugLog("開啟旅行商人頁面");
        }
        else if (btn == shop_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Opening the shop clears the global flag, so CheckShowShopStoreRedPoint hides the
            // shop badge the next time In runs.
            GameManager.Instance.openShopStoreRedPoint = false;
            PanelManager.Instance.ShowPanel(GamePanelType.Shop, 0);
            Utility.DebugLog("開啟商城頁面");
        }
        else if (btn == IAP_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, IAP_Main.Type.IAP);
            PanelManager.Instance.ShowPanel(GamePanelType.IAP);
        } //IAP
        else if (btn == improve_btn)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("7").act_lv)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                PanelManager.Instance.ShowPanel(GamePanelType.Improve); //變強
                Utility.DebugLog("開啟挑戰頁面");
            }
            else
            {
                // Locked: shows a toast with the required level filled into the localized message,
                // instead of opening the panel.
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000059", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("7").act_lv) , 1);
            }
        } //挑戰
        else if (btn == gacha_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            Utility.DebugLog("開啟召喚頁面");
            PanelManager.Instance.ShowPanel(GamePanelType.GachaInfo); //召喚
        }
        else if (btn == event_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.ShowPanel(GamePanelType.Event); // 活動
            Utility.DebugLog("開啟活動頁面");
        }
        else if (btn == story_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            Utility.DebugLog("顯示故事關卡頁面");
            // Stage data is requested first; the stage panel opens in OnPlayerStage only if the
            // request succeeds.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage(OnPlayerStage);
        } //關卡
        else if (btn == rank_btn)
        {

            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("3").act_lv)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                PanelManager.Instance.ShowPanel(GamePanelType.Leaderboard); //排行榜
                Utility.DebugLog("顯示排行榜頁面");
            }
            else
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000059", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("3").act_lv) , 1);
            }


        } //排行
        else if (btn == news_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.ShowPopPanel(PopPanelType.News);
            Utility.DebugLog("顯示公告頁");
        } //公告
        else if (btn == options_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.ShowPopPanel(PopPanelType.Options);
            Utility.DebugLog("顯示系統選單頁面");
        }
        else if (btn == guard_btn)
        {
            // Touching the guardian restarts the speech cycle with a random touch line, then idle
            // lines.
            ShowCharLog("touch", true);
        }
        else if (btn == chat_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            SetChatNotification(false);
            ChatManager.Instance.OpenChatWindow();
        }
    }

	public void BannerActionFunction(GameObject btn)
	{
        // Parses the page object's name back into a banner index (default 0). The move codes open:
        // 1 shop, 2 gacha, 3 purchase, 4 event, 5 news, 6 stages after a data request, 7 improve.
        // Any other code does nothing.
        APIClass.System_Get_Banner.Banner_Data banner_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Banner().banner_data.GetDataByIndex(Utility.LoadInt(btn.name,0));

        switch (banner_Data.move)
        {
            case 1:
                PanelManager.Instance.ShowPanel(GamePanelType.Shop);
                break;
            case 2:
                PanelManager.Instance.ShowPanel(GamePanelType.GachaInfo);
                break;
            case 3:
                {
                    PanelManager.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, IAP_Main.Type.IAP);
                    PanelManager.Instance.ShowPanel(GamePanelType.IAP);
                }
                break;
            case 4:
                PanelManager.Instance.ShowPanel(GamePanelType.Event);
                break;
            case 5:
                PanelManager.Instance.ShowPopPanel(PopPanelType.News);
                break;
            case 6:
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage(OnPlayerStage);
                break;
            case 7:
                PanelManager.Instance.ShowPanel(GamePanelType.Improve);
                break;
            default:
                break;
        }
	}


	void OnGetBanner(bool isSuccess, int errorCode, object userData)
	{
		// On failure the banner area is left as it was.
		if (!isSuccess)
		{
			return;
		}

        // An empty list hides the whole banner block. Otherwise the scroller gets the page count
        // and starts on viewIndex.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Banner().banner_data.Count > 0)
		{
			_bannerScroll.SetInfo(UpdateBanner, viewIndex, MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Banner().banner_data.Count);
        }
        else
        {
            banner_obj.SetActive(false);
        }
    }
	/// <summary>
	/// Shared by the story button and banner move code 6.
	/// </summary>
	void OnPlayerStage(bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess)
		{
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Stage);
		}
		else
		{
			Debug.LogError("Request Player Stage Error!!!");
		}
	}

    #endregion

    #region Queue
    void CheckGetTravelShopData()
    {
        // One-shot flag: it is cleared before the request, so later visits do not ask again until
        // something raises it. The shop ID 6 is passed through unchanged.
        if (!DataManager.Instance.shouldGetTravelShopDataInGameLobby)
        {
            return;
        }
        DataManager.Instance.shouldGetTravelShopDataInGameLobby = false;
        DataManager.Instance.Player_Shop_Info(new int[] { 6 });
    }

    void CheckGetTravelShopOpenStatus()
    {
        // A close time of 0 means none is known, and the button is left as it is.
        if (DataManager.Instance.travelShopCloseTime == 0)
        {
            return;
        }

        TimeLeftInfo travelShopOpenTime = GameManager.Instance.CheckTimeLeft((long)DataManager.Instance.travelShopCloseTime, true);

        if (travelShopOpenTime.timeOut)
        {
            // The button is shown or hidden only when its state actually changes. While the shop
            // is open, the countdown text is rewritten every frame.
            if (travelShop_btn.activeSelf)
            {
                travelShop_btn.SetActive(false);
            }
        }
        else
        {
            if (!travelShop_btn.activeSelf)
            {
                travelShop_btn.SetActive(true);
            }

            Utility.GetComponent<Text>(travelShop_btn, "LimitTime_Text").text = travelShopOpenTime.displayString;
        }

    }

    void SetQueue(UnityEngine.Events.UnityAction action)
    {
        // Wraps the step with a null second field and queues it.
        m_QueueInfo.Enqueue(new QueueInfo(action, null));
    }

    void NextQueue()
    {
        // Locks buttons while a step runs, unless a story is playing. If the queue is empty,
        // pop-ups run when no story is playing and the lobby is still in, and then buttons unlock.
        // For example, with tutorials off, OnIn queues nothing, so this locks, runs the pop-up
        // chain and unlocks in the same call.
        if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
        {
            GameManager.Instance.SetButtonLock(true);
        }

        if (m_QueueInfo.Count <= 0)
        {
            if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying && IsIn)
            {
                CheckNextPopupQueue();
            }
            GameManager.Instance.SetButtonLock(false);
        }
        else
        {
            m_CurrentQueueInfo = m_QueueInfo.Dequeue();
            // Every step queued in this class ends by calling NextQueue, either directly or
            // through the callback it gives EventManager.CheckEvent. That is how the queue keeps
            // moving.
            m_CurrentQueueInfo.action.Invoke();
        }
    }
    #endregion
    #region CheckPopupQueue
    void CheckShowShopStoreRedPoint()
    {
        // The shop badge mirrors GameManager.openShopStoreRedPoint and is toggled only when its
        // state differs.
        GameObject shopRedPoint = shop_btn.transform.Find("RedPoint_Image").gameObject;
        if (GameManager.Instance.openShopStoreRedPoint)
        {
            if (!shopRedPoint.activeSelf)
            {
                shopRedPoint.SetActive(true);
            }
        }
        else
        {
            if (shopRedPoint.activeSelf)
            {
                shopRedPoint.SetActive(false);
            }
        }
    }

    void AddCheckPopupQueueList()
    {
        // Order: big banner, sign-in, event offer, closing step. The first two are added only
        // while DataManager.firstInLobby is set.
        AddCheckPopupQueue(GetCheckBigBannerAction(), true);
        AddCheckPopupQueue(GetCheckSignInAction(), true);
        AddCheckPopupQueue(GetCheckEventIapAction(), false);
        AddCheckPopupQueue(GetCheckDoneAction(), false);
    }

    void AddCheckPopupQueue(UnityEngine.Events.UnityAction action, bool onlyAddInFirstInLobby)
    {
        if (onlyAddInFirstInLobby)
        {
            if (DataManager.Instance.firstInLobby)
            {
                checkPopupQueue.Enqueue(action);
            }
        }
        else
        {
            checkPopupQueue.Enqueue(action);
        }
    }

    /// <summary>
    /// An empty queue is refilled but not run, so the chain stops there and the next call starts it
    /// again. On the first visit the queue is [BigBanner, SignIn, EventIap, Done]. Done clears
    /// firstInLobby and calls this method on an empty queue, which refills it as [EventIap, Done]
    /// for the next visit.
    /// </summary>
    public void CheckNextPopupQueue()
    {
        if (checkPopupQueue.Count > 0)
        {
            UnityEngine.Events.UnityAction action = checkPopupQueue.Dequeue();
            action.Invoke();
        }
        else
        {
            AddCheckPopupQueueList();// 重新回圈
        }
    }

    UnityEngine.Events.UnityAction GetCheckBigBannerAction()
    {
        return () => {
            // Shows the big banner pop-up if any banners are due today; otherwise moves straight
            // on.
            if (DataManager.Instance.GetTodayNeedToShowbigBannerIdList().Count > 0)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.BigBanner);
            }
            else
            {
                CheckNextPopupQueue();
            }
        };
    }

    UnityEngine.Events.UnityAction GetCheckSignInAction()
    {
        return () => {

            // Stores the day of the month per player uid. With no stored value, it opens sign-in
            // and records today, without the VIP dialog. For example, stored 14 and today 15 shows
            // the VIP dialog and sign-in and stores 15; stored 15 moves on.
            if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Auto_Show_SignIn + CONST.Player_Uid))
            {
                int signInDay = ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Auto_Show_SignIn + CONST.Player_Uid);
                if (signInDay != DateTime.Now.Day)
                {
                    MonoBehaviourSingleton<ElneRo.API>.Instance.VIPDialog(2, GameManager.Instance.OnVipBindBack);
                    PanelManager.Instance.ShowPanel(GamePanelType.SignIn);
                    ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Auto_Show_SignIn + CONST.Player_Uid, DateTime.Now.Day);

                }
                else
                {
                    CheckNextPopupQueue();
                }
            }
            else
            {
                PanelManager.Instance.ShowPanel(GamePanelType.SignIn);
                ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Auto_Show_SignIn + CONST.Player_Uid, DateTime.Now.Day);
            }
        };

    }

    UnityEngine.Events.UnityAction GetCheckEventIapAction()
    {
        return () => {
            // Two requests in sequence: activity check, then IAP list. Any failure hides the top
            // bar's IAP icon and moves on. If is_activity is set, the icon is shown and the offer
            // panel opens when is_display is set; otherwise the chain moves on.
            MonoBehaviourSingleton<GameAPI>.Instance.Event_Check_Activity_Event((isSuccess , errorCode , userData) => {
                if (isSuccess)
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Iap_List((isSuccess2 , errorCode2 , userData2) => {
                        if (isSuccess2)
                        {
                            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Iap_List().is_activity)
                            {
                                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(GamePanelType.GameLobby, PanelType.Top).ShowIapIcon(true);
                                if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Check_Activity_Event().is_display)
                                {
                                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.EventIAP);
                                }
                                else
                                {
                                    CheckNextPopupQueue();
                                }
                            }
                            else
                            {
                                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(GamePanelType.GameLobby, PanelType.Top).ShowIapIcon(false);
                                CheckNextPopupQueue();
                            }
                        }
                        else
                        {
                            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(GamePanelType.GameLobby, PanelType.Top).ShowIapIcon(false);
                            CheckNextPopupQueue();
                        }
                    });
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(GamePanelType.GameLobby, PanelType.Top).ShowIapIcon(false);
                    CheckNextPopupQueue();
                }
            });
        };
    }
    UnityEngine.Events.UnityAction GetCheckDoneAction()
    {
        return () => {
            // Clearing firstInLobby keeps the big banner and sign-in checks out of later refills.
            // The marquee starts here, after the other pop-ups.
            DataManager.Instance.firstInLobby = false;
            marqueeScript.StartUp();
            // The queue is empty at this point, so this call only refills it and ends the chain.
            CheckNextPopupQueue();
        };
    }

    #endregion
}
