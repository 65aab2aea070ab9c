/*
 * Shows one selectable event stage in the event-stage choice popup: a downloaded banner, a
 * countdown to the stage's end, stars earned against a star-box target and a mission-complete
 * mark. SetInfo must run first; it loads the player's stage data for the key, starts the countdown
 * and calls RefreshUI, which starts the banner download, spawns one pooled star box per star box
 * of every area in that stage's group, and checks whether all boxes are opened. Update spins the
 * loading icon and ticks the countdown, and Reset hands the star boxes back to the pool and dims
 * the banner.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;

public class ChoiceEventStage_OneSlot : MonoBehaviour, IReset
{
    public Text timeLeftText;
    public Image bannerImage;
    public GameObject bannerObj;
    public GameObject helpBtnObj;
    public Text starHintText;
    public Text totalStarText;
    public Image progressBarImgae;
    public GameObject starBoxObj;
    public GameObject missionCompleteObj;
    public GameObject loadingImageObj;

    private const string STAR_BOX_SPRITE_BASE_NAME = "story_button_starpoint10_";
    /// <summary>
    /// Pool tag for every star box this slot spawns; the spawn loop and Reset must use the same tag
    /// so DespawnList returns the boxes to the pool they came from.
    /// </summary>
    private const string CHOICE_EVENT_STAGE_STAR_BOX_ONESLOT_OBJECT_TAG = "CHOICE_EVENT_STAGE_STAR_BOX_ONESLOT_OBJECT_TAG";

    private APIClass.Player_Event_Stage.Stage_Data eventStageData;
    private bool startCheckTime = false;
    private string eventStageTypeKey;

    /// <summary>
    /// Holds exactly the star boxes this slot took from the pool, so Reset can return these and no
    /// others.
    /// </summary>
    private List<GameObject> m_ChoiceEventStageStarBoxOneSlotObjList = new List<GameObject>();

    public void Reset()
    {
        startCheckTime = false;
        missionCompleteObj.SetActive(false);
        loadingImageObj.SetActive(false);
        // Clearing the sprite and tinting it black at half alpha leaves a dim placeholder until
        // SetBanner's download callback restores white at full alpha.
        bannerImage.sprite = null;
        Utility.SetColor(bannerImage.transform, Color.black);
        Utility.SetAlpha(bannerImage.transform, 0.5f);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHOICE_EVENT_STAGE_STAR_BOX_ONESLOT_OBJECT_TAG, m_ChoiceEventStageStarBoxOneSlotObjList);
    }

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    void Update()
    {
        CheckLoading();
        CheckTimeLeft();
    }

    void RegisterBtnsEvent()
    {
        EventListenerScroll.Get(bannerObj).onClick = OnClickFunction;
        EventListenerScroll.Get(helpBtnObj).onClick = OnClickFunction;
    }
    void SetUILocalizationLabel()
    {
        starHintText.text = Localization.GetString("041000122");
    }
    /// <summary>
    /// Both registered buttons route here: the help button opens the information popup with the
    /// stage's rule text key, and the banner opens the stage unless its end time has passed.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(AudioDefine.sys_ui_con02);

        if(clickedObj == helpBtnObj)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information
                , eventStageData.rule_trans_key);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
        else if(clickedObj == bannerObj)
        {
            // The end time is checked again on click, so a stage that has ended shows a toast
            // instead of opening.
            CLASS.TimeLeftInfo res = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(eventStageData.end_at, true);
            if(res.timeOut)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("3107"), 1f);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ChoiceEventStage);

                // When the event-stage panel is already current, its main script switches stage in
                // place; otherwise the panel gets the stage key and is shown anew.
                if (MonoBehaviourSingleton<PanelManager>.Instance.CurrentPanel.type == ENUM.GamePanelType.EventStage)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<EventStage_Main>(ENUM.GamePanelType.EventStage, ENUM.PanelType.Main)
                        .GoToDifferentEventStage(eventStageTypeKey);
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.EventStage
                        , ENUM.PanelType.Main
                        , eventStageTypeKey);
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.EventStage);
                }
            }
        }
    }
    public void SetInfo(string _eventStageTypeKey)
    {
        eventStageTypeKey = _eventStageTypeKey;
        // eventStageData stays null until this line runs, and that null keeps CheckTimeLeft idle
        // before SetInfo.
        eventStageData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage().stage_data.GetData(eventStageTypeKey);

        startCheckTime = true;
        RefreshUI();
    }

    void RefreshUI()
    {
        SetBanner();
        CreateStarObjAndSetTotalStar();
        CheckAllStarBoxReceived();
    }

    public void CheckAllStarBoxReceived()
    {
        // Starts true, so when no area belongs to this group, or its areas have no star boxes, the
        // mission-complete mark is shown.
        bool allStarBoxReceived = true;
        foreach (var areaId in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.data_Dict.Keys)
        {
            APIClass.Master_Data_Month.Area Area_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(areaId);
            if (Utility.LoadString(Area_Data.group, string.Empty) == eventStageTypeKey)
            {
                for (int i = 0; i < Area_Data.star_box.Length; i++)
                {
                    string starBoxId = Area_Data.star_box[i];
                    // Any box not in the Opened state settles the answer; the inner break leaves
                    // this area and the check below leaves the outer loop.
                    if (MonoBehaviourSingleton<DataManager>.Instance.GetBoxOpenType(starBoxId) != ENUM.BoxOpenType.Opened)
                    {
                        allStarBoxReceived = false;
                        break;
                    }
                }
            }
            if (!allStarBoxReceived) break;
        }
        missionCompleteObj.SetActive(allStarBoxReceived);
    }
    void CreateStarObjAndSetTotalStar()
    {
        // Assigned rather than summed inside the loop, so after it ends this holds the star_cost
        // of the last star box visited, and that value is the target shown.
        int totalStarCountNeeded = 0;
        int totalStarGet = 0;

        foreach (var areaId in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.data_Dict.Keys)
        {
            APIClass.Master_Data_Month.Area Area_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(areaId);
            if (Utility.LoadString(Area_Data.group, string.Empty) == eventStageTypeKey)
            {
                for (int i = 0; i < Area_Data.star_box.Length; i++)
                {
                    string starBoxId = Area_Data.star_box[i];
                    GameObject starBoxObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHOICE_EVENT_STAGE_STAR_BOX_ONESLOT_OBJECT_TAG, this.starBoxObj, m_ChoiceEventStageStarBoxOneSlotObjList);
                    starBoxObj.GetComponent<StarBox_OneSlot>().SetInfo(ENUM.AreaType.Normal, starBoxId, STAR_BOX_SPRITE_BASE_NAME, gameObject.GetComponent<ChoiceEventStage_OneSlot>());
                    totalStarCountNeeded = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().star_box_data.GetData(starBoxId).star_cost;
                    starBoxObj.SetActive(true);
                }
                foreach (var stageId in Area_Data.stages.Keys)
                {
                    // Earned stars are summed over every stage of every area in the matching
                    // group.
                    totalStarGet += MonoBehaviourSingleton<DataManager>.Instance.GetStageStarCount(stageId);
                }
            }
        }

        totalStarText.text = totalStarGet + " / " + totalStarCountNeeded;
        // Example: 12 stars earned against a last box cost of 30 shows "12 / 30" and fills the bar
        // to 0.4.
        progressBarImgae.fillAmount = (float)totalStarGet / (float)totalStarCountNeeded;
    }
    void SetBanner()
    {
        // The icon stays visible, and keeps spinning through CheckLoading, until the download
        // callback hides it.
        loadingImageObj.SetActive(true);

        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(eventStageData.banner_img_url, bannerImage, true, () =>
        {
            Utility.SetColor(bannerImage.transform, Color.white);
            Utility.SetAlpha(bannerImage.transform, 1f);
            loadingImageObj.SetActive(false);
        });
    }
    void CheckTimeLeft()
    {
        if(eventStageData != null)
        {
            // An end_at of 0 skips the countdown, so the text keeps whatever it last showed.
            if (startCheckTime && eventStageData.end_at != 0)
            {
                CLASS.TimeLeftInfo res = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(eventStageData.end_at, true);
                if (res.timeOut)
                {
                    // Clearing the flag makes this branch run once, so the slot asks the popup to
                    // remove it a single time.
                    startCheckTime = false;
                    timeLeftText.text = "<color=red>" + Localization.GetString("3107") + "</color>";

                    MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_ChoiceEventStage>(ENUM.PopPanelType.ChoiceEventStage)
                        .RemoveOneSlotObj(this.gameObject);
                }
                else
                {
                    timeLeftText.text = Localization.GetString("041000001", res.displayString);
                }
            }
        }
    }
    void CheckLoading()
    {
        if(loadingImageObj.activeSelf)
        {
            // Turns 5 degrees each frame about the negative z axis, so the spin speed follows the
            // frame rate.
            loadingImageObj.transform.Rotate(new Vector3(0, 0, -1), 5.0f);
        }
    }
}
