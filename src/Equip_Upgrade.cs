/*
 * Runs the equipment upgrade panel for one equipment slot of one character. It has an enchant tab
 * that raises level or, at the level cap, quality, and an upgrade tab that raises or lowers star
 * level. SetEquipInfo is the entry point: it stores the EquipInfo, redraws both tabs and hands off
 * to SetEnchantInfo or SetStarUpInfo according to mTabType. Button handlers check costs locally,
 * then call GameAPI. The success callbacks update m_EquipInfo, write the same values into the
 * player's unit_data and redraw. Medal and Seal slots instead eat exp items locally, one per click
 * or repeatedly while a slot is held, and send the eaten counts to the server.
 */
using UnityEngine;
using System.Collections.Generic;
using ElneRo;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// m_EquipInfo is the working copy that every method reads and changes. SyncEquipInfo copies it
/// back into unit_data as the array [level, quality, star, exp]. The direct index writes in the
/// callbacks (0, 1, 2) follow that same order.
/// </summary>
public class Equip_Upgrade : MonoBehaviourExtend
{
    //======================================================================
    //  Enum
    //======================================================================
    #region Enum
    private enum GET_POWER_TYPE
    {
        LVUP,
        LIMITBREAK,
        STARUP
    }
    #endregion
    /// <summary>
    /// Background for the selected tab. The other tab gets HIDETABSPRITENAME, and SetEquipInfo
    /// swaps the two on every redraw.
    /// </summary>
    const string SHOWTABSPRITENAME = "common_tab_horizontal02";     // Tab for Sprite
    const string HIDETABSPRITENAME = "common_tab_horizontal01";     // Tab for Sprite
    public GameObject enchantTab_Obj;
    /// <summary>
    /// Red-dot badges on the enchant and upgrade tabs, driven by entries [0] and [1] of
    /// checkRedPoint.
    /// </summary>
    public GameObject enchanRed_obj;
    public GameObject upgradeTab_Obj;
    public GameObject upgradeRed_obj;
    /// <summary>
    /// Parent of the exp bar and the exp text that RefreshSpecialEquipExpUI fills.
    /// </summary>
    public GameObject expNode;

    //======================================================================
    //  Field
    //======================================================================
    #region Param
    private ENUM.EquipTabType mTabType;

    private CLASS.EquipInfo m_EquipInfo;
    /// <summary>
    /// Master row for the current equipment name. SetStarUpInfo and OnClickStarUp read
    /// rarity_material from it, so it must already be loaded by an earlier SetEquipInfo.
    /// </summary>
    private APIClass.Master_Data_Seldom.Equip_Data m_EquipData;
    /// <summary>
    /// Tables cached by GetMasterRelatedData in Start. LevelUpCost and QualityUpGoldCost fetch
    /// their tables again on each call.
    /// </summary>
    private ElneRo.ApiGenerator.Dict<APIClass.Master_Data_Seldom.Equip_Level_Data> m_EquipLevelData;
    private ElneRo.ApiGenerator.Dict<APIClass.Master_Data_Seldom.Equip_Quality_Data> m_EquipQualityData;
    private ElneRo.ApiGenerator.Dict<APIClass.Master_Data_Seldom.Equip_Rarity_Data> m_EquipRarityData;
    private ElneRo.ApiGenerator.Dict<APIClass.Player_Unit.Unit_Data> m_UnitData;
    private ElneRo.ApiGenerator.Dict<APIClass.Master_Data_Daily.Item_Data> m_ItemData;
    public GameObject NeedCost_obj;
    /// <summary>
    /// Returned to the pool under STAR_OBJ_NAME at the start of every SetEquipInfo.
    /// </summary>
    private List<GameObject> m_StarObjList = new List<GameObject>();
    private readonly string STAR_OBJ_NAME = "Equip_Upgrade_TopStar";
    /// <summary>
    /// Prefixes for the TextPic cost labels. COIN_NAME goes before gold amounts.
    /// HONOR_GOLD_SPRITE_NAME goes before honor amounts and is also the name given to the honor
    /// currency slot.
    /// </summary>
    private readonly string COIN_NAME = "[gold]";
    private readonly string HONOR_GOLD_SPRITE_NAME = "[honor_gold]";
    private readonly string HONOR_SILVER_SPRITE_NAME = "[honor_silver]";
    /// <summary>
    /// Exp item names are built as TOKEN or SEAL + EXP + index. Index 1 gives "token_exp_01" and
    /// index 4 gives "seal_exp_04", the same literal names that checkRedPoint queries. RARITY_STONE
    /// is the star-up stone item.
    /// </summary>
    private readonly string TOKEN = "token";
    private readonly string SEAL = "seal";
    private readonly string EXP = "_exp_0";
    private readonly string RARITY_STONE = "rarity_stone";

    /// <summary>
    /// Long-press state. press_time grows while isPressing is set. Each time it passes
    /// press_startTime, one item is eaten and the threshold drops by speedTime.
    /// </summary>
    private float press_time = 0;
    private bool isPressing = false;
    private string onPressMaterialName;
    private float press_startTime = 1f;
    private float speedTime = 0.15f;
    /// <summary>
    /// Counts of items eaten during the current long press, keyed by item name. The whole
    /// dictionary is sent in one request and cleared when the press ends.
    /// </summary>
    private Dictionary<string, int> tempLoopEatMaterialDict = new Dictionary<string, int>();
    /// <summary>
    /// Pooled slot objects for the four exp items and for the limit-break materials. Each list is
    /// despawned before it is rebuilt.
    /// </summary>
    private List<GameObject> specialitemlist = new List<GameObject>();
    private List<GameObject> levelbreakitemlist = new List<GameObject>();
    #endregion

    //======================================================================
    //  UI Component
    //======================================================================
    #region Enhance Detail
    public GameObject enhance_Obj;
    /// <summary>
    /// In the enchant tab, exactly one of the normal, special and limit-break bodies is shown.
    /// starUp_Obj is the body of the upgrade tab.
    /// </summary>
    public GameObject enhanceNormal_Obj;
    public GameObject enhanceSpecial_Obj;
    public GameObject enhanceLimitBreak_Obj;
    public GameObject starUp_Obj;

    public EquipControl enhanceEquipControl;
    public Text enhanceEquipName_Text;
    public GameObject enhanceEquipLv_Obj;
    public GameObject enhanceEquipEffect_Obj;

    public EquipControl starUpBeforeEquipControl;
    public EquipControl starUpAfterEquipControl;

    public GameObject enhance_Btn;
    public GameObject oneKeyEnhance_Btn;
    public GameObject enhanceCost_Obj;
    public GameObject enhanceSpecialItem;
    /// <summary>
    /// Pool keys for the two kinds of spawned slot, each paired with its own list in SpawnInList
    /// and DespawnList.
    /// </summary>
    public const string SPECIALITEM = "enhanceSpecialItem";

    public GameObject levelBreak_Btn;
    public GameObject enhanceLevelBreakItem;
    public const string LEVELBREAK = "enhanceLevelBreakItem";
    public GameObject levelbreakCost_Obj;

    public GameObject starUpEffectBefore_Obj;
    public GameObject starUpEffectAfter_Obj;
    public GameObject starUpItem1;
    public GameObject starUpItem2;
    public GameObject starUp_Btn;
    public GameObject starDown_Btn;
    public GameObject notMaxRarity_Obj;
    public GameObject MaxRarity_Obj;

    public Text starUpbeforeName;
    public Text starUpafterName;

    public Text topTip_Text, maxRarity_Text;

    /// <summary>
    /// levleUpN_Particle plays once per level gained and on a normal level up. eatExp_Particle
    /// plays on every EatMaterialExp call.
    /// </summary>
    public ParticleSystem levleUpN_Particle, eatExp_Particle;
    #endregion

    /// <summary>
    /// Slot type for which the four exp slots were last spawned. While it matches, SetEnchantInfo
    /// only refreshes their counts instead of respawning them. It starts at the enum's default
    /// value.
    /// </summary>
    private ENUM.EquipType tempType;
    /// <summary>
    /// Slot under the current long press. SpecialEquipStrengthenLoop passes it back to
    /// OnPressedSpecial to end the press when the level cap is reached.
    /// </summary>
    private GameObject pressbtn;

    /// <summary>
    /// Exposes the EquipInfo this panel is currently working on.
    /// </summary>
    public CLASS.EquipInfo UpgradeEquip()
    {
        return m_EquipInfo;
    }

