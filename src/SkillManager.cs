/*
 * Runs battle skills for BasicAI characters. It registers each character's active and passive
 * skills from master data, picks and casts a skill on each attack, resolves effects by type, and
 * fires passive skills when their trigger conditions occur. The main path runs CheckAttack →
 * CastSkill, which records ai.SkillID and targets and starts the animation. CheckEffect then plays
 * the visuals for an event name, and particle timers go through CheckParticleHit and Delay to
 * CheckOnHitEffectWithIndex → CheckOnHit → CastEffect. CastEffect feeds CheckPassiveSkill, which
 * can call CastEffect again. The shared state is the per-AI lists m_SkillList and m_PassiveList,
 * which must be filled by RegisterSkill and RegisterPassiveSkill before the other methods act, and
 * ai.SkillID, which later steps read back to find the slot in use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using ElneRo;
using static ElneRo.ApiGenerator;
using APIClass;
using ENUM;
using ObscuredTypes = CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Singleton MonoBehaviour that this class itself reaches through
/// MonoBehaviourSingleton&lt;SkillManager&gt;.Instance. Because it is a MonoBehaviour, it also
/// hosts the Delay coroutines that CheckParticleHit starts for timed hits.
/// </summary>
public class SkillManager : MonoBehaviourSingleton<SkillManager> 
{
    /// <summary>
    /// 技能分類
    /// </summary>
    public enum Type
    {
        /// <summary>
        /// 主技能
        /// </summary>
        Main,
        /// <summary>
        /// 追加技能
        /// </summary>
        Additional,
        /// <summary>
        /// 被動技能
        /// </summary>
        Passive,
        /// <summary>
        /// The main skill as ConditionManager names it: only these casts pay their energy or HP
        /// cost.
        /// </summary>
        Active = Main,
    }

    /// <summary>
    /// 技能效果
    /// </summary>
    public enum SkillType
    {
        /// <summary>
        /// 被動
        /// </summary>
        Passive = 0,
        /// <summary>
        /// 傷害
        /// </summary>
        Attack = 1,
        /// <summary>
        /// 補血
        /// </summary>
        Heal = 2,
        /// <summary>
        /// 增益
        /// </summary>
        Buff = 3,
        /// <summary>
        /// 減益
        /// </summary>
        Debuff = 4,
        /// <summary>
        /// 變化
        /// </summary>
        Variable = 5,
        /// <summary>
        /// 移除
        /// </summary>
        Removal = 6,
        /// <summary>
        /// 持續傷害
        /// </summary>
        DOTDmg = 7,
        /// <summary>
        /// 持續治療
        /// </summary>
        DOTHeal = 8,
        /// <summary>
        /// 持續反制狀態
        /// </summary>
        DOTRemoveNStatus = 9,
        /// <summary>
        /// 反擊
        /// </summary>
        Reflect = 10,
        /// <summary>
        /// 推走
        /// </summary>
        Repel = 11,
        /// <summary>
        /// 充能
        /// </summary>
        Energy = 12,
        /// <summary>
        /// 持續移除狀態(淨化)
        /// </summary>
        DOTRemovePStatus = 13,
        /// <summary>
        /// 入場技能
        /// </summary>
        Entry = 14,

    }

    /// <summary>
    /// 技能發動條件
    /// </summary>
    public enum SkillCastType
    {
        /// <summary>
        /// 被動技能
        /// </summary>
        Passive = 0,
        /// <summary>
        /// 每次攻擊
        /// </summary>
        Attack = 1,
        /// <summary>
        /// 機率
        /// </summary>
        AttackChance = 2,
        /// <summary>
        /// 大招
        /// </summary>
        Special = 3,
        /// <summary>
        /// 受物理攻擊
        /// </summary>
        GotPHit = 4,
        /// <summary>
        /// 受魔法攻擊
        /// </summary>
        GotMHit = 5,
        /// <summary>
        /// 受擊
        /// </summary>
        GotHit = 6,
        /// <summary>
        /// 自己血低時
        /// </summary>
        SelfLowHP = 7,
        /// <summary>
        /// 目標血低時
        /// </summary>
        TargetLowHP = 8,
        /// <summary>
        /// 自己血高時
        /// </summary>
        SelfHighHP = 9,
        /// <summary>
        /// 目標血高時
        /// </summary>
        TargetHighHP = 10,
        /// <summary>
        /// 隊友獲得Debuff時
        /// </summary>
        FriendlyDebuff = 11,
        /// <summary>
        /// 敵人獲得Dubuff時
        /// </summary>
        EnemyDebuff = 12,
        /// <summary>
        /// 隊友獲得Buff時
        /// </summary>
        FriendlyBuff = 13,
        /// <summary>
        /// 敵人獲得Buff時
        /// </summary>
        EnemyBuff = 14,
        /// <summary>
        /// 包含有一個園
        /// </summary>
        Contains_1 = 15,
        /// <summary>
        /// 包含有兩個園
        /// </summary>
        Contains_2 = 16,
        /// <summary>
        /// 包含有三個園
        /// </summary>
        Contains_3 = 17,
        /// <summary>
        /// 包含有四個園
        /// </summary>
        Contains_4 = 18,
        /// <summary>
        /// 角色星數大於以上
        /// </summary>
        StarAbove = 19,
        /// <summary>
        /// 角色星數低於需求
        /// </summary>
        StarBelow = 20,
        /// <summary>
        /// 爆擊時
        /// </summary>
        Crit = 21,
        /// <summary>
        /// 物理爆擊時
        /// </summary>
        PCrit = 22,
        /// <summary>
        /// 魔法爆擊時
        /// </summary>
        MCrit = 23,
        /// <summary>
        /// 受到爆擊
        /// </summary>
        GotCrit = 24,
        /// <summary>
        /// 受到物理爆擊
        /// </summary>
        GotPCrit = 25,
        /// <summary>
        /// 受到魔法爆擊
        /// </summary>
        GotMCrit = 26,
        /// <summary>
        /// 職業類型
        /// </summary>
        CharacterType = 27,
        /// <summary>
        /// 技能解鎖
        /// </summary>
        SkillUnlock = 28,
        /// <summary>
        /// 命中時
        /// </summary>
        Hit = 29,
        /// <summary>
        /// 物理命中時
        /// </summary>
        PHit = 30,
        /// <summary>
        /// 魔法命中時
        /// </summary>
        MHit = 31,
        /// <summary>
        /// 入場技能
        /// </summary>
        Entry = 32,
        /// <summary>
        /// 戰鬥內debuff
        /// </summary>
        BattleDebuff = 33,

        /// <summary>
        /// RegisterPassiveSkill uses this when a skill has no passive_condition, and CastEffect
        /// uses it as the default castType. No CheckPassiveSkill call in this class passes None, so
        /// it never matches a passive trigger here.
        /// </summary>
        None = 34,
    }

    /// <summary>
    /// 必殺技UI
    /// </summary>
    /// <param name="ai"></param>
    public delegate void Skill2Delegate(BasicAI ai);
    /// <summary>
    /// PreCastSkill2 invokes this with the caster after ai.Skill2() has run. When it is null, no
    /// listener is notified and nothing else changes.
    /// </summary>
    public Skill2Delegate onSkill2;


	/// <summary>
	/// 角色的普通技能
	/// </summary>
	private Dictionary<BasicAI, List<Master_Data_Char.Skill_Data>> m_SkillList = new Dictionary<BasicAI,    List<Master_Data_Char.Skill_Data>>();
    /// <summary>
    /// 角色的普通技能
    /// </summary>
    public Dictionary<BasicAI, List<Master_Data_Char.Skill_Data>> SkillList
    {
        // Returns the live dictionary itself, so any change a caller makes alters the lists that
        // CheckAttack walks.
        get
        {
            return m_SkillList;
        }
    }
    /// <summary>
    /// 角色的被動技能
    /// </summary>
    private Dictionary<BasicAI, List<Master_Data_Char.Skill_Data>> m_PassiveList = new Dictionary<BasicAI, List<Master_Data_Char.Skill_Data>>();
    /// <summary>
    /// 角色的被動技能
    /// </summary>
    public Dictionary<BasicAI, List<Master_Data_Char.Skill_Data>> PassiveList
    {
        // Returns the live dictionary that CheckPassiveSkill walks, so changes made through it
        // take effect on the next trigger check.
        get
        {
            return m_PassiveList;
        }
    }

    #region Name : Cast
    /// <summary>
    /// Cast Skill
    /// </summary>
    /// <param name="ai"></param>
    /// <param name="targetSkill"></param>
    public void CastSkill(BasicAI ai, Master_Data_Char.Skill_Data targetSkill)
    {
        // Locks the caster and clears its queued skill AI entries before the new skill is
        // resolved. The matching SetLock(false) is the last step of this method.
        ai.SetLock(true);
        ai.ClearSkillAIList();

        // get char skill data
        Dict<Master_Data_Char.Char_Skill_Data.Skill_List> skillList = GetCharSkill(ai.ID);

        // get skill id
        string skillID = GetSkillKey(skillList, targetSkill.skill_id);

        // 判斷是否有覺醒大招被打斷的情況
        if (ai.IsSkill_2 && skillID != AwakenSkill(ai))
        {
            // When the AI is in its special (IsSkill_2) but the slot key found from targetSkill is
            // not the one AwakenSkill returns, the cast is forced onto that slot. For example, key
            // "0" while AwakenSkill returns "6" becomes "6". The same applies when GetSkillKey
            // found no slot and returned an empty string.
            Debug.Log("Interruption");
            skillID = AwakenSkill(ai);
        }

        // get char skill data
        Master_Data_Char.Char_Skill_Data.Skill_List charSkillData = skillList.GetData(skillID);

        // get skill data
        Master_Data_Char.Skill_Data skillData = GetSkillData(charSkillData.skill_id);

        // The slot key is stored on the AI because CheckEffect, CheckOnHit, CastEffect and
        // CheckParticleHit all read ai.SkillID later to find this same slot again.
        ai.SetSkillID(skillID);

        // set target
        if (skillData.skill_effect_id.Length > 0)
        {
            // Targets are chosen from the skill's first effect only and are stored on the AI. A
            // skill with an empty skill_effect_id array leaves the AI's previous targets in place.
            Master_Data_Char.Effect_Data effectData = GetAttackEffect(skillData.skill_effect_id[0]);

            BasicAI[] targets = TargetManager.Instance.GetTarget(ai, effectData);
            ai.SetCurrentTargetAI(targets);
        }

        // 判斷是否可以繼續執行
        if (!CanCast(ai))
        {
            // This check comes after the slot and targets have been written. A dead caster, or a
            // game in its End state, still has SkillID and targets updated, but gets no additional
            // effects, passives or animation.
            return;
        }

        // 執行追加技能
        CastAdditionalEffect(ai, targetSkill, 1);

        // 被動技能管理
        CheckPassiveSkill(ai, SkillCastType.EnemyBuff);
        // Starting a cast fires the caster's own passives for these five conditions, in this
        // order. Each one is a separate CheckPassiveSkill pass, and timing-1 additional effects
        // have already run by this point.
        CheckPassiveSkill(ai, SkillCastType.EnemyDebuff);
        CheckPassiveSkill(ai, SkillCastType.SelfHighHP);
        CheckPassiveSkill(ai, SkillCastType.TargetHighHP);
        CheckPassiveSkill(ai, SkillCastType.TargetLowHP);

        // play animation
        if (Utility.StringCheck(charSkillData.action))
        {
            // Only a slot with a non-empty action name switches the AI to Attack and plays an
            // animation. Without one, no animation-driven step follows from this cast.
            ai.ChangeState(BasicAI.State.Attack);
            ai.PlayAnimation(0, charSkillData.action, false);

            // The pre_special spine effect is drawn from the caster onto itself and only during
            // the special, after the action animation has started.
            if (ai.IsSkill_2)
            {
                // pre skill_2 effect
                MonoBehaviourSingleton<EffectManager>.Instance.CastSpineEffect("pre_special", ai, ai, "start", string.Empty, 0, string.Empty, null);
            }
        }

        // Releases the lock taken at the start of the method, once the animation and pre-special
        // effect have been started.
        ai.SetLock(false);
    }

    /// <summary>
    /// 追加技能
    /// </summary>
    /// <param name="ai"></param>
    /// <param name="targetSkill"></param>
    /// <param name="timing">追加技能觸發時間點 1技能執行時 2技能動畫事件觸發時</param>
    private void CastAdditionalEffect(BasicAI ai, Master_Data_Char.Skill_Data targetSkill, int timing)
    {
        // Callers pass timing 1 from CastSkill at cast start and timing 2 from CheckOnHit after an
        // effect lands. A skill whose effect_timing matches neither value never casts its
        // additional effects through this method.
        if ((int)targetSkill.effect_timing == timing)
        {
            if (targetSkill.effect_id != null
                && targetSkill.effect_id.Length > 0)
            {
                // Each additional effect picks its own targets. ConditionManager then checks
                // effect_value[i] against every target separately, so one effect can land on some
                // targets and skip others. effect_value needs at least as many entries as
                // effect_id, or indexing it throws.
                for (int i = 0; i < targetSkill.effect_id.Length; i++)
                {
                    Master_Data_Char.Effect_Data currentEffect = MonoBehaviourSingleton<SkillManager>.Instance.GetAttackEffect(targetSkill.effect_id[i]);
                    BasicAI[] currentTargets = MonoBehaviourSingleton<TargetManager>.Instance.GetTarget(ai, currentEffect);
                    foreach (BasicAI targetAI in currentTargets)
                    {
                        // 判斷狀況
                        if (!CanCast(ai))
                        {
                            // CanCast tests the caster, not targetAI. If the caster dies part way
                            // through the loop, every remaining target and effect is skipped.
                            continue;
                        }

                        if (MonoBehaviourSingleton<ConditionManager>.Instance.CheckCondition(ai, targetSkill.effect_id[i], targetSkill.effect_condition, targetSkill.effect_status_id, targetSkill.effect_value[i], SkillManager.Type.Additional, targetAI))
                        {
                            // The additional effect goes through CastEffect as a non-passive cast,
                            // carrying effect_condition as its cast type. Its hits and crits
                            // therefore fire the hit, crit and Friendly passive checks like a main
                            // skill.
                            CastEffect(ai, targetAI, targetSkill.effect_id[i], false, (SkillManager.SkillCastType)(int)targetSkill.effect_condition);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 取得Skill Name
    /// </summary>
    /// <param name="skillList"></param>
    /// <param name="targetID"></param>
    /// <returns></returns>
    private string GetSkillKey(Dict<Master_Data_Char.Char_Skill_Data.Skill_List> skillList, string targetID)
    {
        // Linear search over the slot keys that returns the first slot whose skill_id matches. If
        // two slots share a skill_id, the earlier key wins. If none match, it returns
        // string.Empty, and callers go on to use that as a key.
        foreach (string key in skillList.data_Dict.Keys)
        {
            if (skillList.GetData(key).skill_id == targetID)
            {
                return key;
            }
        }

        return string.Empty;
    }
    #endregion

    #region Name : CheckEffect
    /// <summary>
    /// 播放傷害特效
    /// </summary>
    /// <param name="ai"></param>
    public void CheckEffect(BasicAI ai, string eventName)
    {
        // get char skill data
        Dict<Master_Data_Char.Char_Skill_Data.Skill_List> skillList = GetCharSkill(ai.ID);

        // get char skill data
        Master_Data_Char.Char_Skill_Data.Skill_List charSkillData = skillList.GetData(ai.SkillID);

        // get skill data
        Master_Data_Char.Skill_Data skillData = GetSkillData(charSkillData.skill_id);

        // Effects are drawn only for skills with at least one effect. Targets come from the first
        // effect, as in CastSkill, but are looked up again at event time, so they can differ from
        // the targets chosen when the cast began.
        if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
        {
            Master_Data_Char.Effect_Data effectData = GetAttackEffect(skillData.skill_effect_id[0].ToString());
            BasicAI[] targets = TargetManager.Instance.GetTarget(ai, effectData);
             
            // A spine effect for this event takes priority. When spine_name has the event key, the
            // event's attack_particle entry is never used by this method, though the sound below
            // still plays.
            if (charSkillData.spine_name != null && charSkillData.spine_name.ContainsKey(eventName))
            {
                Dict<Master_Data_Char.Char_Skill_Data.Spine_Name> spineName = charSkillData.spine_name;
                string boneName = (charSkillData.bone_name != null && charSkillData.bone_name.ContainsKey(eventName)) ? charSkillData.bone_name.GetData(eventName).filename : string.Empty;

                // If the slot has any attack particles at all, one spine effect is placed at the
                // targets' midpoint, one sorting order above the highest target. Otherwise each
                // target gets its own spine effect. For example, three targets at sorting orders
                // 4, 7 and 5 get a single effect at order 8.
                if (charSkillData.attack_particle != null && charSkillData.attack_particle.Count > 0)
                {
                    Vector2 targetPos = TargetManager.Instance.GetMiddlePos(targets);
                    MonoBehaviourSingleton<EffectManager>.Instance.CastSpineEffectWithPos(
                        spineName.GetData(eventName).filename, ai, targetPos, 
                        TargetManager.Instance.GetMaxSortingOrder(targets) + 1, 
                        "start", boneName, spineName.GetData(eventName).projectile_type, ai.SkillID);
                }
                else
                {
                    for (int ii=0; ii<targets.Length; ii++)
                    {

                        MonoBehaviourSingleton<EffectManager>.Instance.CastSpineEffect(spineName.GetData(eventName).filename, ai, targets[ii], "start", boneName, spineName.GetData(eventName).projectile_type, ai.SkillID);
                    }
                }
            }
            else if (charSkillData.attack_particle != null && charSkillData.attack_particle.ContainsKey(eventName))
            {
                // This particle path also schedules hit resolution through CheckParticleHit. The
                // spine paths above only draw effects and resolve no hits here.
                CheckParticleAttack(charSkillData, ai, targets, eventName);
            }
            
            // The attack sound is looked up by the same event key and plays whichever visual
            // branch ran, including when neither ran.
            if (charSkillData.attack_sound != null && charSkillData.attack_sound.ContainsKey(eventName))
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(charSkillData.attack_sound.GetData(eventName).filename);
            }
        }
    }

    /// <summary>
    /// Plays one attack particle for an event and gives EffectManager a callback that schedules hit
    /// resolution from the event's hit or sequence timers. The bone name anchors the particle to a
    /// bone when one is set for the event.
    /// </summary>
    private void CheckParticleAttack(Master_Data_Char.Char_Skill_Data.Skill_List skillData, BasicAI fromAI, BasicAI[] targetAIs, string eventName)
    {
        string boneName = (skillData.bone_name != null && skillData.bone_name.ContainsKey(eventName)) ? skillData.bone_name.GetData(eventName).filename : string.Empty;
        if ((skillData.attack_particle != null && skillData.attack_particle.Count > 0) && (skillData.spine_name != null && skillData.spine_name.Count > 0))
        {
            // Clearing the bone when the slot has both particles and spines sends multi-target
            // casts to the midpoint branch below instead of anchoring to a bone.
            boneName = string.Empty;
        }
        // do attack
        var targetHit = skillData.attack_particle.GetData(eventName).hit;
        var targetSequence = skillData.attack_particle.GetData(eventName).sequence;

        // hit timers take priority over sequence timers. Hit timers resolve every target at each
        // time, while sequence timers resolve only the target at the same index. For example, hit
        // {0.2, 0.5} gives two hits on all targets, while sequence {0.2, 0.5} hits target 0 at 0.2
        // s and target 1 at 0.5 s. With neither set, the array stays empty and CheckParticleHit
        // only logs.
        ObscuredTypes.ObscuredFloat[] targetArray = new ObscuredTypes.ObscuredFloat[0];
        bool isSequence = false;
        if (targetHit != null && targetHit.Length > 0)
        {
            targetArray = targetHit;
        }
        else if (targetSequence != null && targetSequence.Length > 0)
        {
            targetArray = targetSequence;
            isSequence = true;
        }

        // With several targets and no bone, one particle plays at their midpoint, one sorting
        // order above the highest target. Otherwise the particle goes to targetAIs[0] only, but
        // the callback still resolves all targets, or the sequenced ones. Both branches turn the
        // gameplay mask off first.
        if (targetAIs != null && targetAIs.Length > 1 && !Utility.StringCheck(boneName))
        {
            MonoBehaviourSingleton<GameplayManager>.Instance.SetMask(false);
            // do attack
            Vector2 targetPos = TargetManager.Instance.GetMiddlePos(targetAIs);
            MonoBehaviourSingleton<EffectManager>.Instance.CastParticleEffectWithPos(
                skillData.attack_particle.GetData(eventName).filename, fromAI, targetPos, TargetManager.Instance.GetMaxSortingOrder(targetAIs) + 1, false,
                () =>
                {
                    // check on hit
                    CheckParticleHit(fromAI, targetArray, isSequence);
                }, null);
        }
        else
        {
            MonoBehaviourSingleton<GameplayManager>.Instance.SetMask(false);
            // With an empty target array no particle plays, so the callback never runs and no hit
            // timers are scheduled.
            if (targetAIs.Length > 0)
            {
                MonoBehaviourSingleton<EffectManager>.Instance.CastParticleEffect(
                    skillData.attack_particle.GetData(eventName).filename, fromAI, targetAIs[0], boneName, false,
                    () =>
                    {
                        // do attack
                        CheckParticleHit(fromAI, targetArray, isSequence);
                    }, null);
            }
        }
    }

    /// <summary>
    /// Copies each obscured value into a plain float array of the same length, using
    /// ObscuredFloat's implicit conversion to float. An empty input gives an empty array.
    /// </summary>
    private float[] ConvertToFloatArray(ObscuredTypes.ObscuredFloat[] target)
    {
        float[] targetArray = new float[target.Length];
        for (int i=0; i<target.Length; i++)
        {
            targetArray[i] = target[i];
        }

        return targetArray;
    }

    /// <summary>
    /// The slot key is captured now because the hits land later. By then ai.SkillID may have
    /// changed, since CastSkill and CheckPassiveSkill both overwrite it.
    /// </summary>
    private void CheckParticleHit(BasicAI fromAI, ObscuredTypes.ObscuredFloat[] timers, bool isSequence)
    {
        if (timers != null && timers.Length > 0)
        {
            // SaveSkillID
            string targetSkillID = fromAI.SkillID;
            for (int i = 0; i < timers.Length; i++)
            {
                // One coroutine is started per timer, all at the same moment, so each timer is an
                // offset from now rather than a gap after the previous hit. For example, {0.2,
                // 0.5} fires at 0.2 s and 0.5 s, not at 0.7 s. The index lets sequence hits select
                // their target.
                StartCoroutine(Delay(timers[i], fromAI, targetSkillID, i, isSequence));
            }
        }
        else
        {
            Debug.Log("Timer is null");
        }
    }

    /// <summary>
    /// Waits on the caster's own DeltaTime rather than a global clock, so anything that scales that
    /// AI's time also stretches or shortens its hit delays. A timer of 0 or less skips the loop, so
    /// the hit resolves as the coroutine starts.
    /// </summary>
    IEnumerator Delay(float timer, BasicAI fromAI, string skillID, int index, bool isSequence)
    {
        float tempTime = 0;
        while (tempTime < timer)
        {
            // Time is summed frame by frame, so the hit lands on the first frame at or past the
            // timer, overshooting by up to one frame's DeltaTime.
            tempTime += fromAI.DeltaTime;
            yield return null;
        }

        CheckOnHitEffectWithIndex(fromAI, skillID, index, isSequence);
    }
    #endregion
    #region Name : Attack
    /// <summary>
    /// 判斷普通攻擊或是技能
    /// </summary>
    /// <param name="ai"></param>
    public void CheckAttack(BasicAI ai)
    {
        // Any of statuses 101, 104 or 114 puts the AI into the Debuff state and ends this attack,
        // so neither a listed skill nor the basic attack is cast.
        if (MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("101", ai) 
            || MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("104", ai)
            || MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("114", ai))
        {
            ai.ChangeState(BasicAI.State.Debuff);
            return;
        }

        // Status 107 skips the whole skill list, and status 105 does the same. Either leaves only
        // the basic-attack fallback below. An AI with no registered skills also falls through to
        // it.
        if (!MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("107", ai))
        {
            if (m_SkillList.ContainsKey(ai) && !MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("105", ai))
            {
                // Skills are tried in list order and the first whose condition passes is cast. The
                // condition check uses only the skill's first effect id, so each registered skill
                // needs at least one entry in skill_effect_id.
                for (int i = 0; i < m_SkillList[ai].Count; i++)
                {
                    Master_Data_Char.Skill_Data currentSkill = m_SkillList[ai][i];
                    bool isSucceed = MonoBehaviourSingleton<ConditionManager>.Instance.CheckCondition(ai, m_SkillList[ai][i].skill_effect_id[0], currentSkill.skill_condition, currentSkill.skill_status_id, currentSkill.skill_value, SkillManager.Type.Main);
                    if (isSucceed)
                    {
                        // 判斷是否為戰場，戰場不開放大招
                        if (!ai.IsPlayer)
                        {
                            // A non-player AI in a UnionBossPVE or Arena stage whose passing skill
                            // has the Special condition goes through PreCastSkill2 and its
                            // onSkill2 listeners instead of casting directly. Every other passing
                            // skill, including a player's Special, is cast at once.
                            if (MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == (int)GameplayManager.Type.UnionBossPVE 
                                || MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == (int)GameplayManager.Type.Arena)
                            {
                                if((int)currentSkill.skill_condition == (int)SkillCastType.Special)
                                {
                                    PreCastSkill2(ai);
                                    return;
                                }
                            }
                        }

                        CastSkill(ai, m_SkillList[ai][i]);
                        return;
                    }
                }
            }
        }

        // Reaching here means no listed skill was cast. A dead caster or an ended game stops the
        // fallback; otherwise slot "0", the basic attack, is cast.
        if (!CanCast(ai))
        {
            return;
        }

        // get char skill data
        Dict<Master_Data_Char.Char_Skill_Data.Skill_List> skillList = GetCharSkill(ai.ID);

        // get char skill data
        Master_Data_Char.Char_Skill_Data.Skill_List charSkillData = skillList.GetData(0.ToString());

        // get skill data
        Master_Data_Char.Skill_Data skillData = GetSkillData(charSkillData.skill_id);
        // CastSkill maps the skill back to a slot through GetSkillKey by skill_id. If another slot
        // shares slot 0's skill_id, the first matching key in dictionary order is used.
        CastSkill(ai, skillData);
    }
    #endregion

    /// <summary>
    /// 註冊普通技能
    /// </summary>
    /// <param name="ai"></param>
    public void RegisterSkill(BasicAI ai)
    {
        // 取得角色的技能
        Dict<Master_Data_Char.Char_Skill_Data.Skill_List> skillList = GetCharSkill(ai.ID);

        // Nothing clears or checks m_SkillList[ai] before adding, so calling this twice for the
        // same AI appends every eligible skill a second time.
        foreach (string key in skillList.data_Dict.Keys)
        {
            // Slot 0 is the basic attack, which CheckAttack falls back to when no listed skill
            // passes its condition.
            if (key == 0.ToString())
            {
                continue;
            }

            var skillData = GetSkillData(skillList.GetData(key).skill_id);
            // A skill whose cast condition is Passive has no active part to cast.
            if ((int)skillData.skill_condition == (int)SkillCastType.Passive)
            {
                continue;
            }

            // 取得其skill level
            int index = skillList.GetIndexByKey(key);
            // SkillLevel is indexed by the slot's position from GetIndexByKey, so it must have an
            // entry for every slot. A level of 0 or less leaves the skill out. An AI with no
            // qualifying skill gets no dictionary entry at all, and CheckAttack then goes straight
            // to the basic attack.
            if ((int)ai.SkillLevel[index] > 0)
            {
                if (!m_SkillList.ContainsKey(ai))
                {
                    m_SkillList.Add(ai, new List<Master_Data_Char.Skill_Data>());
                }

                // Slot order is cast priority: CheckAttack casts the first skill that passes.
                m_SkillList[ai].Add(skillData);
            }
        }
    }

    /// <summary>
    /// 註冊被動技能
    /// </summary>
    /// <param name="ai"></param>
    public void RegisterPassiveSkill(BasicAI ai)
    {
        // 取得角色的技能
        Dict<Master_Data_Char.Char_Skill_Data.Skill_List> skillList = GetCharSkill(ai.ID);

        // Unlike RegisterSkill, slot "0" is not skipped, and skill_condition is not looked at. A
        // skill with both an active condition and a passive_condition ends up in both lists, and
        // repeated calls append duplicates.
        foreach (string key in skillList.data_Dict.Keys)
        {
            var tempSkillID = skillList.GetData(key).skill_id;

            // 取得 Skill Data
            var skillData = GetSkillData(tempSkillID);
            // 判斷技能條件
            SkillCastType castType = skillData.passive_condition != null ? (SkillCastType)(int)skillData.passive_condition : SkillCastType.None;

            // Registration depends only on passive_condition. A skill that has
            // add_passive_condition but a null passive_condition is never registered, so its
            // add-passive effects never fire through CheckPassiveSkill.
            if (castType != SkillCastType.None)
            {
                // 取得其skill level
                int index = skillList.GetIndexByKey(key);
                if ((int)ai.SkillLevel[index] > 0)
                {
                    if (!m_PassiveList.ContainsKey(ai))
                    {
                        m_PassiveList.Add(ai, new List<Master_Data_Char.Skill_Data>());
                    }

                    m_PassiveList[ai].Add(skillData);
                }
            }
        }
    }

    /// <summary>
    /// 觸發進場技能
    /// </summary>
    /// <param name="ai"></param>
    public void CheckEntryPassiveSkill(BasicAI ai)
    {
        // 檢查進場技能
        CheckPassiveSkill(ai, SkillCastType.Contains_1);
        // Entry-time triggers are checked in this fixed order, each as a separate pass.
        // BattleDebuff is included here and can also be fired alone through
        // CheckBattleDebuffSkill.
        CheckPassiveSkill(ai, SkillCastType.Contains_2);
        CheckPassiveSkill(ai, SkillCastType.Contains_3);
        CheckPassiveSkill(ai, SkillCastType.Contains_4);
        CheckPassiveSkill(ai, SkillCastType.StarAbove);
        CheckPassiveSkill(ai, SkillCastType.StarBelow);
        CheckPassiveSkill(ai, SkillCastType.Entry);
        CheckPassiveSkill(ai, SkillCastType.BattleDebuff);
    }

    /// <summary>
    /// 戰鬥debuff
    /// </summary>
    /// <param name="ai"></param>
    public void CheckBattleDebuffSkill(BasicAI ai)
    {
        // Fires only the BattleDebuff passives, with the same dead-AI and registration rules as
        // any other CheckPassiveSkill call.
        CheckPassiveSkill(ai, SkillCastType.BattleDebuff);
    }

    /// <summary>
    /// 取得第一個角色技能
    /// </summary>
    /// <param name="charID"></param>
    /// <returns></returns>
    public Master_Data_Char.Char_Skill_Data.Skill_List GetCharAttackSkill(string charID)
    {
        // Same master-data lookup as GetCharSkill, narrowed to slot "0", the slot CheckAttack
        // falls back to for the basic attack.
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_skill_data.GetData(charID).skill_list.GetData(0.ToString());
    }

    /// <summary>
    /// 取得角色技能
    /// </summary>
    /// <returns></returns>
    public Dict<Master_Data_Char.Char_Skill_Data.Skill_List> GetCharSkill(string charID)
    {
        // Every per-character lookup in this class goes through master data keyed by the character
        // ID. The result maps slot keys, such as "0", "2" and "6" in this class, to slot data.
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_skill_data.GetData(charID).skill_list;
    }

    /// <summary>
    /// 取得覺醒技能
    /// </summary>
    /// <returns></returns>
    public string AwakenSkill(BasicAI ai)
    {
        // A non-player AI outside UnionBossPVE always gets slot "2". A player, or a UnionBossPVE
        // AI, gets "6" once CharacterStatManager reports its special awakened, and "2" before
        // that.
        if (!ai.IsPlayer && (MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type != (int)GameplayManager.Type.UnionBossPVE))
        {
            return "2";
        }

        // 判斷大招是否已覺醒
        if (MonoBehaviourSingleton<CharacterStatManager>.Instance.IsSkillAwaken(MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(ai)))
        {
            // 已覺醒
            return "6";
        }

        // 未覺醒
        return "2";
    }

    /// <summary>
    /// 取得大招的能量消耗
    /// </summary>
    /// <param name="ai"></param>
    /// <returns></returns>
    public int GetSkill2Cost(BasicAI ai)
    {
        // The cost comes from the first effect of the current special slot and is reported only
        // when cost_type is 1; any other cost type gives 0. Mathf.RoundToInt rounds halves to
        // even, so a skill_cost of 29.5 returns 30 and 30.5 also returns 30.
        string id = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_skill_data.GetData(ai.ID).skill_list.GetData(AwakenSkill(ai)).skill_id;
        Master_Data_Char.Skill_Data skillData = GetSkillData(id);

        if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
        {
            string effectID = skillData.skill_effect_id[0];
            Master_Data_Char.Effect_Data effectData = GetAttackEffect(effectID);

            if ((int)effectData.cost_type == 1)
            {
                return Mathf.RoundToInt(effectData.skill_cost);
            }
        }

        return 0;
    }
    /// <summary>
    /// 取得大招的CD
    /// </summary>
    /// <param name="ai"></param>
    /// <returns></returns>
    public float GetSkill2CD(BasicAI ai)
    {
        // The cooldown is computed by CharacterStatManager from the AI's current stat data and the
        // first effect id of the special slot. A special with no effects reports 0.
        string id = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_skill_data.GetData(ai.ID).skill_list.GetData(AwakenSkill(ai)).skill_id;
        Master_Data_Char.Skill_Data skillData = GetSkillData(id);
        if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
        {
            string effectID = skillData.skill_effect_id[0];
            CharacterStatManager.Data data = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(ai);
            float cd = MonoBehaviourSingleton<CharacterStatManager>.Instance.CDReductionTime(data, effectID);
            return cd;
        }

        return 0;
    }

    /// <summary>
    /// 取得大招的名稱
    /// </summary>
    /// <param name="ai"></param>
    /// <returns></returns>
    public string GetSkill2Name(BasicAI ai)
    {
        // Resolves the special slot the same way as GetSkill2Cost and returns the localized form
        // of the skill's name key.
        string id = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_skill_data.GetData(ai.ID).skill_list.GetData(AwakenSkill(ai)).skill_id;
        Master_Data_Char.Skill_Data skillData = GetSkillData(id);
        return Localization.GetString(skillData.name);
    }

    /// <summary>
    /// 取得必殺技的目標
    /// </summary>
    /// <param name="ai"></param>
    /// <returns></returns>
    public BasicAI[] GetSkill2Target(BasicAI ai)
    {
        // 如果目標沒有血則return null;
        if (ai == null)
        {
            // A null AI gives an empty array instead of throwing, so UI callers can pass a missing
            // AI.
            return new BasicAI[0];
        }

        string id = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_skill_data.GetData(ai.ID).skill_list.GetData(AwakenSkill(ai)).skill_id;
        Master_Data_Char.Skill_Data skillData = GetSkillData(id);
        if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
        {
            string effectID = skillData.skill_effect_id[0];
            Master_Data_Char.Effect_Data effectData = GetAttackEffect(effectID);
            // Targets are computed afresh from the special's first effect, the same rule CastSkill
            // uses, so they reflect the battlefield at the moment of the call.
            return MonoBehaviourSingleton<TargetManager>.Instance.GetTarget(ai, effectData);
        }

        return new BasicAI[0];
    }

    /// <summary>
    /// 大招前置動作
    /// </summary>
    /// <param name="ai"></param>
    public void PreCastSkill2(BasicAI ai)
    {
        // A dead caster never runs Skill2 or notifies onSkill2. A player or UnionBossPVE AI that
        // dies while IsCasting is still true has its cast closed through
        // GameplayManager.FinishCasting.
        if (ai.IsDead)
        {
            // 如果玩家或地下城已死亡，結束
            if (ai.IsPlayer || (MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == (int)GameplayManager.Type.UnionBossPVE))
            {
                if (ai.IsCasting)
                {
                    MonoBehaviourSingleton<GameplayManager>.Instance.FinishCasting(ai);
                }
            }
            return;
        }

        // ai.Skill2() runs before any onSkill2 listener is invoked.
        ai.Skill2();

        if(onSkill2 != null)
        {
            onSkill2(ai);
        }
    }

    /// <summary>
    /// 施放必殺技
    /// </summary>
    /// <param name="ai"></param>
    public void CastSkill2(BasicAI ai)
    {
        // The slot is chosen by AwakenSkill at the moment of casting, so awakening between
        // PreCastSkill2 and this call switches which special is cast.
        string id = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_skill_data.GetData(ai.ID).skill_list.GetData(AwakenSkill(ai)).skill_id;
        Master_Data_Char.Skill_Data skillData = GetSkillData(id);
        CastSkill(ai, skillData);
    }


    /// <summary>
    /// 取得Skill_Data
    /// </summary>
    /// <param name="skillID"></param>
    /// <returns></returns>
    public Master_Data_Char.Skill_Data GetSkillData(string skillID)
    {
        // Looks the id up with no existence check, unlike GetAttackEffect, so every skill id
        // passed in must exist in skill_data.
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().skill_data.GetData(skillID);
    }

    /// <summary>
    /// 取得攻擊技能
    /// </summary>
    /// <param name="effectID"></param>
    /// <returns></returns>
    public Master_Data_Char.Effect_Data GetAttackEffect(string effectID)
    {
        // Returns null for an id that effect_data does not contain. Effect ids reaching
        // CastEffect, CheckOnHit or GetSkill2Cost must therefore exist, since those read fields of
        // the result directly.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().effect_data.ContainsKey(effectID))
        {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().effect_data.GetData(effectID);
        }

        return null;
    }

    /// <summary>
    /// Start Skill CD
    /// </summary>
    /// <param name="targetAI"></param>
    public void StartSkillCD(BasicAI targetAI)
    {
        // Starts the cooldown of each slot's first effect. A player skips the slot AwakenSkill
        // returns, so the special's cooldown is left as it is. A non-player skips slot "0", the
        // basic attack, and starts every other slot, its special included.
        Dict<Master_Data_Char.Char_Skill_Data.Skill_List> charSkillData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_skill_data.GetData(targetAI.ID).skill_list;
        foreach (string key in charSkillData.data_Dict.Keys)
        {
            string tempSkillID = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_skill_data.GetData(targetAI.ID).skill_list.GetData(key).skill_id;
            // 取得 Skill Data
            Master_Data_Char.Skill_Data skillData = GetSkillData(tempSkillID);
            if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
            {
                string effectID = skillData.skill_effect_id[0];
                Master_Data_Char.Effect_Data effectData = GetAttackEffect(effectID);

                if (targetAI.IsPlayer && key != AwakenSkill(targetAI) && key != AwakenSkill(targetAI))
                {
                    MonoBehaviourSingleton<ConditionManager>.Instance.StartEffectCD(targetAI, effectData, effectID);
                }
                else if (!targetAI.IsPlayer)
                {
                    if (key != 0.ToString())
                    {
                        MonoBehaviourSingleton<ConditionManager>.Instance.StartEffectCD(targetAI, effectData, effectID);
                    }
                }
            }
        }
    }
    #region Name : Effect
    /// <summary>
    /// 施放效果
    /// </summary>
    /// <param name="targetAI"></param>
    /// <param name="effect"></param>
    public bool CastEffect(BasicAI ai, BasicAI targetAI, string effectID, bool isPassive = false, SkillManager.SkillCastType castType = SkillManager.SkillCastType.None)
    {
        // Returns false with no side effects when the target is dead or the game has ended. The
        // caster's own state is not checked here.
        if(!CanCast(targetAI))
        {
            return false;
        }

        // 取得Effect Data
        Master_Data_Char.Effect_Data effectData = GetAttackEffect(effectID);

        int index = 0;
        bool isSpecial = false;
        // When ai.Type is 999, no slot lookup happens: index stays 0, isSpecial stays false and no
        // cooldown starts.
        if (ai.Type != 999)
        {
            // get char skill data
            Dict<Master_Data_Char.Char_Skill_Data.Skill_List> skillList = GetCharSkill(ai.ID);

            // get char skill data
            Master_Data_Char.Char_Skill_Data.Skill_List charSkillData = skillList.GetData(ai.SkillID);

            // get skill data
            Master_Data_Char.Skill_Data skillData = GetSkillData(charSkillData.skill_id);

            // index is the position of the caster's current slot and is passed to every formula
            // below. For a passive this is the passive's own slot, because CheckPassiveSkill sets
            // ai.SkillID just before calling here.
            index = skillList.GetIndexByKey(ai.SkillID);

            // 射箭比較特別，需要在技能完成時才能上buff
            isSpecial = (int)skillData.skill_condition == (int)SkillManager.SkillCastType.Special;

            // 開始合擊技CD
            if (ai.IsPlayer && (int)skillData.skill_condition != (int)SkillManager.SkillCastType.Special)
            {
                // A player starts this effect's cooldown on every cast except from a
                // Special-condition slot, while a non-player always starts it. This runs once per
                // CastEffect call, so a multi-target skill restarts the same cooldown for each
                // target.
                MonoBehaviourSingleton<ConditionManager>.Instance.StartEffectCD(ai, effectData, effectID);
            }
            else if (!ai.IsPlayer)
            {
                MonoBehaviourSingleton<ConditionManager>.Instance.StartEffectCD(ai, effectData, effectID);
            }
        }

        // Add是否成功
        SkillManager.SkillType effectType = (SkillManager.SkillType)(int)effectData.skill_type;
        // Stat snapshots for both sides are rebuilt on every call, so each target in a
        // multi-target cast is resolved against current stats.
        CharacterStatManager.Data fromData = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(ai);
        CharacterStatManager.Data toData = MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(targetAI);

        // Only a missed attack sets this to false. Every other type returns true even when a
        // status blocked it, so AttackChance passives still fire for those casts.
        bool isSuccess = true;

        // 判斷效果的類型
        switch (effectType)
        {
            // Heal accepts only the three listed formula ids. Any other effect_resource throws,
            // which aborts this CastEffect before any HP change and stops the cast that called it.
            case SkillType.Heal:
                // Error 在這邊代表是這個技能的類型根本不是補血技
                if (effectData.effect_resource != "formula_22_1"
                    && effectData.effect_resource != "formula_32_1"
                    && effectData.effect_resource != "formula_41_1")
                {
                    throw new System.Exception(string.Format("技能ID : {0} 欄位錯誤 這邊是補血", effectID));
                }

                int healValue = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetFormulaValue<int>(effectData.effect_resource, fromData, toData, effectID, index);
                // Status 105 on the caster replaces the computed heal with 1, after the formula
                // has already run.
                if (MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("105", ai))
                {
                    healValue = 1;
                }

                MonoBehaviourSingleton<HPManager>.Instance.Heal(targetAI, healValue);
                break;

            case SkillType.Attack:
                // Effects from a Special-condition slot always hit. Other attacks roll Hit from
                // the two stat snapshots, and a miss shows red Miss text and returns false.
                if (isSpecial || MonoBehaviourSingleton<CharacterStatManager>.Instance.Hit(fromData, toData))
                {
                    float atkValue = 0.0f;
                    bool isCritical = false;
                    Color atkColor = Color.white;

                    // Status 105 on the caster fixes damage at 1, and status 113 on the target
                    // fixes it at 0, with 105 checked first. In both cases no crit is rolled, but
                    // the attack still counts as a hit and deals that fixed damage.
                    if (MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("105", ai))
                    {
                        atkValue = 1.0f;
                    }
                    else if (MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("113", targetAI))
                    {
                        atkValue = 0.0f;
                    }
                    else
                    {
                        isCritical = MonoBehaviourSingleton<CharacterStatManager>.Instance.Critical(fromData, toData);
                        // A passive crit still changes the damage through the formula, but it does
                        // not fire the crit conditions and passives, and its number stays white
                        // instead of yellow.
                        if (isCritical && !isPassive)
                        {
                            CheckCritCount(ai, targetAI);
                            atkColor = new Color(1f, 1f, 0);
                        }

                        // The formula result is an int stored in a float and rounded again before
                        // use, so the damage is the formula's integer. The two lines after it
                        // apply the same 105 and 113 overrides as the branches above.
                        atkValue = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetFormulaValue<int>(effectData.effect_resource, fromData, toData, effectID, index, isCritical);
                        atkValue = MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("105", ai) ? 1.0f : atkValue;
                        atkValue = MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("113", targetAI) ? 0.0f : atkValue;
                    }

                    targetAI.SetLastAttackerAI(ai);
                    // Hit conditions and the Hit and GotHit passives are processed before damage
                    // is applied, so they act while the target still has its pre-hit HP. Passive
                    // casts skip them.
                    if(!isPassive)
                    {
                        CheckHitCount(ai, targetAI);
                    }
                    // The caster records the rounded damage it dealt, which is 0 when the target's
                    // status 113 applied.
                    ai.SetLastAtk(Mathf.RoundToInt(atkValue));
                    MonoBehaviourSingleton<HPManager>.Instance.Damage(targetAI, Mathf.RoundToInt(atkValue), atkColor, isCritical);

                    // SelfLowHP is checked on the target after the damage, and only if it
                    // survived, so a killing blow fires none of its low-HP passives.
                    if (!targetAI.IsDead)
                    {
                        CheckPassiveSkill(targetAI, SkillCastType.SelfLowHP);
                    }
                }
                else
                {
                    isSuccess = false;
                    // Random.Range with int bounds excludes the upper bound, so the Miss text
                    // drifts by 50 to 99 horizontally and 200 to 349 vertically.
                    Vector3 moveV = new Vector3(UnityEngine.Random.Range(50, 100), UnityEngine.Random.Range(200, 350), 0);
                    MonoBehaviourSingleton<SCTManager>.Instance.CombatText(targetAI.transform, "Miss", 60, moveV, Color.red, targetAI.SortingOrder);
                }
                break;

            // Status 108 on the target blocks every buff and entry status. Otherwise each listed
            // status is added unless the target holds an against-status for it, and the formula is
            // evaluated again for each status.
            case SkillType.Buff:
            case SkillType.Entry:
                // 判斷身上有沒有無敵，有無敵則無法施放Buff Debuff技能
                if (!MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("108", targetAI))
                {
                    if (effectData.status != null && effectData.status.Length > 0)
                    {
                        for (int i = 0; i < effectData.status.Length; i++)
                        {
                            if (!MonoBehaviourSingleton<StatusManager>.Instance.HasAgainstStatus(effectData.status[i], targetAI))
                            {
                                object[] calTargetValue = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetFormulaValue<object[]>(effectData.effect_resource, fromData, toData, effectID, index);
                                MonoBehaviourSingleton<StatusManager>.Instance.AddBuffStatus(effectData.status[i], effectData, ai, targetAI, calTargetValue, castType);
                            }
                        }
                    }
                }
                break;

            // Debuffs are blocked by status 113 on the target and also by the against-status "1".
            // When neither applies, each listed status is filtered by its own against-status, as
            // with buffs.
            case SkillType.Debuff:
                // 判斷身上有沒有無敵，有無敵則無法施放Buff Debuff技能
                if (!MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("113", targetAI))
                {
                    if (effectData.status != null && effectData.status.Length > 0)
                    {
                        // 沒有霸體才能施放
                        if (!MonoBehaviourSingleton<StatusManager>.Instance.HasAgainstStatus("1", targetAI))
                        {
                            for (int i = 0; i < effectData.status.Length; i++)
                            {
                                if (!MonoBehaviourSingleton<StatusManager>.Instance.HasAgainstStatus(effectData.status[i], targetAI))
                                {
                                    object[] calTargetValue = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetFormulaValue<object[]>(effectData.effect_resource, fromData, toData, effectID, index);
                                    MonoBehaviourSingleton<StatusManager>.Instance.AddDebuffStatus(effectData.status[i], effectData, ai, targetAI, calTargetValue, castType);
                                }
                            }
                        }
                    }
                }
                break;

            // Damage-over-time statuses are blocked only by status 113 on the target and by
            // per-status against-statuses. The hit roll and crit rules of Attack do not apply.
            case SkillType.DOTDmg:
                if (!MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("113", targetAI))
                {
                    if (effectData.status != null && effectData.status.Length > 0)
                    {
                        for (int i = 0; i < effectData.status.Length; i++)
                        {
                            if (!MonoBehaviourSingleton<StatusManager>.Instance.HasAgainstStatus(effectData.status[i], targetAI))
                            {
                                object[] calTargetValue = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetFormulaValue<object[]>(effectData.effect_resource, fromData, toData, effectID, index);
                                MonoBehaviourSingleton<StatusManager>.Instance.AddDOTDmg(effectData.status[i], effectData, ai, targetAI, calTargetValue, castType);
                            }
                        }
                    }
                }
                break;

            // Heal-over-time has no target-wide blocking status, only the per-status
            // against-status filter.
            case SkillType.DOTHeal:
                if (effectData.status != null && effectData.status.Length > 0)
                {
                    for (int i = 0; i < effectData.status.Length; i++)
                    {
                        if (!MonoBehaviourSingleton<StatusManager>.Instance.HasAgainstStatus(effectData.status[i], targetAI))
                        {
                            object[] calTargetValue = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetFormulaValue<object[]>(effectData.effect_resource, fromData, toData, effectID, index);
                            MonoBehaviourSingleton<StatusManager>.Instance.AddDOTHeal(effectData.status[i], effectData, ai, targetAI, calTargetValue, castType);
                        }
                    }
                }
                break;

            // The formula must return at least two values: [0] is the amount and [1] is a type
            // rounded to int. For example, {2, 1.6} removes with amount 2 and type 2. status must
            // be non-empty for anything to happen, while the entries removed are taken from
            // status_target.
            case SkillType.Removal://驅散
                if (effectData.status != null && effectData.status.Length > 0)
                {
                    object[] calTargetValue = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetFormulaValue<object[]>(effectData.effect_resource, fromData, toData, effectID, index);
                    float targetValue = Utility.LoadFloat(calTargetValue[0]);
                    float targetType = Utility.LoadFloat(calTargetValue[1]);
                    for (int i = 0; i < effectData.status_target.Length; i++)
                    {
                        MonoBehaviourSingleton<StatusManager>.Instance.StatusRemoval(targetAI, effectData.status_target[i], targetValue, Mathf.RoundToInt(targetType));
                    }
                }
                break;

            // Both continuous-removal kinds use the same path. Each status is added as an
            // over-time removal unless the target holds an against-status for it.
            case SkillType.DOTRemoveNStatus://持續反制狀態
            case SkillType.DOTRemovePStatus://持續移除狀態
                if (effectData.status != null && effectData.status.Length > 0)
                {
                    for (int i = 0; i < effectData.status.Length; i++)
                    {
                        if (!MonoBehaviourSingleton<StatusManager>.Instance.HasAgainstStatus(effectData.status[i], targetAI))
                        {
                            object[] calTargetValue = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetFormulaValue<object[]>(effectData.effect_resource, fromData, toData, effectID, index);
                            MonoBehaviourSingleton<StatusManager>.Instance.AddDOTRemoveStatus(effectData.status[i], effectData, ai, targetAI, calTargetValue, castType);
                        }
                    }
                }
                break;

            // Damage goes to targetAI through HPManager with white text. No hit roll, crit, 105 or
            // 113 override, or hit counting applies.
            case SkillType.Reflect://反制，給予來源者傷害，結算時與一般攻擊同等算法。
                int reflectValue = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetFormulaValue<int>(effectData.effect_resource, fromData, toData, effectID, index);
                MonoBehaviourSingleton<HPManager>.Instance.Damage(targetAI, Mathf.RoundToInt(reflectValue), Color.white);
                break;

            case SkillType.Repel://推走
                // Status 117 on the target makes it immune to repel. Otherwise it is pushed by the
                // formula's integer result.
                if (!MonoBehaviourSingleton<StatusManager>.Instance.HasStatus("117", targetAI))
                {
                    int repelDegree = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetFormulaValue<int>(effectData.effect_resource, fromData, toData, effectID, index);
                    targetAI.Repel(repelDegree);
                }
                break;

            case SkillType.Energy://充能
                // Energy from a player's effect goes to the player pool. A non-player's effect
                // goes to the arena pool only in UnionBossPVE stages and is dropped elsewhere.
                float energyValue = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetFormulaValue<float>(effectData.effect_resource, fromData, toData, effectID, index);
                if (ai.IsPlayer)
                {
                    MonoBehaviourSingleton<GameplayManager>.Instance.AddEnergy(energyValue);
                }
                else if (MonoBehaviourSingleton<GameplayManager>.Instance.StageData.type == (int)GameplayManager.Type.UnionBossPVE)
                {
                    MonoBehaviourSingleton<GameplayManager>.Instance.AddArenaEnergy(energyValue);
                }
                break;
        }

        // 被動技檢查
        if (!isPassive)
        {
            // After any non-passive effect, the target's FriendlyBuff and FriendlyDebuff passives
            // are checked whatever the effect type, and the caster's AttackChance passives only
            // when the effect succeeded. A passive cast skips all three, so a passive effect does
            // not set these off again.
            CheckPassiveSkill(targetAI, SkillManager.SkillCastType.FriendlyBuff);
            CheckPassiveSkill(targetAI, SkillManager.SkillCastType.FriendlyDebuff);

            if (isSuccess)
            {
                CheckPassiveSkill(ai, SkillManager.SkillCastType.AttackChance);
            }
        }

        return isSuccess;
    }
    #endregion
    #region Name : CheckHit
    /// <summary>
    /// 檢查命中時技能 Hit
    /// </summary>
    /// <param name="ai"></param>
    public void CheckOnHit(BasicAI ai, BasicAI targetAI, int index = -99, string skillID = "")
    {
        // get char skill data
        Dict<Master_Data_Char.Char_Skill_Data.Skill_List> skillList = GetCharSkill(ai.ID);

        // get char skill data
        Master_Data_Char.Char_Skill_Data.Skill_List charSkillData = index == -99 ? skillList.GetData(ai.SkillID) : skillList.GetData(skillID);

        // get skill data
        Master_Data_Char.Skill_Data skillData = GetSkillData(charSkillData.skill_id);
        
        // With the default index of -99, the slot comes from ai.SkillID. Any other index,
        // including 0 from CheckOnHitEffectWithID, uses the skillID argument instead, so a delayed
        // hit resolves the slot that was captured when it was scheduled.
        if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
        {
            for (int i = 0; i < skillData.skill_effect_id.Length; i++)
            {
                string effectID = skillData.skill_effect_id[i];
                Master_Data_Char.Effect_Data effectData = GetAttackEffect(effectID);
                // Variable-type effects are never cast on hit. Every other effect of the slot is
                // cast on this target in array order.
                if ((int)effectData.skill_type != (int)SkillManager.SkillType.Variable)
                {
                    // Timing-2 additional effects run once for every effect that lands and passes
                    // CanCastEffectOnTarget. A skill whose two effects both succeed therefore runs
                    // its additional effects twice, and each run picks its own targets.
                    if (CastEffect(ai, targetAI, effectID, false, (SkillManager.SkillCastType)(int)skillData.skill_condition)
                        && ai.CanCastEffectOnTarget(targetAI))
                    {
                        CastAdditionalEffect(ai, skillData, 2);
                    }
                }
            }
        }

        // The hit sound plays once per call, so a multi-target hit plays it once for every target.
        if (Utility.StringCheck(charSkillData.hit_sound))
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(charSkillData.hit_sound);
        }
    }

    /// <summary>
    /// Resolves the current slot against every target of its first effect at once, without delay,
    /// playing the hit particle on each target when one is set.
    /// </summary>
    public void CheckOnHitEffect(BasicAI ai)
    {
        // get char skill data
        Dict<Master_Data_Char.Char_Skill_Data.Skill_List> skillList = GetCharSkill(ai.ID);

        // get char skill data
        Master_Data_Char.Char_Skill_Data.Skill_List charSkillData = skillList.GetData(ai.SkillID);

        // get skill data
        Master_Data_Char.Skill_Data skillData = GetSkillData(charSkillData.skill_id);

        if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
        {
            Master_Data_Char.Effect_Data effectData = GetAttackEffect(skillData.skill_effect_id[0]);
            BasicAI[] targetAIs = TargetManager.Instance.GetTarget(ai, effectData);
            for (int i = 0; i < targetAIs.Length; i++)
            {
                if(!string.IsNullOrEmpty(charSkillData.hit_particle))
                {
                    MonoBehaviourSingleton<EffectManager>.Instance.CastParticleEffect(charSkillData.hit_particle, ai, targetAIs[i]);
                }
                CheckOnHit(ai, targetAIs[i]);
            }
        }
    }

    /// <summary>
    /// A slot with attack particles defers to CheckParticleAttack using only the first particle key
    /// in dictionary order and freshly looked-up targets, and targetAI goes unused. Without
    /// particles, the hit resolves at once on targetAI, with index 0 so that skillID picks the
    /// slot.
    /// </summary>
    public void CheckOnHitEffectWithID(BasicAI ai, BasicAI targetAI, string skillID)
    {
        // get char skill data
        Dict<Master_Data_Char.Char_Skill_Data.Skill_List> skillList = GetCharSkill(ai.ID);

        // get char skill data
        Master_Data_Char.Char_Skill_Data.Skill_List charSkillData = skillList.GetData(skillID);

        // get skill data
        Master_Data_Char.Skill_Data skillData = GetSkillData(charSkillData.skill_id);

        if (charSkillData.attack_particle != null
            && charSkillData.attack_particle.Count > 0)
        {
            // do attack
            if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
            {
                Master_Data_Char.Effect_Data effectData = GetAttackEffect(skillData.skill_effect_id[0].ToString());
                BasicAI[] targetAIs = TargetManager.Instance.GetTarget(ai, effectData);

                foreach(string key in charSkillData.attack_particle.data_Dict.Keys)
                {
                    CheckParticleAttack(charSkillData, ai, targetAIs, key);
                    break;
                }
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(charSkillData.hit_particle))
            {
                MonoBehaviourSingleton<EffectManager>.Instance.CastParticleEffect(charSkillData.hit_particle, ai, targetAI);
            }

            CheckOnHit(ai, targetAI, 0, skillID);
        }
    }

    /// <summary>
    /// Runs when a Delay coroutine from CheckParticleHit finishes. Targets are looked up again at
    /// that moment, so a sequence index past the current target count drops that hit. For example,
    /// index 2 with only two targets left resolves nothing.
    /// </summary>
    public void CheckOnHitEffectWithIndex(BasicAI ai, string skillID, int index, bool isSequence)
    {
        // get char skill data
        Dict<Master_Data_Char.Char_Skill_Data.Skill_List> skillList = GetCharSkill(ai.ID);

        // get char skill data
        Master_Data_Char.Char_Skill_Data.Skill_List charSkillData = skillList.GetData(skillID);

        // get skill data
        Master_Data_Char.Skill_Data skillData = GetSkillData(charSkillData.skill_id);

        if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0)
        {
            Master_Data_Char.Effect_Data effectData = GetAttackEffect(skillData.skill_effect_id[0]);
            BasicAI[] targetAIs = TargetManager.Instance.GetTarget(ai, effectData);
            if (isSequence)
            {
                if (index > targetAIs.Length-1)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(charSkillData.hit_particle))
                {
                    MonoBehaviourSingleton<EffectManager>.Instance.CastParticleEffect(charSkillData.hit_particle, ai, targetAIs[index]);
                }
                // A sequence hit resolves only the target at its own index. The index is never -99
                // here, so CheckOnHit uses the captured skillID.
                CheckOnHit(ai, targetAIs[index], index, skillID);
            }
            else
            {
                foreach (BasicAI targetAI in targetAIs)
                {
                    if (!string.IsNullOrEmpty(charSkillData.hit_particle))
                    {
                        MonoBehaviourSingleton<EffectManager>.Instance.CastParticleEffect(charSkillData.hit_particle, ai, targetAI);
                    }
                    CheckOnHit(ai, targetAI, index, skillID);
                }
            }

        }
    }
    #endregion

    /// <summary>
    /// STRENGTH casters count as physical and every other career as magical, for both the
    /// attacker's and the target's conditions. All four conditions are set first, then the passives
    /// run, attacker side before target side.
    /// </summary>
    private void CheckCritCount(BasicAI fromAI, BasicAI targetAI)
    {
        CharCareerType charCareerType = MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(fromAI.ID);

        SkillCastType physicalAttackAIType = charCareerType == CharCareerType.STRENGTH ? SkillCastType.PCrit : SkillCastType.MCrit;
        MonoBehaviourSingleton<ConditionManager>.Instance.SetCondition(fromAI, physicalAttackAIType);
        MonoBehaviourSingleton<ConditionManager>.Instance.SetCondition(fromAI, SkillCastType.Crit);

        SkillCastType physicalTargetType = charCareerType == CharCareerType.STRENGTH ? SkillCastType.GotPCrit : SkillCastType.GotMCrit;
        MonoBehaviourSingleton<ConditionManager>.Instance.SetCondition(targetAI, physicalTargetType);
        MonoBehaviourSingleton<ConditionManager>.Instance.SetCondition(targetAI, SkillCastType.GotCrit);

        CheckPassiveSkill(fromAI, physicalAttackAIType);
        CheckPassiveSkill(fromAI, SkillCastType.Crit);
        CheckPassiveSkill(targetAI, physicalTargetType);
        CheckPassiveSkill(targetAI, SkillCastType.GotCrit);
    }

    /// <summary>
    /// Same physical/magical split as CheckCritCount, but for ordinary hits. It runs for every
    /// non-passive Attack that connects, whether or not it crits.
    /// </summary>
    private void CheckHitCount(BasicAI fromAI, BasicAI targetAI)
    {
        CharCareerType charCareerType = MonoBehaviourSingleton<DataManager>.Instance.GetCharCareerType(fromAI.ID);

        SkillCastType physicalAttackAIType = charCareerType == CharCareerType.STRENGTH ? SkillCastType.PHit : SkillCastType.MHit;
        MonoBehaviourSingleton<ConditionManager>.Instance.SetCondition(fromAI, physicalAttackAIType);
        MonoBehaviourSingleton<ConditionManager>.Instance.SetCondition(fromAI, SkillCastType.Hit);

        SkillCastType physicalTargetType = charCareerType == CharCareerType.STRENGTH ? SkillCastType.GotPHit : SkillCastType.GotMHit;
        MonoBehaviourSingleton<ConditionManager>.Instance.SetCondition(targetAI, physicalTargetType);
        MonoBehaviourSingleton<ConditionManager>.Instance.SetCondition(targetAI, SkillCastType.GotHit);

        CheckPassiveSkill(fromAI, physicalAttackAIType);
        CheckPassiveSkill(fromAI, SkillCastType.Hit);
        CheckPassiveSkill(targetAI, physicalTargetType);
        CheckPassiveSkill(targetAI, SkillCastType.GotHit);
    }

    /// <summary>
    /// 檢查被動技
    /// </summary>
    /// <param name="targetType"></param>
    public void CheckPassiveSkill(BasicAI ai, SkillCastType targetType)
    {
        // get char skill data
        if (ai.IsDead)
        {
            return;
        }

        // Dead AIs never trigger passives. Each registered skill is tested against both
        // passive_condition and add_passive_condition, so one skill can fire both effect sets from
        // the same trigger.
        if (m_PassiveList.ContainsKey(ai))
        {
            Dict<Master_Data_Char.Char_Skill_Data.Skill_List> skillList = GetCharSkill(ai.ID);
            foreach (Master_Data_Char.Skill_Data skillData in m_PassiveList[ai])
            {
                // 取得skillID
                string skillID = GetSkillKey(skillList, skillData.skill_id);
                ///  被動技與追加被動技分開跑 分開判斷

                /// 被動技
                // 判斷是否為目標發動類型
                if ((int)skillData.passive_condition == (int)targetType)
                {
                    // 確認是否為被動技能
                    if (skillData.passive_effect_id != null && skillData.passive_effect_id.Length > 0)
                    {
                        // With fewer values than effects, only effect 0 is checked against
                        // passive_value[0], and each later effect gets 10000 if effect 0 was cast,
                        // else 0. For example, values {30} with effects {A, B}: A is checked with
                        // 30, and if A is cast, B only needs to be off cooldown. With equal
                        // lengths, each effect uses its own value. With more values, or null
                        // values, the previous value or 0 is kept.
                        int value = 0;
                        bool lastCast = false;
                        for (int i = 0; i < skillData.passive_effect_id.Length; i++)
                        {
                            // 取得效果表
                            Master_Data_Char.Effect_Data currentEffectData = MonoBehaviourSingleton<SkillManager>.Instance.GetAttackEffect(skillData.passive_effect_id[i]);
                            // 取得目標的目標類型，passive_Tarage_Type一定是0，寫在程式碼中
                            BasicAI[] targets = TargetManager.Instance.GetTarget(ai, currentEffectData);

                            // Only the short-values case marks effects after the first as chained.
                            // Under equal lengths every effect goes through CheckCondition.
                            bool isOtherData = false;
                            // 當被動技有兩個以上，且value只有一個時，如果之前Value是10000 表示為被動合擊，串聯施放已成功發動下個技能
                            if (skillData.passive_value != null && skillData.passive_value.Length < skillData.passive_effect_id.Length)
                            {
                                isOtherData = i > 0;
                                value = isOtherData ? (lastCast ? 10000 : 0) : skillData.passive_value[0];
                            }
                            else if (skillData.passive_value != null && skillData.passive_value.Length == skillData.passive_effect_id.Length)
                            {
                                value = skillData.passive_value[i];
                            }

                            if (targets.Length == 1)
                            {
                                // && binds tighter than ||, so a chained effect with value 10000
                                // that is off cooldown skips CheckCondition entirely. Otherwise
                                // CheckCondition decides, against the single target.
                                if (isOtherData && !ConditionManager.Instance.IsEffectInCD(ai, skillData.passive_effect_id[i]) && value == 10000 || MonoBehaviourSingleton<ConditionManager>.Instance.CheckCondition(ai, skillData.passive_effect_id[i], skillData.passive_condition, skillData.passive_status_id, value, SkillManager.Type.Passive, targets[0]))
                                {
                                    // The caster's SkillID now points at the passive's slot and
                                    // stays there after this method, so CastEffect's formula index
                                    // and cooldown rules use that slot.
                                    ai.SetSkillID(skillID);
                                    MonoBehaviourSingleton < SkillManager>.Instance.CastEffect(ai, targets[0], skillData.passive_effect_id[i], true, (SkillManager.SkillCastType)(int)skillData.passive_condition);
                                    // Any cast at i > 0 resets lastCast to false. For effects {A,
                                    // B, C} with A cast, B gets 10000; if B is then cast, C gets 0
                                    // and must pass CheckCondition. If B is not cast, C still gets
                                    // 10000.
                                    lastCast = i == 0 ? true : false;
                                }
                            }
                            else if (targets.Length > 1)
                            {
                                // For multi-target effects the condition is checked once without a
                                // target and is computed before the chain test, even when the
                                // chain alone would pass. On success, every target gets the
                                // effect.
                                bool isSucceed = ConditionManager.Instance.CheckCondition(ai, skillData.passive_effect_id[i], skillData.passive_condition, skillData.passive_status_id, value, SkillManager.Type.Passive);
                                // If t 的數量 >  1 則所有的數量都要執行

                                if (isOtherData && !ConditionManager.Instance.IsEffectInCD(ai, skillData.passive_effect_id[i]) && value == 10000 || isSucceed)
                                {
                                    foreach (BasicAI targetAI in targets)
                                    {
                                        ai.SetSkillID(skillID);
                                        MonoBehaviourSingleton<SkillManager>.Instance.CastEffect(ai, targetAI, skillData.passive_effect_id[i], true, (SkillManager.SkillCastType)(int)skillData.passive_condition);
                                        // lastCast is updated after each target, but its value
                                        // depends only on i, so several targets leave the same
                                        // result as one. An effect with no targets leaves lastCast
                                        // unchanged.
                                        lastCast = i == 0 ? true : false;
                                    }
                                }

                            }

                        }

                    }
                }
                /// 被動技與追加被動技分開跑 分開判斷
                 
                /// 追加被動技
                // 判斷是否為目標發動類型
                if ((int)skillData.add_passive_condition == (int)targetType)
                {
                    // Add-passives use the same chaining rules as the passive block, with the
                    // add_passive_* fields and their own value and lastCast.
                    if (skillData.add_passive_effect_id != null && skillData.add_passive_effect_id.Length > 0)
                    {
                        int value = 0;
                        bool lastCast = false;
                        for (int i = 0; i < skillData.add_passive_effect_id.Length; i++)
                        {
                            // 取得效果表
                            Master_Data_Char.Effect_Data currentEffectData = MonoBehaviourSingleton<SkillManager>.Instance.GetAttackEffect(skillData.add_passive_effect_id[i]);
                            // 取得目標的目標類型，passive_Tarage_Type一定是0，寫在程式碼中
                            BasicAI[] targets = TargetManager.Instance.GetTarget(ai, currentEffectData);

                            bool isOtherData = false;
                            // 當被動技有兩個以上，且value只有一個時，如果之前Value是10000 表示為被動合擊，串聯施放已成功發動下個技能
                            if (skillData.add_passive_value != null && skillData.add_passive_value.Length < skillData.add_passive_effect_id.Length)
                            {
                                isOtherData = i > 0;
                                value = isOtherData ? (lastCast ? 10000 : 0) : skillData.add_passive_value[0];
                            }
                            else if (skillData.add_passive_value != null && skillData.add_passive_value.Length == skillData.add_passive_effect_id.Length)
                            {
                                value = skillData.add_passive_value[i];
                            }

                            // 如果Target是多人技能其內部的人應該套用同樣的value而不是遞減
                            if (targets.Length == 1)
                            {
                                if (isOtherData && !ConditionManager.Instance.IsEffectInCD(ai, skillData.add_passive_effect_id[i]) && value == 10000 || MonoBehaviourSingleton<ConditionManager>.Instance.CheckCondition(ai, skillData.add_passive_effect_id[i], skillData.add_passive_condition, skillData.add_passive_status_id, value, SkillManager.Type.Passive, targets[0]))
                                {
                                    ai.SetSkillID(skillID);
                                    MonoBehaviourSingleton<SkillManager>.Instance.CastEffect(ai, targets[0], skillData.add_passive_effect_id[i], true, (SkillManager.SkillCastType)(int)skillData.add_passive_condition);
                                    lastCast = i == 0 ? true : false;
                                }
                            }
                            else if (targets.Length > 1)
                            {
                                // Unlike the passive branch, CheckCondition here runs only when
                                // the chain test fails, because || stops evaluating once its left
                                // side is true.
                                if (isOtherData && !ConditionManager.Instance.IsEffectInCD(ai, skillData.add_passive_effect_id[i]) && value == 10000 || MonoBehaviourSingleton<ConditionManager>.Instance.CheckCondition(ai, skillData.add_passive_effect_id[i], skillData.add_passive_condition, skillData.add_passive_status_id, value, SkillManager.Type.Passive))
                                {
                                    foreach (BasicAI targetAI in targets)
                                    {
                                        ai.SetSkillID(skillID);
                                        MonoBehaviourSingleton<SkillManager>.Instance.CastEffect(ai, targetAI, skillData.add_passive_effect_id[i], true, (SkillManager.SkillCastType)(int)skillData.add_passive_condition);
                                        lastCast = i == 0 ? true : false;
                                    }
                                }
                            }

                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// 檢查是否可施放技能
    /// </summary>
    /// <param name="ai"></param>
    /// <returns></returns>
    private bool CanCast(BasicAI ai)
    {
        // Any exception thrown while checking, such as from a null ai, makes the AI count as
        // unable to cast instead of propagating.
        try
        {
            // 如果該角色已死亡或玩家已死亡，此角色不能施放技能
            if (ai.IsDead || MonoBehaviourSingleton<GameplayManager>.Instance.GameState == GameplayManager.State.End)
            {
                return false;
            }
            return true;
        }
        catch
        {
            return false;
        }
    }
}
