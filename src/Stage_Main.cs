/*
 * Drives the stage-map panel: it picks the area to show, draws that area's stage slots and
 * area-box slots from pooled objects, and moves between chapters of the same area group with the
 * arrow buttons. The area shown comes from per-player ObscuredPrefs keys (the last entered stage
 * type and the last entered Normal or Elite area id), with the area holding the player's last
 * stage as the fallback. In() requests player stage data, then refreshes and preloads, and
 * base.In() runs only after that first preload. OnIn builds the slots and then runs either the
 * story-event chain or the chapter reward tip check. OnOut hides the map and returns every pooled
 * slot.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public class Stage_Main : GamePanel
{
    public RawImage mapRawImage;
    public Image chapterIconImage;
    public Image chapterFrameImage;
    public Text chapterText;
    public GameObject leftArrowObj;
    public GameObject rightArrowObj;
    public GameObject chapterTipBtn;
    public GameObject stageOneSlotObj;
    public GameObject areaBoxSlotObj;

    /// <summary>
    /// Area currently displayed. Only GetTargetAreaId sets it, and almost every lookup here is
    /// keyed by it, so RefreshUI must run before anything else reads it.
    /// </summary>
    private string nowAreaId;
    /// <summary>
    /// Area that holds lastOpeningStageId. SetArrow uses its chapter as the upper limit for the
    /// right arrow.
    /// </summary>
    private string lastOpeningAreaId;
    /// <summary>
    /// Last key in the player's stage dictionary for the current area type. CheckStageEvent looks
    /// up its stage story with it.
    /// </summary>
    private string lastOpeningStageId;

    /// <summary>
    /// Pool tag for stage slots. The list keeps every spawned instance so DespawnList can return
    /// them together on a rebuild or in Reset.
    /// </summary>
    private readonly string STAGE_ONESLOT_OBJ_TAG = "STAGE_ONESLOT_OBJ_TAG";
    private List<GameObject> m_StageOneSlotObjList = new List<GameObject>();

    private readonly string AREA_BOX_OBJ_TAG = "AREA_BOX_OBJ_TAG";
    private List<GameObject> m_AreaBoxOneSlotObjList = new List<GameObject>();

    private void Awake()
    {
        RegisterBtnsEvent();
    }
    private void RegisterBtnsEvent()
    {
        // All three buttons share one handler, which tells them apart by comparing the clicked
        // object.
        EventListener.Get(leftArrowObj).onClick = OnClickFunction;
        EventListener.Get(rightArrowObj).onClick = OnClickFunction;
        EventListener.Get(chapterTipBtn).onClick = OnClickFunction;
    }

    //------------------------------------------Click Functions---------------------------------------------
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == leftArrowObj)
        {
            // If no area in the same group has the previous chapter, the current id comes back
            // unchanged and the click just redraws the same area.
            string previousAreaId = GetPreviousOrNextAreaId(nowAreaId, true);

            // The neighbour is stored under the key for the remembered stage type, and nowAreaId
            // is not set here. RefreshUI re-reads these prefs through GetTargetAreaId and so lands
            // on the new area. Any type value other than Normal or Elite stores nothing.
            if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid))
            {
                switch ((ENUM.AreaType)(ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid)))
                {
                    case ENUM.AreaType.Normal:
                        ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, previousAreaId);
                        break;
                    case ENUM.AreaType.Elite:
                        ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid, previousAreaId);
                        break;
                }
            }
            else
            {
                // With no stage type stored yet, the current area's type is saved, but the area id
                // is always written to the Normal key.
                ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid, (int)MonoBehaviourSingleton<DataManager>.Instance.GetAreaTypeByAreaId(nowAreaId));
                ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, previousAreaId);
            }

            // RefreshUI with its default rebuilds the slots. PreloadResources without firstIn
            // swaps the background without calling base.In() again.
            RefreshUI();
            CheckBottomAnimation();
            PreloadResources();
        }
        else if (clickedObj == rightArrowObj)
        {
            // Same steps as the left arrow, but searching for chapter + 1.
            string nextAreaId = GetPreviousOrNextAreaId(nowAreaId, false);

            if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid))
            {
                switch ((ENUM.AreaType)(ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid)))
                {
                    case ENUM.AreaType.Normal:
                        ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, nextAreaId);
                        break;
                    case ENUM.AreaType.Elite:
                        ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid, nextAreaId);
                        break;
                }
            }
            else
            {
                ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid, (int)MonoBehaviourSingleton<DataManager>.Instance.GetAreaTypeByAreaId(nowAreaId));
                ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, nextAreaId);
            }

            RefreshUI();
            CheckBottomAnimation();
            PreloadResources();
        }
        else if (clickedObj == chapterTipBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // The popup opens only for areas with a map reward entry. Unlike CheckChapterClearTip,
            // this path writes no ChapterTip pref, so reopening a tip by hand does not change what
            // CheckTip shows later.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().map_reward_data.ContainsKey(nowAreaId))
            {
                MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ChapterTip, MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().map_reward_data.GetData(nowAreaId).model_id, nowAreaId, true);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ChapterTip);
            }
        }
    }
    //----------------------------------------------------------------------------------------------------

    protected override void OnOut()
    {
        Reset();    //要放最後面執行
    }

    /// <summary>
    /// _data is ignored; the panel rebuilds everything from the stored prefs and the player data.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        RefreshUI();
        PreloadResources();
    }

    public override void In()
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");

        // On failure nothing else runs, so neither the refresh nor base.In() happens. On success
        // slot creation is skipped because OnIn builds the slots.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage(delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                RefreshUI(false);
                PreloadResources(true);
            }
        });
    }

    private void Reset()
    {
        // Alpha 0 keeps the map hidden until a first-in preload sets it back to 1.
        Utility.SetAlpha(mapRawImage.transform, 0);
        chapterTipBtn.SetActive(false);

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(AREA_BOX_OBJ_TAG, m_AreaBoxOneSlotObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAGE_ONESLOT_OBJ_TAG, m_StageOneSlotObjList);
    }

    private void PreloadResources(bool firstIn = false)
    {
        // The area's background is queued through LoadBackground before Preload, whose callback
        // runs once loading finishes.
        string areaImg = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(nowAreaId).area_img;
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(areaImg, mapRawImage);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(delegate ()
        {
            // Only the path from In() reveals the map and calls base.In(). Arrow clicks and
            // SetInfo reload the background without this step.
            if (firstIn)
            {
                Utility.SetAlpha(mapRawImage.transform, 1);
                base.In();
            }
        });
    }

    protected override void OnIn()
    {
        CheckBottomAnimation();
        CreateStagesAndSetInfo();
        CreateAreaBoxsAndSetInfo();

        // With the tutorial on, the checks chain through callbacks: area story, then stage story
        // for lastOpeningStageId, then CheckTip. With it off, CheckTip runs at once.
        if (!GameSettings.Instance.DisableTutorial)
        {
            CheckAreaEvent();
        }
        else
        {
            CheckTip();
        }
    }

    private void CheckBottomAnimation()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Stage_Bottom>(ENUM.GamePanelType.Stage, ENUM.PanelType.Bottom).CheckStarAnimation();
    }

    /// <summary>
    /// Returns the first key, in dictionary order, whose area has the same group and a chapter one
    /// lower or one higher. Example: an area in group G at chapter 3 with tryFindPrevious true
    /// returns the first G area at chapter 2. If none matches, areaId itself is returned.
    /// </summary>
    private string GetPreviousOrNextAreaId(string areaId, bool tryFindPrevious)
    {
        string targetAreaId = areaId;

        var nowArea = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(areaId);
        int targetChapter = tryFindPrevious ? nowArea.chapter - 1 : nowArea.chapter + 1;

        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.data_Dict.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(key).group == nowArea.group &&
                MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(key).chapter == targetChapter)
            {
                targetAreaId = key;
                break;
            }
        }

        return targetAreaId;
    }

    private void CheckAreaEvent()
    {
        // The area id is mapped to its story id, and CheckStageEvent is passed as the continuation
        // that runs after the event check.
        string areaId = MonoBehaviourSingleton<EventManager>.Instance.GetStoryID(EventManager.StoryType.Area, nowAreaId);
        MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.Area, areaId, CheckStageEvent);
    }

    private void CheckStageEvent()
    {
        string stageId = MonoBehaviourSingleton<EventManager>.Instance.GetStoryID(EventManager.StoryType.Stage, lastOpeningStageId);
        MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.Stage, stageId, CheckTip);
    }

    public void CheckTip()
    {
        // Two phases keyed by "ChapterTip" + reward model id + login uid. Example: area A at table
        // index 4 has model M and no pref. Visiting A shows M with a close button and stores
        // false. Later, viewing the area at index 5 finds A as the previous area with M still
        // false, so it shows M again without a close button, stores true and returns. After that
        // neither phase shows M.
        string preAreaId = string.Empty;
        string nowAreaRewardModelId = string.Empty;

        int indexOfNowArea = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetIndexByKey(nowAreaId);
        // At table index 0 there is no previous area, preAreaId stays empty and the first phase is
        // skipped.
        if (indexOfNowArea - 1 >= 0)
        {
            indexOfNowArea -= 1;
            preAreaId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetKeyByIndex(indexOfNowArea);
        }

        if (preAreaId != string.Empty && MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().map_reward_data.ContainsKey(preAreaId))
        {
            nowAreaRewardModelId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().map_reward_data.GetData(preAreaId).model_id;
            // The previous area's tip is reshown only when the key exists and holds false, meaning
            // the current-area phase already showed it once.
            if (ObscuredPrefs.HasKey("ChapterTip" + nowAreaRewardModelId + MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid) && ObscuredPrefs.GetBool("ChapterTip" + nowAreaRewardModelId + MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid) == false)
            {
                CheckChapterClearTip(preAreaId, nowAreaRewardModelId, true, false);
                return;
            }
            else
            {
                Utility.DebugLog("沒有要顯示的領取獎勵提示！");
            }
        }
        else
        {
            Utility.DebugLog("沒有要顯示的領取獎勵提示！");
        }

        // Reached only when the previous-area phase did not show a tip, so at most one popup opens
        // per call.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().map_reward_data.ContainsKey(nowAreaId))
        {
            nowAreaRewardModelId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().map_reward_data.GetData(nowAreaId).model_id;
            // A missing key means this reward tip was never shown. Once it exists, this phase
            // stays silent whatever the stored value.
            if (!ObscuredPrefs.HasKey("ChapterTip" + MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().map_reward_data.GetData(nowAreaId).model_id + MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid))
            {
                CheckChapterClearTip(nowAreaId, nowAreaRewardModelId, false, true);
            }
            else
            {
                Utility.DebugLog("已經顯示過此章節的獲獎提示！");
            }
        }
        else
        {
            Utility.DebugLog("此章節沒有要顯示的獲獎提示！");
        }
    }

    /// <summary>
    /// Buttons are locked and the pref is written before the popup shows. isShowed becomes the
    /// stored bool that CheckTip reads on later calls.
    /// </summary>
    private void CheckChapterClearTip(string area, string model_id, bool isShowed, bool is_showclosebtn)
    {
        MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);

        ObscuredPrefs.SetBool("ChapterTip" + model_id + MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid, isShowed);
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ChapterTip, model_id, area, is_showclosebtn);
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ChapterTip);
    }

    //---------------------------------------
    // UI上UI下連體
    //---------------------------------------
    private void RefreshUI(bool createObjs = true)
    {
        // This must run first: every later step reads nowAreaId or lastOpeningAreaId, which it
        // sets.
        GetTargetAreaId();

        SetTopText();
        SetTitle();
        SetArrow();

        // False only from In(), where OnIn creates the slots afterwards.
        if (createObjs)
        {
            CreateStagesAndSetInfo();
            CreateAreaBoxsAndSetInfo();
        }

        SetStageBottomInfo();
    }

    private void SetTopText()
    {
        // The top panel is fetched under the Equip panel type and given the area type as an int.
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Equip, ENUM.PanelType.Top).CheckTitleWrod((int)MonoBehaviourSingleton<DataManager>.Instance.GetAreaTypeByAreaId(nowAreaId));
    }

    private void SetStageBottomInfo()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.Stage, ENUM.PanelType.Bottom, nowAreaId);
    }

    private void CreateAreaBoxsAndSetInfo()
    {
        APIClass.Master_Data_Month.Area nowArea = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(nowAreaId);

        // Earlier slots go back to the pool before one slot is spawned per area-box key. Each slot
        // is placed at that key's x and y values, cast to float, with z left at 0.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(AREA_BOX_OBJ_TAG, m_AreaBoxOneSlotObjList);
        foreach (string key in nowArea.area_box.Keys)
        {
            var createdObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(AREA_BOX_OBJ_TAG, areaBoxSlotObj, m_AreaBoxOneSlotObjList);
            createdObj.GetComponent<AreaBox_OneSlot>().SetInfo(MonoBehaviourSingleton<DataManager>.Instance.GetAreaTypeByAreaId(nowAreaId), key);
            createdObj.transform.localPosition = new Vector3((float)nowArea.area_box[key]["x"], (float)nowArea.area_box[key]["y"]);
            createdObj.SetActive(true);
        }
    }

    private void CreateStagesAndSetInfo()
    {
        APIClass.Master_Data_Month.Area nowArea = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(nowAreaId);

        // Same rebuild pattern for stage slots, positioned from each stage entry's x and y.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAGE_ONESLOT_OBJ_TAG, m_StageOneSlotObjList);
        foreach (string key in nowArea.stages.Keys)
        {
            var createdObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(STAGE_ONESLOT_OBJ_TAG, stageOneSlotObj, m_StageOneSlotObjList);
            createdObj.GetComponent<Stage_OneSlot>().SetStageInfo(key);
            createdObj.transform.localPosition = new Vector3((float)nowArea.stages[key]["x"], (float)nowArea.stages[key]["y"]);
            createdObj.SetActive(true);
        }
    }

    private void SetArrow()
    {
        APIClass.Master_Data_Month.Area nowArea = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(nowAreaId);
        APIClass.Master_Data_Month.Area lastOpeningArea = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(lastOpeningAreaId);

        // The left arrow hides at chapter 1. The right arrow shows only below the last opened
        // chapter. Example: last opened chapter 5, viewing 3 shows both arrows; viewing 5 hides
        // the right one.
        leftArrowObj.SetActive(nowArea.chapter > 1);
        rightArrowObj.SetActive(nowArea.chapter < lastOpeningArea.chapter);
    }

    private void SetTitle()
    {
        switch (MonoBehaviourSingleton<DataManager>.Instance.GetAreaTypeByAreaId(nowAreaId))
        {
            case ENUM.AreaType.Normal:
                // For Normal areas the tip button shows only if the area has a map reward and its
                // chapter is at or past the chapter of the area holding the player's last Normal
                // stage. Example: last stage in chapter 4; viewing chapter 4 with a reward shows
                // the button, viewing chapter 3 hides it.
                chapterIconImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("story_icon_sotry01");
                chapterFrameImage.color = new Color(1, 0, (float)58 / 255f);
                // This local recomputes the area for the Normal type and shadows the field of the
                // same name, so the field is left as GetTargetAreaId set it.
                string lastOpenningStageId = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData(((int)ENUM.AreaType.Normal).ToString()).stage.data_Dict.Keys.Last();
                string lastOpeningAreaId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area_of_stage[lastOpenningStageId];
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().map_reward_data.ContainsKey(nowAreaId) && MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(lastOpeningAreaId).chapter <= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(nowAreaId).chapter)
                {
                    chapterTipBtn.SetActive(true);
                    chapterTipBtn.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().map_reward_data.GetData(nowAreaId).reward_btn);
                }
                else
                {
                    chapterTipBtn.SetActive(false);
                }
                break;
            // Elite areas never show the chapter tip button.
            case ENUM.AreaType.Elite:
                chapterIconImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("story_icon_sotry02");
                chapterFrameImage.color = new Color((float)94 / 255f, (float)175 / 255f, (float)231 / 255f);
                chapterTipBtn.SetActive(false);
                break;
        }

        // The title is the localized text of the area's name key, set for every area type.
        chapterText.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(nowAreaId).name);
    }

    private void GetTargetAreaId()
    {
        // Keys.Last() takes the last stage in dictionary order. Enumerable.Last throws if the
        // player has no stages of that type.
        if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid))
        {
            switch ((ENUM.AreaType)(ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid)))
            {
                case ENUM.AreaType.Normal:
                    lastOpeningStageId = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData(((int)ENUM.AreaType.Normal).ToString()).stage.data_Dict.Keys.Last();
                    lastOpeningAreaId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area_of_stage[lastOpeningStageId];
                    // When the last entered stage was flagged as the final one of its type, the
                    // saved area for that type jumps to the last opened area. The flag is cleared
                    // first, so this happens only once.
                    if (MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo() != null && MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().isLastStageOfThisAreaType)
                    {
                        MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().isLastStageOfThisAreaType = false;
                        ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid, lastOpeningAreaId);
                    }
                    // A saved area id wins. Without one, the view falls back to the last opened
                    // area.
                    if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid))
                    {
                        nowAreaId = ObscuredPrefs.GetString(CONST.Player_Perfs_Key_Last_Entered_Normal_AreaId + CONST.Player_Uid);
                    }
                    else
                    {
                        nowAreaId = lastOpeningAreaId;
                    }
                    break;
                case ENUM.AreaType.Elite:
                    lastOpeningStageId = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData(((int)ENUM.AreaType.Elite).ToString()).stage.data_Dict.Keys.Last();
                    lastOpeningAreaId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area_of_stage[lastOpeningStageId];

                    // Same one-time jump as the Normal case, written to the Elite key.
                    if (MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo() != null && MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().isLastStageOfThisAreaType)
                    {
                        MonoBehaviourSingleton<DataManager>.Instance.GetLastEnteredStageInfo().isLastStageOfThisAreaType = false;
                        ObscuredPrefs.SetString(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid, lastOpeningAreaId);
                    }
                    if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid))
                    {
                        nowAreaId = ObscuredPrefs.GetString(CONST.Player_Perfs_Key_Last_Entered_Elite_AreaId + CONST.Player_Uid);
                    }
                    else
                    {
                        nowAreaId = lastOpeningAreaId;
                    }
                    break;
            }
        }
        else
        {
            // First visit: the type is stored as Normal and the view starts at the last opened
            // Normal area. No area id pref is written, so later calls take the HasKey fallback
            // until an arrow click saves one.
            ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Last_Entered_Stage_Type + CONST.Player_Uid, (int)ENUM.AreaType.Normal);

            lastOpeningStageId = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData(((int)ENUM.AreaType.Normal).ToString()).stage.data_Dict.Keys.Last();
            nowAreaId = lastOpeningAreaId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area_of_stage[lastOpeningStageId];
        }
    }
}
