/*
 * Mirrors one character's live combat numbers into public fields on the same GameObject, where
 * Unity can serialize them and show them in the Inspector. Update waits until a BasicAI is
 * attached, converts it once through CharacterStatManager into the cached m_Data, and from then on
 * calls UpdateStat every frame. UpdateStat turns running totals into averages only while
 * GameplayManager reports the Start state. Outside that state it still refreshes HP, base and
 * buffed stats, capped rates from the formula table, skill rates and a snapshot of active
 * statuses.
 */
using UnityEngine;
using ElneRo;
using System;

public class StatDisplay : MonoBehaviour
{
    /// <summary>
    /// Running damage totals and their per-second averages; this class only reads the totals, and
    /// each average is the total divided by GameplayManager.GameTimer, e.g. 1200 damage after 60 s
    /// gives averageDPS 20.
    /// </summary>
    public float allDamage, averageDPS;
    public float allCritDamage, averageCritDPS;
    public float allDamageSustain, averageSustain;
    public float critSustain, averageCritSustain;
    /// <summary>
    /// DOT averages are per tick rather than per second: averageDOTDamage is allDOTDamage over
    /// allDOTTick, so 300 damage over 15 ticks gives 20.
    /// </summary>
    public float allDOTDamage, averageDOTDamage, allDOTTick;
    public float allDOTWDDamage, averageDOTWDDamage, allDOTWDTick;

    /// <summary>
    /// Refreshed only during the Start state, so outside it the last value read stays visible.
    /// </summary>
    public float shieldValue;

    /// <summary>
    /// Healing, vampiric and reflect totals are shown as assigned elsewhere; no average or rate is
    /// derived from them here.
    /// </summary>
    public float allHeal;
    public float allHealed;
    public float allVampiric;
    public float allPctHealed;
    public float allReflect;
    public float allReflectSustain;

    /// <summary>
    /// Refreshed every frame whatever the game state, unlike the averages above.
    /// </summary>
    public float HP;
    public float maxHP;
    public float HPPct;

    /// <summary>
    /// Rebuilt from StatusManager on each UpdateStat call, one element per status id held by this
    /// character.
    /// </summary>
    public Status[] status;

    /// <summary>
    /// Flat stats: the CharacterStatManager base value plus the flat buff value from StatusManager.
    /// </summary>
    public float patk;
    public float matk;
    public float hp;
    public float pdef;
    public float mdef;
    /// <summary>
    /// Rate stats capped by limits read from the formula table on every call.
    /// </summary>
    public float crit_rate;
    public float crit_resist_rate;
    public float hit_rate;
    public float dodge_rate;

    /// <summary>
    /// Each is CharacterStatManager.SkillRate fed with the matching buff rate from StatusManager.
    /// </summary>
    public float patk_rate;
    public float matk_rate;
    public float pm_atk_rate;
    public float pdef_rate;
    public float mdef_rate;
    public float pm_def_rate;
    public float pdmg_reduction_rate;
    public float mdmg_reduction_rate;
    public float all_dmg_reduction_rate;
    public float heal_rate;
    public float healed_rate;
    public float crit_dmg_rate;
    public float crit_dmg_reduction_rate;
    public float shield_rate;
    public float penetration;
    public float cd_reduction_rate;
    public float hp_rate;
    public float energy_regen_rate;
    public float reflect_dmg_reduction_rate;
    public float all_dmg_rate;
    public float pm_atk;
    public float pm_def;
    public float max_hp_regen_rate;
    public float pdmg_rate;
    public float mdmg_rate;

    /// <summary>
    /// Null until a BasicAI is found; once set it is never cleared, and every stat below is read
    /// through it.
    /// </summary>
    private CharacterStatManager.Data m_Data;

    /// <summary>
    /// Calls GetComponent each frame until data exists; the frame that builds m_Data does not
    /// update stats, so the first values appear one frame later. After that the else branch runs
    /// even if the BasicAI is later removed, still reading the cached ai.
    /// </summary>
    void Update()
    {
        if (GetComponent<BasicAI>() != null && m_Data == null)
        {
            var ai = GetComponent<BasicAI>();
            m_Data = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(ai);
        }
        else if (m_Data != null)
        {
            UpdateStat();
        }
    }