    /// <summary>
    /// Loads the master tables before any handler can run, then wires the buttons and sets the
    /// localized labels. Nothing is drawn for an equipment slot until SetEquipInfo is called.
    /// </summary>
    void Start()
    {
        GetMasterRelatedData();

        RegisterButtonEvent();

        topTip_Text.text = Localization.GetString("036000079");
        maxRarity_Text.text = Localization.GetString("015000036");
        Utility.GetComponent<Text>(enchantTab_Obj, "Tab_Text").text = Localization.GetString("036000081");
        Utility.GetComponent<Text>(upgradeTab_Obj, "Tab_Text").text = Localization.GetString("036000080");
        Utility.GetComponent<Text>(oneKeyEnhance_Btn, "Text").text = Localization.GetString("036000082");
        Utility.GetComponent<Text>(enhance_Btn, "Text").text = Localization.GetString("036000081");
        Utility.GetComponent<Text>(levelBreak_Btn, "Text").text = Localization.GetString("036000049");
        Utility.GetComponent<Text>(starUp_Btn, "Text").text = Localization.GetString("036000080");
        Utility.GetComponent<Text>(starDown_Btn, "Text").text = Localization.GetString("036000088");
    }
    /// <summary>
    /// Clears both tab backgrounds; SetEquipInfo assigns them again. Unity also calls a method
    /// named Reset in the editor when the component is added or reset.
    /// </summary>
    public void Reset()
    {
        Utility.GetComponent<Image>(enchantTab_Obj, "TabBg_Image").sprite = null;
        Utility.GetComponent<Image>(upgradeTab_Obj, "TabBg_Image").sprite = null;
    }
    /// <summary>
    /// Runs every frame so the long-press timer can trigger item eating while a slot is held.
    /// </summary>
    void Update()
    {
        ProcessLongPressMaterial();
    }

    /// <summary>
    /// 註冊所有按鈕事件
    /// </summary>
    void RegisterButtonEvent()
    {
        // Both tabs share OnClicked, the three enchant buttons share OnClickFunction, and the two
        // star buttons share OnClickStarUp. Each handler tells its buttons apart by comparing
        // object references.
        EventListener.Get(enchantTab_Obj).onClick = OnClicked;
        EventListener.Get(upgradeTab_Obj).onClick = OnClicked;
        EventListener.Get(enhance_Btn).onClick = OnClickFunction;
        EventListener.Get(oneKeyEnhance_Btn).onClick = OnClickFunction;
        EventListener.Get(levelBreak_Btn).onClick = OnClickFunction;
        EventListener.Get(starUp_Btn).onClick = OnClickStarUp;
        EventListener.Get(starDown_Btn).onClick = OnClickStarUp;
    }
    /// <summary>
    /// 拿取相關內容
    /// </summary>
    void GetMasterRelatedData()
    {
        // Caches references to the master and player tables. QualityUpGoldCost calls this method
        // again on every use, so these fields are reassigned from GameAPI each time.
        m_EquipLevelData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_level_data;
        m_EquipQualityData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_quality_data;
        m_EquipRarityData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_rarity_data;
        m_ItemData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data;
        m_UnitData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data;
    }

    /// <summary>
    /// 長按特戒經驗道具
    /// </summary>
    void ProcessLongPressMaterial()
    {
        // Worked timing: the first item goes after more than 1 s held. The threshold then falls to
        // 0.85, 0.70, 0.55, 0.40 and 0.25, and finally to about 0.10, where it stops because it is
        // no longer above speedTime. The rate settles near one item per 0.1 s, and never more than
        // one per frame.
        if (isPressing)
        {
            press_time += Time.deltaTime;
        }

        if (press_time > press_startTime)
        {
            // Resetting to 0 rather than subtracting the threshold drops any overshoot from a long
            // frame.
            press_time = 0;
            if (press_startTime > speedTime)
            { press_startTime -= speedTime; }
            SpecialEquipStrengthenLoop();
        }
    }
    /// <summary>
    /// One tick of a long press. It eats a single item locally, adds it to the batch in
    /// tempLoopEatMaterialDict and redraws; the server is told nothing until the press ends. It
    /// does nothing at the level cap or once the held item has run out.
    /// </summary>
    void SpecialEquipStrengthenLoop()
    {
        if (!IsMaxLevel())
        {
            if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(onPressMaterialName) > 0)
            {
                if (tempLoopEatMaterialDict.ContainsKey(onPressMaterialName))
                {
                    // EatMaterialExp returns how many items were eaten (0 or 1 here). The batch
                    // stores that item count, not the exp gained.
                    tempLoopEatMaterialDict[onPressMaterialName] += EatMaterialExp(onPressMaterialName, 1);
                }
                else
                {
                    tempLoopEatMaterialDict.Add(onPressMaterialName, EatMaterialExp(onPressMaterialName, 1));
                }

                var expName = string.Empty;
                // update to UI
                if (m_EquipInfo.type == ENUM.EquipType.Medal)
                {
                    expName = TOKEN + EXP;
                }
                else
                {
                    expName = SEAL + EXP;
                }

                // Update ITEM ONE SLOT UI
                for (int i = 0; i < specialitemlist.Count; i++)
                {
                    // All four slots are refreshed because the held item's count has just dropped.
                    specialitemlist[i].GetComponent<Item_OneSlot2>().UpdateCountText(MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(expName + (i + 1)), true);
                }

                RefreshSpecialEquipExpUI();
                // Full redraw so the level text and the effect preview follow any level gained.
                SetEquipInfo(m_EquipInfo);

                // Reaching the cap ends the press as if it were released, which sends the batch.
                if (IsMaxLevel())
                    OnPressedSpecial(pressbtn, false);
            }
        }
    }
