/*
 * Plays scripted story events (dialog lines, title cards, videos, forced taps and tutorial text)
 * built from monthly master data, and tracks which stories the player has finished. A story's
 * script ids become a queue of actions, each starting a coroutine named after its script type.
 * CheckResource requests the assets and hands NextQueue to the preloader, and NextQueue then
 * dequeues one script at a time, reusing the loaded prefab while consecutive scripts share a type.
 * Each script coroutine builds its screen and opens clicks, then a finish handler chosen by
 * FinishCheck hands over through TransitionCheck back to NextQueue. When the queue runs dry the
 * story is saved to the server and to ObscuredPrefs, and Finish tears the event down and runs the
 * caller's callback. m_Index, m_CurrentScripts, m_CurrentObj, m_ScriptType and m_CurrentSequence
 * are shared state that the script coroutines, taps and finish handlers read and overwrite.
 */
using System.Collections;
using System.Collections.Generic;

using ElneRo;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using Spine.Unity;

using DG.Tweening;

using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Singleton kept alive across scenes by OnAwake. Event prefabs are instantiated under its
/// transform.
/// </summary>
public class EventManager : MonoBehaviourSingleton<EventManager> {
    /// <summary>
    /// Member names double as coroutine names (StartEvent, StopCoroutine) and as prefab suffixes in
    /// LoadPrefab, so renaming one breaks both lookups. The numeric values are matched against
    /// script_type from master data.
    /// </summary>
    public enum ScriptType {
        Dialog = 0,

        Title,

        Force,

        Tutor,

        Video,

        Transition,
    }

    /// <summary>
    /// The integer value, turned into a string, is the category key into story_data. For example,
    /// Stage looks up "1" and Prologue looks up "8".
    /// </summary>
    public enum StoryType {
        Area = 0,

        Stage,
        
        Gameplay,
        
        ForceTutorial,
        
        LevelTutorial,
        
        SystemTutorial,

        EventTutorial,

        Video,

        Prologue,
    }

    /// <summary>
    /// Cast from speaker_type. Left, Right and Mid map to a character slot in GetSpeakerRect. None,
    /// Self and Other have no slot, so for them no portrait is highlighted and no emote plays.
    /// </summary>
    public enum SpeakerType {
        None = 0,
        
        Left,

        Right,

        Mid,

        Self,

        Other,
    }

    /// <summary>
    /// Character slots. Count is a sentinel that CheckCharacter and CheckSpeaker skip. The
    /// slot-path ternaries map any value other than Left or Right to Mid_Char.
    /// </summary>
    public enum Model {
        Left = 0,
        
        Mid,
        
        Right,

        Count,
    }

    public enum EntryType {
        Direct = 0,
        
        Slide,
        
        FadeIn,
    }

    /// <summary>
    /// Cast from mood_spine_type, where -1 means no emote. The other names are passed as the Spine
    /// animation name, so they have to match the animations in the Emote skeleton data.
    /// </summary>
    public enum EmoteType {
        None = -1,
        
        Exclamation = 0,
        
        Confused,
        
        Silent,
        
        Sweat,
        
        Happy,
        
        Surprised,
        
        Angry,
        
        Low,
    }

    /// <summary>
    /// Cast from char_start_moving or char_end_moving in CheckCharacterMovement.
    /// </summary>
    public enum MovementType {
        None = 0,

        ShakeHorizontal,

        LeftHitRight,

        RightHitLeft,
        
        BothHit,
        
        ShakeVertical,
        
        LeaveRight,

        LeaveLeft,
    }

    /// <summary>
    /// Cast from text_show_type in CheckTitle. Typewriter, Scroll and FadeIn use Single/Text; the
    /// Multi and Muti variants use Multi/Viewport/Text.
    /// </summary>
    public enum TitleType {
        Typewriter = 0,

        Scroll,

        FadeIn,

        MultiFadeIn,

        MultiScroll,

        MutiTypewriter,
    }

    /// <summary>
    /// Cast from touch_indicator_position. It picks the corner of the highlight mask that the tip
    /// hand anchors to in Force.
    /// </summary>
    public enum HandType
    {
        None = 0,

        UpperLeft,

        UpperRight,

        BottomLeft,

        BottomRight,
    }

    /// <summary>
    /// Pairs a script id with the action that starts its coroutine. NextQueue compares the id with
    /// the story's checkpoint id.
    /// </summary>
    public class QueueInfo
    {
        public string id;

        public UnityAction action;

        public QueueInfo(string _id, UnityAction _action)
        {
            id = _id;
            action = _action;
        }
    }

    /// <summary>
    /// Pending scripts of the running story, in script order. Finish clears it when a story ends or
    /// is skipped.
    /// </summary>
    Queue<QueueInfo> m_QueueInfo = new Queue<QueueInfo>();

    /// <summary>
    /// Last dequeued entry, which is the script now running. NextQueue reads its id after that
    /// script finishes to decide whether to save a checkpoint first.
    /// </summary>
    QueueInfo m_CurrentQueueInfo;
    
    /// <summary>
    /// True from StartEvent until Finish. CheckEvent drops new requests while it is set, and
    /// PlayEvent waits.
    /// </summary>
    private bool m_IsPlaying;
    
    public bool IsPlaying
    {
        get
        {
            return m_IsPlaying;
        }
    }

    /// <summary>
    /// Ids of finished stories, merged from the local save and the server list. IsEventFinished and
    /// the story lookups consult it.
    /// </summary>
    List<string> m_CheckPointList = new List<string>();

    /// <summary>
    /// Story being played; SaveCheckPoint sends this id to the server.
    /// </summary>
    string m_StoryID;

    /// <summary>
    /// Reward field of the current story. A non-empty value makes saves claim the reward instead of
    /// only recording the checkpoint.
    /// </summary>
    string m_StoryReward;

    /// <summary>
    /// Script id (type_para_2 of the story) after which progress is saved before the next script
    /// starts.
    /// </summary>
    string m_CheckPoint;

    /// <summary>
    /// Gate for taps. It is set once a step is ready for input and cleared by OnClick and
    /// NextQueue, so one tap triggers at most one advance.
    /// </summary>
    bool m_CanClick;
    
    /// <summary>
    /// Auto-advance for dialog, stored per user id under AUTO. CheckResource reads it and the Auto
    /// button toggles it.
    /// </summary>
    bool m_IsAuto;

    /// <summary>
    /// Resources path prefix. LoadPrefab appends the ScriptType name, for example
    /// Events/Event_Dialog.
    /// </summary>
    readonly string PATH = "Events/Event_";
    /// <summary>
    /// ObscuredPrefs key prefixes, completed with the login uid so each account keeps its own
    /// finished list and auto setting.
    /// </summary>
    readonly string SAVE = "Event_CheckPoint_";
    readonly string AUTO = "Event_Auto_";
    /// <summary>
    /// White with zero alpha; the fade tweens go to or from it.
    /// </summary>
    readonly Color ALPHA = new Color(1, 1, 1, 0);

    /// <summary>
    /// Callback of the current event. Finish runs it, or PlayEvent runs it directly when the story
    /// is missing.
    /// </summary>
    UnityAction m_Action;

    /// <summary>
    /// Index into m_CurrentScripts of the running script. It is -1 before the first script, and
    /// NextQueue increments it together with each dequeue.
    /// </summary>
    int m_Index;
    
    /// <summary>
    /// Type of the prefab currently set up. It selects the finish handler in FinishCheck and the
    /// coroutine name that OnClick and Finish stop.
    /// </summary>
    ScriptType m_ScriptType;

    /// <summary>
    /// Script rows of the current story, in the same order as the queue.
    /// </summary>
    APIClass.Master_Data_Month.Story_Script_Data[] m_CurrentScripts;

    /// <summary>
    /// Prefab instance for the current script type. NextQueue destroys it when the next script's
    /// type differs; otherwise it is reused.
    /// </summary>
    GameObject m_CurrentObj;

    /// <summary>
    /// UI element a Force step points at, found by path in FindTarget.
    /// </summary>
    GameObject m_TargetLockObj;

    /// <summary>
    /// Fade overlay prefab. It is loaded on first use and kept for later transitions.
    /// </summary>
    GameObject m_TransitionObj;

    /// <summary>
    /// Latest tween of the running step. OnClick completes it while it is playing to fast-forward,
    /// and Finish kills it.
    /// </summary>
    Sequence m_CurrentSequence;

    /// <summary>
    /// Emote skeleton currently shown, kept so DialogFinish can hide it and drop its data.
    /// </summary>
    SkeletonGraphic m_SkeletonGraphic;

    #region CheckPoint & Story

    /// <summary>
    /// Fills m_CheckPointList from the local save at once, then requests the server list.
    /// OnStory_List receives the action as userData and runs it after merging, on success.
    /// </summary>
    public void LoadCheckPoint(UnityAction action)
    {
        LoadLocalSave();

        GameAPI.Instance.Story_List(OnStory_List, true, action);
    }

    public bool IsEventFinished(string id)
    {
        return m_CheckPointList.Contains(id);
    }
    
    /// <summary>
    /// Returns the first story in the category whose type_para_1 equals condition, in dictionary
    /// enumeration order. Returns string.Empty when the category or a match is missing. Finished
    /// stories are not filtered here.
    /// </summary>
    public string GetStoryID(StoryType type, string condition)
    {
        string key = ((int)type).ToString();

        if (GameAPI.Instance.GetMaster_Data_Month().story_data.ContainsKey(key))
        {
            foreach (string storyKey in GameAPI.Instance.GetMaster_Data_Month().story_data.GetData(key).story.data_Dict.Keys)
            {
                if (GameAPI.Instance.GetMaster_Data_Month().story_data.GetData(key).story.GetData(storyKey).type_para_1 == condition)
                {
                    return storyKey;
                }
            }
        }

        return string.Empty;
    }

