/*
 * Names every unit stat by a lowercase key. They are numbered from none = 0 through
 * penetration_rate = 35, with count and an alias after them.
 */
using UnityEngine;

namespace ENUM
{
    public enum StatType
    {
        none,
        p_atk,
        m_atk,
        hp,
        p_def,
        m_def,
        crit_rate,
        crit_resist_rate,
        hit_rate,
        dodge_rate,
        p_atk_rate,
        m_atk_rate,
        pm_atk_rate,
        p_def_rate,
        m_def_rate,
        pm_def_rate,
        p_dmg_reduction_rate,
        m_dmg_reduction_rate,
        all_dmg_reduction_rate,
        heal_rate,
        healed_rate,
        crit_dmg_rate,
        crit_dmg_reduction_rate,
        shield_rate,
        penetration,
        cd_reduction_rate,
        hp_rate,
        energy_regen_rate,
        reflect_dmg_reduction_rate,
        all_dmg_rate,
        pm_atk,
        pm_def,
        max_hp_regen_rate,
        p_dmg_rate,
        m_dmg_rate,
        penetration_rate,
        /// <summary>
        /// count is 36, the number of members before it. None is set to none, so it adds no value
        /// and does not shift count, and a 0 may print as either name.
        /// </summary>
        count,
        /// <summary>
        /// The name callers use for none.
        /// </summary>
        None = none,
    }
}