#region Special
    /// <summary>
    /// The bar fill is stored exp divided by LevelUpCost(), the amount the next level needs; 60 of
    /// 120 fills half. This runs for every slot type from SetEquipInfo. Because the division is
    /// float, a cost of 0 gives a non-finite fill rather than an exception.
    /// </summary>
    void RefreshSpecialEquipExpUI()
    {
        Utility.GetComponent<Image>(expNode, "ExpBar_Sprite").fillAmount = (float)m_EquipInfo.exp / (float)LevelUpCost();
        Utility.GetComponent<Text>(expNode, "ExpValue_Text").text = m_EquipInfo.exp + "/" + LevelUpCost();
    }
    #endregion
    void resetRed()
    {
        enchanRed_obj.SetActive(false);
        upgradeRed_obj.SetActive(false);
    }

    void setRed()
    {
        // The badges cover the whole character: checkRedPoint scans all six slots of
        // m_EquipInfo.charID, not only the slot shown.
        var rple = checkRedPoint(m_EquipInfo.charID);

        enchanRed_obj.SetActive(rple[0]);
        upgradeRed_obj.SetActive(rple[1]);

    }

    /// <summary>
    /// 設定此格裝備的相關資訊
    /// </summary>
    public void SetEquipInfo(CLASS.EquipInfo info)
    {
        // Badges are cleared first and set again only after m_EquipInfo is replaced, because
        // setRed reads the new charID.
        resetRed();

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAR_OBJ_NAME, m_StarObjList);

        m_EquipInfo = info;

        setRed();
        // Reloaded on every call so the upgrade tab and the star buttons read the row for the
        // current name.
        m_EquipData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(m_EquipInfo.name);

        // The tab type picks which body is visible. Both bodies are toggled, so switching tabs
        // hides the other one.
        enhance_Obj.SetActive(mTabType == ENUM.EquipTabType.Enchant);
        starUp_Obj.SetActive(mTabType == ENUM.EquipTabType.Upgrade);

        RefreshSpecialEquipExpUI();   // Update Special Equip's exp UI (for Medel or Seal)

        switch (mTabType)
        {
            case ENUM.EquipTabType.Enchant:
                // Sibling index 2 puts the selected tab after the other in the hierarchy, so UGUI
                // draws it on top.
                enchantTab_Obj.transform.SetSiblingIndex(2);
                upgradeTab_Obj.transform.SetSiblingIndex(0);
                Utility.GetComponent<Image>(enchantTab_Obj, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(SHOWTABSPRITENAME);
                Utility.GetComponent<Image>(upgradeTab_Obj, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(HIDETABSPRITENAME);
                break;
            case ENUM.EquipTabType.Upgrade:
                enchantTab_Obj.transform.SetSiblingIndex(0);
                upgradeTab_Obj.transform.SetSiblingIndex(2);
                Utility.GetComponent<Image>(enchantTab_Obj, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(HIDETABSPRITENAME);
                Utility.GetComponent<Image>(upgradeTab_Obj, "TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(SHOWTABSPRITENAME);
                break;
        }

        // Any tab type other than Enchant falls through to the upgrade tab.
        switch (mTabType)
        {
            case ENUM.EquipTabType.Enchant:
                SetEnchantInfo();
                break;
            default:
                SetStarUpInfo();
                break;
        }
    }
    /// <summary>
    /// 設定裝備 強化 相關資料
    /// </summary>
    void SetEnchantInfo()
    {
        enhanceEquipControl.SetEquip(m_EquipInfo);
        // The quality tag is appended only when Utility.StringCheck accepts it. The name text is
        // tinted with the quality's color from the same display row.
        enhanceEquipName_Text.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(m_EquipInfo.name).name)
                                      + (Utility.StringCheck(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(m_EquipInfo.quality_level.ToString()).quality_tag) ? MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(m_EquipInfo.quality_level.ToString()).quality_tag : string.Empty);
        enhanceEquipName_Text.color = Utility.HexToColor(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(m_EquipInfo.quality_level.ToString()).color);

        Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevelTitle_Text").text = Localization.GetString("036000083");
        // Shown as current level over GetEquipLevelLimit, for example "12 / 20" at quality 3.
        Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").text = m_EquipInfo.level.ToString() + " / " + GetEquipLevelLimit().ToString();

        // The stat id comes from GetEquipId (base or awakened, by star level), not from
        // m_EquipInfo.name, which is used for the title.
        string equipId = GetEquipId();
        Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectTitle_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipId).value_type);

        // Check Limit Break 
        enhanceLimitBreak_Obj.SetActive(false);
        // All three bodies are hidden first, so the branch below shows exactly one.
        enhanceNormal_Obj.SetActive(false);
        enhanceSpecial_Obj.SetActive(false);
        // At the level cap the panel previews a limit break: stats at quality and quality + 1, at
        // the same level. Below the cap it previews stats at level and level + 1.
        if (m_EquipInfo.level >= GetEquipLevelLimit())
        {
            // Limit Break
            enhanceLimitBreak_Obj.SetActive(true);
            // Types before Medal use StatValue floored to an integer; Medal and later use
            // MSStatValue unchanged. This split relies on Medal and Seal coming after the four
            // normal types in ENUM.EquipType.
            if ((int)m_EquipInfo.type < (int)ENUM.EquipType.Medal)
            {
                Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectBefore_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<DataManager>.Instance.GetEquipData(equipId).value_type, Mathf.FloorToInt(MonoBehaviourSingleton<EquipStatManager>.Instance.StatValue(equipId, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level)), false);
                Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectAfter_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<DataManager>.Instance.GetEquipData(equipId).value_type, Mathf.FloorToInt(MonoBehaviourSingleton<EquipStatManager>.Instance.StatValue(equipId, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level + 1)), false);
            }
            else
            {
                Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectBefore_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<DataManager>.Instance.GetEquipData(equipId).value_type, MonoBehaviourSingleton<EquipStatManager>.Instance.MSStatValue(equipId, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level), false);
                Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectAfter_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<DataManager>.Instance.GetEquipData(equipId).value_type, MonoBehaviourSingleton<EquipStatManager>.Instance.MSStatValue(equipId, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level + 1), false);
            }

            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LEVELBREAK, levelbreakitemlist);     // Initialize

            // One slot per material of the next quality row, showing owned against required.
            // Clicking a slot opens that item's get-way popup through OnClickMaterial.
            foreach (string item in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_quality_data.GetData((m_EquipInfo.quality_level + 1).ToString()).materials.Keys)
            {
                var obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(LEVELBREAK, enhanceLevelBreakItem, levelbreakitemlist);
                obj.name = item;
                obj.GetComponent<Item_OneSlot2>().SetInfo(item, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(item), MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_quality_data.GetData((m_EquipInfo.quality_level + 1).ToString()).materials[item]);
                EventListener.Get(obj).onClick = OnClickMaterial;
                obj.SetActive(true);
            }
            // Medal and Seal also need honor gold, shown as an extra currency slot. Both cases
            // read the honor_gold column through QualityUpGoldCost.
            switch (m_EquipInfo.type)
            {
                case ENUM.EquipType.Medal:
                    var medalgold = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(LEVELBREAK, enhanceLevelBreakItem, levelbreakitemlist);
                    medalgold.name = HONOR_GOLD_SPRITE_NAME;
                    medalgold.GetComponent<Item_OneSlot2>().SetInfo(2.ToString(), ENUM.ItemOneSlotType.Currency, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold, QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1, false));
                    EventListener.Get(medalgold).onClick = OnClickMaterial;
                    medalgold.SetActive(true);
                    break;
                case ENUM.EquipType.Seal:
                    var silvergold = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(LEVELBREAK, enhanceLevelBreakItem, levelbreakitemlist);
                    silvergold.name = HONOR_GOLD_SPRITE_NAME;
                    silvergold.GetComponent<Item_OneSlot2>().SetInfo(2.ToString(), ENUM.ItemOneSlotType.Currency, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold, QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1, false));
                    EventListener.Get(silvergold).onClick = OnClickMaterial;
                    silvergold.SetActive(true);
                    break;
            }
            // The gold label is set for every type, including Medal and Seal, from gold_consumpt
            // of the next quality row.
            levelbreakCost_Obj.GetComponent<TextPic>().text = COIN_NAME + " " + QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1).ToString("N0");
        }
        else
        {
            // Normal Equip
            if ((int)m_EquipInfo.type < (int)ENUM.EquipType.Medal)
            {
                Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectBefore_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<DataManager>.Instance.GetEquipData(equipId).value_type, Mathf.FloorToInt(MonoBehaviourSingleton<EquipStatManager>.Instance.StatValue(equipId, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level)), false);
                Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectAfter_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<DataManager>.Instance.GetEquipData(equipId).value_type, Mathf.FloorToInt(MonoBehaviourSingleton<EquipStatManager>.Instance.StatValue(equipId, m_EquipInfo.level + 1, m_EquipInfo.star_level, m_EquipInfo.quality_level)), false);
            }
            else
            {
                Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectBefore_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<DataManager>.Instance.GetEquipData(equipId).value_type, MonoBehaviourSingleton<EquipStatManager>.Instance.MSStatValue(equipId, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level), false);
                Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectAfter_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<DataManager>.Instance.GetEquipData(equipId).value_type, MonoBehaviourSingleton<EquipStatManager>.Instance.MSStatValue(equipId, m_EquipInfo.level + 1, m_EquipInfo.star_level, m_EquipInfo.quality_level), false);
            }
            // Normal equipment shows the gold cost of one level. Medal and Seal show the four
            // exp-item slots instead.
            if (m_EquipInfo.type != ENUM.EquipType.Medal && m_EquipInfo.type != ENUM.EquipType.Seal)
            {
                enhanceNormal_Obj.SetActive(true);
                enhanceCost_Obj.GetComponent<TextPic>().text = COIN_NAME + " " + LevelUpCost();
            }
            else
            {
                enhanceSpecial_Obj.SetActive(true);
                // A change of slot type respawns the slots, because their item names depend on the
                // type. With the same type, only the counts are refreshed.
                if (tempType != m_EquipInfo.type)
                {
                    tempType = m_EquipInfo.type;
                    string expName = string.Empty;
                    // Get TOKEN or SEAL name
                    if (m_EquipInfo.type == ENUM.EquipType.Medal)
                    {
                        expName = TOKEN + EXP;
                    }
                    else
                    {
                        expName = SEAL + EXP;
                    }

                    MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SPECIALITEM, specialitemlist);     // Initialize

                    // 先定義出固定為 4 個道具的 UI
                    for (int i = 0; i < 4; i++)
                    {
                        var specialItemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SPECIALITEM, enhanceSpecialItem, specialitemlist);
                        specialItemObj.GetComponent<Item_OneSlot2>().SetInfo(expName + (i + 1), MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(expName + (i + 1)));
                        // Each slot's GameObject name is its item name. OnClickSpecial and
                        // OnPressedSpecial read the item from that name.
                        specialItemObj.name = expName + (i + 1);
                        // A click eats one item immediately. A press starts or ends the long-press
                        // batch.
                        EventListener.Get(specialItemObj).onClick = OnClickSpecial;
                        EventListener.Get(specialItemObj).onPress = OnPressedSpecial;
                        specialItemObj.SetActive(true);
                    }
                }
                else
                {
                    var expName = string.Empty;
                    // Get TOKEN or SEAL name
                    if (m_EquipInfo.type == ENUM.EquipType.Medal)
                    {
                        expName = TOKEN + EXP;
                    }
                    else
                    {
                        expName = SEAL + EXP;
                    }

                    // Update ITEM ONE SLOT UI
                    for (int i = 0; i < specialitemlist.Count; i++)
                    {
                        specialitemlist[i].GetComponent<Item_OneSlot2>().UpdateCountText(MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(expName + (i + 1)), true);
                    }
                }
            }
        }
    }
    /// <summary>
    /// 取得對應裝備的ID
    /// </summary>
    string GetEquipId()
    {
        // Returns the awakened id once star_level is above 0, and the base id otherwise, both from
        // the character's char_equip_data row. A type not listed leaves the result empty.
        string equipId = string.Empty;
        switch (m_EquipInfo.type)
        {
            case ENUM.EquipType.Weapon:
                if (m_EquipInfo.star_level > 0)
                {
                    equipId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(m_EquipInfo.charID).weapon_awake;
                }
                else
                {
                    equipId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(m_EquipInfo.charID).weapon;
                }
                break;
            case ENUM.EquipType.Cloth:
                if (m_EquipInfo.star_level > 0)
                {
                    equipId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(m_EquipInfo.charID).clothes_awake;
                }
                else
                {
                    equipId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(m_EquipInfo.charID).clothes;
                }
                break;
            case ENUM.EquipType.Artifact_A:
                if (m_EquipInfo.star_level > 0)
                {
                    equipId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(m_EquipInfo.charID).artifact_a_awake;
                }
                else
                {
                    equipId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(m_EquipInfo.charID).artifact_a;
                }
                break;
            case ENUM.EquipType.Artifact_B:
                if (m_EquipInfo.star_level > 0)
                {
                    equipId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(m_EquipInfo.charID).artifact_b_awake;
                }
                else
                {
                    equipId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(m_EquipInfo.charID).artifact_b;
                }
                break;
            case ENUM.EquipType.Medal:
                if (m_EquipInfo.star_level > 0)
                {
                    equipId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(m_EquipInfo.charID).medal_awake;
                }
                else
                {
                    equipId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(m_EquipInfo.charID).medal;
                }
                break;
            case ENUM.EquipType.Seal:
                if (m_EquipInfo.star_level > 0)
                {
                    equipId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(m_EquipInfo.charID).seal_awake;
                }
                else
                {
                    equipId = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(m_EquipInfo.charID).seal;
                }
                break;
        }
        return equipId;
    }
    /// <summary>
    /// 設定裝備 昇華 相關資料
    /// </summary>
    void SetStarUpInfo()
    {
        // Both rarity panels are toggled from IsMaxRarity. The preview below is still built at the
        // cap, where GetRarityUpLevel keeps the after-star equal to the max.
        MaxRarity_Obj.SetActive(IsMaxRarity());
        notMaxRarity_Obj.SetActive(!IsMaxRarity());

        m_EquipData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(m_EquipInfo.name);

        // Two copies that differ only in star level feed the before and after icons. afterEquip
        // uses the clamped next star.
        CLASS.EquipInfo beforeEquip = new CLASS.EquipInfo(m_EquipInfo.charID, m_EquipInfo.type, m_EquipInfo.name, m_EquipInfo.level, m_EquipInfo.quality_level, m_EquipInfo.star_level, m_EquipInfo.exp, m_EquipInfo.pic_name);
        CLASS.EquipInfo afterEquip = new CLASS.EquipInfo(m_EquipInfo.charID, m_EquipInfo.type, m_EquipInfo.name, m_EquipInfo.level, m_EquipInfo.quality_level, GetRarityUpLevel(m_EquipInfo.star_level), m_EquipInfo.exp, m_EquipInfo.pic_name);

        // 星數
        starUpBeforeEquipControl.SetEquip(beforeEquip);
        starUpAfterEquipControl.SetEquip(afterEquip);
        // 屬性
        string equipId = GetEquipId();
        // Same split as the enchant tab: floored StatValue before Medal, MSStatValue otherwise.
        // The after value changes only the star level.
        if ((int)m_EquipInfo.type < (int)ENUM.EquipType.Medal)
        {
            Utility.GetComponent<Text>(starUpEffectBefore_Obj, "EquipEffectTitle_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipId).value_type);
            Utility.GetComponent<Text>(starUpEffectAfter_Obj, "EquipEffectTitle_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipId).value_type);
            Utility.GetComponent<Text>(starUpEffectBefore_Obj, "EquipEffect_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<DataManager>.Instance.GetEquipData(equipId).value_type, Mathf.FloorToInt(MonoBehaviourSingleton<EquipStatManager>.Instance.StatValue(equipId, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level)), false);
            Utility.GetComponent<Text>(starUpEffectAfter_Obj, "EquipEffect_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<DataManager>.Instance.GetEquipData(equipId).value_type, Mathf.FloorToInt(MonoBehaviourSingleton<EquipStatManager>.Instance.StatValue(equipId, m_EquipInfo.level, GetRarityUpLevel(m_EquipInfo.star_level), m_EquipInfo.quality_level)), false);
        }
        else
        {
            Utility.GetComponent<Text>(starUpEffectBefore_Obj, "EquipEffectTitle_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipId).value_type);
            Utility.GetComponent<Text>(starUpEffectBefore_Obj, "EquipEffect_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<DataManager>.Instance.GetEquipData(equipId).value_type, MonoBehaviourSingleton<EquipStatManager>.Instance.MSStatValue(equipId, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level), false);
            Utility.GetComponent<Text>(starUpEffectAfter_Obj, "EquipEffectTitle_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(equipId).value_type);
            Utility.GetComponent<Text>(starUpEffectAfter_Obj, "EquipEffect_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueString((int)MonoBehaviourSingleton<DataManager>.Instance.GetEquipData(equipId).value_type, MonoBehaviourSingleton<EquipStatManager>.Instance.MSStatValue(equipId, m_EquipInfo.level, GetRarityUpLevel(m_EquipInfo.star_level), m_EquipInfo.quality_level), false);
        }

        // 材料
        if (m_EquipInfo.type == ENUM.EquipType.Weapon || m_EquipInfo.type == ENUM.EquipType.Seal || m_EquipInfo.type == ENUM.EquipType.Medal)
        {
            // Only show special item when there is the material
            starUpItem1.GetComponent<Item_OneSlot2>().SetInfo(m_EquipData.rarity_material, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(m_EquipData.rarity_material), GetRarityUpCost(m_EquipInfo.type, GetRarityUpLevel(m_EquipInfo.star_level))).EnableLongPressShowItemDetail();
            EventListener.Get(starUpItem1).onClick = OnClickMaterial;
            starUpItem1.SetActive(true);
        }
        else
        {
            // Cloth and the artifacts get no special-material slot here; only the stone slot is
            // shown for them.
            starUpItem1.SetActive(false);
        }
        starUpbeforeName.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(beforeEquip.name).name);
        starUpafterName.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(afterEquip.name).name);
        // The stone slot reads stone_cost through EquipType.Count, as OnClickStarUp charges it.
        starUpItem2.GetComponent<Item_OneSlot2>().SetInfo(RARITY_STONE, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(RARITY_STONE), GetRarityUpCost(ENUM.EquipType.Count, GetRarityUpLevel(m_EquipInfo.star_level))).EnableLongPressShowItemDetail();
        EventListener.Get(starUpItem2).onClick = OnClickMaterial;
    }
    /// <summary>
    /// 計算等級上限
    /// </summary>
    int GetEquipLevelLimit()
    {
        // The level cap starts at 10 for quality 1 and grows by 5 per quality step; quality 3
        // gives 10 + 2 × 5 = 20. checkRedPoint repeats this formula inline.
        return 10 + (m_EquipInfo.quality_level - 1) * 5;
    }
    /// <summary> 
    /// 取得勳章或印信的種類
    /// </summary>
    string GetMedalOrSealName()
    {
        // Any type other than Medal maps to SEAL.
        return m_EquipInfo.type == ENUM.EquipType.Medal ? TOKEN : SEAL;
    }
    /// <summary>
    /// 回傳下一個要昇變的等級值
    /// </summary>
    int GetRarityUpLevel(int level)
    {
        // Next star level, clamped to equip_rarity_max. With a max of 5, a level of 3 gives 4, and
        // both 4 and 5 give 5.
        int nextLevel = 0;
        if (level + 1 >= (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.equip_rarity_max)
        {
            nextLevel = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.equip_rarity_max;
        }
        else
        {
            nextLevel = level + 1;
        }
        return nextLevel;
    }
    /// <summary>
    /// 是否存在特殊的昇星素材
    /// </summary>
    bool HasSpecialMaterial(string name)
    {
        // The literal text "null" counts as no material, as do null and empty.
        return !string.IsNullOrEmpty(name) && name != "null";
    }
    /// <summary>
    /// 依裝備的類別，取得昇星素材(星塊)的耗量
    /// </summary>
    int GetRarityUpCost(ENUM.EquipType type, int starLevel)
    {
        // Weapon reads w_material_cost, Medal and Seal read ts_material_cost, and every other
        // type, including the EquipType.Count passed by callers, reads stone_cost. starLevel
        // selects the rarity row.
        switch (type)
        {
            case ENUM.EquipType.Weapon:
                return (int)m_EquipRarityData.GetData(starLevel.ToString()).w_material_cost;
            case ENUM.EquipType.Medal:
            case ENUM.EquipType.Seal:
                return (int)m_EquipRarityData.GetData(starLevel.ToString()).ts_material_cost;
            default:
                return (int)m_EquipRarityData.GetData(starLevel.ToString()).stone_cost;
        }
    }
    /// <summary>
    /// 依裝備的等級(quality_level)，取得裝備突破素材的耗量
    /// </summary>
    int GetQualityUpCost(int level, string name)
    {
        // Amount of one named material needed to reach quality level, read from that level's row.
        return m_EquipQualityData.GetData(level.ToString()).materials[name];
    }
    /// <summary>
    /// 設定素材的持有量與需求量
    /// </summary>
    void SetMaterialCost(GameObject go, string name, int requiredAmount, bool isLevelUp = false)
    {
        // Two display modes. With isLevelUp, the slot shows the owned count and "+exp" per item,
        // and is short only at zero. Otherwise it shows owned/required and is short below the
        // requirement. A short slot gets red count text and a grey frame and icon; 3 owned and 5
        // needed gives a red "3/5".
        string count = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(name).ToString("N0");
        string countWithNeeded = isLevelUp ? count : count + "/" + requiredAmount.ToString("N0");
        string exp = isLevelUp ? m_ItemData.GetData(name).exp.ToString("N0") : string.Empty;
        bool notEnough = isLevelUp ? MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(name) == 0 : MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(name) < requiredAmount;

        if (notEnough)
        {
            countWithNeeded = "<color=red>" + countWithNeeded + "</color>";
            Utility.GetComponent<Image>(go, "ItemFrame_Image").color = Color.gray;
            Utility.GetComponent<RawImage>(go, "ItemIcon_Image").color = Color.gray;
        }
        else
        {
            Utility.GetComponent<Image>(go, "ItemFrame_Image").color = Color.white;
            Utility.GetComponent<RawImage>(go, "ItemIcon_Image").color = Color.white;
        }
        if (isLevelUp)
        {
            go.transform.Find("Normal").gameObject.SetActive(false);
            go.transform.Find("Special").gameObject.SetActive(true);
            Utility.GetComponent<Text>(go, "Special/Count_Text").text = countWithNeeded;
            Utility.GetComponent<Text>(go, "Special/Exp_Text").text = "+" + exp;
        }
        else
        {
            go.transform.Find("Normal").gameObject.SetActive(true);
            go.transform.Find("Special").gameObject.SetActive(false);
            Utility.GetComponent<Text>(go, "Normal/Count_Text").text = countWithNeeded;
            Utility.GetComponent<Text>(go, "Normal/Exp_Text").text = exp;
        }
        go.SetActive(true);
    }
    /// <summary>
    /// 設定勳章與印信 需要消耗的榮譽點數與當前剩餘值
    /// </summary>
    void SetHonorGold()
    {
        // Medal and Seal show the honor cost of the next quality level after the honor tag. Other
        // types show its gold cost after the coin tag.
        switch (m_EquipInfo.type)
        {
            case ENUM.EquipType.Medal:
                NeedCost_obj.GetComponent<TextPic>().text = HONOR_GOLD_SPRITE_NAME + " " + QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1, false).ToString("N0");
                break;
            case ENUM.EquipType.Seal:
                NeedCost_obj.GetComponent<TextPic>().text = HONOR_GOLD_SPRITE_NAME + " " + QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1, false).ToString("N0");
                break;
            default:
                NeedCost_obj.GetComponent<TextPic>().text = COIN_NAME + " " + QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1).ToString("N0");
                break;
        }
    }
    /// <summary>
    /// 吃強化石得等級
    /// </summary>
    /// <param name="name">道具的名稱 ex: token_exp_01</param>
    int EatMaterialExp(string name, int eatCount = -1)
    {
        // Eats items one at a time, locally, until the player runs out, the level cap is reached,
        // or eatCount items are eaten; the default -1 sets no count limit. Each item's exp goes
        // through CheckMedalSealLevel, and its level gain is applied before the loop tests the cap
        // again. The particle plays even when nothing is eaten. Returns the number of items
        // consumed.
        int exp = m_ItemData.GetData(name).exp;
        int count = 0;

        eatExp_Particle.Play();
        while (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(name) > 0 && m_EquipInfo.level < GetEquipLevelLimit())
        {
            MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(name, 1);
            count++;
            m_EquipInfo.level += CheckMedalSealLevel(exp);

            if (eatCount > 0 && count == eatCount)
            {
                break;
            }
        }
        return count;
    }
    /// <summary>
    /// 長按 勳章或印信素材
    /// </summary>
    void OnPressedSpecial(GameObject go, bool state)
    {
        // Called with true on press and false on release. Release restores the slow 1 s start. If
        // this item was eaten during the press, release sends the whole batch in one request, then
        // refreshes power, unit_data and the main panel. The batch is cleared only when it
        // contains the released item's name.
        pressbtn = go;
        isPressing = state;
        onPressMaterialName = go.name;

        if (!state)
        {
            //曲線開始時間回歸緩慢
            press_time = 0;
            press_startTime = 1f;
        }

        if (!state && tempLoopEatMaterialDict.ContainsKey(onPressMaterialName))
        {
            if (tempLoopEatMaterialDict.Count > 0 && tempLoopEatMaterialDict[onPressMaterialName] > 0)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Special_Equip_Strengthen(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, tempLoopEatMaterialDict);
                MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(m_EquipInfo.charID);
                SyncEquipInfo();
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
            }

            tempLoopEatMaterialDict.Clear();
        }
    }/// <summary>
     /// 點擊 勳章或印信素材
     /// </summary>
    void OnClickSpecial(GameObject btn)
    {
        // A click eats exactly one item and sends it at once as a one-entry dictionary. The full
        // redraw runs only when the level rose; otherwise only the exp bar changes. Sync and the
        // main-panel refresh run in every case, including the missing-item toast.
        Dictionary<string, int> d = new Dictionary<string, int>();

        int currentLevel = m_EquipInfo.level;
        string name = btn.name;
        if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(name) > 0)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_su01");

            d[name] = EatMaterialExp(name, 1);
            RefreshSpecialEquipExpUI();

            MonoBehaviourSingleton<GameAPI>.Instance.Player_Special_Equip_Strengthen(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, d);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(m_EquipInfo.charID);

            if (m_EquipInfo.level > currentLevel)
            {
                // Level Up!
                SetEquipInfo(m_EquipInfo);
            }
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000043"), 1f);
        }
        SyncEquipInfo();
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
    }
    /// <summary>
    /// 根據經驗量計算等級值
    /// </summary>
    int CheckMedalSealLevel(int exp)
    {
        // Adds one item's exp, then spends stored exp on as many levels as it covers below the
        // cap, playing effects per level. m_EquipInfo.level is not changed here; the caller adds
        // the returned gain. Example with next-level costs of 80 then 120: level 3 with 40 stored
        // plus an item of 100 makes 140. It pays 80 to reach level 4 with 60 left, stops because
        // 60 < 120, and returns 1. Exp left over at the cap stays stored.
        int fromLevel = m_EquipInfo.level;
        m_EquipInfo.exp += exp;
        int cost = LevelUpCost(m_EquipInfo.type, fromLevel, fromLevel + 1);
        while (m_EquipInfo.exp >= cost && fromLevel < GetEquipLevelLimit())
        {
            m_EquipInfo.exp -= cost;
            fromLevel++;

            levleUpN_Particle.Play();
            OnSpecialLevelUp();

            cost = LevelUpCost(m_EquipInfo.type, fromLevel, fromLevel + 1);
        }
        return fromLevel - m_EquipInfo.level;
    }

    /// <summary>
    /// 拿取等級限界金錢消耗
    /// </summary>
    int QualityUpGoldCost(ENUM.EquipType type, int level, bool getGoldCost = true)
    {
        // Reloads the master tables on each call. getGoldCost true reads gold_consumpt. False
        // reads honor_gold for Medal and Seal and returns 0 for other types. level is the target
        // quality row.
        GetMasterRelatedData();
        if (getGoldCost)
        {
            // get moeny cost
            return (int)m_EquipQualityData.GetData(level.ToString()).gold_consumpt;
        }
        else
        {
            //get honor cost
            switch (type)
            {
                case ENUM.EquipType.Medal:
                    return (int)m_EquipQualityData.GetData(level.ToString()).honor_gold;
                case ENUM.EquipType.Seal:
                    return (int)m_EquipQualityData.GetData(level.ToString()).honor_gold;
                default:
                    return 0;
            }
        }
    }
    /// <summary>
    /// 計算以持有量可強化到的等級
    /// </summary>
    int LevelUpLimit(ENUM.EquipType type, int limitAmount)
    {
        // Walks upward while the running total of per-level costs still fits within limitAmount,
        // stopping at the cap. Example: level 5, cap 10, 300 gold, rows 6, 7 and 8 costing 100,
        // 150 and 200. 100 fits (level 6, total 250), 250 fits (level 7, total 450), 450 does not,
        // so the result is 7. A level already at the cap comes back as the cap. A total of 0 or
        // less returns 0.
        int fromLevel = m_EquipInfo.level;
        int totalCost = LevelUpCost(type, fromLevel, fromLevel + 1);

        bool calCost = true;

        while (calCost)
        {
            if (limitAmount >= totalCost)
            {
                fromLevel++;
                totalCost += LevelUpCost(type, fromLevel, fromLevel + 1);
                if (fromLevel >= GetEquipLevelLimit())
                {
                    calCost = false;
                    fromLevel = GetEquipLevelLimit();
                }
            }
            else
            {
                calCost = false;
            }
        }
        if (totalCost <= 0)
        {
            fromLevel = 0;
        }
        return fromLevel;
    }
    /// <summary>
    /// 拿取到下一個等級金錢消耗
    /// </summary>
    int LevelUpCost()
    {
        // Cost of the single next level for the current type.
        return LevelUpCost(m_EquipInfo.type, m_EquipInfo.level, m_EquipInfo.level + 1);
    }
    /// <summary>
    /// 拿取從 from 值到 toLevel 整值
    /// </summary>
    int LevelUpCost(ENUM.EquipType type, int from, int targetLevel)
    {
        // Sums the rows for each level after from up to targetLevel inclusive: (4, 5) reads only
        // row 5, and (4, 7) reads rows 5, 6 and 7. from ≥ targetLevel gives 0. Medal and Seal use
        // their exp columns, Weapon uses the full gold_cost, and other types use half of gold_cost
        // passed through Utility.LoadInt.
        m_EquipLevelData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_level_data;
        int cost = 0;
        for (int i = from + 1; i < targetLevel + 1; i++)
        {
            switch (type)
            {
                case ENUM.EquipType.Medal:
                    cost += (int)m_EquipLevelData.GetData(i.ToString()).medal_exp;
                    break;
                case ENUM.EquipType.Seal:
                    cost += (int)m_EquipLevelData.GetData(i.ToString()).seal_exp;
                    break;
                default:
                    cost += type == ENUM.EquipType.Weapon ? (int)m_EquipLevelData.GetData(i.ToString()).gold_cost : Utility.LoadInt((object)((int)m_EquipLevelData.GetData(i.ToString()).gold_cost * 0.5f));
                    break;
            }
        }
        return cost;
    }
    /// <summary>
    /// 裝備是否到達強化上限
    /// </summary>
    bool IsMaxLevel()
    {
        // Used to stop item eating and single enhancing at the cap.
        int levelMax = GetEquipLevelLimit();
        return m_EquipInfo.level >= levelMax;
    }
    /// <summary>
    /// 裝備是否到達昇星上限
    /// </summary>
    bool IsMaxRarity()
    {
        return m_EquipInfo.star_level >= (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.equip_rarity_max;
    }
    /// <summary>
    /// 接受降星的請求
    /// </summary>
    public void AcceptDownGrade(UnityEngine.Events.UnityAction refund)
    {
        // The quartz price comes from the current star row. All quartz kinds are summed, and the
        // sum must be strictly greater than the price; an equal amount gets the toast. The refund
        // action travels as user data, and OnPlayerEquipStarDown runs it on success.
        int cost = (int)m_EquipRarityData.GetData(m_EquipInfo.star_level.ToString()).quartz_cost;
        APIClass.Player_Query_Quartz quartz = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Quartz();
        int totalQuartz = 0;
        foreach (string key in quartz.quartz_data.Keys)
        {
            totalQuartz += quartz.quartz_data[key];
        }
        if (totalQuartz > cost)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Equip_Star_Down(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, OnPlayerEquipStarDown, true, refund);
        }
        else
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1007"), 1f);

    }

    /// <summary>
    /// 裝備降星結果
    /// </summary>
    public void OnPlayerEquipStarDown(bool isSuccess, int errorCode, System.Object userData)
    {
        if (isSuccess)
        {
            // The confirm popup's refund is granted only once the server reports success.
            ((UnityEngine.Events.UnityAction)userData)();
            // Star level is lowered locally and in unit_data index 2 before the redraw, so
            // SetEquipInfo and the stored power use the lowered value.
            m_EquipInfo.star_level -= 1;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_EquipInfo.charID).equip_info[(int)m_EquipInfo.type][2] = m_EquipInfo.star_level;
            SetEquipInfo(m_EquipInfo);
            SyncEquipInfo();
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(m_EquipInfo.charID);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_EquipInfo.charID).power = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(m_EquipInfo.charID);
        }
    }
    /// <summary>
    /// 昇降星
    /// </summary>
    void OnClickStarUp(GameObject btn)
    {
        // Star up checks locally that the stones and, when the equipment has one, its special
        // material cover the next star row, then sends the request. The costs travel as string
        // user data for OnEquipStarUp to deduct. Example for next star 3: stones from row 3's
        // stone_cost, and a weapon's material from row 3's w_material_cost.
        if (btn == starUp_Btn)
        {
            // Star Up
            if (!IsMaxRarity())
            {
                int nextLevel = GetRarityUpLevel(m_EquipInfo.star_level);
                string materialName = m_EquipData.rarity_material;
                int stoneCost = GetRarityUpCost(ENUM.EquipType.Count, nextLevel);
                // Without a special material the required amount is 0, so any owned count passes
                // the >= test.
                int requiredMaterial = HasSpecialMaterial(materialName) ? GetRarityUpCost(m_EquipInfo.type, nextLevel) : 0;
                bool enough = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(RARITY_STONE) >= stoneCost && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materialName) >= requiredMaterial;
                if (enough)
                {
                    string[] param = new System.String[] {
                    stoneCost.ToString(),
                    materialName,
                    requiredMaterial.ToString()
                };
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Equip_Star_Up(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, OnEquipStarUp, true, param);
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000043"), 1f);
                }
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1514"), 1f);
            }
        }
        else if (btn == starDown_Btn)
        {
            // Star Down
            if (m_EquipInfo.star_level < 1)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1515"), 1f);
            }
            else
            {
                // Star-down amounts come from the current star row, the one being undone. The
                // popup also receives the star level the slot will drop to.
                string materialName = m_EquipData.rarity_material;
                int stoneCost = GetRarityUpCost(ENUM.EquipType.Count, m_EquipInfo.star_level);
                int requiredMaterial = HasSpecialMaterial(materialName) ? GetRarityUpCost(m_EquipInfo.type, m_EquipInfo.star_level) : 0;

                // Star down only opens a confirmation here. The request is sent from
                // AcceptDownGrade, which checks the quartz shown, from the current star row.
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.EquipDowngradeConfirm);
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.EquipDowngradeConfirm, new object[] {
                    m_EquipRarityData.GetData(m_EquipInfo.star_level.ToString()).quartz_cost,
                    RARITY_STONE,
                    stoneCost,
                    materialName,
                    requiredMaterial,
                    m_EquipInfo.star_level-1
                });
            }
        }
    }
    /// <summary>
    /// 按下正常 強化,一鍵強化,突破
    /// </summary>
    void OnClickFunction(GameObject btn)
    {
        // Enhance and one-key enhance are gated by the player level in ui_activate_data row "35".
        // Requests name the slot with a four-entry array per character that holds the amount at
        // the type's index, which covers types 0 to 3.
        if (btn == enhance_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Enhance
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("35").act_lv)
            {
                if (m_EquipInfo.type != ENUM.EquipType.Medal && m_EquipInfo.type != ENUM.EquipType.Seal)
                {
                    if (!IsMaxLevel())
                    {
                        // Single enhance sends 1 at the slot's index and compares gold with one
                        // level's cost. Medal and Seal are ignored here, and at the cap the click
                        // does nothing.
                        bool enough = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= LevelUpCost();
                        if (enough)
                        {
                            Dictionary<string, int[]> d = new Dictionary<string, int[]>();
                            d.Add(m_EquipInfo.charID, new int[4] { (int)m_EquipInfo.type == 0 ? 1 : 0, (int)m_EquipInfo.type == 1 ? 1 : 0, (int)m_EquipInfo.type == 2 ? 1 : 0,(int)m_EquipInfo.type == 3 ? 1 : 0 });
                            MonoBehaviourSingleton<GameAPI>.Instance.Player_Equip_Strengthen(d, OnEquipStrengthen);
                        }
                        else
                        {
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1009"), 1f);
                        }
                    }
                }
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000080"), 1f);
            }
        }
        else if (btn == oneKeyEnhance_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // One Key Enhance
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("35").act_lv)
            {
                int level = LevelUpLimit(m_EquipInfo.type, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold);               // 消耗金錢
                // One-key enhance sends the number of levels gained; going from 5 to 7 sends 2 at
                // the slot's index.
                if (level > m_EquipInfo.level)
                {
                    Dictionary<string, int[]> d = new Dictionary<string, int[]>();
                    d.Add(m_EquipInfo.charID, new int[4] { (int)m_EquipInfo.type == 0 ? level - m_EquipInfo.level : 0, (int)m_EquipInfo.type == 1 ? level - m_EquipInfo.level : 0, (int)m_EquipInfo.type == 2 ? level - m_EquipInfo.level : 0, (int)m_EquipInfo.type == 3 ? level - m_EquipInfo.level : 0 });
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Equip_Strengthen(d, OnEquipStrengthenOneKey);
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("1009"), 1f);
                }
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000080"), 1f);
            }
        }
        else if (btn == levelBreak_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Limit break targets quality + 1. The character must first reach that row's max_lv
            // before any cost is checked.
            int nextLevel = m_EquipInfo.quality_level + 1;

            if (m_UnitData.GetData(m_EquipInfo.charID).lv >= m_EquipQualityData.GetData((nextLevel).ToString()).max_lv)
            {
                // 素材總量夠不夠
                bool enough = false;
                Dictionary<string, int> d = new Dictionary<string, int>();
                // enough holds the result for the last material compared, and the loop breaks on
                // the first shortfall, so true means every material was covered. An empty
                // materials list leaves it false, and no request is sent.
                foreach (string item in m_EquipQualityData.GetData((nextLevel).ToString()).materials.Keys)
                {
                    enough = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(item) >= GetQualityUpCost(nextLevel, item);
                    d.Add(item, GetQualityUpCost(nextLevel, item));
                    if (!enough)
                    {
                        break;
                    }
                }

                // 可用榮耀點數是否足夠
                if (m_EquipInfo.type == ENUM.EquipType.Medal)
                {
                    // Medal and Seal then also need honor gold; other types need gold. Only the
                    // materials dictionary goes to OnEquipQualityUp, which deducts those items.
                    enough = enough ? MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold >= QualityUpGoldCost(m_EquipInfo.type, nextLevel, false) : false;
                }
                else if (m_EquipInfo.type == ENUM.EquipType.Seal)
                {
                    enough = enough ? MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold >= QualityUpGoldCost(m_EquipInfo.type, nextLevel, false) : false;
                }
                else
                {
                    enough = enough ? MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= QualityUpGoldCost(m_EquipInfo.type, nextLevel) : false;
                }
                if (enough)
                {
                    // Medal and later use the special request with the type number. The others use
                    // the four-entry slot array.
                    if ((int)m_EquipInfo.type >= (int)ENUM.EquipType.Medal)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.Player_Special_Equip_Quality_Up(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, OnEquipQualityUp, true, d);
                    }
                    else
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.Player_Equip_Quality_Up(Utility.LoadInt(m_EquipInfo.charID), new int[4] { (int)m_EquipInfo.type == 0 ? 1 : 0, (int)m_EquipInfo.type == 1 ? 1 : 0, (int)m_EquipInfo.type == 2 ? 1 : 0, (int)m_EquipInfo.type == 3 ? 1 : 0 }, OnEquipQualityUp, true, d);
                    }
                }
            }
            // This feedback chain runs after the request step in every case and reports the first
            // failed condition in order: character level, honor gold, gold, quality max, then a
            // get-way popup for the first short material that has an item row. When all costs were
            // covered and quality is below max, the last loop finds no shortfall and opens
            // nothing.
            if (m_UnitData.GetData(m_EquipInfo.charID).lv < m_EquipQualityData.GetData((nextLevel).ToString()).max_lv)
            {
                //角色等級未滿： 需角色升級後再提升。（%d/%d)
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000032", m_EquipQualityData.GetData((nextLevel).ToString()).max_lv), 1f);
            }
            else if (m_EquipInfo.type == ENUM.EquipType.Medal && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold < QualityUpGoldCost(m_EquipInfo.type, nextLevel, false))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000034"), 1f);
            }
            else if (m_EquipInfo.type == ENUM.EquipType.Seal && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold < QualityUpGoldCost(m_EquipInfo.type, nextLevel, false))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000035"), 1f);
            }
            else if ((int)m_EquipInfo.type < (int)ENUM.EquipType.Medal && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold < QualityUpGoldCost(m_EquipInfo.type, nextLevel))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString(string.Empty), Localization.GetString("810000001"), MessageType.GotoBuyGold);
            }
            else if ((int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.equip_quality_max <= m_EquipInfo.quality_level)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000033"), 1f);
            }
            else
            {
                //彈出素材不足的道具途徑介面
                foreach (string item in m_EquipQualityData.GetData((nextLevel).ToString()).materials.Keys)
                {
                    if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(item) < GetQualityUpCost(nextLevel, item))
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.ContainsKey(item))
                        {
                            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, new object[] { item });
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
                        }
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 點擊 強化材料or突破材料
    /// </summary>
    void OnClickMaterial(GameObject btn)
    {
        // Only names with an item_data row open the get-way popup; other names do nothing.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.ContainsKey(btn.name))
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, new object[] { btn.name });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
        }
    }
    /// <summary>
    /// 按下強化,昇華 兩個TAB
    /// </summary>
    void OnClicked(GameObject go)
    {
        // Switching tabs stores the new tab type and redraws the same equipment. The tab type
        // stays in effect for later SetEquipInfo calls.
        if (go == enchantTab_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            mTabType = ENUM.EquipTabType.Enchant;
            SetEquipInfo(m_EquipInfo);
        }
        else if (go == upgradeTab_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            mTabType = ENUM.EquipTabType.Upgrade;
            SetEquipInfo(m_EquipInfo);
        }
    }
    /// <summary>
    /// 同步資訊到DATA
    /// </summary>
    void SyncEquipInfo()
    {
        // Replaces the slot's equip_info entry with a new four-value ObscuredInt array in the
        // order level, quality, star, exp, then asks the bottom member panel to recompute red
        // dots. Does nothing if the character is missing from unit_data.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.ContainsKey(m_EquipInfo.charID))
        {
            ObscuredInt[] equipInfo = new ObscuredInt[]{
            m_EquipInfo.level,
            m_EquipInfo.quality_level,
            m_EquipInfo.star_level,
            m_EquipInfo.exp
        };
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_EquipInfo.charID).equip_info[(int)m_EquipInfo.type] = equipInfo;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Equip, ENUM.PanelType.Bottom).RefreshAllCharsRedPoint();
        }
    }

    /// <summary>
    ///實現升下星感覺
    /// </summary>
    void ShowSuccessAnimation(ENUM.LevelUpType type, string[] power)
    {
        // Passes charID, the level-up kind, the current EquipInfo and the power strings to the
        // LimitBreakSuccess popup, setting the info before showing it.
        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.LimitBreakSuccess, new object[] { m_EquipInfo.charID, type, m_EquipInfo, power });
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.LimitBreakSuccess);
    }
    /// <summary>
    /// 一般裝備升級
    /// </summary>
    void OnEquipStrengthen(bool isSuccess, int errorCode, System.Object mobj)
    {
        // On success the buttons are locked, and NormalLevelUpShow applies the level and unlocks
        // them at the end of its animation. On failure nothing changes.
        if (isSuccess)
        {
            MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(m_EquipInfo.charID);
            NormalLevelUpShow();
        }
    }
    /// <summary>
    /// 一般裝備一鍵升級
    /// </summary>
    void OnEquipStrengthenOneKey(bool isSuccess, int errorCode, System.Object mobj)
    {
        // Same as OnEquipStrengthen, but the new level is applied by OneKeyNormalLevelUpShow.
        if (isSuccess)
        {
            MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(m_EquipInfo.charID);
            OneKeyNormalLevelUpShow();

        }
    }

    /// <summary>
    /// 裝備升星結果
    /// </summary>
    void OnEquipStarUp(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            // param is the array built in OnClickStarUp: stone count, material name, material
            // count. The special material is deducted only when its name passes
            // Utility.StringCheck.
            string[] param = (string[])mobj;
            MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(RARITY_STONE, Utility.LoadInt(param[0]));
            if (Utility.StringCheck(Utility.LoadString(param[1])))
            {
                MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(Utility.LoadString(param[1]), Utility.LoadInt(param[2]));
            }
            // Star level is raised locally and in unit_data index 2 before power is recomputed and
            // SyncEquipInfo rewrites the entry. This panel is not redrawn here.
            m_EquipInfo.star_level += 1;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_EquipInfo.charID).equip_info[(int)m_EquipInfo.type][2] = m_EquipInfo.star_level;
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(m_EquipInfo.charID);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_EquipInfo.charID).power = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(m_EquipInfo.charID);
            SyncEquipInfo();
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.EquipStarUp, new object[] { m_EquipInfo.charID, m_EquipInfo });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.EquipStarUp);
        }
    }

    /// <summary>
    /// 裝備升星完成
    /// </summary>
    public void DoneForStarUpShow()
    {
        // Redraws this panel and the main panel's character info from the already updated
        // m_EquipInfo.
        SetEquipInfo(m_EquipInfo);
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
    }

    void NormalLevelUpShow()
    {
        // A sequence of about 0.5 s: particle at the start, scale to 1.2 over 0.25 s, then back
        // over 0.25 s. At 0.1 s the level text gets the highlight color, and the level is raised
        // by one, stored, redrawn and synced. At the end the color resets and the buttons unlock.
        // The level changes only when this sequence runs.
        Sequence normalLevelUp = DOTween.Sequence();
        normalLevelUp.PrependCallback(() =>
            levleUpN_Particle.Play()
        );
        normalLevelUp.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.25f).SetEase(Ease.Linear));
        normalLevelUp.InsertCallback(0.1f, () =>
        {
            Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").color = new Color(36f / 255f, 207f / 255f, 97f / 255f);
            m_EquipInfo.level += 1;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_EquipInfo.charID).equip_info[(int)m_EquipInfo.type][0] = m_EquipInfo.level;
            SetEquipInfo(m_EquipInfo);
            SyncEquipInfo();
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_EquipInfo.charID).power = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(m_EquipInfo.charID);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
        });
        normalLevelUp.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.Linear));
        normalLevelUp.AppendCallback(() =>
        {
            Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").color = new Color(37f / 255f, 87f / 255f, 56f / 255f);
            MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
        });
    }

    void OneKeyNormalLevelUpShow()
    {
        Sequence oneKeyNormalLevelUp = DOTween.Sequence();
        oneKeyNormalLevelUp.PrependCallback(() =>
            levleUpN_Particle.Play()
        );
        oneKeyNormalLevelUp.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.25f).SetEase(Ease.Linear));
        oneKeyNormalLevelUp.InsertCallback(0.1f, () =>
        {
            Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").color = new Color(36f / 255f, 207f / 255f, 97f / 255f);
            // The new level is recomputed by LevelUpLimit from the player's gold as read at this
            // moment.
            int beforeEnhanceLevel = LevelUpLimit(m_EquipInfo.type, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold);
            m_EquipInfo.level = beforeEnhanceLevel;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_EquipInfo.charID).equip_info[(int)m_EquipInfo.type][0] = m_EquipInfo.level;
            SetEquipInfo(m_EquipInfo);
            SyncEquipInfo();
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_EquipInfo.charID).power = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(m_EquipInfo.charID);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
        });
        oneKeyNormalLevelUp.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.Linear));
        oneKeyNormalLevelUp.AppendCallback(() =>
        {
            Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").color = new Color(37f / 255f, 87f / 255f, 56f / 255f);
            MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
        });
    }

    void OnSpecialLevelUp()
    {
        // Visual only: the same scale and color pulse as a normal level up, without changing data
        // or locking buttons. CheckMedalSealLevel starts one pulse per level gained.
        Sequence sequence = DOTween.Sequence();
        sequence.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.25f).SetEase(Ease.Linear));
        sequence.InsertCallback(0.1f, () =>
        {
            Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").color = new Color(36f / 255f, 207f / 255f, 97f / 255f);
        });
        sequence.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1f, 1f, 1), 0.25f).SetEase(Ease.Linear));
        sequence.AppendCallback(() =>
        {
            Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").color = new Color(37f / 255f, 87f / 255f, 56f / 255f);
        });
    }

    /// <summary>
    /// 一般裝備突破結果
    /// </summary>
    void OnEquipQualityUp(bool isSuccess, int errorCode, System.Object mobj)
    {
        if (isSuccess)
        {
            // mobj is the materials dictionary from OnClickFunction, and each item in it is
            // deducted locally. Quality is raised and stored at unit_data index 1, then the
            // EquipQualityUp popup is shown. Level changes and the redraw wait for
            // DoneForQualityUpShow.
            Dictionary<string, int> d = (Dictionary<string, int>)mobj;
            foreach (string item in d.Keys)
            {
                MonoBehaviourSingleton<DataManager>.Instance.DeductPlayerItem(item, d[item]);
            }
            m_EquipInfo.quality_level += 1;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_EquipInfo.charID).equip_info[(int)m_EquipInfo.type][1] = m_EquipInfo.quality_level;
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(m_EquipInfo.charID);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(m_EquipInfo.charID).power = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(m_EquipInfo.charID);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.EquipQualityUp, new object[] { m_EquipInfo.charID, m_EquipInfo });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.EquipQualityUp);
        }
    }
    /// <summary>
    /// 一般裝備突破完成
    /// </summary>
    public void DoneForQualityUpShow()
    {
        // The cap is now 5 levels higher, so stored exp is turned into levels, paying each
        // next-level cost until exp runs short or the new cap is reached. The panel is then
        // redrawn and synced.
        if ((int)m_EquipInfo.type >= 0)
        {
            int cost = LevelUpCost(m_EquipInfo.type, m_EquipInfo.level, m_EquipInfo.level + 1);
            while (m_EquipInfo.exp >= cost && m_EquipInfo.level < GetEquipLevelLimit())
            {
                m_EquipInfo.exp -= cost;
                m_EquipInfo.level += 1;
                cost = LevelUpCost(m_EquipInfo.type, m_EquipInfo.level, m_EquipInfo.level + 1);
            }
        }
        SetEquipInfo(m_EquipInfo);
        SyncEquipInfo();
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
    }

    public bool[] checkRedPoint(string unit_ID)
    {
        // Scans all six slots of the character for anything affordable. Result [0] lights the
        // enchant tab for an affordable level up or limit break. Result [1] lights the upgrade tab
        // for an affordable star up. The slot index j is cast directly to ENUM.EquipType.
        int charLv = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).lv;
        int charQuality = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).quality_lv;
        int charStar = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).star_lv;
        bool[] rple = { false, false };//第1個buff為「強化」；第2個為「升星」
        var unit_equiptData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).equip_info;
        for (int j = 0; j < 6; ++j)//武、防、寶A、寶B、勳、印
        {
            // The level check needs the level below the global level max, below 10 + (quality - 1)
            // × 5, and below the quality row's max_lv. Normal slots need gold for the row keyed by
            // the current level. Medal and Seal need their unlock level and any of their four exp
            // items.
            if ((int)unit_equiptData[j][0] < (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.equip_level_max)
            {//尚未到達裝備等級上限          
                int maxLevel = 10 + ((int)unit_equiptData[j][1] - 1) * 5;
                if ((int)unit_equiptData[j][0] < maxLevel &&
                    (int)unit_equiptData[j][0] < (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_quality_data.GetData(unit_equiptData[j][1].ToString()).max_lv)//裝備還有等级可提升
                {
                    if (j < 4)//前4個是武（weapon）、防（clothes）、寶A（artifact_a）、寶B（artifact_b）
                    {
                        if ((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_level_data.GetData(unit_equiptData[j][0].ToString()).gold_cost)
                        {//金錢足夠支付下一個等級
                            rple[0] = true;
                        }
                    }
                    else if (j == 4 && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("10").act_lv)
                    {

                        if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("token_exp_01") > 0 ||//該項道具大於0
                           MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("token_exp_02") > 0 ||
                           MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("token_exp_03") > 0 ||
                           MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("token_exp_04") > 0)
                        {//擁有 勳章的強化道具
                            rple[0] = true;
                        }
                    }
                    else if (j == 5 && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("11").act_lv)
                    {//裝備類型，0：武器；1：衣服；2：寶物A；3：寶物B；4：勳章；5：印信
                        if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("seal_exp_01") > 0 ||
                           MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("seal_exp_02") > 0 ||
                           MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("seal_exp_03") > 0 ||
                           MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("seal_exp_04") > 0)
                        {//擁有 印信的強化道具
                            rple[0] = true;
                        }
                    }
                }
            }

            //關於突破           
            APIClass.Master_Data_Seldom.Equip_Quality_Data tempQualityData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_quality_data.GetData((int.Parse(unit_equiptData[j][1].ToString()) + 1).ToString());
            // The limit-break check copies the next quality row's material names into a two-entry
            // array and tests both. It also needs quality below max and the character level at
            // least the current quality row's max_lv.
            string[] material = new string[2];
            int v = 0;
            foreach (string item in tempQualityData.materials.Keys)//拿下一階突破需求材料
            {
                material[v] = item;
                ++v;
            }
            if ((int)unit_equiptData[j][1] < (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.equip_quality_max &&
                charLv >= (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_quality_data.GetData(unit_equiptData[j][1].ToString()).max_lv &&
                MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(material[0]) >= tempQualityData.materials[material[0]] &&
                MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(material[1]) >= tempQualityData.materials[material[1]])
            {//條件皆滿足才可突破
                // Medal and Seal slots need both honor gold and gold; normal slots need gold only.
                if (j >= 4)//第5項以後的裝備（勳章、印信），突破需要榮譽點數 honor_gold
                {
                    if (j == 4)//榮譽勳章
                    {
                        if ((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold >= (int)tempQualityData.honor_gold &&
                          (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= (int)tempQualityData.gold_consumpt)
                        {//榮譽點數及當前遊戲金幣要可支付
                            rple[0] = true;
                        }
                    }
                    else if (j == 5)//榮譽印信
                    {
                        if ((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.honor_gold >= (int)tempQualityData.honor_gold &&
                            (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= (int)tempQualityData.gold_consumpt)
                        {//榮譽點數及當前遊戲金幣要可支付
                            rple[0] = true;
                        }

                    }

                }
                else if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold >= (int)tempQualityData.gold_consumpt)//突破所需金錢
                {//金錢足夠支付
                    rple[0] = true;
                }
            }



            //星晶
            APIClass.Master_Data_Seldom.Equip_Rarity_Data tempRarityData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_rarity_data.GetData((int.Parse(unit_equiptData[j][2].ToString()) + 1).ToString());

            // The star check reads the next star row and the equipment row for the current star.
            // Stones must cover stone_cost, and weapon, medal and seal also need their special
            // material.
            APIClass.Master_Data_Seldom.Equip_Data seldomTemp = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<DataManager>.Instance.GetEquipName(unit_ID, (ENUM.EquipType)j, (int)unit_equiptData[j][2]));
            if ((int)unit_equiptData[j][2] < (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.equip_rarity_max &&//尚未大於昇華最大等級
            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("rarity_stone") >= (int)tempRarityData.stone_cost)//星晶數量可以支付
            {
                if (j == 0)//武器
                {
                    if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem((string)seldomTemp.rarity_material) >= (int)tempRarityData.w_material_cost)//異世界碎片
                    {//角色對應升星材料量可以支付
                        rple[1] = true;
                    }
                }
                else if (j == 4)//勳章
                {
                    if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem((string)seldomTemp.rarity_material) >= (int)tempRarityData.ts_material_cost)
                    {//角色對應升星材料量可以支付

                        rple[1] = true;
                    }
                }
                else if (j == 5)//印信
                {
                    if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem((string)seldomTemp.rarity_material) >= (int)tempRarityData.ts_material_cost)
                    {//角色對應升星材料量可以支付
                        rple[1] = true;
                    }
                }
                else
                {//沒有該種材料需求的裝備，直接完成檢查
                    // Slots with no material requirement pass on stones alone.
                    rple[1] = true;
                }
            }
        }
        return rple;
    }
}