    public string GetForceStoryID()
    {
        // Returns the first ForceTutorial story not yet finished, so force tutorials come one at a
        // time. Returns empty once all are finished.
        string key = ((int)StoryType.ForceTutorial).ToString();

        if (GameAPI.Instance.GetMaster_Data_Month().story_data.ContainsKey(key))
        {
            foreach (string storyKey in GameAPI.Instance.GetMaster_Data_Month().story_data.GetData(key).story.data_Dict.Keys)
            {
                if (!IsEventFinished(storyKey))
                {
                    return storyKey;
                }
            }
        }

        return string.Empty;
    }

    public string GetLevelStoryID(int level)
    {
        // type_para_1 holds a minimum level. Example: at level 5 with thresholds "3" and "8", the
        // "3" story is returned if unfinished, and the "8" one is never eligible yet.
        string key = ((int)StoryType.LevelTutorial).ToString();

        if (GameAPI.Instance.GetMaster_Data_Month().story_data.ContainsKey(key))
        {
            foreach (string storyKey in GameAPI.Instance.GetMaster_Data_Month().story_data.GetData(key).story.data_Dict.Keys)
            {
                int condition = Utility.LoadInt(GameAPI.Instance.GetMaster_Data_Month().story_data.GetData(key).story.GetData(storyKey).type_para_1);

                if (level >= condition && !IsEventFinished(storyKey))
                {
                    return storyKey;
                }
            }
        }

        return string.Empty;
    }

    public string GetEventStoryID()
    {
        string key = ((int)StoryType.EventTutorial).ToString();

        if (GameAPI.Instance.GetMaster_Data_Month().story_data.ContainsKey(key))
        {
            foreach (string storyKey in GameAPI.Instance.GetMaster_Data_Month().story_data.GetData(key).story.data_Dict.Keys)
            {
                // type_para_1 holds an end timestamp. A story qualifies only while now is still
                // before it and the story is unfinished.
                long currentTime = Utility.GetTimestamp(System.DateTime.Now);
                long inputTime = Utility.LoadLong(GameAPI.Instance.GetMaster_Data_Month().story_data.GetData(key).story.GetData(storyKey).type_para_1);

                if (currentTime < inputTime && !IsEventFinished(storyKey))
                {
                    return storyKey;
                }
            }
        }

        return string.Empty;
    }

    /// <summary>
    /// True only when every Prologue story is finished. An empty Prologue category counts as
    /// finished; a missing one logs an error and returns false.
    /// </summary>
    public bool HasFinishedPrologue()
    {
        string key = ((int)StoryType.Prologue).ToString();

        if (GameAPI.Instance.GetMaster_Data_Month().story_data.ContainsKey(key))
        {
            foreach (string _key in GameAPI.Instance.GetMaster_Data_Month().story_data.GetData(key).story.data_Dict.Keys)
            {
                if (!IsEventFinished(_key))
                {
                    return false;
                }
            }

            return true;
        }
        else
        {
            Debug.LogError("Unknown Error");

            return false;
        }
    }

    /// <summary>
    /// Uses the reward field of the story last loaded by PlayEvent.
    /// </summary>
    public bool HasStoryReward()
    {
        return Utility.StringCheck(m_StoryReward);
    }

    #endregion

    #region Script Preload & Start Event

    /// <summary>
    /// Entry point for callers. A finished story is replayed only when it is a Prologue story and
    /// some prologue story is still unfinished; otherwise a finished story just runs action at
    /// once. A call made while an event is playing is dropped without running its action.
    /// </summary>
    public void CheckEvent(StoryType type, string id, UnityAction action = null)
    {
        if (m_IsPlaying)
        {
            return;
        }

        if (!IsEventFinished(id) || (type == StoryType.Prologue && !HasFinishedPrologue()))
        {
            StartCoroutine(PlayEvent(type, id, action));
        }
        else
        {
            if (action != null)
            {
                action();
            }
        }
    }

    public IEnumerator PlayEvent(StoryType type, string id, UnityAction action = null)
    {
        // Waits until the previous event is fully torn down (Finish clears both conditions), so
        // PlayEvent can also be started directly while another event runs.
        yield return new WaitUntil(() => 
        {
            return !m_IsPlaying && m_CurrentObj == null;
        });

        m_Action = action;

        // Set to -1 so that NextQueue's first increment lands on script 0.
        m_Index = -1;

        string key = ((int)type).ToString();

        if (GameAPI.Instance.GetMaster_Data_Month().story_data.ContainsKey(key) && GameAPI.Instance.GetMaster_Data_Month().story_data.GetData(key).story.ContainsKey(id))
        {
            // Locks other buttons while the event loads. NextQueue releases the lock when the
            // first script starts.
            GameManager.Instance.SetButtonLock(true);

            m_StoryID = id;

            m_CheckPoint = GameAPI.Instance.GetMaster_Data_Month().story_data.GetData(key).story.GetData(id).type_para_2;

            m_StoryReward = GameAPI.Instance.GetMaster_Data_Month().story_data.GetData(key).story.GetData(id).story_reward;

            // With a null or empty script list, StartEvent queues nothing, so no step plays and
            // the callback is not invoked.
            StartEvent(GameAPI.Instance.GetMaster_Data_Month().story_data.GetData(key).story.GetData(id).script);
        }
        else
        {
            if (action != null)
            {
                action();
            }
        }
    }

    /// <summary>
    /// Re-applies the Event canvas settings and a 1920x1080 width-or-height scaler to the current
    /// prefab, pointing it at whatever Camera.main is now. It does nothing when there is no prefab.
    /// </summary>
    public void RefreshCamera()
    {
        if (m_CurrentObj != null)
        {
            Canvas m_Canvas = m_CurrentObj.GetComponent<Canvas>();
            m_Canvas.renderMode = RenderMode.ScreenSpaceCamera;
            m_Canvas.worldCamera = Camera.main;
            m_Canvas.overrideSorting = true;
            m_Canvas.sortingLayerName = "Event";
            
            CanvasScaler m_Scaler = m_CurrentObj.GetComponent<CanvasScaler>();
            m_Scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            m_Scaler.referenceResolution = new Vector2(1920, 1080);
            m_Scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
        }
    }

    /// <summary>
    /// Reads the auto flag, then requests every asset the story's scripts name. Backgrounds,
    /// characters and particles are tracked in local lists so each name is requested once; BGM and
    /// sound are requested once per script that names them. The Emote skeleton and the hit sound
    /// are requested every time because CheckEmote and the hit movements use them.
    /// </summary>
    void CheckResource()
    {
        m_IsAuto = ObscuredPrefs.GetBool(AUTO + GameAPI.Instance.GetLogin().uid);

        List<string> list = new List<string>();

        List<string> listParticle = new List<string>();

        List<string> listScene = new List<string>();

        EventAssetManager.Instance.LoadSpineEffect("Emote");

        EventAssetManager.Instance.LoadSound("bat_ph_sw11");

        for (int i = 0; i < m_CurrentScripts.Length; i++)
        {
            string _bgBGM = m_CurrentScripts[i].bgm;
            string _bgSound = m_CurrentScripts[i].sound;

            string _bgScene = m_CurrentScripts[i].story_bg_filename;

            string _leftChar = m_CurrentScripts[i].model_id_left;
            string _rightChar = m_CurrentScripts[i].model_id_right;
            string _midChar = m_CurrentScripts[i].model_id_mid;

            string _particle = m_CurrentScripts[i].particle_name;

            if (Utility.StringCheck(_bgBGM))
            {
                EventAssetManager.Instance.LoadBGM(_bgBGM);
            }

            if (Utility.StringCheck(_bgSound))
            {
                EventAssetManager.Instance.LoadSound(_bgSound);
            }

            if (Utility.StringCheck(_bgScene) && !listScene.Contains(_bgScene)) 
            {
                listScene.Add(_bgScene);

                EventAssetManager.Instance.LoadBackground(_bgScene);
            }

            if (Utility.StringCheck(_leftChar) && !list.Contains(_leftChar))
            {
                list.Add(_leftChar);

                EventAssetManager.Instance.LoadCharacter(_leftChar);
            }

            if (Utility.StringCheck(_rightChar) && !list.Contains(_rightChar))
            {
                list.Add(_rightChar);

                EventAssetManager.Instance.LoadCharacter(_rightChar);
            }

            if (Utility.StringCheck(_midChar) && !list.Contains(_midChar))
            {
                list.Add(_midChar);

                EventAssetManager.Instance.LoadCharacter(_midChar);
            }

            if (Utility.StringCheck(_particle) && !listParticle.Contains(_particle))
            {
                listParticle.Add(_particle);

                EventAssetManager.Instance.LoadCharacter(_particle);
            }
        }

        // NextQueue is handed to Preload. NextQueue is the call that dequeues and starts the first
        // script.
        EventAssetManager.Instance.Preload(NextQueue, true);
    }

    /// <summary>
    /// Plays one video script. Audio track 0 is routed to the prefab's AudioSource, and the texture
    /// is assigned only after Prepare finishes. Taps are ignored for the first second. When
    /// playback stops, MovieFinish advances; a tap instead stops this coroutine by name and reaches
    /// MovieFinish through FinishCheck.
    /// </summary>
    IEnumerator Video()
    {
        yield return StartCoroutine(InitPrefab(ScriptType.Video));

        // The listener sits on the prefab root, so any tap on it reaches OnClick's default branch.
        EventListener.Get(m_CurrentObj).onClick = OnClick;

        string file = m_CurrentScripts[m_Index].video_filename;

        RawImage tempImage = Utility.GetComponent<RawImage>(m_CurrentObj, "VideoPlayer");

        UnityEngine.Video.VideoPlayer tempPlayer = Utility.GetComponent<UnityEngine.Video.VideoPlayer>(m_CurrentObj, "VideoPlayer");

        AudioSource tempAudio = Utility.GetComponent<AudioSource>(m_CurrentObj, "VideoPlayer");

        EventAssetManager.Instance.LoadVideo(file, tempPlayer);

        tempPlayer.audioOutputMode = UnityEngine.Video.VideoAudioOutputMode.AudioSource;

        tempPlayer.EnableAudioTrack(0, true);

        tempPlayer.SetTargetAudioSource(0, tempAudio);

        tempPlayer.Prepare();

        yield return new WaitUntil(() => { return tempPlayer.isPrepared; });

        tempImage.texture = tempPlayer.texture;

        tempPlayer.Play();

        tempAudio.Play();

        yield return new WaitForSeconds(1);

        m_CanClick = true;

        yield return new WaitUntil(() =>
        {
            return tempPlayer != null && !tempPlayer.isPlaying;
        });

        MovieFinish();
    }

