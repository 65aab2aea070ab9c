/*
 * Drives a guardian figure in the battle UI. It loads the guardian's Spine skeleton, plays its
 * entry, skill and return tweens, and runs a skill cooldown that the player clicks to use.
 * LoadGuardian must come first: its load callback sets the skill label and maximum cooldown, loads
 * the skill icon, starts the idle animations and subscribes to GameplayManager state and speed
 * events. A valid click leads to CastSkill, which applies each skill effect to its targets and
 * restarts the cooldown. The per-frame countdown fills cd_Image and, on reaching zero, loops a
 * glow on light_Image until the next cast.
 */
using System.Collections;
using DG.Tweening;
using ElneRo;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GuardianAI : MonoBehaviour
{
    public Transform light_Transform;
    public SkeletonGraphic self_SkeletonGraphic;
    public GameObject skill_Obj;
    public Image cd_Image;
    public Image light_Image;
    public Text skill_Text;
    private RectTransform m_SelfRect;
    /// <summary>
    /// Seconds left before the skill can be used again. OnClick casts only when this is exactly 0,
    /// which the countdown assigns explicitly when it reaches zero.
    /// </summary>
    private float m_CD;
    /// <summary>
    /// Full cooldown taken from the skill's first effect in SetCD. It is both the countdown's
    /// starting value and the denominator of the fill ratio.
    /// </summary>
    private float m_MaxCD;
    private string m_ID;
    private Sequence m_CDSequence;
    private Sequence m_LightSequence;

    public void LoadGuardian(string id, UnityAction action)
    {
        m_ID = id;
        // Everything below waits for the Spine load callback, so the guardian stays hidden and
        // unsubscribed until then. The caller's action runs last, after the events are hooked.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianSpine(id, self_SkeletonGraphic, false, delegate
        {
            self_SkeletonGraphic.Initialize(true);
            self_SkeletonGraphic.gameObject.SetActive(true);
            m_SelfRect.localScale = new Vector3(1f, 1f, 1f);
            SetCD();
            skill_Obj.SetActive(false);
            StartCoroutine(LoadSkill());
            PlayAnimation();
            MonoBehaviourSingleton<GameplayManager>.Instance.onState += OnState;
            MonoBehaviourSingleton<GameplayManager>.Instance.onSpeed += OnSpeed;
            if (action != null)
            {
                action();
            }
        });
    }

    private IEnumerator LoadSkill()
    {
        // Shows the icon for one frame, keeps it hidden until SpriteManager.Count falls to zero or
        // below, then shows it again one frame later.
        var skillID = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(m_ID)
            .guardian_skill_id;
        var tempSkill = MonoBehaviourSingleton<SkillManager>.Instance.GetSkillData(skillID);
        var skillImage = Utility.GetComponent<Image>(skill_Obj, "Skill_Image");
        skillImage.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(tempSkill.skill_icon);
        skillImage.gameObject.SetActive(true);
        yield return null;
        skillImage.gameObject.SetActive(false);
        yield return new WaitUntil(() => MonoBehaviourSingleton<SpriteManager>.Instance.Count <= 0);
        yield return null;
        skillImage.gameObject.SetActive(true);
    }

    public void DisableGuardian() { gameObject.SetActive(false); }

    public void SkillAnimation()
    {
        // The alpha lives in this local and is pushed to the light on each update. The light pops
        // from zero to double scale while fading in over 0.25 s, holds for 1 s and fades out over
        // 0.25 s. It then collapses to zero scale, so it stays invisible until the next cast.
        var imageAlpha = 0f;
        Utility.SetAlpha(light_Transform, 0f);
        light_Transform.localScale = Vector3.zero;
        var sequence = DOTween.Sequence();
        sequence
            .Append(light_Transform.DOScale(new Vector3(2f, 2f, 1f), 0.25f).SetEase(Ease.OutBack))
            .Join(DOTween.To(() => imageAlpha, x => imageAlpha = x, 1f, 0.25f))
            .OnUpdate(() => { Utility.SetAlpha(light_Transform, imageAlpha); })
            .AppendInterval(1f)
            .Append(DOTween.To(() => imageAlpha, x => imageAlpha = x, 0f, 0.25f))
            .OnUpdate(() => { Utility.SetAlpha(light_Transform, imageAlpha); })
            .AppendCallback(() => { light_Transform.localScale = Vector3.zero; });
    }

    public void EntryAnimation(Transform leftTransform, UnityAction action)
    {
        gameObject.SetActive(true);
        m_SelfRect.anchoredPosition = new Vector2(0f, -1000f);
        Utility.SetAlpha(light_Transform, 0f);
        var imageAlpha = 0f;
        // Spins the light one full turn every 10 s with no end; later scale and fade tweens run on
        // top of this loop.
        light_Transform.DORotate(new Vector3(0f, 0f, -360f), 10f, RotateMode.FastBeyond360)
            .SetLoops(-1, LoopType.Restart);
        light_Transform.localScale = Vector3.zero;
        var sequence = DOTween.Sequence();
        // Timeline: from 0 to 0.5 s the guardian rises from y -1000 to 370, then pauses 0.5 s. At
        // 1 s the buff is cast and the guardian is reparented, while the light grows and fades in
        // over 0.25 s. The action fires at about 1.25 s.
        sequence
                      .Append(m_SelfRect.DOAnchorPosY(370f, 0.5f).SetEase(Ease.OutBack))
            .AppendInterval(0.5f)
            .AppendCallback(() =>
            {
                CastEntryBuff();
                // SetParent keeps the world position here, so the guardian stays where the rise
                // ended until ReturnAnimation moves it.
                m_SelfRect.transform.SetParent(leftTransform);
            })
            .Join(light_Transform.DOScale(new Vector3(2f, 2f, 1f), 0.25f).SetEase(Ease.OutBack))
            .Join(DOTween.To(() => imageAlpha, x => imageAlpha = x, 1f, 0.25f))
            .OnUpdate(() => { Utility.SetAlpha(light_Transform, imageAlpha); })
            .AppendCallback(() =>
            {
                if (action != null)
                {
                    action();
                }
            });
    }

    public void EntryNoAnimation(Transform leftTransform, UnityAction action)
    {
        // Reaches the same end state as EntryAnimation without tweens: the light is hidden and the
        // guardian is reparented to the parent's origin. The entry buff is not cast on this path.
        gameObject.SetActive(true);
        Utility.SetAlpha(light_Transform, 0f);
        m_SelfRect.transform.SetParent(leftTransform);
        m_SelfRect.anchoredPosition = Vector2.zero;
        if (action != null)
        {
            action();
        }
    }

    public void ReturnAnimation(Transform midPointTransform, bool isArena)
    {
        // In the arena the guardian only snaps to 0.8 scale in place. Otherwise it curves through
        // midPointTransform's local position to the parent's origin over 1.25 s while shrinking,
        // and the light fades out within the first 0.25 s.
        if (isArena)
        {
            m_SelfRect.DOScale(new Vector3(0.8f, 0.8f, 1f), 0f);
        }
        else
        {
            // Path points are local to the current parent, which after either entry method is
            // leftTransform.
            Vector3[] tempMidPoint =
            {
                midPointTransform.localPosition,
                Vector3.zero
            };
            var imageAlpha = 1f;
            var sequence = DOTween.Sequence();
            sequence.Append(m_SelfRect.DOLocalPath(tempMidPoint, 1.25f, PathType.CatmullRom, PathMode.Sidescroller2D))
                .Join(m_SelfRect.DOScale(new Vector3(0.8f, 0.8f, 1f), 1.25f))
                .Join(DOTween.To(() => imageAlpha, x => imageAlpha = x, 0f, 0.25f))
                .OnUpdate(() => { Utility.SetAlpha(light_Transform, imageAlpha); });
        }
    }

    public void CastSkill()
    {
        // Without an AIManager guardian AI nothing happens. That AI is the caster of every effect.
        // Cooldown and game state are checked only in OnClick, not here.
        var tempAI = MonoBehaviourSingleton<AIManager>.Instance.Guardian_AI;
        if (tempAI != null)
        {
            var skillID = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data
                .GetData(m_ID)
                .guardian_skill_id;
            var tempSkill = MonoBehaviourSingleton<SkillManager>.Instance.GetSkillData(skillID);
            if (tempSkill.skill_effect_id != null && tempSkill.skill_effect_id.Length > 0)
            {
                for (var i = 0; i < tempSkill.skill_effect_id.Length; i++)
                {
                    var tempEffect =
                        MonoBehaviourSingleton<SkillManager>.Instance.GetAttackEffect(tempSkill.skill_effect_id[i]);
                    // Each effect picks its own targets, so one skill can reach a different set of
                    // units per effect.
                    var tempArray = MonoBehaviourSingleton<TargetManager>.Instance.GetTarget(tempAI, tempEffect);
                    foreach (var t in tempArray)
                    {
                        MonoBehaviourSingleton<SkillManager>.Instance.CastEffect(tempAI, t, tempSkill.skill_effect_id[i]);
                    }
                }
            }

            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("bat_ma_li04");
            SkillAnimation();
            StartCD();
        }
    }

    public void CheckCD()
    {
        // Example: 4 s left of 10 gives a fill of 0.4. The clamp keeps the fill between 0 and 1.
        var tempPCT = m_CD / m_MaxCD;
        tempPCT = Mathf.Clamp(tempPCT, 0f, 1f);
        cd_Image.fillAmount = tempPCT;
    }

    public void PlayAnimation()
    {
        // Tracks 0 and 1 loop together, and EyeAnimation uses track 2, so blinks layer over the
        // idle animation.
        self_SkeletonGraphic.AnimationState.SetAnimation(0, "idle", true);
        self_SkeletonGraphic.AnimationState.SetAnimation(1, "fx_A", true);
        StartCoroutine(EyeAnimation(Random.Range(2f, 5f)));
    }

    //--------------
    // Private method
    //--------------

    private void Awake()
    {
        // Cached here because LoadGuardian and the entry and return methods all move this rect.
        m_SelfRect = GetComponent<RectTransform>();
        EventListener.Get(skill_Obj).onClick = OnClick;
    }

    private void SetCD()
    {
        var skillID = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(m_ID)
            .guardian_skill_id;
        var tempSkill = MonoBehaviourSingleton<SkillManager>.Instance.GetSkillData(skillID);
        skill_Text.text = Localization.GetString(tempSkill.name);
        if (tempSkill.skill_effect_id != null && tempSkill.skill_effect_id.Length > 0)
        {
            var tempEffectID = tempSkill.skill_effect_id[0];
            var tempEffect = MonoBehaviourSingleton<SkillManager>.Instance.GetAttackEffect(tempEffectID);
            // Only the first effect sets the cooldown, and the int cast drops any fraction, so 7.8
            // becomes 7. If the skill has no effects, m_MaxCD keeps its previous value.
            m_MaxCD = (int)tempEffect.skill_cd;
        }

        CheckCD();
    }

    private void StartCD()
    {
        // Restart order matters: show the skill button, stop and hide the glow, refill m_CD, then
        // replace any running countdown.
        skill_Obj.SetActive(true);
        if (m_LightSequence != null)
        {
            m_LightSequence.Kill();
        }

        light_Image.gameObject.SetActive(false);
        m_CD = m_MaxCD;
        if (m_CDSequence != null)
        {
            m_CDSequence.Kill();
        }

        m_CDSequence = DOTween.Sequence();
        m_CDSequence.timeScale = MonoBehaviourSingleton<GameplayManager>.Instance.TimeScale;
        // The interval only bounds how long OnUpdate keeps firing; the countdown itself subtracts
        // GameplayManager.DeltaTime each update. The extra second gives slack past m_MaxCD.
        // Example: m_MaxCD 10 counts 10 down to 0, then the sequence is killed and the glow
        // starts.
        m_CDSequence.AppendInterval(m_MaxCD + 1f).OnUpdate(() =>
        {
            // Once the game has ended, the countdown stops at its current value.
            if (MonoBehaviourSingleton<GameplayManager>.Instance.GameState == GameplayManager.State.End)
            {
                m_CDSequence.Kill();
                return;
            }

            m_CD -= MonoBehaviourSingleton<GameplayManager>.Instance.DeltaTime;
            if (m_CD <= 0f)
            {
                m_CD = 0f;
                m_CDSequence.Kill();
                LightAnimation();
            }

            CheckCD();
        });
    }

    private void LightAnimation()
    {
        // Each pass fades white in over 1 s and out over 0.5 s, then calls itself. The glow
        // therefore loops until StartCD kills m_LightSequence.
        light_Image.gameObject.SetActive(true);
        if (m_LightSequence != null)
        {
            m_LightSequence.Kill();
        }

        var tempColor = Color.white;
        tempColor.a = 0f;
        light_Image.color = tempColor;
        m_LightSequence = DOTween.Sequence();
        m_LightSequence.Append(light_Image.DOColor(Color.white, 1f))
            .Append(light_Image.DOColor(tempColor, 0.5f))
            .AppendCallback(() => { LightAnimation(); });
    }

    private void OnState(GameplayManager.State state)
    {
        if (state == GameplayManager.State.Start)
        {
            // The cooldown is started and then zeroed, so the first update finds m_CD at zero.
            // That starts the glow and makes the skill usable from the start of play.
            StartCD();
            m_CD = 0f;
        }
    }

    private void OnSpeed(float speed)
    {
        // Keeps the running countdown and glow in step with game speed. Sequences created later
        // copy GameplayManager.TimeScale themselves.
        if (m_CDSequence != null)
        {
            m_CDSequence.timeScale = speed;
        }

        if (m_LightSequence != null)
        {
            m_LightSequence.timeScale = speed;
        }
    }

    //--------------
    // EventListener
    //--------------

    private void OnClick(GameObject obj)
    {
        if (m_CD == 0f
            && !MonoBehaviourSingleton<GameplayManager>.Instance.IsCasting
            && MonoBehaviourSingleton<GameplayManager>.Instance.GameState == GameplayManager.State.Start)
        {
            CastSkill();
        }
    }

    //--------------
    // Coroutine
    //--------------
    private IEnumerator EyeAnimation(float delay)
    {
        // Waits 2 to 5 s, plays "eye" once on track 2, then starts a fresh coroutine with a new
        // random delay, so blinks repeat while the object stays active.
        yield return new WaitForSeconds(delay);
        self_SkeletonGraphic.AnimationState.SetAnimation(2, "eye", false);
        StartCoroutine(EyeAnimation(Random.Range(2f, 5f)));
    }

    private void CastEntryBuff()
    {
        // Called from the entry sequence's callback; puts the same particle effect on every player
        // AI.
        foreach (var tempAI in MonoBehaviourSingleton<AIManager>.Instance.PlayerAI_List)
        {
            MonoBehaviourSingleton<EffectManager>.Instance.CastParticleEffect("status_ere_25", null, tempAI);
        }
    }
}
