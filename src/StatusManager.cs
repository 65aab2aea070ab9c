/*
 * Keeps each character's active statuses and answers stat and presence queries from them. The Add
 * methods turn a skill's effect data and a raw object array into an EffectData and pass it to
 * AddStatus. AddStatus stores the entry under the target and status ID, caps stacks, starts
 * visuals, recomputes max HP and, for a positive duration, runs a DOTween sequence that ticks the
 * entry and expires it. The stat getters sum entries of two IDs mapped from a stat type and use up
 * one-shot entries as they read. When a removal other than RemoveAI empties an ID's list, the ID
 * is dropped, its visual destroyed, onStatus(id, true) raised and the AI state reset.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using ElneRo;
using DG.Tweening;

/// <summary>
/// All state is keyed on the BasicAI instance, so statuses of different characters never mix;
/// within one character, entries are grouped by status ID.
/// </summary>
public class StatusManager : MonoBehaviourSingleton<StatusManager>
{
    /// <summary>
    /// One stored application of a status. Each Add method fills a different subset of fields:
    /// buffs and debuffs use rate, value and statValue; the DOT kinds use value and tick; the
    /// removal kinds use rate and value as a chance and a count.
    /// </summary>
    public class EffectData
    {
        public ObscuredString id;
        /// <summary>
        /// Holds the master data's skill_type number, compared against StatusType through integer
        /// casts, so the enum's numbers must match those values.
        /// </summary>
        public ObscuredInt type;
        public ObscuredFloat value;
        public ObscuredFloat rate;
        public ObscuredFloat statValue;
        /// <summary>
        /// Seconds of life. A timer starts only when this is above 0 and the type is not Passive.
        /// -2 marks a one-shot entry: DOT adds apply it at once, and buff or debuff entries are
        /// used up on the next checked stat read. RemovePassiveStatus matches the value 600.
        /// </summary>
        public ObscuredFloat duration;
        /// <summary>
        /// Seconds between DOT applications; 0 or below means the timer never calls DOT.
        /// </summary>
        public ObscuredFloat tick;
        /// <summary>
        /// Status IDs or removal codes this entry acts on; HasAgainstStatus searches it, and the
        /// removal kinds pass each code to StatusRemoval.
        /// </summary>
        public ObscuredString[] status_target;
        public SkillManager.SkillCastType castType;
        public BasicAI fromAI;

        public EffectData()
        {
            this.id = string.Empty;
            this.type = -1;
            this.value = 0;
            this.rate = 0;
            this.statValue = 0;
            // The -1 defaults for duration and tick fail the > 0 checks in AddStatus, so an entry
            // built without them gets no timer and no ticks.
            this.duration = -1;
            this.tick = -1;
            this.status_target = new ObscuredString[0];
            this.castType = SkillManager.SkillCastType.None;
        }
    }

    /// <summary>
    /// Matched against EffectData.type by integer cast. An unlisted number is still summed by the
    /// stat getters and removed by ID, but no kind-based removal or DOT case picks it up.
    /// </summary>
    public enum StatusType
    {
        Passive = 0,
        Buff = 3,
        Debuff = 4,
        DOTDmg = 7,
        DOTHeal = 8,
        DOTRemoveStatusN = 9,
        DOTRemoveStatusP = 13,
        Entry = 14,
    }

    /// <summary>
    /// Maps character to status ID to stacked entries in the order they were applied. An ID key is
    /// removed once its list empties; the timers check that this exact entry is still stored.
    /// </summary>
    private Dictionary<BasicAI, Dictionary<ObscuredString, List<EffectData>>> m_StatusList = new Dictionary<BasicAI, Dictionary<ObscuredString, List<EffectData>>>();
    /// <summary>
    /// Returns the live dictionary, so changes made through it skip the max HP recheck and onStatus
    /// calls done by the removal methods.
    /// </summary>
    public Dictionary<BasicAI, Dictionary<ObscuredString, List<EffectData>>> StatusList { get { return m_StatusList; } }

    /// <summary>
    /// Maps character to status ID to the lasting visual. A slot may hold null, either while an
    /// entry visual is still playing or when the status has no lasting visual, and a null slot
    /// still counts as present in HasStatusEffect.
    /// </summary>
    private Dictionary<BasicAI, Dictionary<ObscuredString, Effect>> m_EffectList = new Dictionary<BasicAI, Dictionary<ObscuredString, Effect>>();

    private List<Sequence> m_SequenceList = new List<Sequence>();

    /// <summary>
    /// Damage-number colors chosen by TextColor for two DOT status IDs.
    /// </summary>
    private readonly Color BURN = new Color(0.99215686f, 0.5254902f, 0.18039216f, 1);
    private readonly Color POISON = new Color(0.5803922f, 0.09803922f, 0.8156863f, 1);

    protected override void OnAwake()
    {
        // Subscribes once here so every later speed change reaches the tracked timer sequences.
        GameplayManager.Instance.onSpeed += OnSpeed;
    }

    private void OnSpeed(float speed)
    {
        // The timers scale Time.deltaTime by the sequence's timeScale, so a speed of 2 makes each
        // status expire in half the real time.
        foreach (var s in m_SequenceList)
        {
            if (s != null)
                s.timeScale = speed;
        }
    }

    /// <summary>
    /// Nets two status IDs that CONST.StatStatusDict maps to the stat: the summed value of the
    /// first minus that of the second. Example: entries of 10 and 5 under the first ID and 3 under
    /// the second give 12. An unmapped stat or a null target gives 0. With shouldCheck, both reads
    /// also use up one-shot entries.
    /// </summary>
    public float GetBuffValue(BasicAI targetAI, ENUM.StatType type, bool shouldCheck = true)
    {
        if (targetAI == null)
            return 0;

        if (CONST.StatStatusDict.ContainsKey(type))
        {
            return StatusValue(CONST.StatStatusDict[type][0], targetAI, shouldCheck) - StatusValue(CONST.StatStatusDict[type][1], targetAI, shouldCheck);
        }

        return 0;
    }

    /// <summary>
    /// Same netting as GetBuffValue over the rate field.
    /// </summary>
    public float GetBuffRate(BasicAI targetAI, ENUM.StatType type, bool shouldCheck = true)
    {
        if (targetAI == null)
            return 0;

        if (CONST.StatStatusDict.ContainsKey(type))
        {
            return StatusRate(CONST.StatStatusDict[type][0], targetAI, shouldCheck) - StatusRate(CONST.StatStatusDict[type][1], targetAI, shouldCheck);
        }

        return 0;
    }

    /// <summary>
    /// Same netting as GetBuffValue over the statValue field.
    /// </summary>
    public float GetBuffStat(BasicAI targetAI, ENUM.StatType type, bool shouldCheck = true)
    {
        if (targetAI == null)
            return 0;

        if (CONST.StatStatusDict.ContainsKey(type))
        {
            return StatusBuffStat(CONST.StatStatusDict[type][0], targetAI, shouldCheck) - StatusBuffStat(CONST.StatStatusDict[type][1], targetAI, shouldCheck);
        }

        return 0;
    }

    /// <summary>
    /// Requires a non-empty list, so a key left with zero entries counts as absent.
    /// </summary>
    public bool HasStatus(string id, BasicAI targetAI)
    {
        if (targetAI == null)
            return false;

        if (m_StatusList.ContainsKey(targetAI))
            return m_StatusList[targetAI].ContainsKey(id) && m_StatusList[targetAI][id].Count > 0;
        else
            return false;
    }

    public bool HasDisableStatus(BasicAI targetAI)
    {
        if (targetAI == null)
            return false;

        // True if any one of these four IDs has a stored entry.
        if (HasStatus("101", targetAI) || HasStatus("104", targetAI) || HasStatus("114", targetAI) || HasStatus("115", targetAI))
            return true;

        return false;
    }

    /// <summary>
    /// True once a visual slot exists for the ID, even one holding null. CastEffect uses this to
    /// avoid starting a second visual for a stacked status.
    /// </summary>
    public bool HasStatusEffect(string id, BasicAI targetAI)
    {
        if (m_EffectList.ContainsKey(targetAI))
            return m_EffectList[targetAI].ContainsKey(id) && m_StatusList[targetAI][id] != null;
        else
            return false;
    }

    /// <summary>
    /// Returns the stored list itself, so the caller's changes act on the status; an unknown ID
    /// yields a new empty list that is not stored.
    /// </summary>
    public List<EffectData> StatusEffect(string id, BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id))
            return m_StatusList[targetAI][id];
        else
            return new List<EffectData>();
    }

    /// <summary>
    /// Spends deduction against the value fields of the ID's entries in order, oldest first.
    /// Example: values 30 and 50 with deduction 40 end as 0 and 40. A deduction of exactly 30 on
    /// the first entry takes the else branch, because 30 - 30 is not above 0, and leaves that entry
    /// at 0.
    /// </summary>
    public void CheckStatus(string id, BasicAI targetAI, int deduction)
    {
        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id))
        {
            float tempValue = deduction;

            for (int i = 0; i < m_StatusList[targetAI][id].Count; i++)
            {
                if (tempValue - m_StatusList[targetAI][id][i].value > 0)
                {
                    tempValue -= m_StatusList[targetAI][id][i].value;
                    m_StatusList[targetAI][id][i].value = 0;
                }
                else
                {
                    var tempData = m_StatusList[targetAI][id][i];
                    tempData.value -= tempValue;
                    tempValue = 0;
                    break;
                }
            }

            // Removes only the first entry at 0 or below per call; the break also stops the
            // foreach before it continues over a list RemoveStatus may have changed. RemoveStatus
            // does not remove Passive or Entry entries.
            foreach (EffectData d in m_StatusList[targetAI][id])
            {
                if (d.value <= 0)
                {
                    RemoveStatus(d, targetAI);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Sums value over the ID's non-Passive entries, so stacks add up. A one-shot entry (duration
    /// -2) is counted in this read and, when shouldCheck is true, removed so the next read no
    /// longer sees it; pass false to read without using it up.
    /// </summary>
    public float StatusValue(string id, BasicAI targetAI, bool shouldCheck = true)
    {
        if (targetAI == null)
            return 0;

        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id))
        {
            float value = 0;

            for (int i = 0; i < m_StatusList[targetAI][id].Count; i++)
            {
                if (m_StatusList[targetAI][id][i].type != (int)StatusType.Passive)
                {
                    value += m_StatusList[targetAI][id][i].value;

                    if (m_StatusList[targetAI][id][i].duration == -2 && shouldCheck)
                    {
                        // Removing shrinks the list, so i is stepped back when the entry goes and
                        // the entry that moves into slot i is visited next.
                        int countBefore = m_StatusList[targetAI][id].Count;
                        RemoveStatus(m_StatusList[targetAI][id][i], targetAI);

                        // RemoveStatus drops the ID key when its last entry goes, and the loop
                        // would otherwise index a missing key.
                        if (!m_StatusList.ContainsKey(targetAI) || !m_StatusList[targetAI].ContainsKey(id))
                            break;

                        if (m_StatusList[targetAI][id].Count < countBefore)
                            i--;
                    }
                }
            }

            return value;
        }
        else
            return 0;
    }

    /// <summary>
    /// Same walk as StatusValue over the rate field, including the use of one-shot entries.
    /// </summary>
    public float StatusRate(string id, BasicAI targetAI, bool shouldCheck = true)
    {
        if (targetAI == null)
            return 0;

        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id))
        {
            float rate = 0;

            for (int i = 0; i < m_StatusList[targetAI][id].Count; i++)
            {
                if (m_StatusList[targetAI][id][i].type != (int)StatusType.Passive)
                {
                    rate += m_StatusList[targetAI][id][i].rate;

                    if (m_StatusList[targetAI][id][i].duration == -2 && shouldCheck)
                    {
                        int countBefore = m_StatusList[targetAI][id].Count;
                        RemoveStatus(m_StatusList[targetAI][id][i], targetAI);

                        if (!m_StatusList.ContainsKey(targetAI) || !m_StatusList[targetAI].ContainsKey(id))
                            break;

                        if (m_StatusList[targetAI][id].Count < countBefore)
                            i--;
                    }
                }
            }

            return rate;
        }
        else
            return 0;
    }

    /// <summary>
    /// Same walk as StatusValue over the statValue field.
    /// </summary>
    public float StatusBuffStat(string id, BasicAI targetAI, bool shouldCheck = true)
    {
        if (targetAI == null)
            return 0;

        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(id))
        {
            float stat = 0;

            for (int i = 0; i < m_StatusList[targetAI][id].Count; i++)
            {
                if ((int)m_StatusList[targetAI][id][i].type != (int)StatusType.Passive)
                {
                    stat += m_StatusList[targetAI][id][i].statValue;

                    // One-shot entries are used up here as well. As in the value and rate sums,
                    // this loop stops if the ID's list is removed.
                    if (m_StatusList[targetAI][id][i].duration == -2 && shouldCheck)
                    {
                        int countBefore = m_StatusList[targetAI][id].Count;
                        RemoveStatus(m_StatusList[targetAI][id][i], targetAI);

                        if (!m_StatusList.ContainsKey(targetAI) || !m_StatusList[targetAI].ContainsKey(id))
                            break;

                        if (m_StatusList[targetAI][id].Count < countBefore)
                            i--;
                    }
                }
            }

            return stat;
        }
        else
            return 0;
    }

    /// <summary>
    /// Searches the status_target codes of every stored entry under every ID of the target, not
    /// just one ID's list, and returns true on the first match.
    /// </summary>
    public bool HasAgainstStatus(string id, BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            foreach (string key in m_StatusList[targetAI].Keys)
            {
                for (int i = 0; i < m_StatusList[targetAI][key].Count; i++)
                {
                    foreach (string k in m_StatusList[targetAI][key][i].status_target)
                    {
                        if (k == id)
                            return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Expects data as [rate, value, statValue, duration], each read through Utility.LoadFloat with
    /// 0f passed as the default. Nothing is added to a dead target. The entry's id is the ID it is
    /// stored under, which the ID-based removals rely on.
    /// </summary>
    public void AddBuffStatus(ObscuredString statusID, APIClass.Master_Data_Char.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data, SkillManager.SkillCastType castType)
    {
        if (targetAI.IsDead)
            return;

        EffectData tempData = new EffectData();
        tempData.id = statusID;
        tempData.type = effectData.skill_type;
        tempData.status_target = effectData.status_target == null ? new ObscuredString[0] : effectData.status_target;
        tempData.rate = Utility.LoadFloat(data[0], 0f);
        tempData.value = Utility.LoadFloat(data[1], 0f);
        tempData.statValue = Utility.LoadFloat(data[2], 0f);
        tempData.duration = Utility.LoadFloat(data[3], 0f);
        tempData.fromAI = fromAI;
        tempData.castType = castType;
        AddStatus(statusID, tempData, fromAI, targetAI);
    }

    /// <summary>
    /// Same layout and steps as AddBuffStatus; whether the entry counts as a buff or a debuff comes
    /// from effectData.skill_type, not from which method is called.
    /// </summary>
    public void AddDebuffStatus(ObscuredString statusID, APIClass.Master_Data_Char.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data, SkillManager.SkillCastType castType)
    {
        if (targetAI.IsDead)
            return;

        EffectData tempData = new EffectData();
        tempData.id = statusID;
        tempData.type = effectData.skill_type;
        tempData.status_target = effectData.status_target == null ? new ObscuredString[0] : effectData.status_target;
        tempData.rate = Utility.LoadFloat(data[0], 0f);
        tempData.value = Utility.LoadFloat(data[1], 0f);
        tempData.statValue = Utility.LoadFloat(data[2], 0f);
        tempData.duration = Utility.LoadFloat(data[3], 0f);
        tempData.fromAI = fromAI;
        tempData.castType = castType;
        AddStatus(statusID, tempData, fromAI, targetAI);
    }

    /// <summary>
    /// Expects data as [value, tick, duration]. A duration of -2 deals the rounded value once,
    /// right now, and stores nothing. Any other duration stores a DOT entry, which deals damage on
    /// each tick only if its duration is above 0.
    /// </summary>
    public void AddDOTDmg(ObscuredString statusID, APIClass.Master_Data_Char.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data, SkillManager.SkillCastType castType)
    {
        if (targetAI.IsDead)
            return;

        EffectData tempData = new EffectData();
        tempData.id = statusID;
        tempData.type = effectData.skill_type;
        tempData.status_target = effectData.status_target == null ? new ObscuredString[0] : effectData.status_target;
        tempData.value = Utility.LoadFloat(data[0], 0f);
        tempData.tick = Utility.LoadFloat(data[1], 0f);
        tempData.duration = Utility.LoadFloat(data[2], 0f);
        tempData.fromAI = fromAI;
        tempData.castType = castType;
        if (tempData.duration != -2)
            AddStatus(statusID, tempData, fromAI, targetAI);
        else
        {
            if (targetAI.IsDead)
                return;

            Damage(targetAI, Mathf.RoundToInt(tempData.value), TextColor(statusID));
        }
    }

    /// <summary>
    /// Same layout as AddDOTDmg, but the one-shot case or each tick heals the target by the rounded
    /// value.
    /// </summary>
    public void AddDOTHeal(ObscuredString statusID, APIClass.Master_Data_Char.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data, SkillManager.SkillCastType castType)
    {
        if (targetAI.IsDead)
            return;

        EffectData tempData = new EffectData();
        tempData.id = statusID;
        tempData.type = effectData.skill_type;
        tempData.status_target = effectData.status_target == null ? new ObscuredString[0] : effectData.status_target;
        tempData.value = Utility.LoadFloat(data[0], 0f);
        tempData.tick = Utility.LoadFloat(data[1], 0f);
        tempData.duration = Utility.LoadFloat(data[2], 0f);
        tempData.fromAI = fromAI;
        tempData.castType = castType;
        if (tempData.duration != -2)
            AddStatus(statusID, tempData, fromAI, targetAI);
        else
            Heal(targetAI, Mathf.RoundToInt(tempData.value));
    }

    /// <summary>
    /// Expects data as [rate, value, duration]: rate is the percent chance and the rounded value is
    /// the count passed to StatusRemoval. With duration -2 it makes one removal roll per
    /// status_target code now; otherwise the stored entry repeats those rolls on each tick.
    /// </summary>
    public void AddDOTRemoveStatus(ObscuredString statusID, APIClass.Master_Data_Char.Effect_Data effectData, BasicAI fromAI, BasicAI targetAI, object[] data, SkillManager.SkillCastType castType)
    {
        if (targetAI.IsDead)
            return;

        EffectData tempData = new EffectData();
        tempData.id = statusID;
        tempData.type = effectData.skill_type;
        tempData.status_target = effectData.status_target == null ? new ObscuredString[0] : effectData.status_target;
        tempData.rate = Utility.LoadFloat(data[0], 0f);
        tempData.value = Utility.LoadFloat(data[1], 0f);
        tempData.duration = Utility.LoadFloat(data[2], 0f);
        tempData.fromAI = fromAI;
        tempData.castType = castType;
        if (tempData.duration != -2)
            AddStatus(statusID, tempData, fromAI, targetAI);
        else
        {
            for (int i = 0; i < tempData.status_target.Length; i++)
                StatusRemoval(targetAI, tempData.status_target[i], (float)tempData.rate, Mathf.RoundToInt(tempData.value));
        }
    }

    /// <summary>
    /// Stores an entry and runs its side effects in a fixed order: stack cap, store, onStatus(id,
    /// false), visuals, state change, max HP, then the timer. The cap counts only non-Passive,
    /// non-Entry entries and applies only once the ID has a list: with status_count 2 and two buffs
    /// stored, a third is ignored.
    /// </summary>
    private void AddStatus(ObscuredString statusID, EffectData effectData, BasicAI fromAI, BasicAI targetAI)
    {
        var statData = GameAPI.Instance.GetMaster_Data_Seldom().status_data.GetData(statusID);
        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(statusID) && StatusCount(statusID, targetAI) >= statData.status_count)
            return;

        if (!m_StatusList.ContainsKey(targetAI))
            m_StatusList.Add(targetAI, new Dictionary<ObscuredString, List<EffectData>>());

        if (!m_StatusList[targetAI].ContainsKey(statusID))
            m_StatusList[targetAI].Add(statusID, new List<EffectData>());
        // Appended at the end, so CheckStatus spends older entries first.
        m_StatusList[targetAI][statusID].Add(effectData);

        if (targetAI.onStatus != null)
            targetAI.onStatus(statusID, false);

        // Visuals start before the timer exists, and only once per ID while its slot remains.
        CastEffect(statusID, fromAI, targetAI, effectData.castType);

        StatusType type = (StatusType)(int)effectData.type;
        // These IDs also stop the target and switch it to the Debuff state; the removal methods
        // call ResetState once the ID's list empties.
        switch ((string)statusID)
        {
            case "101":
            case "104":
            case "115":
                targetAI.Stop();
                targetAI.ChangeState(BasicAI.State.Debuff);
                break;
        }

        // Re-derives max HP now that the new entry is stored.
        MaxHPCheck(targetAI);

        // Passive entries, and entries with a duration of 0 or less, get no timer. They stay until
        // a removal method drops them or, for -2, a checked stat read uses them up.
        if (type != StatusType.Passive && effectData.duration > 0)
        {
            // timer and tick are captured by the update closure and persist between frames; tick
            // starts at MaxValue so the first update applies the DOT at once instead of after one
            // interval.
            float timer = 0;
            float tick = float.MaxValue;
            var tempSequence = DOTween.Sequence();
            tempSequence.timeScale = GameplayManager.Instance.TimeScale;
            // The sequence is registered so OnSpeed can rescale it. It is taken out of the list
            // when the timer expires here or its entry is no longer stored.
            m_SequenceList.Add(tempSequence);
            // The interval runs 5 seconds past duration so the sequence is still updating when
            // timer reaches duration; expiry comes from timer and Kill, not from the sequence
            // completing.
            tempSequence.AppendInterval(effectData.duration + 5).OnUpdate(() =>
            {
                // Checks for this exact entry by reference, so another stack of the same ID does
                // not keep this timer alive.
                if (!m_StatusList.ContainsKey(targetAI) || !m_StatusList[targetAI].ContainsKey(statusID) || !m_StatusList[targetAI][statusID].Contains(effectData))
                {
                    m_SequenceList.Remove(tempSequence);
                    tempSequence.Kill();
                    return;
                }

                if (effectData.tick > 0)
                {
                    // Example with tick 1: DOT fires on the first update, then each time about 1
                    // scaled second has passed since the last firing.
                    if (tick >= effectData.tick)
                    {
                        DOT(targetAI, statusID, effectData);
                        tick = 0;
                    }
                    tick += Time.deltaTime * tempSequence.timeScale;
                }

                // timer grows by scaled frame time, and the first update after it reaches duration
                // removes the entry.
                if (timer < effectData.duration)
                {
                    timer += Time.deltaTime * tempSequence.timeScale;
                }
                else
                {
                    // Removes this exact entry; if it was the ID's last, RemoveStatus also clears
                    // the visual, raises onStatus(id, true) and resets the AI state.
                    RemoveStatus(effectData, targetAI);

                    if (m_SequenceList.Contains(tempSequence))
                        m_SequenceList.Remove(tempSequence);

                    tempSequence.Kill();
                }
            });
        }
    }

    /// <summary>
    /// Picks the damage-number color for DOT damage; every other ID uses white.
    /// </summary>
    private Color TextColor(string statusID)
    {
        switch (statusID)
        {
            case "102":
                return BURN;
            case "103":
                return POISON;
            default:
                return Color.white;
        }
    }

    /// <summary>
    /// Runs once per tick from the timer. Damage is skipped on a dead target, but healing is not;
    /// the removal kinds make one roll per status_target code.
    /// </summary>
    private void DOT(BasicAI targetAI, string statusID, EffectData effectData)
    {
        switch ((StatusType)(int)effectData.type)
        {
            case StatusType.DOTDmg:
                if (targetAI.IsDead)
                    return;

                Damage(targetAI, Mathf.RoundToInt(effectData.value), TextColor(statusID));
                break;
            case StatusType.DOTHeal:
                Heal(targetAI, Mathf.RoundToInt(effectData.value));
                break;
            case StatusType.DOTRemoveStatusN:
            case StatusType.DOTRemoveStatusP:
                for(int i=0; i<effectData.status_target.Length; i++)
                    StatusRemoval(targetAI, effectData.status_target[i], effectData.rate, Mathf.RoundToInt(effectData.value));
                break;
        }
    }

    private void Heal(BasicAI targetAI, int value)
    {
        HPManager.Instance.Heal(targetAI, value);
    }

    private void Damage(BasicAI targetAI, int value, Color color)
    {
        HPManager.Instance.Damage(targetAI, value, color, false, true);
    }

    /// <summary>
    /// rate is a percent scaled against Random.Range(0, 10000), which returns 0 to 9999. Rate 25
    /// becomes 2500 and passes on rolls 0 to 2500; rate 100 becomes 10000 and always passes. On
    /// success, statusID is either a group code or the ID of one status to remove.
    /// </summary>
    public void StatusRemoval(BasicAI targetAI, string statusID, float rate, int count)
    {
        rate *= 100;
        if (Random.Range(0, 10000) <= rate)
        {
            switch (statusID)
            {
                // Group codes: 0 removes Buff and DOTRemoveStatusP entries plus DOTHeal; 1 removes
                // Debuff and DOTRemoveStatusN entries plus DOTDmg; 2 removes all four status kinds
                // and both DOT kinds; 3 removes only DOTHeal; 4 removes only DOTDmg.
                case "0":
                    RemovePositiveStatus(targetAI);
                    RemovePositiveDOT(targetAI);
                    break;
                case "1":
                    RemoveNegativeStatus(targetAI);
                    RemoveNegativeDOT(targetAI);
                    break;
                case "2":
                    RemoveAllStatus(targetAI);
                    RemovePositiveDOT(targetAI);
                    RemoveNegativeDOT(targetAI);
                    break;
                case "3":
                    RemovePositiveDOT(targetAI);
                    break;
                case "4":
                    RemoveNegativeDOT(targetAI);
                    break;
                default:
                    // Each RemoveSingleStatus call already drops every matching entry of the ID.
                    for (int i = 0; i < count; i++)
                        RemoveSingleStatus(statusID, targetAI);
                    break;
            }
        }
    }
	
    /// <summary>
    /// Removes the ID's entries that are not Passive and whose duration is exactly 600. Entries are
    /// stored under their own id, so only the statusID list can lose entries, but MaxHPCheck runs
    /// for every key visited.
    /// </summary>
    public void RemovePassiveStatus(string statusID, BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            try
            {
                foreach (var key in m_StatusList[targetAI].Keys)
                {
                    List<EffectData> tempList = new List<EffectData>();
                    for (int i = 0; i < m_StatusList[targetAI][key].Count; i++)
                    {
                        if (m_StatusList[targetAI][key][i].id == statusID && (StatusType)(int)m_StatusList[targetAI][key][i].type != StatusType.Passive &&
                            m_StatusList[targetAI][key][i].duration == 600f)
                            tempList.Add(m_StatusList[targetAI][key][i]);
                    }
                    foreach (EffectData effectData in tempList)
                    {
                        if (m_StatusList[targetAI][key].Contains(effectData))
                            m_StatusList[targetAI][key].Remove(effectData);
                    }
                    MaxHPCheck(targetAI);
                    // Removing a key changes the dictionary whose Keys are being enumerated, so
                    // the loop must stop here; the next step of the enumerator would throw
                    // otherwise.
                    if (m_StatusList[targetAI][key].Count <= 0)
                    {
                        m_StatusList[targetAI].Remove(key);

                        RemoveEffect(key, targetAI);
                        if (targetAI.onStatus != null)
                            targetAI.onStatus(key, true);

                        targetAI.ResetState();
                        break;
                    }
                }
            }
            catch
            {
                // Any exception in the loop, such as a missing key, ends the whole removal here
                // with only a log entry, and later keys are left unprocessed.
                Utility.DebugLog("Status does not exist");
            }
        }
    }

    /// <summary>
    /// Removes one exact entry by reference from whichever ID list holds it; Passive and Entry
    /// entries are never removed here. The timers, CheckStatus and the one-shot reads in the stat
    /// getters call this.
    /// </summary>
    public void RemoveStatus(EffectData target, BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            try
            {
                foreach (var key in m_StatusList[targetAI].Keys)
                {
                    if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(key) && m_StatusList[targetAI][key].Contains(target) && 
                        (StatusType)(int)target.type != StatusType.Passive && (StatusType)(int)target.type != StatusType.Entry)
                    {
                        m_StatusList[targetAI][key].Remove(target);

                        MaxHPCheck(targetAI);
                        if (m_StatusList[targetAI][key].Count <= 0)
                        {
                            m_StatusList[targetAI].Remove(key);

                            RemoveEffect(key, targetAI);
                            if (targetAI.onStatus != null)
                                targetAI.onStatus(key, true);

                            targetAI.ResetState();
                            // Same early stop as in RemovePassiveStatus, since the key just
                            // removed belongs to the dictionary being enumerated.
                            break;
                        }
                    }
                }
            }
            catch
            {
                Utility.DebugLog("Status does not exist");
            }
        }
    }

    /// <summary>
    /// Removes every non-Passive, non-Entry entry of the ID. Matches are collected first and
    /// removed afterwards, so the index loop never skips an entry that shifts down.
    /// </summary>
    public void RemoveStatus(string statusID, BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            try
            {
                foreach (var key in m_StatusList[targetAI].Keys)
                {
                    List<EffectData> tempList = new List<EffectData>();
                    for (int i = 0; i < m_StatusList[targetAI][key].Count;  i++)
                    {
                        if (m_StatusList[targetAI][key][i].id == statusID && (StatusType)(int)m_StatusList[targetAI][key][i].type != StatusType.Passive &&
                            (StatusType)(int)m_StatusList[targetAI][key][i].type != StatusType.Entry)
                            tempList.Add(m_StatusList[targetAI][key][i]);
                    }
                    foreach (EffectData effectData in tempList)
                    {
                        if(m_StatusList[targetAI][key].Contains(effectData))
                            m_StatusList[targetAI][key].Remove(effectData);
                    }
                    MaxHPCheck(targetAI);
                    if (m_StatusList[targetAI][key].Count <= 0)
                    {
                        m_StatusList[targetAI].Remove(key);

                        RemoveEffect(key, targetAI);
                        if (targetAI.onStatus != null)
                            targetAI.onStatus(key, true);

                        targetAI.ResetState();
                        break;
                    }
                }
            }
            catch
            {
                Utility.DebugLog("Status does not exist");
            }
        }
    }

    /// <summary>
    /// Same body as RemoveStatus(string): it removes all matching entries of the ID, not just one.
    /// StatusRemoval uses it for IDs that are not group codes.
    /// </summary>
    private void RemoveSingleStatus(string statusID, BasicAI targetAI)
    {
        if (m_StatusList.ContainsKey(targetAI))
        {
            try
            {
                foreach (var key in m_StatusList[targetAI].Keys)
                {
                    List<EffectData> tempList = new List<EffectData>();
                    for (int i = 0; i < m_StatusList[targetAI][key].Count; i++)
                    {
                        if (m_StatusList[targetAI][key][i].id == statusID && (StatusType)(int)m_StatusList[targetAI][key][i].type != StatusType.Passive &&
                            (StatusType)(int)m_StatusList[targetAI][key][i].type != StatusType.Entry)
                            tempList.Add(m_StatusList[targetAI][key][i]);
                    }
                    foreach (EffectData effectData in tempList)
                    {
                        if (m_StatusList[targetAI][key].Contains(effectData))
                            m_StatusList[targetAI][key].Remove(effectData);
                    }
                    MaxHPCheck(targetAI);
                    if (m_StatusList[targetAI][key].Count <= 0)
                    {
                        m_StatusList[targetAI].Remove(key);

                        RemoveEffect(key, targetAI);
                        if (targetAI.onStatus != null)
                            targetAI.onStatus(key, true);

                        targetAI.ResetState();
                        break;
                    }
                }
            }
            catch
            {
                Utility.DebugLog("Status does not exist");
            }
        }
    }

    /// <summary>
    /// Destroys the tracked visual if one was stored and frees the slot, so the next application of
    /// the ID can start a new visual. A lasting visual still pending from an entry visual is then
    /// never started, because its slot is gone.
    /// </summary>
    private void RemoveEffect(string statusID, BasicAI targetAI)
    {
        if (m_EffectList.ContainsKey(targetAI) && m_EffectList[targetAI].ContainsKey(statusID))
        {
            if(m_EffectList[targetAI][statusID] != null)
                m_EffectList[targetAI][statusID].Destroy();

            m_EffectList[targetAI].Remove(statusID);
        }
    }

    /// <summary>
    /// Drops every status entry for the target. Tracked visuals are left as they are; a timer that
    /// is still running finds no entry on its next update and stops.
    /// </summary>
    public void RemoveAI(BasicAI targetAI)
    {
        if(m_StatusList.ContainsKey(targetAI))
            m_StatusList.Remove(targetAI);
    }

    /// <summary>
    /// Removes Buff and DOTRemoveStatusP entries under every ID. Emptied IDs are gathered and
    /// cleared after the loop, so every key is processed in one pass without a break.
    /// </summary>
    private void RemovePositiveStatus(BasicAI targetAI)
    {
        List<ObscuredString> emptyKeys = new List<ObscuredString>();
        if (m_StatusList.ContainsKey(targetAI))
        {
            try
            {
                foreach (var key in m_StatusList[targetAI].Keys)
                {
                    List<EffectData> tempList = new List<EffectData>();
                    for (int i = 0; i < m_StatusList[targetAI][key].Count; i++)
                    {
                        if ((StatusType)(int)m_StatusList[targetAI][key][i].type == StatusType.Buff || (StatusType)(int)m_StatusList[targetAI][key][i].type == StatusType.DOTRemoveStatusP)
                            tempList.Add(m_StatusList[targetAI][key][i]);
                    }
                    foreach (EffectData effectData in tempList)
                    {
                        if(m_StatusList[targetAI][key].Contains(effectData))
                            m_StatusList[targetAI][key].Remove(effectData);
                    }
                    MaxHPCheck(targetAI);
                    if (m_StatusList[targetAI][key].Count <= 0)
                        emptyKeys.Add(key);
                }
                RemoveEmptyKeys(emptyKeys, targetAI);
            }
            catch
            {
                Utility.DebugLog("Status does not exist");
            }
        }
    }

    /// <summary>
    /// Same pass as RemovePositiveStatus for Debuff and DOTRemoveStatusN entries.
    /// </summary>
    private void RemoveNegativeStatus(BasicAI targetAI)
    {
        List<ObscuredString> emptyKeys = new List<ObscuredString>();

        if (m_StatusList.ContainsKey(targetAI))
        {
            try
            {
                foreach (var key in m_StatusList[targetAI].Keys)
                {
                    List<EffectData> tempList = new List<EffectData>();
                    for (int i = 0; i < m_StatusList[targetAI][key].Count; i++)
                    {
                        if ((StatusType)(int)m_StatusList[targetAI][key][i].type == StatusType.Debuff || (StatusType)(int)m_StatusList[targetAI][key][i].type == StatusType.DOTRemoveStatusN)
                        {
                            tempList.Add(m_StatusList[targetAI][key][i]);
                        }
                    }
                    foreach (EffectData effectData in tempList)
                    {
                        if(m_StatusList[targetAI][key].Contains(effectData))
                            m_StatusList[targetAI][key].Remove(effectData);
                    }
                    MaxHPCheck(targetAI);
                    if (m_StatusList[targetAI][key].Count <= 0)
                        emptyKeys.Add(key);
                }
                RemoveEmptyKeys(emptyKeys, targetAI);
            }
            catch
            {
                Utility.DebugLog("Status does not exist");
            }
        }
    }

    /// <summary>
    /// Removes Buff, Debuff and both removal kinds in place. Passive, Entry and the damage or heal
    /// over time entries stay; StatusRemoval clears the DOT kinds separately.
    /// </summary>
    private void RemoveAllStatus(BasicAI targetAI)
    {
        List<ObscuredString> emptyKeys = new List<ObscuredString>();
        if (m_StatusList.ContainsKey(targetAI))
        {
            try
            {
                foreach (var key in m_StatusList[targetAI].Keys)
                {
                    for (int i = 0; i < m_StatusList[targetAI][key].Count; i++)
                    {
                        if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(key))
                        {
                            if ((StatusType)(int)m_StatusList[targetAI][key][i].type == StatusType.Buff || (StatusType)(int)m_StatusList[targetAI][key][i].type == StatusType.Debuff
                               || (StatusType)(int)m_StatusList[targetAI][key][i].type == StatusType.DOTRemoveStatusP || (StatusType)(int)m_StatusList[targetAI][key][i].type == StatusType.DOTRemoveStatusN)
                            {
                                // Stepping i back revisits the slot the next entry shifted into.
                                // Example: with [Buff, Passive], the Buff at 0 is removed, i
                                // returns to 0 after the increment, and the Passive is checked
                                // next.
                                m_StatusList[targetAI][key].Remove(m_StatusList[targetAI][key][i]);
                                i--;
                                MaxHPCheck(targetAI);
                                // An ID is queued once, at the removal that empties it, because
                                // the loop ends right after.
                                if (m_StatusList[targetAI][key].Count <= 0)
                                    emptyKeys.Add(key);
                            }
                        }
                    }
                }
                RemoveEmptyKeys(emptyKeys, targetAI);
            }
            catch
            {
                Utility.DebugLog("Status does not exist");
            }
        }
    }

    /// <summary>
    /// Removes DOTHeal entries in place under every ID; unlike the status removals, it does not
    /// recompute max HP.
    /// </summary>
    private void RemovePositiveDOT(BasicAI targetAI)
    {
        List<ObscuredString> emptyKeys = new List<ObscuredString>();
        if (m_StatusList.ContainsKey(targetAI))
        {
            try
            {
                foreach (var key in m_StatusList[targetAI].Keys)
                {
                    if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(key))
                    {
                        for (int i = 0; i < m_StatusList[targetAI][key].Count; i++)
                        {
                            if ((StatusType)(int)m_StatusList[targetAI][key][i].type == StatusType.DOTHeal)
                            {
                                m_StatusList[targetAI][key].Remove(m_StatusList[targetAI][key][i]);
                                i--;
                                if (m_StatusList[targetAI][key].Count <= 0)
                                    emptyKeys.Add(key);
                            }
                        }
                    }
                }
                RemoveEmptyKeys(emptyKeys, targetAI);
            }
            catch
            {
                Utility.DebugLog("Status does not exist");
            }
        }
    }

    /// <summary>
    /// Same pass as RemovePositiveDOT for DOTDmg entries.
    /// </summary>
    private void RemoveNegativeDOT(BasicAI targetAI)
    {
        List<ObscuredString> emptyKeys = new List<ObscuredString>();
        if (m_StatusList.ContainsKey(targetAI))
        {
            try
            {
                foreach (var key in m_StatusList[targetAI].Keys)
                {
                    if (m_StatusList.ContainsKey(targetAI) && m_StatusList[targetAI].ContainsKey(key))
                    {
                        for (int i = 0; i < m_StatusList[targetAI][key].Count; i++)
                        {
                            if ((StatusType)(int)m_StatusList[targetAI][key][i].type == StatusType.DOTDmg)
                            {
                                m_StatusList[targetAI][key].Remove(m_StatusList[targetAI][key][i]);
                                i--;
                                if (m_StatusList[targetAI][key].Count <= 0)
                                    emptyKeys.Add(key);
                            }
                        }
                    }
                }
                RemoveEmptyKeys(emptyKeys, targetAI);
            }
            catch
            {
                Utility.DebugLog("Status does not exist");
            }
        }
    }

    /// <summary>
    /// Drops the IDs a removal pass emptied, after the pass, so its Keys enumeration stays valid.
    /// </summary>
    private void RemoveEmptyKeys(List<ObscuredString> emptyKeys, BasicAI targetAI)
    {
        foreach (var key in emptyKeys)
        {
            // Each emptied ID gets the same cleanup as in the single-ID removals: visual
            // destroyed, key removed, onStatus(id, true) raised and the state reset.
            RemoveEffect(key, targetAI);

            m_StatusList[targetAI].Remove(key);
            if (targetAI.onStatus != null)
                targetAI.onStatus(key, true);

            targetAI.ResetState();
        }
    }

    /// <summary>
    /// Recomputes max HP from CharacterStatManager's data for the AI, rounded to an int; it runs
    /// after each change to the status lists.
    /// </summary>
    private void MaxHPCheck(BasicAI targetAI)
    {
        var tempStat = CharacterStatManager.Instance.ConvertToData(targetAI);
        float maxHP = CharacterStatManager.Instance.MaxHP(tempStat);
        targetAI.SetMaxHP(Mathf.RoundToInt(maxHP));
    }

    /// <summary>
    /// Counts stacks for the cap in AddStatus, ignoring Entry and Passive entries. The ID's list
    /// must already exist, and AddStatus checks that before calling.
    /// </summary>
    private int StatusCount(string statusID, BasicAI targetAI)
    {
        int c = 0;
        foreach (var data in m_StatusList[targetAI][statusID])
        {
            if ((StatusType)(int)data.type != StatusType.Entry && (StatusType)(int)data.type != StatusType.Passive)
                c++;
        }
        return c;
    }

    /// <summary>
    /// Cast types Entry, BattleDebuff, None and Passive show no visual. For other cast types, a
    /// visual starts only when the target has no slot for the ID yet, so stacking the same status
    /// does not repeat it.
    /// </summary>
    private void CastEffect(string statusID, BasicAI fromAI, BasicAI targetAI, SkillManager.SkillCastType castType)
    {
        switch (castType)
        {
            case SkillManager.SkillCastType.Entry:
            case SkillManager.SkillCastType.BattleDebuff:
            case SkillManager.SkillCastType.None:
            case SkillManager.SkillCastType.Passive:
                break;
            default:
                if (!HasStatusEffect(statusID, targetAI))
                {
                    var tempStatus = GameAPI.Instance.GetMaster_Data_Seldom().status_data.GetData(statusID);
                    Effect tempEffect = null;

                    // When an entry visual is set, it plays first; the slot is stored as null
                    // below, and the callback fills it later.
                    if (Utility.StringCheck(tempStatus.status_effect_ere))
                    {
                        // With an entry visual, the lasting visual starts only from the callback,
                        // which tracks it for RemoveEffect; none starts once the status is removed.
                        EffectManager.Instance.CastParticleEffect(tempStatus.status_effect_ere, fromAI, targetAI, string.Empty, false, () =>
                        {
                            if (Utility.StringCheck(tempStatus.status_effect) && m_EffectList[targetAI].ContainsKey(statusID))
                                m_EffectList[targetAI][statusID] = EffectManager.Instance.CastParticleEffect(tempStatus.status_effect, fromAI, targetAI);
                        });
                    }
                    else if (Utility.StringCheck(tempStatus.status_effect))
                        tempEffect = EffectManager.Instance.CastParticleEffect(tempStatus.status_effect, fromAI, targetAI);

                    // The slot is reserved even when no visual starts, which keeps later
                    // applications of the ID from casting again until RemoveEffect frees it.
                    if (!m_EffectList.ContainsKey(targetAI))
                        m_EffectList.Add(targetAI, new Dictionary<ObscuredString, Effect>());

                    if (!m_EffectList[targetAI].ContainsKey(statusID))
                        m_EffectList[targetAI].Add(statusID, null);
                    m_EffectList[targetAI][statusID] = tempEffect;
                }
                break;
        }
    }

    /// <summary>
    /// Looks up the ID in the master status data, the same table AddStatus reads the stack cap
    /// from.
    /// </summary>
    public APIClass.Master_Data_Seldom.Status_Data GetStatusData(string id)
    {
        return GameAPI.Instance.GetMaster_Data_Seldom().status_data.GetData(id);
    }
}
