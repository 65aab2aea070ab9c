/*
 * Fills a character detail page: name, level, power, stars, eight stat lines with icons, five
 * skill slots and one fate row per fates_obj entry. SetInfo drives everything and decides by
 * ownership whether values come from the player's unit data or from master character data, with an
 * unowned character shown at level 1, power 0, no stars and the View3 page hidden. Star and skill
 * items come from PoolManager; each refresh despawns the old items before spawning new ones, and
 * Reset returns them to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using APIClass;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using ENUM;

public class PartyUnitInfo_Info : MonoBehaviour
{
    #region Get Components

    public GameObject starOneSlot_obj;
    public GameObject skillOneSlot_obj;
    public GameObject position_obj;
    public GameObject talent_obj;
    public GameObject[] fates_obj;
    public GameObject page_obj;

    public Text name_text;
    public Text lv_text;
    public Text power_text;

    public Text[] states_text;
    public Text skillTitle_text;
    public Text fateTitle_text;

    public Image[] type_Image;

    #endregion //Get Components

    #region Const

    /// <summary>
    /// Pool tags for star and skill items; each list must be spawned and despawned under the same
    /// tag.
    /// </summary>
    private readonly string STAR_ITEM_TAG = "STAR_ITEM";
    private readonly string SKILL_ITEM_TAG = "SKILL_ITEM";

    #endregion //Const

    #region UI

    /// <summary>
    /// Set only for an owned character; SetStar and the owned branch of SetState read it, so both
    /// run only after ownership is checked.
    /// </summary>
    private APIClass.Player_Unit.Unit_Data unitData;

    /// <summary>
    /// Keep the spawned pooled items so the next refresh or Reset can despawn them.
    /// </summary>
    private List<GameObject> starList = new List<GameObject>();
    private List<GameObject> skillList = new List<GameObject>();

    private bool isHaveUnit; // 是否有角色

    private string unitID = string.Empty;

    #endregion //UI

    #region Override Methods

    #endregion //Override Methods

    #region New Methods

    public void SetInfo(string id)
    {
        unitID = id;

        // Defaults shown for an unowned character.
        int lv = 1;
        int power = 0;
        isHaveUnit = MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(id);

        if (isHaveUnit)
        {
            unitData = MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitID);

            lv = (int)unitData.lv;
            power = (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(unitID).power;

            SetStar();
        }
        else
        {
            // An unowned character shows no stars, so leftover star items from a previous
            // character are cleared.
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAR_ITEM_TAG, starList);
        }

        name_text.text = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterName(unitID);
        lv_text.text = Localization.GetString("033000004") + lv;
        power_text.text = Localization.GetString("036000033") + power;

        // The View3 page is shown only for an owned character.
        ElneRo.Utility.GetGameObject(page_obj, "View3").SetActive(MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(id));
        SetState();
        // Position and talent lines are filled through ObjValueManager with a localized title and
        // value.
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(position_obj, Localization.GetString("036000102"), Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterInfo(unitID).position));
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(talent_obj, Localization.GetString("013000079"), MonoBehaviourSingleton<DataManager>.Instance.GetCharacterTalent(unitID).ToString());

        skillTitle_text.text = Localization.GetString("013000080");
        SetSkill();

        fateTitle_text.text = Localization.GetString("036000107");
        SetFate();
        // The page is shown only after all of its parts are filled.
        page_obj.SetActive(true);
    }

    #region Star

    /// <summary>
    /// 設定星等
    /// </summary>
    private void SetStar()
    {
        // Despawning first stops stars from piling up when SetInfo runs again.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAR_ITEM_TAG, starList);

        // One star item per star level, e.g. star_lv 3 spawns three.
        for (int i = 0; i < (int)unitData.star_lv; i++)
        {
            GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(STAR_ITEM_TAG, starOneSlot_obj, starList);
            obj.SetActive(true);
        }
    }

    #endregion //Star

    #region State

    /// <summary>
    /// 設定狀態資訊
    /// </summary>
    private void SetState()
    {
        string atkTitle = string.Empty;
        int atk = 0;

        if (MonoBehaviourSingleton<DataManager>.Instance.CheckHaveUnit(unitID))
        {
            // Owned path: stats are computed by CharacterStatManager from the player's unit data
            // rather than read from master data.
            CharacterStatManager.Data data = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(unitID, unitData);

            if (MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(unitID) == CharCareerType.PHYSICAL)
            {
                atkTitle = "036000034";
                atk = MonoBehaviourSingleton<CharacterStatManager>.Instance.PhysicalAtk(data);
                // Only icon 2 depends on career type (1 for physical, 2 for magical); State sets
                // the icons for the other seven slots.
                type_Image[2].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 1);
            }
            else
            {
                atkTitle = "036000035";
                atk = MonoBehaviourSingleton<CharacterStatManager>.Instance.MagicalAtk(data);
                type_Image[2].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 2);
            }
            State
            (
                atkTitle,
                atk,
                MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(data, StatType.hp), // HP,
                MonoBehaviourSingleton<CharacterStatManager>.Instance.PhysicalDef(data), // 物防
                MonoBehaviourSingleton<CharacterStatManager>.Instance.MagicalDef(data), // 魔防
                MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(data, 0, StatType.crit_rate), // 爆擊率
                MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(data, 0, StatType.crit_resist_rate), // 爆傷抵抗率
                MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(data, 0, StatType.hit_rate), // 命中率
                MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(data, 0, StatType.dodge_rate) // 閃避率
            );
        }
        else
        {
            // Unowned path: master character data gives the values directly.
            APIClass.Master_Data_Char.Character_Data data = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitID);
            if (MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(unitID) == CharCareerType.PHYSICAL)
            {
                atkTitle = "036000034";
                // Casting float to int drops the fraction, e.g. 123.9 becomes 123.
                atk = (int)(float)data.p_atk;
                type_Image[2].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 1);
            }
            else
            {
                atkTitle = "036000035";
                atk = (int)(float)data.m_atk;
                type_Image[2].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 2);
            }

            State
            (
                atkTitle,
                atk,
                (int)(float)data.hp, // HP,
                (int)(float)data.p_def, // 物防
                (int)(float)data.m_def, // 魔防
                (float)data.crit_rate, // 爆擊率
                (float)data.crit_resist_rate, // 爆傷抵抗率
                (float)data.hit_rate, // 命中率
                (float)data.dodge_rate // 閃避率
            );
        }
    }

    /// <summary>
    /// 狀態
    /// </summary>
    private void State(string atkTitle, int atk, int hp, int pDef, int mDef, float crit, float critDef, float hit, float dodge)
    {
        // Each stat text at index i sits with type_Image[i]; rate values get a "%" suffix and
        // whole-number stats do not.
        states_text[0].text = Localization.GetString("036000036") + hp;
        states_text[1].text = Localization.GetString("036000039") + crit + "%";
        states_text[2].text = Localization.GetString(atkTitle) + atk;
        states_text[3].text = Localization.GetString("036000153") + critDef + "%";
        states_text[4].text = Localization.GetString("036000037") + pDef;
        states_text[5].text = Localization.GetString("036000041") + hit + "%";
        states_text[6].text = Localization.GetString("036000038") + mDef;
        states_text[7].text = Localization.GetString("036000040") + dodge + "%";

        // Index 2 is skipped here because SetState has already chosen that icon by career type.
        type_Image[0].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 3);
        type_Image[1].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 6);
        type_Image[3].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 7);
        type_Image[4].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 4);
        type_Image[5].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 8);
        type_Image[6].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 5);
        type_Image[7].sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + 9);
    }

    #endregion //State

    #region Skill

    /// <summary>
    /// 設定技能
    /// </summary>
    private void SetSkill()
    {
        // Old skill items are cleared before the fixed five are spawned again.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SKILL_ITEM_TAG, skillList);

        int maxSkill = 5;

        for (int i = 0; i < maxSkill; i++)
        {
            GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SKILL_ITEM_TAG, skillOneSlot_obj, skillList);
            // Each slot gets its position i, so the slot at position i shows the unit's i-th
            // skill.
            obj.GetComponent<PartyUnitSkill_Slot>().SetInfo(unitID, i);

            obj.SetActive(true);
        }
    }

    #endregion //Skill

    #region Fate

    /// <summary>
    /// 設定魂絆
    /// </summary>
    private void SetFate()
    {
        // Each fates_obj entry must carry a PartyFate_Slot, and its array position is the fate
        // index passed to it.
        for (int i = 0; i < fates_obj.Length; i++)
        {
            fates_obj[i].GetComponent<PartyFate_Slot>().SetInfo(unitID, i);
        }

    }

    #endregion //Fate

    /// <summary>
    /// Returns star and skill items to the pool; fate rows are scene objects and are left
    /// untouched.
    /// </summary>
    public void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(STAR_ITEM_TAG, starList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SKILL_ITEM_TAG, skillList);
    }

    #endregion //New Methods

    #region Callback


    #endregion //Callback
}
