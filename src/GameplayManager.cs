using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using ElneRo;
using ENUM;

/// <summary>
/// Runs one battle of the Gameplay scenes. Loading_Main sets the stage (SetStage) and builds the
/// battle (PreGame); Gameplay_Main starts it once it is shown. It owns the battle's state, clock
/// and speed, the waves, the energy of both sides, the casting of specials, auto, pause and slow
/// motion, and at the end reports the result to the server and opens the result popups.
/// Field objects live under MainCamera/Gameplay_Canvas: Background, Field (units, effects and the
/// battle camera) and Loot.
/// </summary>
public class GameplayManager : MonoBehaviourSingleton<GameplayManager>
{
    public enum State
    {
        /// <summary>
        /// Set up but not fighting yet (units may only walk in).
        /// </summary>
        None,
        Start,
        End,
    }

    /// <summary>
    /// Battle kinds the skill code tells apart by stage type number. Union boss fights have no
    /// stage type in this client; its number is the one after the last StageType.
    /// </summary>
    public enum Type
    {
        Arena = (int)StageType.Arena,
        UnionBossPVE = (int)StageType.Prologue + 1,
    }

    public delegate void StateDelegate(State state);
    public StateDelegate onState;

    public delegate void SpeedDelegate(float speed);
    /// <summary>
    /// The game speed changed (speed button, pause, slow motion); the argument is TimeScale.
    /// </summary>
    public SpeedDelegate onSpeed;

    private const float MAX_ENERGY = 100f;
    private const float ENERGY_PER_SECOND = 5f;

    /// <summary>
    /// The speeds of the speed button, in order.
    /// </summary>
    private static readonly float[] SPEEDS = { 1f, 2f };

    private const float SLOW_MO_RATE = 0.2f;
    /// <summary>
    /// Seconds (not slowed) the finishing blow is shown slowed down.
    /// </summary>
    private const float SLOW_MO_TIME = 1f;

    private const float PLAYER_START_X = -250f;
    private const float ARENA_START_X = 250f;
    /// <summary>
    /// A wave comes in this far ahead of the camera.
    /// </summary>
    private const float ENEMY_START_OFFSET = 250f;
    /// <summary>
    /// The camera keeps this far ahead of the front unit, and follows at CAMERA_SPEED.
    /// </summary>
    private const float CAMERA_LEAD = 300f;
    private const float CAMERA_SPEED = 600f;

    /// <summary>
    /// Game seconds between the last blow and the result, for deaths and loot to finish.
    /// </summary>
    private const float END_DELAY = 2f;
    private const float LOOT_WAIT = 5f;

    /// <summary>
    /// The second star: cleared within this many seconds (DataManager.CalculateStageScore adds
    /// 60 minus the clear time for it).
    /// </summary>
    private const int STAR_CLEAR_TIME = 60;

    private State m_State;
    private string m_StageID;
    private string m_GuardianID;
    private APIClass.Master_Data_Daily.Stage_Data m_StageData;
    private APIClass.Master_Data_Sometimes.Stage_Type_Data m_StageTypeData;
    private StageType m_StageType;
    private int m_Wave;
    private int m_MaxWave;
    private float m_GameTimer;
    private float m_Energy;
    private float m_ArenaEnergy;
    private float m_Speed = 1f;
    private bool m_IsAuto;
    private bool m_IsPause;
    private bool m_IsSlowMo;
    private bool m_IsBossWave;
    private bool m_IsPrepared;
    private bool m_IsStarting;
    private int m_ClearTime;
    private List<BasicAI> m_CastingList = new List<BasicAI>();
    /// <summary>
    /// The waves whose enemies have loaded (AIManager holds them by wave number).
    /// </summary>
    private HashSet<int> m_LoadedWaves = new HashSet<int>();

    private Transform m_Canvas;
    private Transform m_Field;
    private RectTransform m_CameraRect;
    private Gameplay_Main m_Main;

    #region Properties
    public State GameState { get { return m_State; } }

    /// <summary>
    /// The speed everything in the battle runs at: the chosen speed, slowed in slow motion, 0 while
    /// paused.
    /// </summary>
    public float TimeScale { get { return m_IsPause ? 0f : m_Speed * (m_IsSlowMo ? SLOW_MO_RATE : 1f); } }

