using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using ElneRo;
using ENUM;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Works out a unit's stats, power and combat rolls from the master data, for the battle and for
/// the menus. A unit is described by a Data snapshot (level, stars, quality, skills, equipment and
/// bonus tables); in battle the snapshot carries its BasicAI, so buffs from StatusManager count.
/// Rates are percents (a crit_rate of 5 is 5%), as GetValueString shows them and as the formula
/// table caps them (LoadInt of cri_max, hit_max...).
/// </summary>
public class CharacterStatManager : MonoBehaviourSingleton<CharacterStatManager>
{
    /// <summary>
    /// One unit as the stat formulas read it. ai is the live unit in battle, null in menus.
    /// </summary>
    public class Data
    {
        public BasicAI ai;
        public string id;
        public int level;
        public int starLV;
        public int qualityLV;
        public int favoriteLV;
        public ObscuredInt[] skillLevel;
        /// <summary>
        /// One row per equipment slot (EquipType order): [0] enhance level, [1] quality, [2] star,
        /// [3] exp. Null for units without equipment (enemies).
        /// </summary>
        public ObscuredInt[][] equipInfo;
        /// <summary>
        /// Extra stats keyed by StatType name (guardians, fates, souls, bonds, practice), added to
        /// the unit's own value.
        /// </summary>
        public Dictionary<ObscuredString, ObscuredFloat> other;
        /// <summary>
        /// Enemy multipliers keyed by StatType name: {"hp": 1.5} gives one and a half times the hp.
        /// </summary>
        public Dictionary<ObscuredString, ObscuredFloat> adjustment;

        /// <summary>
        /// The guardian's stand-in unit: its stats are the row of its level in guardian_lv_data.
        /// </summary>
        internal bool isGuardian;
    }

    /// <summary>
    /// BasicAI.Type of the guardian's stand-in unit (AIManager.GenerateGuardianFakeAI).
    /// </summary>
    private const int GUARDIAN_TYPE = 999;

    /// <summary>
    /// Damage is multiplied by DEF_CONSTANT / (DEF_CONSTANT + defence): 1000 defence halves it.
    /// </summary>
    private const float DEF_CONSTANT = 1000f;

    /// <summary>
    /// Damage of a critical hit before crit_dmg_rate and crit_dmg_reduction_rate: one and a half.
    /// </summary>
    private const float CRIT_DAMAGE = 150f;

    /// <summary>
    /// The status whose value is a shield: hits take from it before they take from HP.
    /// </summary>
    private const string SHIELD_STATUS = "221";

    private static readonly StatType[] BASE_STATS = { StatType.hp, StatType.p_atk, StatType.p_def, StatType.m_atk, StatType.m_def };
    private static readonly StatType[] BASE_RATES = { StatType.crit_rate, StatType.crit_resist_rate, StatType.hit_rate, StatType.dodge_rate };

    /// <summary>
    /// Power by unit id, as the server sent it (SetPower) or as worked out here (GetPower).
    /// </summary>
    private Dictionary<string, int> m_PowerDict = new Dictionary<string, int>();

    /// <summary>
    /// Units whose power changed on this client (a level, an item, a soul...) and is worked out
    /// again on the next GetPower.
    /// </summary>
    private HashSet<string> m_DirtyPower = new HashSet<string>();

    protected override void OnAwake()
    {
        // The power cache is kept with the menus that fill it.
        DontDestroyOnLoad(gameObject);
    }

    #region ConvertToData
    /// <summary>
    /// The live unit as it stands now.
    /// </summary>
    public Data ConvertToData(BasicAI ai)
    {
        Data data = new Data();
        if (ai == null)
        {
            return data;
        }
        data.ai = ai;
        data.id = ai.ID;
        data.level = ai.LV;
        data.starLV = ai.StarLV;
        data.qualityLV = ai.QualityLV;
        data.favoriteLV = ai.FavoriteLV;
        data.skillLevel = ai.SkillLevel;
        data.equipInfo = ai.EquipInfo;
        data.other = ai.Other;
        data.adjustment = ai.Adjustment;
        data.isGuardian = ai.Type == GUARDIAN_TYPE;
        return data;
    }

