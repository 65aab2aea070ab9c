/*
 * Displays one arena mission row: a title, progress, pooled reward item slots and an action button
 * whose look and behaviour follow the mission's status. SetInfo stores the key and type,
 * RefreshPlayerMissionVariable copies value and status from the player's arena mission list, and
 * RefreshUI redraws everything from master data. A click while the status is Complete calls the
 * server; on success it marks the local record Received, reloads the fields, redraws only the
 * button, asks the challenge reward popup to recheck its receive-all button and shows the obtained
 * items. SetInfo must run before any refresh or click, because every lookup uses missionKey and
 * missionType.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ArenaMission_OneSlot : MonoBehaviour, IReset
{
    public Text titleText;
    public GameObject redPointObj;
    public GameObject confirmBtn;
    public GameObject progressObj;
    public GameObject progressBarObj;
    public GameObject progressTextTypeObj;
    public Image progressFilledImage;

    string missionKey;
    int missionValue;
    /// <summary>
    /// Holds the raw int status compared against MissionStatus; a value outside 1 to 3 matches no
    /// switch case, so the button keeps its previous text and active state and a click does
    /// nothing.
    /// </summary>
    public int missionStatus;
    MissionType missionType;
    string linkTo;

    const string BUTTON_GO_BG_SPRITE_NAME = "patron_saint_button_yellow";
    const string BUTTON_RECIVE_BG_SPRITE_NAME = "patron_saint_button_red";

    enum CmnRewardIndex
    {
        itemType = 0,
        itemId = 1,
        itemCount = 2
    }

    enum MissionStatus
    {
        Complete = 1,
        Going = 2,
        Received = 3
    }

    enum MissionType
    {
        DailyChallenge = 1,
        HighestReward = 2,
    }

    //Reward
    public GameObject rewardObj;
    /// <summary>
    /// Rebuilt on every reward redraw and handed to ShowCommonObtain after a successful claim, so
    /// it always reflects the last drawn reward list.
    /// </summary>
    CLASS.ItemInfo[] itemInfoArray;
    readonly string REWARD_OBJ_TAG = "REWARD_OBJ_TAG";
    /// <summary>
    /// Pooled reward slots spawned under REWARD_OBJ_TAG; they are despawned before each rebuild so
    /// repeated refreshes do not stack duplicate slots.
    /// </summary>
    List<GameObject> m_RewardObjList = new List<GameObject>();

    public void Reset()
    {
        
    }

    void Awake()
    {
        // The whole button routes clicks to OnClickFunction, which branches on the current
        // missionStatus.
        EventListener.Get(confirmBtn).onClick = OnClickFunction;
    }

    public void SetInfo(string _missionKey, int _missionType)
    {
        missionKey = _missionKey;
        // The int is cast without a range check; lookups convert it back to a string key, e.g.
        // type 1 becomes "1".
        missionType = (MissionType)_missionType;
        // The status and value must be loaded before RefreshUI, because SetButton and SetProgress
        // read them.
        RefreshPlayerMissionVariable();
        RefreshUI();
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

        switch (missionStatus)
        {
            case (int)MissionStatus.Complete:
                MonoBehaviourSingleton<GameAPI>.Instance.Mission_Complete(missionKey, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        API.EventLog("Mission", "1", "1");
                        // Writes Received into the cached player list instead of refetching, so
                        // the RefreshPlayerMissionVariable call that follows reads the new status;
                        // title, progress and reward slots are not redrawn.
                        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().refresh_type.GetData(((int)missionType).ToString()).mission_data.GetData(missionKey).status = (int)MissionStatus.Received;
                        RefreshPlayerMissionVariable();
                        SetButton();
                        // Lets the reward popup re-evaluate its receive-all button now that this
                        // mission is claimed.
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_ArenaChallengeReward>(ENUM.PopPanelType.ArenaChallengeReward).CheckReceiveAllBtn();
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_su02");

                        // Shows the items built by the last CreateRewardAndSetInfo call.
                        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfoArray);
                    }


                }, true);
                break;
            case (int)MissionStatus.Going:
                // A mission still in progress only shows its master-data link_to text as a toast;
                // no navigation happens here.
                string linkToString = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().mission_data.GetData(missionKey).link_to;
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(linkToString);
                break;
            case (int)MissionStatus.Received:
                break;
        }
    }

    /// <summary>
    /// Call === Refresh Reward & Mission
    /// </summary>
    public void RefreshVariableAndUI()
    {
        RefreshPlayerMissionVariable();
        RefreshUI();
    }

    void RefreshPlayerMissionVariable()
    {
        // Player data is keyed first by the mission type as a string, then by missionKey.
        APIClass.Player_Arena_Mission_List.Refresh_Type.Mission_Data missionData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().refresh_type.GetData(((int)missionType).ToString()).mission_data.GetData(missionKey);
        missionValue = missionData.mission_value;
        missionStatus = missionData.status;
    }

    void RefreshUI()
    {
        SetTitle();
        SetButton();
        SetProgress();
        CreateRewardAndSetInfo();
    }

    void SetTitle()
    {
        APIClass.Master_Data_Sometimes.Mission_Data missionData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().mission_data.GetData(missionKey);
        // The localized mission name is used as a format string with the threshold filling its
        // first placeholder.
        titleText.text = string.Format(Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().mission_data.GetData(missionKey).name), missionData.threshold);
    }

    void SetButton()
    {
        // Only the Going status gets the GO sprite; Complete, Received and any other value get the
        // RECIVE sprite.
        confirmBtn.GetComponent<Image>("Bg_Image").sprite =  missionStatus == (int)MissionStatus.Going ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BUTTON_GO_BG_SPRITE_NAME) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(BUTTON_RECIVE_BG_SPRITE_NAME);
        
        switch (missionStatus)
        {
            case (int)MissionStatus.Complete:
                confirmBtn.SetActive(true);
                redPointObj.SetActive(true);
                confirmBtn.GetComponent<Text>("Text").text = Localization.GetString("005000026");
                break;
            case (int)MissionStatus.Going:
                confirmBtn.SetActive(false);
                redPointObj.SetActive(false);
                confirmBtn.GetComponent<Text>("Text").text = Localization.GetString("016000008");
                break;
            case (int)MissionStatus.Received:
                confirmBtn.SetActive(true);
                redPointObj.SetActive(false);
                confirmBtn.GetComponent<Text>("Text").text = Localization.GetString("019000053");
                break;

        }

    }

    void SetProgress()
    {
        APIClass.Master_Data_Sometimes.Mission_Data missionData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().mission_data.GetData(missionKey);
        int arenaRank = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Arena_Mission_List().arena_rank;

        // show_volume selects exactly one of two layouts: a filled bar with a count, or target and
        // current rank texts.
        progressObj.SetActive(missionData.show_volume);
        progressTextTypeObj.SetActive(!missionData.show_volume);

        if (missionData.show_volume)
        {
            // Fill is value over threshold, e.g. 3 of 10 gives 0.3; Unity clamps fillAmount to 0
            // through 1, so values above the threshold show a full bar.
            progressFilledImage.fillAmount = Utility.LoadFloat(missionValue) / Utility.LoadFloat(missionData.threshold);
            progressObj.GetComponent<Text>("Progress_Text").text = string.Format(Localization.GetString("025000045"), missionValue, missionData.threshold);
        }
        else
        {
            // In rank layout the threshold is shown as the target rank and arena_rank from the
            // player mission list as the current one.
            progressTextTypeObj.GetComponent<Text>("TargetRank/Value_Text").text = missionData.threshold.ToString();
            progressTextTypeObj.GetComponent<Text>("NowRank/Value_Text").text = arenaRank.ToString();
        }
    }

    void CreateRewardAndSetInfo()
    {
        // Returns the previous slots to the pool and empties the list before new ones are spawned.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_OBJ_TAG, m_RewardObjList);
        // The array has one entry per reward_list element, and each index is filled by the loop
        // below.
        itemInfoArray = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().cmn_reward_data.GetData(missionKey).reward_list.Length];

        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().cmn_reward_data.GetData(missionKey).reward_list.Length; i++)
        {
            var rewardData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().cmn_reward_data.GetData(missionKey).reward_list[i];
            // Each reward becomes an ItemInfo whatever its type, so the claim popup lists every
            // reward.
            itemInfoArray[i] = new CLASS.ItemInfo(rewardData.item_id, (ENUM.ItemOneSlotType)rewardData.type, rewardData.count, rewardData.lv);

            var obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REWARD_OBJ_TAG, rewardObj, m_RewardObjList);
            // Rewards of type 2 enable long-press details, and item types 6 or 4 also pass the
            // level; other reward types get a plain slot.
            if (rewardData.type == 2)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.item_id) == 6
                    || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.item_id) == 4)
                {
                    obj.GetComponent<Item_OneSlot2>().SetInfo(rewardData.item_id, rewardData.count, (int)rewardData.lv, (ENUM.ItemOneSlotType)rewardData.type, null).EnableLongPressShowItemDetail();
                }
                else
                {
                    obj.GetComponent<Item_OneSlot2>().SetInfo(rewardData.item_id, rewardData.count, (ENUM.ItemOneSlotType)rewardData.type, null).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                obj.GetComponent<Item_OneSlot2>().SetInfo(rewardData.item_id, rewardData.count, (ENUM.ItemOneSlotType)rewardData.type, null);
            }
            // Activated only after SetInfo so the slot appears with its final content.
            obj.SetActive(true);
        }
    }
}
