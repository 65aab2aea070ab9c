/*
 * Shows a floor-based cave mode and lets the player act on it. Entering the panel loads lobby
 * music and a background, then asks GameAPI for the current cave state. On success, OnCaveCurrent
 * fills in the rules, enemy group, bonus reward and party from that cached state plus the master
 * data tables. Every button click goes through one handler, which opens pop panels or starts a
 * fight, sweep, reset or reset purchase. Most server calls pass a callback that refreshes the UI
 * or closes the confirm popup. The base class In is called only after the enemy model has loaded,
 * and a successful fight start records the floor before loading the Gameplay scene.
 */
using ElneRo;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Cave_Main : GamePanel
{
    public RawImage background_RawImage;

    public GameObject buff_Btn;
    public GameObject drop_Btn;

    public GameObject bonus_Rect;
    public GameObject bonus_obj;

    public Text startTip_Text;
    public GameObject start_Btn;

    public Text nowStage_Text;
    public GameObject rank_Btn;
    public GameObject ruleInfo_Btn;
    public Text ruleTitle_Text;
    public Text rule_Text;
    public Text passTitle_Text;
    public Text pass_Text;

    public GameObject reward_Btn;
    public GameObject enemy_Btn;
    /// <summary>
    /// Reset to false on every In; OnCaveCurrent reads it to decide whether the enemy button's red
    /// dot may show.
    /// </summary>
    public bool isAlreadySeeEnemy = false;

    public GameObject sweep_Btn;
    public GameObject restart_Btn;
    public Text resetTime_Text;

    public GameObject enemy_Rect;
    public GameObject enemyInfo_Btn;
    public Text powerTitle_Text;
    public Text powerValue_Text;
    public Spine.Unity.SkeletonGraphic enemy_Spine;

    public Spine.Unity.SkeletonGraphic my_Spine;
    /// <summary>
    /// SetPartyInfo indexes this array by party position, so the active party must have at most
    /// five members.
    /// </summary>
    public GameObject[] partyUnit_Obj = new GameObject[5];
    public GameObject enemyDetail_Obj;
    public GameObject enemy_Obj;
    /// <summary>
    /// The same pool key is used for despawning and spawning, so entries from the last refresh go
    /// back to the pool before new ones are taken.
    /// </summary>
    private const string SIMPLEENEMY = "enemy_Obj";
    /// <summary>
    /// Holds the enemy entries spawned from the pool, so the next refresh can despawn exactly
    /// those.
    /// </summary>
    private List<GameObject> enemylist = new List<GameObject>();

    public GameObject changeParty_Btn;
    public Text partyPowerTitle_Text;
    public Text partyPowerValue_Text;

    #region Main
    /// <summary>
    /// Runs once per object lifetime, so it sets only labels that never change. Text that depends
    /// on the current floor or counts is set in SetLocalization on every refresh.
    /// </summary>
    void Start()
    {
        EventListener.Get(buff_Btn).onClick = OnClickFunction;
        EventListener.Get(drop_Btn).onClick = OnClickFunction;
        EventListener.Get(start_Btn).onClick = OnClickFunction;
        EventListener.Get(rank_Btn).onClick = OnClickFunction;
        EventListener.Get(ruleInfo_Btn).onClick = OnClickFunction;
        EventListener.Get(reward_Btn).onClick = OnClickFunction;
        EventListener.Get(enemy_Btn).onClick = OnClickFunction;
        EventListener.Get(sweep_Btn).onClick = OnClickFunction;
        EventListener.Get(restart_Btn).onClick = OnClickFunction;
        EventListener.Get(enemyInfo_Btn).onClick = OnClickFunction;
        EventListener.Get(changeParty_Btn).onClick = OnClickFunction;

        Utility.GetComponent<Text>(buff_Btn, "Title_Text").text = Localization.GetString("031000026");
        Utility.GetComponent<Text>(drop_Btn, "Title_Text").text = Localization.GetString("031000025");
        Utility.GetComponent<Text>(bonus_Rect, "Title_Text").text = Localization.GetString("031000007");

        Utility.GetComponent<Text>(rank_Btn, "Btn_Text").text = Localization.GetString("031000024");
        Utility.GetComponent<Text>(reward_Btn, "Btn_Text").text = Localization.GetString("031000031");
        Utility.GetComponent<Text>(enemy_Btn, "Btn_Text").text = Localization.GetString("031000004");

        Utility.GetComponent<Text>(sweep_Btn, "Title_Text").text = Localization.GetString("010000046");
        Utility.GetComponent<Text>(start_Btn, "Title_Text").text = Localization.GetString("010000055");

        powerTitle_Text.text = Localization.GetString("036000119");
        partyPowerTitle_Text.text = Localization.GetString("036000119");
        Utility.GetComponent<Text>(changeParty_Btn, "Btn_Text").text = Localization.GetString("036000117");
    }

    /// <summary>
    /// Clears references to the loaded background texture and both spine data assets when leaving,
    /// and fades the music back to the lobby track.
    /// </summary>
    protected override void OnOut()
    {
        background_RawImage.texture = null;
        enemy_Spine.skeletonDataAsset = null;
        my_Spine.skeletonDataAsset = null;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");
    }

    /// <summary>
    /// Called on each entry. The panel content is filled in asynchronously when Cave_Current
    /// answers, not here.
    /// </summary>
    public override void In()
    {

        isAlreadySeeEnemy = false;

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("lobby_bgm_Loop");
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("explore_bg", background_RawImage);

        MonoBehaviourSingleton<GameAPI>.Instance.Cave_Current(OnCaveCurrent);
        // If a previous fight left buffs to choose, the buff selection pop opens right away,
        // without waiting for the Cave_Current reply. The null check must come first because
        // get_buff_list is read from that same result.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Fight_End() != null && MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Fight_End().get_buff_list.Count != 0)
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.CaveBuffSelect);
    }
    #endregion

    #region OnAPICallback
    /// <summary>
    /// Does nothing on failure, so the panel keeps whatever it showed before. Every Set method
    /// below reads the cached GetCave_Current data that this reply has just refreshed.
    /// </summary>
    public void OnCaveCurrent(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            // Collapses the enemy detail on each refresh, so the toggle in the enemy info branch,
            // which checks activeSelf, always starts from closed.
            enemyDetail_Obj.SetActive(false);
            SetLocalization();
            SetEnemyInfo();
            SetMain();
            SetPartyInfo();
            // The red dot shows only while the enemy list is non-empty and isAlreadySeeEnemy is
            // false.
            if (!isAlreadySeeEnemy)
                enemy_Btn.transform.Find("RedPoint_Image").gameObject.SetActive(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().enemy_list.Count > 0);
            else
                enemy_Btn.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            // Gray marks an empty enemy list. The click handler checks the same count, so a gray
            // button opens nothing.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().enemy_list.Count > 0)
                Utility.SetColor(enemy_Btn.transform, Color.white);
            else
                Utility.SetColor(enemy_Btn.transform, Color.gray);
        }
    }

    #endregion

    #region On_Click
    /// <summary>
    /// Matches the clicked object by reference against each button in turn, and the first match
    /// wins. The enemy branch also requires a non-empty enemy list; when it fails, no later branch
    /// matches enemy_Btn, so the click only falls through silently.
    /// </summary>
    void OnClickFunction(GameObject btn)
    {
        if (buff_Btn == btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.CaveBuffList);
        }
        else if (drop_Btn == btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.CaveDrop);
        }
        else if (start_Btn == btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The fight is started only after the server accepts it; OnFightStart handles the
            // scene change.
            MonoBehaviourSingleton<GameAPI>.Instance.Cave_Fight_Start(OnFightStart);
        }
        else if (rank_Btn == btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Leaderboard);
        }
        else if (ruleInfo_Btn == btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The rule text key must be stored as pop info before ShowPopPanel, because the
            // Information pop reads it when shown.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, new object[] {"031000005"});
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }
        else if (reward_Btn == btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.CaveRewardList);
        }
        else if (enemy_Btn == btn && MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().enemy_list.Count > 0)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.CaveStrongEnemy);
        }
        else if (sweep_Btn == btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Sweeping needs a best floor of at least 10; below that a toast explains why and no
            // request is sent.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().max_floor < 10)
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000012"));
            else if (CheckSweepFloor(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor))
                MonoBehaviourSingleton<GameAPI>.Instance.Cave_Sweep(OnCaveSweep);
            else
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000013"));
        }
        else if (restart_Btn == btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Free resets left today are used first. Otherwise the branches below compare reset
            // purchases made today with the cave_count allowance for the player's VIP level.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_last_reset_count > 0)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
                    Localization.GetString("016000012"),
                    Localization.GetString("015000014"),
                    () =>
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                        // On success OnCaveReset refetches the whole cave state and closes this
                        // confirm message.
                        MonoBehaviourSingleton<GameAPI>.Instance.Cave_Reset(OnCaveReset);
                    },
                    () =>
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                    }
                );
            }
            else if (MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_vip_buy_reset_count > 0 && MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_vip_buy_reset_count >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()).cave_count)
            {
                // Reached when at least one purchase was made and the VIP allowance is used up:
                // only an information message is shown.
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("031000032"), MessageType.Confirm);
            }
            else if (MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_vip_buy_reset_count == 0 && MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_vip_buy_reset_count == MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()).cave_count)
            {
                // Reached when nothing was bought and the allowance for this VIP level is zero:
                // the confirm button opens the IAP panel on its VIP tab. With zero purchases and a
                // positive allowance, the last branch runs instead.
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
                    Localization.GetString("016000012"),
                    Localization.GetString("031000034"),
                    () =>
                    {
                        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, new object[] { IAP_Main.Type.Vip });
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
                    }
                );
            }
            else if (MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_vip_buy_reset_count < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level.ToString()).cave_count)

            {
                // Purchases remain under the allowance, so quartz is checked against
                // cave_restart_cost. Example: allowance 3, bought 1, cost 50, quartz 80 gives the
                // purchase confirm; quartz 40 gives the buy-quartz message.
                if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() >= (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.cave_restart_cost)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
                        Localization.GetString("016000012"),
                        Localization.GetString("031000035", new object[] { MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.cave_restart_cost }),
                        () =>
                        {
                            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                            MonoBehaviourSingleton<GameAPI>.Instance.Cave_Buy_Reset_Count(OnBuyResetCount);
                        },
                        () =>
                        {
                            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                        }
                    );
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                }
            }
        }
        else if (enemyInfo_Btn == btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02"); //攻略敵人詳細
            // Toggles the enemy detail. Closing scales it to zero while the alpha fades in
            // parallel (Join) over 0.25 s, and it is deactivated only after both tweens finish.
            // The alpha local is captured by the getter, setter and OnUpdate closures.
            if (enemyDetail_Obj.activeSelf)
            {
                float alpha = 1f;
                DOTween.Sequence()
                    .Append(enemyDetail_Obj.GetComponent<RectTransform>().DOScale(new Vector3(0, 0, 1), 0.25f).SetEase(Ease.InElastic))
                    .Join(DOTween.To(() => alpha, x => alpha = x, 0f, 0.25f).SetEase(Ease.OutBack).OnUpdate(() => Utility.SetAlpha(enemyDetail_Obj.transform, alpha)))
                    .AppendCallback(() =>
                    {
                        enemyDetail_Obj.SetActive(false);
                    });
            }
            else
            {
                float alpha = 0f;
                // The object is activated before the tween so the scale-up and fade-in are
                // visible; both run together over 0.5 s.
                enemyDetail_Obj.SetActive(true);
                DOTween.Sequence()
                    .Append(enemyDetail_Obj.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), 0.5f).SetEase(Ease.OutBack))
                    .Join(DOTween.To(() => alpha, x => alpha = x, 1f, 0.5f).SetEase(Ease.OutBack).OnUpdate(() => Utility.SetAlpha(enemyDetail_Obj.transform, alpha)));
            }
        }
        else if (changeParty_Btn == btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SelectUnit, new object[] { ENUM.SelectType.Cave });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SelectUnit);
        }
    }
    #endregion

    #region Set_UI
    /// <summary>
    /// Follows a chain of lookups: today_floor gives cave_data.stage_id, whose first ene_group
    /// selects an enemy group. That group supplies the shown battle value and one pooled entry per
    /// enemy (id and level). The first enemy's character model is shown on the large spine.
    /// </summary>
    void SetEnemyInfo()
    {
        // 強敵資訊
        enemy_Spine.gameObject.SetActive(false);

        string stage_id = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).stage_id;
        string ene_group = (string)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stage_id).ene_group[0];
        string id = (string)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().enemy_group_data.GetData(ene_group).enemy_list[0].id;
        powerValue_Text.text = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().enemy_group_data.GetData(ene_group).battle_value.ToString();

        // Without despawning first, every refresh would add another set of entries to the list.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SIMPLEENEMY, enemylist);

        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().enemy_group_data.GetData(ene_group).enemy_list.Length; i++)
        {
            GameObject enemyGO = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SIMPLEENEMY, enemy_Obj, enemylist);
            enemyGO.GetComponent<SimpleEnemy>().SetEnemyInfo((string)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().enemy_group_data.GetData(ene_group).enemy_list[i].id,
             (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().enemy_group_data.GetData(ene_group).enemy_list[i].lv);
            enemyGO.SetActive(true);
        }

        // The first enemy's id is turned into a model_id through character_data before loading.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine((string)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(id).model_id, enemy_Spine, false, () =>
        {
            enemy_Spine.Initialize(true);
            enemy_Spine.AnimationState.SetAnimation(0, "idle", true);
            enemy_Spine.gameObject.SetActive(true);
            MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");
            // Deferred until the enemy model is ready, so the base class entry runs after the main
            // visual exists; this callback also restarts the lobby music.
            base.In();
        });
    }
    /// <summary>
    /// Reads the active party from party_data, keyed by use_party as a string, and passes each
    /// member's entry string to its frame. Party power comes from DataManager for the same key, and
    /// the first member's entry is passed directly as the spine to load.
    /// </summary>
    public void SetPartyInfo()
    {
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()].Length; i++)
        {
            partyUnit_Obj[i].GetComponent<CharacterFrame>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()][i].ToString());
        }
        partyPowerValue_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetPartyPower(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()).ToString();

        // Hidden until loading finishes, so the previous model is not shown with a half-loaded
        // asset.
        my_Spine.gameObject.SetActive(false);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterSpine(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()][0].ToString(), my_Spine, false, () =>
        {
            my_Spine.Initialize(true);
            my_Spine.AnimationState.SetAnimation(0, "idle", true);
            my_Spine.gameObject.SetActive(true);
        });

    }
    /// <summary>
    /// The bonus area appears only when today's floor has a special_reward_id that
    /// Utility.StringCheck accepts. Only the first reward entry is shown; a non-zero lv selects the
    /// SetInfo overload that also takes a level.
    /// </summary>
    void SetMain()
    {
        // Bonus
        if (Utility.StringCheck(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).special_reward_id))
        {
            string special_reward_id = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).special_reward_id;
            bonus_Rect.gameObject.SetActive(true);

            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData(special_reward_id).reward_list[0].lv != 0)
                bonus_obj.GetComponent<Item_OneSlot2>().SetInfo(
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData(special_reward_id).reward_list[0].item_id,
                    (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData(special_reward_id).reward_list[0].count,
                    (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData(special_reward_id).reward_list[0].lv,
                    (ENUM.ItemOneSlotType)(int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData(special_reward_id).reward_list[0].type
                ).EnableLongPressShowItemDetail();
            else
                bonus_obj.GetComponent<Item_OneSlot2>().SetInfo(
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData(special_reward_id).reward_list[0].item_id,
                    (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData(special_reward_id).reward_list[0].count,
                    (ENUM.ItemOneSlotType)(int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().giftbox_reward_data.GetData(special_reward_id).reward_list[0].type
                ).EnableLongPressShowItemDetail();
        }
        else
        {
            bonus_Rect.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The restart label depends on whether free resets remain, and the same label is set again in
    /// OnBuyResetCount after a purchase.
    /// </summary>
    void SetLocalization()
    {
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_last_reset_count > 0)
            Utility.GetComponent<Text>(restart_Btn, "Title_Text").text = Localization.GetString("010000056");
        else
            Utility.GetComponent<Text>(restart_Btn, "Title_Text").text = Localization.GetString("031000033");

        nowStage_Text.text = Localization.GetString("031000001", MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor);
        startTip_Text.text = Localization.GetString("031000030", MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_last_fight_count);

        ruleTitle_Text.text = Localization.GetString("031000002");
        // role_type decides how role_value1 is formatted. Char_White casts it to a CharacterTalent
        // enum name, Char_Special and Char_Orange resolve it to a character name, and any other
        // type passes it unchanged.
        switch (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).role_type)
        {
            case (int)ENUM.RoleType.Char_White:
                rule_Text.text = Localization.GetString(
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).role_info,
                    ((ENUM.CharacterTalent)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).role_value1).ToString(),
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).role_value2
                );
                break;
            case (int)ENUM.RoleType.Char_Special:
            case (int)ENUM.RoleType.Char_Orange:
                rule_Text.text = Localization.GetString(
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).role_info,
                    MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).role_value1),
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).role_value2
                );
                break;
            default:
                rule_Text.text = Localization.GetString(
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).role_info,
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).role_value1,
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).role_value2
                );
                break;
        }
        passTitle_Text.text = Localization.GetString("031000003");
        // CHAR_LV conditions use condition_info with no argument; every other type passes
        // condition_value as the format argument.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).condition_type == (int)ENUM.CaveConditionType.CHAR_LV)
            pass_Text.text = Localization.GetString(
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).condition_info
                );
        else
            pass_Text.text = Localization.GetString(
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).condition_info,
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().cave_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString()).condition_value
                );
        resetTime_Text.text = Localization.GetString("031000009", MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_last_reset_count);
    }

    /// <summary>
    /// Refetches the full cave state, so floor, enemies and counts are all redrawn, then closes the
    /// confirm message that led here.
    /// </summary>
    void OnCaveReset(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Cave_Current(OnCaveCurrent);
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        }
    }

    /// <summary>
    /// Updates the cached count locally instead of refetching: one more free reset is added, its
    /// text is redrawn and the restart label switches to the free-reset wording. Example: 0 becomes
    /// 1, so the next click takes the free-reset branch.
    /// </summary>
    void OnBuyResetCount(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_last_reset_count += 1;
            resetTime_Text.text = Localization.GetString("031000009", MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_last_reset_count);
            Utility.GetComponent<Text>(restart_Btn, "Title_Text").text = Localization.GetString("010000056");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        }
    }

    void OnCaveSweep(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            // The result pop opens only on success; a failed sweep leaves the panel unchanged.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.CaveSweepResult);
        }
    }

    /// <summary>
    /// Rounds max_floor down to a multiple of 5 and subtracts 5, and sweeping is allowed while the
    /// current floor is at or below that. Example: max_floor 23 gives 23 - 3 - 5 = 15, so floor 15
    /// passes and 16 fails; max_floor 10 gives 5.
    /// </summary>
    bool CheckSweepFloor(int nowFloor)
    {
        if ((MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().max_floor - (MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().max_floor % 5) - 5) >= nowFloor)
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Builds the stage id from today's floor padded to three digits, for example floor 7 gives
    /// cave_007. It records that id as the stage and last entered stage, sets the Cave panel as the
    /// scene action and stores the floor, all before loading Gameplay.
    /// </summary>
    void OnFightStart(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<DataManager>.Instance.SetStageID("cave_" + MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString("000"));
            MonoBehaviourSingleton<DataManager>.Instance.SetLastEnteredStageInfo("cave_" + MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor.ToString("000"), ENUM.StageType.Cave);
            MonoBehaviourSingleton<GameManager>.Instance.SetSceneAction(null, ENUM.GamePanelType.Cave);
            MonoBehaviourSingleton<DataManager>.Instance.SetCaveFloor(MonoBehaviourSingleton<GameAPI>.Instance.GetCave_Current().today_floor);
            StartCoroutine(LoadScene());
        }
    }
    /// <summary>
    /// Polls the async load each frame until it is done; nothing runs after completion, and the
    /// coroutine belongs to this component.
    /// </summary>
    IEnumerator LoadScene()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Gameplay");

        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Refetches the cave state on success, which redraws the whole panel through OnCaveCurrent the
    /// same way a reset does.
    /// </summary>
    void OnFightEnd(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Cave_Current(OnCaveCurrent);
        }
    }
    #endregion
}