    /// <summary>
    /// This frame's time at the battle's speed.
    /// </summary>
    public float DeltaTime { get { return Time.deltaTime * TimeScale; } }

    /// <summary>
    /// Game seconds fought so far.
    /// </summary>
    public float GameTimer { get { return m_GameTimer; } }

    /// <summary>
    /// The wave on the field, from 1 to MaxWave.
    /// </summary>
    public int Wave { get { return m_Wave; } }
    public int MaxWave { get { return m_MaxWave; } }
    public bool IsFinalWave { get { return m_Wave >= m_MaxWave; } }

    public APIClass.Master_Data_Daily.Stage_Data StageData { get { return m_StageData; } }
    public APIClass.Master_Data_Sometimes.Stage_Type_Data StageTypeData { get { return m_StageTypeData; } }

    /// <summary>
    /// The player side's energy for specials, 0 to MAX_ENERGY.
    /// </summary>
    public float Energy { get { return m_Energy; } }
    public float MaxEnergy { get { return MAX_ENERGY; } }

    /// <summary>
    /// The arena opponent's energy.
    /// </summary>
    public float ArenaEnergy { get { return m_ArenaEnergy; } }

    /// <summary>
    /// A special is being cast: units hold still until it ends.
    /// </summary>
    public bool IsCasting
    {
        get
        {
            foreach (BasicAI ai in m_CastingList)
            {
                if (IsActiveCaster(ai))
                {
                    return true;
                }
            }
            return false;
        }
    }

    public bool IsAuto { get { return m_IsAuto; } }
    public bool IsPause { get { return m_IsPause; } }
    public bool IsSlowMo { get { return m_IsSlowMo; } }
    public float Speed { get { return m_Speed; } }
    public bool IsArena { get { return m_StageType == StageType.Arena; } }

    /// <summary>
    /// The guardian fighting with the party; empty when none.
    /// </summary>
    public string GuardianId { get { return m_GuardianID; } }
    #endregion

    #region Stage
    /// <summary>
    /// The stage to fight (before PreGame): its master row and its stage type's rules.
    /// </summary>
    public void SetStage(string stageId)
    {
        m_StageID = stageId;
        var stages = GameAPI.Instance.GetMaster_Data_Daily().stage_data;
        if (stageId == null || !stages.ContainsKey(stageId))
        {
            Debug.LogError("GameplayManager: no stage " + stageId);
            return;
        }

        m_StageData = stages.GetData(stageId);
        m_StageType = (StageType)(int)m_StageData.type;

        var types = GameAPI.Instance.GetMaster_Data_Sometimes().stage_type_data;
        string typeKey = ((int)m_StageData.type).ToString();
        m_StageTypeData = types != null && types.ContainsKey(typeKey) ? types.GetData(typeKey) : new APIClass.Master_Data_Sometimes.Stage_Type_Data();

        m_State = State.None;
        m_Wave = 1;
        m_MaxWave = IsArena ? 1 : Mathf.Max(1, EnemyGroups().Count);
        m_GuardianID = string.Empty;
        m_GameTimer = 0f;
        m_Energy = 0f;
        m_ArenaEnergy = 0f;
        m_IsBossWave = false;
        m_IsPrepared = false;
        m_IsStarting = false;
        m_CastingList.Clear();
        m_LoadedWaves.Clear();
        // Stages that lock auto fight on their own.
        m_IsAuto = m_StageTypeData.lock_auto;
    }

