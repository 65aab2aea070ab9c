/*
 * Drives the event-stage map panel for the stage type kept in DataManager.LastEventStageType. In
 * resolves the newest opened stage and its area, and PreloadResources loads that area's background
 * and, on entry, reveals the map and calls the base In. OnIn lays pooled stage and area-box slots
 * at positions from the area's master data, then checks the area story event followed by the stage
 * story event. Arrow buttons step to the previous or next chapter of the same group, and Update
 * counts down to the event's end and returns to the lobby when it passes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;

public class EventStage_Main : GamePanel
{
    public Text timeLeftText;
    public RawImage mapRawImage;
    public Text chapterText;
    public GameObject switchEventStageBtnObj;
    public GameObject leftArrowObj;
    public GameObject rightArrowObj;
    public GameObject stageOneSlotObj;
    public GameObject areaBoxSlotObj;

    /// <summary>
    /// Each pool tag pairs with the list below it; spawns and despawns must use the matching pair.
    /// </summary>
    private readonly string EVENT_STAGE_ONESLOT_OBJ_TAG = "EVENT_STAGE_ONESLOT_OBJ_TAG";
    private List<GameObject> m_StageOneSlotObjList = new List<GameObject>();
    private readonly string EVENT_AREA_BOX_OBJ_TAG = "EVENT_AREA_BOX_OBJ_TAG";
    private List<GameObject> m_AreaBoxOneSlotObjList = new List<GameObject>();

    /// <summary>
    /// nowAreaId is the area on screen; lastOpeningAreaId is the area of the newest opened stage
    /// and caps how far the right arrow goes.
    /// </summary>
    private string nowAreaId;
    private string lastOpeningAreaId;
    private string lastOpeningStageId;

    private APIClass.Player_Event_Stage.Stage_Data eventStageData;
    private bool startCheckTime = false;

    void Awake()
    {
        RegisterBtnsEvent();        
    }

    void Update()
    {
        CheckTimeLeft();
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(switchEventStageBtnObj).onClick = OnClickFunction;
        EventListener.Get(leftArrowObj).onClick = OnClickFunction;
        EventListener.Get(rightArrowObj).onClick = OnClickFunction;
    }
    public void OnClickFunction(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(AudioDefine.sys_ui_con02);

        if (clickedObj == leftArrowObj)
        {            
            // If no area of the group has the target chapter, the same id comes back and the
            // current area is rebuilt.
            nowAreaId = GetPreviousOrNextAreaId(nowAreaId, true);
            RefreshUI(true, false);
            // Passing false only reloads the background; the map is not hidden, so the base In is
            // not run again.
            PreloadResources(false);
        }
        else if (clickedObj == rightArrowObj)
        {
            nowAreaId = GetPreviousOrNextAreaId(nowAreaId, false);
            RefreshUI(true, false);
            PreloadResources(false);
        }
        else if(clickedObj == switchEventStageBtnObj)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ChoiceEventStage);
        }
    }
    protected override void OnOut()
    {
        Reset();        
    }
    public override void SetInfo(params object[] _data)
    {
        // Only the type is stored here; the area is resolved later, when In calls RefreshUI.
        MonoBehaviourSingleton<DataManager>.Instance.LastEventStageType = Utility.LoadString(_data[0], string.Empty);
    }

    public override void In()
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth(AudioDefine.lobby_bgm_Loop);

        // Resolves the area and sets title and arrows without creating slots, since OnIn creates
        // them after loading.
        RefreshUI(false, true);
        PreloadResources(true);
    }
    private void Reset()
    {
        startCheckTime = false;
        // Hiding the map lets the next entry's preload callback reveal it only once the new
        // background has loaded.
        Utility.SetAlpha(mapRawImage.transform, 0f);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_AREA_BOX_OBJ_TAG, m_AreaBoxOneSlotObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_STAGE_ONESLOT_OBJ_TAG, m_StageOneSlotObjList);
    }
    void PreloadResources(bool firstIn = false)
    {
        APIClass.Master_Data_Month.Area Area_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(nowAreaId);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground(Area_Data.area_img, mapRawImage, true);        
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            // Only an entry or a stage switch passes true; arrow steps pass false and leave the
            // map as it is.
            if (firstIn)
            {
                Utility.SetAlpha(mapRawImage.transform, 1f);
                base.In();
            }
        });
    }
    protected override void OnIn()
    {
        CreateStagesAndSetInfo();
        CreateAreaBoxsAndSetInfo();
        CheckAreaEvent();
    }

    string GetPreviousOrNextAreaId(string areaId, bool tryFindPrevious)
    {
        // Example: from chapter 3 with tryFindPrevious true it looks for chapter 2 in the same
        // group and falls back to the given id when none exists.
        string res = areaId;
        APIClass.Master_Data_Month.Area nowArea = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(areaId);
        int targetChapter = tryFindPrevious ? nowArea.chapter - 1 : nowArea.chapter + 1;
        foreach (var id in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.data_Dict.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(id).group == nowArea.group &&
                MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(id).chapter == targetChapter)
            {
                res = id;
                break;
            }
        }
        return res;
    }
    void CheckAreaEvent()
    {
        string storyId = MonoBehaviourSingleton<EventManager>.Instance.GetStoryID(EventManager.StoryType.Area, nowAreaId);
        // CheckStageEvent is passed as the callback so the stage story is checked after the area
        // story; it uses lastOpeningStageId, not a stage of the area on screen.
        MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.Area, storyId, CheckStageEvent);
    }
    void CheckStageEvent()
    {
        string storyId = MonoBehaviourSingleton<EventManager>.Instance.GetStoryID(EventManager.StoryType.Stage, lastOpeningStageId);
        MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.Stage, storyId);
    }
    private void RefreshUI(bool createObjs = true, bool getTargetAreaId = true)
    {
        if (getTargetAreaId)
        {
            GetTargetAreaId();
        }
        SetTitle();
        SetArrow();

        if(createObjs)
        {
            CreateStagesAndSetInfo();
            CreateAreaBoxsAndSetInfo();
        }

    }
    void CreateAreaBoxsAndSetInfo()
    {
        APIClass.Master_Data_Month.Area Area_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(nowAreaId);
        // Despawning first keeps repeated refreshes from stacking slots from the area shown
        // before.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_AREA_BOX_OBJ_TAG, m_AreaBoxOneSlotObjList);
        foreach (var areaBoxId in Area_Data.area_box.Keys)
        {
            GameObject area_box = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_AREA_BOX_OBJ_TAG, areaBoxSlotObj, m_AreaBoxOneSlotObjList);
            area_box.GetComponent<AreaBox_OneSlot>().SetInfo(MonoBehaviourSingleton<DataManager>.Instance.GetAreaTypeByAreaId(nowAreaId), areaBoxId);
            // Example: a box whose x is 120 and y is -40 is placed at (120, -40, 0) in its
            // parent's space.
            area_box.transform.localPosition = new Vector3((float)Area_Data.area_box[areaBoxId]["x"], (float)Area_Data.area_box[areaBoxId]["y"]);
            area_box.SetActive(true);
        }
    }
    void CreateStagesAndSetInfo()
    {
        APIClass.Master_Data_Month.Area Area_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(nowAreaId);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_STAGE_ONESLOT_OBJ_TAG, m_StageOneSlotObjList);
        foreach (var stageId in Area_Data.stages.Keys)
        {            
            GameObject stage = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_STAGE_ONESLOT_OBJ_TAG, stageOneSlotObj, m_StageOneSlotObjList);
            stage.GetComponent<Stage_OneSlot>().SetStageInfo(stageId);
            stage.transform.localPosition = new Vector3((float)Area_Data.stages[stageId]["x"], (float)Area_Data.stages[stageId]["y"]);
            stage.SetActive(true);
        }
    }
    private void SetArrow()
    {
        APIClass.Master_Data_Month.Area nowArea = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(nowAreaId);
        APIClass.Master_Data_Month.Area lastOpeningArea = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(lastOpeningAreaId);
        // The left arrow shows on any chapter above 1; the right only below the chapter of the
        // newest opened area, so the player cannot step past their progress.
        leftArrowObj.SetActive(nowArea.chapter > 1);
        rightArrowObj.SetActive(nowArea.chapter < lastOpeningArea.chapter);
    }
    private void SetTitle()
    {
        chapterText.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(nowAreaId).name);
    }

    void GetTargetAreaId()
    {
        string eventStageType = MonoBehaviourSingleton<DataManager>.Instance.LastEventStageType;
        // The last key in the enumeration order of the player's stage dictionary is taken as the
        // newest opened stage; Last throws if that dictionary is empty.
        lastOpeningStageId = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage().stage_data.GetData(eventStageType).stage.data_Dict.Keys.Last<string>();
        // Both ids are set together, so each resolve starts the view on the newest opened area.
        nowAreaId = lastOpeningAreaId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area_of_stage[lastOpeningStageId];

        eventStageData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage().stage_data.GetData(MonoBehaviourSingleton<DataManager>.Instance.LastEventStageType);

        startCheckTime = true;
    }

    public void GoToDifferentEventStage(string eventStageType)
    {
        // Asking for the type already shown does nothing.
        if(MonoBehaviourSingleton<DataManager>.Instance.LastEventStageType != eventStageType)
        {
            MonoBehaviourSingleton<DataManager>.Instance.LastEventStageType = eventStageType;
            eventStageData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage().stage_data.GetData(MonoBehaviourSingleton<DataManager>.Instance.LastEventStageType);
            startCheckTime = true;

            // Rebuilds everything for the new type, and preloading with true reveals the map and
            // runs the base In again.
            RefreshUI(true, true);
            PreloadResources(true);            
        }
    }
    void CheckTimeLeft()
    {
        if (eventStageData != null)
        {
            if (startCheckTime && eventStageData.end_at != 0)
            {
                CLASS.TimeLeftInfo res = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(eventStageData.end_at, true);
                if (res.timeOut)
                {
                    startCheckTime = false;
                    timeLeftText.text = "<color=red>" + Localization.GetString("3107") + "</color>";
                    // The message's callback closes every popup and shows the lobby, leaving the
                    // ended event.
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012")
                            , Localization.GetString("3107")
                            , () =>
                            {
                                MonoBehaviourSingleton<PanelManager>.Instance.CloseAllPopPanel();
                                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.GameLobby);
                            });
                }
                else
                {
                    timeLeftText.text = Localization.GetString("041000001", res.displayString);
                }
            }
        }
    }
}
