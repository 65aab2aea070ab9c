/*
 * Drives one battle unit drawn by a Spine SkeletonGraphic on its own world-space Canvas. It keeps
 * the unit's stats, moves it along x toward its first target, plays its animations and reports
 * state, HP, death, speed, cooldown and Spine events to subscribers through delegates. Awake gets
 * or adds the skeleton and canvas and starts a coroutine that waits until LoadSpine marks the unit
 * ready before hooking Spine events. SetSpeed pushes one time scale to the skeleton and every
 * tracked DOTween sequence, and DeltaTime applies it to movement. Casting skill 2 raises the
 * canvas sorting order by 3000, and ending it starts a cooldown that counts down against
 * GameplayManager time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using Spine.Unity;
using Spine;


using CodeStage.AntiCheat.ObscuredTypes;

public class BasicAI: MonoBehaviour
{
	public delegate void EventDelegate(BasicAI ai, string eventName);
	/// <summary>
	/// Raised with the Spine event's data name for each animation event, once RegisterEvent has
	/// hooked the skeleton.
	/// </summary>
	public EventDelegate onEvent;

	public delegate void StateDelegate(BasicAI ai, State state);
	public StateDelegate onStateChange;

	public delegate void AnimationDelegate(BasicAI ai, string animationName);
	public AnimationDelegate onAnimationComplete;

	public delegate void CDDelegate();
	/// <summary>
	/// Raised whenever m_CD changes: on each cooldown tick and whenever SetMaxCD refills it.
	/// </summary>
	public CDDelegate onCD;

	/// <summary>
	/// Raised only when SetMaxCD sets a new maximum, before onCD.
	/// </summary>
	public CDDelegate onSetCD;

	public delegate void DeathDelegate(BasicAI ai);
	public DeathDelegate onDeath;

	public delegate void SpeedDelegate(float speed);
	public SpeedDelegate onSpeed;

	public delegate void HPDelegate(float hp, float maxHP);
	public HPDelegate onHP;

	public delegate void StatusDelegate(string id, bool isRemoved);
	public StatusDelegate onStatus;

	public enum State
	{
		None,
		Idle,
		Walk,
		Attack,
		Skill_1,
		Skill_2,
		Hurt,
		Debuff,
	}

	const string WALK_ANIMATION = "walk";
	const string IDLE_ANIMATION = "idle";
	const string ATTACK_ANIMATION = "attack";
	const string SKILL_1_ANIMATION = "skill_1";
	const string SKILL_2_ANIMATION = "skill_2";
	const string HURT_ANIMATION = "hurt";

	/// <summary>
	/// Default walk speed in canvas units per second of this unit's scaled time, used by
	/// MoveForward and by MoveToward when no speed is passed.
	/// </summary>
	const float WALKPEED = 300f;

	SkeletonGraphic m_Skeleton;

	ObscuredBool m_IsSpawnReady = false;

	/// <summary>
	/// Gate that lets Hurt play the hurt animation at most once per five seconds of
	/// tracked-sequence time.
	/// </summary>
	ObscuredBool m_CanHurt = true;

	RectTransform m_SelfRect;
	Canvas m_SelfCanvas;

	State m_State;

	ObscuredBool m_IsReady;
	ObscuredBool m_IsPlayer;
	ObscuredBool m_IsDead;
	ObscuredBool m_IsSearching;
	ObscuredBool m_IsCasting;
	ObscuredBool m_IsRepel;

	float m_OffsetX;
	Vector2 m_OffsetY;

	/// <summary>
	/// Selects the extra reach added in Range and the y shift in ClampPosition.
	/// </summary>
	ObscuredInt m_Order;

	/// <summary>
	/// Base canvas sorting order; SetIsCasting adds 3000 to it while casting and takes 3000 off
	/// afterwards.
	/// </summary>
	ObscuredInt m_SortingOrder;

	ObscuredInt m_LV;
	ObscuredInt m_StarLV;
	ObscuredInt m_QualityLV;
	ObscuredInt m_FavoriteLV;

	ObscuredInt m_HP;
	ObscuredInt m_MaxHP;

	ObscuredInt m_Cost;

	ObscuredString m_ID;

	/// <summary>
	/// m_Sequence is the one-second attack timer from StartAttack, killed when the target is lost
	/// or skill 2 starts; m_CDSequence runs the skill cooldown.
	/// </summary>
	Sequence m_Sequence;
	Sequence m_CDSequence;

	Color m_Color;

	/// <summary>
	/// Targets already hit by the current skill effect, so each is affected once until
	/// ClearSkillAIList.
	/// </summary>
	List<BasicAI> m_SkillAIList = new List<BasicAI>();

	/// <summary>
	/// Sequences whose timeScale SetSpeed overwrites; the timers in Hurt, Destroy and StartCD
	/// remove their own entry when they finish.
	/// </summary>
	List<Sequence> m_SequenceList = new List<Sequence>();

	Dictionary<ObscuredString, ObscuredFloat> m_Adjustment = new Dictionary<ObscuredString, ObscuredFloat>();

	Dictionary<ObscuredString, ObscuredFloat> m_Other = new Dictionary<ObscuredString, ObscuredFloat>();

	ObscuredString m_SkillID;

	ObscuredInt m_LastAtk;

	/// <summary>
	/// Remaining cooldown seconds; it counts down from m_MaxCD to 0 in StartCD.
	/// </summary>
	ObscuredFloat m_CD;
	ObscuredFloat m_MaxCD;
	ObscuredFloat m_TimeScale;
	/// <summary>
	/// Last non-zero speed, kept so Pause can restore it after speed was set to 0.
	/// </summary>
	ObscuredFloat m_OldTimeScale;

	ObscuredInt[] m_SkillLevel;
	ObscuredInt[][] m_EquipInfo;

	bool m_IsSkill_2;

    bool m_Lock;

    bool m_IsArena;

	ObscuredInt m_Type;

	BasicAI[] m_TargetAIs;
	/// <summary>
	/// Only element 0 of these arrays is read in this class, and null means no target.
	/// </summary>
	BasicAI[] m_CurrentTargetAIs;

	BasicAI m_LastAttackerAI;

	bool m_ShouldAI;

	public RectTransform Self_Rect { get { return m_SelfRect;}}

	public bool IsSpawnReady { get { return m_IsSpawnReady; }}

	public bool IsReady { get { return m_IsReady; }}
	public bool IsPlayer { get { return m_IsPlayer; }}
	public bool IsDead { get { return m_IsDead; }}
	public bool IsSearching { get { return m_IsSearching; }}
	public bool IsCasting { get { return m_IsCasting; }}
	public bool IsSkill_2 { get { return m_IsSkill_2; }}
	public bool IsRepel { get { return m_IsRepel; }}

	public float OffsetX { get { return m_OffsetX; }}
	public Vector2 OffsetY { get { return m_OffsetY; }}

	public int Order { get { return m_Order; }}

	public int SortingOrder { get { return m_SortingOrder; }}

	public int LV { get { return m_LV; }}
	public int StarLV { get { return m_StarLV; }}
	public int QualityLV { get { return m_QualityLV; }}
	public int FavoriteLV { get { return m_FavoriteLV; }}

	public int HP { get { return m_HP; }}
	public int MaxHP { get { return m_MaxHP; }}
	/// <summary>
	/// Float division, so a MaxHP of 0 gives NaN or infinity rather than an exception.
	/// </summary>
	public float HPPct { get { return (float)m_HP / m_MaxHP; }}

	public int Cost { get { return m_Cost; }}

	public string ID { get { return m_ID; }}

	public Vector2 Position { get { return m_SelfRect.anchoredPosition; }}

	public State CurrentState { get { return m_State; }}

	public BasicAI[] TargetAIs { get { return m_TargetAIs; }}

	public BasicAI[] CurrentTargetAIs { get { return m_CurrentTargetAIs; }}

	public BasicAI LastAttackerAI { get { return m_LastAttackerAI; }}

	public Color SpineColor { get { return m_Skeleton.color; }}
	public float SpineAlpha { get { return m_Skeleton.color.a; }}

	public string SkillID { get { return m_SkillID; }}

	public int LastAtk { get { return m_LastAtk; }}
	public float CD { get{ return m_CD; }}
	public float MaxCD { get{ return m_MaxCD; }}

	/// <summary>
	/// Frame time scaled by this unit's speed, so movement stops while the speed is 0.
	/// </summary>
	public float DeltaTime { get { return m_TimeScale * Time.deltaTime; }}
	public float TimeScale { get { return m_TimeScale; }}

	public ObscuredInt[] SkillLevel { get { return m_SkillLevel; }}
	public ObscuredInt[][] EquipInfo { get { return m_EquipInfo; }}

	public List<BasicAI> SkillAIList { get { return m_SkillAIList; }}

	public Dictionary<ObscuredString, ObscuredFloat> Adjustment { get { return m_Adjustment; }}
	public Dictionary<ObscuredString, ObscuredFloat> Other { get { return m_Other; }}

	public SkeletonGraphic Skeleton { get { return m_Skeleton; }}

	public int Type { get { return m_Type; }}

    public bool IsLocked{ get { return m_Lock; }}

    /// <summary>
    /// Hook for subclasses, called at the end of Awake once the skeleton, canvas and rect are set.
    /// </summary>
    protected virtual void OnAwake(){}

	void Start()
	{
		m_CanHurt = true;
	}

	/// <summary>
	/// Reuses an existing component, so calling this twice on one object does not add a second
	/// BasicAI.
	/// </summary>
	public static BasicAI Add(GameObject go)
	{
		BasicAI ai = go.GetComponent<BasicAI>();

		if(ai == null)
			ai = go.AddComponent<BasicAI>();

		return ai;
	}

	/// <summary>
	/// Drops every subscriber except onAnimationComplete and sets the skeleton speed back to 1
	/// without touching m_TimeScale. The idle is played without looping, and PlayAnimation skips it
	/// if idle is already the current animation.
	/// </summary>
	public void ResetDelegate()
	{
		onEvent = null;
		onStateChange = null;
		onCD = null;
		onSetCD = null;
		onDeath = null;
		onSpeed = null;
		onHP = null;
		onStatus = null;

        m_Skeleton.timeScale = 1;

		PlayAnimation(0, IDLE_ANIMATION, false);
	}

    public void SetIsAI(bool isAI)
    {
        m_ShouldAI = isAI;
    }

    public void SetLock(bool isLocked)
    {
        m_Lock = isLocked;
    }

    /// <summary>
    /// A player or arena unit caught mid-cast is first taken out of casting, which also starts its
    /// cooldown and lowers its sorting order. Idle then fires onStateChange with Idle, and the
    /// final state is None.
    /// </summary>
    public void Stop()
    {
        if(m_IsPlayer || m_IsArena)
        {
            if(m_IsCasting)
            {
                GameplayManager.Instance.FinishCasting(this);
                SetSkill_2();
                SetIsCasting(false);
            }
        }

        Idle();

        ChangeState(State.None);

    }

    public void SetIsArena(bool isArena)
    {
        m_IsArena = isArena;
    }

	public void SetTargetAI(BasicAI[] ai)
	{
		m_TargetAIs = ai;
	}

	public void SetCurrentTargetAI(BasicAI[] ai)
	{
		m_CurrentTargetAIs = ai;
	}

	public void SetLastAttackerAI(BasicAI ai)
	{
		m_LastAttackerAI = ai;
	}

	public void SetColor(Color color)
	{
		m_Skeleton.color = color;
	}

	public void SetIsSpanwReady()
	{
		m_IsSpawnReady = true;
	}

	public void SetAlpha(float value)
	{
		Color color = m_Skeleton.color;
		color.a = value;
		m_Skeleton.color = color;
	}

	/// <summary>
	/// While not casting, the order is the absolute rounded y, e.g. y = -123.6 rounds to -124 and
	/// gives order 124. While casting, the stored base plus 3000 is applied without recomputing it
	/// from position.
	/// </summary>
	public void SetSortingOrder()
	{
		if(!m_IsCasting)
		{
			int convertY = Mathf.RoundToInt(m_SelfRect.anchoredPosition.y);

			m_SelfCanvas.sortingOrder = Mathf.Abs(convertY);
			
			m_SortingOrder = m_SelfCanvas.sortingOrder;
		}else
		{
			m_SelfCanvas.sortingOrder = m_SortingOrder + 3000;
		}
	}

	public void SetSortingOrder(int order)
	{
		m_SortingOrder = order;
	}

	public void SetOrder(int order)
	{
		m_Order = order;
	}

	public void SetOffsetX(float offsetX)
	{
		m_OffsetX = offsetX;
	}

	public void SetOffsetY(Vector2 offsetY)
	{
		m_OffsetY = offsetY;
	}

	public void SetIsPlayer(bool isPlayer)
	{
		m_IsPlayer = isPlayer;
	}

	/// <summary>
	/// Entering search clears the current target so a new one has to be picked.
	/// </summary>
	public void SetIsSearching(bool isSearching)
	{
		m_IsSearching = isSearching;

		if(m_IsSearching)
		{
			m_TargetAIs = null;
		}
	}

	public void SetID(string id)
	{
		m_ID = id;
	}

	public void SetAdjustment(Dictionary<ObscuredString, ObscuredFloat> adjustment)
	{
		m_Adjustment = adjustment;
	}

	public void SetSkillLevel(ObscuredInt[] skillLevel)
	{
		m_SkillLevel = skillLevel;
	}

	public void SetEquipInfo(ObscuredInt[][] equipInfo)
	{
		m_EquipInfo = equipInfo;
	}

	public void SetCost(int value)
	{
		m_Cost = value;
	}

	public void SetHP(int hp)
	{
		m_HP = hp;
	}

	/// <summary>
	/// Keeps current HP inside [0, max]; e.g. HP 150 with a new max of 100 becomes 100.
	/// </summary>
	public void SetMaxHP(int hp)
	{
		m_MaxHP = hp;

		m_HP = Mathf.Clamp(m_HP, 0, m_MaxHP);
	}

	public void SetType(int type)
	{
		m_Type = type;
	}

	public void SetLevel(int lv)
	{
		m_LV = lv;
	}

	public void SetStarLevel(int lv)
	{
		m_StarLV = lv;
	}

	public void SetQualityLevel(int lv)
	{
		m_QualityLV = lv;
	}

	public void SetFavoriteLevel(int lv)
	{
		m_FavoriteLV = lv;
	}

	public void SetSkillID(string id)
	{
		m_SkillID = id;
	}

	public void SetLastAtk(int value)
	{
		m_LastAtk = value;
	}

	/// <summary>
	/// Refills the cooldown to full, so a running countdown starts over from the new maximum.
	/// </summary>
	public void SetMaxCD(float cd)
	{
		m_CD = m_MaxCD = cd;

		if(onSetCD != null)
		{
			onSetCD();
		}

		if(onCD != null)
		{
			onCD();
		}
	}

	public void SetOther(Dictionary<ObscuredString, ObscuredFloat> other)
	{
		m_Other = other;
	} 

	/// <summary>
	/// Ignored for dead or inactive units. Each call shifts the sorting order by 3000 regardless of
	/// the previous value, so true and false calls must alternate for the base order to survive.
	/// </summary>
	public void SetIsCasting(bool isCasting)
	{
		if(IsDead || !this.gameObject.activeSelf)
			return;

		m_IsCasting = isCasting;

		if(!isCasting)
		{
			StartCD();

		}else
		{
			SetMaxCD(SkillManager.Instance.GetSkill2CD(this));
		}

		m_SortingOrder =  m_IsCasting ? 3000 + m_SortingOrder : m_SortingOrder - 3000;

		// The new order is applied on the canvas at the end of the frame through Delay.
		StartCoroutine(Delay(m_SortingOrder));
	}

	/// <summary>
	/// Returns true the first time a target is seen since the last ClearSkillAIList, and records it
	/// so later calls for it return false.
	/// </summary>
	public bool CanCastEffectOnTarget(BasicAI targetAI)
	{
		if(m_SkillAIList.Contains(targetAI))
			return false;

		m_SkillAIList.Add(targetAI);

		return true;
	}

	public void ClearSkillAIList()
	{
		m_SkillAIList.Clear();
	}

	IEnumerator Delay(int order)
	{
		yield return new WaitForEndOfFrame();

		m_SelfCanvas.sortingOrder = order;
	}

	public void OnSpeed(float speed)
	{
		SetSpeed(speed);
	}
	
	/// <summary>
	/// Zero is not stored as the old scale, so pausing never overwrites the speed that Pause
	/// restores. A remaining cooldown whose sequence is not playing is restarted, unless the unit
	/// is dead.
	/// </summary>
	public void SetSpeed(float speed)
	{
		m_TimeScale = speed;

		if(m_TimeScale != 0)
		{
			m_OldTimeScale = m_TimeScale;
		}

		foreach(Sequence sequence in m_SequenceList)
		{
			if(sequence != null)
			{
				sequence.timeScale = speed;
			}
		}

		if(m_CD > 0 && m_CDSequence != null && !m_CDSequence.IsPlaying() && !m_IsDead)
		{
			StartCD();
		}

		m_Skeleton.timeScale = speed;

		if(onSpeed != null)
		{
			onSpeed(speed);
		}
	}

	public void SetSkill_2()
	{
		m_IsSkill_2 = false;
	}

	/// <summary>
	/// Pausing gives 0. Unpausing restores the last non-zero speed only while casting; otherwise
	/// the speed stays 0.
	/// </summary>
	public void Pause(bool isPause)
	{
		float speed = isPause ? 0 : m_IsCasting ? m_OldTimeScale : 0f;
		SetSpeed(speed);
	}

	/// <summary>
	/// If the cooldown is already running, only its time scale is synced with GameplayManager.
	/// </summary>
	public void StartCD()
	{
		if(m_CDSequence != null && m_CDSequence.IsPlaying())
		{
			m_CDSequence.timeScale = GameplayManager.Instance.TimeScale;

			return;
		}

		if(m_CDSequence != null)
			m_CDSequence.Kill();

		m_CDSequence = DOTween.Sequence();

		m_SequenceList.Add(m_CDSequence);

		// The countdown follows m_CD, not the interval: each update subtracts GameplayManager's
		// DeltaTime and kills the sequence once m_CD reaches 0 or the game has ended.
		m_CDSequence
			.AppendInterval(m_MaxCD + 1f)
			.OnUpdate(() =>{
				m_CDSequence.timeScale = GameplayManager.Instance.TimeScale;

				if(GameplayManager.Instance.GameState == GameplayManager.State.End)
				{
					m_CDSequence.Kill();
					return;
				}

				m_CD -= GameplayManager.Instance.DeltaTime;

				if(onCD != null)
				{
					onCD();
				}

				if(m_CD <= 0)
				{
					m_CD = 0;
					if(m_SequenceList.Contains(m_CDSequence))
					{
						m_SequenceList.Remove(m_CDSequence);
					}
					m_CDSequence.Kill();
				}
			});
	}

	public Bone GetBone(string name)
	{
		return m_Skeleton.Skeleton.FindBone(name);
	}

	/// <summary>
	/// A cached skeleton asset is used at once. Otherwise the loader fills the skeleton and the
	/// asset is cached in its callback. Either path faces enemies the other way, sets m_IsReady
	/// (which lets RegisterEvent continue), shows the skeleton and then runs action.
	/// </summary>
	public void LoadSpine(string id, UnityEngine.Events.UnityAction action = null)
	{
		if(AIManager.Instance.HasAsset(id))
		{
			m_Skeleton.skeletonDataAsset = AIManager.Instance.GetAsset(id);
			m_Skeleton.initialFlipX = !m_IsPlayer;
			m_Skeleton.Initialize(true);
			m_IsReady = true;
			SetAlpha(1);
			if(action != null)
			{
				action();
			}
		}else
		{
			AssetBundleManager.Instance.LoadCharacterSpine(id, m_Skeleton, false,
			() => {
				AIManager.Instance.AddAsset(id, m_Skeleton.skeletonDataAsset);
				m_Skeleton.initialFlipX = !m_IsPlayer;
				m_Skeleton.Initialize(true);
				m_IsReady = true;
				SetAlpha(1);
				if(action != null)
				{
					action();
				}
			});
		}
	}

	/// <summary>
	/// The goal is always 500 units to the right of the current position, so each call steps right
	/// by WALKPEED * DeltaTime without arriving.
	/// </summary>
	public void MoveForward()
	{
		Walk();

		Vector2 tempPosition = m_SelfRect.anchoredPosition;
		m_SelfRect.anchoredPosition = Vector2.MoveTowards(m_SelfRect.anchoredPosition, new Vector2(tempPosition.x + 500f, tempPosition.y), WALKPEED * DeltaTime);
	}

	/// <summary>
	/// -99 means no speed was passed, so WALKPEED is used. If the target is dead or inactive while
	/// this unit is being repelled, the target is dropped.
	/// </summary>
	public void MoveToward(Vector2 targetPos, float speed = -99)
	{
		if(m_TargetAIs != null)
			if(m_TargetAIs[0].IsDead || !m_TargetAIs[0].gameObject.activeSelf)
			{
				if(m_IsRepel)
				{
					m_TargetAIs = null;
					ChangeState(State.Idle);
					return;
				}
			}			

		if(m_TargetAIs == null)
		{
			ChangeState(State.Idle);
			return;
		}

		float walkSpeed = speed == -99f ? WALKPEED : speed;

		int dirX = m_IsPlayer ? -1 : 1;

		// The stop point is offset by Range toward this unit's side: left of the target for
		// players and right of it for enemies. y is fixed to this unit's lane.
		targetPos.x = targetPos.x + (dirX * Range());

		targetPos.y = m_OffsetY.y;

		// Positions are compared at 0.1-unit precision. E.g. a target at x 1000 with range 350
		// gives a player stop point of 650, which means arrival once floor(x*10) >= 6500.
		int _x = Mathf.FloorToInt(m_SelfRect.anchoredPosition.x * 10);
		int x_ = Mathf.FloorToInt(targetPos.x * 10);

		int _y = Mathf.FloorToInt(m_SelfRect.anchoredPosition.y * 10);
		int y_ = Mathf.FloorToInt(targetPos.y * 10);

		if(m_IsPlayer && _x >= x_)
		{
			SetIsSearching(false);
			Idle();
		}else if(!m_IsPlayer && _x <= x_)
		{
			SetIsSearching(false);
			Idle();
		}else
		{
			if(m_IsRepel)
				return;

			Walk();

			// Aims 5 units past the stop point so the last step crosses it and the arrival check
			// passes instead of stalling just short.
			float nextPos = m_IsPlayer ? targetPos.x + 5 : targetPos.x - 5;
			m_SelfRect.anchoredPosition = Vector2.MoveTowards(m_SelfRect.anchoredPosition, new Vector2(nextPos, targetPos.y), walkSpeed * DeltaTime);
		}
	}

	/// <summary>
	/// Runs only for a unit that is not searching or being repelled and whose first target is alive
	/// and not searching. It drops the target, idles and kills the attack timer when this unit is
	/// now on the wrong side of the stop point.
	/// </summary>
	public void CheckTargetDistance(bool isForce = false)
	{
		if(!m_IsSearching)
			if(m_TargetAIs != null)
				if(m_TargetAIs.Length > 0)
					if(!m_TargetAIs[0].IsDead)
						if(!m_IsRepel)
							if(!m_TargetAIs[0].IsSearching)
							{
								Vector2 targetPostion = m_TargetAIs[0].Position;

								int dirX = m_IsPlayer ? -1 : 1;

								targetPostion.x = targetPostion.x + (dirX * Range());

								int _x = Mathf.FloorToInt(m_SelfRect.anchoredPosition.x * 10);
								int x_ = Mathf.FloorToInt(targetPostion.x * 10);

								if(m_IsPlayer && _x < x_)
								{
									m_TargetAIs = null;
									ChangeState(State.Idle);
									m_Sequence.Kill();
								}else if(!m_IsPlayer && _x > x_)
								{
									m_TargetAIs = null;
									ChangeState(State.Idle);
									m_Sequence.Kill();
								}

								// A forced check also drops the target of any unit that is idle.
								if(isForce && m_State == State.Idle)
								{
									m_TargetAIs = null;
									ChangeState(State.Idle);
									m_Sequence.Kill();
								}

								if(m_TargetAIs == null || (m_TargetAIs.Length > 0 && m_TargetAIs[0].IsDead))
								{
									m_TargetAIs = null;
									ChangeState(State.Idle);
									m_Sequence.Kill();
								}
							}
	}

	public void Idle()
	{
		PlayAnimation(0, IDLE_ANIMATION, true);

		ChangeState(State.Idle);
	}

	public void Walk()
	{
		PlayAnimation(0, WALK_ANIMATION, true);

		ChangeState(State.Walk);
	}

	/// <summary>
	/// Enemies also drop their skeleton data reference, so they need LoadSpine again before reuse,
	/// while players keep theirs.
	/// </summary>
	public void Death()
	{
		this.gameObject.SetActive(false);

		if(!m_IsPlayer && m_Skeleton.skeletonDataAsset != null)
		{
			m_Skeleton.skeletonDataAsset = null;
		}
	}

	/// <summary>
	/// HP is not clamped and may go negative, and death is checked only in CheckDeath. Damage over
	/// time skips the hurt reaction.
	/// </summary>
	public void Damage(int damage, bool isDot = false)
	{
		m_HP -= damage;

		if(onHP != null)
		{
			onHP(m_HP, m_MaxHP);
		}

		if(!isDot)
		{
			Hurt();
		}

	}

	/// <summary>
	/// The running cooldown is stopped and zeroed only when onDeath has subscribers, just before
	/// they are notified.
	/// </summary>
	public void CheckDeath()
	{
		if(m_HP <= 0)
			if(!m_IsDead)
			{
				m_IsDead = true;
				if(onDeath != null)
				{
					if(m_CDSequence != null && m_CDSequence.IsPlaying())
					{
						m_CDSequence.Kill();
						m_CD = 0;
					}

					onDeath(this);
				}

				// After one second, a unit that is still active and still flagged dead has its
				// flag cleared and the check rerun. Until it is deactivated, a unit at 0 HP or
				// below re-fires onDeath every second.
				Sequence tempSeq = DOTween.Sequence();
				tempSeq.AppendInterval(1f)
					.AppendCallback(() =>
					{
						if(this != null && m_IsDead && this.gameObject.activeSelf)
						{
							m_IsDead = false;
							CheckDeath();
						}
					});
			}
	}

	public void Heal(int heal)
	{
		// Heals are capped at max HP; e.g. 90 + 30 with a max of 100 gives 100.
		m_HP = m_HP + heal >= m_MaxHP ? m_MaxHP : m_HP + heal;

		if(onHP != null)
		{
			onHP(m_HP, m_MaxHP);
		}
	}

	/// <summary>
	/// Ignored for dead or inactive units. The pending attack timer is killed before casting
	/// starts, which refills the cooldown from SkillManager and raises the sorting order.
	/// </summary>
	public void Skill2()
	{
		if(IsDead || !this.gameObject.activeSelf)
			return;
		
		m_IsSkill_2 = true;
		m_Sequence.Kill();
		SetIsCasting(true);
		ChangeState(State.Skill_2);
	}

	/// <summary>
	/// Replaces any pending attack timer with a new one-second wait, scaled by this unit's speed,
	/// that ends in CheckStatus.
	/// </summary>
	public void StartAttack()
	{
		m_Sequence.Kill();

		m_Sequence = DOTween.Sequence();

		if(!m_SequenceList.Contains(m_Sequence))
		{
			m_SequenceList.Add(m_Sequence);
		}

		m_Sequence.timeScale = m_TimeScale;

		m_Sequence.AppendInterval(1f)
			.AppendCallback(() =>
			{
				CheckStatus();	
			});
	}

	/// <summary>
	/// While skill 2 is active, SkillManager is never asked to resolve an attack.
	/// </summary>
	public void CheckAttack()
	{
		if(m_IsSkill_2)
			return;

		SkillManager.Instance.CheckAttack(this);
	}

	public void CheckStatus()
	{		
		if(m_IsSkill_2)
			return;

		CheckAttack();
	}

	public void Attack()
	{
		ChangeState(State.Attack);
		PlayAnimation(0, ATTACK_ANIMATION, false);
		
	}

	public void Skill_1()
	{
		ChangeState(State.Skill_1);
		PlayAnimation(0, SKILL_1_ANIMATION, false);
	}

	/// <summary>
	/// Reacts only from Idle and at most once every five seconds. That interval is in the tracked
	/// list, so SetSpeed stretches or freezes it.
	/// </summary>
	public void Hurt()
	{
		if(m_State == State.Idle && m_State != State.Skill_2 && m_State != State.Hurt && m_CanHurt)
		{
			m_CanHurt = false;
			ChangeState(State.Hurt);
			PlayAnimation(0, HURT_ANIMATION, false);

			Sequence tempSequence = DOTween.Sequence();
			m_SequenceList.Add(tempSequence);
			tempSequence.AppendInterval(5f)
				.AppendCallback(()=>
				{
					if(m_SequenceList.Contains(tempSequence))
						m_SequenceList.Remove(tempSequence);
					
					m_CanHurt = true;
				});
		}
	}

	/// <summary>
	/// The object is only deactivated, after one second of tracked-sequence time, and not
	/// destroyed.
	/// </summary>
	public void Destroy()
	{
		Sequence tempSequence = DOTween.Sequence();

		m_SequenceList.Add(tempSequence);

		tempSequence.AppendInterval(1f)
			.AppendCallback(() => {
				if(m_SequenceList.Contains(tempSequence))
						m_SequenceList.Remove(tempSequence);

				gameObject.SetActive(false);
			});
	}

	/// <summary>
	/// A skeleton added here starts fully transparent until LoadSpine sets its alpha to 1.
	/// </summary>
	void Awake()
	{
		m_Skeleton = this.gameObject.GetComponent<SkeletonGraphic>();

		if(m_Skeleton == null)
		{
			m_Skeleton = gameObject.AddComponent<SkeletonGraphic>();
			SetAlpha(0);
		}

		m_SelfCanvas = this.gameObject.GetComponent<Canvas>();

		if(m_SelfCanvas == null)
		{
			m_SelfCanvas = this.gameObject.AddComponent<Canvas>();
		}

		m_SelfCanvas.renderMode = RenderMode.WorldSpace;

		StartCoroutine(RegisterEvent());

		m_SelfRect = this.gameObject.GetComponent<RectTransform>();

		OnAwake();
	}

	public void ChangeState(State state)
	{
		m_State = state;

		if(onStateChange != null)
		{
			onStateChange(this, m_State);
		}
	}

	/// <summary>
	/// Only Hurt and Debuff are left this way; other states are kept.
	/// </summary>
	public void ResetState()
	{
		if(m_State == State.Debuff || m_State == State.Hurt)
		{
			Idle();
		}
	}

	/// <summary>
	/// Pushes the unit backward (players to -x, enemies to +x) for distance/500 seconds, e.g. 250
	/// units in 0.5 s. m_IsRepel blocks walking in MoveToward until the tween ends.
	/// </summary>
	public void Repel(int distance)
	{
		m_IsRepel = true;

		PlayAnimation(0, HURT_ANIMATION, false);
		ChangeState(State.Hurt);

		Sequence sequence = DOTween.Sequence();
		sequence.timeScale = m_TimeScale;

		if(!m_SequenceList.Contains(sequence))
		{
			m_SequenceList.Add(sequence);
		}

		int dirX = m_IsPlayer ? -1 : 1;

		float value = dirX * distance;

		float posX = m_SelfRect.anchoredPosition.x + value;

		float time = distance/500f;

		// A tenth of a second into the push, every player and enemy unit in AIManager loses its
		// target, so all of them search again.
		sequence.PrependCallback(
				() => {
					StartCoroutine(ResetAllTarget());
				})
				.Append(m_SelfRect.DOAnchorPosX(posX, time))
				.AppendCallback(() =>{
					m_IsRepel = false;
				});
	}

	IEnumerator ResetAllTarget()
	{
		yield return new WaitForSeconds(0.1f);

		foreach(BasicAI playerAI in AIManager.Instance.PlayerAI_List)
		{
			playerAI.SetTargetAI(null);
		}

		foreach(BasicAI enemyAI in AIManager.Instance.EnemyAI_List)
		{
			enemyAI.SetTargetAI(null);
		}
	}

	/// <summary>
	/// Spine events are hooked only after LoadSpine has set up the animation state. Override
	/// sorting lets this canvas's own order apply. Enemies outside the arena are hidden until
	/// activated elsewhere.
	/// </summary>
	IEnumerator RegisterEvent()
	{
		yield return new WaitUntil(() => {return m_IsReady == true;});
			
		m_Skeleton.AnimationState.Complete += OnAnimationComplete;
		m_Skeleton.AnimationState.Event += OnAnimationEvent;

		m_SelfCanvas.overrideSorting = true;

		if(!m_IsPlayer && !m_IsArena)
		{
			this.gameObject.SetActive(false);
		}
	}

	void OnAnimationEvent(TrackEntry entry, Spine.Event e)
	{
		if(onEvent != null)
			onEvent(this, e.Data.Name);
	}

	void OnAnimationComplete(TrackEntry entry)
	{
		if(onAnimationComplete != null)
		{
			onAnimationComplete(this, entry.Animation.name);
		}
	}

	/// <summary>
	/// Skips the call when the skeleton's AnimationName already equals name, so repeated Walk or
	/// Idle calls do not restart a looping animation.
	/// </summary>
	public void PlayAnimation(int layer, string name, bool isLoop)
	{
		if(m_Skeleton.AnimationName != name)
		{
			m_Skeleton.AnimationState.SetAnimation(layer, name, isLoop);
		}
	}

	/// <summary>
	/// Shifts x toward this unit's side by m_OffsetX. Order 1 moves y up 50, 2 down 50, 4 up 25 and
	/// 5 down 25; other orders keep y.
	/// </summary>
	Vector2 ClampPosition(Vector2 targetPos)
	{
		float posX = targetPos.x;
		float posY = targetPos.y;

		if(m_IsPlayer)
		{
			posX -= m_OffsetX;
		}else
		{
			posX += m_OffsetX;
		}

		switch(m_Order)
		{
			case 1:
			posY += 50;
			break;

			case 2:
			posY -= 50;
			break;

			case 4:
			posY += 25;
			break;

			case 5:
			posY -= 25;
			break;
		}

		return new Vector2(posX, posY);
	}

	/// <summary>
	/// Range class 1, 2 or 3 from DataManager gives 200, 350 or 550 (otherwise 0). Order 2, 3, 4 or
	/// 5 adds 250, 150, 100 or 200. E.g. class 2 at order 3 gives 500.
	/// </summary>
	int Range()
	{
		int range = 0;

		switch(DataManager.Instance.GetCharacterRange(m_ID))
		{
			case 1:
			range = 200;
			break;

			case 2:
			range = 350;
			break;

			case 3:
			range = 550;
			break;
		}

		int tempRange = 0;

		switch(m_Order)
		{
			case 2:
			tempRange = 250;
			break;

			case 3:
			tempRange = 150;
			break;	

			case 4:
			tempRange = 100;
			break;

			case 5:
			tempRange = 200;
			break;
		}

		range += tempRange;
		
		return range;
	}
}