    /// <summary>
    /// Builds the battle: the field, the party, every enemy wave (or the arena team), the support
    /// unit and the guardian. action runs once everything has loaded.
    /// </summary>
    public void PreGame(UnityAction action)
    {
        if (m_StageData == null)
        {
            Debug.LogError("GameplayManager.PreGame: no stage set");
            return;
        }

        BuildField();
        m_Main = PanelManager.Instance.GetPanelScript<Gameplay_Main>(GamePanelType.Gameplay, PanelType.Main);

        SCTManager.Instance.Init();
        LootManager.Instance.SetLoot();
        SkillManager.Instance.onSkill2 += OnSkill2;

        if (Utility.StringCheck(m_StageData.battle_bg_1))
        {
            AssetBundleManager.Instance.LoadBackground(m_StageData.battle_bg_1, m_Canvas.Find("Background").GetComponent<UnityEngine.UI.RawImage>());
        }

        // One count per part still loading; the first one is this method's own, released at its
        // end, so a part that loads at once cannot finish the battle's setup early.
        int pending = 1;
        UnityAction done = () =>
        {
            pending--;
            if (pending == 0)
            {
                Ready(action);
            }
        };

        CharacterStatManager.Data[] party = PartyData();
        if (party.Length > 0)
        {
            pending++;
            AIManager.Instance.GenerateParty(party, m_Field, PLAYER_START_X, done);
        }

        if (IsArena)
        {
            CharacterStatManager.Data[] arena = ArenaData();
            if (arena.Length > 0)
            {
                pending++;
                AIManager.Instance.GenerateArena(arena, m_Field, ARENA_START_X, done);
            }
        }
        else
        {
            List<string> groups = EnemyGroups();
            var groupData = GameAPI.Instance.GetMaster_Data_Month().enemy_group_data;
            for (int wave = 1; wave <= m_MaxWave && wave <= groups.Count; wave++)
            {
                string group = groups[wave - 1];
                if (!groupData.ContainsKey(group) || groupData.GetData(group).enemy_list == null || groupData.GetData(group).enemy_list.Length == 0)
                {
                    Debug.LogWarning("GameplayManager: wave " + wave + " of " + m_StageID + " has no enemies (" + group + ")");
                    continue;
                }
                pending++;
                int loaded = wave;
                AIManager.Instance.GenerateEnemy(groupData.GetData(group).enemy_list, wave, m_Field, 0f, () =>
                {
                    m_LoadedWaves.Add(loaded);
                    done();
                });
            }
        }

        APIClass.Support_Unit_Data support = SupportData();
        if (support != null)
        {
            pending++;
            AIManager.Instance.GenerateSupport(support, m_Field, done);
        }

        // The guardian's stand-in unit casts its skill; its picture is loaded now and shown by
        // Gameplay_Main when the fight begins (the panel is still hidden here).
        m_GuardianID = GuardianID();
        if (Utility.StringCheck(m_GuardianID))
        {
            AIManager.Instance.GenerateGuardianFakeAI(GameAPI.Instance.GetPlayer_Guardian().guardian_data.GetData(m_GuardianID), m_Field);
            AssetBundleManager.Instance.LoadGuardianSpine(m_GuardianID);
        }

        // Whatever the parts queued without a callback (sounds, pictures) is in before the start.
        pending++;
        AssetBundleManager.Instance.Preload(done);

        done();
    }