    /// <summary>
    /// One of the player's own units, with its bonus tables (DataManager.OtherBonus).
    /// </summary>
    public Data ConvertToData(string unitId, APIClass.Player_Unit.Unit_Data unit)
    {
        if (unit == null)
        {
            Data data = new Data();
            data.id = unitId;
            return data;
        }
        return UnitData(unitId, unit.lv, unit.star_lv, unit.quality_lv, unit.favorite_lv, unit.skill_info, unit.equip_info, OtherBonus(unitId, unit.favorite_lv));
    }

    /// <summary>
    /// One enemy of an enemy group: every skill at the group's skill level, no equipment.
    /// </summary>
    public Data ConvertToData(APIClass.Master_Data_Month.Enemy_Group_Data.Enemy_List enemy)
    {
        Data data = new Data();
        data.id = enemy.id;
        data.level = enemy.lv;
        data.starLV = 1;
        data.qualityLV = 1;
        data.favoriteLV = 0;
        data.skillLevel = SameSkillLevel(enemy.id, enemy.skill_lv);
        data.other = new Dictionary<ObscuredString, ObscuredFloat>();
        data.adjustment = enemy.adjustment != null ? enemy.adjustment : new Dictionary<ObscuredString, ObscuredFloat>();
        return data;
    }

    /// <summary>
    /// A friend's unit lent for the stage; its bonuses come with it (addition_ability_info).
    /// </summary>
    public Data ConvertToData(APIClass.Support_Unit_Data support)
    {
        return UnitData(support.unit_id, support.lv, support.star_lv, support.quality_lv, support.favorite_lv, support.skill_info, support.equip_info, support.addition_ability_info);
    }

    /// <summary>
    /// One unit of the arena opponent's team (Player_User_Teaminfo).
    /// </summary>
    public Data ConvertToData(APIClass.Player_User_Teaminfo.Teaminfo_Data team)
    {
        return UnitData(team.unit_id, team.lv, team.star_lv, team.quality_lv, team.favorite_lv, team.skill_info, team.equip_info, team.addition_ability_info);
    }

    /// <summary>
    /// The guardian in use: its level decides its stats and its skill level.
    /// </summary>
    public Data ConvertToData(APIClass.Player_Guardian.Guardian_Data guardian)
    {
        Data data = new Data();
        data.isGuardian = true;
        data.level = guardian.guardian_lv;
        data.starLV = 1;
        data.qualityLV = 1;
        data.skillLevel = new ObscuredInt[] { Mathf.Max(1, guardian.guardian_lv) };
        data.other = new Dictionary<ObscuredString, ObscuredFloat>();
        data.adjustment = new Dictionary<ObscuredString, ObscuredFloat>();
        return data;
    }

    /// <summary>
    /// A character of the battle test party (GameplayTestManager).
    /// </summary>
    public Data ConvertToData(GameplayTestManager.PartyTest.Character character)
    {
        ObscuredInt[][] equipInfo = null;
        if (character.equipment != null)
        {
            // The test party keeps each slot as {level, star_lv, quality_lv}; the rows are laid
            // out as the server's equip_info.
            equipInfo = new ObscuredInt[(int)EquipType.Count][];
            for (int i = 0; i < equipInfo.Length; i++)
            {
                string key = i.ToString();
                if (character.equipment.ContainsKey(key))
                {
                    var equip = character.equipment.GetData(key);
                    equipInfo[i] = new ObscuredInt[] { equip.level, equip.quality_lv, equip.star_lv, 0 };
                }
            }
        }
        return UnitData(character.id, character.level, character.star_lv, character.quality_lv, character.favorite_lv, character.skill_lvs, equipInfo, character.other);
    }

    /// <summary>
    /// A unit described with the server's unit fields (own, lent, the arena opponent's or the
    /// test party's): its bonus table as given (none when null), no enemy adjustment.
    /// </summary>
    private static Data UnitData(string id, int level, int starLV, int qualityLV, int favoriteLV, ObscuredInt[] skillLevel, ObscuredInt[][] equipInfo, Dictionary<ObscuredString, ObscuredFloat> other)
    {
        Data data = new Data();
        data.id = id;
        data.level = level;
        data.starLV = starLV;
        data.qualityLV = qualityLV;
        data.favoriteLV = favoriteLV;
        data.skillLevel = skillLevel;
        data.equipInfo = equipInfo;
        data.other = other != null ? other : new Dictionary<ObscuredString, ObscuredFloat>();
        data.adjustment = new Dictionary<ObscuredString, ObscuredFloat>();
        return data;
    }

