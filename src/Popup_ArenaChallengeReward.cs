/*
 * Shows the arena challenge reward popup: a header with the player's best and current arena rank,
 * a block with the fights used and the reward for the player's current rank bracket, and a
 * scrollable mission list split over two tabs. In() requests the mission list from the server, and
 * only after that succeeds does it fill the header, select the daily tab and let the base panel
 * open. Mission rows and reward item rows are pooled clones tracked in two lists, and each rebuild
 * and OnOut despawn them. The receive-all button turns white only while a shown mission is
 * complete, and each tab claims through its own server call, after which the cached mission data
 * is updated locally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;

public class Popup_ArenaChallengeReward : GamePanel
{
    public GameObject closeBtnObj;
    public GameObject keepRankRewardObj;
    public Text titleText;
    public Text titleRankText;

    public GameObject dailyChallengeTabObj;
    public GameObject highestRewardTabObj;
    public GameObject receiveAllMissionBtnObj;

    public GameObject keepRankRewardItemObj;
    public ScrollRect missionScrollRect;
    public Slider slider;
    public GameObject missionObj;

    private const string SHOW_TAB_SPRITENAME = "common_tab_horizontal02";
    private const string HIDE_TAB_SPRITENAME = "common_tab_horizontal01";
    /// <summary>
    /// Pool tag for reward item clones; the same string must be passed to spawn and despawn so
    /// clones return to the right pool.
    /// </summary>
    private readonly string KEEP_RANK_REWARD_OBJ_TAG = "ArenaChallengeReward_KEEP_RANK_REWARD_OBJ_TAG";
    private List<GameObject> m_KeepRankRewardObjList = new List<GameObject>();
    /// <summary>
    /// Pool tag for mission row clones, paired with m_MissionObjList in the same way as the reward
    /// tag and list above.
    /// </summary>
    private readonly string MISSION_OBJ_TAG = "ArenaChallengeReward_MISSION_OBJ_TAG";
    private List<GameObject> m_MissionObjList = new List<GameObject>();

    /// <summary>
    /// Text colors for the unselected (offColor) and selected (onColor) tab labels, applied in
    /// ChangeTabIamge.
    /// </summary>
    private Color offColor = new Color(0.84705883f, 0.67058825f, 0.5764706f);
    private Color onColor = new Color(0.98039216f, 0.972549f, 0.8509804f);

    /// <summary>
    /// Stays None until In() succeeds; the tab click handlers compare against it to ignore a click
    /// on the tab already shown, and the receive-all path uses it to pick the server call and data
    /// key.
    /// </summary>
    private MissionType nowMissionType = MissionType.None;

    /// <summary>
    /// Cached result of CheckReceiveAllBtn; the receive-all click does nothing while it is false.
    /// </summary>
    private bool hasCompleteMission = false;

    /// <summary>
    /// The numeric values are converted to the strings "1" and "2" and used as keys into
    /// refresh_type, so they must match the server data.
    /// </summary>
    private enum MissionType
    {
        None,
        DailyChallenge = 1,
        HighestReward = 2
    }

    /// <summary>
    /// Compared against integer status fields, so Complete = 1, Going = 2 and Received = 3 must
    /// match the server codes.
    /// </summary>
    private enum MissionStatus
    {
        Complete = 1,
        Going,
        Received,
    }

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(dailyChallengeTabObj).onClick = OnClickFunction;
        EventListener.Get(highestRewardTabObj).onClick = OnClickFunction;
        EventListener.Get(receiveAllMissionBtnObj).onClick = OnClickFunction;
        // The new value passed by each event is ignored; each handler reads the current position
        // itself.
        missionScrollRect.onValueChanged.AddListener((a) => ChangeScrollPos());
        slider.onValueChanged.AddListener((a) => ChangeSliderPos());
    }

    public void ChangeScrollPos()
    {
        // Inverted because a vertical position of 1 is the top of the list while the slider starts
        // at 0: scrolled to the top (1) gives slider 0, and a position of 0.25 gives slider 0.75.
        slider.value = 1 - missionScrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos()
    {
        missionScrollRect.verticalNormalizedPosition = 1 - slider.value;
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("025000038");
        Utility.GetComponent<Text>(keepRankRewardObj, "RankingTimes/Title_Text").text = Localization.GetString("025000017");
        // Wraps the hint in a rich-text color tag, which shows as a color only if rich text is
        // enabled on that Text.
        Utility.GetComponent<Text>(keepRankRewardObj, "RankingTimes/Hint_Text").text = "<color=#c3300fff>" + Localization.GetString("025000018") + "</color>";
        Utility.GetComponent<Text>(missionObj, "ProgressTextType/TargetRank/Title_Text").text = Localization.GetString("025000039");
        Utility.GetComponent<Text>(missionObj, "ProgressTextType/NowRank/Title_Text").text = Localization.GetString("025000014");
        Utility.GetComponent<Text>(receiveAllMissionBtnObj, "Text").text = Localization.GetString("005000007");
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == closeBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ArenaChallengeReward);
        }
        else if (clickedObj == dailyChallengeTabObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_bo");
            // The click sound plays before this check, so a repeat click on the open tab is heard
            // but rebuilds nothing.
            if (nowMissionType == MissionType.DailyChallenge)
            {
                return;
            }

            nowMissionType = MissionType.DailyChallenge;
            dailyChallengeTabObj.transform.SetAsFirstSibling();
            highestRewardTabObj.transform.SetAsLastSibling();
            ChangeTab(MissionType.DailyChallenge);
            CheckReceiveAllBtn();
        }
        else if (clickedObj == highestRewardTabObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_bo");
            if (nowMissionType == MissionType.HighestReward)
            {
                return;
            }

            nowMissionType = MissionType.HighestReward;
            highestRewardTabObj.transform.SetAsFirstSibling();
            dailyChallengeTabObj.transform.SetAsLastSibling();
            ChangeTab(MissionType.HighestReward);
            CheckReceiveAllBtn();
        }
        else if (clickedObj == receiveAllMissionBtnObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_bo");

            // The button stays clickable while gray; this check turns the click into a no-op when
            // nothing is complete.
            if (hasCompleteMission)
            {
                ReceiveAllCurrentTabMission();
            }
        }
    }

    public override void In()
    {
        GameAPI.Instance.Player_Arena_Mission_List((isSuccess, errorCode, userData) =>
        {
            // On failure nothing is filled and base.In() is not called, so the popup does not
            // open.
            if (isSuccess == true)
            {
                RefreshUI();
                // Set before ChangeTab so later clicks on the daily tab are ignored and
                // receive-all claims for this tab.
                nowMissionType = Popup_ArenaChallengeReward.MissionType.DailyChallenge;
                ChangeTab(MissionType.DailyChallenge);
                base.In();
            }
        }, true, null);
    }

    protected override void OnIn()
    {
        missionScrollRect.verticalNormalizedPosition = 1;
    }

    protected override void OnOut()
    {
        // Returns every pooled row when the popup closes; the lists are reused on the next open.
        PoolManager.Instance.DespawnList(MISSION_OBJ_TAG, m_MissionObjList);
        PoolManager.Instance.DespawnList(KEEP_RANK_REWARD_OBJ_TAG, m_KeepRankRewardObjList);
    }

    private void RefreshUI()
    {
        SetTitleRank();
        SetKeepRankRewardObj();
    }

    private void ChangeTab(MissionType rewardTabType)
    {
        SetTabSibling(rewardTabType);
        ChangeTabIamge(rewardTabType);
        CreateMissionObjAndSetInfo(rewardTabType);
        // Started after the rows are spawned so the scroll reset runs a frame later, once the new
        // rows have been laid out.
        StartCoroutine(DelayReset());
        CheckReceiveAllBtn();
    }

    private IEnumerator DelayReset()
    {
        yield return null;
        missionScrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// In a Unity UI hierarchy later siblings draw over earlier ones, so the selected tab is moved
    /// last to appear on top of the other.
    /// </summary>
    private void SetTabSibling(MissionType rewardTabType)
    {
        if (rewardTabType == MissionType.DailyChallenge)
        {
            dailyChallengeTabObj.transform.SetAsLastSibling();
            highestRewardTabObj.transform.SetAsFirstSibling();
        }
        else
        {
            dailyChallengeTabObj.transform.SetAsFirstSibling();
            highestRewardTabObj.transform.SetAsLastSibling();
        }
    }

    private void CreateMissionObjAndSetInfo(MissionType rewardTabType)
    {
        // Clears the previous tab's rows first, so switching tabs never stacks two lists.
        PoolManager.Instance.DespawnList(MISSION_OBJ_TAG, m_MissionObjList);

        // One row per mission id of the chosen tab; the clone is named after the id and the slot
        // loads its own data from the id and the tab number.
        foreach (string id in GameAPI.Instance.GetPlayer_Arena_Mission_List().refresh_type.GetData(((int)rewardTabType).ToString()).mission_data.data_Dict.Keys)
        {
            GameObject missionObjClone = PoolManager.Instance.SpawnInList(MISSION_OBJ_TAG, missionObj, m_MissionObjList);
            missionObjClone.name = id;
            missionObjClone.GetComponent<ArenaMission_OneSlot>().SetInfo(id, (int)rewardTabType);
            missionObjClone.SetActive(true);
        }
    }

    private void ChangeTabIamge(MissionType rewardTabType)
    {
        Utility.GetComponent<Image>(dailyChallengeTabObj, "Image").sprite = (rewardTabType == MissionType.DailyChallenge) ? SpriteManager.Instance.LoadSprite(SHOW_TAB_SPRITENAME) : SpriteManager.Instance.LoadSprite(HIDE_TAB_SPRITENAME);
        Utility.GetComponent<Text>(dailyChallengeTabObj, "Text").color = (rewardTabType == MissionType.DailyChallenge) ? onColor : offColor;

        Utility.GetComponent<Image>(highestRewardTabObj, "Image").sprite = (rewardTabType == MissionType.HighestReward) ? SpriteManager.Instance.LoadSprite(SHOW_TAB_SPRITENAME) : SpriteManager.Instance.LoadSprite(HIDE_TAB_SPRITENAME);
        Utility.GetComponent<Text>(highestRewardTabObj, "Text").color = (rewardTabType == MissionType.HighestReward) ? onColor : offColor;
    }

    private void SetTitleRank()
    {
        int maxArenaRank = GameAPI.Instance.GetPlayer_Arena_Mission_List().arena_max_rank;
        int nowArenaRank = GameAPI.Instance.GetPlayer_Arena_Mission_List().arena_rank;
        // The format string receives the best rank first and the current rank second.
        titleRankText.text = string.Format(Localization.GetString("025000013"), maxArenaRank.ToString(), nowArenaRank.ToString());
    }

    private void SetKeepRankRewardObj()
    {
        SetRankTimes();
        SetKeepRankReward();
    }

    private void SetRankTimes()
    {
        int maxArenaTimes = (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.pk_times_max;
        int buyArenaCount = GameAPI.Instance.GetPlayer_Arena_Mission_List().buy_arena_count;
        int remainingArenaTiemes = GameAPI.Instance.GetPlayer_Arena_Mission_List().arena_remaining_count;
        // Fights used = cap + bought fights - remaining fights; with a cap of 5, 2 bought and 4
        // remaining this shows "3 / 5".
        int nowArenaTimes = maxArenaTimes + buyArenaCount - remainingArenaTiemes;
        Utility.GetComponent<Text>(keepRankRewardObj, "RankingTimes/Value_Text").text = nowArenaTimes + " / " + maxArenaTimes;
    }

    private void SetKeepRankReward()
    {
        int nowRank = GameAPI.Instance.GetPlayer_Arena_Mission_List().arena_rank;
        APIClass.Master_Data_Seldom.Pk_Reward_Data.Rank_Data rankData = null;
        // Scans the rank brackets of the arena challenge reward table in dictionary order;
        // rank_max holds the smaller rank number and rank_min the larger.
        foreach (string idx in GameAPI.Instance.GetMaster_Data_Seldom().pk_reward_data.GetData(((int)ENUM.ArenaContentType.ArenaChallenge).ToString()).rank_data.data_Dict.Keys)
        {
            rankData = GameAPI.Instance.GetMaster_Data_Seldom().pk_reward_data.GetData(((int)ENUM.ArenaContentType.ArenaChallenge).ToString()).rank_data.GetData(idx);

            // With rank_max 11, rank_min 20 and a current rank of 15 the bracket matches; if no
            // bracket matches, the last entry scanned stays in rankData.
            if (nowRank >= rankData.rank_max && nowRank <= rankData.rank_min)
            {
                break;
            }
        }

        // A single-rank bracket shows one number (for example "1"), a wider one shows a range such
        // as "11~20".
        string rankInterval = rankData.rank_max == rankData.rank_min ? rankData.rank_max.ToString() : rankData.rank_max + "~" + rankData.rank_min;
        Utility.GetComponent<Text>(keepRankRewardObj, "MissionTitle/Text").text = string.Format(Localization.GetString("025000015"), rankInterval);

        PoolManager.Instance.DespawnList(KEEP_RANK_REWARD_OBJ_TAG, m_KeepRankRewardObjList);
        // The bracket's reward_id selects a drop list, and each drop becomes one item slot; the
        // drop type is cast through int to the slot type.
        foreach (APIClass.Master_Data_Daily.Drop_List drop_data in GameAPI.Instance.GetMaster_Data_Daily().stage_drop_data.GetData(rankData.reward_id).drop_list)
        {
            GameObject keepRankRewardItemObjClone = PoolManager.Instance.SpawnInList(KEEP_RANK_REWARD_OBJ_TAG, keepRankRewardItemObj, m_KeepRankRewardObjList);
            keepRankRewardItemObjClone.GetComponent<Item_OneSlot2>().SetInfo(drop_data.item_id, drop_data.count, (ENUM.ItemOneSlotType)(int)drop_data.type, null);
            keepRankRewardItemObjClone.SetActive(true);
        }
    }

    public void CheckReceiveAllBtn()
    {
        // Reset first so a true left over from the previous tab or claim does not survive.
        hasCompleteMission = false;

        foreach (GameObject missionObjClone in m_MissionObjList)
        {
            // Reads status from the spawned slot components, so this must run after
            // CreateMissionObjAndSetInfo has built the rows.
            if (missionObjClone.GetComponent<ArenaMission_OneSlot>().missionStatus == (int)MissionStatus.Complete)
            {
                hasCompleteMission = true;
                break;
            }
        }

        Color receiveAllMissionBtnColor = (hasCompleteMission == true) ? Color.white : Color.gray;
        Utility.SetColor(receiveAllMissionBtnObj.transform, receiveAllMissionBtnColor);
    }

    private void ReceiveAllCurrentTabMission()
    {
        // Shared by both tabs' success callbacks: it marks the claimed missions in the cached
        // data, refreshes every row from that data and rechecks the button, with no second server
        // request.
        UnityAction receiveSuccessAction = new UnityAction(() =>
        {
            API.EventLog("Mission", new string[] { "1", "1" });
            foreach (var key in GameAPI.Instance.GetPlayer_Arena_Mission_List().refresh_type.GetData(((int)nowMissionType).ToString()).mission_data.data_Dict.Keys)
            {
                APIClass.Player_Arena_Mission_List.Refresh_Type.Mission_Data missionData =
                    GameAPI.Instance.GetPlayer_Arena_Mission_List().refresh_type.GetData(((int)nowMissionType).ToString()).mission_data.GetData(key);
                // Only Complete missions become Received; Going missions are left as they are.
                if (missionData.status == (int)MissionStatus.Complete)
                {
                    missionData.status = (int)MissionStatus.Received;
                }
            }

            foreach (GameObject missionObjClone in m_MissionObjList)
            {
                missionObjClone.GetComponent<ArenaMission_OneSlot>().RefreshVariableAndUI();
            }

            CheckReceiveAllBtn();
        });

        if (nowMissionType == MissionType.DailyChallenge)
        {
            GameAPI.Instance.Player_Daily_Claim_All((isSuccess, errorCode, userData) =>
            {
                if (isSuccess == true)
                {
                    receiveSuccessAction();

                    // Builds one ItemInfo per received entry, so 3 entries give a 3-element array
                    // for the obtain popup.
                    APIClass.Player_Daily_Claim_All.Receive_List[] receiveList = GameAPI.Instance.GetPlayer_Daily_Claim_All().receive_list;
                    CLASS.ItemInfo[] itemInfo = new CLASS.ItemInfo[GameAPI.Instance.GetPlayer_Daily_Claim_All().receive_list.Length];

                    for (int i = 0; i < GameAPI.Instance.GetPlayer_Daily_Claim_All().receive_list.Length; i++)
                    {
                        itemInfo[i] = new CLASS.ItemInfo(receiveList[i].reward_id,
                                                         (ENUM.ItemOneSlotType)receiveList[i].reward_type,
                                                         receiveList[i].quantity,
                                                         receiveList[i].reward_lv);
                    }
                    GameManager.Instance.ShowCommonObtain(itemInfo);
                }
            }, true, null);
        }
        else if (nowMissionType == MissionType.HighestReward)
        {
            // The highest-reward tab claims through the achievement endpoint and reads its result
            // from the matching cached response.
            GameAPI.Instance.Player_Achievement_Claim_All((isSuccess, errorCode, userData) =>
            {
                if (isSuccess == true)
                {
                    receiveSuccessAction();

                    APIClass.Player_Achievement_Claim_All.Receive_List[] receiveList = GameAPI.Instance.GetPlayer_Achievement_Claim_All().receive_list;
                    CLASS.ItemInfo[] itemInfo = new CLASS.ItemInfo[GameAPI.Instance.GetPlayer_Achievement_Claim_All().receive_list.Length];

                    for (int i = 0; i < GameAPI.Instance.GetPlayer_Achievement_Claim_All().receive_list.Length; i++)
                    {
                        itemInfo[i] = new CLASS.ItemInfo(receiveList[i].reward_id,
                                                         (ENUM.ItemOneSlotType)receiveList[i].reward_type,
                                                         receiveList[i].quantity,
                                                         receiveList[i].reward_lv);
                    }
                    GameManager.Instance.ShowCommonObtain(itemInfo);
                }
            }, true, null);
        }
    }
}