    private void Ready(UnityAction action)
    {
        if (!IsArena && m_LoadedWaves.Contains(m_MaxWave))
        {
            AIManager.Instance.SetFinalWavePower(m_MaxWave);
        }

        m_Main.SetBattle();
        m_IsPrepared = true;

        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// The fight begins (Gameplay_Main calls it once it is on screen): the stage's opening story,
    /// then the first wave, and the clock starts.
    /// </summary>
    public void StartGame()
    {
        if (!m_IsPrepared || m_IsStarting || m_State != State.None)
        {
            return;
        }
        m_IsStarting = true;
        PlayDrama(m_StageData.drama_start, Begin);
    }

    private void Begin()
    {
        m_State = State.Start;
        AIManager.Instance.SetPlayerReady();
        if (IsArena)
        {
            AIManager.Instance.SetReady();
        }
        else
        {
            EnterWave();
        }

        // The guardian comes in first, so it hears the start of the fight.
        m_Main.OnStart();
        RaiseState();
        AIManager.Instance.StartCD();

        if (!IsArena && m_LoadedWaves.Count == 0)
        {
            // A stage without any enemy is won at once.
            EndGame(true);
        }
    }

    /// <summary>
    /// The wave on the field was beaten: the next one comes in ahead of the camera. After the last
    /// wave nothing comes, and AIManager ends the battle.
    /// </summary>
    public void SetNextWave()
    {
        if (m_State != State.Start || m_Wave >= m_MaxWave)
        {
            return;
        }

        m_Wave++;
        EnterWave();
    }

    /// <summary>
    /// The wave m_Wave comes in ahead of the camera. A wave whose group is missing from the master
    /// data is skipped.
    /// </summary>
    private void EnterWave()
    {
        while (!m_LoadedWaves.Contains(m_Wave) && m_Wave < m_MaxWave)
        {
            m_Wave++;
        }
        if (m_LoadedWaves.Contains(m_Wave))
        {
            StartCoroutine(AIManager.Instance.SortPartyPos(PlayerType.Enemy, EnemyStartX()));
        }
    }

    /// <summary>
    /// A boss wave is on the field (after its warning); its story, if the stage has one, plays with
    /// the battle paused.
    /// </summary>
    public void SetIsBossWave(bool isBossWave)
    {
        bool isNew = isBossWave && !m_IsBossWave;
        m_IsBossWave = isBossWave;
        if (isNew && m_State == State.Start && Utility.StringCheck(m_StageData.drama_boss))
        {
            Pause(true);
            PlayDrama(m_StageData.drama_boss, () => Pause(false));
        }
    }
    #endregion

    #region Energy and casting
    public void AddEnergy(float value)
    {
        m_Energy = Mathf.Clamp(m_Energy + value, 0f, MAX_ENERGY);
    }

    public void AddArenaEnergy(float value)
    {
        m_ArenaEnergy = Mathf.Clamp(m_ArenaEnergy + value, 0f, MAX_ENERGY);
    }

    /// <summary>
    /// The player pays for ai's special, which starts its cast.
    /// </summary>
    public void UseEnergy(int cost, BasicAI ai)
    {
        m_Energy = Mathf.Clamp(m_Energy - cost, 0f, MAX_ENERGY);
        Casting(ai);
    }

    /// <summary>
    /// The arena opponent pays for ai's special, which starts its cast.
    /// </summary>
    public void UseArenaEnergy(int cost, BasicAI ai)
    {
        m_ArenaEnergy = Mathf.Clamp(m_ArenaEnergy - cost, 0f, MAX_ENERGY);
        Casting(ai);
    }

    /// <summary>
    /// ai casts a special: the field darkens behind it and the other units hold still until
    /// FinishCasting.
    /// </summary>
    public void Casting(BasicAI ai)
    {
        if (ai == null)
        {
            return;
        }
        if (!m_CastingList.Contains(ai))
        {
            m_CastingList.Add(ai);
        }
        SetMask(true);
    }

    public void FinishCasting(BasicAI ai)
    {
        m_CastingList.Remove(ai);
        if (!IsCasting)
        {
            m_CastingList.Clear();
            SetMask(false);
        }
    }

    /// <summary>
    /// A caster holds the field while it is alive and its special runs (ConditionManager's direct
    /// casts of Challenge enemies never start one, so they do not hold it).
    /// </summary>
    private static bool IsActiveCaster(BasicAI ai)
    {
        return ai != null && !ai.IsDead && ai.gameObject.activeInHierarchy && (ai.IsCasting || ai.IsSkill_2);
    }

    /// <summary>
    /// SkillManager started a special (PreCastSkill2): the cut-in shows, then the skill is cast.
    /// </summary>
    private void OnSkill2(BasicAI ai)
    {
        if (ai == null || m_State == State.End)
        {
            return;
        }

        if (ai.IsPlayer || IsArena)
        {
            string voice = Utility.StringCheck(ai.ID) && GameAPI.Instance.GetMaster_Data_Char().character_data.ContainsKey(ai.ID) ? DataManager.Instance.GetCharacterData(ai.ID).battle_voice_1 : null;
            if (Utility.StringCheck(voice))
            {
                AudioManager.Instance.PlayVoice(voice);
            }
            m_Main.ShowSpecialAttack(ai, () => CastSkill2(ai));
        }
        else
        {
            CastSkill2(ai);
        }
    }

    private void CastSkill2(BasicAI ai)
    {
        if (ai == null || ai.IsDead || m_State == State.End)
        {
            FinishCasting(ai);
            return;
        }
        SkillManager.Instance.CastSkill2(ai);
    }

    /// <summary>
    /// The dark layer behind a casting unit.
    /// </summary>
    public void SetMask(bool isOn)
    {
        if (m_Main != null)
        {
            m_Main.SetMask(isOn);
        }
    }
    #endregion

    #region Speed, auto, pause, slow motion
    /// <summary>
    /// The next speed of the speed button (only where the stage type allows it).
    /// </summary>
    public void ChangeSpeed()
    {
        if (m_StageTypeData != null && !m_StageTypeData.accelerator)
        {
            return;
        }
        int index = Array.IndexOf(SPEEDS, m_Speed);
        m_Speed = SPEEDS[(index + 1) % SPEEDS.Length];
        RaiseSpeed();
    }

    /// <summary>
    /// Auto casts every special as soon as it is ready. Stages that lock auto keep it on.
    /// </summary>
    public void SetAuto(bool isAuto)
    {
        if (m_StageTypeData != null && m_StageTypeData.lock_auto)
        {
            isAuto = true;
        }
        m_IsAuto = isAuto;
    }

    public void Pause(bool isPause)
    {
        if (m_IsPause == isPause)
        {
            return;
        }
        m_IsPause = isPause;
        RaiseSpeed();
    }

    /// <summary>
    /// The blow kills the last enemy of the battle: it is shown in slow motion.
    /// </summary>
    public bool SlowMoCheck(BasicAI target, float damage)
    {
        if (m_State != State.Start || m_IsSlowMo || target == null || target.IsPlayer || target.IsDead || damage < target.HP)
        {
            return false;
        }
        if (!IsArena && !IsFinalWave)
        {
            return false;
        }
        foreach (BasicAI ai in AIManager.Instance.EnemyAI_List)
        {
            if (ai != target && ai != null && !ai.IsDead && ai.HP > 0)
            {
                return false;
            }
        }
        return true;
    }

    public void SlowMo(BasicAI target)
    {
        if (m_IsSlowMo)
        {
            return;
        }
        m_IsSlowMo = true;
        RaiseSpeed();
        StartCoroutine(EndSlowMo());
    }

    private IEnumerator EndSlowMo()
    {
        yield return new WaitForSeconds(SLOW_MO_TIME);
        if (m_IsSlowMo)
        {
            m_IsSlowMo = false;
            RaiseSpeed();
        }
    }

    private void RaiseSpeed()
    {
        float speed = TimeScale;
        Raise(onSpeed, listener => listener(speed));
    }

    private void RaiseState()
    {
        Raise(onState, listener => listener(m_State));
    }

    /// <summary>
    /// Each listener is called on its own, so one that fails does not keep the news from the
    /// others.
    /// </summary>
    private static void Raise<D>(D listeners, Action<D> call) where D : Delegate
    {
        if (listeners == null)
        {
            return;
        }
        foreach (D listener in listeners.GetInvocationList())
        {
            try
            {
                call(listener);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
    #endregion

    #region Field
    /// <summary>
    /// The battle camera on the field; units and effects placed "at the camera" take its position.
    /// </summary>
    public RectTransform GetCameraRect()
    {
        if (m_CameraRect == null)
        {
            BuildField();
        }
        return m_CameraRect;
    }

    /// <summary>
    /// The parent of the battle's units and effects.
    /// </summary>
    public Transform GetFieldTransform()
    {
        if (m_Field == null)
        {
            BuildField();
        }
        return m_Field;
    }

    private void BuildField()
    {
        if (m_Field != null)
        {
            return;
        }

        GameObject root = GameObject.Find("MainCamera");
        if (root == null)
        {
            root = new GameObject("MainCamera");
        }
        m_Canvas = Child(root.transform, "Gameplay_Canvas");
        Canvas canvas = m_Canvas.gameObject.GetOrAddComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        // The battle is drawn under the panels of MainCamera/Canvas.
        m_Canvas.SetAsFirstSibling();

        Child(m_Canvas, "Background").gameObject.GetOrAddComponent<UnityEngine.UI.RawImage>();
        m_Field = Child(m_Canvas, "Field");
        Child(m_Canvas, "Loot");

        m_CameraRect = (RectTransform)Child(m_Field, "Camera");
        m_CameraRect.gameObject.GetOrAddComponent<Camera>();
        m_CameraRect.anchoredPosition = Vector2.zero;
    }

    private static Transform Child(Transform parent, string name)
    {
        Transform child = parent.Find(name);
        if (child == null)
        {
            child = new GameObject(name, typeof(RectTransform)).transform;
            child.SetParent(parent, false);
        }
        return child;
    }

    private float EnemyStartX()
    {
        return GetCameraRect().anchoredPosition.x + ENEMY_START_OFFSET;
    }

    /// <summary>
    /// The camera moves ahead with the front unit of the party, never back.
    /// </summary>
    private void FollowFront(float delta)
    {
        BasicAI front = AIManager.Instance.GetFrontAI();
        if (front == null || m_CameraRect == null)
        {
            return;
        }
        Vector2 position = m_CameraRect.anchoredPosition;
        float target = front.Position.x + CAMERA_LEAD;
        if (target > position.x)
        {
            position.x = Mathf.Min(target, position.x + CAMERA_SPEED * delta);
            m_CameraRect.anchoredPosition = position;
        }
    }
    #endregion

    #region Units
    /// <summary>
    /// The party: the test party in the test scene, the stage's first enemy group in the prologue
    /// (a new player has no units yet), otherwise the player's party in use.
    /// </summary>
    private CharacterStatManager.Data[] PartyData()
    {
        var stats = CharacterStatManager.Instance;
        List<CharacterStatManager.Data> list = new List<CharacterStatManager.Data>();

        if (SceneManager.GetActiveScene().name == "GameplayTest")
        {
            if (GameplayTestManager.Instance.Party == null)
            {
                GameplayTestManager.Instance.Load();
            }
            foreach (string key in GameplayTestManager.Instance.Party.character.data_Dict.Keys)
            {
                var character = GameplayTestManager.Instance.Party.character.GetData(key);
                if (Utility.StringCheck(character.id) && character.id != "0")
                {
                    list.Add(stats.ConvertToData(character));
                }
            }
            return list.ToArray();
        }

        if (m_StageType == StageType.Prologue)
        {
            if (m_StageData.ene_group != null && m_StageData.ene_group.Length > 0)
            {
                var groupData = GameAPI.Instance.GetMaster_Data_Month().enemy_group_data;
                string group = m_StageData.ene_group[0];
                if (groupData.ContainsKey(group) && groupData.GetData(group).enemy_list != null)
                {
                    foreach (var member in groupData.GetData(group).enemy_list)
                    {
                        list.Add(stats.ConvertToData(member));
                    }
                }
            }
            return list.ToArray();
        }

        var party = GameAPI.Instance.GetPlayer_Party();
        var units = GameAPI.Instance.GetPlayer_Unit();
        if (party == null || units == null || party.party_data == null)
        {
            return list.ToArray();
        }
        string partyKey = party.use_party.ToString();
        if (!party.party_data.ContainsKey(partyKey))
        {
            return list.ToArray();
        }
        foreach (int id in party.party_data[partyKey])
        {
            string unitId = id.ToString();
            if (id != 0 && units.unit_data.ContainsKey(unitId) && !list.Exists(d => d.id == unitId))
            {
                list.Add(stats.ConvertToData(unitId, DataManager.Instance.GetUnitData(unitId)));
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// The enemy group of each wave, in order (the prologue's first group is the party).
    /// </summary>
    private List<string> EnemyGroups()
    {
        List<string> groups = new List<string>();
        if (m_StageData == null || m_StageData.ene_group == null)
        {
            return groups;
        }
        int first = m_StageType == StageType.Prologue ? 1 : 0;
        for (int i = first; i < m_StageData.ene_group.Length; i++)
        {
            groups.Add(m_StageData.ene_group[i]);
        }
        // waves caps the groups when it is set.
        int waves = m_StageData.waves;
        if (waves > 0 && waves < groups.Count)
        {
            groups.RemoveRange(waves, groups.Count - waves);
        }
        return groups;
    }

    /// <summary>
    /// The arena opponent's team (Player_User_Teaminfo, fetched when the challenge began).
    /// </summary>
    private CharacterStatManager.Data[] ArenaData()
    {
        List<CharacterStatManager.Data> list = new List<CharacterStatManager.Data>();
        var team = GameAPI.Instance.GetPlayer_User_Teaminfo();
        if (team != null && team.teaminfo_data != null)
        {
            foreach (var member in team.teaminfo_data)
            {
                if (member != null && Utility.StringCheck(member.unit_id) && member.unit_id != "0")
                {
                    list.Add(CharacterStatManager.Instance.ConvertToData(member));
                }
            }
        }
        return list.ToArray();
    }

    /// <summary>
    /// The friend's unit chosen when entering a story stage (Player_Enter_Stage), where the stage
    /// type allows helpers.
    /// </summary>
    private APIClass.Support_Unit_Data SupportData()
    {
        if (m_StageType != StageType.Main && m_StageType != StageType.Elite && m_StageType != StageType.Event)
        {
            return null;
        }
        if (!m_StageTypeData.helper || SceneManager.GetActiveScene().name == "GameplayTest")
        {
            return null;
        }
        var enter = GameAPI.Instance.GetPlayer_Enter_Stage();
        if (enter == null || enter.support_unit_data == null)
        {
            return null;
        }
        string id = enter.support_unit_data.unit_id;
        return Utility.StringCheck(id) && id != "0" && GameAPI.Instance.GetMaster_Data_Char().character_data.ContainsKey(id) ? enter.support_unit_data : null;
    }

    /// <summary>
    /// The guardian in use, where the stage type allows it.
    /// </summary>
    private string GuardianID()
    {
        if (m_StageTypeData.lock_guardian || m_StageType == StageType.Prologue || SceneManager.GetActiveScene().name == "GameplayTest")
        {
            return string.Empty;
        }
        var guardians = GameAPI.Instance.GetPlayer_Guardian();
        string id = DataManager.Instance.GetUsingGuardian();
        if (guardians == null || !Utility.StringCheck(id) || !guardians.guardian_data.ContainsKey(id))
        {
            return string.Empty;
        }
        // A guardian whose row or skill is missing from the master data stays out of the battle.
        var master = GameAPI.Instance.GetMaster_Data_Sometimes().guardian_data;
        if (!master.ContainsKey(id) || !GameAPI.Instance.GetMaster_Data_Char().skill_data.ContainsKey(DataManager.Instance.GetGuardian_Data(id).guardian_skill_id))
        {
            return string.Empty;
        }
        return id;
    }
    #endregion

    #region End
    /// <summary>
    /// The battle is over: everything stops, and after the last deaths and loot the stage's story
    /// plays, the result goes to the server and its popup opens.
    /// </summary>
    public void EndGame(bool win)
    {
        if (m_State != State.Start)
        {
            return;
        }

        m_State = State.End;
        m_ClearTime = Mathf.CeilToInt(m_GameTimer);
        m_CastingList.Clear();
        SetMask(false);
        if (m_IsSlowMo)
        {
            m_IsSlowMo = false;
            RaiseSpeed();
        }
        RaiseState();

        if (m_Main != null)
        {
            m_Main.OnEnd(win);
        }

        StartCoroutine(Finish(win));
    }

    private IEnumerator Finish(bool win)
    {
        yield return new WaitForSeconds(END_DELAY);

        float waited = 0f;
        while (LootManager.Instance.LootCount > 0 && waited < LOOT_WAIT)
        {
            waited += Time.deltaTime;
            yield return null;
        }

        bool isDramaDone = false;
        PlayDrama(win ? m_StageData.drama_win : m_StageData.drama_fail, () => isDramaDone = true);
        yield return new WaitUntil(() => isDramaDone);

        Report(win);
    }

    /// <summary>
    /// The three stars: won, won within STAR_CLEAR_TIME seconds, won with no one down (1 each when
    /// met).
    /// </summary>
    private int[] Stars(bool win)
    {
        int[] stars = new int[CONST.MAX_STAGE_STAR_COUNT];
        if (win)
        {
            stars[0] = 1;
            stars[1] = m_ClearTime <= STAR_CLEAR_TIME ? 1 : 0;
            stars[2] = AIManager.Instance.IsAllAlive() ? 1 : 0;
        }
        return stars;
    }

    /// <summary>
    /// Sends the result the way each kind of stage reports it and opens its result popup.
    /// </summary>
    private void Report(bool win)
    {
        if (SceneManager.GetActiveScene().name == "GameplayTest")
        {
            // The test scene goes back to its editor (Loading_Main opens it again).
            StartCoroutine(GameManager.Instance.LoadScene("GameplayTest"));
            return;
        }

        int[] stars = Stars(win);
        Dictionary<string, bool> alive = AIManager.Instance.GetPlayerState();

        switch (m_StageType)
        {
            case StageType.Prologue:
                // The prologue has no result: the lobby follows (Loading_Main, from
                // "GameplayPrologue").
                StartCoroutine(GameManager.Instance.LoadScene("Menu"));
                break;

            case StageType.Arena:
                GameAPI.Instance.Player_Ranking_Realtime_Challengeresult(win, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        PanelManager.Instance.SetPopPanelInfo(PopPanelType.ArenaBattleResult, win);
                        PanelManager.Instance.ShowPopPanel(PopPanelType.ArenaBattleResult);
                    }
                    else
                    {
                        BackToMenu();
                    }
                });
                break;

            case StageType.Cave:
                GameAPI.Instance.Cave_Fight_End(win ? 1 : 0, (isSuccess, errorCode, userData) =>
                {
                    if (!isSuccess)
                    {
                        BackToMenu();
                    }
                    else if (win)
                    {
                        PanelManager.Instance.SetPopPanelInfo(PopPanelType.BattleWin, alive, m_ClearTime);
                        PanelManager.Instance.ShowPopPanel(PopPanelType.BattleWin);
                    }
                    else
                    {
                        ShowLose();
                    }
                });
                break;

            case StageType.Coin:
            case StageType.Exp:
            case StageType.Challenge:
                if (!win)
                {
                    ShowLose();
                    break;
                }
                int starCount = 0;
                foreach (int star in stars)
                {
                    starCount += star;
                }
                GameAPI.Instance.Dungeon_Fight_Victory(starCount, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        PanelManager.Instance.SetPopPanelInfo(PopPanelType.SPStageFinish, m_ClearTime, stars, m_StageType);
                        PanelManager.Instance.ShowPopPanel(PopPanelType.SPStageFinish);
                    }
                    else
                    {
                        BackToMenu();
                    }
                });
                break;

            default:
                if (!win)
                {
                    ShowLose();
                    break;
                }
                int score = DataManager.Instance.CalculateStageScore(stars, m_ClearTime);
                GameManager.Instance.Player_Stage_Victory(stars, score, () =>
                {
                    PanelManager.Instance.SetPopPanelInfo(PopPanelType.BattleWin, alive, m_ClearTime, stars);
                    PanelManager.Instance.ShowPopPanel(PopPanelType.BattleWin);
                });
                break;
        }
    }

    private void ShowLose()
    {
        PanelManager.Instance.SetPopPanelInfo(PopPanelType.BattleLose, m_StageID);
        PanelManager.Instance.ShowPopPanel(PopPanelType.BattleLose);
    }

    private void BackToMenu()
    {
        StartCoroutine(GameManager.Instance.LoadScene("Menu"));
    }

    /// <summary>
    /// Plays one of the stage's stories (drama_start, drama_boss, drama_win, drama_fail), then
    /// next; with no story, next at once.
    /// </summary>
    private void PlayDrama(string storyId, UnityAction next)
    {
        if (!Utility.StringCheck(storyId) || EventManager.Instance.IsPlaying)
        {
            next();
            return;
        }
        EventManager.StoryType type = m_StageType == StageType.Prologue ? EventManager.StoryType.Prologue : EventManager.StoryType.Gameplay;
        EventManager.Instance.CheckEvent(type, storyId, next);
    }
    #endregion

    private void Update()
    {
        // F1 in a battle opens the battle test editor: scene GameplayTest, whose loading panel opens
        // the editor popup when coming from Gameplay (there GameplayTestManager's F1 hides and shows it).
        if (Input.GetKeyUp(KeyCode.F1) && SceneManager.GetActiveScene().name == "Gameplay")
        {
            GameManager.Instance.LoadScenes("GameplayTest");
            return;
        }

        if (m_State != State.Start)
        {
            return;
        }

        float delta = DeltaTime;
        m_GameTimer += delta;
        AddEnergy(ENERGY_PER_SECOND * delta);
        if (IsArena)
        {
            AddArenaEnergy(ENERGY_PER_SECOND * delta);
        }

        if (m_CastingList.Count > 0 && !IsCasting)
        {
            // The casters are done or gone (died, or never started a special).
            m_CastingList.Clear();
            SetMask(false);
        }

        FollowFront(delta);

        // The stage's time limit runs out: the battle is lost.
        if (m_StageData.time_limit > 0 && m_GameTimer >= m_StageData.time_limit)
        {
            EndGame(false);
        }
    }
}