    /// <summary>
    /// Runs once per frame after m_Data is built; every value is recomputed from the managers
    /// rather than accumulated, so the fields always show the current frame's state.
    /// </summary>
    void UpdateStat()
    {
        // Averages and shield are only recalculated in the Start state, so in any other state they
        // keep their last values.
        if (MonoBehaviourSingleton<GameplayManager>.Instance.GameState == GameplayManager.State.Start)
        {
            // A total must be positive before its average is recomputed, so averages stay at 0
            // until the first matching event.
            if (allDamage > 0)
            {
                averageDPS = allDamage / MonoBehaviourSingleton<GameplayManager>.Instance.GameTimer;
            }

            if (allCritDamage > 0)
            {
                averageCritDPS = allCritDamage / MonoBehaviourSingleton<GameplayManager>.Instance.GameTimer;
            }

            if (allDamageSustain > 0)
            {
                averageSustain = allDamageSustain / MonoBehaviourSingleton<GameplayManager>.Instance.GameTimer;
            }

            if (critSustain > 0)
            {
                averageCritSustain = critSustain / MonoBehaviourSingleton<GameplayManager>.Instance.GameTimer;
            }

            // Both the damage total and the tick count must be positive, so the per-tick division
            // never uses a zero tick count.
            if (allDOTDamage > 0 && allDOTTick > 0)
            {
                averageDOTDamage = allDOTDamage / allDOTTick;
            }

            if (allDOTWDDamage > 0 && allDOTWDTick > 0)
            {
                averageDOTWDDamage = allDOTWDDamage / allDOTWDTick;
            }

            // Reads one fixed status id with the last argument true, while the status loop below
            // passes false for every id.
            shieldValue = MonoBehaviourSingleton<StatusManager>.Instance.StatusValue("221", m_Data.ai, true);
        }

        HP = m_Data.ai.HP;
        maxHP = m_Data.ai.MaxHP;
        // Percentage of max HP on a 0–100 scale: 750 of 1000 gives 75.
        HPPct = (HP / maxHP) * 100;

        // Each flat stat adds StatValue for the type to GetBuffValue for the same type.
        patk = MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(m_Data, ENUM.StatType.p_atk) + MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.p_atk, false);
        matk = MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(m_Data, ENUM.StatType.m_atk) + MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.m_atk, false);
        hp = MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(m_Data, ENUM.StatType.hp) + MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.hp, false);
        pdef = MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(m_Data, ENUM.StatType.p_def) + MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.p_def, false);
        mdef = MonoBehaviourSingleton<CharacterStatManager>.Instance.StatValue(m_Data, ENUM.StatType.m_def) + MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.m_def, false);

        // The crit multiplier is used as read, while the cap goes through Utility.LoadInt to
        // become an int.
        var cri_mtp = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("cri_mtp").formula_value;
        int cri_max = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("cri_max").formula_value, 0);
        var crit_rate_buff = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.crit_rate, false);
        // The multiplier scales the rate before clamping: a multiplier of 0.5 and a RateValue of
        // 80 give 40, and a cap of 30 would lower that to 30; a cap of 0 forces the result to 0.
        crit_rate = Mathf.Clamp(
            cri_mtp * MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, crit_rate_buff, ENUM.StatType.crit_rate), 0, cri_max);

        // Crit resist has a cap but no multiplier or base, so it is RateValue clamped to 0 to its
        // cap.
        int cr_max = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("defcri_max").formula_value, 0);
        var crit_resist_rate_buff = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.crit_resist_rate, false);
        crit_resist_rate = Mathf.Clamp(
            MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, crit_resist_rate_buff, ENUM.StatType.crit_resist_rate), 0, cr_max);

        // Hit rate adds a base value from the table before clamping: base 90 plus a RateValue of
        // 15 is 105, which a cap of 100 reduces to 100.
        int base_hit = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("hit_base").formula_value, 0);
        int hit_max = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("hit_max").formula_value, 0);
        var hit_rate_buff = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.hit_rate, false);
        hit_rate = Mathf.Clamp(
            base_hit + MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, hit_rate_buff, ENUM.StatType.hit_rate), 0, hit_max);

        // Dodge follows the hit pattern: table base plus RateValue, clamped to 0 and the table
        // maximum.
        int base_dodge = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("dodge_base").formula_value, 0);
        int dodge_max = Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().formula_table_data.GetData("dodge_max").formula_value, 0);
        var dodge_rate_buff = MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.dodge_rate, false);
        dodge_rate = Mathf.Clamp(
            base_dodge + MonoBehaviourSingleton<CharacterStatManager>.Instance.RateValue(m_Data, dodge_rate_buff, ENUM.StatType.dodge_rate), 0, dodge_max);

        // These rates have no cap here; whatever SkillRate returns is shown as is.
        patk_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.p_atk_rate, false), ENUM.StatType.p_atk_rate);
        matk_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.m_atk_rate, false), ENUM.StatType.m_atk_rate);
        pm_atk_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.pm_atk_rate, false), ENUM.StatType.pm_atk_rate);
        pdef_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.p_def_rate, false), ENUM.StatType.p_def_rate);
        mdef_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.m_def_rate, false), ENUM.StatType.m_def_rate);
        pm_def_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.pm_def_rate, false), ENUM.StatType.pm_def_rate);
        pdmg_reduction_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.p_dmg_reduction_rate, false), ENUM.StatType.p_dmg_reduction_rate);
        mdmg_reduction_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.m_dmg_reduction_rate, false), ENUM.StatType.m_dmg_reduction_rate);
        heal_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.heal_rate, false), ENUM.StatType.heal_rate);
        healed_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.healed_rate, false), ENUM.StatType.healed_rate);
        crit_dmg_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.crit_dmg_rate, false), ENUM.StatType.crit_dmg_rate);
        crit_dmg_reduction_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.crit_dmg_reduction_rate, false), ENUM.StatType.crit_dmg_reduction_rate);
        shield_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.shield_rate, false), ENUM.StatType.shield_rate);
        all_dmg_reduction_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.all_dmg_reduction_rate, false), ENUM.StatType.all_dmg_reduction_rate);
        // Penetration, pm_atk and pm_def use the flat pair, SkillValue with GetBuffValue, instead
        // of the rate pair.
        penetration = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillValue(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.penetration, false), ENUM.StatType.penetration);
        cd_reduction_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.cd_reduction_rate, false), ENUM.StatType.cd_reduction_rate);
        hp_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.hp_rate, false), ENUM.StatType.hp_rate);
        energy_regen_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.energy_regen_rate, false), ENUM.StatType.energy_regen_rate);
        reflect_dmg_reduction_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.reflect_dmg_reduction_rate, false), ENUM.StatType.reflect_dmg_reduction_rate);
        all_dmg_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.all_dmg_rate, false), ENUM.StatType.all_dmg_rate);
        pm_atk = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillValue(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.pm_atk, false), ENUM.StatType.pm_atk);
        pm_def = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillValue(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffValue(m_Data.ai, ENUM.StatType.pm_def, false), ENUM.StatType.pm_def);
        max_hp_regen_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.max_hp_regen_rate, false), ENUM.StatType.max_hp_regen_rate);
        pdmg_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.p_dmg_rate, false), ENUM.StatType.p_dmg_rate);
        mdmg_rate = MonoBehaviourSingleton<CharacterStatManager>.Instance.SkillRate(m_Data, MonoBehaviourSingleton<StatusManager>.Instance.GetBuffRate(m_Data.ai, ENUM.StatType.m_dmg_rate, false), ENUM.StatType.m_dmg_rate);

        // A character with no entry in StatusList gets an empty array, so statuses from an earlier
        // frame do not linger.
        if (MonoBehaviourSingleton<StatusManager>.Instance.StatusList.ContainsKey(m_Data.ai))
        {
            // The array is sized to the number of status ids and filled in the dictionary's key
            // order, with s as the write index.
            status = new Status[MonoBehaviourSingleton<StatusManager>.Instance.StatusList[m_Data.ai].Count];
            var s = 0;
            foreach (string i in MonoBehaviourSingleton<StatusManager>.Instance.StatusList[m_Data.ai].Keys)
            {
                status[s] = new Status();
                status[s].id = i;
                // count is the number of entries stored under this id, i.e. how many instances are
                // stacked.
                status[s].count = MonoBehaviourSingleton<StatusManager>.Instance.StatusList[m_Data.ai][i].Count;
                // The type comes from the first entry only; its value is cast through int to
                // StatusManager.StatusType and shown as the enum name.
                status[s].type = ((StatusManager.StatusType)(int)MonoBehaviourSingleton<StatusManager>.Instance.StatusList[m_Data.ai][i][0].type).ToString();
                // Value and buff stat are queried per id with the flag false, the opposite of the
                // shield lookup above.
                status[s].value = MonoBehaviourSingleton<StatusManager>.Instance.StatusValue(i, m_Data.ai, false);
                status[s].buffStat = MonoBehaviourSingleton<StatusManager>.Instance.StatusBuffStat(i, m_Data.ai, false);
                s++;
            }
        }
        else
        {
            status = new Status[0];
        }
    }

    /// <summary>
    /// Serializable so Unity can show each element of the status array in the Inspector; it only
    /// holds data and has no behaviour.
    /// </summary>
    [Serializable]
    public class Status
    {
        public string id;
        public int count;
        public float value, rate;
        public float buffStat;
        public string type;
    }
}