    private ObscuredInt[] SameSkillLevel(string charId, int level)
    {
        int count = 0;
        var master = GameAPI.Instance.GetMaster_Data_Char();
        if (charId != null && master.char_skill_data.ContainsKey(charId))
        {
            count = master.char_skill_data.GetData(charId).skill_list.Count;
        }
        ObscuredInt[] levels = new ObscuredInt[Mathf.Max(count, 1)];
        for (int i = 0; i < levels.Length; i++)
        {
            levels[i] = level;
        }
        return levels;
    }

    private Dictionary<ObscuredString, ObscuredFloat> OtherBonus(string unitId, int favoriteLV)
    {
        try
        {
            return DataManager.Instance.OtherBonus(unitId, favoriteLV);
        }
        catch (Exception e)
        {
            // A bonus table missing from the master data leaves the unit without bonuses rather
            // than breaking the screen that asked.
            Debug.LogWarning("CharacterStatManager: no bonus for unit " + unitId + " (" + e.Message + ")");
            return new Dictionary<ObscuredString, ObscuredFloat>();
        }
    }
    #endregion

    #region Stats
    /// <summary>
    /// The unit's own value of a stat, without buffs: base and growth (level, stars, quality),
    /// equipment, bonus tables, then the enemy adjustment.
    /// </summary>
    public int StatValue(Data data, StatType type)
    {
        return Mathf.RoundToInt(OwnValue(data, type));
    }

    /// <summary>
    /// A chance stat (crit, crit resist, hit, dodge) with the buff rate given by the caller.
    /// </summary>
    public float RateValue(Data data, float buffRate, StatType type)
    {
        return OwnValue(data, type) + buffRate;
    }

    /// <summary>
    /// A percent modifier (p_atk_rate, heal_rate, cd_reduction_rate...) with the buff rate given by
    /// the caller.
    /// </summary>
    public float SkillRate(Data data, float buffRate, StatType type)
    {
        return OwnValue(data, type) + buffRate;
    }

    /// <summary>
    /// A flat extra (pm_atk, pm_def, penetration) with the buff value given by the caller.
    /// </summary>
    public float SkillValue(Data data, float buffValue, StatType type)
    {
        return OwnValue(data, type) + buffValue;
    }

    /// <summary>
    /// Max HP with hp buffs and hp_rate; at least 1.
    /// </summary>
    public float MaxHP(Data data)
    {
        float hp = (OwnValue(data, StatType.hp) + BuffValue(data, StatType.hp, false)) * (1f + Rate(data, StatType.hp_rate, false) / 100f);
        return Mathf.Max(1f, hp);
    }

    public int PhysicalAtk(Data data)
    {
        return Mathf.RoundToInt(Attack(data, true, false));
    }

    public int MagicalAtk(Data data)
    {
        return Mathf.RoundToInt(Attack(data, false, false));
    }

    public int PhysicalDef(Data data)
    {
        return Mathf.RoundToInt(Defence(data, true, false));
    }

    public int MagicalDef(Data data)
    {
        return Mathf.RoundToInt(Defence(data, false, false));
    }

    /// <summary>
    /// Attack with buffs: (p_atk + buff) raised by p_atk_rate and pm_atk_rate, plus pm_atk.
    /// shouldCheck uses up one-shot buffs as StatusManager does.
    /// </summary>
    private float Attack(Data data, bool isPhysical, bool shouldCheck)
    {
        return isPhysical
            ? Buffed(data, StatType.p_atk, StatType.p_atk_rate, StatType.pm_atk_rate, StatType.pm_atk, shouldCheck)
            : Buffed(data, StatType.m_atk, StatType.m_atk_rate, StatType.pm_atk_rate, StatType.pm_atk, shouldCheck);
    }

    /// <summary>
    /// Defence with buffs, in the same way from p_def (m_def), its rate, pm_def_rate and pm_def.
    /// </summary>
    private float Defence(Data data, bool isPhysical, bool shouldCheck)
    {
        return isPhysical
            ? Buffed(data, StatType.p_def, StatType.p_def_rate, StatType.pm_def_rate, StatType.pm_def, shouldCheck)
            : Buffed(data, StatType.m_def, StatType.m_def_rate, StatType.pm_def_rate, StatType.pm_def, shouldCheck);
    }

