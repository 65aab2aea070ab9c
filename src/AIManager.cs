/*
 * Spawns the battle's units, tracks them and drives their targeting, movement and outcome checks
 * every frame. The Generate methods build each unit through PopulateAI and load its Spine model
 * asynchronously. Only after every model in a batch has loaded do they record the batch and run
 * the caller's callback; players and arena units are also laid out then by SortPartyPos, while an
 * enemy wave waits for a separate SortPartyPos call. PopulateAI wires each unit's state,
 * animation, event and death delegates back into this class, which uses them to pick targets, end
 * skill casts, drop loot, advance waves and decide victory or defeat. Update then drives player
 * and arena units, and separately the current enemy wave.
 */
using ElneRo;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Spine.Unity;
using DG.Tweening;

public class AIManager : MonoBehaviourSingleton<AIManager> {
    private BasicAI m_SupportAI;
    private BasicAI m_GuardianAI;
    public Dictionary<string, SkeletonDataAsset> AssetDict = new Dictionary<string, SkeletonDataAsset>();

    /// <summary>
    /// Player units keyed by character id, filled from GenerateParty's load callbacks; a repeated
    /// id makes Dictionary.Add throw.
    /// </summary>
    Dictionary<string, BasicAI> m_PlayerAIDict = new Dictionary<string, BasicAI>();
    /// <summary>
    /// Player units in formation order as built by SortPartyPos: melee before ranged, bulkiest
    /// first. The HP totals, GetFrontAI and the end checks all read this list, not the dictionary.
    /// </summary>
    List<BasicAI> m_PlayerAIList = new List<BasicAI>();
    /// <summary>
    /// Arena opponents keyed by id; SortPartyPos(Arena) places them into m_EnemyAIList, so they
    /// fight as the enemy side.
    /// </summary>
    Dictionary<string, BasicAI> m_ArenaAIDict = new Dictionary<string, BasicAI>();
    /// <summary>
    /// Wave number to that wave's units, keyed "characterId_index". A wave's entry is added only
    /// when all its models have loaded and is removed by EnemyCheck once the wave is cleared.
    /// </summary>
    Dictionary<int, Dictionary<string, BasicAI>> m_EnemyAIDict = new Dictionary<int, Dictionary<string, BasicAI>>();
    /// <summary>
    /// The opponents currently on the field, either the active enemy wave or the arena team,
    /// rebuilt by SortPartyPos and emptied when a wave is cleared.
    /// </summary>
    List<BasicAI> m_EnemyAIList = new List<BasicAI>();
    /// <summary>
    /// Spine skeleton cache by id; AddAsset keeps the first asset stored for an id.
    /// </summary>
    Dictionary<string, SkeletonDataAsset> m_AssetDict = new Dictionary<string, SkeletonDataAsset>();

    const float STARTING_POS_Y = 50f;
    const float GROUP_GAP = 150f;
    const float CLAMP_Y_TOP = 50f;
    const float CLAMP_Y_BOT = -290f;
    float m_StartingX;

    /// <summary>
    /// m_IsPlayerReady gates all player and arena processing in Update. m_IsEnemyReady is cleared
    /// while an enemy wave spawns in, and during that time AIFunction only walks units forward.
    /// </summary>
    bool m_IsPlayerReady;
    bool m_IsEnemyReady;
    /// <summary>
    /// Assigned only in GenerateParty, so the stage-specific branches elsewhere read the enum's
    /// default value until GenerateParty has run.
    /// </summary>
    ENUM.StageType m_StageType;

    /// <summary>
    /// Summed power of a wave, set by SetFinalWavePower and passed to the boss warning when a boss
    /// wave appears.
    /// </summary>
    int m_FinalWavePower = 0;

    public List<BasicAI> PlayerAI_List { get { return m_PlayerAIList; } }
    public List<BasicAI> EnemyAI_List { get { return m_EnemyAIList; } }

    public BasicAI Support_AI { get { return m_SupportAI; } }
    public BasicAI Guardian_AI { get { return m_GuardianAI; } }

    /// <summary>
    /// Sums only units already sorted into the lists; e.g. HPs 120, 80 and 0 give AllPlayerHP 200.
    /// </summary>
    public int AllPlayerHP { get { return m_PlayerAIList.Sum(ai => ai.HP); } }
    public int AllPlayerMaxHP { get { return m_PlayerAIList.Sum(ai => ai.MaxHP); } }
    public int AllEnemyHP { get { return m_EnemyAIList.Sum(ai => ai.HP); } }
    public int AllEnemyMaxHP { get { return m_EnemyAIList.Sum(ai => ai.MaxHP); } }

    public bool IsPlayerReady { get { return m_IsPlayerReady; } }
    public bool IsEnemyReady { get { return m_IsEnemyReady; } }

    /// <summary>
    /// Five-second tween used as a cooldown so that death voices do not overlap.
    /// </summary>
    DG.Tweening.Sequence m_DeathVocieSequence;
    
    /// <summary>
    /// Besides collecting the GameObjects, calls ResetDelegate on every player unit as a side
    /// effect.
    /// </summary>
    public List<GameObject> GetPlayerAI() {
        List<GameObject> list = new List<GameObject>();
        for (int i = 0; i < m_PlayerAIList.Count; i++) {
            m_PlayerAIList[i].ResetDelegate();
            list.Add(m_PlayerAIList[i].gameObject);
        }
        return list;
    }