    /// <summary>
    /// Stops the player and hands over to TransitionCheck, which advances the queue.
    /// </summary>
    void MovieFinish()
    {
        UnityEngine.Video.VideoPlayer tempPlayer = Utility.GetComponent<UnityEngine.Video.VideoPlayer>(m_CurrentObj, "VideoPlayer");

        tempPlayer.Stop();

        StartCoroutine(TransitionCheck());
    }

    /// <summary>
    /// Title card step. After CheckTitle's animation reports done, clicks are closed before
    /// TitleFinish so that a late tap cannot run TitleFinish a second time.
    /// </summary>
    IEnumerator Title()
    {
        yield return StartCoroutine(InitPrefab(ScriptType.Title));

        GameObject touchObj = Utility.GetGameObject(m_CurrentObj, "Touch_Obj");

        EventListener.Get(touchObj).onClick = OnClick;

        ResetTitle();

        yield return StartCoroutine(CheckTitle());

        m_CanClick = false;

        TitleFinish();
    }

    /// <summary>
    /// A reused Title prefab keeps the previous card's text and offsets, so both text objects are
    /// moved back to the origin and cleared.
    /// </summary>
    void ResetTitle()
    {
        RectTransform tempSingleRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Single/Text");

        tempSingleRect.anchoredPosition = Vector2.zero;

        RectTransform tempMultiRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Multi/Viewport/Text");

        tempMultiRect.anchoredPosition = Vector2.zero;

        Utility.GetComponent<Text>(m_CurrentObj, "Single/Text").text = string.Empty;

        Utility.GetComponent<Text>(m_CurrentObj, "Multi/Viewport/Text").text = string.Empty;
    }

    /// <summary>
    /// Animates the localized title text according to text_show_type and waits until the animation
    /// reports done. Tweened cases store their sequence in m_CurrentSequence, so a tap completes it
    /// with callbacks and sets isDone. Typewriter cases leave m_CurrentSequence untouched, and
    /// TitleFinish finishes their typing.
    /// </summary>
    IEnumerator CheckTitle()
    {
        TitleType type = (TitleType)m_CurrentScripts[m_Index].text_show_type;

        string text = Localization.GetString(m_CurrentScripts[m_Index].text);

        bool isDone = false;

        switch (type)
        {
            case TitleType.Typewriter:
            {
                RectTransform tempRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Single");

                tempRect.gameObject.SetActive(true);

                Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Single/Text");

                tempText.color = Color.white;

                // 0.25f is passed to TypeText here, against 0.05f for dialog and tutor text.
                TypeTextComponentUtility.TypeText(tempText, text, 0.25f, () => { isDone = true; });
            }
            break;

            case TitleType.Scroll:
            {
                RectTransform tempRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Single/Text");

                Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Single/Text");

                tempText.color = ALPHA;

                // The text starts 200 units low and transparent, rises to 0 while fading in over
                // 1s, holds 2s, then rises to 200 while fading out: 4s in all.
                tempRect.anchoredPosition = new Vector2(0, -200);

                tempText.text = text;

                m_CurrentSequence = DOTween.Sequence();

                m_CurrentSequence.
                Append(DOTween.To(() => tempText.color, x => tempText.color = x, Color.white, 1).SetOptions(true)).
                Join(tempRect.DOAnchorPosY(0, 1)).
                AppendInterval(2).
                Append(DOTween.To(() => tempText.color, x => tempText.color = x, ALPHA, 1).SetOptions(true)).
                Join(tempRect.DOAnchorPosY(200, 1)).
                AppendCallback
                (
                    () =>
                    {
                        isDone = true;
                    }
                );
            }
            break;

            case TitleType.FadeIn:
            {
                Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Single/Text");

                // Fades in over 1s, holds 2s and fades out over 1s, without moving.
                tempText.color = ALPHA;

                tempText.text = text;

                m_CurrentSequence = DOTween.Sequence();

                m_CurrentSequence.
                Append(DOTween.To(() => tempText.color, x => tempText.color = x, Color.white, 1).SetOptions(true)).
                AppendInterval(2).
                Append(DOTween.To(() => tempText.color, x => tempText.color = x, ALPHA, 1).SetOptions(true)).
                AppendCallback
                (
                    () =>
                    {
                        isDone = true;
                    }
                );
            }
            break;

            case TitleType.MultiFadeIn:
            {
                RectTransform tempRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Multi/Viewport/Text");

                // The multi text is placed at y=800 and held for 3s between the two 1s fades, 5s
                // in all.
                tempRect.anchoredPosition = new Vector2(0, 800);

                Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Multi/Viewport/Text");

                tempText.color = ALPHA;

                tempText.text = text;

                m_CurrentSequence = DOTween.Sequence();

                m_CurrentSequence.
                Append(DOTween.To(() => tempText.color, x => tempText.color = x, Color.white, 1).SetOptions(true)).
                AppendInterval(3).
                Append(DOTween.To(() => tempText.color, x => tempText.color = x, ALPHA, 1).SetOptions(true)).
                AppendCallback
                (
                    () => 
                    {
                        isDone = true;
                    }
                );
            }
            break;

            case TitleType.MultiScroll:
            {
                RectTransform tempRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Multi/Viewport/Text");

                tempRect.anchoredPosition = Vector2.zero;

                Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Multi/Viewport/Text");

                tempText.color = Color.white;

                tempText.text = text;

                // Scrolls the text up by its own height plus 860 at a fixed 107.5 units per second
                // (860 per 8s), then holds 5s. Example: a 430-high text gives distance 1290 and
                // time 12s, or 17s with the hold.
                float distance = tempRect.sizeDelta.y + 860;

                float time = (distance / 860) * 8;

                m_CurrentSequence = DOTween.Sequence();

                m_CurrentSequence.
                Append(tempRect.DOAnchorPosY(distance, time).SetEase(Ease.Linear)).
                AppendInterval(5).
                AppendCallback
                (
                    () =>
                    {
                        isDone = true;
                    }
                );
            }
            break;

            case TitleType.MutiTypewriter:
            {
                RectTransform tempRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Multi/Viewport/Text");

                // Same typewriter as the single case, but in the multi box placed at y=800.
                tempRect.anchoredPosition = new Vector2(0, 800);

                Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Multi/Viewport/Text");

                tempText.color = Color.white;

                TypeTextComponentUtility.TypeText(tempText, text, 0.25f, () => { isDone = true; });
            }
            break;
        }

        // Clicks open as soon as the animation has started.
        m_CanClick = true;

        yield return new WaitUntil
            (
                () =>
                {
                    return isDone == true;
                }
            );
    }

    /// <summary>
    /// Finishes any unfinished typewriter text in both boxes before clearing them, then advances
    /// through TransitionCheck.
    /// </summary>
    void TitleFinish()
    {
        Text tempSingleText = Utility.GetComponent<Text>(m_CurrentObj, "Single/Text");

        Text tempMultiText = Utility.GetComponent<Text>(m_CurrentObj, "Multi/Viewport/Text");

        if (TypeTextComponentUtility.IsSkippable(tempSingleText))
        {
            TypeTextComponentUtility.SkipTypeText(tempSingleText);
        }

        if (TypeTextComponentUtility.IsSkippable(tempMultiText))
        {
            TypeTextComponentUtility.SkipTypeText(tempMultiText);
        }

        tempSingleText.text = string.Empty;

        tempMultiText.text = string.Empty;

        StartCoroutine(TransitionCheck());
    }

    /// <summary>
    /// Dialog step. The prefab is reused across consecutive dialog scripts, so portraits, box
    /// position and similar state carry over unless a check below resets them. Setup runs strictly
    /// in order (background, audio, portraits, entry, start movement, particle, box slide, emote,
    /// speaker), each awaited before the next, and only then does typing begin.
    /// </summary>
    IEnumerator Dialog()
    {
        yield return StartCoroutine(InitPrefab(ScriptType.Dialog));

        ResetEmote();

        // With auto on, SetAuto runs DialogFinish if the next arrow is still showing. It also
        // refreshes the auto button's icon and label.
        SetAuto();

        GameObject touchObj = Utility.GetGameObject(m_CurrentObj, "Touch_Obj");

        // The touch area, Skip and Auto all route to OnClick, which tells them apart by GameObject
        // name.
        EventListener.Get(touchObj).onClick = OnClick;

        GameObject skipObj = Utility.GetGameObject(m_CurrentObj, "Button/Skip_Button");

        EventListener.Get(skipObj).onClick = OnClick;

        GameObject autoObj = Utility.GetGameObject(m_CurrentObj, "Button/Auto_Button");

        EventListener.Get(autoObj).onClick = OnClick;

        yield return StartCoroutine(CheckBackground());

        CheckBGM();

        CheckSound();

        yield return StartCoroutine(CheckCharacter());

        yield return StartCoroutine(CheckCharacterEntry());

        yield return StartCoroutine(CheckCharacterMovement(true));

        yield return StartCoroutine(CheckParticle());

        RectTransform rect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Dialog");

        Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Dialog/Text");

        tempText.text = string.Empty;

        // The box rests at y=130. If it is already there, as on a reused prefab, the 0.25s slide
        // is skipped.
        bool isDialogIn = rect.anchoredPosition.y == 130;

        if (!isDialogIn)
        {
            m_CurrentSequence = DOTween.Sequence();

            m_CurrentSequence.Append(
                rect.DOAnchorPosY(130, 0.25f).SetEase(Ease.Linear)).
                AppendCallback
                (
                    () => 
                    {
                        isDialogIn = true;
                    }
                );
        }

        yield return new WaitUntil
            (
                () =>
                {
                    return isDialogIn == true;
                }
            );

        yield return StartCoroutine(CheckEmote());

        CheckSpeaker();

        bool hasFinishedTyping = false;

        // The player's nickname is passed to Localization along with the text key.
        string text = Localization.GetString(m_CurrentScripts[m_Index].text, DataManager.Instance.GetPlayerNickname());

        TypeTextComponentUtility.TypeText(tempText, text, 0.05f, () => { hasFinishedTyping = true; });

        // Cleared so that a tap during typing is not treated as a tween to complete. Instead it
        // goes to OnClick's branch that stops this coroutine by name and calls DialogFinish
        // directly. Stopping the coroutine keeps the FinishCheck below from running a second time.
        m_CurrentSequence = null;

        yield return null;

        m_CanClick = true;

        yield return new WaitUntil
            (
                () =>
                {
                    return hasFinishedTyping == true;
                }
            );

        // Once typing finishes, FinishCheck shows the next arrow. The end movement plays in DialogFinish's second phase.
        FinishCheck();
    }