    /// <summary>
    /// (stat + buff) raised by its own rate and the shared rate, plus the shared flat value; at
    /// least 0.
    /// </summary>
    private float Buffed(Data data, StatType stat, StatType rate, StatType sharedRate, StatType sharedValue, bool shouldCheck)
    {
        float value = OwnValue(data, stat) + BuffValue(data, stat, shouldCheck);
        value *= 1f + (Rate(data, rate, shouldCheck) + Rate(data, sharedRate, shouldCheck)) / 100f;
        value += OwnValue(data, sharedValue) + BuffValue(data, sharedValue, shouldCheck);
        return Mathf.Max(0f, value);
    }

    /// <summary>
    /// A percent modifier with the unit's buffs.
    /// </summary>
    private float Rate(Data data, StatType type, bool shouldCheck)
    {
        return OwnValue(data, type) + BuffRate(data, type, shouldCheck);
    }

    private float BuffValue(Data data, StatType type, bool shouldCheck)
    {
        return data.ai != null ? StatusManager.Instance.GetBuffValue(data.ai, type, shouldCheck) : 0f;
    }

    private float BuffRate(Data data, StatType type, bool shouldCheck)
    {
        return data.ai != null ? StatusManager.Instance.GetBuffRate(data.ai, type, shouldCheck) : 0f;
    }

    private float OwnValue(Data data, StatType type)
    {
        if (data == null)
        {
            return 0f;
        }

        float value = data.isGuardian ? GuardianValue(data, type) : CharacterValue(data, type) + EquipValue(data, type);
        value += TableValue(data.other, type, 0f);
        value *= TableValue(data.adjustment, type, 1f);
        return value;
    }

    /// <summary>
    /// The character row: for hp and the attacks and defences, base + level growth + star growth +
    /// the rarity row of its stars, raised by the quality row as a percent (as EquipStatManager
    /// does for equipment); for the chance stats base + level growth; nothing else.
    /// </summary>
    private float CharacterValue(Data data, StatType type)
    {
        if (!Utility.StringCheck(data.id) || !GameAPI.Instance.GetMaster_Data_Char().character_data.ContainsKey(data.id))
        {
            return 0f;
        }

        var character = DataManager.Instance.GetCharacterData(data.id);
        string name = type.ToString();
        int level = Mathf.Max(1, data.level);

        if (Array.IndexOf(BASE_STATS, type) >= 0)
        {
            float value = FieldValue(character, name) + FieldValue(character, name + "_grow") * (level - 1) + FieldValue(character, name + "_grow_star") * Mathf.Max(0, data.starLV - 1);
            var seldom = GameAPI.Instance.GetMaster_Data_Seldom();
            if (seldom.char_rarity_data != null && seldom.char_rarity_data.ContainsKey(data.starLV.ToString()))
            {
                value += FieldValue(DataManager.Instance.GetCharacterRarityData(data.starLV), name + "_grow");
            }
            if (seldom.char_quality_data != null && seldom.char_quality_data.ContainsKey(data.qualityLV.ToString()))
            {
                value *= 1f + FieldValue(DataManager.Instance.GetCharacterQualityData(data.qualityLV), name + "_grow") / 100f;
            }
            return value;
        }

        if (Array.IndexOf(BASE_RATES, type) >= 0)
        {
            return FieldValue(character, name) + FieldValue(character, name + "_grow") * (level - 1);
        }

        return 0f;
    }

    /// <summary>
    /// The equipment that gives this stat: each slot's piece (its awakened one past the awake
    /// star) through EquipStatManager, flat stats by StatValue and the others by RateValue.
    /// </summary>
    private float EquipValue(Data data, StatType type)
    {
        if (data.equipInfo == null || !Utility.StringCheck(data.id) || !GameAPI.Instance.GetMaster_Data_Char().char_equip_data.ContainsKey(data.id))
        {
            return 0f;
        }

        var equipData = GameAPI.Instance.GetMaster_Data_Seldom().equip_data;
        float value = 0f;
        for (int i = 0; i < data.equipInfo.Length && i < (int)EquipType.Count; i++)
        {
            ObscuredInt[] row = data.equipInfo[i];
            // An empty slot or one at enhance level 0 gives nothing.
            if (row == null || row.Length < 3 || row[0] <= 0)
            {
                continue;
            }

            int level = row[0];
            int quality = row[1];
            int star = row[2];
            string key = DataManager.Instance.GetEquipName(data.id, (EquipType)i, star);
            if (!Utility.StringCheck(key) || equipData == null || !equipData.ContainsKey(key))
            {
                continue;
            }

            if ((StatType)(int)DataManager.Instance.GetEquipData(key).value_type != type)
            {
                continue;
            }

            value += DataManager.Instance.CheckisStatValue((int)type)
                ? EquipStatManager.Instance.StatValue(key, level, star, quality, type)
                : EquipStatManager.Instance.RateValue(key, level, star, quality, type);
        }

        return value;
    }

