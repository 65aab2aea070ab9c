/*
 * Shows the stage-clear result screen: player level and experience bar, clear time, coins gained,
 * a rank, which of three conditions were met, the active guardian image, the lead character's
 * animation and the reward items. SetInfo has to run first to store the clear time, the condition
 * flags and the stage type. In then fills every widget from that state and the GameAPI data. Only
 * after the victory music preloads does it register the back handler and call the base In. OnIn
 * starts a chained star animation whose last step enables the tap button and back key, both of
 * which load the Menu scene and close the popup. OnOut returns the pooled stars, rank icons and
 * reward slots.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using ElneRo;
using Spine.Unity;

public class Popup_SPStageFinish : GamePanel
{
    // 星星物件
    public GameObject star_obj;
    // 等級物件
    public GameObject rank_obj;
    // 獎勵物件
    public GameObject reward_obj;
    // 3個消滅條件物件
    public GameObject[] starRoots_obj;
    // 升級箭頭
    public GameObject arrow_obj;
    // Tap物件
    public GameObject tap_btn;

    // 經驗長條
    public Image exp_image;
    // Guard圖檔物件
    public RawImage guard_rawImage;
    // 角色圖檔物件
    public SkeletonGraphic unit_spine;

    // 等級文字
    public Text lv_text;
    // 經驗文字
    public Text exp_text;
    // 消滅條件文字
    public Text[] stars_text;
    // 計時文字
    public Text time_text;
    // 獲得金糧文字
    public Text gold_text;
    // 經驗獎勵文字
    public Text bonus_text;
    // Tap文字
    public Text tap_text;

    // 推圖類別
    private ENUM.StageType stage_type;

    // 通關秒數
    private int clearStageTime = 0;
    // 三星條件達成陣列(用來給伺服器做3星計算)
    private int[] threeStarConditionReachedArray = new int[3];

    /// <summary>
    /// Gates OnBack: SetStateInfo sets it false, and only the final step of the StarAnimation chain
    /// sets it true, so back does nothing while stars are still appearing.
    /// </summary>
    private bool canClickBack = false;

    // 消滅條件星星物件列表
    private readonly string CLEARSTAR_ITEM_TAG = "CLEARSTAR_ITEM_TAG";
    /// <summary>
    /// Holds only the stars for met conditions, in condition order, so its indices do not match
    /// condition indices; StarAnimation converts between the two.
    /// </summary>
    private List<GameObject> starList = new List<GameObject>();

    // 等級物件列表
    private readonly string RANK_ITEM_TAG = "RANK_ITEM_TAG";
    private List<GameObject> rankList = new List<GameObject>();

    // 獎勵物件列表
    private readonly string REWARD_ITEM_TAG = "REWARD_ITEM_TAG";
    private List<GameObject> rewardList = new List<GameObject>();

    private void Start()
    {
        EventListener.Get(tap_btn).onClick = OnClickFunction;
    }

    public override void SetInfo(params object[] _data)
    {
        // Expected payload order: [0] clear time in seconds, [1] an int array of condition flags
        // (1 = met), [2] the stage type.
        clearStageTime = Utility.LoadInt(_data[0]);
        // Replaces the default three-slot array, so the star loops follow the length of the array
        // passed in, while the condition labels are always three.
        threeStarConditionReachedArray = ((int[])_data[1]);
        stage_type = (ENUM.StageType)_data[2];
    }

    public override void In()
    {
        // Widgets are filled before the asset preload, so the panel is fully set up by the time
        // the callback shows it.
        SetStateInfo();
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("win_bgm_Loop");
        // The base In and the back-key registration wait until preloading finishes, so back cannot
        // fire before the panel is shown.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(delegate()
		{
		    MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("win_bgm_Loop", true, false);
		    MonoBehaviourSingleton<GameManager>.Instance.onBack = OnBack;
            base.In();
		});
    }

    protected override void OnIn()
    {
		// Starts the chain at the first condition with a one-second delay; later steps in the
		// chain use no delay.
		StarAnimation(0, 1.0f);
    }

    protected override void OnOut()
    {
		// Clears the guardian texture and spine asset so the next opening does not briefly show
		// the previous ones.
		guard_rawImage.texture = null;
        unit_spine.skeletonDataAsset = null;

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CLEARSTAR_ITEM_TAG, starList);

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(RANK_ITEM_TAG, rankList);

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REWARD_ITEM_TAG, rewardList);
    }

    #region SetInfo
    /// <summary>
    /// 設定各項資訊
    /// </summary>
    public void SetStateInfo()
    {
        // 玩家等級
        lv_text.text = "Lv." + MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level;
        // The bar targets the next level's experience entry; at a level with no next entry (top of
        // the table) it falls back to the current level's entry. Example: level 10 with key "11"
        // present reads level 11's exp.
        int maxLVKey = 0;
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.ContainsKey((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level + 1).ToString()))
        {
            maxLVKey = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level + 1;
        }
        else
        {
            maxLVKey = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level;
        }
        float maxExp = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().user_level_data.GetData(maxLVKey.ToString()).exp;
        exp_text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.exp + " / " + maxExp;
        // maxExp is a float, so this is a fractional fill, e.g. exp 300 with maxExp 1200 gives
        // 0.25.
        exp_image.fillAmount = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.exp / maxExp;
        // 通關時間
        time_text.text = Localization.GetString("009000025", clearStageTime);
        // 獲得金幣數量
        CheckCoin();
        // 顯示rank
        SetRank();
        // 打勾
        SetThreeStarCondition();

        // Guard
        SetGuardRawImage();
        // 角色
        SetCharSpine();
        // 獎勵物件
        CreateItem();
        // 經驗獎勵文字
        bonus_text.text = Localization.GetString("031000007");
        // Tap文字
        tap_text.text = Localization.GetString("009000028");
        // 不可點擊
        canClickBack = false;
    }

    /// <summary>
    /// 確認獲得金幣數量
    /// </summary>
    private void CheckCoin()
    {
        // Adds up quantities of reward_type 3 entries from both the fight-start loot and the
        // victory bonus loot. Example: 100 in dungeon loot plus 50 in bonus loot shows "+150"; no
        // such entries shows "+0".
        int coinCount = 0;
        for(int i=0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot.Length; i++)
        {
            if(MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].reward_type == 3)
            {
                coinCount += MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i].quantity;
            }
        }

        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Victory().bonus_loot.Length; i++)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Victory().bonus_loot[i].reward_type == 3)
            {
                coinCount += MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Victory().bonus_loot[i].quantity;
            }
        }
        gold_text.text = "+" + coinCount;
    }

    /// <summary>
    /// 設定3個消滅條件
    /// </summary>
    private void SetThreeStarCondition()
    {
        // Returns stars from any earlier showing first, so reopening the panel does not stack
        // extra stars.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CLEARSTAR_ITEM_TAG, starList);

        // 判斷條件的文字
        for (int i = 0; i < 3; i++)
        {
            // Labels come from a fixed three-entry key table, so stars_text must have at least
            // three elements.
            stars_text[i].text = Localization.GetString(CONST.stageThreeStarConditionLocalizationKey[i]);
        }

        // 判斷要顯示的星星
        for (int i = 0; i < threeStarConditionReachedArray.Length; i++)
        {
            // Only a flag of exactly 1 spawns a star; any other value leaves that condition's root
            // empty.
            if (threeStarConditionReachedArray[i] == 1)
            {
                GameObject starItem = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CLEARSTAR_ITEM_TAG, star_obj, starList);
                // Each star is parented under the root with the same condition index and centred
                // there.
                starItem.transform.SetParent(starRoots_obj[i].transform);
				starItem.transform.localPosition = Vector3.zero;
                starItem.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 消滅條件星星放大縮小動畫
    /// </summary>
    /// <param name="index"></param>
    /// <param name="delayTime"></param>
    private void StarAnimation(int index, float delayTime)
    {
        // Walks the conditions from index to the end, one step per call. A met condition fades its
        // star in while scaling it to one over 0.25s, plays a sound, then moves on. An unmet
        // condition moves on at once. Past the last index, the tap button and back key are
        // enabled. The delayTime only applies when the condition at that index is met, so with
        // flags {0,1,1} the first star appears without the initial one-second wait.
        if (threeStarConditionReachedArray[index] == 1)
        {
            // Converts the condition index into a starList index by counting met conditions before
            // it. Example: flags {1,0,1} at index 2 give starIndex 1.
            int starIndex = 0;
            for (int i = 0; i < index; i++)
            {
                if (threeStarConditionReachedArray[i] == 1)
                {
                    starIndex++;
                }
            }
            // The tween drives this captured local, and OnUpdate copies it onto the star's
            // transform on each frame.
            float alpha = 0;
            Sequence showItemSequence = DOTween.Sequence();
            showItemSequence.AppendInterval(delayTime).
            Append(DOTween.To(() =>
            alpha, x => alpha = x, 1.0f, 0.25f).
            OnUpdate(delegate ()
            {
                Utility.SetAlpha(starList[starIndex].transform, alpha);
            })).
            Join(starList[starIndex].transform.DOScale(Vector3.one, 0.25f)).
            AppendCallback(delegate ()
            {
                // Runs after both the fade and the scale tween have ended, so the next star starts
                // only when this one is fully shown.
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_su01");
                if (index + 1 < threeStarConditionReachedArray.Length)
                {
                    StarAnimation(index + 1, 0);
                }
                else
                {
                    canClickBack = true;
                    tap_btn.SetActive(true);
                }
            });
        }
        else
        {
            // An unmet condition produces no tween and recurses immediately with zero delay.
            if (index + 1 < threeStarConditionReachedArray.Length)
            {
                StarAnimation(index + 1, 0);
            }
            else
            {
                canClickBack = true;
                tap_btn.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 設定等級
    /// </summary>
    private void SetRank()
    {
        // DataManager derives a score from the condition flags and the clear time, then maps that
        // score to a rank.
        int totalStageScore = MonoBehaviourSingleton<DataManager>.Instance.CalculateStageScore(threeStarConditionReachedArray, clearStageTime);
        ENUM.StageRank stageRank = MonoBehaviourSingleton<DataManager>.Instance.CalculateRanKByStageScore(totalStageScore);

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(RANK_ITEM_TAG, rankList);
        // Icon count follows the rank: ss shows two, sss shows three, every other rank one.
        int spriteCount = 1;
        if(stageRank == ENUM.StageRank.ss)
        {
            spriteCount = 2;
        }
        else if(stageRank == ENUM.StageRank.sss)
        {
            spriteCount = 3;
        }

        for (int i = 0; i < spriteCount; i++)
        {
            GameObject rank_item = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(RANK_ITEM_TAG, rank_obj, rankList);
            rank_item.SetActive(true);
            // Every copy uses the same sprite, whose name is the base name followed by the rank
            // enum's name (for example base + "ss").
            rank_item.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.STAGE_RANK_BASE_SPRITE_NAME + stageRank);
        }
    }

    /// <summary>
    /// 設定Guard圖檔
    /// </summary>
    private void SetGuardRawImage()
    {
        string guardianID = string.Empty;
        bool have_guardian = false;
        // Takes the first guardian in dictionary enumeration order whose guardian_using is 1; with
        // none, the image is hidden.
        foreach (var pair in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.data_Dict)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(pair.Key).guardian_using == 1)
            {
                guardianID = pair.Key;
                have_guardian = true;
                break;
            }
        }

        // 有鎮守兵
        if (have_guardian)
        {
            guard_rawImage.gameObject.SetActive(true);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardian(guardianID, guard_rawImage);
        }
        else
        {
            guard_rawImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 設定角色Spine
    /// </summary>
    private void SetCharSpine()
    {
        string charID = string.Empty;
        int myPartyNum = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party;
        // The lead character is slot 0 of the party whose key is the stringified use_party number.
        charID = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[myPartyNum.ToString()][0].ToString();
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(charID, unit_spine, false, delegate ()
        {
            // The coroutine starts only after the spine asset has been assigned by the load
            // callback.
            StartCoroutine(WaitUnitSpine());
        }
        );
    }

    /// <summary>
    /// 等待Unit Spine
    /// </summary>
    private IEnumerator WaitUnitSpine()
    {
        // Initialize(true) rebuilds the skeleton, and the animation state may not exist yet, so
        // the wait is needed before SetAnimation. The looping "attack" clip and the 1.5 scale are
        // applied once it exists.
        unit_spine.Initialize(true);
        yield return new WaitUntil(() => unit_spine.AnimationState != null);
        unit_spine.AnimationState.SetAnimation(0, "attack", true);
        unit_spine.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        yield break;
    }

    /// <summary>
    /// Spawns one pooled slot per loot entry, fight-start loot first and victory bonus loot after,
    /// so the order on screen follows that sequence.
    /// </summary>
    private void CreateItem()
    {
        // 先創建dungeon_loot
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot.Length; i++)
        {
            APIClass.Dungeon_Fight_Start.Reward_Data rewardData = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Start().dungeon_loot[i];
            GameObject item_bg = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REWARD_ITEM_TAG, reward_obj, rewardList);
            Item_OneSlot2 item = item_bg.GetComponentInChildren<Item_OneSlot2>(true);
            // Type 2 entries that are equipment or guardians pass a level to SetInfo; other type 2
            // items do not. Both enable long-press details.
            if (rewardData.reward_type == 2)
            {
                // 是類型(武器、防具)
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.reward_id) == (int)ENUM.ItemType.Equip ||
                    MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.reward_id) == (int)ENUM.ItemType.Guardian)
                {
                    item.SetInfo(rewardData.reward_id, rewardData.quantity, rewardData.reward_lv, (ENUM.ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    item.SetInfo(rewardData.reward_id, rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else if (rewardData.reward_type == 3)
            {
                // 獎勵類型3
                item.SetInfo(rewardData.reward_id, rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type);
            }
            // Entries whose type is neither 2 nor 3 are still spawned and shown, but receive no
            // SetInfo call here.
            item_bg.SetActive(true);
        }

        // 再來是經驗值，Bonus_loot
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Victory().bonus_loot.Length; i++)
        {
            APIClass.Dungeon_Fight_Victory.Reward_Data rewardData = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_Fight_Victory().bonus_loot[i];
            GameObject item_bg = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REWARD_ITEM_TAG, reward_obj, rewardList);
            Item_OneSlot2 item = item_bg.GetComponentInChildren<Item_OneSlot2>(true);
            if (rewardData.reward_type == 2)
            {
                // 是類型(武器、防具)
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.reward_id) == (int)ENUM.ItemType.Equip ||
                    MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardData.reward_id) == (int)ENUM.ItemType.Guardian)
                {
                    // Bonus-loot equipment and guardians are given level 0 instead of a level from
                    // the reward data.
                    item.SetInfo(rewardData.reward_id, rewardData.quantity, 0, (ENUM.ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    item.SetInfo(rewardData.reward_id, rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else if (rewardData.reward_type == 3)
            {
                // 獎勵類型3
                item.SetInfo(rewardData.reward_id, rewardData.quantity, (ENUM.ItemOneSlotType)rewardData.reward_type);
            }
            item_bg.SetActive(true);
        }
    }

    #endregion

    /// <summary>
    /// Plays the confirm sound, starts the Menu scene load coroutine on this component, then closes
    /// this popup.
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        if (btn == tap_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con01");
            StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SPStageFinish);
        }
    }

    /// <summary>
    /// Same exit as the tap button, but ignored until the star chain has finished.
    /// </summary>
    private void OnBack()
    {
        if (!canClickBack)
        {
            return;
        }
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con01");
        StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.SPStageFinish);
    }
}
