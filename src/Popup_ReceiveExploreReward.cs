/*
 * Shows the rewards just received from an exploration. SetInfo stores the area key and the calling
 * slot. OnIn then builds the difficulty name table and fills two description lines from the
 * player's explore entry and the master data. It also lays out the reward list from GameAPI's last
 * receive-award response in pooled pages of six inside a ScrollSnap. A light image spins every
 * frame while its parent is active, confirming or closing both refresh the calling slot, and OnOut
 * returns all pooled reward objects.
 */
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.UI.Extensions;

public class Popup_ReceiveExploreReward : GamePanel
{
    public GameObject closeBtnObj;
    public GameObject confirmBtnObj;
    public Text titleText;
    public Text descript1Text; // 描述一
    public Text descript2Text; // 描述二
    public Transform lightTransform; // 光芒
    /// <summary>
    /// The ImageNode child of lightTransform, looked up once in Awake and rotated by
    /// CheckRotateLightEffect.
    /// </summary>
    Transform rotateLightTransform;

    #region Reward items
    public ScrollSnap itemSnap;
    public GameObject leftArrowBtnObj;
    public GameObject rightArrowBtnObj;
    public GameObject exploreRewardItemObj;
    public GameObject exploreRewardItemLayoutObj;
    #endregion

    string fieldAreaKey;
    FieldArea_OneSlot targetOneSlotScript;

    /// <summary>
    /// Page size for CreateRewardItemsAndSetInfo; for example, 8 rewards give pages of 6 and 2.
    /// </summary>
    readonly int MAX_EXPLORE_REWARD_ITEM_IN_ONE_GROUP = 6; // 一頁最多顯示獎勵數量
    readonly string EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG = "EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG";
    readonly string EXPLORE_REWARD_ITEM_OBJ_TAG = "EXPLORE_REWARD_ITEM_OBJ_TAG";
    List<GameObject> m_ExploreRewardItemLayoutObjList = new List<GameObject>();
    List<GameObject> m_ExploreRewardItemObjList = new List<GameObject>();

    /// <summary>
    /// Maps difficulty_type as a string, "1" to "4", to its display name; rebuilt on every OnIn.
    /// </summary>
    Dictionary<string, string> difficultyDisplayStrDic = new Dictionary<string, string>();

    #region INITIAL

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
        rotateLightTransform = lightTransform.Find("ImageNode");
        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("016000005");
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;

        itemSnap.onPageChange += OnPageChange;
    }

    private void OnPageChange(int page)
    {
        leftArrowBtnObj.SetActive(page != 0);
        // MaxPage - 1 is the last page index, so a single page hides both arrows.
        rightArrowBtnObj.SetActive(page != itemSnap.MaxPage - 1);
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("016000019");
    }

    private void Update()
    {
        CheckRotateLightEffect();
    }
    #endregion

    protected override void OnOut()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EXPLORE_REWARD_ITEM_OBJ_TAG, m_ExploreRewardItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG, m_ExploreRewardItemLayoutObjList);
    }

    protected override void OnIn()
    {
        // Order matters here, because the difficulty table must be filled before
        // SetDescriptionTexts looks it up.
        CalculateData();
        SetDescriptionTexts();
        CreateRewardItemsAndSetInfo();
    }

    public override void SetInfo(params object[] _data)
    {
        fieldAreaKey = Utility.LoadString(_data[0]);
        targetOneSlotScript = (FieldArea_OneSlot)_data[1];
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The reward is already received, so both confirm and close refresh the slot.
            targetOneSlotScript.RefreshUI();
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ReceiveExploreReward);
        }
        else if (clickedObj == closeBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            targetOneSlotScript.RefreshUI();
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ReceiveExploreReward);
        }
    }

    #region Module function
    private void CalculateData()
    {
        // Cleared first because Add throws on an existing key, and OnIn runs on every opening.
        difficultyDisplayStrDic.Clear();
        difficultyDisplayStrDic.Add(1.ToString(), Localization.GetString("026000006"));
        difficultyDisplayStrDic.Add(2.ToString(), Localization.GetString("026000007"));
        difficultyDisplayStrDic.Add(3.ToString(), Localization.GetString("026000008"));
        difficultyDisplayStrDic.Add(4.ToString(), Localization.GetString("034000031"));
    }

    private void SetDescriptionTexts()
    {
        var player_explore_data = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Get_Explore_List().explore_data.GetData(fieldAreaKey);
        var explore_data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().explore_data.GetData(fieldAreaKey);
        // Looks up the player's difficulty_type in the table; a value outside 1 to 4 throws
        // KeyNotFoundException.
        descript1Text.text = string.Format(Localization.GetString("034000024"), Localization.GetString(explore_data.name), difficultyDisplayStrDic[player_explore_data.difficulty_type.ToString()]);
        // The second line shows the area's current map_lv and its blessing name.
        descript2Text.text = string.Format(Localization.GetString("034000025"), player_explore_data.map_lv.ToString(), Localization.GetString(explore_data.blessing_name));
    }

    private void CheckRotateLightEffect()
    {
        if (lightTransform.parent.gameObject.activeSelf)
        {
            // Turns 0.5 degrees around negative z each frame, so the spin speed follows the frame
            // rate.
            rotateLightTransform.Rotate(new Vector3(0, 0, -1), 0.5f);
        }
    }

    private void CreateRewardItemsAndSetInfo()
    {
        GameObject exploreRewardItemLayoutObj = null;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EXPLORE_REWARD_ITEM_OBJ_TAG, m_ExploreRewardItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG, m_ExploreRewardItemLayoutObjList);

        // Reads receive_list from the cached receive-award response on every pass; an empty list
        // builds no page.
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Explore_Receive_Award().receive_list.Length; i++)
        {
            var data = MonoBehaviourSingleton<GameAPI>.Instance.GetExplore_Explore_Receive_Award().receive_list[i];
            // Every sixth reward, starting with the first, opens a new page placed beside the
            // layout template.
            if (i % MAX_EXPLORE_REWARD_ITEM_IN_ONE_GROUP == 0)
            {
                exploreRewardItemLayoutObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EXPLORE_REWARD_ITEM_LAYOUT_OBJ_TAG, this.exploreRewardItemLayoutObj, m_ExploreRewardItemLayoutObjList);
                exploreRewardItemLayoutObj.transform.SetParent(this.exploreRewardItemLayoutObj.transform.parent);
                exploreRewardItemLayoutObj.SetActive(true);
            }
            GameObject missionObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EXPLORE_REWARD_ITEM_OBJ_TAG, exploreRewardItemObj, m_ExploreRewardItemObjList);
            missionObj.transform.SetParent(exploreRewardItemLayoutObj.transform);
            missionObj.SetActive(true);

            // The reward id, quantity and reward_type, cast to ENUM.ItemOneSlotType, go to the
            // Item_OneSlot2 under the spawned object.
            missionObj.GetComponentInChildren<Item_OneSlot2>().SetInfo(data.reward_id, data.quantity, (ENUM.ItemOneSlotType)data.reward_type);
        }
    }
    #endregion
}