    /// <summary>
    /// Hides the emote skeleton of all three slots so an emote from the previous line does not
    /// carry over.
    /// </summary>
    void ResetEmote()
    {
        Utility.GetGameObject(m_CurrentObj, "Mid_Char/Emote_Spine").SetActive(false);

        Utility.GetGameObject(m_CurrentObj, "Left_Char/Emote_Spine").SetActive(false);

        Utility.GetGameObject(m_CurrentObj, "Right_Char/Emote_Spine").SetActive(false);
    }

    /// <summary>
    /// Two-phase handler, called on each tap or when typing ends. If the next arrow is hidden, the
    /// line is still being shown: it finishes typing, shows the arrow and reopens clicks. In auto
    /// mode it also schedules the second phase 1s later through m_CurrentSequence, so a tap within
    /// that second completes the sequence and runs the second phase at once. If the arrow is
    /// visible, it clears the line, drops the emote, plays the end movement and then advances.
    /// </summary>
    void DialogFinish()
    {
        // The prefab may already be gone, so it only advances.
        if (m_CurrentObj == null)
        {
            StartCoroutine(TransitionCheck());

            return;
        }

        RectTransform nextRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Dialog/Next_Button");

        Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Dialog/Text");

        if (nextRect.gameObject.activeSelf)
        {
            tempText.text = string.Empty;

            nextRect.gameObject.SetActive(false);

            if(m_SkeletonGraphic != null)
            {
                m_SkeletonGraphic.gameObject.SetActive(false);

                // Clearing the data asset makes CheckEmote load the Emote skeleton again for the
                // next emote on this slot.
                m_SkeletonGraphic.skeletonDataAsset = null;

                m_SkeletonGraphic = null;
            }

            ResetEmote();

            StartCoroutine(CheckCharacterMovement(false, () => { StartCoroutine(TransitionCheck()); }));
        }
        else
        {
            if (TypeTextComponentUtility.IsSkippable(tempText))
            {
                TypeTextComponentUtility.SkipTypeText(tempText);
            }

            nextRect.gameObject.SetActive(true);

            m_CanClick = true;

            if (m_IsAuto)
            {
                m_CurrentSequence = DOTween.Sequence();

                m_CurrentSequence.
                AppendInterval(1).
                AppendCallback(DialogFinish);
            }
        }
    }

    /// <summary>
    /// Forced-tap step. It darkens the screen except for a hole over a real UI element, and passes
    /// the tap on to that element. The mask starts at 5000x5000 with the background hidden while
    /// FindTarget waits. It then jumps to the target's world position and shrinks to 1.25 times the
    /// target's size over 0.5s.
    /// </summary>
    IEnumerator Force()
    {
        yield return StartCoroutine(InitPrefab(ScriptType.Force));

        GameObject backgroundObj = Utility.GetGameObject(m_CurrentObj, "Background_Image");

        backgroundObj.SetActive(false);

        RectTransform maskRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Mask");

        maskRect.sizeDelta = new Vector2(5000, 5000);

        EventListener.Get(maskRect.gameObject).onClick = OnClick;

        maskRect.gameObject.SetActive(true);

        HandType tip_hand = (HandType)m_CurrentScripts[m_Index].touch_indicator_position;

        yield return StartCoroutine(FindTarget());

        backgroundObj.SetActive(true);

        Vector3 targetPos = m_TargetLockObj.transform.position;

        Vector2 size = m_TargetLockObj.GetComponent<RectTransform>().sizeDelta * 1.25f;

        RectTransform tipRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Mask/Tip_Obj");

        Vector2 anchorPos = Vector2.zero;
        Vector2 animPos = Vector2.zero;
        Vector3 scale = Vector3.zero;

        // Hand offsets are an eighth of the enlarged size. Example: a 200x100 target gives a
        // 250x125 hole and offsets 31.25 and 15.625. UpperLeft anchors the hand at (0,1), flips it
        // with scale y=-1 and bobs it toward (31.25, -15.625), into the hole.
        float targetX = size.x * 0.125f;
        float targetY = size.y * 0.125f;

        bool shouldActive = true;

        switch (tip_hand)
        {
            // With None the scale stays zero, so the hand is invisible, and no bob tween is
            // started.
            case HandType.None:
                {
                    shouldActive = false;
                }
                break;

            case HandType.UpperLeft:
                {
                    anchorPos = new Vector2(0, 1);
                    animPos = new Vector2(targetX, -targetY);
                    scale = new Vector3(1, -1, 1);
                }
                break;

            case HandType.UpperRight:
                {
                    anchorPos = new Vector2(1, 1);
                    animPos = new Vector2(-targetX, -targetY);
                    scale = new Vector3(-1, -1, 1);
                }
                break;

            case HandType.BottomLeft:
                {
                    anchorPos = new Vector2(0, 0);
                    animPos = new Vector2(targetX, targetY);
                    scale = new Vector3(1, 1, 1);
                }
                break;

            case HandType.BottomRight:
                {
                    anchorPos = new Vector2(1, 0);
                    animPos = new Vector2(-targetX, targetY);
                    scale = new Vector3(-1, 1, 1);
                }
                break;
        }

        bool isDone = false;

        m_CurrentSequence = DOTween.Sequence();

        m_CurrentSequence.
        Append(maskRect.DOMove(targetPos, 0).SetEase(Ease.Linear)).
        Append(maskRect.DOSizeDelta(size, 0.5f).SetEase(Ease.Linear)).
        AppendCallback(() => { isDone = true; });

        yield return new WaitUntil
            (
                () =>
                {
                    return isDone == true;
                }
            );

        tipRect.anchorMin = anchorPos;

        tipRect.anchorMax = anchorPos;

        tipRect.localScale = scale;

        tipRect.anchoredPosition = Vector2.zero;

        if(shouldActive)
        {
            // Loops forever. ForceFinish kills it with DOTween.Kill on the same RectTransform.
            tipRect.DOAnchorPos(animPos,0.25f).SetEase(Ease.OutBack).SetLoops(-1,LoopType.Yoyo);
        }

        Utility.SetAlpha(tipRect, 1);

        // Only from here is a tap on the mask accepted; earlier taps are dropped.
        m_CanClick = true;
    }

    /// <summary>
    /// Polls each frame for touch_target under MainCamera/Canvas until it exists and is itself
    /// active (GameObject.Find returns only active objects). It then re-applies the canvas setup
    /// and waits until the target is active in the hierarchy and PanelManager is out of transition.
    /// </summary>
    IEnumerator FindTarget()
    {
        m_TargetLockObj = null;

        while (m_TargetLockObj == null || (m_TargetLockObj != null && !(m_TargetLockObj.activeSelf)))
        {
            m_TargetLockObj = GameObject.Find("MainCamera/Canvas/" + m_CurrentScripts[m_Index].touch_target);
            yield return null;
        }

        ResetCamera();

        yield return new WaitUntil(() =>
        {
            return m_TargetLockObj.activeInHierarchy == true;
        });

        yield return new WaitUntil(() =>
        {
            return !PanelManager.Instance.InTransition;
        });

        yield return new WaitUntil(() =>
        {
            return m_TargetLockObj != null;
        });
    }

    /// <summary>
    /// Passes the tap to the target: its EventListener onClick runs if set, otherwise its
    /// EventListenerScroll onClick, with the target as argument. It does nothing when no target is
    /// held.
    /// </summary>
    void ForceFinish()
    {
        if (m_TargetLockObj != null)
        {
            RectTransform rect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Mask/Tip_Obj");

            // Kills the tweens whose target is this RectTransform, which stops the looping bob
            // started in Force.
            DOTween.Kill(rect);

            Utility.SetAlpha(rect, 0);

            if (m_TargetLockObj.GetComponent<EventListener>() != null && m_TargetLockObj.GetComponent<EventListener>().onClick != null)
            {
                m_TargetLockObj.GetComponent<EventListener>().onClick(m_TargetLockObj);
            }
            else if (m_TargetLockObj.GetComponent<EventListenerScroll>() != null && m_TargetLockObj.GetComponent<EventListenerScroll>().onClick != null)
            {
                m_TargetLockObj.GetComponent<EventListenerScroll>().onClick(m_TargetLockObj);
            }

            m_TargetLockObj = null;

            StartCoroutine(TransitionCheck());
        }
    }

    /// <summary>
    /// Tutor step: typed text followed by a bouncing tip. yield return false only waits one frame
    /// before the prefab is set up.
    /// </summary>
    IEnumerator Tutor()
    {
        yield return false;

        yield return StartCoroutine(InitPrefab(ScriptType.Tutor));

        yield return StartCoroutine(CheckBackground());

        GameObject touchObj = Utility.GetGameObject(m_CurrentObj, "Touch_Obj");

        EventListener.Get(touchObj).onClick = OnClick;

        CheckBGM();

        CheckSound();

        Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Dialog/Text");

        string text = Localization.GetString(m_CurrentScripts[m_Index].text);

        bool isDone = false;

        TypeTextComponentUtility.TypeText(tempText, text, 0.05f, () => { isDone = true; });

        // Clicks open before typing ends, so a tap then goes to TutorFinish's skip branch.
        m_CanClick = true;

        yield return new WaitUntil
            (
                () =>
                {
                    return isDone == true;
                }
            );

        RectTransform tipRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Dialog/Background_Image/Tip_Obj");

        tipRect.gameObject.SetActive(true);

        tipRect.DOAnchorPos(new Vector2(-100, 100), 0.25f).SetEase(Ease.OutBack).SetLoops(-1,LoopType.Yoyo);
    }

