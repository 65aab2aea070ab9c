/*
 * Shows the arena battle result popup: a win or lose icon, each side's leader unit, name, power
 * and rank, currency rewards and optional item drops. SetInfo must be called with the win flag
 * first; In then builds the UI from the latest realtime challenge result held by GameAPI before
 * running the base show logic. OnOut clears sprites and returns pooled reward and drop slots so
 * the next showing starts empty. Tapping anywhere on the panel plays a sound and loads the Menu
 * scene, and while the light object is active Update spins it each frame.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_ArenaBattleResult : GamePanel
{
    /// <summary>
    /// The "ImageNode" child of lightObj, found once in Awake and rotated each frame while the
    /// light is active.
    /// </summary>
    Transform rotateLightTransform;
    public Image resultImage;
    public GameObject lightObj;

    public CharacterFrame selfCharScript;
    public Text selfPlayerNameText;
    public Text selfPowerText;
    public Text selfRankText;

    public CharacterFrame enemyCharScript;
    public Text enemyPlayerNameText;
    public Text enemyPowerText;
    public Text enemyRankText;

    public Text rewardTitleText;
    public GameObject rewardObj;
    public Text dropTitleText;
    public GameObject dropObj;
    public Text continueText;

    /// <summary>
    /// Set by SetInfo and read by SetResultImage to choose the icon and whether the light shows.
    /// </summary>
    bool battleWin;

    const string WIN_SPRITE_NAME = "common_icon_winner";
    const string LOSE_SPRITE_NAME = "common_icon_fail";
    readonly string ARENA_BATTLE_RESULT_REWARD_OBJECT_TAG = "ARENA_BATTLE_RESULT_REWARD_OBJECT_TAG";
    readonly string ARENA_BATTLE_RESULT_DROP_OBJECT_TAG = "ARENA_BATTLE_RESULT_DROP_OBJECT_TAG";


    /// <summary>
    /// Pooled slots spawned by SetReward and SetDrop, kept so Reset can despawn them under their
    /// tags.
    /// </summary>
    List<GameObject> rewardObjList = new List<GameObject>();
    List<GameObject> dropObjList = new List<GameObject>();


    void Awake()
    {
        rotateLightTransform = lightObj.transform.Find("ImageNode");

        // The click handler sits on the panel itself, so a tap anywhere on it continues.
        EventListener.Get(gameObject).onClick = OnClickContinue;

        // Static labels are set once in Awake rather than on each showing.
        SetUILocalizationLabel();
    }

    void SetUILocalizationLabel()
    {
        rewardTitleText.text = Localization.GetString("041000031");
        dropTitleText.text = Localization.GetString("025000044");
        continueText.text = Localization.GetString("009000028");
    }

    public void OnClickContinue(GameObject clickedObj)
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con01");
        // LoadScene is a coroutine, so it runs on this component through StartCoroutine.
        StartCoroutine(MonoBehaviourSingleton<GameManager>.Instance.LoadScene("Menu"));
    }

    void Update()
    {
        CheckRotateTreasureBoxLightEffect();
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] must hold the win flag; any further entries are ignored.
        battleWin = Utility.LoadBool(_data[0]);
    }

    public override void In()
    {
        // Content is filled before base.In so it is in place when the panel is shown.
        RefreshUI();
        base.In();
    }

    protected override void OnOut()
    {
        Reset();
    }

    void CheckRotateTreasureBoxLightEffect()
    {
        if (lightObj.activeSelf)
        {
            // Turns 0.5 degrees per frame about the negative z axis, so the speed follows the
            // frame rate.
            rotateLightTransform.Rotate(new Vector3(0, 0, -1), 0.5f);
        }
    }
    
    void Reset()
    {
        resultImage.sprite = null;

        // Reward icons are cleared before despawning so pooled objects do not keep the previous
        // sprites; drop slots are despawned without clearing.
        foreach (GameObject obj in rewardObjList)
        {
            obj.GetComponent<Image>("Image").sprite = null;
        }

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ARENA_BATTLE_RESULT_REWARD_OBJECT_TAG, rewardObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(ARENA_BATTLE_RESULT_DROP_OBJECT_TAG, dropObjList);

    }

    void RefreshUI()
    {
        SetResultImage();
        SetCharInfo();
        SetReward();
        SetDrop();
    }

    void SetCharInfo()
    {
        SetSelfInfo();
        SetEnemyInfo();
    }

    void SetResultImage()
    {
        string spriteName = battleWin ? WIN_SPRITE_NAME : LOSE_SPRITE_NAME;

        resultImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
        // Resizes the image to whichever sprite was loaded.
        resultImage.SetNativeSize();

        // The rotating light shows only on a win.
        lightObj.SetActive(battleWin);
    }

    void SetSelfInfo()
    {
        // The leader unit id is turned into the string key used by the unit data lookup.
        var leaderUnit = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.leader_unit.ToString();
        APIClass.Player_Unit.Unit_Data unitData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(leaderUnit);
        selfCharScript.SetInfo(leaderUnit, (int)unitData.lv, (int)unitData.star_lv, (int)unitData.quality_lv);

        selfPlayerNameText.text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname();

        // Power is that of the party named by use_party, formatted into the localized power text.
        selfPowerText.text = string.Format(Localization.GetString("025000043"), MonoBehaviourSingleton<DataManager>.Instance.GetPartyPower(
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()));

        selfRankText.text = string.Format(Localization.GetString("033000023"),
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().arena_rank.ToString());

    }

    void SetEnemyInfo()
    {
        // Enemy details all come from target_player_data of the latest challenge result.
        APIClass.Player_Ranking_Realtime_Challengeresult.Target_Player_Data enemyData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().target_player_data;

        enemyCharScript.SetInfo(enemyData.leader_unit.unit_id, (int)enemyData.leader_unit.lv, (int)enemyData.leader_unit.star_lv, (int)enemyData.leader_unit.quality_lv);

        // The enemy's nickname goes through GetNickName before display.
        enemyPlayerNameText.text = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(enemyData.nickname);
        enemyPowerText.text = string.Format(Localization.GetString("025000043"), enemyData.team_power);

        enemyRankText.text = string.Format(Localization.GetString("033000023"),
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().target_rank);
    }

    void SetReward()
    {
        // Each reward spawns a pooled slot; reward_id is a string parsed to int and cast to
        // Currency to index the sprite map.
        foreach (var reward in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().reward_list)
        {
            var obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ARENA_BATTLE_RESULT_REWARD_OBJECT_TAG, rewardObj, rewardObjList);

            obj.GetComponent<Image>("Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.currencySpriteMapDic[(ENUM.Currency)Utility.LoadInt(reward.reward_id)]);
            obj.GetComponent<Text>("Text").text = reward.quantity.ToString();

            // Gold and bronze gold take their mapped colour on top as well as bottom, giving a
            // solid colour; every other currency fades from white at the top.
            Color topColor = (reward.reward_id == ((int)ENUM.Currency.GOLD).ToString() || reward.reward_id == ((int)ENUM.Currency.BRONZE_GOLD).ToString()) ? CONST.currencyGradientColorMapDic[(ENUM.Currency)Utility.LoadInt(reward.reward_id)] : Color.white;

            // The colour is looked up by reward_id like the sprite, so it must be a valid Currency
            // key in both maps.
            obj.GetComponent<TextGradient>("Text").bottomColor = CONST.currencyGradientColorMapDic[(ENUM.Currency)Utility.LoadInt(reward.reward_id)];
            obj.GetComponent<TextGradient>("Text").topColor = topColor;

            obj.SetActive(true);
        }
    }

    void SetDrop()
    {
        // A null or empty drop list leaves the drop area without slots.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().reward_drop_list == null
            || MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().reward_drop_list.Length == 0)
        {
            return;
        }

        foreach (var drop in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Challengeresult().reward_drop_list)
        {
            var obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(ARENA_BATTLE_RESULT_DROP_OBJECT_TAG, dropObj, dropObjList);
            // The true argument finds the Item_OneSlot2 even if its child object is inactive.
            var item = obj.GetComponentInChildren<Item_OneSlot2>(true);

            // Same rule as mission rewards: type 2 enables long-press details, and item types 6 or
            // 4 also pass the level.
            if (drop.reward_type == 2)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(drop.reward_id) == 6
                    || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(drop.reward_id) == 4)
                {
                    item.SetInfo(drop.reward_id, (int)drop.quantity, (int)drop.reward_lv, (ENUM.ItemOneSlotType)drop.reward_type, null).EnableLongPressShowItemDetail();
                }
                else
                {
                    item.SetInfo(drop.reward_id, (int)drop.quantity, (ENUM.ItemOneSlotType)drop.reward_type, null).EnableLongPressShowItemDetail();
                }
            }
            else
            {
                item.SetInfo(drop.reward_id, (int)drop.quantity, (ENUM.ItemOneSlotType)drop.reward_type, null);
            }
            // Activated after SetInfo so the slot shows its final content.
            obj.SetActive(true);
        }
    }
}
