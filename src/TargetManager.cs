using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ElneRo;
using ENUM;

/// <summary>
/// Picks the units an effect lands on, from its target_faction (whose side), target_type (how
/// they are chosen), target_value_type and value_sorting (for choices by a value) and
/// target_count (how many; 0 or less for all of them). Only living units on the field count.
/// </summary>
public class TargetManager : MonoBehaviourSingleton<TargetManager>
{
    /// <summary>
    /// The targets of effectData cast by ai, nearest or best first. Never null.
    /// </summary>
    public BasicAI[] GetTarget(BasicAI ai, APIClass.Master_Data_Char.Effect_Data effectData)
    {
        if (ai == null || effectData == null)
        {
            return new BasicAI[0];
        }

        TargetFaction faction = (TargetFaction)(int)effectData.target_faction;
        TargetType type = (TargetType)(int)effectData.target_type;

        if (faction == TargetFaction.Self || type == TargetType.Self)
        {
            return ai.IsDead ? new BasicAI[0] : new BasicAI[] { ai };
        }

        List<BasicAI> pool = Pool(ai, faction);
        bool descending = (int)effectData.value_sorting != 0;
        int valueType = effectData.target_value_type;

        switch (type)
        {
            case TargetType.Near:
                pool = pool.OrderBy(t => Distance(ai, t)).ToList();
                break;
            case TargetType.Far:
                pool = pool.OrderByDescending(t => Distance(ai, t)).ToList();
                break;
            case TargetType.Random:
                pool = pool.OrderBy(t => Random.Range(0f, 1f)).ToList();
                break;
            case TargetType.Value:
                {
                    // The stat named by target_value_type, lowest first (value_sorting 0) or
                    // highest first.
                    StatType stat = (StatType)valueType;
                    var stats = MonoBehaviourSingleton<CharacterStatManager>.Instance;
                    pool = descending
                        ? pool.OrderByDescending(t => stats.StatValue(stats.ConvertToData(t), stat)).ToList()
                        : pool.OrderBy(t => stats.StatValue(stats.ConvertToData(t), stat)).ToList();
                    break;
                }
            case TargetType.Last:
                // The one who hit the caster last, when it is still a candidate; otherwise the
                // nearest.
                pool = pool.OrderBy(t => t == ai.LastAttackerAI ? 0 : 1).ThenBy(t => Distance(ai, t)).ToList();
                break;
            case TargetType.Attribute:
                pool = pool.Where(t => Attribute(t) == valueType).OrderBy(t => Distance(ai, t)).ToList();
                break;
            case TargetType.Melee:
                pool = pool.Where(t => Range(t) <= 1).OrderBy(t => Distance(ai, t)).ToList();
                break;
            case TargetType.MidRange:
                pool = pool.Where(t => Range(t) == 2).OrderBy(t => Distance(ai, t)).ToList();
                break;
            case TargetType.Range:
                pool = pool.Where(t => Range(t) >= 3).OrderBy(t => Distance(ai, t)).ToList();
                break;
            case TargetType.Current:
                // The caster's current targets first, then the nearest.
                pool = pool.OrderBy(t => IsCurrent(ai, t) ? 0 : 1).ThenBy(t => Distance(ai, t)).ToList();
                break;
            case TargetType.Status:
                // Units carrying the status numbered target_value_type.
                pool = pool.Where(t => MonoBehaviourSingleton<StatusManager>.Instance.HasStatus(valueType.ToString(), t)).OrderBy(t => Distance(ai, t)).ToList();
                break;
            case TargetType.HP:
                // Lowest share of HP first (value_sorting 0) or highest first.
                pool = descending ? pool.OrderByDescending(t => t.HPPct).ToList() : pool.OrderBy(t => t.HPPct).ToList();
                break;
            case TargetType.All:
            default:
                pool = pool.OrderBy(t => Distance(ai, t)).ToList();
                break;
        }

        int count = effectData.target_count;
        if (count > 0 && pool.Count > count)
        {
            pool = pool.GetRange(0, count);
        }

        return pool.ToArray();
    }

    /// <summary>
    /// The middle of the targets' positions; zero for none.
    /// </summary>
    public Vector2 GetMiddlePos(BasicAI[] targets)
    {
        if (targets == null || targets.Length == 0)
        {
            return Vector2.zero;
        }

        Vector2 sum = Vector2.zero;
        foreach (BasicAI target in targets)
        {
            sum += target.Position;
        }
        return sum / targets.Length;
    }

    /// <summary>
    /// The highest sorting order among the units; 0 for none.
    /// </summary>
    public int GetMaxSortingOrder(BasicAI[] targets)
    {
        int order = 0;
        if (targets != null)
        {
            foreach (BasicAI target in targets)
            {
                if (target != null && target.SortingOrder > order)
                {
                    order = target.SortingOrder;
                }
            }
        }
        return order;
    }

    /// <summary>
    /// The living units of the side the faction names, as seen from ai: the player side is the
    /// party (the support and guardian units belong to it), the other side the enemies of the
    /// wave on the field or the arena team.
    /// </summary>
    private static List<BasicAI> Pool(BasicAI ai, TargetFaction faction)
    {
        List<BasicAI> own = ai.IsPlayer ? AIManager.Instance.PlayerAI_List : AIManager.Instance.EnemyAI_List;
        List<BasicAI> other = ai.IsPlayer ? AIManager.Instance.EnemyAI_List : AIManager.Instance.PlayerAI_List;

        List<BasicAI> pool = new List<BasicAI>();
        switch (faction)
        {
            case TargetFaction.Friendly:
                pool.AddRange(own);
                break;
            case TargetFaction.Both:
                pool.AddRange(own);
                pool.AddRange(other);
                break;
            case TargetFaction.Enemy:
            default:
                pool.AddRange(other);
                break;
        }

        return pool.Where(t => t != null && !t.IsDead && t.gameObject.activeInHierarchy).ToList();
    }

    private static float Distance(BasicAI from, BasicAI to)
    {
        return Mathf.Abs(to.Position.x - from.Position.x);
    }

    private static bool IsCurrent(BasicAI ai, BasicAI target)
    {
        return ai.TargetAIs != null && System.Array.IndexOf(ai.TargetAIs, target) >= 0;
    }

    private static int Range(BasicAI ai)
    {
        return Utility.StringCheck(ai.ID) && GameAPI.Instance.GetMaster_Data_Char().character_data.ContainsKey(ai.ID) ? DataManager.Instance.GetCharacterRange(ai.ID) : 0;
    }

    private static int Attribute(BasicAI ai)
    {
        return Utility.StringCheck(ai.ID) && GameAPI.Instance.GetMaster_Data_Char().character_data.ContainsKey(ai.ID) ? (int)DataManager.Instance.GetCharacterData(ai.ID).attribute_type : 0;
    }
}