    /// <summary>
    /// Two-phase like DialogFinish, keyed on the tip's visibility. A hidden tip means typing may
    /// still be running: it finishes the typing, shows the bouncing tip and reopens clicks. A
    /// visible tip means the step is done: it clears the text, kills the tip tween, hides the tip
    /// and advances. After typing ends on its own, m_CanClick is still true from Tutor, so the next
    /// tap advances.
    /// </summary>
    void TutorFinish()
    {
        RectTransform rect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Dialog/Background_Image/Tip_Obj");

        Text tempText = Utility.GetComponent<Text>(m_CurrentObj, "Dialog/Text");

        if (rect.gameObject.activeSelf)
        {
            tempText.text = string.Empty;

            DOTween.Kill(rect);

            rect.gameObject.SetActive(false);

            StartCoroutine(TransitionCheck());
        }
        else
        {
            if (TypeTextComponentUtility.IsSkippable(tempText))
            {
                TypeTextComponentUtility.SkipTypeText(tempText);
            }

            rect.gameObject.SetActive(true);

            rect.DOAnchorPos(new Vector2(-100, 100), 0.25f).SetEase(Ease.OutBack).SetLoops(-1,LoopType.Yoyo);

            m_CanClick = true;
        }
    }

    /// <summary>
    /// Story category for a StoryType, keyed like elsewhere by its integer as a string.
    /// </summary>
    APIClass.Master_Data_Month.Story_Data GetStoryData(StoryType type)
    {
        int key = (int)type;
        
        return GameAPI.Instance.GetMaster_Data_Month().story_data.GetData(key.ToString());
    }

    /// <summary>
    /// Resolves each script id into m_CurrentScripts and queues an action that starts the coroutine
    /// named after the script's type; for example, script_type 0 starts "Dialog". Starting by name
    /// is what lets StopCoroutine(m_ScriptType.ToString()) in OnClick and Finish stop it.
    /// tempAction is declared inside the loop, so each closure keeps its own name.
    /// </summary>
    void StartEvent(string[] ids)
    {
        if (ids != null && ids.Length > 0)
        {
            m_CurrentScripts = new APIClass.Master_Data_Month.Story_Script_Data[ids.Length];

            for (int i = 0; i < m_CurrentScripts.Length; i++)
            {
                m_CurrentScripts[i] = GetSingleStoryScriptData(ids[i]);

                string tempAction = ((ScriptType)m_CurrentScripts[i].script_type).ToString();

                SetQueue(ids[i], ()=> { StartCoroutine(tempAction); });
            }

            // Marked as playing before preloading, so CheckEvent rejects new events from here on.
            m_IsPlaying = true;

            CheckResource();
        }
    }

    APIClass.Master_Data_Month.Story_Script_Data GetSingleStoryScriptData(string id)
    {
        return GameAPI.Instance.GetMaster_Data_Month().story_script_data.GetData(id);
    }
    #endregion

    /// <summary>
    /// Runs after a step's finish handler, using the finishing script's transition flag. With
    /// transition == 1 it fades a black overlay in over 1s, calls NextQueue while the overlay is
    /// opaque, then hides it at once. Otherwise it advances immediately.
    /// </summary>
    IEnumerator TransitionCheck()
    {
        bool isTransition = m_CurrentScripts[m_Index].transition == 1;

        if (isTransition)
        {
            if (m_TransitionObj == null)
            {
                StartCoroutine(LoadPrefab(ScriptType.Transition));

                yield return new WaitUntil(() => { return m_TransitionObj != null; });

                yield return new WaitUntil(() => { return m_TransitionObj.GetComponent<Canvas>() != null; });

                Canvas tempCanvas = m_TransitionObj.GetComponent<Canvas>();

                tempCanvas.renderMode = RenderMode.ScreenSpaceCamera;
                tempCanvas.overrideSorting = true;
                tempCanvas.sortingLayerName = "Event";
                tempCanvas.sortingOrder = 500;

                CanvasScaler tempScaler = m_CurrentObj.GetComponent<CanvasScaler>();
                tempScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                tempScaler.referenceResolution = new Vector2(1920, 1080);
                tempScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            }

            Image transitionImage = Utility.GetComponent<Image>(m_TransitionObj, "Background_Image");

            transitionImage.color = new Color(0, 0, 0, 0);

            transitionImage.gameObject.SetActive(true);

            m_CurrentSequence = DOTween.Sequence();

            m_CurrentSequence.
            Append(DOTween.To(() => transitionImage.color, x => transitionImage.color = x, Color.black, 1).SetOptions(true)).
            AppendCallback(
                () => 
                {
                    NextQueue();

                    transitionImage.color = ALPHA;

                    transitionImage.gameObject.SetActive(false);
                }
            );
        }
        else
        {
            NextQueue();
        }
    }

    /// <summary>
    /// Records the type first, because FinishCheck and tap handling read it. A prefab is loaded
    /// only when none exists; otherwise the same-type prefab of the previous script is reused. In
    /// both cases the canvas is pointed at Camera.main on the Event sorting layer.
    /// </summary>
    IEnumerator InitPrefab(ScriptType type)
    {
        m_ScriptType = type;

        if (m_CurrentObj == null)
        {
            StartCoroutine(LoadPrefab(type));
        }

        yield return new WaitUntil(() => { return m_CurrentObj != null; });

        yield return new WaitUntil(() => { return m_CurrentObj.GetComponent<Canvas>() != null; });

        Canvas tempCanvas = m_CurrentObj.GetComponent<Canvas>();

        tempCanvas.renderMode = RenderMode.ScreenSpaceCamera;

        tempCanvas.worldCamera = Camera.main;

        tempCanvas.overrideSorting = true;
        
        tempCanvas.sortingLayerName = "Event";
    }

    /// <summary>
    /// Same canvas setup as InitPrefab, repeated after FindTarget so the event canvas uses the
    /// camera current at that moment.
    /// </summary>
    void ResetCamera()
    {
        Canvas tempCanvas = m_CurrentObj.GetComponent<Canvas>();

        tempCanvas.renderMode = RenderMode.ScreenSpaceCamera;

        tempCanvas.worldCamera = Camera.main;

        tempCanvas.overrideSorting = true;

        tempCanvas.sortingLayerName = "Event";
    }

    /// <summary>
    /// Loads Events/Event_&lt;type&gt; asynchronously and instantiates it under this manager.
    /// Transition has its own slot, so loading it never destroys the script prefab; any other type
    /// replaces the current script prefab. If the asset is missing, Instantiate throws on the null
    /// asset, the error is logged and the slot stays null.
    /// </summary>
    IEnumerator LoadPrefab(ScriptType type)
    {
        string path = PATH + type.ToString();

        if (type != ScriptType.Transition)
        {
            if (m_CurrentObj != null)
            {
                Destroy(m_CurrentObj);

                m_CurrentObj = null;
            }
        }
        else
        {
            if (m_TransitionObj != null)
            {
                Destroy(m_TransitionObj);

                m_TransitionObj = null;
            }
        }

        ResourceRequest request = Resources.LoadAsync(path);

        while (!request.isDone)
        {
            yield return null;
        }

        try
        {
            switch (type)
            {
                case ScriptType.Transition:
                    {
                        m_TransitionObj = Instantiate(request.asset, transform) as GameObject;
                    }
                    break;

                default:
                    {
                        m_CurrentObj = Instantiate(request.asset, transform) as GameObject;
                    }
                    break;
            }
        }
        catch
        {
            Debug.LogError("Event Prefab Not Found at : " + path);
        }
    }

    /// <summary>
    /// True when the next script has the given type, false for the last script. Example: with types
    /// [Dialog, Dialog, Title] at index 0, comparing with Dialog gives true, so the prefab is kept.
    /// </summary>
    bool IsSameType(int type)
    {
        if(m_Index + 1 < m_CurrentScripts.Length)
        {
            return m_CurrentScripts[m_Index + 1].script_type == type;
        }

        return false;
    }

    /// <summary>
    /// Routes to the finish handler of the current prefab type. Transition has no handler.
    /// </summary>
    void FinishCheck()
    {
        switch (m_ScriptType)
        {
            case ScriptType.Video:
            {
                MovieFinish();
            }
            break;

            case ScriptType.Title:
            {
                TitleFinish();
            }
            break;

            case ScriptType.Dialog:
            {
                DialogFinish();
            }
            break;

            case ScriptType.Force:
            {
                ForceFinish();
            }
            break;

            case ScriptType.Tutor:
            {
                TutorFinish();
            }
            break;
        }
    }

    /// <summary>
    /// Runs only while a prefab exists, so a second call does nothing. It drops any remaining
    /// steps, kills the pending tween (hiding a transition fade it cut short), stops the current
    /// coroutine, and then runs the caller's callback.
    /// </summary>
    void Finish()
    {
        if (m_CurrentObj != null)
        {
            m_QueueInfo.Clear();

            m_CurrentSequence.Kill();

            if (m_TransitionObj != null)
            {
                Utility.GetGameObject(m_TransitionObj, "Background_Image").SetActive(false);
            }

            StopCoroutine(m_ScriptType.ToString());

            Destroy(m_CurrentObj);

            m_CurrentObj = null;

            AudioManager.Instance.FadeOutEventBGM();

            m_IsPlaying = false;

            if (m_Action != null)
            {
                m_Action();
            }
        }
    }

    #region Common Script Check

    /// <summary>
    /// Switches event BGM only when the script names one, so earlier music otherwise keeps playing.
    /// </summary>
    void CheckBGM()
    {
        string bgm = m_CurrentScripts[m_Index].bgm;

        if (Utility.StringCheck(bgm))
        {
            AudioManager.Instance.PlayEventBGM(bgm);
        }
    }

    void CheckSound()
    {
        string sound = m_CurrentScripts[m_Index].sound;

        if (Utility.StringCheck(sound))
        {
            AudioManager.Instance.PlayEffect(sound);
        }
    }