    /// <summary>
    /// The guardian's level row, read by stat name (guardian_lv_data has a column per stat).
    /// </summary>
    private float GuardianValue(Data data, StatType type)
    {
        var table = GameAPI.Instance.GetMaster_Data_Seldom().guardian_lv_data;
        string key = data.level.ToString();
        if (table == null || !table.ContainsKey(key))
        {
            return 0f;
        }
        return FieldValue(DataManager.Instance.GetGuardian_Lv_Data(data.level), type.ToString());
    }

    private static float TableValue(Dictionary<ObscuredString, ObscuredFloat> table, StatType type, float missing)
    {
        if (table == null)
        {
            return missing;
        }
        string name = type.ToString();
        foreach (var pair in table)
        {
            if ((string)pair.Key == name)
            {
                return pair.Value;
            }
        }
        return missing;
    }

    /// <summary>
    /// A numeric column of a master row by name; 0 when the row has no such column.
    /// </summary>
    private static float FieldValue(object row, string name)
    {
        if (row == null || row.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance) == null)
        {
            return 0f;
        }
        return Utility.GetValue<float>(row, name);
    }
    #endregion

    #region Power
    /// <summary>
    /// The unit's power, kept per unit: the server's value until ShouldCheckPower marks it changed,
    /// then worked out here from the unit's data.
    /// </summary>
    public int GetPower(string unitId)
    {
        if (unitId == null)
        {
            return 0;
        }

        int power;
        if (!m_DirtyPower.Contains(unitId) && m_PowerDict.TryGetValue(unitId, out power))
        {
            return power;
        }

        var units = GameAPI.Instance.GetPlayer_Unit();
        if (units == null || units.unit_data == null || !units.unit_data.ContainsKey(unitId))
        {
            return 0;
        }

        power = Power(ConvertToData(unitId, DataManager.Instance.GetUnitData(unitId)));
        m_PowerDict[unitId] = power;
        m_DirtyPower.Remove(unitId);
        return power;
    }

    /// <summary>
    /// The server's power of a unit (every Player_Unit reply).
    /// </summary>
    public void SetPower(string unitId, int power)
    {
        m_PowerDict[unitId] = power;
        m_DirtyPower.Remove(unitId);
    }

    /// <summary>
    /// Something the power depends on changed; the next GetPower works it out again.
    /// </summary>
    public void ShouldCheckPower(string unitId)
    {
        if (unitId != null)
        {
            m_DirtyPower.Add(unitId);
        }
    }

    /// <summary>
    /// Power from power_table_data: each row weighs one stat (value_type) at power per value_power;
    /// plus skill_power of skill_power_table_data for each learnt skill level. In battle the stats
    /// include the unit's buffs; shouldCheck uses up one-shot buffs as StatusManager does.
    /// </summary>
    public int Power(Data data, bool shouldCheck = true)
    {
        if (data == null)
        {
            return 0;
        }

        var seldom = GameAPI.Instance.GetMaster_Data_Seldom();
        float power = 0f;
        if (seldom.power_table_data != null && seldom.power_table_data.Count > 0)
        {
            foreach (string key in seldom.power_table_data.data_Dict.Keys)
            {
                var row = seldom.power_table_data.GetData(key);
                StatType type = (StatType)row.value_type;
                float value = OwnValue(data, type) + BuffValue(data, type, shouldCheck);
                power += value / Mathf.Max(1, row.value_power) * row.power;
            }
        }
        else
        {
            foreach (StatType type in BASE_STATS)
            {
                power += OwnValue(data, type) + BuffValue(data, type, shouldCheck);
            }
        }

        if (data.skillLevel != null && seldom.skill_power_table_data != null)
        {
            foreach (ObscuredInt level in data.skillLevel)
            {
                string key = ((int)level).ToString();
                if (level > 0 && seldom.skill_power_table_data.ContainsKey(key))
                {
                    power += seldom.skill_power_table_data.GetData(key).skill_power;
                }
            }
        }

        return Mathf.RoundToInt(power);
    }
    #endregion

    #region Combat
    /// <summary>
    /// Whether an attack lands: the attacker's chance (hit_base + hit rate, capped at hit_max) less
    /// the target's (dodge_base + dodge rate, capped at dodge_max), in percent.
    /// </summary>
    public bool Hit(Data from, Data to)
    {
        float hit = Mathf.Clamp(Formula("hit_base", 100f) + RateValue(from, BuffRate(from, StatType.hit_rate, true), StatType.hit_rate), 0f, Formula("hit_max", 100f));
        float dodge = Mathf.Clamp(Formula("dodge_base", 0f) + RateValue(to, BuffRate(to, StatType.dodge_rate, true), StatType.dodge_rate), 0f, Formula("dodge_max", 100f));
        return UnityEngine.Random.Range(0f, 100f) < hit - dodge;
    }

    /// <summary>
    /// Whether a landed attack is critical: cri_mtp times the crit rate (capped at cri_max) less
    /// the target's crit resist (capped at defcri_max), in percent.
    /// </summary>
    public bool Critical(Data from, Data to)
    {
        float crit = Mathf.Clamp(Formula("cri_mtp", 1f) * RateValue(from, BuffRate(from, StatType.crit_rate, true), StatType.crit_rate), 0f, Formula("cri_max", 100f));
        float resist = Mathf.Clamp(RateValue(to, BuffRate(to, StatType.crit_resist_rate, true), StatType.crit_resist_rate), 0f, Formula("defcri_max", 100f));
        return UnityEngine.Random.Range(0f, 100f) < crit - resist;
    }

    /// <summary>
    /// An effect's cool-down (skill_cd) shortened by cd_reduction_rate percent.
    /// </summary>
    public float CDReductionTime(Data data, string effectId)
    {
        var effects = GameAPI.Instance.GetMaster_Data_Char().effect_data;
        if (effectId == null || !effects.ContainsKey(effectId))
        {
            return 0f;
        }
        float rate = Mathf.Clamp(Rate(data, StatType.cd_reduction_rate, false), 0f, 100f);
        return Mathf.Max(0f, effects.GetData(effectId).skill_cd * (1f - rate / 100f));
    }

    /// <summary>
    /// The special skill is awakened (slot "6" replaces slot "2") once the weapon has a star, as
    /// the type 2 fate asks, and the character has a slot 6.
    /// </summary>
    public bool IsSkillAwaken(Data data)
    {
        if (data == null || data.equipInfo == null || data.equipInfo.Length <= (int)EquipType.Weapon || !Utility.StringCheck(data.id))
        {
            return false;
        }
        var skills = GameAPI.Instance.GetMaster_Data_Char().char_skill_data;
        if (!skills.ContainsKey(data.id) || !skills.GetData(data.id).skill_list.ContainsKey("6"))
        {
            return false;
        }
        ObscuredInt[] weapon = data.equipInfo[(int)EquipType.Weapon];
        return weapon != null && weapon.Length > (int)UnitEquipIndex.star_lv && weapon[(int)UnitEquipIndex.star_lv] > 0;
    }

    /// <summary>
    /// The numbers of one effect cast by from on to. The effect's kind (skill_type) picks the
    /// computation; formula is the effect's resource name. The effect's parameters scale with the
    /// skill level as the skill description shows them: A = a + (lv - 1) b, F = f + (lv - 1) g,
    /// C = c + (lv - 1) e, and d as given. "Power" below is the attack of the effect's kind
    /// (skill_atttribute_type 1 physical, 2 magical, else the caster's career).
    /// <list type="bullet">
    /// <item>Attack (int): power x A% + F, less defence, raised by damage rates, critical hits,
    /// element bonus, lowered by damage reductions and the target's shield; at least 1.</item>
    /// <item>Heal (int): power x A% + F, raised by heal_rate and the target's healed_rate.</item>
    /// <item>Buff, Debuff, Entry (object[]): rate A, value F, statValue C, duration d.</item>
    /// <item>DOT damage and heal (object[]): value per tick (power x A% + F), tick C (1 s when
    /// unset), duration d.</item>
    /// <item>Removal (object[]): chance A, count F. DOT removal: chance A, count F, duration d.</item>
    /// <item>Reflect (int): A% of the damage the target dealt last, plus F.</item>
    /// <item>Repel (int): the effect's repel_distance, or F.</item>
    /// <item>Energy (float): A + F, raised by energy_regen_rate.</item>
    /// </list>
    /// T is int or float (the first number) or object[] (all of them).
    /// </summary>
    public T GetFormulaValue<T>(string formula, Data from, Data to, string effectId, int index, bool isCritical = false)
    {
        object[] values = FormulaValues(formula, from, to, effectId, index, isCritical);
        if (typeof(T) == typeof(object[]))
        {
            return (T)(object)values;
        }
        float first = values.Length > 0 ? Utility.LoadFloat(values[0]) : 0f;
        if (typeof(T) == typeof(int))
        {
            return (T)(object)Mathf.RoundToInt(first);
        }
        if (typeof(T) == typeof(float))
        {
            return (T)(object)first;
        }
        return (T)Convert.ChangeType(first, typeof(T));
    }

    private object[] FormulaValues(string formula, Data from, Data to, string effectId, int index, bool isCritical)
    {
        var effects = GameAPI.Instance.GetMaster_Data_Char().effect_data;
        if (effectId == null || !effects.ContainsKey(effectId))
        {
            Debug.LogWarning("CharacterStatManager: no effect " + effectId + " for " + formula);
            return new object[] { 0f, 0f, 0f, 0f };
        }

        var effect = effects.GetData(effectId);
        int lv = SkillLevel(from, index);
        float a = effect.parameter_a + (lv - 1) * effect.parameter_b;
        float f = effect.parameter_f + (lv - 1) * effect.parameter_g;
        float c = effect.parameter_c + (lv - 1) * effect.parameter_e;
        float d = effect.parameter_d;
        bool isPhysical = IsPhysical(from, effect);

        switch ((SkillManager.SkillType)(int)effect.skill_type)
        {
            case SkillManager.SkillType.Attack:
                return new object[] { Damage(from, to, effect, isPhysical, a, f, isCritical) };
            case SkillManager.SkillType.Heal:
                {
                    float heal = Attack(from, isPhysical, true) * a / 100f + f;
                    heal *= 1f + (Rate(from, StatType.heal_rate, true) + Rate(to, StatType.healed_rate, true)) / 100f;
                    return new object[] { Mathf.Max(0f, heal) };
                }
            case SkillManager.SkillType.Buff:
            case SkillManager.SkillType.Debuff:
            case SkillManager.SkillType.Entry:
                return new object[] { a, f, c, d };
            case SkillManager.SkillType.DOTDmg:
            case SkillManager.SkillType.DOTHeal:
                return new object[] { Mathf.Max(0f, Attack(from, isPhysical, true) * a / 100f + f), c > 0f ? c : 1f, d };
            case SkillManager.SkillType.Removal:
                return new object[] { a, f };
            case SkillManager.SkillType.DOTRemoveNStatus:
            case SkillManager.SkillType.DOTRemovePStatus:
                return new object[] { a, f, d };
            case SkillManager.SkillType.Reflect:
                {
                    float reflect = (to != null && to.ai != null ? to.ai.LastAtk : 0) * a / 100f + f;
                    reflect *= 1f - Mathf.Clamp(Rate(to, StatType.reflect_dmg_reduction_rate, true), 0f, 100f) / 100f;
                    return new object[] { Mathf.Max(0f, reflect) };
                }
            case SkillManager.SkillType.Repel:
                return new object[] { (float)(effect.repel_distance > 0 ? (int)effect.repel_distance : Mathf.RoundToInt(f)) };
            case SkillManager.SkillType.Energy:
                return new object[] { (a + f) * (1f + Rate(from, StatType.energy_regen_rate, true) / 100f) };
            default:
                return new object[] { a, f, c, d };
        }
    }

    private float Damage(Data from, Data to, APIClass.Master_Data_Char.Effect_Data effect, bool isPhysical, float a, float f, bool isCritical)
    {
        float damage = Attack(from, isPhysical, true) * a / 100f + f;

        float defence = Mathf.Max(0f, Defence(to, isPhysical, true) - (OwnValue(from, StatType.penetration) + BuffValue(from, StatType.penetration, true)));
        damage *= DEF_CONSTANT / (DEF_CONSTANT + defence);

        float dealt = Rate(from, StatType.all_dmg_rate, true) + Rate(from, isPhysical ? StatType.p_dmg_rate : StatType.m_dmg_rate, true);
        float taken = Rate(to, StatType.all_dmg_reduction_rate, true) + Rate(to, isPhysical ? StatType.p_dmg_reduction_rate : StatType.m_dmg_reduction_rate, true);
        damage *= Mathf.Max(0f, 1f + dealt / 100f) * Mathf.Clamp01(1f - taken / 100f);

        if (isCritical)
        {
            float crit = CRIT_DAMAGE + Rate(from, StatType.crit_dmg_rate, true) - Rate(to, StatType.crit_dmg_reduction_rate, true);
            damage *= Mathf.Max(100f, crit) / 100f;
        }

        damage *= 1f + ElementBonus(from, to) / 100f;

        int result = Mathf.Max(1, Mathf.RoundToInt(damage));

        // The target's shield (status 221, raised by its shield_rate) takes the hit first.
        if (to != null && to.ai != null && StatusManager.Instance.HasStatus(SHIELD_STATUS, to.ai))
        {
            float shield = StatusManager.Instance.StatusValue(SHIELD_STATUS, to.ai, false) * (1f + Rate(to, StatType.shield_rate, false) / 100f);
            int absorbed = Mathf.Min(result, Mathf.FloorToInt(shield));
            if (absorbed > 0)
            {
                StatusManager.Instance.CheckStatus(SHIELD_STATUS, to.ai, absorbed);
                result -= absorbed;
            }
        }

        return result;
    }

    /// <summary>
    /// attributes_data, keyed by the attacker's attribute_type: bonus_value percent more damage on
    /// a target of target_attribute.
    /// </summary>
    private float ElementBonus(Data from, Data to)
    {
        var characters = GameAPI.Instance.GetMaster_Data_Char().character_data;
        var attributes = GameAPI.Instance.GetMaster_Data_Seldom().attributes_data;
        if (from == null || to == null || attributes == null || !Utility.StringCheck(from.id) || !Utility.StringCheck(to.id)
            || !characters.ContainsKey(from.id) || !characters.ContainsKey(to.id))
        {
            return 0f;
        }
        string key = ((int)DataManager.Instance.GetCharacterData(from.id).attribute_type).ToString();
        if (!attributes.ContainsKey(key))
        {
            return 0f;
        }
        var attribute = DataManager.Instance.GetAttribute(key);
        return attribute.target_attribute == (int)DataManager.Instance.GetCharacterData(to.id).attribute_type ? attribute.bonus_value : 0f;
    }

    private bool IsPhysical(Data from, APIClass.Master_Data_Char.Effect_Data effect)
    {
        switch ((int)effect.skill_atttribute_type)
        {
            case 1:
                return true;
            case 2:
                return false;
        }
        if (from == null || from.isGuardian || !Utility.StringCheck(from.id) || !GameAPI.Instance.GetMaster_Data_Char().character_data.ContainsKey(from.id))
        {
            // The guardian (and a unit without a character row) strikes with its better attack.
            return from == null || OwnValue(from, StatType.p_atk) >= OwnValue(from, StatType.m_atk);
        }
        return DataManager.Instance.GetCharCareerType(from.id) == CharCareerType.PHYSICAL;
    }

    /// <summary>
    /// The level of the skill in that slot of the caster's skill list; 1 when unknown.
    /// </summary>
    private static int SkillLevel(Data from, int index)
    {
        if (from == null || from.skillLevel == null || index < 0 || index >= from.skillLevel.Length)
        {
            return 1;
        }
        return Mathf.Max(1, from.skillLevel[index]);
    }

    /// <summary>
    /// A value of formula_table_data, or the given one when the table lacks it.
    /// </summary>
    private static float Formula(string key, float missing)
    {
        var table = GameAPI.Instance.GetMaster_Data_Seldom().formula_table_data;
        return table != null && table.ContainsKey(key) ? table.GetData(key).formula_value : missing;
    }
    #endregion
}
