/*
 * Shows the detail popup for one guardian. It displays the current level, the skill icon and name,
 * a description that scales with level, four stat rows, the stat gained at the next level, and the
 * gold and material cost of that level. SetInfo stores the ID and the player record; In fills the
 * UI and hides the portrait, and OnIn loads the name image and Spine skeleton and fades them in.
 * Level-up asks the server for one level, then deducts costs locally, raises the shared level and
 * redraws this popup and the main guardian panel. One-key level-up simulates repeated levels
 * against current resources and opens a confirmation popup.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using ENUM;
using ElneRo;
using DG.Tweening;
using Spine.Unity;

/// <summary>
/// 守護神屬性
/// </summary>
public class Popup_Guardian : GamePanel
{
    public Text level_Text;

    public Text skillName_Text;
    public Image skill_Image;
    public Text descrption_Text;

    public Text total_Text;
    public Text next_Text;
    public Text levelUp_Text;

    public Text nextStat_Text;
    public Image nextStat_Image;

    public Text materialTitle_Text;
    public Text[] max_Texts;

    public GameObject stat_Obj;
    public GameObject levelUp_Obj;
    public GameObject close_Obj;
    public GameObject nextNormal_Obj;
    public GameObject nextMax_Obj;
    public GameObject costNormal_Obj;
    public GameObject costMax_Obj;

    // 立繪專用物件
    public Text name_Text;
    public RawImage name_RawImage;
    public SkeletonGraphic guardian_Skeleton;
    public Item_OneSlot2[] item_OneSlots;

    /// <summary>
    /// Pool key under which the stat rows are spawned and despawned. m_StatObjList tracks the rows
    /// currently out of the pool, so UpdateInfo and Reset can return exactly those.
    /// </summary>
    private const string OBJ_NAME = "Popup_Guardian_Stat_Obj";
    private List<GameObject> m_StatObjList = new List<GameObject>();

    /// <summary>
    /// Player record passed in through SetInfo. OnPlayer_Guardian_Lv_Up increments its guardian_lv
    /// in place, so every holder of this same object sees the new level.
    /// </summary>
    private APIClass.Player_Guardian.Guardian_Data m_Data;
    private string m_ID = string.Empty;
    /// <summary>
    /// The starting value is replaced by guardian_level_max from the game settings on every
    /// UpdateInfo, before any comparison uses it.
    /// </summary>
    private int MAXLV = 95;

    public ParticleSystem mParticle;

    /// <summary>
    /// Kept so that SpineAnimation can kill the previous blink timer before it schedules the next
    /// one.
    /// </summary>
    private Sequence m_Sequence;

    public GameObject oneKeyLvUpBtnObj;
    public Text oneKeyLvUpBtnText;

    private const int MAX_COST_ITEM_COUNT = 4;

    /// <summary>
    /// Expects data[0] to be the guardian ID, read with LoadString and defaulting to empty, and
    /// data[1] to be its Guardian_Data. This must run before In, because UpdateInfo and SetSpine
    /// read both.
    /// </summary>
    public override void SetInfo(params object[] data)
    {
        m_ID = Utility.LoadString(data[0], string.Empty);
        m_Data = (APIClass.Player_Guardian.Guardian_Data)data[1];
    }

    public override void In()
    {
        Localize();
        UpdateInfo();
        // Name and skeleton start fully transparent, so nothing shows until ShowSpine fades them
        // in after the asset has loaded.
        name_Text.color = new Color(1, 1, 1, 0);
        name_RawImage.color = new Color(1, 1, 1, 0);
        guardian_Skeleton.color = new Color(0, 0, 0, 0);


        base.In();
    }

    protected override void OnIn()
    {
        // Runs once the panel has entered and starts the asynchronous portrait load.
        SetSpine();
    }

    protected override void OnOut()
    {
        // Returns the pooled stat rows and drops the portrait assets when the panel leaves.
        Reset();
    }

    private void Start()
    {
        // All three buttons share OnClick, which tells them apart by comparing the clicked object.
        EventListener.Get(this.close_Obj).onClick = OnClick;
        EventListener.Get(this.levelUp_Obj).onClick = OnClick;
        EventListener.Get(this.oneKeyLvUpBtnObj).onClick = OnClick;
    }

    private void Localize()
    {
        this.total_Text.text = Localization.GetString("038000007");
        this.next_Text.text = Localization.GetString("038000008");
        this.levelUp_Text.text = Localization.GetString("038000001");
        this.materialTitle_Text.text = Localization.GetString("038000009");
        this.oneKeyLvUpBtnText.text = Localization.GetString("038000047");

        foreach (var text in this.max_Texts)
        {
            text.text = Localization.GetString("038000011");
        }
    }

    private void UpdateInfo()
    {
        int GuardianLv = m_Data.guardian_lv;
        int NextGuardianLv = GuardianLv + 1;
        MAXLV = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.guardian_level_max;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_StatObjList);
        var masterData = MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Data(m_ID);

        this.level_Text.text = Localization.GetString("038000006") + GuardianLv.ToString();

        // 守護神技能
        string skillName = Utility.LoadString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().skill_data.GetData(masterData.guardian_skill_id).name, string.Empty);

        skill_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite((string)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().skill_data.GetData(masterData.guardian_skill_id).skill_icon);
        skillName_Text.text = Localization.GetString(skillName);

        APIClass.Master_Data_Char.Skill_Data skillData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().skill_data.GetData(masterData.guardian_skill_id);

        int[] desc_Type_1 = new int[skillData.skill_desc_type_1.Length];
        int[] effect_id_1 = new int[skillData.skill_desc_effectid_1.Length];
        string[] effect_1 = new string[skillData.skill_desc_type_1.Length];

        // Each description placeholder is worked out by SwitchValue from a type and effect-id pair
        // at the current level. The resulting strings are passed to Localization.GetString as
        // format arguments.
        for (int i = 0; i < skillData.skill_desc_effectid_1.Length; i++)
        {
            effect_1[i] = SwitchValue(skillData.skill_desc_type_1[i], skillData.skill_desc_effectid_1[i]);
        }

        string description = Localization.GetString(skillData.description_1.ToString(), effect_1) + "\n";

        // A second description paragraph is added only when the skill defines skill_desc_type_2.
        if (skillData.skill_desc_type_2 != null)
        {
            int[] desc_Type_2 = new int[skillData.skill_desc_type_2.Length];
            int[] effect_id_2 = new int[skillData.skill_desc_effectid_2.Length];
            string[] effect_2 = new string[skillData.skill_desc_type_2.Length];

            for (int i = 0; i < skillData.skill_desc_effectid_2.Length; i++)
            {
                effect_2[i] = SwitchValue(skillData.skill_desc_type_2[i], skillData.skill_desc_effectid_2[i]);
            }

            description += Localization.GetString(skillData.description_2.ToString(), effect_2);

        }

        this.descrption_Text.text = description;

        // 固定屬性
        for (int i = 1; i <= 4; ++i)
        {
            // One row is made for each master field prop_1 to prop_4, read by name. Each row shows
            // the guardian's current total for that stat from GetGuardianStat, with an icon whose
            // sprite name ends in the numeric stat type.
            var obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(OBJ_NAME, this.stat_Obj, m_StatObjList);
            var statText = Utility.GetComponent<Text>(obj, "Stat_Text");
            var statImage = Utility.GetComponent<Image>(obj, "Icon/Icon_Image");
            var statType = (StatType)Utility.GetValue<int>(masterData, "prop_" + i);
            statText.text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)statType) + " +" + MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)statType, MonoBehaviourSingleton<DataManager>.Instance.GetGuardianStat(m_ID, statType));
            statImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + (int)statType);
            obj.SetActive(true);
        }

        // At the maximum level, NextGuardianLv exceeds MAXLV, so the cost list is hidden and the
        // max-level notice is shown instead.
        costNormal_Obj.SetActive(NextGuardianLv <= MAXLV);
        Utility.GetComponent<Text>(costMax_Obj, "Max_Text").text = Localization.GetString("038000059");
        costMax_Obj.SetActive(NextGuardianLv > MAXLV);

        nextNormal_Obj.SetActive(NextGuardianLv <= MAXLV);

        Utility.GetComponent<Text>(nextMax_Obj, "Max_Text").text = Localization.GetString("038000059");
        nextMax_Obj.SetActive(NextGuardianLv >= MAXLV);

        if (NextGuardianLv <= MAXLV)
        {
            // The stat gained cycles through the four props by level modulo 4, with multiples of 4
            // mapping to 4. For example, next level 6 gives 6 % 4 = 2, so prop_2; next level 8
            // gives 0, which maps to prop_4.
            int nextLv = NextGuardianLv % 4 == 0 ? 4 : NextGuardianLv % 4;
            StatType nextType = (StatType)Utility.GetValue<int>(masterData, "prop_" + nextLv);

            // Stat types above 5 are read from the level table as floats and formatted through
            // GetValueString. Types up to 5 are read as ints and appended as they are.
            if ((int)nextType > 5)
            {
                this.nextStat_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)nextType) + " +" + MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)nextType, Utility.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat>(MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(NextGuardianLv), nextType.ToString()));
            }
            else
            {
                this.nextStat_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)nextType) + " +" + Utility.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(NextGuardianLv), nextType.ToString());
            }

            nextStat_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + (int)nextType);

            // Every slot is hidden first, so material slots whose cost is zero stay hidden below.
            for (int i = 0; i < item_OneSlots.Length; i++)
            {
                item_OneSlots[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < item_OneSlots.Length; i++)
            {
                if (i == 0)
                {
                    // Slot 0 always shows gold: currency ID "1" with the next level's cost_gold.
                    int cost = (int)MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(NextGuardianLv).cost_gold;

                    item_OneSlots[i].SetInfo(1.ToString(), cost, ItemOneSlotType.Currency);
                    item_OneSlots[i].gameObject.SetActive(true);
                }
                else
                {
                    // Slot i (from 1) maps to item glv_improver_i and to the level-table field
                    // material_i. It shows the owned count against the cost. The number of slots
                    // comes from the item_OneSlots array length.
                    string itemID = "glv_improver_" + i;
                    int cost = Utility.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(NextGuardianLv), "material_" + i);
                    int playerHasCount = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(itemID);

                    if (cost != 0)
                    {
                        item_OneSlots[i].gameObject.SetActive(true);
                        item_OneSlots[i].SetInfo(itemID, playerHasCount, cost).EnableLongPressShowItemDetail();
                    }
                }
            }

        }
        // The button is only greyed out when GuardianCanLevel is false. Clicks still arrive, and
        // OnClick checks the condition again.
        Color levelUpTextColor = MonoBehaviourSingleton<DataManager>.Instance.GuardianCanLevel(m_ID) ? Color.white : Color.grey;
        Utility.SetColor(levelUp_Obj.transform, levelUpTextColor);
    }

    /// <summary>
    /// Gives one description value at the current level: type 0 is a + (lv−1)·b, type 1 is f +
    /// (lv−1)·g, type 2 is c + (lv−1)·e, and type 3 is the skill cooldown cut to an int. Any other
    /// type yields "0". For example, parameter_a 10, parameter_b 2 and level 5 give 10 + 4·2 = 18.
    /// </summary>
    private string SwitchValue(int type, int effectKey)
    {
        APIClass.Master_Data_Char.Effect_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().effect_data.GetData(effectKey.ToString());

        float value = 0;

        switch (type)
        {
            case 0:
                value = data.parameter_a + (Utility.LoadInt(m_Data.guardian_lv) - 1) * data.parameter_b;
                break;
            case 1:
                value = data.parameter_f + (Utility.LoadInt(m_Data.guardian_lv) - 1) * data.parameter_g;
                break;
            case 2:
                value = data.parameter_c + (Utility.LoadInt(m_Data.guardian_lv) - 1) * data.parameter_e;
                break;
            case 3:
                value = (int)data.skill_cd;
                break;
        }

        return value.ToString();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void Reset()
    {
        // Clears the texture and skeleton asset, so the next open starts blank until SetSpine
        // loads new ones.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(OBJ_NAME, m_StatObjList);
        name_RawImage.texture = null;
        guardian_Skeleton.color = new Color(0, 0, 0, 0);
        guardian_Skeleton.skeletonDataAsset = null;
    }

    /// <summary>
    /// Mirrors the level cost locally after the server succeeds. It reads the costs for guardian_lv
    /// + 1, so it must run before the level is incremented. Gold comes off user_data, and items are
    /// deducted for each slot index after 0.
    /// </summary>
    private void DeductMaterial()
    {
        for (int i = 0; i < item_OneSlots.Length; i++)
        {
            if (i == 0)
            {
                int cost = (int)MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(m_Data.guardian_lv + 1).cost_gold;
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold -= cost;
            }
            else
            {
                string itemID = "glv_improver_" + i;
                int cost = Utility.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(m_Data.guardian_lv + 1), "material_" + i);

                MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(itemID, cost);
            }
        }
    }

    /// <summary>
    /// Resets alpha and name text again because the panel may be reopened with another guardian.
    /// </summary>
    private void SetSpine()
    {
        name_Text.color = new Color(1, 1, 1, 0);
        name_RawImage.color = new Color(1, 1, 1, 0);
        guardian_Skeleton.color = new Color(0, 0, 0, 0);

        name_Text.text = string.Empty;

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianName(m_ID, name_RawImage);
        // ShowSpine runs only from the load callback, once the skeleton data asset has been
        // assigned.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianSpine(m_ID, guardian_Skeleton, false, () =>
        {
            ShowSpine();
        });
    }

    private void ShowSpine()
    {
        // Rebuilds the skeleton from the newly assigned data before any animation is set on it.
        guardian_Skeleton.Initialize(true);

        // Idle loops on track 0 and the effect loops on track 2, so both play at the same time.
        guardian_Skeleton.AnimationState.SetAnimation(0, "idle", true);
        guardian_Skeleton.AnimationState.SetAnimation(2, "fx_A", true);

        float alpha = 0;

        var sequence = DOTween.Sequence();

        // Tweens a local alpha from 0 to 1 over 0.25 s; OnUpdate applies it to the name image and
        // the skeleton. The skeleton tint moves from transparent black to white.
        sequence.Append(DOTween.To(() => alpha, x => alpha = x, 1, 0.25f)
        .OnUpdate(() =>
        {
            name_RawImage.color = new Color(1, 1, 1, alpha);
            guardian_Skeleton.color = new Color(1, 1, 1, alpha);
        }));
    }

    /// <summary>
    /// Plays "eye" once on track 1 after a random 2 to 5 seconds, then reschedules itself. Killing
    /// the old sequence first keeps only one timer alive.
    /// </summary>
    private void SpineAnimation()
    {
        if (m_Sequence != null)
        {
            m_Sequence.Kill(false);
        }

        m_Sequence = DOTween.Sequence();

        m_Sequence.AppendInterval(UnityEngine.Random.Range(2f, 5f)).AppendCallback(() =>
        {
            guardian_Skeleton.AnimationState.SetAnimation(1, "eye", false);
            SpineAnimation();
        });
    }

    /// <summary>
    /// Server response for a single level-up; a failed response changes nothing here.
    /// </summary>
    private void OnPlayer_Guardian_Lv_Up(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            DeductMaterial();

            // Comes after DeductMaterial, which needs the old level to look up the cost just paid.
            m_Data.guardian_lv++;

            // Stats are recomputed first, so the main panel and UpdateInfo below read the new
            // values.
            MonoBehaviourSingleton<DataManager>.Instance.SetGuardianStat();

            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guardian_Main>(ENUM.GamePanelType.Guardian, PanelType.Main).RefreshStat();
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guardian_Main>(ENUM.GamePanelType.Guardian, PanelType.Main).RefreshOneSlot();

            this.UpdateInfo();
            this.mParticle.Play();

            // Every owned unit is flagged through ShouldCheckPower after the guardian's stats
            // change.
            foreach (string unitID in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
            {
                MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(unitID);
            }
        }
    }

    private void OnClick(GameObject obj)
    {
        if (obj == levelUp_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // Reads the level from GameAPI's guardian data rather than from m_Data.
            int GuardianLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(m_ID).guardian_lv;
            int GuardianMaxLv = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.guardian_level_max;

            // Checks run in order: maximum level gives one toast, GuardianCanLevel sends the
            // request, and anything else shows the 015000062 toast.
            if (GuardianLv + 1 > GuardianMaxLv)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("038000059"), 1);
            }

            else if (MonoBehaviourSingleton<DataManager>.Instance.GuardianCanLevel(m_ID))
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Guardian_Lv_Up(Utility.LoadInt(m_ID), OnPlayer_Guardian_Lv_Up, true);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000062"), 1);
            }
        }
        else if (obj == close_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.Guardian);
        }
        else if (obj == oneKeyLvUpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            OneKeyLvUp();
        }
    }

    /// <summary>
    /// Works out how many levels the current gold and materials can pay for, without spending
    /// anything.
    /// </summary>
    private void OneKeyLvUp()
    {
        // 檢查現有道具(金錢、強化素材)可以提升到多少等級
        int guardianCurrentLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(m_ID).guardian_lv;
        int guardianMaxLv = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.guardian_level_max;
        // Index 0 is gold and indices 1 to 3 are glv_improver_1 to glv_improver_3 in all three
        // arrays.
        int[] currentPlayerCostItemArray = new int[4];
        int[] totalCostArray = new int[4];
        int[] tempCheckLvUpCostArray = new int[4];
        bool canKeepLvUp = true;

        if (guardianCurrentLv >= guardianMaxLv)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("038000059"), 1f);
            return;
        }

        // 找出玩家現有道具
        currentPlayerCostItemArray[0] = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold;
        for (int i = 1; i < 4; i++)
        {
            currentPlayerCostItemArray[i] = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("glv_improver_" + i);
        }

        // 迴圈檢查玩家現有道具可以升到幾等
        while (guardianCurrentLv < guardianMaxLv && canKeepLvUp)
        {
            // Reads the level-table row keyed by the next level as a string.
            APIClass.Master_Data_Seldom.Guardian_Lv_Data master_Data_Seldom_Guardian_Lv_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().guardian_lv_data.GetData((guardianCurrentLv + 1).ToString());

            // 準備好升等所需要 Cost 的道具 List
            tempCheckLvUpCostArray[0] = (int)master_Data_Seldom_Guardian_Lv_Data.cost_gold;
            for (int i = 1; i < 4; i++)
            {
                tempCheckLvUpCostArray[i] = (int)Utility.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(master_Data_Seldom_Guardian_Lv_Data, "material_" + i);
            }

            // 檢查若現有道具足夠升等，記錄訊息
            canKeepLvUp = true;
            for (int i = 0; i < 4; i++)
            {
                // A level counts only when every cost is covered, and the first shortfall ends the
                // loop. For example, with 1000 gold and gold costs of 400, 500 and 300, two levels
                // fit with 100 left, and the third fails; the gold total is then 900.
                if (currentPlayerCostItemArray[i] < tempCheckLvUpCostArray[i])
                {
                    canKeepLvUp = false;
                    break;
                }
            }

            if (canKeepLvUp)
            {
                for (int i = 0; i < 4; i++)
                {
                    currentPlayerCostItemArray[i] -= tempCheckLvUpCostArray[i];
                    totalCostArray[i] += tempCheckLvUpCostArray[i];
                }
                guardianCurrentLv++;
            }
        }

        // Opens the confirmation only if at least one level is affordable, closing this popup
        // first. It passes the ID, target level and cost totals in the order the confirmation's
        // SetInfo reads them.
        if (guardianCurrentLv > MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(m_ID).guardian_lv)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Guardian);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.GuardianOneKeyLvUpConfirm, m_ID, guardianCurrentLv, totalCostArray);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.GuardianOneKeyLvUpConfirm);
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000062"), 1);
        }

    }
}
