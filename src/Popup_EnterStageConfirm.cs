/*
 * Shows a confirmation popup for one stage. SetInfo takes a stage key, and ResetEnterPopupStageUI
 * then caches stage and player values through CalculateVariable and fills the titles, stars, rank,
 * description, reward slot, sweep buttons, cost and boss images. OnIn spawns pooled rows of the
 * stage's primary items and snaps the scroll view to its first page. OnOut blanks the sprites and
 * textures and returns the pooled objects. Every button goes to OnClickFunction, which reads the
 * fields CalculateVariable stored. Sweeps, sweep-count refreshes and entering the stage are passed
 * on to the game and panel managers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using APIClass;
using ElneRo;


public class Popup_EnterStageConfirm : GamePanel 
{
	#region Variable
	/// <summary>
	/// Pool tags. Spawning in CreateAttachmentAndSetInfo and despawning in OnOut must use the same
	/// tag for each kind of object.
	/// </summary>
	private readonly string ITEM_LAYOUT_OBJ_TAG = "EnterStageConfirm_ITEM_LAYOUT_OBJ_TAGTAG";
	private readonly string ITEM_OBJ_TAG = "EnterStageConfirm_ITEM_OBJ_TAG";
	/// <summary>
	/// Items per layout row. A new row starts at every index that is a multiple of this value. For
	/// example, 10 items start rows at indexes 0, 4 and 8, giving rows of 4, 4 and 2 items.
	/// </summary>
	private readonly int MAX_ITEM_AMOUNT_IN_ONE_GROUP = 4;

	/// <summary>
	/// Holds the objects spawned in OnIn, so that OnOut despawns exactly those.
	/// </summary>
	List<GameObject> m_ItemLayoutObjList = new List<GameObject>();
	List<GameObject> m_ItemObjList = new List<GameObject>();

    /// <summary>
    /// SetStars and OnOut index starImageArray from 0 up to this value, so the array needs at least
    /// three images.
    /// </summary>
    private const int MAX_STAGE_STAR_COUNT = 3;
    public GameObject closeBtnObj;
    public Image[] starImageArray;
    public Text stageNameLabel;
    public Text chapterNameLabel;
    public Image[] rankImageArray;
    public Text stageDescriptionLabel;
    public GameObject sssRewardItemObj;
    public GameObject sweepRemainingTimesObj;
    public GameObject sweepOnceBtnObj;
    public GameObject sweepMultipleBtnObj;
    public GameObject enterStageBtnObj;
    public GameObject apCostObj;
    public GameObject leftArrowObj;
    public GameObject rightArrowObj;
    public GameObject helpBtnObj;
    public GameObject rankObj;
    public GameObject ruleRestrictionBtnObj;
    public GameObject sweepBtnNodeObj;
    public GameObject refreshSweepTimesBtnObj;
    public GameObject alreadyReceiveObj;
    public RawImage leftCharacterRawImage;
    public RawImage leftCharacterNameRawImage;
    public Text leftCharacterDescriptionText;
    public GameObject itemObj;
    public GameObject itemLayoutObj;
    public UnityEngine.UI.Extensions.ScrollSnap scrollSnap;
    private string stageKey;
    private string[] canSweepStagesArrayInThisChap;
    private Master_Data_Daily.Stage_Data stageData;
    public Text SSSReward_Title_Text;
    public Text attachment_Text;
    private bool stageArriveThreeStar;
    /// <summary>
    /// VIP levels that unlock the multiple sweep. CalculateVariable resets them to -1 and keeps -1
    /// when no VIP entry has the matching flag. With -1, any non-negative VIP level passes the
    /// checks in SetSweep and OnClickFunction.
    /// </summary>
    private int openSweepThreeTimesVipLimit;
    private int openSweepTenTimesVipLimit;
    private int playerVipLv;
    /// <summary>
    /// These per-stage counters come from player stage data. For event stages CalculateVariable
    /// does not update them, so they keep the values they already held.
    /// </summary>
    private int playerSweepRefreshTimes;
    private int playerSweepTimes;
    private int playerSweepRefreshMaxTimes;
    private int stageSweepMaxTimes;
    private ENUM.AreaType areaType;
    private bool isEventStage;
    #endregion

    #region Property
    /// <summary>
    /// Read from the player data each time it is used, not cached, so the AP check on entering
    /// always sees the current value.
    /// </summary>
    int playerAp
    {
        get
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.ap;
        }
    }

    /// <summary>
    /// For Normal-area or event stages this is the full max sweep count. For other stages it is the
    /// max minus the sweeps already done. For example, a max of 3 with 1 sweep done gives 2.
    /// </summary>
    int stageSweepRemainingTimes
    {
        get
        {            
			int result = (MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageKey) == ENUM.AreaType.Normal || MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey))?
                MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey) :
                MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey) - MonoBehaviourSingleton<DataManager>.Instance.GetStageAreadySweepTimes(stageKey);

			return result;
        }
    }

    #endregion

    /// <summary>
    /// Blanks the star and rank sprites and sets the boss images to alpha 0. The load callbacks in
    /// SetLeftCharacter set the alpha back to 1 once the textures arrive.
    /// </summary>
    protected override void OnOut()
    {   
        for (int i = 0; i < MAX_STAGE_STAR_COUNT; i++)
        {
            starImageArray[i].sprite = null;
        }
            
        for (int i = 0; i < rankImageArray.Length; i++)
        {
            rankImageArray[i].sprite = null;
        }

        Utility.SetAlpha(leftCharacterRawImage.transform, 0);
        Utility.SetAlpha(leftCharacterNameRawImage.transform, 0);
       
        leftCharacterRawImage.texture = null;
        leftCharacterNameRawImage.texture = null;

        // Items are despawned before the layout rows they were parented under.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_OBJ_TAG, m_ItemObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ITEM_LAYOUT_OBJ_TAG, m_ItemLayoutObjList);
    }

    void Awake() 
    {    
        // Awake runs once per instance, so listeners and fixed labels are set up once and reused
        // each time the popup is shown again.
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    void SetUILocalizationLabel()
    {
        // Each label is found by a child path under its object, so the children must keep these
        // names.
        Utility.GetComponent<Text>(sweepRemainingTimesObj, "Title_Text").text = Localization.GetString("027000011");
        Utility.GetComponent<Text>(sweepOnceBtnObj, "Text").text = Localization.GetString("010000046");
        Utility.GetComponent<Text>(enterStageBtnObj, "Text").text = Localization.GetString("010000055");
        Utility.GetComponent<Text>(apCostObj, "Title_Text").text = Localization.GetString("010000054");
        Utility.GetComponent<Text>(refreshSweepTimesBtnObj  , "Text").text = Localization.GetString("010000056");

        SSSReward_Title_Text.text = Localization.GetString("010000053");
        attachment_Text.text = Localization.GetString("010000052");
    }

    void RegisterBtnsEvent()
    {
        // All buttons share one handler, which picks its branch by comparing the clicked object
        // against these references.
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        EventListener.Get(sweepOnceBtnObj).onClick = OnClickFunction;
        EventListener.Get(sweepMultipleBtnObj).onClick = OnClickFunction;
        EventListener.Get(enterStageBtnObj).onClick = OnClickFunction;
        EventListener.Get(leftArrowObj).onClick = OnClickFunction;
        EventListener.Get(rightArrowObj).onClick = OnClickFunction;
        EventListener.Get(refreshSweepTimesBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == closeBtnObj)
        {            
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");

            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EnterStageConfirm);
        }
        else if (clickedObj == sweepOnceBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // A result of -1 closes the popup without sweeping. Any other value is the sweep count
            // sent to Player_Stage_sweep.
            int playerCouldSweepCount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerCouldSweepCount(stageKey, 1);
            if (playerCouldSweepCount == -1) 
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EnterStageConfirm);
                return;
            }
            // The result popup opens only inside the callback passed to the sweep request.
            MonoBehaviourSingleton<GameManager>.Instance.Player_Stage_sweep(stageKey, 
            playerCouldSweepCount, delegate 
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.StageSweepResult, stageKey, 1);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.StageSweepResult);
            });

            // For Elite stages the sweep counters are recomputed and redrawn right after the
            // request is issued, not inside its callback.
            if (areaType == ENUM.AreaType.Elite)
            {
                RefreshSweepUI();
            }
        }
        else if (clickedObj == sweepMultipleBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // Normal stages check the ten-sweep VIP limit and other areas check the three-sweep
            // limit. The toast shows the required VIP level and the stage's max sweep count.
            if (areaType == ENUM.AreaType.Normal)
            {
                if (playerVipLv < openSweepTenTimesVipLimit) 
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(string.Format(Localization.GetString("010000044"), openSweepTenTimesVipLimit, MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey)), 1.0f);
                    return;
                }
            }
            else
            {
                if (playerVipLv < openSweepThreeTimesVipLimit) 
                {
					MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(string.Format(Localization.GetString("010000044"), openSweepThreeTimesVipLimit, MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey)), 1.0f);
                    return;
                }
            }
                
            // Asks for the stage's full max sweep count. The -1 and callback handling follow the
            // single sweep branch.
            int playerCouldSweepCount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerCouldSweepCount(stageKey, MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey));
            if (playerCouldSweepCount == -1)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EnterStageConfirm);
                return;
            }
            MonoBehaviourSingleton<GameManager>.Instance.Player_Stage_sweep(stageKey, 
            playerCouldSweepCount, delegate 
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.StageSweepResult, stageKey, MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey));
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.StageSweepResult);
            });

            if (areaType == ENUM.AreaType.Elite)
            {
                RefreshSweepUI();
            }
        }
        else if (clickedObj == enterStageBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // AP is checked first. Too little AP opens the BuyAp popup and leaves this popup open.
            if (playerAp < MonoBehaviourSingleton<DataManager>.Instance.GetStageApCost(stageKey))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BuyAp);
                return;
            }

			// An Elite stage whose sweep count has reached its max cannot be entered. The toast
			// differs by whether any refreshes remain for today's VIP cap.
			if (areaType == ENUM.AreaType.Elite && playerSweepTimes >= stageSweepMaxTimes)
            {
                if (playerSweepRefreshTimes >= playerSweepRefreshMaxTimes)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000066"), 1.0f);
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000067"), 1.0f);
                }
                return;
            }

            // This popup closes before the friend support popup receives the stage key and opens.
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.EnterStageConfirm);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectedFriendSupport, stageKey);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SelectedFriendSupport);
            return;
        }
        else if (clickedObj == refreshSweepTimesBtnObj)
        {
            // Refreshing is refused once the refresh count reaches the VIP cap from
            // CalculateVariable.
            if (playerSweepRefreshTimes >= playerSweepRefreshMaxTimes)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000066"), 1.0f);
                return;
            }
            // The cost rises by 5 per refresh already used. With 0 used it costs 30, with 1 it
            // costs 35, with 2 it costs 40.
            int quartzCost = playerSweepRefreshTimes * 5 + 30;
            // The quartz total is read when the dialog opens, and the confirm callback compares
            // against that captured value.
            int playerQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
            string message = string.Format(Localization.GetString("015000068"), "<color=#60fdfbff>" + quartzCost + "</color>");
            UnityEngine.Events.UnityAction cancelCallback = () => {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            };
            UnityEngine.Events.UnityAction confirmCallback = () => {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                if (playerQuartz >= quartzCost)
                {
                    // On success the new sweep and refresh counts from the response are copied
                    // into the cached player stage data. CalculateVariable and SetSweep then
                    // redraw the sweep area. A failed request changes nothing here.
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage_Charge_Sweep_Count(stageKey, delegate(bool isSuccess, int errorCode, object userData) {
                        if (isSuccess)
                        {
                            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerStageData(stageKey).sweep_count = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Charge_Sweep_Count().sweep_count;
                            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerStageData(stageKey).charge_sweep_count = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Charge_Sweep_Count().charge_sweep_count;
                            CalculateVariable(stageKey);
                            SetSweep();
                        }
                    });
                }
                else
                {
                    // Too little quartz shows a message of the GotoBuyQuartz type instead of
                    // sending the request.
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                }
            };
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), message, confirmCallback, cancelCallback);
        }
    }

    /// <summary>
    /// Expects the stage key as a string in the first argument. Any other type makes the cast
    /// throw.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        this.stageKey = (string)_data[0];
        ResetEnterPopupStageUI(stageKey);
    }

    /// <summary>
    /// CalculateVariable must come first, because every setter after it reads stageKey, stageData,
    /// areaType or the sweep counters it stores.
    /// </summary>
    public void ResetEnterPopupStageUI(string _stageKey)
    {
        CalculateVariable(_stageKey);
        SetMainTitle();
        SetStageDescription();
        SetSSSReward();
        SetExtraAddition();
        SetSweep();
        SetApCost();
        SetLeftCharacter();
    }

    protected override void OnIn()
    {
        // Reads stageData, so it depends on SetInfo having run CalculateVariable first.
        CreateAttachmentAndSetInfo();
        StartCoroutine(ResetScrollView());

        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(null);
    }

    /// <summary>
    /// Yields two frames and then snaps to page 0, so the snap happens after the rows spawned in
    /// OnIn have existed through two frame updates.
    /// </summary>
    IEnumerator ResetScrollView()
    {
        yield return null;
        yield return null;
        scrollSnap.ChangePage(0);
    }
        
    /// <summary>
    /// Recomputes the cached values and redraws only the sweep area. The title, reward and item
    /// rows are left unchanged.
    /// </summary>
    public void RefreshSweepUI()
    {
        CalculateVariable(stageKey);
        SetSweep();
    }

    void CalculateVariable(string _stageKey)
    {
        stageKey = _stageKey;
        isEventStage = MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageKey);
        Player_Me playerMe = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
        // Event stages skip the player stage lookup entirely.
        if (!isEventStage)
        {
            Player_Stage.Stage_Data.Stage stageData = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerStageData(this.stageKey);
            playerSweepRefreshTimes = stageData.charge_sweep_count;
            playerSweepTimes = stageData.sweep_count;

        }
        // The limits are reset before the loop, because the loop only fills a limit that is still
        // -1. Without the reset, values from an earlier stage would stick.
        openSweepThreeTimesVipLimit = -1;
        openSweepTenTimesVipLimit = -1;
		stageSweepMaxTimes = MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(this.stageKey);
        stageData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(this.stageKey);
        // Only exactly three stars counts. SetSweep uses this to color the sweep buttons.
        stageArriveThreeStar = MonoBehaviourSingleton<DataManager>.Instance.GetStageStarCount(this.stageKey) == 3;
        playerVipLv = playerMe.user_data.vip_level;
        areaType = MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(this.stageKey);
        // The refresh cap comes from the VIP entry for the player's current level, looked up by
        // the level's string form.
        playerSweepRefreshMaxTimes = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData(playerVipLv.ToString()).elite_refresh_count;

        // Each limit stays at -1 until a VIP entry with its flag is found (stage_sweep_10 for ten
        // sweeps, elite_sweep_3 for three), and the first such key in dictionary order wins. A key
        // that LoadInt cannot parse stores -1, and the next matching key may overwrite it.
        foreach (string tempKey in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.data_Dict.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData(tempKey).stage_sweep_10 && openSweepTenTimesVipLimit == -1)
            {   
                openSweepTenTimesVipLimit = Utility.LoadInt(tempKey, -1);
            }
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData(tempKey).elite_sweep_3 && openSweepThreeTimesVipLimit == -1)
            {   
                openSweepThreeTimesVipLimit = Utility.LoadInt(tempKey, -1);
            }
        }
    }

    string[] GetCanSweepStagesArrayInThisChap(string _stageId)
    {
        // Finds the stage's area and collects the stages in that area that have three stars. The
        // method returns null, not an empty array, when none qualify.
        string areaKey = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area_of_stage[_stageId];
        List<string> tempList = new List<string>();
        string[] stageKeyArray = null;

        foreach (string stageKey in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(areaKey).stages.Keys)
        {
            if (MonoBehaviourSingleton<DataManager>.Instance.GetStageStarCount(stageKey) == 3)
            {
                tempList.Add(stageKey);
            }
        }

        if (tempList.Count > 0)
        {
            stageKeyArray = new string[tempList.Count];
            stageKeyArray = tempList.ToArray();
        }

        return stageKeyArray;
    }
        
    void SetLeftCharacter()
    {
        // Both boss images are shown only when boss_img passes StringCheck. They stay at the alpha
        // set in OnOut until their load callbacks run.
        leftCharacterRawImage.gameObject.SetActive(Utility.StringCheck(stageData.boss_img));
        leftCharacterNameRawImage.gameObject.SetActive(Utility.StringCheck(stageData.boss_img));
        if (Utility.StringCheck(stageData.boss_img))
        {
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter((string)stageData.boss_img, leftCharacterRawImage, true, delegate {
                Utility.SetAlpha(leftCharacterRawImage.transform, 1);                
            });
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName((string)stageData.boss_img, leftCharacterNameRawImage, true, delegate {
                // The name image is resized to its texture's native size before it is made
                // visible.
                leftCharacterNameRawImage.SetNativeSize();
                Utility.SetAlpha(leftCharacterNameRawImage.transform, 1);
            });
        }

        // The description's parent is hidden when boss_info fails StringCheck. The text is set
        // only otherwise.
        leftCharacterDescriptionText.transform.parent.gameObject.SetActive(Utility.StringCheck(stageData.boss_info));
        if (Utility.StringCheck(stageData.boss_info))
        {
            leftCharacterDescriptionText.text = Localization.GetString((string)stageData.boss_info);
        }
    }

    void CaculateCanSweepStagesArrayInThisChap()
    {
        // Stores the result in canSweepStagesArrayInThisChap. The value may be null.
        canSweepStagesArrayInThisChap = GetCanSweepStagesArrayInThisChap(stageKey);
    }

    void SetApCost()
    {
        // Takes the cost from the stage master data, not from DataManager.GetStageApCost, which
        // the enter check uses.
        Utility.GetComponent<UnityEngine.UI.Text>(apCostObj, "Sushi/Cost_Text").text = stageData.ap_cost.ToString();
    }

    void SetSweep()
    {
        Player_Stage playerStage = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();
        // Normal stages need the ten-sweep VIP limit and other areas need the three-sweep limit,
        // the same split OnClickFunction uses.
        bool vipLvSufficent = areaType == ENUM.AreaType.Normal ?
            playerVipLv >= openSweepTenTimesVipLimit :
            playerVipLv >= openSweepThreeTimesVipLimit;

        Utility.GetComponent<UnityEngine.UI.Text>(sweepRemainingTimesObj, "Value_Text").text = stageSweepRemainingTimes.ToString();
        // The button colors show state only. Clicks still reach OnClickFunction, which does its
        // own checks.
        Utility.GetComponent<UnityEngine.UI.Image>(sweepOnceBtnObj, "Image").color = stageArriveThreeStar ? Color.white : Color.gray;
        Utility.GetComponent<UnityEngine.UI.Image>(sweepMultipleBtnObj, "Image").color = stageArriveThreeStar && vipLvSufficent ? Color.white : Color.gray;
        Utility.GetComponent<Text>(sweepMultipleBtnObj, "Text").text = 
            string.Format(Localization.GetString("010000061"), MonoBehaviourSingleton<DataManager>.Instance.GetStageMaxSweepCount(stageKey).ToString());
        sweepRemainingTimesObj.SetActive(!(areaType == ENUM.AreaType.Normal));
        // Normal-area stages place the button node at y 28, and all other areas at 0.
        sweepBtnNodeObj.transform.localPosition = MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageKey) == ENUM.AreaType.Normal ? 
            new Vector2(0, 28) : new Vector2(0, 0);
        sweepRemainingTimesObj.SetActive(MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageKey) == ENUM.AreaType.Elite);        
        // The refresh button appears only for non-Normal stages whose sweep count is exactly the
        // max.
        refreshSweepTimesBtnObj.SetActive(MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageKey) != ENUM.AreaType.Normal && playerSweepTimes == stageSweepMaxTimes);
        Utility.GetComponent<Text>(sweepMultipleBtnObj  , "Text").text = Localization.GetString("010000061", stageSweepRemainingTimes.ToString());
    }

    void SetExtraAddition()
    {
        
    }

    void SetSSSReward()
    {
        // When the reward has already been received, its collider is disabled, its icon is grayed
        // and the received marker is shown.
        bool alreadyReceive = MonoBehaviourSingleton<DataManager>.Instance.SSSRewardGot(stageKey);
       
		// The slot is filled from the reward's id, count and type in the stage master data, with
		// long-press details and preloading turned on.
		sssRewardItemObj.GetComponent<Item_OneSlot2>().SetInfo((string)stageData.sss_reward.id, (int)stageData.sss_reward.count, (ENUM.ItemOneSlotType)(int)stageData.sss_reward.type).EnableLongPressShowItemDetail().UsePreload();
			
        alreadyReceiveObj.SetActive(alreadyReceive);

        sssRewardItemObj.transform.Find("Collider").gameObject.SetActive(!alreadyReceive);
        Utility.GetComponent<RawImage>(sssRewardItemObj, "Item_RawImage").color = alreadyReceive ? Color.gray : Color.white;
        Utility.GetComponent<Text>(alreadyReceiveObj, "Text").text = Localization.GetString("010000059");
    }

    void SetStageDescription()
    {
		string tempString;
        Trans_Data transData = MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data();

        // Looks the stage up in the daily master data again instead of using the cached stageData,
        // then localizes drama_info.
        tempString = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(this.stageKey).drama_info.ToString();
        stageDescriptionLabel.text = Localization.GetString(tempString);
    }

    void SetMainTitle()
    {
        SetStageNameLabel();
        SetStageChapterLabel();
        SetStars();
        SetRank();
    }

    void SetRank()
    {
        int tempOriginLocalX = 423;
        float unitRankX = 120f;
        float tempSetValueX = 0f;
        ENUM.StageRank stageRank = MonoBehaviourSingleton<DataManager>.Instance.GetStageRank(stageKey);
        // The first rank image is always shown, the second for ss or sss, and the third for sss
        // only. All visible images use the sprite for the current rank.
        rankImageArray[0].gameObject.SetActive(true);
        rankImageArray[1].gameObject.SetActive(stageRank == ENUM.StageRank.ss || stageRank == ENUM.StageRank.sss);
        rankImageArray[2].gameObject.SetActive(stageRank == ENUM.StageRank.sss);

        for (int i = 0; i < rankImageArray.Length; i++)
        {
            rankImageArray[i].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.STAGE_RANK_BASE_SPRITE_NAME + stageRank);
        }

        // The row shifts left by a quarter of 120 for each hidden image. For example, rank value 0
        // gives 423 - 60 = 363, ss gives 393, and any other rank stays at 423.
        if (stageRank == 0)
        {
            tempSetValueX = tempOriginLocalX - unitRankX * 2.0f / 4.0f;
        }
        else if (stageRank == ENUM.StageRank.ss)
        {
            tempSetValueX = tempOriginLocalX - unitRankX * 1.0f / 4.0f;
        }
        else
        {
            tempSetValueX = tempOriginLocalX - unitRankX * 0.0f / 4.0f;
        }
        rankObj.transform.localPosition = new Vector3(tempSetValueX, rankObj.transform.localPosition.y, 0);
    }

    void SetStageNameLabel()
    {
        stageNameLabel.text = MonoBehaviourSingleton<DataManager>.Instance.GetStageName(this.stageKey);
    }

    void SetStageChapterLabel()
    {
        chapterNameLabel.text = MonoBehaviourSingleton<DataManager>.Instance.GetStageSubTitle(this.stageKey);
    }

    void SetStars()
    {   
        // The first stageStarCount stars are lit. For example, a count of 2 gives lit, lit, dark.
        int stageStarCount = MonoBehaviourSingleton<DataManager>.Instance.GetStageStarCount(this.stageKey);
        for (int i = 0; i < MAX_STAGE_STAR_COUNT; i++)
        {
            starImageArray[i].sprite = i < stageStarCount ?
                MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.LIGHT_STAR_SPRITE_NAME) :
                MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.DARK_STAR_SPRITE_NAME);
        }
    }

    void CreateAttachmentAndSetInfo()
    {
        GameObject tempSpawnedLayoutObj = null;
        // A row is always spawned at index 0, so every item has a parent row.
        for (int i = 0; i < stageData.primary_item.Length; i ++)
        {
            if (i % MAX_ITEM_AMOUNT_IN_ONE_GROUP == 0)
            {
                tempSpawnedLayoutObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_LAYOUT_OBJ_TAG, itemLayoutObj, m_ItemLayoutObjList);
                tempSpawnedLayoutObj.transform.SetParent(itemLayoutObj.transform.parent);
                tempSpawnedLayoutObj.SetActive(true); 	
            }

            GameObject tempItemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ITEM_OBJ_TAG, itemObj, m_ItemObjList);
            tempItemObj.transform.SetParent(tempSpawnedLayoutObj.transform);
            // Items are scaled to 0.7, their count text is hidden, and each shows a count of 1.
            tempItemObj.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
            tempItemObj.GetComponent<Item_OneSlot2>().SetInfo((string)stageData.primary_item[i], 1, ENUM.ItemOneSlotType.Item).HideCountText().EnableLongPressShowItemDetail().UsePreload().DisableSetAlphaInAwake();

            tempItemObj.SetActive(true);
        }	
    }
}
