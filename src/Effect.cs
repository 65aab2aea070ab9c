using System;
using UnityEngine;
using Spine;
using Spine.Unity;
using ElneRo;

/// <summary>
/// One visual effect on the battle field, made by EffectManager: a particle that plays for a
/// while (or loops until Destroy, like a status's lasting visual), or a Spine animation that may
/// fly from its caster to its target and lands its skill's hit. It follows the game speed and
/// removes itself when done.
/// </summary>
public class Effect : MonoBehaviour
{
    /// <summary>
    /// Game seconds a particle plays before it completes.
    /// </summary>
    private const float PARTICLE_TIME = 1f;

    /// <summary>
    /// Field units per game second a projectile flies.
    /// </summary>
    private const float PROJECTILE_SPEED = 3000f;

    private const string HIT_EVENT = "hit";

    private RectTransform m_Rect;
    private SkeletonGraphic m_Skeleton;
    private float m_Timer;
    private bool m_IsLoop;
    private bool m_IsDone;
    private bool m_HasHit;
    private BasicAI m_FromAI;
    private BasicAI m_ToAI;
    private string m_SkillID;
    private bool m_IsProjectile;
    private Vector2 m_Destination;
    private Action m_OnComplete;
    private Action m_OnDestroy;

    /// <summary>
    /// Plays as a particle: completes after PARTICLE_TIME, then goes away unless it loops.
    /// </summary>
    public void PlayParticle(bool isLoop, Action onComplete, Action onDestroy)
    {
        m_Rect = GetComponent<RectTransform>();
        m_IsLoop = isLoop;
        m_OnComplete = onComplete;
        m_OnDestroy = onDestroy;
    }

    /// <summary>
    /// Plays the Spine animation once. A skill effect (skillID set) lands its hit on the "hit" key
    /// of the animation, or at its end when it has none. A projectile sets off at the caster and
    /// flies to the destination.
    /// </summary>
    public void PlaySpine(SkeletonGraphic skeleton, string animation, BasicAI fromAI, BasicAI toAI, string skillID, bool isProjectile, Vector2 destination, Action onComplete)
    {
        m_Rect = GetComponent<RectTransform>();
        m_Skeleton = skeleton;
        m_FromAI = fromAI;
        m_ToAI = toAI;
        m_SkillID = skillID;
        m_IsProjectile = isProjectile;
        m_Destination = destination;
        m_OnComplete = onComplete;
        SetSpeed(GameplayManager.Instance.TimeScale);

        m_Skeleton.Initialize(false);
        if (m_Skeleton.AnimationState == null)
        {
            Finish();
            return;
        }
        m_Skeleton.AnimationState.Event += OnSpineEvent;
        m_Skeleton.AnimationState.Complete += OnSpineComplete;
        m_Skeleton.AnimationState.SetAnimation(0, Utility.StringCheck(animation) ? animation : "start", false);
    }

    public void SetSpeed(float speed)
    {
        if (m_Skeleton != null)
        {
            m_Skeleton.timeScale = speed;
        }
    }

    /// <summary>
    /// Removes the effect at once.
    /// </summary>
    public void Destroy()
    {
        if (m_OnDestroy != null)
        {
            Action action = m_OnDestroy;
            m_OnDestroy = null;
            action();
        }
        Destroy(gameObject);
    }

    private void Update()
    {
        if (m_IsDone)
        {
            return;
        }

        float delta = GameplayManager.Instance.DeltaTime;

        if (m_IsProjectile && m_Rect != null)
        {
            m_Rect.anchoredPosition = Vector2.MoveTowards(m_Rect.anchoredPosition, m_Destination, PROJECTILE_SPEED * delta);
        }

        if (m_Skeleton == null)
        {
            m_Timer += delta;
            if (m_Timer >= PARTICLE_TIME)
            {
                m_Timer = 0f;
                if (!m_IsLoop)
                {
                    Finish();
                }
            }
        }
    }

    private void OnSpineEvent(TrackEntry entry, Spine.Event e)
    {
        if (e.Data.Name == HIT_EVENT)
        {
            Hit();
        }
    }

    private void OnSpineComplete(TrackEntry entry)
    {
        Hit();
        Finish();
    }

    /// <summary>
    /// The skill's hit lands once, on the target the effect was cast at (SkillManager finds the
    /// targets itself for a skill with attack particles).
    /// </summary>
    private void Hit()
    {
        if (m_HasHit || !Utility.StringCheck(m_SkillID) || m_FromAI == null)
        {
            return;
        }
        m_HasHit = true;
        if (GameplayManager.Instance.GameState != GameplayManager.State.Start)
        {
            return;
        }
        if (m_ToAI != null && m_ToAI.IsDead)
        {
            return;
        }
        SkillManager.Instance.CheckOnHitEffectWithID(m_FromAI, m_ToAI, m_SkillID);
    }

    private void Finish()
    {
        if (m_IsDone)
        {
            return;
        }
        m_IsDone = true;
        if (m_OnComplete != null)
        {
            Action action = m_OnComplete;
            m_OnComplete = null;
            action();
        }
        Destroy();
    }
}
