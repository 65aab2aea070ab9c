/*
 * Applies damage and healing to a BasicAI and shows each amount as floating combat text through
 * SCTManager, drawn two sorting orders above the target. Both calls do nothing while the gameplay
 * state is None or End, or when the target is null or dead. Heals of zero or less are also
 * dropped.
 */
using UnityEngine;
using ElneRo;
using ENUM;
using System;
using DG.Tweening;

public class HPManager : MonoBehaviourSingleton<HPManager>
{
    /*
    * Args: 받은 데미지, 표시 색상
    * Return: None
    * Desc: 몬스터 데미지 계산 후 SCT 실행
    */
    public void Damage(BasicAI targetAI, int damage, Color color, bool isCrit = false, bool isDot = false)
    {
        if (GameplayManager.Instance.GameState == GameplayManager.State.None || GameplayManager.Instance.GameState == GameplayManager.State.End)
            return;

        if (targetAI != null && !targetAI.IsDead)
        {
            // The slow-motion check runs before the damage is applied, so it sees the target's
            // state from before the hit.
            if (GameplayManager.Instance.SlowMoCheck(targetAI, damage))
                GameplayManager.Instance.SlowMo(targetAI);

            targetAI.Damage(damage, isDot);
            int size = isCrit ? 80 : 60;
            SCTManager.Instance.CombatText(targetAI.transform, damage.ToString("N0"), size, m_RandomPos, color, targetAI.SortingOrder+2);
        }

    }

    public void Heal(BasicAI targetAI, int heal)
    {
        if (GameplayManager.Instance.GameState == GameplayManager.State.None || heal <= 0 || GameplayManager.Instance.GameState == GameplayManager.State.End)
            return;
        if (targetAI != null && !targetAI.IsDead)
        {
            targetAI.Heal(heal);
            Color color = new Color(187 / 255f, 1f, 42 / 255f, 1);
            SCTManager.Instance.CombatText(targetAI.transform, heal.ToString("N0"), 60, m_RandomPos, color, targetAI.SortingOrder + 2);
        }
    }

    /// <summary>
    /// A new value is made on every read: x is 50–99 and y is 200–349, because integer Range
    /// excludes its upper bound.
    /// </summary>
    private Vector3 m_RandomPos => new Vector3(UnityEngine.Random.Range(50, 100), UnityEngine.Random.Range(200, 350), 0);

}