    /// <summary>
    /// Shows the script's background and waits for the asynchronous load to call back. Without a
    /// file name the image becomes a half-transparent black layer. A prefab lacking
    /// Background_RawImage only logs an error, and the step continues.
    /// </summary>
    IEnumerator CheckBackground()
    {
        bool isDone = false;

        RawImage background = Utility.GetComponent<RawImage>(m_CurrentObj, "Background_RawImage");

        if (background != null)
        {
            string assetName = m_CurrentScripts[m_Index].story_bg_filename;

            if (Utility.StringCheck(assetName))
            {
                EventAssetManager.Instance.LoadBackground(assetName, background, false, () => { background.color = Color.white; background.gameObject.SetActive(true); isDone = true; });
            }
            else
            {
                background.texture = null;

                background.color = Color.black;

                Utility.SetAlpha(background.transform, 0.5f);

                background.gameObject.SetActive(true);

                isDone = true;
            }
        }
        else
        {
            Debug.LogError("Background is null");

            isDone = true;
        }

        yield return new WaitUntil(() =>
        {
            return isDone == true;
        });
    }

    /// <summary>
    /// Loads portraits into the Left, Mid and Right slots and waits until each has either loaded or
    /// been hidden. Enum.GetValues yields Left, Mid, Right and Count in value order, and Count is
    /// skipped, so the counter ends at 3.
    /// </summary>
    IEnumerator CheckCharacter()
    {
        int count = 0;

        foreach (Model type in System.Enum.GetValues(typeof(Model)))
        {
            if (type == Model.Count)
            {
                continue;
            }

            string path = type == Model.Left ? "Left_Char" : (type == Model.Right ? "Right_Char" : "Mid_Char");

            string modelID = type == Model.Left ? m_CurrentScripts[m_Index].model_id_left : (type == Model.Right ? m_CurrentScripts[m_Index].model_id_right : m_CurrentScripts[m_Index].model_id_mid);

            RectTransform modelRect = Utility.GetComponent<RectTransform>(m_CurrentObj, path);

            RawImage modelRaw = Utility.GetComponent<RawImage>(m_CurrentObj, path + "/Char_RawImage");

            if (Utility.StringCheck(modelID))
            {
                // An image with no texture is hidden until its load ends. One still showing the
                // previous line's portrait stays visible while the new one loads.
                if(modelRaw.texture == null)
                {
                    modelRaw.gameObject.SetActive(false);
                }

                EventAssetManager.Instance.LoadCharacter(modelID, modelRaw, false, () =>
                {
                    RectTransform modelRectPtr = modelRaw.GetComponent<RectTransform>();

                    APIClass.Master_Data_Char.Character_Data charData = DataManager.Instance.GetCharacterData(modelID);

                    // Offset and scale come from the character's picture_big_ fields.
                    modelRectPtr.anchoredPosition = new Vector2(charData.picture_big_x, charData.picture_big_y);

                    modelRectPtr.localScale = new Vector3(charData.picture_big_scale_xy, charData.picture_big_scale_xy, 1);

                    modelRaw.gameObject.SetActive(true);

                    if(type == Model.Mid)
                    {
                        // The mid slot is enlarged 1.2 times and flipped horizontally when
                        // model_mid_mirroring is non-zero; for example, 1 gives scale (-1.2, 1.2,
                        // 1).
                        float mX = (m_CurrentScripts[m_Index].model_mid_mirroring == 0 ? 1.2f : -1.2f);

                        modelRect.localScale = new Vector3(mX, 1.2f, 1);
                    }

                    count++;
                });
            }
            else
            {
                modelRaw.gameObject.SetActive(false);

                count++;
            }
        }

        yield return new WaitUntil(() =>
        {
            return count >= 3;
        });
    }

    /// <summary>
    /// Places each named portrait according to char_enter_type and waits for the entries to finish.
    /// Direct snaps into place. Slide starts the side slots off-screen at x=±2500 and eases them in
    /// over 0.5s after 0.1s. FadeIn tweens the image colour to white over 0.5s. The entry tweens
    /// are local sequences, not m_CurrentSequence, so a tap cannot complete them.
    /// </summary>
    IEnumerator CheckCharacterEntry()
    {
        int count = 0;

        EntryType entryType = (EntryType)m_CurrentScripts[m_Index].char_enter_type;

        foreach (Model type in System.Enum.GetValues(typeof(Model)))
        {
            string path = type == Model.Left ? "Left_Char" : (type == Model.Right ? "Right_Char" : "Mid_Char");

            string modelID = type == Model.Left ? m_CurrentScripts[m_Index].model_id_left : (type == Model.Right ? m_CurrentScripts[m_Index].model_id_right : m_CurrentScripts[m_Index].model_id_mid);

            // Resting positions. The hit movements return the side slots to these same x values,
            // -704 and 542.
            Vector2 modelPos = type == Model.Left ? new Vector2(-704, -128) : (type == Model.Right ? new Vector2(542, -128) : new Vector2(-52, -60));

            RectTransform modelRect = Utility.GetComponent<RectTransform>(m_CurrentObj, path);

            RawImage modelRaw = Utility.GetComponent<RawImage>(m_CurrentObj, path + "/Char_RawImage");

            if (Utility.StringCheck(modelID))
            {
                modelRect.gameObject.SetActive(true);

                switch (entryType)
                {
                    case EntryType.Direct:
                    {
                        modelRect.anchoredPosition = modelPos;

                        modelRaw.color = Color.white;

                        count++;
                    }
                    break;

                    case EntryType.Slide:
                    {
                        // The mid slot starts where it rests, so Slide does not visibly move it.
                        Vector2 oldPos = type == Model.Left ? new Vector2(-2500, -128) : (type == Model.Right ? new Vector2(2500, -128) : new Vector2(-52, -60));

                        Sequence entrySequence = DOTween.Sequence();

                        entrySequence.
                        PrependCallback
                        (
                            () =>
                            {
                                modelRect.anchoredPosition = oldPos;

                                modelRaw.color = Color.white;
                            }
                        ).
                        AppendInterval(0.1f).
                        Append(modelRect.DOAnchorPos(modelPos, 0.5f).SetEase(Ease.OutBack)).
                        AppendCallback
                        (
                            () =>
                            {
                                count++;
                            }
                        );
                    }
                    break;

                    case EntryType.FadeIn:
                    {
                        Sequence entrySequence = DOTween.Sequence();

                        entrySequence.
                        PrependCallback
                        (
                            () =>
                            {
                                modelRect.anchoredPosition = modelPos;
                            }
                        ).
                        AppendInterval(0.1f).
                        Append(DOTween.To(() => modelRaw.color, x => modelRaw.color = x, Color.white, 0.5f).SetOptions(true)).
                        AppendCallback
                        (
                            () =>
                            {
                                count++;
                            }
                        );
                    }
                    break;
                }
            }
            else
            {
                count++;
            }
        }

        yield return new WaitUntil(() =>
        {
            return count >= 3;
        });
    }