    /// <summary>
    /// Each unit's model loads asynchronously, and the shared count tracks finished loads. The last
    /// load to finish starts SortPartyPos(Player) and runs the action. With an empty array no load
    /// starts, so neither the sort nor the action ever runs.
    /// </summary>
    public void GenerateParty(CharacterStatManager.Data[] partyData, Transform parent, float startingX, UnityAction action = null) {
        // The stage type is cached here for the whole battle; the other spawners and the death and
        // loot handlers rely on it.
        m_StageType = (ENUM.StageType)(int)GameplayManager.Instance.StageData.type;
        int count = 0;

        for (int i = 0; i < partyData.Length; i++) {
            string id = partyData[i].id;
            string modelId = DataManager.Instance.GetCharacterData(id).model_id;
            BasicAI tempAI = PopulateAI(partyData[i], parent);
            // Writes the created unit back into the caller's array entry, so the caller can reach
            // it.
            partyData[i].ai = tempAI;

            tempAI.SetIsPlayer(true);
            tempAI.SetIsArena(false);

            tempAI.SetFavoriteLevel(partyData[i].favoriteLV);

            // Prologue stages skip the favourite-level bonus.
            if (m_StageType != ENUM.StageType.Prologue) {
                tempAI.SetOther(DataManager.Instance.OtherBonus(id, partyData[i].favoriteLV));
            }

            // MaxHP is computed from the unit's converted data, so every stat setter above must
            // run before this line. Otherwise the HP would be based on incomplete stats.
            float maxHP = CharacterStatManager.Instance.MaxHP(CharacterStatManager.Instance.ConvertToData(tempAI));
            tempAI.SetHP(Mathf.RoundToInt(maxHP));

            tempAI.SetMaxHP(Mathf.RoundToInt(maxHP));

            // id and tempAI are declared inside the loop, so each callback captures its own unit,
            // while count is shared by all the callbacks.
            tempAI.LoadSpine(modelId, () => {
                // Units enter the dictionary only once loaded, and the sort starts only after the
                // last load, so it sees the whole party.
                m_PlayerAIDict.Add(id, tempAI);
                tempAI.gameObject.SetActive(true);
                tempAI.Idle();
                tempAI.ChangeState(BasicAI.State.None);

                HPBar hp = HPBar.Add(tempAI);
                // The HP bar follows later HP changes through onHP and starts full.
                tempAI.onHP += hp.OnHP;
                hp.SetHP(tempAI.MaxHP, false);

                Status status = Status.Add(tempAI);
                status.Init(tempAI);

                count++;
                if (count >= partyData.Length) {
                    StartCoroutine(SortPartyPos(ENUM.PlayerType.Player, startingX));

                    if (action != null)
                        action();
                }
            });
        }
    }

