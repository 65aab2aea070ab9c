/*
 * Decides whether a character's skill effect may fire, and keeps the per-character state that
 * decision needs. SetCondition counts hit and crit events for each character, and CheckCondition
 * reads those counts and resets them. CheckCondition also checks the skill's cost and cooldown,
 * then tests the effect's condition type, often with a random roll out of 10000. Cooldowns are
 * effect ids held in a per-character list, and each is released by a DOTween sequence whose
 * timeScale follows the gameplay speed through OnSpeed.
 */
using System.Collections.Generic;
using System.Linq;
using APIClass;
using ElneRo;
using UnityEngine;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class ConditionManager : MonoBehaviourSingleton<ConditionManager>
{
    /// <summary>
    /// Event counters per character and cast type: SetCondition raises them, RemoveType sets them
    /// back to 0, and RemoveAI drops a character's whole entry.
    /// </summary>
    private Dictionary<BasicAI, Dictionary<SkillManager.SkillCastType, int>> m_ConditionDict = new Dictionary<BasicAI, Dictionary<SkillManager.SkillCastType, int>>();
    /// <summary>
    /// Effect ids on cooldown for each character; StartEffectCD adds an id and its sequence
    /// callback removes it.
    /// </summary>
    private Dictionary<BasicAI, List<string>> m_CDList = new Dictionary<BasicAI, List<string>>();
    /// <summary>
    /// For the Contains_ types, the characters whose passive is now active, so a later successful
    /// check does not apply it again.
    /// </summary>
    private Dictionary<SkillManager.SkillCastType, List<BasicAI>> m_PassiveList = new Dictionary<SkillManager.SkillCastType, List<BasicAI>>();
    /// <summary>
    /// Cooldown sequences still running; each one removes itself in its final callback, so OnSpeed
    /// only rescales live timers.
    /// </summary>
    private List<Sequence> m_SequenceList = new List<Sequence>();

    protected override void OnAwake()
    {
        MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed += OnSpeed;
    }

    private void OnSpeed(float speed)
    {
        foreach (var sequence in m_SequenceList)
        {
            if (sequence != null)
                sequence.timeScale = speed;
        }
    }

    /// <summary>
    /// Returns the count after the increment: the first call for a pair gives 1, and three Hit
    /// calls give 3.
    /// </summary>
    public int SetCondition(BasicAI targetAI, SkillManager.SkillCastType type)
    {
        if (!m_ConditionDict.ContainsKey(targetAI))
            m_ConditionDict.Add(targetAI, new Dictionary<SkillManager.SkillCastType, int>());

        if (!m_ConditionDict[targetAI].ContainsKey(type))
            m_ConditionDict[targetAI].Add(type, 1);
        else
            m_ConditionDict[targetAI][type]++;

        return m_ConditionDict[targetAI][type];
    }

    /// <summary>
    /// Returns -99 when no counter exists, which fails the threshold test in CheckCondition for any
    /// threshold above -99.
    /// </summary>
    public int GetCountCondition(BasicAI targetAI, SkillManager.SkillCastType type)
    {
        if (m_ConditionDict.ContainsKey(targetAI))
            if (m_ConditionDict[targetAI].ContainsKey(type))
                return m_ConditionDict[targetAI][type];

        return -99;
    }

    /// <summary>
    /// Steps run in order: cost check for active skills, then cooldown, then the condition type.
    /// status_id[0] means a threshold, status id or skill id depending on the type. Some branches
    /// change state: Special spends arena energy or casts and starts the cooldown, hit types reset
    /// their counter, and Contains_ types update m_PassiveList and remove statuses.
    /// </summary>
    public bool CheckCondition(BasicAI ai, ObscuredString effect_id, ObscuredInt condition, ObscuredString[] status_id, ObscuredInt effect_value, SkillManager.Type targetType, BasicAI targetAI = null)
    {
        // The stored int is cast straight to the enum, so data values must match the enum's
        // numbering.
        var type = (SkillManager.SkillCastType)(int)condition;
        var effectData = MonoBehaviourSingleton<SkillManager>.Instance.GetAttackEffect(effect_id);

        if (targetType == SkillManager.Type.Active)
        {
            // cost_type 1 checks energy and 2 checks HP; other values skip the cost check, and
            // neither case deducts anything here.
            switch ((int)effectData.cost_type)
            {
                case 1:
                    // Player skills compare against the shared Energy; enemy skills are checked
                    // against ArenaEnergy only in Arena stages, and pass elsewhere.
                    if (ai.IsPlayer && MonoBehaviourSingleton<GameplayManager>.Instance.Energy < effectData.skill_cost)
                        return false;

                    if (!ai.IsPlayer && 
                        (int)MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == (int)ENUM.StageType.Arena && 
                        MonoBehaviourSingleton<GameplayManager>.Instance.ArenaEnergy < effectData.skill_cost)
                        return false;
                    break;
                case 2:
                    // skill_cost is a fraction of MaxHP: MaxHP 1000 and cost 0.3 give 300, so HP
                    // must be above 300, not equal to it.
                    float tempHP = ai.MaxHP * effectData.skill_cost;
                    if (ai.HP <= tempHP)
                        return false;
                    break;
            }
        }

        // A running cooldown blocks every condition type, Passive included.
        if (IsEffectInCD(ai, effect_id))
            return false;

        switch (type)
        {
            case SkillManager.SkillCastType.Passive:
                return true;
            case SkillManager.SkillCastType.AttackChance:
                return CheckSkillChance(effect_value);
            case SkillManager.SkillCastType.Special:
                // Special succeeds only for enemies: in Arena it spends the cost rounded to an
                // int, in Challenge it goes through Casting. Players and other stages get false.
                // The cooldown starts right away.
                if (!ai.IsPlayer && (int)MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == (int)ENUM.StageType.Arena)
                {
                    MonoBehaviourSingleton<GameplayManager>.Instance.UseArenaEnergy(Mathf.RoundToInt(effectData.skill_cost), ai);
                    StartEffectCD(ai, effectData, effect_id);
                    return true;
                }
                else if (!ai.IsPlayer && (int)MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == (int)ENUM.StageType.Challenge)
                {
                    MonoBehaviourSingleton<GameplayManager>.Instance.Casting(ai);
                    StartEffectCD(ai, effectData, effect_id);
                    return true;
                }
                else
                    return false;
            case SkillManager.SkillCastType.GotPHit:
            case SkillManager.SkillCastType.GotMHit:
            case SkillManager.SkillCastType.GotHit:
            case SkillManager.SkillCastType.Crit:
            case SkillManager.SkillCastType.PCrit:
            case SkillManager.SkillCastType.MCrit:
            case SkillManager.SkillCastType.GotCrit:
            case SkillManager.SkillCastType.GotPCrit:
            case SkillManager.SkillCastType.GotMCrit:
            case SkillManager.SkillCastType.Hit:
            case SkillManager.SkillCastType.PHit:
            case SkillManager.SkillCastType.MHit:
                // The counter must reach the threshold in status_id[0]. With threshold 3 and count
                // 3, the counter goes back to 0 before the roll, so it resets even if the roll
                // fails.
                var count = GetCountCondition(ai, type);
                if (count >= Utility.LoadInt(status_id[0]))
                {
                    RemoveType(ai, type);
                    return CheckSkillChance(effect_value);
                }

                return false;
            case SkillManager.SkillCastType.TargetLowHP:
                return CheckHP(targetAI, status_id, effect_value, true);
            case SkillManager.SkillCastType.TargetHighHP:
                return CheckHP(targetAI, status_id, effect_value, false);
            case SkillManager.SkillCastType.SelfLowHP:
                return CheckHP(ai, status_id, effect_value, true);
            case SkillManager.SkillCastType.SelfHighHP:
                return CheckHP(ai, status_id, effect_value, false);
            // Both the friendly and the enemy variants look for the status on targetAI, which
            // defaults to null.
            case SkillManager.SkillCastType.FriendlyDebuff:
            case SkillManager.SkillCastType.FriendlyBuff:
                if (MonoBehaviourSingleton<StatusManager>.Instance.HasStatus(status_id[0], targetAI))
                    return CheckSkillChance(effect_value);
                return false;
            case SkillManager.SkillCastType.EnemyDebuff:
            case SkillManager.SkillCastType.EnemyBuff:
                if (MonoBehaviourSingleton<StatusManager>.Instance.HasStatus(status_id[0], targetAI))
                    return CheckSkillChance(effect_value);
                return false;
            case SkillManager.SkillCastType.CharacterType:
                // Looks at the opposing side and passes if any character there has range 3 or
                // more. There is no chance roll, and the list is not filtered by IsDead.
                var enemyList = ai.IsPlayer ? AIManager.Instance.EnemyAI_List : AIManager.Instance.PlayerAI_List;
                return CheckCharacterType(enemyList);
            case SkillManager.SkillCastType.SkillUnlock:
                // check skill index
                ApiGenerator.Dict<Master_Data_Char.Char_Skill_Data.Skill_List> skillData = MonoBehaviourSingleton<SkillManager>.Instance.GetCharSkill(ai.ID);
                // Takes the first dictionary key whose skill_id equals status_id[0]. The key's
                // position then indexes SkillLevel, and a level above 0 lets the chance roll
                // happen.
                string key = string.Empty;
                foreach (var dataKey in skillData.data_Dict.Keys)
                {
                    if (skillData.GetData(dataKey).skill_id == status_id[0])
                    {
                        key = dataKey;
                        break;
                    }
                }

                int index = skillData.GetIndexByKey(key);
                if (ai.SkillLevel[index] > 0)
                {
                    return CheckSkillChance(effect_value);
                }
                return false;
            case SkillManager.SkillCastType.Contains_1:
            case SkillManager.SkillCastType.Contains_2:
            case SkillManager.SkillCastType.Contains_3:
            case SkillManager.SkillCastType.Contains_4:
                // Looks at the caster's own side and counts only living characters. Every id in
                // status_id must be present.
                var targetList = ai.IsPlayer ? AIManager.Instance.PlayerAI_List : AIManager.Instance.EnemyAI_List;
                var has = CheckCharacterID(status_id, ActiveList(targetList));
                if (!has)
                {
                    // When the set is incomplete, the effect's passive statuses are taken off its
                    // targets and the caster leaves the active list. The branch returns false.
                    var targets = TargetManager.Instance.GetTarget(ai, effectData);
                    foreach (var target in targets)
                    {
                        for (int i = 0; i < effectData.status.Length; i++)
                        {
                            MonoBehaviourSingleton<StatusManager>.Instance.RemovePassiveStatus(effectData.status[i], target);
                        }
                    }

                    if (m_PassiveList.ContainsKey(type) && m_PassiveList[type].Contains(ai))
                        m_PassiveList[type].Remove(ai);
                }
                else
                {
                    // The roll comes before the membership test. An already active passive returns
                    // false, so the passive is applied only once, on the first success.
                    has = CheckSkillChance(effect_value);
                    if (!has)
                        return false;
                    if (m_PassiveList.ContainsKey(type) && m_PassiveList[type].Contains(ai))
                        return false;
                    if (!m_PassiveList.ContainsKey(type))
                        m_PassiveList.Add(type, new List<BasicAI>());
                    m_PassiveList[type].Add(ai);
                }
                return has;
            case SkillManager.SkillCastType.StarAbove:
                // Sums StarLV over the caster's own side and compares it inclusively: stars 3, 4
                // and 5 total 12, so StarAbove with 10 passes.
                var lv = Utility.LoadInt(status_id[0]);
                var enemyList1 = ai.IsPlayer ? AIManager.Instance.PlayerAI_List : AIManager.Instance.EnemyAI_List;
                return CheckCharacterStar(lv, enemyList1, true);
            case SkillManager.SkillCastType.StarBelow:
                var lv1 = Utility.LoadInt(status_id[0]);
                var enemyList2 = ai.IsPlayer ? AIManager.Instance.PlayerAI_List : AIManager.Instance.EnemyAI_List;
                return CheckCharacterStar(lv1, enemyList2, false);
            // These types pass as soon as the cost and cooldown checks succeed.
            case SkillManager.SkillCastType.Entry:
            case SkillManager.SkillCastType.BattleDebuff:
                return true;
        }

        // Any cast type not listed fails.
        return false;
    }

    /// <summary>
    /// Does nothing for a null ai, for skill_cd of 0 or less, or for an id already cooling down.
    /// The duration comes from CDReductionTime, not directly from skill_cd.
    /// </summary>
    public void StartEffectCD(BasicAI ai, Master_Data_Char.Effect_Data effectData,  string id)
    {
        var targetID = id;

        if (ai == null)
            return;

        if (effectData.skill_cd <= 0)
            return;

        if (m_CDList.ContainsKey(ai) && m_CDList[ai].Contains(id))
            return;

        if (!m_CDList.ContainsKey(ai))
            m_CDList.Add(ai, new List<string>());

        m_CDList[ai].Add(targetID);

        // A new timer starts at the current TimeScale, and OnSpeed updates it while it stays in
        // m_SequenceList.
        var tempSequence = DOTween.Sequence();
        tempSequence.timeScale = MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale;
        if (!m_SequenceList.Contains(tempSequence))
            m_SequenceList.Add(tempSequence);

        var data = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(ai);
        var cdTime = MonoBehaviourSingleton<CharacterStatManager>.Instance.CDReductionTime(data, targetID);

        // After cdTime the callback drops the sequence from the list and removes this id from the
        // character's list. The character's other cooldowns stay.
        tempSequence.AppendInterval(cdTime).AppendCallback(() =>
        {
            if (m_SequenceList.Contains(tempSequence))
                m_SequenceList.Remove(tempSequence);

            if (ai == null)
            {
                if (m_CDList.ContainsKey(ai))
                    m_CDList.Remove(ai);
            }
            else
            {
                if (m_CDList.ContainsKey(ai))
                    m_CDList[ai].Remove(targetID);
            }

            return;
        });
    }

    /// <summary>
    /// Range with int bounds excludes the maximum, so the roll is 1 to 9999. A value of 2500 passes
    /// about 25% of the time, 9999 or more always passes, and 0 or less never does.
    /// </summary>
    private bool CheckSkillChance(int targetValue)
    {
        var compareValue = UnityEngine.Random.Range(1, 10000);
        return compareValue <= targetValue;
    }

    /// <summary>
    /// The chance roll happens first, and only then is HP compared as a percentage.
    /// </summary>
    private bool CheckHP(BasicAI targetAI, ObscuredString[] status_id, int effect_value, bool isLow)
    {
        if (!CheckSkillChance(effect_value))
            return false;

        var targetValue = Utility.LoadInt(status_id[0]);
        // HP 200 of 1000 gives 20, so a low threshold of 30 passes. Both comparisons include
        // equality.
        var hp = (float)targetAI.HP / (float)targetAI.MaxHP * 100;
        if (isLow)
            return hp <= targetValue;
        else
            return hp >= targetValue;
    }

    /// <summary>
    /// True as soon as any character in the list has the status.
    /// </summary>
    private bool CheckStatus(List<BasicAI> targetList, string statusID)
    {
        foreach (var target in targetList)
        {
            if (MonoBehaviourSingleton<StatusManager>.Instance.HasStatus(statusID, target))
                return true;
        }

        return false;
    }

    private bool CheckCharacterType(List<BasicAI> targetList)
    {
        foreach (var target in targetList)
        {
            // A range value of 3 or more counts as a match.
            if (MonoBehaviourSingleton<DataManager>.Instance.GetCharacterRange(target.ID) >= 3)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Each id needs at least one matching character, so one missing id fails the check. An empty
    /// id array passes.
    /// </summary>
    private bool CheckCharacterID(ObscuredString[] ids, List<BasicAI> targetList)
    {
        for (int i = 0; i < ids.Length; i++)
        {
            var list = targetList.Where(p => (ObscuredString)p.ID == ids[i]).ToList();
            if (list == null || list.Count <= 0)
                return false;
        }

        return true;
    }

    private bool CheckCharacterStar(int lv, List<BasicAI> targetList, bool isAbove)
    {
        // Adds up StarLV over every character in the list, dead ones included.
        int total = 0;
        foreach (var target in targetList)
        {
            total += target.StarLV;
        }

        if (isAbove)
            return total >= lv;
        else
            return total <= lv;
    }

    /// <summary>
    /// True only while StartEffectCD's timer for this id has not finished.
    /// </summary>
    public bool IsEffectInCD(BasicAI ai, string id)
    {
        if (m_CDList.ContainsKey(ai) && m_CDList[ai].Contains(id))
            return true;

        return false;
    }

    /// <summary>
    /// Sets the counter to 0 and keeps the entry, so GetCountCondition then returns 0, not -99.
    /// </summary>
    private void RemoveType(BasicAI targetAI, SkillManager.SkillCastType type)
    {
        if (m_ConditionDict.ContainsKey(targetAI) && m_ConditionDict[targetAI].ContainsKey(type))
        {
            m_ConditionDict[targetAI][type] = 0;
        }
    }

    /// <summary>
    /// Clears only the event counters; cooldowns and passive entries for the character stay.
    /// </summary>
    public void RemoveAI(BasicAI targetAI)
    {
        if (m_ConditionDict.ContainsKey(targetAI))
        {
            m_ConditionDict.Remove(targetAI);
        }
    }

    /// <summary>
    /// Builds a new list of the characters not marked IsDead, leaving the input list unchanged.
    /// </summary>
    private List<BasicAI> ActiveList(List<BasicAI> targetList)
    {
        var list = new List<BasicAI>();
        foreach (var target in targetList)
        {
            if (!target.IsDead)
                list.Add(target);
        }

        return list;
    }
}