    /// <summary>
    /// Plays the script's start or end movement, then runs action. Each movement stores its tween
    /// in m_CurrentSequence so a tap can complete it. Speaker-based cases act on the slot returned
    /// by GetSpeakerRect.
    /// </summary>
    IEnumerator CheckCharacterMovement(bool isStart, UnityAction action = null)
    {
        MovementType type = (MovementType)(isStart ? m_CurrentScripts[m_Index].char_start_moving : m_CurrentScripts[m_Index].char_end_moving);

        bool isDone = false;

        switch (type)
        {
            case MovementType.None:
            {
                isDone = true;
            }
            break;

            case MovementType.ShakeHorizontal:
            {
                // Strength (0, 100) moves the speaker along y only, over 0.5s.
                RectTransform speakerRect = GetSpeakerRect();

                m_CurrentSequence = DOTween.Sequence();

                m_CurrentSequence.
                Append(speakerRect.DOShakeAnchorPos(0.5f, new Vector2(0, 100), 30, 50, false, true)).
                AppendCallback(
                    () => 
                    {
                        isDone = true;
                    }
                );
            }
            break;

            case MovementType.LeftHitRight:
            {
                RectTransform leftRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Left_Char");

                RectTransform rightRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Right_Char");

                m_CurrentSequence = DOTween.Sequence();

                // Left charges to x=0 in 0.25s, a hit effect and sound play at the right portrait,
                // right shakes for 0.5s, and left returns to -704: 1s in all.
                m_CurrentSequence.
                Append(leftRect.DOAnchorPosX(0, 0.25f).SetEase(Ease.OutBack)).
                AppendCallback
                (
                    () => 
                    {
                        PlayHitParticle(rightRect.anchoredPosition);

                        AudioManager.Instance.PlayEffect("bat_ph_sw11");
                    }
                ).
                Append(rightRect.DOShakeAnchorPos(0.5f, 100f, 30, 50, false, true)).
                Append(leftRect.DOAnchorPosX(-704, 0.25f)).
                AppendCallback
                (
                    () =>
                    {
                        isDone = true;
                    }
                );
            }
            break;

            case MovementType.RightHitLeft:
            {
                RectTransform leftRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Left_Char");

                RectTransform rightRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Right_Char");

                m_CurrentSequence = DOTween.Sequence();

                m_CurrentSequence.
                Append(rightRect.DOAnchorPosX(0, 0.25f).SetEase(Ease.OutBack)).
                AppendCallback
                (
                    () =>
                    {
                        PlayHitParticle(leftRect.anchoredPosition);

                        AudioManager.Instance.PlayEffect("bat_ph_sw11");
                    }
                ).
                Append(leftRect.DOShakeAnchorPos(0.5f, 100f, 30, 50, false, true)).
                Append(rightRect.DOAnchorPosX(542, 0.25f)).
                AppendCallback
                (
                    () =>
                    {
                        isDone = true;
                    }
                );
            }
            break;

            case MovementType.BothHit:
            {
                RectTransform leftRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Left_Char");

                RectTransform rightRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Right_Char");

                m_CurrentSequence = DOTween.Sequence();

                // Both charge to the centre together. The effect plays at the right portrait's
                // position, both shake together, then they return to -704 and 542.
                m_CurrentSequence.
                Append(rightRect.DOAnchorPosX(0, 0.25f).SetEase(Ease.OutBack)).
                    Join(leftRect.DOAnchorPosX(0, 0.25f).SetEase(Ease.OutBack)).
                AppendCallback
                (
                    () =>
                    {
                        PlayHitParticle(rightRect.anchoredPosition);

                        AudioManager.Instance.PlayEffect("bat_ph_sw11");
                    }
                ).
                        Append(leftRect.DOShakeAnchorPos(0.5f, 100f, 30, 50, false, true)).
                        Join(rightRect.DOShakeAnchorPos(0.5f, 100f, 30, 50, false, true)).
                Append(leftRect.DOAnchorPosX(-704, 0.25f)).
                    Join(rightRect.DOAnchorPosX(542, 0.25f)).
                AppendCallback
                (
                    () =>
                    {
                        isDone = true;
                    }
                );
            }
            break;

            case MovementType.ShakeVertical:
            {
                RectTransform speakerRect = GetSpeakerRect();

                m_CurrentSequence = DOTween.Sequence();

                // Strength (100, 0) moves the speaker along x only.
                m_CurrentSequence.
                Append(speakerRect.DOShakeAnchorPos(0.5f, new Vector2(100, 0), 30, 50, false, true)).
                AppendCallback(
                    () => 
                    {
                        isDone = true;
                    }
                );
            }
            break;

            case MovementType.LeaveRight:
            {
                RectTransform speakerRect = GetSpeakerRect();

                m_CurrentSequence = DOTween.Sequence();

                // Sends the speaker past x=2500 with an InBack ease in 0.25s. The speaker stays
                // there until an entry sets its position again.
                m_CurrentSequence.Append(speakerRect.DOAnchorPosX(2500, 0.25f).SetEase(Ease.InBack)).
                AppendCallback(
                    () => 
                    {
                        isDone = true;
                    }
                );
            }
            break;

            case MovementType.LeaveLeft:
            {
                RectTransform speakerRect = GetSpeakerRect();

                m_CurrentSequence = DOTween.Sequence();

                m_CurrentSequence.Append(speakerRect.DOAnchorPosX(-2500, 0.25f).SetEase(Ease.InBack)).
                AppendCallback(
                    () => 
                    {
                        isDone = true;
                    }
                );
            }
            break;
        }

        yield return new WaitUntil
            (
                () =>
                {
                    return isDone == true;
                }
            );

        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Plays the script's particle effect once and then removes it. A new holder object is parented
    /// to the prefab and the effect is loaded into it. The holder is destroyed after the longest
    /// ParticleSystem duration among its children.
    /// </summary>
    IEnumerator CheckParticle()
    {
        bool isDone = false;

        string particle_name = m_CurrentScripts[m_Index].particle_name;

        if (Utility.StringCheck(particle_name))
        {
            GameObject tempObject = new GameObject(particle_name);

            tempObject.AddComponent<RectTransform>();

            tempObject.SetActive(false);

            tempObject.transform.SetParent(m_CurrentObj.transform);

            Renderer[] tList = tempObject.GetComponentsInChildren<Renderer>();

            foreach (Renderer child in tList)
            {
                child.sortingLayerName = "Event";
                child.sortingOrder = 300;
            }

            EventAssetManager.Instance.LoadParticleEffect(particle_name, tempObject, false, () =>
                {
                    float delay = ParticleTime(tempObject.GetComponent<RectTransform>());

                    m_CurrentSequence = DOTween.Sequence();

                    m_CurrentSequence.
                    PrependCallback
                    (
                        () =>
                        {
                            tempObject.SetActive(true);
                        }
                    ).
                    AppendInterval(delay).
                    AppendCallback
                    (
                        () =>
                        {
                            Destroy(tempObject);

                            isDone = true;
                        }
                    );
                }
            );
        }
        else
        {
            isDone = true;
        }

        yield return new WaitUntil(() =>
        {
            return isDone == true;
        });
    }

    /// <summary>
    /// Looks only at the direct children of target, since foreach over a Transform enumerates its
    /// immediate children, and returns the longest main.duration. float.MinValue is returned when
    /// no child has a ParticleSystem.
    /// </summary>
    float ParticleTime(RectTransform target)
    {
        float longestParticle = float.MinValue;

        foreach (RectTransform child in target)
        {
            if (child.GetComponent<ParticleSystem>() != null)
            {
                ParticleSystem.MainModule m = child.GetComponent<ParticleSystem>().main;

                if (longestParticle < m.duration)
                {
                    longestParticle = m.duration;
                }
            }
        }

        return longestParticle;
    }

    #endregion

    #region Movement Effect
    /// <summary>
    /// Moves the prefab's story_moving_effect to the given anchored position and shows it for 0.4s.
    /// The sequence is local, so a tap does not cut it short.
    /// </summary>
    void PlayHitParticle(Vector2 pos)
    {
        RectTransform particleRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "story_moving_effect");
        particleRect.anchoredPosition = pos;

        GameObject particle = Utility.GetGameObject(m_CurrentObj, "story_moving_effect");

        particle.SetActive(true);

        Sequence particleSequence = DOTween.Sequence();

        particleSequence.
        AppendInterval(0.4f).
        AppendCallback
        (
            () => 
            {
                particle.SetActive(false);
            }
        );
    }
    #endregion

    #region Emote Function
    /// <summary>
    /// Shows a looping emote on the speaking slot when mood_spine_type is not -1. A skeleton
    /// without data loads Emote first, and the step waits for that load. Example: mood_spine_type 4
    /// plays the animation named "Happy".
    /// </summary>
    IEnumerator CheckEmote()
    {
        bool isDone = false;

        RectTransform speakerRect = GetSpeakerRect();

        if (speakerRect != null && m_CurrentScripts[m_Index].mood_spine_type != -1)
        {
            EmoteType type = (EmoteType)m_CurrentScripts[m_Index].mood_spine_type;
            
            m_SkeletonGraphic = Utility.GetComponent<SkeletonGraphic>(speakerRect.gameObject, "Emote_Spine");
            
            if(m_SkeletonGraphic.skeletonDataAsset == null)
            {
                EventAssetManager.Instance.LoadSpineEffect("Emote", m_SkeletonGraphic, false, () =>
                {
                    m_SkeletonGraphic.Initialize(true);

                    m_SkeletonGraphic.color = Color.white;

                    PlayEmoteAnimation(type.ToString());

                    isDone = true;
                });
            }
            else
            {
                PlayEmoteAnimation(type.ToString());

                isDone = true;
            }
        }
        else
        {
            isDone = true;
        }

        yield return new WaitUntil(() =>
        {
            return isDone == true;
        });
    }

    void PlayEmoteAnimation(string name)
    {
        m_SkeletonGraphic.color = Color.white;

        m_SkeletonGraphic.gameObject.SetActive(true);

        m_SkeletonGraphic.AnimationState.SetAnimation(0, name, true);
    }
    #endregion

    #region Speaker Function
    /// <summary>
    /// Positions and fills the name plate, then tints portraits: white for the speaking slot, grey
    /// for the others. With no speaker slot (None, Self, Other) every portrait is grey. Example: a
    /// Right speaker puts the plate at (375, 195) and greys Left and Mid.
    /// </summary>
    void CheckSpeaker()
    {
        SpeakerType speaker_type = (SpeakerType)m_CurrentScripts[m_Index].speaker_type;

        string speaker_name = m_CurrentScripts[m_Index].speaker_name;
        
        GameObject speakerNameObj = Utility.GetGameObject(m_CurrentObj, "Dialog/Name_Obj");

        RectTransform speakerRect = speakerNameObj.GetComponent<RectTransform>();

        Text speakerText = Utility.GetComponent<Text>(speakerNameObj, "Name_Text");

        switch (speaker_type)
        {
            case SpeakerType.None:
            {
                speakerNameObj.SetActive(false);
            }
            break;

            case SpeakerType.Left:
            // Other shares the left plate position with Left but has no portrait slot.
            case SpeakerType.Other:
            {
                speakerNameObj.SetActive(true);

                speakerRect.anchoredPosition = new Vector2(-375, 195);

                speakerText.text = Localization.GetString(speaker_name);
            }
            break;

            case SpeakerType.Right:
            {
                speakerNameObj.SetActive(true);

                speakerRect.anchoredPosition = new Vector2(375, 195);

                speakerText.text = Localization.GetString(speaker_name);
            }
            break;

            case SpeakerType.Mid:
            {
                speakerNameObj.SetActive(true);

                speakerRect.anchoredPosition = new Vector2(0, 195);

                speakerText.text = Localization.GetString(speaker_name);
            }
            break;

            case SpeakerType.Self:
            {
                speakerNameObj.SetActive(true);

                speakerRect.anchoredPosition = new Vector2(-375, 195);

                // Self shows the player's nickname instead of a localized name.
                speakerText.text = DataManager.Instance.GetPlayerNickname();
            }
            break;
        }

        RectTransform speakerCheck = GetSpeakerRect();

        foreach (Model type in System.Enum.GetValues(typeof(Model)))
        {
            if (type == Model.Count)
            {
                continue;
            }

            string path = type == Model.Left ? "Left_Char" : (type == Model.Right ? "Right_Char" : "Mid_Char");

            RectTransform modelRect = Utility.GetComponent<RectTransform>(m_CurrentObj, path);

            RawImage modelRaw = Utility.GetComponent<RawImage>(m_CurrentObj, path + "/Char_RawImage");

            modelRaw.color = (speakerCheck == null || speakerCheck != modelRect) ? Color.grey : Color.white;
        }
    }

    /// <summary>
    /// RectTransform of the current speaker's slot, or null for None, Self and Other.
    /// </summary>
    RectTransform GetSpeakerRect()
    {
        SpeakerType speaker_type = (SpeakerType)m_CurrentScripts[m_Index].speaker_type;

        switch (speaker_type)
        {
            case SpeakerType.Left:
            {
                return Utility.GetComponent<RectTransform>(m_CurrentObj, "Left_Char");
            }

            case SpeakerType.Right:
            {
                return Utility.GetComponent<RectTransform>(m_CurrentObj, "Right_Char");
            }

            case SpeakerType.Mid:
            {
                return Utility.GetComponent<RectTransform>(m_CurrentObj, "Mid_Char");
            }

            default:
            {
                return null;
            }
        }
    }
    #endregion