    /// <summary>
    /// Builds one wave, parking each unit off-screen and inactive until SortPartyPos(Enemy) places
    /// it. The wave is stored under its number only after every model has loaded. An empty array
    /// stores nothing and never calls the action, and storing a wave number that is already present
    /// throws.
    /// </summary>
    public void GenerateEnemy(APIClass.Master_Data_Month.Enemy_Group_Data.Enemy_List[] party, int wave, Transform parent, float startingX, UnityAction action = null) {
        int count = 0;
        Dictionary<string, BasicAI> tempDict = new Dictionary<string, BasicAI>();
        for (int i = 0; i < party.Length; i++) {
            CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(party[i]);
            // The index suffix keeps repeated characters distinct; two copies of "c01" at indexes
            // 0 and 2 become "c01_0" and "c01_2".
            string id = data.id + "_" + i;
            string modelId = DataManager.Instance.GetCharacterData(data.id).model_id;
            BasicAI tempAI = PopulateAI(data, parent);

            tempAI.SetIsPlayer(false);
            // For enemies, SortPartyPos uses this Order, not the list index, as the formation
            // slot.
            tempAI.SetOrder((int)party[i].position);
            tempAI.SetType((int)party[i].type);

            tempAI.SetFavoriteLevel(data.favoriteLV);
            tempAI.SetAdjustment(data.adjustment);
            tempAI.SetOther(data.other);

            tempAI.SetIsArena(false);

            float maxHP = CharacterStatManager.Instance.MaxHP(CharacterStatManager.Instance.ConvertToData(tempAI));
            tempAI.SetHP(Mathf.RoundToInt(maxHP));

            tempAI.SetMaxHP(Mathf.RoundToInt(maxHP));

            // Bosses get the boss form of the HP bar, and SortPartyPos later checks Type to raise
            // the boss warning.
            bool isBoss = (int)party[i].type == (int)ENUM.CharType.Boss;

            tempAI.LoadSpine(modelId, () => {
                tempDict.Add(id, tempAI);
                // Parked far outside the view so that nothing shows before SortPartyPos places and
                // fades in the unit.
                tempAI.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-5000f, -5000f);

                HPBar hp = HPBar.Add(tempAI);
                tempAI.onHP += hp.OnHP;
                hp.SetHP(tempAI.MaxHP, isBoss);

                Status status = Status.Add(tempAI);
                status.Init(tempAI);

                count++;
                if (count >= party.Length) {
                    m_EnemyAIDict.Add(wave, tempDict);

                    if (action != null)
                        action();
                }
            });
        }
    }

    /// <summary>
    /// Same load-then-sort flow as GenerateParty, but units go to m_ArenaAIDict.
    /// SortPartyPos(Arena) puts them in m_EnemyAIList and lays them out facing the opposite
    /// direction to the party.
    /// </summary>
    public void GenerateArena(CharacterStatManager.Data[] arenaData, Transform parent, float startingX, UnityAction action = null) {
        int count = 0;
        for (int i = 0; i < arenaData.Length; i++) {
            string id = arenaData[i].id;
            string modelId = DataManager.Instance.GetCharacterData(id).model_id;
            BasicAI tempAI = PopulateAI(arenaData[i], parent);
            arenaData[i].ai = tempAI;

            tempAI.SetIsPlayer(false);

            tempAI.SetFavoriteLevel(arenaData[i].favoriteLV);
            tempAI.SetOther(arenaData[i].other);

            tempAI.SetIsArena(true);

            float maxHP = CharacterStatManager.Instance.MaxHP(CharacterStatManager.Instance.ConvertToData(tempAI));
            tempAI.SetHP(Mathf.RoundToInt(maxHP));

            tempAI.SetMaxHP(Mathf.RoundToInt(maxHP));

            tempAI.LoadSpine(modelId, () => {
                m_ArenaAIDict.Add(id, tempAI);
                tempAI.gameObject.SetActive(true);
                tempAI.Idle();

                HPBar hp = HPBar.Add(tempAI);
                tempAI.onHP += hp.OnHP;
                hp.SetHP(tempAI.MaxHP, false);

                Status status = Status.Add(tempAI);
                status.Init(tempAI);

                count++;
                if (count >= arenaData.Length) {
                    StartCoroutine(SortPartyPos(ENUM.PlayerType.Arena, startingX));

                    if (action != null)
                        action();
                }
            });
        }
    }

    /// <summary>
    /// The support unit is kept only in m_SupportAI, not in any list or dictionary. It is created
    /// fully transparent and parked off-screen, and it becomes visible only through CastSupport.
    /// </summary>
    public void GenerateSupport(APIClass.Support_Unit_Data data, Transform parent, UnityAction action = null) {
        CharacterStatManager.Data cData = CharacterStatManager.Instance.ConvertToData(data);
        string cId = cData.id;

        BasicAI tempAI = PopulateAI(cData, parent);
        m_SupportAI = tempAI;

        tempAI.SetIsPlayer(true);
        tempAI.SetAlpha(0f);

        tempAI.SetFavoriteLevel(cData.favoriteLV);
        tempAI.SetOther(data.addition_ability_info);

        float maxHP = CharacterStatManager.Instance.MaxHP(CharacterStatManager.Instance.ConvertToData(tempAI));
        tempAI.SetHP(Mathf.RoundToInt(maxHP));

        tempAI.SetMaxHP(Mathf.RoundToInt(maxHP));

        // The model is loaded by the model_id from character data, as in the other spawners.
        tempAI.LoadSpine(DataManager.Instance.GetCharacterData(cId).model_id, () => {
            tempAI.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(-5000f, -5000f);
            tempAI.gameObject.SetActive(true);
            tempAI.Idle();

            if (action != null)
                action();
        });
    }

    /// <summary>
    /// Builds a bare unit without PopulateAI: it has no model, no delegates, no skill registration
    /// and no speed subscription. It holds only the stat values set below and Type 999, and it is
    /// parked off-screen under the given parent.
    /// </summary>
    public void GenerateGuardianFakeAI(APIClass.Player_Guardian.Guardian_Data guardian, Transform parent, UnityAction action = null) {
        CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(guardian);
        
        GameObject gObj = new GameObject("FakeGuardian");
        gObj.transform.SetParent(parent);
        // Uses localPosition, unlike the anchoredPosition the other spawners use for parking.
        gObj.transform.localPosition = new Vector2(-5000f, -5000f);
        gObj.transform.localScale = new Vector3(1f, 1f, 1f);
        gObj.layer = LayerMask.NameToLayer("Battle");

        BasicAI tempAI = BasicAI.Add(gObj);

        tempAI.SetIsPlayer(true);

        tempAI.SetLevel(data.level);
        tempAI.SetStarLevel(data.starLV);
        tempAI.SetQualityLevel(data.qualityLV);
        tempAI.SetSkillLevel(data.skillLevel);
        tempAI.SetEquipInfo(data.equipInfo);

        tempAI.SetFavoriteLevel(data.favoriteLV);

        tempAI.SetType(999);

        m_GuardianAI = tempAI;

        if (action != null)
            action();
    }

    public bool HasAsset(string id) {
        return m_AssetDict.ContainsKey(id);
    }

    /// <summary>
    /// The first asset stored for an id wins; later calls with the same id are ignored.
    /// </summary>
    public void AddAsset(string id, SkeletonDataAsset asset) {
        if (!m_AssetDict.ContainsKey(id))
            m_AssetDict.Add(id, asset);
    }

    /// <summary>
    /// Returns null for an unknown id instead of throwing.
    /// </summary>
    public SkeletonDataAsset GetAsset(string id) {
        if (m_AssetDict.ContainsKey(id)) {
            return m_AssetDict[id];
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Starts cooldowns for every sorted player. Arena opponents are also started here, while wave
    /// enemies get their skill cooldown in SortPartyPos once their spawn effect ends.
    /// </summary>
    public void StartCD() {
        foreach (BasicAI ai in PlayerAI_List) {
            ai.StartCD();
            SkillManager.Instance.StartSkillCD(ai);
        }

        if (m_StageType == ENUM.StageType.Arena) {
            foreach (BasicAI ai in EnemyAI_List) {
                SkillManager.Instance.StartSkillCD(ai);
            }
        }
    }

    /// <summary>
    /// Covers both lists and the support unit; units not yet sorted into a list and the guardian
    /// are not paused.
    /// </summary>
    public void Pause(bool isPause) {
        foreach (BasicAI ai in PlayerAI_List) {
            ai.Pause(isPause);
        }

        foreach (BasicAI ai in EnemyAI_List) {
            ai.Pause(isPause);
        }

        if (m_SupportAI != null) {
            m_SupportAI.Pause(isPause);
        }
    }

    public int PlayerDeathCount() {
        int count = 0;
        foreach (BasicAI ai in PlayerAI_List) {
            if (ai.IsDead)
                count++;
        }

        return count;
    }

    /// <summary>
    /// Adds up the power of every unit in the given wave; e.g. powers 1200 and 900 give 2100. The
    /// wave must already be generated, otherwise the lookup throws.
    /// </summary>
    public void SetFinalWavePower(int wave) {
        int finalWave = 0;
        foreach (string id in m_EnemyAIDict[wave].Keys) {
            CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(m_EnemyAIDict[wave][id]);
            finalWave += CharacterStatManager.Instance.Power(data, true);
        }
        m_FinalWavePower = finalWave;
    }

    /// <summary>
    /// Creates a named child object on the Battle layer at the parent's origin and copies the stats
    /// onto it. The skill cost is computed only after the levels and equipment are set. Delegates
    /// are assigned with =, so they replace any earlier handlers. The speed subscription plus the
    /// immediate SetSpeed keeps units created mid-battle in step with the current time scale.
    /// </summary>
    BasicAI PopulateAI(CharacterStatManager.Data data, Transform parent) {
        GameObject gObj = new GameObject(data.id);
        gObj.name = data.id;
        gObj.transform.SetParent(parent);
        gObj.transform.localPosition = Vector3.zero;
        gObj.transform.localScale = new Vector3(1f, 1f, 1f);
        gObj.layer = LayerMask.NameToLayer("Battle");

        BasicAI tempAI = BasicAI.Add(gObj);
        tempAI.SetID(data.id);

        tempAI.SetLevel(data.level);
        tempAI.SetStarLevel(data.starLV);
        tempAI.SetQualityLevel(data.qualityLV);
        tempAI.SetSkillLevel(data.skillLevel);
        tempAI.SetEquipInfo(data.equipInfo);

        tempAI.SetCost(SkillManager.Instance.GetSkill2Cost(tempAI));

        SkillManager.Instance.RegisterSkill(tempAI);
        SkillManager.Instance.RegisterPassiveSkill(tempAI);

        tempAI.onStateChange = OnStateChange;
        tempAI.onAnimationComplete = OnAnimationComplete;
        tempAI.onDeath = OnDeath;
        tempAI.onEvent = OnEvent;

        GameplayManager.Instance.onSpeed += tempAI.OnSpeed;
        tempAI.SetSpeed(GameplayManager.Instance.TimeScale);

        return tempAI;
    }

    public void SetReady() {
        m_IsPlayerReady = true;
        m_IsEnemyReady = true;
    }

    public void SetPlayerReady() {
        m_IsPlayerReady = true;
    }

    /// <summary>
    /// Returns the living player with the largest x, that is the one furthest forward. It returns
    /// null when the list is empty or every player is dead.
    /// </summary>
    public BasicAI GetFrontAI() {
        BasicAI tempAI = null;
        float tempPosX = float.MinValue;
        foreach (BasicAI ai in m_PlayerAIList) {
            if (ai.Position.x > tempPosX && !ai.IsDead) {
                tempPosX = ai.Position.x;
                tempAI = ai;
            }
        }

        return tempAI;
    }

    /// <summary>
    /// Returns true for an empty party.
    /// </summary>
    public bool IsAllAlive() {
        foreach (BasicAI ai in m_PlayerAIList) {
            if (ai.IsDead)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Checks every wave still stored, including waves generated but not yet sorted; cleared waves
    /// were removed by EnemyCheck. With no waves stored it returns true.
    /// </summary>
    public bool IsAllEnemyDead() {
        foreach (int wave in m_EnemyAIDict.Keys) {
            foreach (string key in m_EnemyAIDict[wave].Keys) {
                if (!m_EnemyAIDict[wave][key].IsDead)
                    return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Requires GenerateSupport to have run first. The support is moved to the camera rect's
    /// position and drawn one sorting layer above every player. After the spawn effect it becomes
    /// visible and starts its skill-2 cast; the end of that animation despawns it in
    /// OnAnimationComplete.
    /// </summary>
    public void CastSupport() {
        m_SupportAI.Self_Rect.anchoredPosition = GameplayManager.Instance.GetCameraRect().anchoredPosition;
        m_SupportAI.SetSortingOrder(TargetManager.Instance.GetMaxSortingOrder(m_PlayerAIList.ToArray()) + 1);

        EffectManager.Instance.CastSpineEffect("battle_spawn_0", null, m_SupportAI, "start", string.Empty, 0, string.Empty, () => {
            m_SupportAI.SetAlpha(1f);
            GameplayManager.Instance.Casting(m_SupportAI);
            SkillManager.Instance.PreCastSkill2(m_SupportAI);
        });
    }

    /// <summary>
    /// Dictionary.Add throws if two players share an id.
    /// </summary>
    public Dictionary<string, bool> GetPlayerState() {
        Dictionary<string, bool> dict = new Dictionary<string, bool>();

        foreach (BasicAI ai in m_PlayerAIList) {
            dict.Add(ai.ID, !ai.IsDead);
        }

        return dict;
    }

    /// <summary>
    /// Lays out a group and sets each unit's formation slot. For Player and Arena, units are split
    /// into melee (range at most 1) and ranged, each side is ranked by MaxHP plus both defences,
    /// and slots are filled melee first. Enemies use their stored Order as the slot and fade in one
    /// by one, 0.25 s apart. Players and arena units are placed without any yield, so that part
    /// finishes inside the StartCoroutine call.
    /// </summary>
    public IEnumerator SortPartyPos(ENUM.PlayerType type, float startingX, UnityAction action = null) {
        // While this is false, AIFunction skips targeting and just moves units forward, so players
        // advance while a wave spawns.
        if (type == ENUM.PlayerType.Enemy)
            m_IsEnemyReady = false;

        Dictionary<string, float> meleeDict = new Dictionary<string, float>();
        Dictionary<string, float> rangeDict = new Dictionary<string, float>();

        int count = 0;
        // For Enemy this dictionary is never read; enemies are looked up in the current wave.
        Dictionary<string, BasicAI> tempDict = type == ENUM.PlayerType.Player ? m_PlayerAIDict : m_ArenaAIDict;

        if (type == ENUM.PlayerType.Arena || type == ENUM.PlayerType.Player) {
            foreach (string id in tempDict.Keys) {
                CharacterStatManager.Data data = CharacterStatManager.Instance.ConvertToData(tempDict[id]);

                float totalHP = CharacterStatManager.Instance.MaxHP(data) + CharacterStatManager.Instance.StatValue(data, ENUM.StatType.p_def) + CharacterStatManager.Instance.StatValue(data, ENUM.StatType.m_def);

                if (DataManager.Instance.GetCharacterRange(id) <= 1) {
                    meleeDict.Add(id, totalHP);
                }
                else {
                    rangeDict.Add(id, totalHP);
                }
            }

            // OrderByDescending is stable, so equal bulk keeps the earlier order; each loop step
            // then takes and removes the first remaining entry.
            meleeDict = meleeDict.OrderByDescending(pair => pair.Value).ToDictionary(pair => pair.Key, pair => pair.Value);
            rangeDict = rangeDict.OrderByDescending(pair => pair.Value).ToDictionary(pair => pair.Key, pair => pair.Value);

            count = meleeDict.Count + rangeDict.Count;
        }

        if (type == ENUM.PlayerType.Enemy) {
            m_EnemyAIList.Clear();
            // Uses the current wave from GameplayManager, which must already be generated.
            count = m_EnemyAIDict[GameplayManager.Instance.Wave].Count;
        }

        int targetCount = 0;
        // Arena units land in m_EnemyAIList, so for Arena the player list is the opposing side.
        List<BasicAI> targetList = type == ENUM.PlayerType.Player ? m_PlayerAIList : m_EnemyAIList;
        List<BasicAI> enemyList = type == ENUM.PlayerType.Player ? m_EnemyAIList : m_PlayerAIList;

        for (int i = 0; i < count; i++) {
            string id = string.Empty;

            if (type == ENUM.PlayerType.Arena || type == ENUM.PlayerType.Player) {
                if (meleeDict.Count > 0) {
                    id = meleeDict.ElementAt(0).Key;
                    targetList.Add(tempDict[id]);
                    meleeDict.Remove(id);
                }
                else if (rangeDict.Count > 0) {
                    id = rangeDict.ElementAt(0).Key;
                    targetList.Add(tempDict[id]);
                    rangeDict.Remove(id);
                }
            }
            else if (type == ENUM.PlayerType.Enemy) {
                id = m_EnemyAIDict[GameplayManager.Instance.Wave].ElementAt(i).Key;
                m_EnemyAIList.Add(m_EnemyAIDict[GameplayManager.Instance.Wave].ElementAt(i).Value);
            }

            RectTransform aiRect = (type == ENUM.PlayerType.Player || type == ENUM.PlayerType.Arena) ? tempDict[id].gameObject.GetComponent<RectTransform>() : m_EnemyAIDict[GameplayManager.Instance.Wave][id].gameObject.GetComponent<RectTransform>();
            // Players extend leftward from startingX, and arena and enemy units extend rightward.
            int direction = (type == ENUM.PlayerType.Player) ? -1 : 1;
            int index = (type == ENUM.PlayerType.Player || type == ENUM.PlayerType.Arena) ? i : m_EnemyAIDict[GameplayManager.Instance.Wave][id].Order;
            // Worked case: a player in slot 2 with startingX -100 gets x = -100 + 150 * 2 * -1 =
            // -400, then y -125 and offset 75 from the tables below, and Order 3.
            Vector2 targetPos = new Vector2(startingX + (GROUP_GAP * index * direction), 0f);

            float tempY = 0f;

            // Only slots 0 to 4 have a height; any higher slot stays at y 0 with offset 0.
            switch (index) {
                case 0: {
                    tempY = 0f;
                    break;
                }
                case 1: {
                    tempY = -250f;
                    break;
                }
                case 2: {
                    tempY = -125f;
                    break;
                }
                case 3: {
                    tempY = -62.5f;
                    break;
                }
                case 4: {
                    tempY = -187.5f;
                    break;
                }
            }

            targetPos.y = tempY;

            float offset = 0f;

            switch (index) {
                case 1: {
                    offset = GROUP_GAP;
                    break;
                }
                case 2: {
                    offset = 75f;
                    break;
                }
                case 3: {
                    offset = 225f;
                    break;
                }
                case 4: {
                    offset = 300f;
                    break;
                }
            }

            if (type == ENUM.PlayerType.Player || type == ENUM.PlayerType.Arena) {
                tempDict[id].SetOffsetX(offset);
                tempDict[id].SetOffsetY(targetPos);
                // Player and arena Orders are 1-based, while enemies keep the Order set at
                // generation.
                tempDict[id].SetOrder(index + 1);
                aiRect.anchoredPosition = targetPos;
            }
            else if (type == ENUM.PlayerType.Enemy) {
                m_EnemyAIDict[GameplayManager.Instance.Wave][id].gameObject.SetActive(true);
                m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetOffsetX(offset);
                m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetOffsetY(targetPos);
                // Enemies start transparent and only become visible in the spawn effect's
                // callback.
                m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetAlpha(0f);
                aiRect.anchoredPosition = targetPos;

                m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetSortingOrder();

                EffectManager.Instance.CastSpineEffect("battle_spawn_0", null, m_EnemyAIDict[GameplayManager.Instance.Wave][id], "start", string.Empty, 0, string.Empty, () => {
                    m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetAlpha(1f);
                    m_EnemyAIDict[GameplayManager.Instance.Wave][id].SetIsSpanwReady();
                    SkillManager.Instance.StartSkillCD(m_EnemyAIDict[GameplayManager.Instance.Wave][id]);

                    // The caller's action runs on the first finished spawn only, because it is set
                    // to null after one use.
                    if (action != null) {
                        action();
                        action = null;
                    }

                    targetCount++;
                    // After the last spawn effect, each boss in the wave raises a warning with the
                    // wave power and flags a boss wave. Only then are enemies marked ready.
                    if (targetCount >= count) {
                        foreach (string key in m_EnemyAIDict[GameplayManager.Instance.Wave].Keys) {
                            if (m_EnemyAIDict[GameplayManager.Instance.Wave][key].Type == (int)ENUM.CharType.Boss) {
                                Gameplay_Main gameplay_main = PanelManager.Instance.GetPanelScript<Gameplay_Main>(ENUM.GamePanelType.Gameplay, ENUM.PanelType.Main);
                                gameplay_main.Warning(m_EnemyAIDict[GameplayManager.Instance.Wave][key].ID, m_FinalWavePower);
                                GameplayManager.Instance.SetIsBossWave(true);
                            }
                        }
                        m_IsEnemyReady = true;
                    }
                });

                yield return new WaitForSeconds(0.25f);
            }
        }

        // Entry passives run for the placed side and battle debuffs for the opposing side; for
        // enemies this happens once every spawn has been scheduled.
        foreach (BasicAI ai in targetList) {
            SkillManager.Instance.CheckEntryPassiveSkill(ai);
        }

        foreach (BasicAI ai in enemyList) {
            SkillManager.Instance.CheckBattleDebuffSkill(ai);
        }
    }    

    /// <summary>
    /// Maps a slot to a fixed offset pair; slot 1 uses CLAMP_Y_BOT (-290) and unknown slots give
    /// zero.
    /// </summary>
    Vector2 GetOffsetY(int index) {
        switch (index) {
            default: {
                    return Vector2.zero;
                }

            case 0: {
                    return new Vector2(50f, -190f);
                }
            case 1: {
                    return new Vector2(-50f, CLAMP_Y_BOT);
                }
            case 2: {
                    return new Vector2(0f, -240f);
                }
            case 3: {
                    return new Vector2(25f, -215f);
                }
            case 4: {
                    return new Vector2(-25f, -265f);
                }
        }
    }    

    /// <summary>
    /// Walks the list and, for each position, compacts the matching 1-based slot through
    /// SetAIOrder.
    /// </summary>
    void CheckPos(BasicAI fromAI, List<BasicAI> targetList) {
        for (int i = 0; i < targetList.Count; i++) {
            SetAIOrder(i + 1, targetList[i], targetList);
        }
    }

    /// <summary>
    /// When the unit checked for this slot holds it and is dead, that unit is moved to slot 10 and
    /// the first living unit with a higher Order takes the slot. E.g. with Orders 1, 2, 3 and the
    /// first unit dead, it becomes 10 and the unit holding 2 becomes 1.
    /// </summary>
    void SetAIOrder(int order, BasicAI ai, List<BasicAI> targetList) {
        if (ai.Order == order && ai.IsDead) {
            ai.SetOrder(10);
            BasicAI tempAI = GetAIAliveOrder(targetList, order);
            if (tempAI != null) {
                tempAI.SetOrder(order);
            }
        }
    }

    /// <summary>
    /// Returns the first match in list order, not the one with the lowest Order.
    /// </summary>
    BasicAI GetAIAliveOrder(List<BasicAI> targetList, int order) {
        foreach (BasicAI ai in targetList) {
            if (!ai.IsDead) {
                if (ai.Order > order) {
                    return ai;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Runs every frame: it refreshes the draw order of ready units, and for players it also
    /// compacts formation slots after deaths.
    /// </summary>
    void CheckSortingOrder() {
        foreach (BasicAI ai in m_PlayerAIList) {
            if (ai.IsReady) {
                ai.SetSortingOrder();
                CheckPos(ai, m_PlayerAIList);
            }
        }

        foreach (BasicAI ai in m_EnemyAIList) {
            if (ai.IsReady) {
                ai.SetSortingOrder();
            }
        }
    }

    BasicAI GetAIFromOrder(int order, List<BasicAI> targetList) {
        foreach (BasicAI ai in targetList) {
            if (ai.Order == order) {
                return ai;
            }
        }

        return null;
    }

    /// <summary>
    /// On entering Idle, a unit without a living first target searches again. The first effect of
    /// its attack skill drives TargetManager's choice, and a result is accepted only if its first
    /// entry is alive; if none is found the unit stays searching. A living target makes it attack
    /// instead. Nothing happens once the game state is End.
    /// </summary>
    void OnStateChange(BasicAI ai, BasicAI.State state) {
        ElneRo.Utility.DebugLog($"OnStateChange : {ai.ID} + {state}");
        switch (state) {
            case BasicAI.State.Idle: {
                    if (GameplayManager.Instance.GameState != GameplayManager.State.End) {
                        if (ai.TargetAIs == null || (ai.TargetAIs.Length > 0 && ai.TargetAIs[0].IsDead)) {
                            ai.SetIsSearching(true);

                            APIClass.Master_Data_Char.Char_Skill_Data.Skill_List skillList = SkillManager.Instance.GetCharAttackSkill(ai.ID);
                            APIClass.Master_Data_Char.Skill_Data skillData = SkillManager.Instance.GetSkillData(skillList.skill_id);

                            if (skillData.skill_effect_id != null && skillData.skill_effect_id.Length > 0) {
                                APIClass.Master_Data_Char.Effect_Data effect_1_Data = SkillManager.Instance.GetAttackEffect(skillData.skill_effect_id[0]);

                                BasicAI[] tempAI = TargetManager.Instance.GetTarget(ai, effect_1_Data);
                                if (tempAI != null && tempAI.Length > 0 && !tempAI[0].IsDead) {
                                    ai.SetTargetAI(tempAI);
                                }
                            }
                        }
                        else {
                            ai.StartAttack();
                        }
                    }

                    break;
                }
            case BasicAI.State.Skill_1: {
                    break;
                }
        }
    }

    /// <summary>
    /// Attack, skill_1, skill_3 and hurt return the unit to idle unless it is in skill 2. The end
    /// of a skill_2 or skill_6 animation ends the cast, and other animation names are ignored.
    /// </summary>
    void OnAnimationComplete(BasicAI ai, string animationName) {
        ElneRo.Utility.DebugLog($"OnAnimationComplete : {ai.ID} + {animationName}");

        switch (animationName) {
            case "attack": {
                    ResetAIState(ai);
                    break;
                }
            case "skill_1": {
                    ResetAIState(ai);
                    break;
                }
            case "skill_6":
            case "skill_2": {
                    // GameplayManager casting is ended only for casts it tracks: players, and
                    // every unit in Arena and Prologue.
                    if (ai.IsPlayer || m_StageType == ENUM.StageType.Arena || m_StageType == ENUM.StageType.Prologue) {
                        GameplayManager.Instance.FinishCasting(ai);
                    }

                    // The support unit leaves after its one cast, while other units clear their
                    // skill-2 and casting flags and go idle.
                    if (ai == m_SupportAI) {
                        StartCoroutine(DespawnSupport());
                    }
                    else {
                        ai.SetSkill_2();
                        ai.SetIsCasting(false);
                        ai.Idle();
                    }

                    break;
                }
            case "skill_3": {
                    ResetAIState(ai);
                    break;
                }
            case "hurt": {
                    ResetAIState(ai);
                    break;
                }
        }
    }

    /// <summary>
    /// Waits one frame before the death effect; m_SupportAI stays set until that effect's callback
    /// clears it.
    /// </summary>
    IEnumerator DespawnSupport() {
        yield return null;
        EffectManager.Instance.CastSpineEffect("battle_death_0", null, m_SupportAI, "start", string.Empty, 0, string.Empty, () => {
            m_SupportAI.Death();
            m_SupportAI = null;
        });

        yield break;
    }

    void ResetAIState(BasicAI ai) {
        if (!ai.IsSkill_2)
            ai.Idle();
    }

    /// <summary>
    /// C# matches the named cases first whatever their position, so default handles any other event
    /// name as a skill effect key.
    /// </summary>
    void OnEvent(BasicAI ai, string eventName) {
        ElneRo.Utility.DebugLog($"OnEvent : {ai.ID} + {eventName}");
        switch (eventName) {
            default: {
                    SkillManager.Instance.CheckEffect(ai, eventName);
                    break;
                }
            case "hit": {
                    SkillManager.Instance.CheckOnHitEffect(ai);
                    break;
                }

            // The voice and mask reset apply only where the cast is shown: player units, Arena
            // stages, and Prologue except for the support unit.
            case "finish_casting": {
                    if (ai.IsPlayer || m_StageType == ENUM.StageType.Arena || (m_StageType == ENUM.StageType.Prologue && ai != m_SupportAI)) {
                        string sound = DataManager.Instance.GetCharacterData(ai.ID).battle_voice_2;
                        if (ElneRo.Utility.StringCheck(sound)) {
                            AudioManager.Instance.PlayVoice(sound);
                        }
                        GameplayManager.Instance.SetMask(false);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// A unit that dies mid-cast has its cast ended first so that GameplayManager is not left
    /// casting. Its conditions are removed, and after the death effect the unit drops loot (enemies
    /// only, outside Arena and Prologue), dies, voices and triggers its side's passives. It then
    /// runs the wave or party end check.
    /// </summary>
    void OnDeath(BasicAI ai) {
        if (ai.IsPlayer || m_StageType == ENUM.StageType.Arena || m_StageType == ENUM.StageType.Prologue) {
            if (ai.IsCasting) {
                GameplayManager.Instance.FinishCasting(ai);
                ai.SetSkill_2();
                ai.SetIsCasting(false);
            }
        }

        ConditionManager.Instance.RemoveAI(ai);

        EffectManager.Instance.CastSpineEffect("battle_death_0", null, ai, "start", string.Empty, 0, string.Empty, () => {
            if (m_StageType != ENUM.StageType.Arena && !ai.IsPlayer && m_StageType != ENUM.StageType.Prologue) {
                // Unity reports destroyed objects as null, so these checks cover a unit destroyed
                // before the effect finished.
                if (ai != null && ai.GetComponent<RectTransform>() != null) {
                    LootCheck(ai.Position);
                }
            }

            if (ai != null) {
                ai.Death();

                if (m_StageType != ENUM.StageType.Prologue) {
                    PlayDeathVoice(ai.ID);
                }

                PassiveCheck(ai);

                if (!ai.IsPlayer) {
                    EnemyCheck();
                }
                else {
                    PlayerCheck();
                }
            }
            else {
                if (m_StageType == ENUM.StageType.Prologue) {
                    PlayerCheck();
                }
            }
        });

        // Schedules a fallback end check five seconds after each death, in case the normal checks
        // never ran.
        try {
            StopCoroutine(EndCheckForce());
            StartCoroutine(EndCheckForce());
        }
        catch {
            ElneRo.Utility.DebugLog("End Game Check Error : AIManager OnDeath");
        }
    }

    /// <summary>
    /// If the battle is still in Start after five seconds, the checks are rerun: the enemy check
    /// only on the final wave, the player check always. Any exception is logged and swallowed.
    /// </summary>
    IEnumerator EndCheckForce() {
        yield return new WaitForSeconds(5f);

        try {
            if (GameplayManager.Instance.GameState == GameplayManager.State.Start) {
                if (GameplayManager.Instance.IsFinalWave) {
                    EnemyCheck();
                }

                PlayerCheck();
            }
        }
        catch {
            ElneRo.Utility.DebugLog("End Game Check Error");
        }
    }

    /// <summary>
    /// The first death voice starts a five-second sequence, and further voices are dropped while it
    /// plays rather than queued. With deaths at 0, 2 and 6 seconds, voices play at 0 and 6.
    /// </summary>
    void PlayDeathVoice(string id) {
        string voiceKey = DataManager.Instance.GetCharacterData(id).battle_voice_3;
        if (Utility.StringCheck(voiceKey)) {
            bool canPlayVoice = m_DeathVocieSequence == null || (m_DeathVocieSequence != null && !m_DeathVocieSequence.IsPlaying());
            if (canPlayVoice) {
                AudioManager.Instance.PlayVoice(voiceKey);

                m_DeathVocieSequence = DG.Tweening.DOTween.Sequence();
                m_DeathVocieSequence.AppendInterval(5f).AppendCallback(() => {
                    m_DeathVocieSequence.Kill();
                });
            }
        }
    }

    /// <summary>
    /// Before the last wave, each enemy death rolls loot. In the last wave, loot is rolled with the
    /// flag set only once AliveCount reports no living unit.
    /// </summary>
    void LootCheck(Vector2 targetPos) {
        int wave = GameplayManager.Instance.Wave;
        int maxWave = GameplayManager.Instance.MaxWave;

        switch (m_StageType) {
            case ENUM.StageType.Prologue:
            case ENUM.StageType.Arena: {
                    break;
                }
            default: {
                    if (wave < maxWave) {
                        LootManager.Instance.CheckLoot(targetPos);
                    }
                    else if (AliveCount() <= 0) {
                        LootManager.Instance.CheckLoot(targetPos, true);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Re-evaluates four kinds of passive skill for every unit on the dead unit's side.
    /// </summary>
    void PassiveCheck(BasicAI targetAI) {
        List<BasicAI> targetList = targetAI.IsPlayer ? AIManager.Instance.PlayerAI_List : AIManager.Instance.EnemyAI_List;

        foreach (BasicAI ai in targetList) {
            SkillManager.Instance.CheckPassiveSkill(ai, SkillManager.SkillCastType.Contains_1);
            SkillManager.Instance.CheckPassiveSkill(ai, SkillManager.SkillCastType.Contains_2);
            SkillManager.Instance.CheckPassiveSkill(ai, SkillManager.SkillCastType.Contains_3);
            SkillManager.Instance.CheckPassiveSkill(ai, SkillManager.SkillCastType.Contains_4);
        }
    }

    /// <summary>
    /// Counts living units of the last wave only; it is 0 if that wave is not stored.
    /// </summary>
    int AliveCount() {
        int count = 0;

        int wave = GameplayManager.Instance.MaxWave;

        if (m_EnemyAIDict.ContainsKey(wave)) {
            foreach (string id in m_EnemyAIDict[wave].Keys) {
                if (!m_EnemyAIDict[wave][id].IsDead) {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Outside Arena, any living unit in the current wave ends the check, so a win is never
    /// declared while that wave still has survivors. A cleared wave is destroyed and removed before
    /// the next one is requested, and a final wave with no enemies listed ends in victory. In
    /// Arena, all opponents dead, or an empty list, means victory.
    /// </summary>
    void EnemyCheck() {
        switch (m_StageType) {
            default: {
                    if (m_EnemyAIDict.ContainsKey(GameplayManager.Instance.Wave)) {
                        foreach (string key in m_EnemyAIDict[GameplayManager.Instance.Wave].Keys) {
                            if (!m_EnemyAIDict[GameplayManager.Instance.Wave][key].IsDead) {
                                return;
                            }
                        }

                        foreach (string key in m_EnemyAIDict[GameplayManager.Instance.Wave].Keys) {
                            m_EnemyAIDict[GameplayManager.Instance.Wave][key].Destroy();
                        }

                        m_EnemyAIDict.Remove(GameplayManager.Instance.Wave);
                        m_EnemyAIList.Clear();

                        GameplayManager.Instance.SetNextWave();
                    }

                    if (GameplayManager.Instance.IsFinalWave && m_EnemyAIList.Count <= 0) {
                        GameplayManager.Instance.EndGame(true);
                    }

                    break;
                }
            case ENUM.StageType.Arena: {
                    foreach (BasicAI ai in EnemyAI_List) {
                        if (!ai.IsDead) {
                            return;
                        }
                    }

                    GameplayManager.Instance.EndGame(true);
                    break;
                }
        }
    }

    /// <summary>
    /// Defeat when no player is alive; an empty party also counts.
    /// </summary>
    void PlayerCheck() {
        foreach (BasicAI ai in PlayerAI_List) {
            if (!ai.IsDead)
                return;
        }

        GameplayManager.Instance.EndGame(false);
    }

    /// <summary>
    /// Drives one side per call; player units target the enemy list and arena units target the
    /// player list. Dead units, units in skill 2 and every unit during any global cast are skipped.
    /// A repelled unit stops the whole loop for this frame, not just itself.
    /// </summary>
    void AIFunction(Dictionary<string, BasicAI> targetDict) {
        List<BasicAI> targetList = targetDict == m_PlayerAIDict ? m_EnemyAIList : m_PlayerAIList;

        foreach (string key in targetDict.Keys) {
            if (targetDict[key] != null && !targetDict[key].IsDead && !GameplayManager.Instance.IsCasting && !targetDict[key].IsSkill_2) {
                if (targetDict[key].IsRepel) {
                    return;
                }

                if (targetDict[key].HP <= 0) {
                    if (!targetDict[key].IsDead || targetDict[key].gameObject.activeSelf) {
                        targetDict[key].Stop();
                        targetDict[key].CheckDeath();
                        continue;
                    }
                }

                // Targeting needs a started game, opponents on the field (or the End state) and a
                // ready enemy side. Otherwise the unit walks forward.
                if (GameplayManager.Instance.GameState != default(GameplayManager.State) && (targetList.Count > 0 || GameplayManager.Instance.GameState == GameplayManager.State.End) && m_IsEnemyReady) {
                    // A missing target sends the unit to Idle, where OnStateChange searches; a
                    // dead target is cleared first.
                    if (targetDict[key].TargetAIs == null || (targetDict[key].TargetAIs != null && targetDict[key].TargetAIs.Length > 0 && targetDict[key].TargetAIs[0].IsDead && !targetDict[key].IsCasting)) {
                        if (targetDict[key].TargetAIs == null) {
                            targetDict[key].ChangeState(BasicAI.State.Idle);
                        }
                        else {
                            targetDict[key].SetTargetAI(null);
                            targetDict[key].Idle();
                        }
                    }
                    else if (targetDict[key].IsSearching && !StatusManager.Instance.HasDisableStatus(targetDict[key]) && !targetDict[key].IsCasting) {
                        if (targetDict[key].TargetAIs != null && targetDict[key].TargetAIs.Length > 0 && !targetDict[key].TargetAIs[0].IsDead) {
                            targetDict[key].MoveToward(targetDict[key].TargetAIs[0].Position);
                        }
                    }
                    else if (targetDict[key].TargetAIs != null && targetDict[key].TargetAIs.Length > 0 && !targetDict[key].TargetAIs[0].IsDead && !StatusManager.Instance.HasDisableStatus(targetDict[key]) && !targetDict[key].IsCasting) {
                        targetDict[key].CheckTargetDistance();
                    }
                }
                else {
                    targetDict[key].MoveForward();
                }
            }
        }
    }

    /// <summary>
    /// Runs only in the Start state and outside Arena, since arena opponents are driven by
    /// AIFunction. One enemy still spawning or repelled stops the loop for the frame, so no enemy
    /// acts before every spawn effect has finished.
    /// </summary>
    void EnemyAIFuction() {
        if (GameplayManager.Instance.GameState == GameplayManager.State.Start && m_StageType != ENUM.StageType.Arena) {
            foreach (BasicAI ai in m_EnemyAIList) {
                if (!ai.IsSpawnReady) {
                    return;
                }

                if (ai.IsRepel) {
                    return;
                }

                // A unit at 0 HP that is not yet dead is stopped and checked for death instead of
                // acting.
                if (ai.HP <= 0 && !ai.IsDead) {
                    ai.Stop();
                    ai.CheckDeath();
                }
                else if (ai != null && !ai.IsDead && !GameplayManager.Instance.IsCasting) {
                    if (ai.TargetAIs == null || (ai.TargetAIs != null && ai.TargetAIs.Length > 0 && ai.TargetAIs[0].IsDead)) {
                        if (ai.TargetAIs == null) {
                            ai.ChangeState(BasicAI.State.Idle);
                        }
                        else {
                            ai.SetTargetAI(null);
                            ai.Idle();
                        }
                    }
                    else if (ai.IsSearching && !StatusManager.Instance.HasDisableStatus(ai)) {
                        if (ai.TargetAIs != null && ai.TargetAIs.Length > 0 && !ai.TargetAIs[0].IsDead) {
                            ai.MoveToward(ai.TargetAIs[0].Position);
                        }
                    }
                    else if (ai.TargetAIs != null && ai.TargetAIs.Length > 0 && !ai.TargetAIs[0].IsDead && !StatusManager.Instance.HasDisableStatus(ai)) {
                        ai.CheckTargetDistance();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sorting and slot compaction run first, then the player and arena sides once players are
    /// ready, then the enemy wave.
    /// </summary>
    void Update() {
        if (GameplayManager.Instance.GameState != GameplayManager.State.End) {
            CheckSortingOrder();
        }

        if (m_IsPlayerReady) {
            AIFunction(m_PlayerAIDict);
            AIFunction(m_ArenaAIDict);
        }

        EnemyAIFuction();
    }
}