    #region Queue Function

    void SetQueue(string id, UnityAction action)
    {
        m_QueueInfo.Enqueue(new QueueInfo(id, action));
    }

    /// <summary>
    /// Advances to the next script or ends the story. Every call marks the event as playing, closes
    /// clicks until the next step is ready and releases the button lock. When the queue is empty,
    /// the story is saved, with its reward if the last script was the checkpoint script and a
    /// reward exists, and Finish runs only after the server confirms.
    /// </summary>
    void NextQueue()
    {
        m_IsPlaying = true;

        m_CanClick = false;

        GameManager.Instance.SetButtonLock(false);

        if (m_QueueInfo.Count <= 0)
        {
            bool isReward = m_CurrentQueueInfo != null && Utility.StringCheck(m_CheckPoint) && m_CurrentQueueInfo.id == m_CheckPoint && Utility.StringCheck(m_StoryReward);

            SaveCheckPoint(isReward, Finish);
        }
        else
        {
            // The prefab is destroyed only when the next script has a different type, so
            // InitPrefab loads the matching prefab. Consecutive scripts of the same type keep it.
            if (m_Index != -1 && !IsSameType(m_CurrentScripts[m_Index].script_type) && m_CurrentObj != null)
            {
                Destroy(m_CurrentObj);

                m_CurrentObj = null;
            }

            bool isCheckPoint = false;

            // Index and queue advance in the same action, so m_CurrentScripts[m_Index] describes
            // the dequeued script.
            UnityAction action = () => 
            {
                m_Index++;

                m_CurrentQueueInfo = m_QueueInfo.Dequeue();

                m_CurrentQueueInfo.action();
            };
            
            // When the script that just finished is the checkpoint script, progress (and the
            // reward, if the story has one) is saved first. The next script starts only in the
            // success callback. Example: with scripts a, b, c and checkpoint b, SaveCheckPoint
            // runs after b, then c starts.
            if (m_CurrentQueueInfo != null && Utility.StringCheck(m_CheckPoint) && m_CurrentQueueInfo.id == m_CheckPoint)
            {
                isCheckPoint = Utility.StringCheck(m_StoryReward);

                SaveCheckPoint(isCheckPoint, action);
            }
            else
            {
                action();
            }
        }
    }
    #endregion

    #region Auto Function
    /// <summary>
    /// Applies the auto setting. Turning auto on while the next arrow is shown advances at once
    /// through DialogFinish. The icon rotates to -90 degrees and the label key changes with the
    /// setting.
    /// </summary>
    void SetAuto()
    {
        if (m_IsAuto)
        {
            RectTransform nextRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Dialog/Next_Button");

            if (nextRect.gameObject.activeSelf)
            {
                DialogFinish();
            }
        }

        RectTransform autoRect = Utility.GetComponent<RectTransform>(m_CurrentObj, "Button/Auto_Button/Icon_Image");

        Text autoText = Utility.GetComponent<Text>(m_CurrentObj, "Button/Auto_Button/Text");

        float localRotZ = (m_IsAuto == true ? -90 : 0);

        autoRect.localRotation = Quaternion.Euler(new Vector3(0, 0, localRotZ));

        string desc = (m_IsAuto == true ? "009000004" : "009000005");

        autoText.text = Localization.GetString(desc);
    }
    #endregion

    #region Check Point Function
    /// <summary>
    /// Records the story on the server: Story_Check_Point without a reward, Story_Receive_Reward
    /// with one. action runs only on a successful reply. The story id is added to the local list
    /// and saved right away, before the reply arrives.
    /// </summary>
    void SaveCheckPoint(bool isReward = false, UnityAction action = null)
    {
        if (!isReward)
        {
            GameAPI.Instance.Story_Check_Point(new string[] { m_StoryID }, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    if (action != null)
                    {
                        action();
                    }
                }
            });
        }
        else
        {
            GameAPI.Instance.Story_Receive_Reward(m_StoryID, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    // Entries with reward_type 2 are added to the local player items with their
                    // quantity.
                    foreach (APIClass.Story_Receive_Reward.Receive_List data in GameAPI.Instance.GetStory_Receive_Reward().receive_list)
                    {
                        if (data.reward_type == 2)
                        {
                            DataManager.Instance.AddPlayerItem(data.reward_id, data.quantity);
                        }
                    }

                    if (action != null)
                    {
                        action();
                    }
                }
            });
        }

        if (!m_CheckPointList.Contains(m_StoryID))
        {
            m_CheckPointList.Add(m_StoryID);
        }

        Save();
    }

    /// <summary>
    /// Writes {"story_id": [...]} as JSON under the per-uid key. OnStory_List and LoadLocalSave
    /// read it back as APIClass.Story_List.
    /// </summary>
    void Save()
    {
        Hashtable hash = new Hashtable();

        hash.Add("story_id", m_CheckPointList.ToArray());

        ObscuredPrefs.SetString(SAVE + GameAPI.Instance.GetLogin().uid, MiniJSON.jsonEncode(hash));
    }

    /// <summary>
    /// Merges the local save with the server list. If the local save lists more ids than the
    /// server, those ids are sent through Story_Check_Point and the action runs when that call
    /// returns. Otherwise a non-empty server list replaces the local one and is saved. Without a
    /// local save, the server ids are taken and saved. On failure nothing runs, including the
    /// action.
    /// </summary>
    void OnStory_List(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            UnityAction action = (UnityAction)userData;

            // Drops the entries LoadLocalSave added; they are rebuilt below from the same save.
            m_CheckPointList.Clear();

            string[] stroy_listDatas = GameAPI.Instance.GetStory_List().story_id;

            string savedCheckPoint = ObscuredPrefs.GetString(SAVE + GameAPI.Instance.GetLogin().uid, string.Empty);

            if (Utility.StringCheck(savedCheckPoint))
            {
                APIClass.Story_List savedUserInfo = ApiGenerator.Instance.JSONPopulate(savedCheckPoint, typeof(APIClass.Story_List)) as APIClass.Story_List;

                m_CheckPointList.AddRange(savedUserInfo.story_id);

                if (savedUserInfo.story_id != null && stroy_listDatas != null && savedUserInfo.story_id.Length > stroy_listDatas.Length)
                {
                    GameAPI.Instance.Story_Check_Point(savedUserInfo.story_id, OnStory_Check_Point, true, action);
                }
                else if (stroy_listDatas != null && stroy_listDatas.Length > 0)
                {
                    m_CheckPointList.Clear();

                    m_CheckPointList.AddRange(stroy_listDatas);

                    Save();

                    if (action != null)
                    {
                        action();
                    }
                }
                else
                {
                    if (action != null)
                    {
                        action();
                    }
                }
            }
            else
            {
                if (stroy_listDatas != null)
                {
                    m_CheckPointList.AddRange(stroy_listDatas);

                    Save();
                }

                if (action != null)
                {
                    action();
                }
            }
        }
    }

    /// <summary>
    /// Runs the stored action whether or not the server call succeeded.
    /// </summary>
    void OnStory_Check_Point(bool isSuccess, int errorCode, object userData)
    {
        UnityAction action = (UnityAction)userData;

        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Adds the saved ids without clearing, so ids already in the list remain. OnStory_List later
    /// rebuilds the list.
    /// </summary>
    void LoadLocalSave()
    {
        string savedCheckPoint = ObscuredPrefs.GetString(SAVE + GameAPI.Instance.GetLogin().uid, string.Empty);

        if (Utility.StringCheck(savedCheckPoint))
        {
            APIClass.Story_List savedUserInfo = ApiGenerator.Instance.JSONPopulate(savedCheckPoint, typeof(APIClass.Story_List)) as APIClass.Story_List;

            if (savedUserInfo.story_id != null)
            {
                m_CheckPointList.AddRange(savedUserInfo.story_id);
            }
        }
    }
    #endregion

    #region Unity Function

    /// <summary>
    /// Keeps the manager, and the event prefabs parented to it, alive across scene loads.
    /// </summary>
    protected override void OnAwake()
    {
        DontDestroyOnLoad(gameObject);
    }

    #endregion

    #region UI Event Function
    /// <summary>
    /// Every event button routes here and is told apart by GameObject name. Skip saves the story,
    /// claiming its reward if it has one, and ends it through Finish. Auto toggles the setting and
    /// stores it for this uid. Any other name is a tap to advance: a playing tween is completed
    /// with its callbacks, which fast-forwards the step; otherwise the current step's coroutine is
    /// stopped by name and its finish handler runs.
    /// </summary>
    void OnClick(GameObject go)
    {
        switch (go.name)
        {
            case "Skip_Button":
            {
                // Skip is accepted only while clicks are open, so it is ignored during setup and
                // transitions.
                if(m_IsPlaying && m_CanClick)
                {
                    m_CanClick = false;

                    bool isReward = HasStoryReward();

                    SaveCheckPoint(isReward, Finish);
                }
            }
            break;

            case "Auto_Button":
            {
                // Unlike Skip and taps, the Auto toggle is not gated by m_CanClick.
                m_IsAuto = !m_IsAuto;

                ObscuredPrefs.SetBool(AUTO + GameAPI.Instance.GetLogin().uid, m_IsAuto);

                SetAuto();
            }
            break;

            default:
            {
                if (m_CanClick)
                {
                    m_CanClick = false;

                    if (m_CurrentSequence != null && m_CurrentSequence.IsPlaying())
                    {
                        // Complete(true) fires the remaining callbacks, so the isDone flags and
                        // follow-up calls tied to the sequence still run.
                        m_CurrentSequence.Complete(true);
                    }
                    else
                    {
                        StopCoroutine(m_ScriptType.ToString());

                        FinishCheck();
                    }
                }
            }
            break;
        }
    }
    #endregion
}
