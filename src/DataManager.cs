/*
 * DataManager is a persistent singleton that wraps the cached master data and player data held by
 * GameAPI with lookup helpers and derived game calculations. Most methods fetch a GameAPI table
 * and index it by a string key on every call. A few members keep state here: the last stage, arena
 * enemy, banner and shop records, the per-unit soul and soul-weapon slot arrays cached on first
 * read, the guardian stat totals and intimacy grade thresholds built lazily, and the fake fate
 * flags. The guardian, fate, soul, soul-weapon, relationship and practice bonus helpers all feed
 * OtherBonus, which sums them per stat type. The SetFake methods write straight into GameAPI's
 * player objects, so later reads through GameAPI see the changed values.
 */
using UnityEngine;
using System.Collections.Generic;
using ElneRo;
using ENUM;
using System.Linq;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class DataManager : MonoBehaviourSingleton<DataManager>
{

    /// <summary>
    /// Plain data holder for an arena opponent. It is stored by SetLastArenaEnemy and read back by
    /// GetLastAreanEnemy. A new instance starts with power 0 and an empty Nickname object; the
    /// string fields start as null and the other ints as 0.
    /// </summary>
    public class EnemyInfo
    {
        public int power = 0;
        public string rank;
        public APIClass.Nickname nickname = new APIClass.Nickname();
        public string char_id;
        public int char_lv;
        public int char_quality_lv;
        public int char_star_lv;

    }
    /// <summary>
    /// Integer comparer that gives ascending order. For 3 and 7 it returns a negative value, for 7
    /// and 3 a positive one, and for equal values 0, which is the same as x.CompareTo(y).
    /// </summary>
    public class Unit_DataComp : IComparer<int>
    {
        public Unit_DataComp()
        {
        }

        public int Compare(int x, int y)
        {
            if ((x.CompareTo(y))!=0)
            {
                return x.CompareTo(y);
            }else
            {
                return 0;
            }
        }
    }
    #region Custom variables
    /// <summary>
    /// Maps the five base stat types (HP, P_Attack, M_Attack, P_Def, M_Def) to the field-name
    /// prefixes used in master records. It is null until OnAwake fills it. A lookup with any other
    /// key throws KeyNotFoundException, which is why callers pass types through CheckStatType first
    /// so that Attack resolves to P_Attack or M_Attack.
    /// </summary>
    private Dictionary<CharacterStatType, string> statDict;

    private readonly string HP = "hp";
    private readonly string P_ATK = "p_atk";
    private readonly string M_ATK = "m_atk";
    private readonly string P_DEF = "p_def";
    private readonly string M_DEF = "m_def";
    /// <summary>
    /// The suffixes are appended to a prefix to build field names read by name: "p_atk" + GROW
    /// gives "p_atk_grow", and + GROW + STAR gives "p_atk_grow_star".
    /// </summary>
    private readonly string GROW = "_grow";
    private readonly string STAR = "_star";

    /// <summary>
    /// Starts true. SetFirstIn is the only code here that changes it, and it only sets it to false.
    /// </summary>
    private bool m_FirstIn = true;

    private string m_NowLoginServerId = string.Empty;

    private string m_CurrentStageID;
    private string lastEventStageType;
    /// <summary>
    /// fakeSoulID and fakeid are counters appended to an item id to build a unique dictionary key
    /// for each fake soul or soul-weapon entry. Both start at 0 and only increase, so the keys are
    /// "itemId_0", "itemId_1", and so on.
    /// </summary>
    private int fakeSoulID;
    private int fakeid;
    #region StageV2

    /// <summary>
    /// Filled by the success path of Player_Shop_Info and keyed by the shop type parsed from the
    /// response key. Entries for shop types missing from a later response are kept from earlier
    /// calls.
    /// </summary>
    private Dictionary<SHOP_STORE_TYPE, APIClass.Player_Shop_Info.Shop_Type> playerShopInfosDic = new Dictionary<SHOP_STORE_TYPE, APIClass.Player_Shop_Info.Shop_Type>();

    /// <summary>
    /// Null until SetLastEnteredStageInfo is called.
    /// </summary>
    CLASS.StageInfo lastEnteredStageInfo;
    APIClass.System_Get_Banner bigBannerData;

    int m_CaveFloor;

    /// <summary>
    /// Rebuilt by CheckSaveBigBannerId. On some paths it is assigned the caller's list by
    /// reference, not a copy.
    /// </summary>
    List<string> todayNeedToShowbigBannerIdList = new List<string>();

    /// <summary>
    /// Maps guardian key to stat type to the bonus accumulated over that guardian's levels.
    /// SetGuardianStat replaces the whole object. The getters rebuild it when it is empty.
    /// </summary>
    private Dictionary<string, Dictionary<StatType, float>> m_GuardianStatDict = new Dictionary<string, Dictionary<StatType, float>>();
    /// <summary>
    /// Maps intimacy grade to the highest intimacy level in that grade.
    /// CalculateRelationGradeOfMaxLevel fills it once, when it is empty. Both the relationship stat
    /// and the favorite exp calculations depend on it.
    /// </summary>
    public Dictionary<int , int > RelationshipGradeOfMaxLevel_Dic = new Dictionary<int , int>();

    /// <summary>
    /// Cached star totals by area id. When an entry exists, GetBoxOpenType uses it instead of
    /// recounting stars for a normal area.
    /// </summary>
    public Dictionary<string, int> oldAreaStarDic = new Dictionary<string, int>();

    public bool firstInLobby = true;
    public bool shouldGetTravelShopDataInGameLobby = false;
    public bool showTravelShopHint = false;
    /// <summary>
    /// Set to 0 at the start of every Player_Shop_Info request. On success it becomes a timestamp
    /// only when the travel shop countdown is positive.
    /// </summary>
    public ulong travelShopCloseTime = 0;
    #endregion
    #region PvPInfo
    public CLASS.ItemInfo[] commonObtainItemInfoArray;

    /// <summary>
    /// Per-unit six-slot arrays, indexed by slot number minus 1. Once a unit has an entry,
    /// GetUnitSoulData and GetUnitSoulWeaponData return it without rereading GameAPI's lists. Only
    /// SetUnitSoulData and SetUnitSoulWeaponData change the slots seen through them.
    /// </summary>
    private Dictionary<int, APIClass.Player_Get_Soul_List.Soul_Data[]> m_UnitSoulDataDic = new Dictionary<int, APIClass.Player_Get_Soul_List.Soul_Data[]>();
    private Dictionary<int, APIClass.Player_Get_Lng_List.Lng_Data[]> m_UnitSoulWeaponDataDic = new Dictionary<int, APIClass.Player_Get_Lng_List.Lng_Data[]>();

    /// <summary>
    /// Maps unit id to open flags, one per position in that unit's fate list. Written by
    /// SetFakeFate and read by GetFakeUnitFateValue.
    /// </summary>
    private Dictionary<string, bool[]> FateFakeOpenDic = new Dictionary<string, bool[]>();

    #endregion
    #endregion
    #region Getter & Setter

    /// <summary>
    /// Returns the live dictionary, not a copy. SetGuardianStat swaps in a new instance, so a
    /// reference held from an earlier read does not see later rebuilds.
    /// </summary>
    public Dictionary<string, Dictionary<StatType, float>> GuardianStatDict
    {
        get { return m_GuardianStatDict; }
    }

    public string CurrentStageID
    {
        get
        {
            return m_CurrentStageID;
        }
    }

    public int CaveFloor
    {
        get
        {
            return m_CaveFloor;
        }

    }

    public void SetCaveFloor(int floor)
    {
        m_CaveFloor = floor;
    }

    public string LastEventStageType
    {
        get
        {
            return lastEventStageType;
        }

        set
        {
            lastEventStageType = value;
        }
    }

    public string NowLoginServerId
    {
        get
        {
            return m_NowLoginServerId;
        }

        set
        {
            m_NowLoginServerId = value;
        }
    }

    /// <summary>
    /// 是否第一次进入
    /// </summary>
    public bool FirstIn
    {
        get
        {
            return m_FirstIn;
        }
    }

    public void SetFirstIn()
    {
        m_FirstIn = false;
    }

    public void SetStageID(string id)
    {
        m_CurrentStageID = id;
    }
    #endregion
    public DataManager() { }
    /// <summary>
    /// statDict must exist before any stat helper runs. DontDestroyOnLoad keeps this object, and
    /// all the cached state above, alive across scene loads.
    /// </summary>
    protected override void OnAwake()
    {
        statDict = new Dictionary<CharacterStatType, string>() {
            { CharacterStatType.HP, HP },
            { CharacterStatType.P_Attack, P_ATK },
            { CharacterStatType.M_Attack, M_ATK },
            { CharacterStatType.P_Def, P_DEF },
            { CharacterStatType.M_Def, M_DEF },
        };
        DontDestroyOnLoad(this.gameObject);
    }
    /// <summary>
    /// The item record's name field is a localization key. It is resolved through Localization
    /// before returning, so the caller gets display text.
    /// </summary>
    public string GetItemName(string itemId)
    {
        string name = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(itemId).name.ToString();
        return Localization.GetString(name);
    }
    public APIClass.Master_Data_Seldom.Attributes_Data GetAttribute(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().attributes_data.GetData(id);
    }
    public APIClass.Player_Unit.Unit_Data GetUnitData(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(id);
    }
    public APIClass.Master_Data_Char.Character_Data GetCharacterData(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(id);
    }
    public CharacterTalent GetCharacterTalent(string id)
    {
        // The master talent value is cast to int before the enum cast. SortUnitByType and
        // CharNextFavoriteExp rely on that int value.
        return (CharacterTalent)(int)GetCharacterData(id).talent;
    }
    public APIClass.Master_Data_Char.Char_Info_Data GetCharacterInfo(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_info_data.GetData(id);
    }
    public APIClass.Master_Data_Char.Char_Equip_Data GetCharacterEquipData(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_equip_data.GetData(id);
    }

    /// <summary>
    /// Rarity, quality, display and equipment tables are keyed by level as a string, so level 3
    /// looks up key "3".
    /// </summary>
    public APIClass.Master_Data_Seldom.Char_Rarity_Data GetCharacterRarityData(int lv)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_rarity_data.GetData(lv.ToString());
    }
    public APIClass.Master_Data_Seldom.Char_Quality_Data GetCharacterQualityData(int lv)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_quality_data.GetData(lv.ToString());
    }
    /// <summary>
    /// Passes 0 as the level. GetEquipDataKey treats 0 as "use the unit's current star level", so
    /// the record returned is the base or awake variant matching the player's current equipment,
    /// and the unit must be owned.
    /// </summary>
    public APIClass.Master_Data_Seldom.Equip_Data GetCharacterEquipData(string id, EquipType type)
    {
        // 先拿基础
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(GetEquipDataKey(id, type, 0));
    }
    public APIClass.Master_Data_Seldom.Equip_Data GetEquipData(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(id);
    }
    public APIClass.Master_Data_Seldom.Quality_Disp_Data GetQualityDispData(int lv)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(lv.ToString());
    }
    public APIClass.Master_Data_Seldom.Equip_Rarity_Data GetEquipRarityData(int lv)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_rarity_data.GetData(lv.ToString());
    }
    public APIClass.Master_Data_Seldom.Equip_Quality_Data GetEquipQualityData(int lv)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_quality_data.GetData(lv.ToString());
    }
    /// <summary>
    /// Returns six records in a fixed order: Weapon, Cloth, Artifact_A, Artifact_B, Medal, Seal.
    /// Each one depends on the owned unit's current star level in that slot.
    /// </summary>
    public List<APIClass.Master_Data_Seldom.Equip_Data> CheckCharacterEquipState(string charId)
    {
        var result = new List<APIClass.Master_Data_Seldom.Equip_Data>();
        result.Add(GetCharacterEquipData(charId, EquipType.Weapon));
        result.Add(GetCharacterEquipData(charId, EquipType.Cloth));
        result.Add(GetCharacterEquipData(charId, EquipType.Artifact_A));
        result.Add(GetCharacterEquipData(charId, EquipType.Artifact_B));
        result.Add(GetCharacterEquipData(charId, EquipType.Medal));
        result.Add(GetCharacterEquipData(charId, EquipType.Seal));

        return result;
    }

    /// <summary>
    /// 得到碎片数量
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int GetCharacterFrag(string id)
    {
        // Fragments are stored as ordinary items under "frag_" + character id. For example, id
        // "1001" reads item "frag_1001", and the result is 0 when none are held.
        string key = "frag_" + id;
        return GetPlayerItem(key);
    }

    public void DeductCharacterFrag(string id , int count)
    {
        // Builds the same "frag_" key. Deduction follows DeductPlayerItem: an amount equal to the
        // holding removes the entry, and a larger amount only logs an error.
        string key = "frag_" + id;
        DeductPlayerItem(key,count);
    }
    //--------------------------------------------------------------
    public List<string> SortUnitByType(int type)
    {
        // Returns owned unit ids in a display order picked by type. Type 1 lists the active party
        // first. Types 2 to 6 sort all owned units descending by power, talent, level, star level
        // or quality level. Any other type returns an empty list. The LINQ orderby is stable, so
        // units with equal values keep the order in which unit_data enumerates them.
        var unit_dic = new Dictionary<string, int>();
        List<string> result = new List<string>();
        switch (type)
        {
            case 1:// party
                // The active party is read by converting use_party to a string key. Each party
                // array holds unit ids, with 0 marking an empty slot.
                int[] arr = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString()];
                for (int i = 0; i < arr.Length; i++)
                {
                    // Skips empty slots and repeated ids. For example, party [1003, 0, 1001]
                    // yields "1003", "1001" in slot order.
                    if (arr[i] != 0 && !result.Contains(arr[i].ToString()))
                        result.Add(arr[i].ToString());
                }

                // The rest of the owned units follow in unit_data's enumeration order. With owned
                // {1001, 1002, 1003} and the party above, the result is "1003", "1001", "1002".
                foreach (var id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
                {
                    if (!result.Contains(id))
                    {
                        result.Add(id);
                    }
                }
                break;
            case 2:
                foreach (var id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
                {
                    unit_dic.Add(id, (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(id).power);
                }
                break;
            case 3:
                foreach (var id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
                {
                    unit_dic.Add(id, (int)GetCharacterTalent(id));
                }
                break;
            case 4:
                foreach (var id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
                {
                    unit_dic.Add(id, (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(id).lv);
                }
                break;
            case 5:
                foreach (var id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
                {
                    unit_dic.Add(id, (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(id).star_lv);
                }
                break;
            case 6:
                foreach (var id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
                {
                    unit_dic.Add(id, (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(id).quality_lv);
                }
                break;
            default:
                break;
        }
        // Type 1 has already built result directly. For the other types, unit_dic holds id to sort
        // value and is emptied into result in descending value order. For example, powers {a:500,
        // b:900} give "b", "a".
        if (type != 1)
        {
            var items = from pair in unit_dic orderby pair.Value descending select pair;
            foreach (KeyValuePair<string, int> pair in items)
            {
                result.Add(pair.Key);
            }
        }
        return result;
    }
    /// <summary>
    /// Translation data and character master data must both be loaded. Otherwise a confirm message
    /// is shown and an empty string is returned, so callers get "" rather than an exception.
    /// </summary>
    public string GetCharacterName(object _charId)
    {
        APIClass.Trans_Data trans = MonoBehaviourSingleton<GameAPI>.Instance.GetTrans_Data();
        APIClass.Master_Data_Char master = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char();
        if (trans == null || master == null || trans.trans_data.Count <= 0)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage("016000012".ToLocalizationString(), "data not found", MessageType.Confirm);
            return string.Empty;
        }
        // The id argument is an object so callers can pass either numbers or strings. It is
        // converted to a string with "" as the fallback passed in, then its master name key is
        // localized.
        string id = Utility.LoadString(_charId, string.Empty);
        string name = ((object)master.character_data.GetData(id).name).ToString();
        string result = Localization.GetString(name);

        return result;
    }
    /// <summary>
    /// Returns false when the party key does not exist. Otherwise the string id is converted to an
    /// int and compared against each slot, so "1001" matches slot value 1001.
    /// </summary>
    public bool IsCharacterInParty(string party, string id)
    {
        if (!MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data.ContainsKey(party))
            return false;
        int[] charIndex = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[party];
        for (int j = 0; j < charIndex.Length; j++)
        {
            if (Utility.LoadInt(id, 0) == charIndex[j])
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// A character counts as owned exactly when its id is a key in the player's unit data.
    /// CheckHaveUnit performs the same test.
    /// </summary>
    public bool HasCharacter(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.ContainsKey(id);
    }
    /// <summary>
    /// 得到角色攻擊範圍 1為近距離 8為遠距
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public int GetCharacterRange(string charID)
    {
        return (int)GetCharacterData(charID).range;
    }
    /// <summary>
    /// 得到職業 職業分為物理攻擊跟魔法攻擊.
    /// </summary>
    /// <param name="charId"></param>
    /// <returns></returns>
    public CharCareerType GetCharCareerType(string charId)
    {
        // Careers whose index is greater than CONST.MAGIC_CAREER_END_INDEX are MAGIC, and all
        // others are PHYSICAL. CheckStatType makes a similar split against a literal 4.
        return (CONST.MAGIC_CAREER_END_INDEX < (int)GetCharacterData(charId).career) ? CharCareerType.MAGIC : CharCareerType.PHYSICAL;
    }
    /// <summary>
    /// 得到裝備Key 參數type 擴充型別 傳入下一階段的裝備類型
    /// </summary>
    /// <param name="charId"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public string GetEquipDataKey(string charId, EquipType type, int nextlv = 0)
    {
        // The character's equipment table lists a base key and an awake key for each of the six
        // slots.
        APIClass.Master_Data_Char.Char_Equip_Data charEquip = GetCharacterEquipData(charId);
        // When nextlv is nonzero, that level is used instead of the current one, so callers can
        // preview the key for another level. Because 0 means "current", level 0 cannot be
        // requested explicitly. Reading the current level requires the unit to be owned.
        int lv = nextlv != 0 ? nextlv : GetEquipStarLevel(charId, type);
        switch (type)
        {
            // A level above CONST.EQUIP_AWAKE_INDEX selects the awake key. EQUIP_AWAKE_INDEX
            // itself still selects the base key. Equipment types outside the six slots return an
            // empty string.
            case EquipType.Weapon:
                return lv > CONST.EQUIP_AWAKE_INDEX ? charEquip.weapon_awake : charEquip.weapon;
            case EquipType.Cloth:
                return lv > CONST.EQUIP_AWAKE_INDEX ? charEquip.clothes_awake : charEquip.clothes;
            case EquipType.Artifact_A:
                return lv > CONST.EQUIP_AWAKE_INDEX ? charEquip.artifact_a_awake : charEquip.artifact_a;
            case EquipType.Artifact_B:
                return lv > CONST.EQUIP_AWAKE_INDEX ? charEquip.artifact_b_awake : charEquip.artifact_b;
            case EquipType.Medal:
                return lv > CONST.EQUIP_AWAKE_INDEX ? charEquip.medal_awake : charEquip.medal;
            case EquipType.Seal:
                return lv > CONST.EQUIP_AWAKE_INDEX ? charEquip.seal_awake : charEquip.seal;
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// Uses the same base-or-awake selection as GetEquipDataKey, but takes the star level from the
    /// caller and never reads unit data, so it also works for unowned characters. It returns the
    /// key string from the equipment table, not localized text.
    /// </summary>
    public string GetEquipName(string charId, EquipType type, int starLV)
    {
        APIClass.Master_Data_Char.Char_Equip_Data charEquip = GetCharacterEquipData(charId);
        switch (type)
        {
            case EquipType.Weapon:
                return starLV > CONST.EQUIP_AWAKE_INDEX ? charEquip.weapon_awake : charEquip.weapon;
            case EquipType.Cloth:
                return starLV > CONST.EQUIP_AWAKE_INDEX ? charEquip.clothes_awake : charEquip.clothes;
            case EquipType.Artifact_A:
                return starLV > CONST.EQUIP_AWAKE_INDEX ? charEquip.artifact_a_awake : charEquip.artifact_a;
            case EquipType.Artifact_B:
                return starLV > CONST.EQUIP_AWAKE_INDEX ? charEquip.artifact_b_awake : charEquip.artifact_b;
            case EquipType.Medal:
                return starLV > CONST.EQUIP_AWAKE_INDEX ? charEquip.medal_awake : charEquip.medal;
            case EquipType.Seal:
                return starLV > CONST.EQUIP_AWAKE_INDEX ? charEquip.seal_awake : charEquip.seal;
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// GetEquipStarLevel, GetEquipLevel, GetEquipQualityLevel and GetEquipExp expect an owned
    /// character. For an unowned id, data is null and the indexing throws NullReferenceException.
    /// </summary>
    public int GetEquipStarLevel(string charId, EquipType type)
    {
        APIClass.Player_Unit.Unit_Data data = HasCharacter(charId) ? GetUnitData(charId) : null;
        // equip_info is indexed first by the EquipType's int value, then by the UnitEquipIndex
        // column. The four getters differ only in that column.
        return (int)data.equip_info[(int)type][(int)UnitEquipIndex.star_lv];
    }
    public int GetEquipLevel(string charId, EquipType type)
    {
        APIClass.Player_Unit.Unit_Data data = HasCharacter(charId) ? GetUnitData(charId) : null;
        return (int)data.equip_info[(int)type][(int)UnitEquipIndex.lv];
    }
    /// <summary>
    /// The key usually comes from GetEquipDataKey, so the icon follows the base or awake variant.
    /// </summary>
    public string GetPicName(string EquipDataKey)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().equip_data.GetData(EquipDataKey).icon_resource;
    }

    public int GetEquipQualityLevel(string charId, EquipType type)
    {
        APIClass.Player_Unit.Unit_Data data = HasCharacter(charId) ? GetUnitData(charId) : null;
        return (int)data.equip_info[(int)type][(int)UnitEquipIndex.quality_lv];
    }
    public int GetEquipExp(string charId, EquipType type)
    {
        APIClass.Player_Unit.Unit_Data data = HasCharacter(charId) ? GetUnitData(charId) : null;
        return (int)data.equip_info[(int)type][(int)UnitEquipIndex.exp];
    }
    public int GetEquipUpgradeCost(string charId, EquipType type)
    {
        return 0;
    }
    //--------------------------------------------------------------
    public APIClass.Master_Data_Char.Skill_Data GetSkillData(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().skill_data.GetData(id);
    }
    public string[] GetCharacterSkill(string id)
    {
        // Holds up to seven skill ids, in the order skill_list enumerates its keys. Slots beyond
        // the listed skills stay null, and a list of more than seven entries would not fit in the
        // array.
        string[] skills = new string[7];
        int count = 0;
        // GetData(id) is called again for each key. The result is the same record, read by key.
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_skill_data.GetData(id).skill_list.data_Dict.Keys)
        {
            skills[count] = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_skill_data.GetData(id).skill_list.GetData(key).skill_id;
            count++;
        }

        // 覺醒技能換位置
        bool isCharUnlock = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.ContainsKey(id);
        var fateId=string.Empty;
        // Unowned characters return the raw seven-slot array with no swap. Owned characters get
        // the swap check and a trimmed five-slot copy.
        if (isCharUnlock)
        {
            // Looks for the unit's fate of type 2. If several type-2 fates exist, the last one in
            // the list wins.
            foreach (var fate in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_fate_data.GetData(id).fates)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fate).type == 2)
                {
                    fateId = fate;
                }
            }
            // CheckFateOpen treats a type-2 fate as open when the unit's weapon star level is
            // above 0.
            if (MonoBehaviourSingleton<DataManager>.Instance.CheckFateOpen(id, fateId))
            {
                skills[2] = skills[6];
            }

            // Only the first five slots are shown. After the swap above, slot 2 holds what was in
            // slot 6, so that skill becomes visible.
            var showSkill = new string[5];
            for (int i = 0; i < showSkill.Length; i++)
            {
                showSkill[i] = skills[i];
            }
            return showSkill;
        }
        // For unowned characters, the returned array still has seven slots.
        return skills;
    }
    /// <summary>
    /// Uses the same type-2 fate search as GetCharacterSkill, but without its ownership check. The
    /// result is exactly CheckFateOpen's verdict, which reads the weapon star level, so the unit
    /// must be owned.
    /// </summary>
    public bool IsCharacterSkillAwake(string id)
    {
        var fateId = string.Empty;
        foreach (var fate in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_fate_data.GetData(id).fates)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fate).type == 2)
            {
                fateId = fate;
            }
        }
        if (MonoBehaviourSingleton<DataManager>.Instance.CheckFateOpen(id, fateId))
        {
            return true;
        }
        else {
            return false;
        }
    }
    /// <summary>
    /// index is the position in the unit's skill_info array, the same order GetCharacterSkill
    /// returns ids in.
    /// </summary>
    public int GetCharacterSkillLevel(string id, int index)
    {
        return (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(id).skill_info[index];
    }
    //--------------------------------------------------------------
    /// <summary>
    /// 拿到道具資料
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public APIClass.Master_Data_Daily.Item_Data GetItemData(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(id);
    }

    /// <summary>
    /// 得到道具類型
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int GetItemType(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(id).type;
    }
    /// <summary>
    /// 得到道具佈景資源ID
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public string GetItemResourceID(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(id).icon_resource;
    }
    /// <summary>
    /// 得到道具品質
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int GetItemQuality(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(id).quality;
    }
    /// <summary>
    /// 得到玩家擁有的總紅寶石
    /// </summary>
    /// <returns></returns>
    public int GetPlayerTotalQuartz()
    {
        // Quartz is stored in several buckets keyed by prefix, and the total is their sum. For
        // example, {a: 100, b: 50} gives 150. Missing or empty data gives 0.
        var data = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Quartz();
        var totalQuartz = 0;
        if (data != null && data.quartz_data.Count > 0)
        {
            foreach (var prefix in data.quartz_data.Keys)
            {
                totalQuartz += data.quartz_data[prefix];
            }
        }
        return totalQuartz;
    }
    /// <summary>
    /// For example, with 150 quartz across buckets, a target of 150 passes and a target of 151
    /// fails.
    /// </summary>
    public bool HasEnoughQuartz(int target)
    {
        return GetPlayerTotalQuartz() >= target;
    }
    /// <summary>
    /// Returns 0, without throwing, when the id fails Utility.StringCheck, the item data is not
    /// loaded, or the player holds none of the item.
    /// </summary>
    public int GetPlayerItem(string itemId)
    {
        int count = 0;
        // Callers such as GuardianCanLevel pass ids without checking them first, so this guard is
        // the only check on the id.
        if (!Utility.StringCheck(itemId))
        {
            return count;
        }
        var data = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item();
        if (data != null && data.item_data != null && data.item_data.Count > 0 && data.item_data.ContainsKey(itemId))
        {
            count = data.item_data[itemId];
        }
        return count;
    }
    /// <summary>
    /// Changes only the client-side item dictionary, and no request is sent here. GetPlayer_Item()
    /// is dereferenced before the argument checks, so item data must already be loaded.
    /// </summary>
    public void DeductPlayerItem(string itemId, int count)
    {
        // An empty id or a count below 1 returns without touching anything. The dictionary must
        // also be non-empty for anything to happen.
        var datas = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item().item_data;
        if (string.IsNullOrEmpty(itemId) || count < 1)
        {
            return;
        }

        if (datas != null && datas.Count > 0)
        {
            if (datas.ContainsKey(itemId))
            {
                // With 5 held: deducting 3 leaves 2.
                if (datas[itemId] > count)
                {
                    datas[itemId] -= count;
                }
                else if (datas[itemId] == count)
                {
                    // Deducting the exact holding (5 of 5) removes the key instead of storing 0,
                    // so GetPlayerItem then returns 0 through its missing-key path.
                    datas.Remove(itemId);
                }
                else
                {
                    // Deducting more than held (7 of 5) only logs an error and leaves 5. There is
                    // no partial deduction.
                    Debug.LogError("嘗試刪除的數量，超過玩家身上最大的數量");
                }
            }
            else
            {
                Debug.LogError("嘗試刪除玩家未擁有的道具, itemid = " + itemId);
            }
        }
    }
    /// <summary>
    /// Client-side only, with the same guards against an empty id and a count below 1. Unlike
    /// deduction, it also works on an empty dictionary: with {} adding 3 of "x" gives {x: 3}, and
    /// adding 2 more gives {x: 5}.
    /// </summary>
    public void AddPlayerItem(string itemId, int count)
    {
        var datas = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Item().item_data;
        if (string.IsNullOrEmpty(itemId) || count < 1)
        {
            return;
        }

        if (datas != null)
        {
            if (datas.ContainsKey(itemId))
            {
                datas[itemId] += count;
            }
            else
            {
                datas.Add(itemId, count);
            }
        }
    }
    #region PvPInfo

    /// <summary>
    /// Runs after a successful request to receive AP from the given friends. The local friend data
    /// is updated first, so the Mail panel refresh reads the new values.
    /// </summary>
    public void SuccessReceiveApFromFriendPage(string[] friendUidArray)
    {
        foreach (string friendUid in friendUidArray)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.GetData(friendUid).is_can_ap_receive_today = false;
        }
        // The remaining receive count drops by the number of friends. For example, 3 left minus 2
        // leaves 1, and 3 minus 3 reaches 0 and sets the daily-max flag.
        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().receive_last_count_today -= friendUidArray.Length;
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().receive_last_count_today <= 0)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().is_receive_max_today = true;
        }
        // The friend list is shown on the Mail panel's main script, so that panel is refreshed
        // directly.
        var FriendCfm = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(GamePanelType.Mail, PanelType.Main);
        FriendCfm.RefreshFriendList();
        FriendCfm.RefreshFriendInfoTitleLabels();
        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage("016000012".ToLocalizationString(), "005000014".ToLocalizationString(), MessageType.Confirm);
    }

    #endregion
    #region Quest
    #endregion
    #region Explore
    /// <summary>
    /// Reads party "1" specifically, not the active party in use_party. Empty slots (0) are
    /// skipped, and ids come back as strings in slot order.
    /// </summary>
    public List<string> GetCommonPartyCharIdList()
    {
        List<string> commonPartyCharIdList = new List<string>();
        APIClass.Player_Party playerPartyDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party();
        foreach (int charId in playerPartyDatas.party_data["1"])
        {
            if (charId != 0)
            {
                commonPartyCharIdList.Add(charId.ToString());
            }
        }
        return commonPartyCharIdList;
    }
    /// <summary>
    /// Replaces any earlier record with a new StageInfo. It is read back by
    /// GetLastEnteredStageInfo.
    /// </summary>
    public void SetLastEnteredStageInfo(string stageId, StageType mtype)
    {
        lastEnteredStageInfo = new CLASS.StageInfo(stageId, mtype);
    }
    public CLASS.StageInfo GetLastEnteredStageInfo()
    {
        return lastEnteredStageInfo;
    }
    /// <summary>
    /// StageType.Dungeon
    /// </summary>
    /// <param name="minfo"></param>
    public void SetLastArenaEnemy(EnemyInfo minfo)
    {
        mLastArenaEnemy = new EnemyInfo();
        // The caller's own instance is what gets stored, so later changes the caller makes to
        // minfo show through GetLastAreanEnemy.
        mLastArenaEnemy = minfo;
    }


    public EnemyInfo GetLastAreanEnemy()
    {
        return mLastArenaEnemy;
    }

    /// <summary>
    /// Null until SetLastArenaEnemy is called.
    /// </summary>
    private EnemyInfo mLastArenaEnemy;

    /// <summary>
    /// The stage name and subtitle fields are localization keys and are resolved before returning.
    /// </summary>
    public string GetStageName(string stageId)
    {
        return Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId).name);
    }
    public string GetStageSubTitle(string stageId)
    {
        return Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(stageId).sub_title);
    }
    /// <summary>
    /// 从对应怪物/对应三星分类里拿最大值
    /// </summary>
    /// <param name="_stageKey">需同时为Player_Stage资料key</param>
    /// <returns></returns>
    public StageRank GetStageRank(string _stageKey)
    {
        // Stays at rank c when no area group holds the stage. The search stops at the first group
        // that contains it.
        StageRank myRank = StageRank.c;

        APIClass.Player_Stage data = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();
        // Player stage data is grouped by area type. The stage id is looked up in each group
        // because the caller does not pass the group.
        foreach (string areaType in data.stage_data.data_Dict.Keys)
        {
            if (data.stage_data.GetData(areaType).stage.ContainsKey(_stageKey))
            {
                int score = data.stage_data.GetData(areaType).stage.GetData(_stageKey).max_score;
                myRank = CalculateRanKByStageScore(score);
                break;
            }
        }

        return myRank;
    }

    /// <summary>
    /// Score thresholds: 70 and above is sss, 60 is ss, 50 is s, 40 is a and 30 is b. Anything
    /// lower, negatives included, is c. For example, 55 gives s and 29 gives c.
    /// </summary>
    public StageRank CalculateRanKByStageScore(int stageScore)
    {
        StageRank myRank = StageRank.c;
        if (stageScore >= 70)
        {
            myRank = StageRank.sss;
        }
        else if (stageScore >= 60)
        {
            myRank = StageRank.ss;
        }
        else if (stageScore >= 50)
        {
            myRank = StageRank.s;
        }
        else if (stageScore >= 40)
        {
            myRank = StageRank.a;
        }
        else if (stageScore >= 30)
        {
            myRank = StageRank.b;
        }
        return myRank;
    }

    /// <summary>
    /// Each condition whose flag is exactly 1 adds CONST.STAGE_EACH_STAR_WORTH_SCORE, and other
    /// flag values count as not reached.
    /// </summary>
    public int CalculateStageScore(int[] threeStarConditionReachedArray, int clearStageTime)
    {
        int stageScore = 0;
        for (int i = 0; i < threeStarConditionReachedArray.Length; i++)
        {
            if (threeStarConditionReachedArray[i] == 1)
            {
                stageScore += CONST.STAGE_EACH_STAR_WORTH_SCORE;
                // The condition at index 1 also adds a time bonus of 60 minus the clear time,
                // which is negative beyond 60. With flags [1, 1, 0] and a time of 45, the score is
                // 2 × the star worth + 15.
                if (i == 1)
                {
                    stageScore += 60 - clearStageTime;
                }
            }
        }
        // The score is capped at 100 and has no lower bound, so a slow clear can pull it below the
        // star total.
        stageScore = stageScore > 100 ? 100 : stageScore;

        return stageScore;
    }

    /// <summary>
    /// 拿AreaData表 對應的group
    /// </summary>
    /// <param name="areaId"></param>
    /// <returns></returns>
    public AreaType GetAreaTypeByAreaId(string areaId)
    {
        // The area's group field is the area type. GetStageAreaType reads the same enum from the
        // stage's type field instead.
        return (AreaType)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(areaId).group;
    }
    public AreaType GetStageAreaType(string _stageId)
    {
        return (AreaType)(int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(_stageId).type;
    }

    /// <summary>
    /// Normal and Elite stages have their own daily caps. Every other area type falls through to
    /// the event cap.
    /// </summary>
    public int GetStageMaxSweepCount(string _stageId)
    {
        int maxSweepCount = 0;

        AreaType myAreaType = GetStageAreaType(_stageId);

        switch (myAreaType)
        {
            case AreaType.Normal:
                maxSweepCount = CONST.MAX_NORMAL_STAGE_SWEEP_COUNT;
                break;
            case AreaType.Elite:
                maxSweepCount = CONST.MAX_ELITE_STAGE_SWEEP_COUNT;
                break;
            // The event cap is the fallback for any area type not listed above.
            default:
                maxSweepCount = CONST.MAX_EVENT_STAGE_SWEEP_COUNT;
                break;
        }
        return maxSweepCount;
    }

    public int GetStageApCost(string _stageId)
    {
        APIClass.Master_Data_Daily.Stage_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().stage_data.GetData(_stageId);
        return (int)data.ap_cost;
    }

    /// <summary>
    /// Needs the stage's own player record, and reads today's sweep count from it.
    /// </summary>
    public int GetStageAreadySweepTimes(string _stageId)
    {
        APIClass.Player_Stage playerStageDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();
        ENUM.AreaType myAreaType = GetStageAreaType(_stageId);

        // Player stage groups are keyed by the area type's integer value as a string. The group is
        // chosen from the stage's master type, with no search.
        int todaySweepedCount = playerStageDatas.stage_data.GetData(((int)myAreaType).ToString()).stage.GetData(_stageId).sweep_count;

        return todaySweepedCount;
    }

    /// <summary>
    /// Normal stages are searched in Player_Stage groups and event stages in Player_Event_Stage
    /// groups. Returns true as soon as a group holding the stage has sss_reward set, and false when
    /// no group holds the stage.
    /// </summary>
    public bool SSSRewardGot(string stageId)
    {
        bool res = false;
        // GameManager decides whether the stage id belongs to an event. That choice selects which
        // player data set is searched.
        if (!MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageId))
        {
            APIClass.Player_Stage playerDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();

            foreach (var areaKey in playerDatas.stage_data.data_Dict.Keys)
            {
                if (playerDatas.stage_data.GetData(areaKey).stage.ContainsKey(stageId))
                {
                    if (playerDatas.stage_data.GetData(areaKey).stage.GetData(stageId).sss_reward)
                    {
                        res = true;
                        break;
                    }
                }
            }
        }
        else
        {
            APIClass.Player_Event_Stage data = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage();

            foreach (string key_string in data.stage_data.data_Dict.Keys)
            {
                APIClass.Player_Event_Stage.Stage_Data stage = data.stage_data.GetData(key_string);
                if (stage.stage.ContainsKey(stageId))
                {
                    APIClass.Player_Event_Stage.Stage_Data.Stage target_stage = stage.stage.GetData(stageId);
                    if (target_stage.sss_reward)
                    {
                        res = true;
                        break;
                    }
                }
            }
        }
        return res;

    }
    #endregion

    /// <summary>
    /// Requests shop info for the given types, refreshes the local shop cache and travel shop close
    /// time, then forwards the result to callback.
    /// </summary>
    public void Player_Shop_Info(int[] shopType, GameAPI.OnCallback callback = null)
    {
        // Reset before the request, so a failed request leaves the close time at 0.
        travelShopCloseTime = 0;
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Shop_Info(shopType, (bool isSuccess, int errorCode, object userData) =>
        {
            if (isSuccess)
            {
                // Walks every shop type in the response, not only the ones requested.
                foreach (string pair_key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Shop_Info().shop_type.data_Dict.Keys)
                {
                    SHOP_STORE_TYPE key = (SHOP_STORE_TYPE)Utility.LoadInt(pair_key, 0);
                    // Only these four store types register their refresh time with GameManager for
                    // the red-point reminder.
                    if (key == SHOP_STORE_TYPE.Normal || key == SHOP_STORE_TYPE.HonorGold || key == SHOP_STORE_TYPE.HonorSilver || key == SHOP_STORE_TYPE.Equip)
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Shop_Info().shop_type.GetData(pair_key) != null)
                        {
                            MonoBehaviourSingleton<GameManager>.Instance.RegisterOpenShopStoreRedPoint(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Shop_Info().shop_type.GetData(pair_key).refresh_time);
                        }
                    }
                    // Every returned shop type, including those outside the four above, is
                    // inserted or overwritten in the local cache.
                    if (playerShopInfosDic.ContainsKey(key))
                    {
                        playerShopInfosDic[key] = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Shop_Info().shop_type.GetData(pair_key);
                    }
                    else
                    {
                        playerShopInfosDic.Add(key, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Shop_Info().shop_type.GetData(pair_key));
                    }
                }

                // A positive countdown in seconds is turned into an absolute timestamp from the
                // local clock. For example, 3600 gives now plus one hour. A zero or negative
                // countdown gives 0.
                travelShopCloseTime = (ulong)((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Shop_Info().shop_mystic_expired_countdown > 0) ? Utility.GetTimestamp(DateTime.Now.AddSeconds(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Shop_Info().shop_mystic_expired_countdown)) : 0L);
            }

            // The callback runs on success and on failure, with the same arguments, after the
            // local state has been updated.
            if (callback != null)
                callback(isSuccess, errorCode, userData);
        });
    }
    /// <summary>
    /// Returns the live cache, not a copy.
    /// </summary>
    public Dictionary<SHOP_STORE_TYPE, APIClass.Player_Shop_Info.Shop_Type> GetPlayer_Shop_Infos()
    {
        return playerShopInfosDic;
    }
    /// <summary>
    /// VIP tables are keyed by level as a string, so level 4 looks up key "4".
    /// </summary>
    public APIClass.Master_Data_Seldom.Vip_Data GetVip_Data(int level)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_data.GetData(Utility.LoadString(level, string.Empty));
    }

    public APIClass.Master_Data_Seldom.Vip_Pack_Data GetVip_Pack_Data(int level)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_pack_data.GetData(Utility.LoadString(level, string.Empty));
    }

    public APIClass.Master_Data_Seldom.Vip_Info_Data GetVip_Info_Data(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().vip_info_data.GetData(id);
    }
    /// <summary>
    /// Skill list keys follow "sk_" + id + "_" + skill type value. For example, id "1001" with a
    /// skill type whose value is 2 gives "sk_1001_2".
    /// </summary>
    public APIClass.Master_Data_Char.Char_Skill_Data.Skill_List GetChar_Skill_List(string id, CharacterSkill skillType)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_skill_data.GetData(id).skill_list.GetData("sk_" + id + "_" + (int)skillType);
    }
    /// <summary>
    /// Stars come from the evaluate array of the stage record. Every group holding the stage is
    /// summed, since the loop does not stop at the first match.
    /// </summary>
    public int GetStageStarCount(string stageId)
    {
        int starCount = 0;

        // Event stages read Player_Event_Stage and all others read Player_Stage, the same split as
        // SSSRewardGot.
        if (MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageId))
        {
            APIClass.Player_Event_Stage data = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage();

            foreach (var areaKey in data.stage_data.data_Dict.Keys)
            {
                APIClass.Player_Event_Stage.Stage_Data stage = data.stage_data.GetData(areaKey);
                if (stage.stage.ContainsKey(stageId))
                {
                    APIClass.Player_Event_Stage.Stage_Data.Stage targetStage = stage.stage.GetData(stageId);
                    // Each evaluate entry is added as is, so [1, 1, 0] contributes 2.
                    for (int i = 0; i < targetStage.evaluate.Length; i++)
                    {
                        starCount += targetStage.evaluate[i];
                    }
                }
            }
        }
        else
        {
            APIClass.Player_Stage playerDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();

            foreach (var areaKey in playerDatas.stage_data.data_Dict.Keys)
            {
                APIClass.Player_Stage.Stage_Data target_stage_whole= playerDatas.stage_data.GetData(areaKey);
                if (target_stage_whole.stage.ContainsKey(stageId))
                {
                    APIClass.Player_Stage.Stage_Data.Stage target_stage_single = target_stage_whole.stage.GetData(stageId);
                    for (int i = 0; i < target_stage_single.evaluate.Length; i++)
                    {
                        starCount += target_stage_single.evaluate[i];
                    }
                }
            }
        }
        return starCount;
    }
    /// <summary>
    /// Linear scan of the dungeon list for a matching stage_id. Returns got_star of the first
    /// match, or 0 when no entry matches.
    /// </summary>
    public int GetSPStageStarCount(string stageId)
    {
        APIClass.Dungeon_List data = MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List();

        foreach (string key in data.stage_list.data_Dict.Keys)
        {
            if (data.stage_list.GetData(key).stage_id == stageId)
            {
                return (int)data.stage_list.GetData(key).got_star;
            }
        }
        return 0;
    }
    /// <summary>
    /// Sums GetStageStarCount over the stage keys listed in the area's master record.
    /// </summary>
    public int GetAreaStarCount(string areaId)
    {
        APIClass.Master_Data_Month.Area areaEvent = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month().area_data.area.GetData(areaId);
        int starCount = 0;
        foreach (string stageId in areaEvent.stages.Keys)
        {
            starCount += GetStageStarCount(stageId);
        }
        return starCount;
    }
    /// <summary>
    /// Decides whether a treasure box is already opened, can be opened, or cannot yet be opened.
    /// </summary>
    public BoxOpenType GetBoxOpenType(string boxKey)
    {
        APIClass.Master_Data_Month monthDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month();
        APIClass.Player_Stage stageDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();
        APIClass.Player_Event_Stage stageEvent = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Event_Stage();
        APIClass.Player_Stage_Treasure_Info treasreDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Treasure_Info();
        // A box key found in the player's treasure list is Opened, whatever its conditions.
        if (System.Array.IndexOf(treasreDatas.treasure_data, boxKey) > -1)
        {
            return BoxOpenType.Opened;
        }
        else
        {
            BoxOpenType myTye = BoxOpenType.CanNotOpen;
            // A key in star_box_data is a star box, gated by the total stars in its area. Any
            // other key is treated as an area box gated by finishing a stage.
            if (monthDatas.star_box_data.ContainsKey(boxKey))
            {
                string areaId = monthDatas.star_box_data.GetData(boxKey).area_id;
                int totalStarConut = 0;
                if (!MonoBehaviourSingleton<GameManager>.Instance.IsEventArea(areaId))
                {
                    // Normal areas use the cached oldAreaStarDic total when present and otherwise
                    // recount. Event areas ask GameManager for their total.
                    totalStarConut = oldAreaStarDic.ContainsKey(areaId) ? oldAreaStarDic[areaId] : GetAreaStarCount(areaId);
                }
                else
                {
                    totalStarConut = MonoBehaviourSingleton<GameManager>.Instance.GetEventStageTotalStarCount(areaId);
                }
                // For example, with star_cost 24, a total of 24 can open and a total of 23 cannot.
                if (totalStarConut >= monthDatas.star_box_data.GetData(boxKey).star_cost)
                {
                    myTye = BoxOpenType.CanOpen;
                }
            }
            else
            {
                // For an area box, the conditions field holds the stage id that must be finished.
                string stageId = monthDatas.area_box_data.GetData(boxKey).conditions;
                // Which player data set is searched depends on the panel currently showing, not on
                // the stage. On the Stage panel normal stage records are checked, and on any other
                // panel event stage records are checked.
                if (MonoBehaviourSingleton<PanelManager>.Instance.CurrentPanel.type == GamePanelType.Stage)
                {
                    foreach (var key in stageDatas.stage_data.data_Dict.Keys)
                    {
                        if (stageDatas.stage_data.GetData(key).stage.ContainsKey(stageId))
                        {
                            if (stageDatas.stage_data.GetData(key).stage.GetData(stageId).is_finished)
                            {
                                myTye = BoxOpenType.CanOpen;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    foreach (var key in stageEvent.stage_data.data_Dict.Keys)
                    {
                        if (stageEvent.stage_data.GetData(key).stage.ContainsKey(stageId))
                        {
                            if (stageEvent.stage_data.GetData(key).stage.GetData(stageId).is_finished)
                            {
                                myTye = BoxOpenType.CanOpen;
                                break;
                            }
                        }
                    }
                }
            }
            return myTye;
        }
    }

    /// <summary>
    /// 領獎箱的類型,我自己以AreaBox表沒有key字段加以區分
    /// </summary>
    /// <param name="boxKey"></param>
    /// <returns></returns>
    public TreasureBoxType GetTreasureBoxType(string boxKey)
    {
        // Any key not in star_box_data counts as Area, including keys found in neither table.
        TreasureBoxType mytype;
        APIClass.Master_Data_Month monthDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month();
        if (monthDatas.star_box_data.ContainsKey(boxKey))
        {
            mytype = TreasureBoxType.Star;
        }
        else
        {
            mytype = TreasureBoxType.Area;
        }
        return mytype;
    }
    /// <summary>
    /// Reads the "&lt;stat&gt;_grow" field of the quality record for this level by name. For
    /// example, P_Attack reads "p_atk_grow", and an Attack request on a magic career reads
    /// "m_atk_grow".
    /// </summary>
    private float GetCharacterQualityStat(int level, APIClass.Master_Data_Char.Character_Data data, CharacterStatType type)
    {
        // 特殊类怪处理
        // ex: monster_base_attack_middle(小怪普攻物律) = monster_base_p_attack_middle(小怪物理普攻)
        return Utility.GetValue<float>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_quality_data.GetData(level.ToString()), statDict[CheckStatType(data, type)] + GROW);
    }
    /// <summary>
    /// Same as the quality helper, but reads the rarity record for the level.
    /// </summary>
    private float GetCharacterRarityStat(int level, APIClass.Master_Data_Char.Character_Data data, CharacterStatType type)
    {
        // 特殊类怪处理
        // ex: monster_base_attack_middle(小怪普攻物律) = monster_base_p_attack_middle(小怪物理普攻)
        return Utility.GetValue<float>(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().char_rarity_data.GetData(level.ToString()), statDict[CheckStatType(data, type)] + GROW);
    }
    /// <summary>
    /// Resolves the generic and specific attack types to the attack field the career actually uses.
    /// All other types pass through unchanged.
    /// </summary>
    private CharacterStatType CheckStatType(APIClass.Master_Data_Char.Character_Data data, CharacterStatType type)
    {

        // 特殊类怪处理
        // ex: monster_base_attack_middle(小怪普攻物律) = monster_base_p_attack_middle(小怪物理普攻)
        switch (type)
        {
            case CharacterStatType.Attack:
            case CharacterStatType.P_Attack:
            case CharacterStatType.M_Attack:
                // Careers above 4 read magic attack and all others physical attack. For example,
                // career 5 gives M_Attack, even when P_Attack was requested, and career 4 gives
                // P_Attack.
                return 4 < (int)data.career ? CharacterStatType.M_Attack : CharacterStatType.P_Attack;
            default:
                return type;
        }
    }
    /// <summary>
    /// Writes three values through ref from the character record. For HP these are "hp" for the
    /// base, "hp_grow" for the growth and "hp_grow_star" for the star growth. A type outside
    /// statDict's five after CheckStatType throws KeyNotFoundException.
    /// </summary>
    private void SetCharacterStat(ref float initValue, ref float growValue, ref float growStarValue, APIClass.Master_Data_Char.Character_Data data, CharacterStatType type)
    {
        string stateKey = statDict[CheckStatType(data, type)];
        initValue = Utility.GetValue<float>(data, stateKey);
        growValue = Utility.GetValue<float>(data, stateKey + GROW);
        growStarValue = Utility.GetValue<float>(data, stateKey + GROW + STAR);
    }

    public string GetPlayerNickname()
    {
        return GetNickName(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.nickname);
    }
    /// <summary>
    /// Takes an object so any nickname shape with sn_id, str and is_default fields can be
    /// formatted. The three fields are read by name.
    /// </summary>
    public string GetNickName(object nickNameClassData)
    {
        string nicknameStr = string.Empty;
        string sn_id = Utility.GetValue<string>(nickNameClassData, "sn_id");
        string str = Utility.GetValue<string>(nickNameClassData, "str");
        bool is_default = Utility.GetValue<bool>(nickNameClassData, "is_default");
        // When is_default is set, str is a localization key whose format placeholder is filled
        // with sn_id. Otherwise str is returned as the literal nickname.
        nicknameStr = is_default ? string.Format(Localization.GetString(str), sn_id) : str;
        return nicknameStr;
    }
    #region 主页大Banner

    /// <summary>
    /// Stores the caller's list itself, not a copy.
    /// </summary>
    public void SetTodayNeedToShowbigBannerIdList(List<string> bannerIdList)
    {
        todayNeedToShowbigBannerIdList = bannerIdList;
    }

    public List<string> GetTodayNeedToShowbigBannerIdList()
    {
        return todayNeedToShowbigBannerIdList;
    }

    /// <summary>
    /// 比較allBigBannerIdList跟skipBigBanerKeyString,來決定要不要顯示今天要顯示大Banner
    /// </summary>
    public void CheckSaveBigBannerId(List<string> allBigBannerIdList)
    {
        // Works out which big banners to show today. Skipped ids and the day they were saved are
        // stored per player by appending CONST.Player_Uid to both prefs keys.
        List<string> skipBigBanerKeyString = new List<string>();
        // Clears the current list first. When a later step assigns nothing, the list stays empty
        // and no banner is shown.
        todayNeedToShowbigBannerIdList.Clear();
        // Without a saved skip day, every banner is shown.
        if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_SkipBigBanner + CONST.Player_Uid))
        {
            int yesterday = ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_SkipBigBanner + CONST.Player_Uid);
            //今天日期
            if (yesterday == System.DateTime.Now.Day)
            {
                // Only the day of the month is stored and compared. On the same day, the
                // comma-separated skipped ids are subtracted, so all [a, b, c] with "a,c" skipped
                // leaves [b].
                skipBigBanerKeyString = ObscuredPrefs.GetString(CONST.Player_Perfs_Key_BigBannerIds + CONST.Player_Uid).Split(',').ToList();
                int count = allBigBannerIdList.Except(skipBigBanerKeyString).Count();
                if (count > 0)
                {
                    todayNeedToShowbigBannerIdList = allBigBannerIdList.Except(skipBigBanerKeyString).ToList();
                }
            }
            else
            {
                // A different day discards both stored keys, so skips from an earlier day stop
                // applying and every banner is shown again.
                ObscuredPrefs.DeleteKey(CONST.Player_Perfs_Key_SkipBigBanner + CONST.Player_Uid);
                ObscuredPrefs.DeleteKey(CONST.Player_Perfs_Key_BigBannerIds + CONST.Player_Uid);
                if (allBigBannerIdList.Count > 0)
                {
                    // On this path and the no-saved-day path, the field refers to the caller's
                    // list itself, so the Clear at the start of the next call empties that same
                    // list object.
                    todayNeedToShowbigBannerIdList = allBigBannerIdList;
                }
            }
        }
        else
        {
            if (allBigBannerIdList.Count > 0)
            {
                todayNeedToShowbigBannerIdList = allBigBannerIdList;
            }
        }
    }

    public void SaveBigBannerData(APIClass.System_Get_Banner _bigBannerData)
    {
        bigBannerData = _bigBannerData;
    }

    public APIClass.System_Get_Banner GetBigBannerData()
    {
        return bigBannerData;
    }

    #endregion

    /// <summary>
    /// Resolves the stage's player record through master data: stage to area through area_of_stage,
    /// area to group, then the group as a string key in player stage data. It relies on
    /// area_of_stage, so it is used for normal stages.
    /// </summary>
    public APIClass.Player_Stage.Stage_Data.Stage GetPlayerStageData(string stageId)
    {
        APIClass.Master_Data_Month monthDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Month();
        APIClass.Player_Stage playerDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage();

        // area_of_stage is indexed directly, with no ContainsKey check.
        string areaId = monthDatas.area_data.area_of_stage[stageId];
        int group = monthDatas.area_data.area.GetData(areaId).group;

        return playerDatas.stage_data.GetData(group.ToString()).stage.GetData(stageId);
    }

    public int GetPlayerCouldSweepCount(string stageId, int trySweepCount)
    {
        // Returns how many sweeps the player may run now, or -1 after showing the reason when none
        // are allowed. trySweepCount only separates 1 from everything else: any other value asks
        // for the maximum allowed.
        APIClass.Player_Me.User_Data userData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data;


        int sweepCount = 0;
        int chargeSweepCount = 0;

        // Event stages skip the player record, so their today-swept and charged counts stay 0.
        if (!MonoBehaviourSingleton<GameManager>.Instance.IsEventStage(stageId))
        {
            APIClass.Player_Stage.Stage_Data.Stage target_stage = GetPlayerStageData(stageId);
            sweepCount = target_stage.sweep_count;
            chargeSweepCount = target_stage.charge_sweep_count;
        }

        //今天掃蕩過的次數 body.stage.sweep_count

        APIClass.Master_Data_Seldom masterDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom();

        AreaType myAreaType = GetStageAreaType(stageId);


        int reCouldSweepCount = -1;
        //今天该场景可扫荡次数
        int totalSweepCount = GetStageMaxSweepCount(stageId);
        int _stageApCost = GetStageApCost(stageId);
        int starCount = GetStageStarCount(stageId);
        int userAP = userData.ap;
        // The VIP level's elite_refresh_count is compared with charge_sweep_count to choose which
        // toast explains a used-up elite stage.
        int vipSweepCount = masterDatas.vip_data.GetData(userData.vip_level.ToString()).elite_refresh_count;
        // Sweeping needs the full star count on the stage. Anything less shows a confirm message
        // and returns -1.
        if (starCount != CONST.MAX_STAGE_STAR_COUNT)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage("016000012".ToLocalizationString(), "010000060".ToLocalizationString(), MessageType.Confirm);
            return reCouldSweepCount;
        }
        // Not enough AP for even one run opens the Buy AP popup and returns -1.
        if (userAP < GetStageApCost(stageId))
        {
            //没ap支付扫荡 弹购买ap界面
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.BuyAp);
            return reCouldSweepCount;
        }

        // Elite stages count against today's remaining sweeps. Other stages use the full cap each
        // time.
        if (myAreaType == AreaType.Elite)
        {
            // The elite cap is reached. Both branches return -1 and differ only in the toast
            // message.
            if (sweepCount >= totalSweepCount)
            {
                if (chargeSweepCount >= vipSweepCount)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000066"), 1f);
                    return reCouldSweepCount;
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000067"), 1f);
                    return reCouldSweepCount;
                }
            }
            else
            {
                // A single-sweep request gets 1, since one run's AP was already checked above.
                if (trySweepCount == 1)
                {
                    reCouldSweepCount = 1;
                }
                else if (userAP < (totalSweepCount - sweepCount) * _stageApCost)
                {
                    // AP cannot cover all remaining runs, so the count is AP divided by cost,
                    // rounded down by integer division. For example, cap 3, already swept 1 and
                    // cost 12 leave 2 runs needing 24; with 20 AP, 20 / 12 gives 1.
                    reCouldSweepCount = userAP / _stageApCost;
                }
                else
                {
                    reCouldSweepCount = (totalSweepCount - sweepCount);
                }
            }
        }
        else
        {
            // Non-elite stages ignore sweeps already done today. For example, cap 10, cost 6 and
            // 40 AP: 40 is below 60, so the result is 40 / 6 = 6. With 60 or more AP the result is
            // 10.
            if (trySweepCount == 1)
            {
                reCouldSweepCount = 1;
            }
            else if (userAP < totalSweepCount * _stageApCost)
            {
                reCouldSweepCount = userAP / _stageApCost;
            }
            else
            {
                reCouldSweepCount = totalSweepCount;
            }
        }

        return reCouldSweepCount;
    }

    #region Soul

    /// <summary>
    /// 拿已裝備花泉淚晶的數值
    /// </summary>
    /// <param name="unitID"></param>
    /// <returns></returns>
    public Dictionary<int, APIClass.Master_Data_Char.Soul_Data> GetUnitSoulValueData(int unitID)
    {
        // Builds a stat type to total bonus map for the souls equipped on the unit, from three
        // sources: each soul's star value, the unit's own bonus for specific soul items, and the
        // quench group bonuses. Each entry is a fresh Soul_Data, so summing into value_addition
        // leaves master records untouched.
        Dictionary<int, APIClass.Master_Data_Char.Soul_Data> soulAdditionDic = new Dictionary<int, APIClass.Master_Data_Char.Soul_Data>();
        APIClass.Player_Get_Soul_List.Soul_Data[] _unitSoulDataArray = GetUnitSoulData(unitID);
        // The slot array is fetched before this check. GetUnitSoulData handles a missing list on
        // its own by caching empty slots.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List() != null)
        {
            foreach (APIClass.Player_Get_Soul_List.Soul_Data _soulData in _unitSoulDataArray)
            {
                if (_soulData != null)
                {
                    // The master soul_star_data record is chosen by the item id of the player's
                    // soul entry, looked up by the id GetUnitSoulData stored on the slot. Each key
                    // of star_value is a stat type.
                    foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(_soulData.id).item_id).star_value.Keys)
                    {
                        APIClass.Master_Data_Char.Soul_Data _soulStarValue = new APIClass.Master_Data_Char.Soul_Data();
                        _soulStarValue.value_type = Utility.LoadInt(key, 0);
                        // star_value arrays are indexed by star minus 1, so a 3-star soul reads
                        // element 2.
                        _soulStarValue.value_addition = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_star_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(_soulData.id).item_id).star_value[key][(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(_soulData.id).star - 1)];
                        if (soulAdditionDic.ContainsKey(_soulStarValue.value_type))
                        {
                            float previousAddition = soulAdditionDic[_soulStarValue.value_type].value_addition;
                            soulAdditionDic[_soulStarValue.value_type].value_addition = previousAddition + _soulStarValue.value_addition;
                        }
                        else
                        {
                            soulAdditionDic.Add(_soulStarValue.value_type, _soulStarValue);
                        }
                    }

                    //角色本身帶的淚晶接線
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_elc_data.GetData(unitID.ToString()).soul_data.ContainsKey(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(_soulData.id).item_id))
                    {
                        // When the unit's own soul_elc_data lists this soul's item id, the listed
                        // bonus is added for its stat type.
                        APIClass.Master_Data_Char.Soul_Data _soulDataElc = new APIClass.Master_Data_Char.Soul_Data();
                        _soulDataElc.value_type = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_elc_data.GetData(unitID.ToString()).soul_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(_soulData.id).item_id).value_type;
                        _soulDataElc.value_addition = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_elc_data.GetData(unitID.ToString()).soul_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(_soulData.id).item_id).value_addition;
                        if (soulAdditionDic.ContainsKey(_soulDataElc.value_type))
                        {
                            float previousAddition = soulAdditionDic[_soulDataElc.value_type].value_addition;
                            soulAdditionDic[_soulDataElc.value_type].value_addition = previousAddition + _soulDataElc.value_addition;
                        }
                        else
                        {
                            soulAdditionDic.Add(_soulDataElc.value_type, _soulDataElc);
                        }
                    }
                }
            }

            //計算碰撞加成
            Dictionary<string, int[]> quench_index_data = new Dictionary<string, int[]>();
            // Each quench group lists item ids in eng_quench. index counts the equipped souls
            // matching them, and level sums their stars. For example, a group of A, B and C with A
            // at 2 stars and C at 4 stars gives index 2 and level 6.
            foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.data_Dict.Keys)
            {
                int index = 0, level = 0;
                // A matching soul in any slot counts. A soul whose item id appears twice in
                // eng_quench is counted twice.
                foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).eng_quench)
                {
                    foreach (APIClass.Player_Get_Soul_List.Soul_Data _soulData in _unitSoulDataArray)
                    {
                        if (_soulData != null && _soulData.item_id == key2)
                        {
                            index++;
                            level += _soulData.star;
                        }
                    }
                }
                quench_index_data.Add(key, new int[2] { index, level });
                // value_addition is keyed by the matched count as a string, so index 2 reads key
                // "2". No entry for that count means no count bonus.
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).value_addition.ContainsKey(index.ToString()))
                {
                    APIClass.Master_Data_Char.Soul_Data _soulQuenchData = new APIClass.Master_Data_Char.Soul_Data();
                    _soulQuenchData.value_type = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).value_type;
                    _soulQuenchData.value_addition = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).value_addition[index.ToString()];

                    if (soulAdditionDic.ContainsKey(_soulQuenchData.value_type))
                    {
                        float previousAddition = soulAdditionDic[_soulQuenchData.value_type].value_addition;
                        soulAdditionDic[_soulQuenchData.value_type].value_addition = previousAddition + _soulQuenchData.value_addition;
                    }
                    else
                    {
                        soulAdditionDic.Add(_soulQuenchData.value_type, _soulQuenchData);
                    }
                }

                APIClass.Master_Data_Char.Soul_Data soul_data = new APIClass.Master_Data_Char.Soul_Data();

                // Every star threshold key below level overwrites soul_data, so the last satisfied
                // key in enumeration order wins. With keys "3", "5" and "8" in that order and
                // level 6, the "5" entry applies.
                foreach (string keyStarQuenchValue in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).star_value_addition.Keys)
                {
                    // The comparison is strict: level 5 does not pass threshold "5".
                    if (level > Utility.LoadInt(keyStarQuenchValue, 0))
                    {

                        soul_data.value_type = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).star_value_type;
                        soul_data.value_addition = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).star_value_addition[keyStarQuenchValue];

                    }
                }
                // value_type stays at its initial value when no threshold matched, and this check
                // treats 0 as that case.
                if (soul_data.value_type != 0)
                {
                    if (soulAdditionDic.ContainsKey(soul_data.value_type))
                    {
                        float previousAddition = soulAdditionDic[soul_data.value_type].value_addition;
                        soulAdditionDic[soul_data.value_type].value_addition = previousAddition + soul_data.value_addition;
                    }
                    else
                    {
                        soulAdditionDic.Add(soul_data.value_type, soul_data);
                    }
                }
            }
        }

        // Rebuilds the dictionary with its entries inserted in ascending stat-type order.
        soulAdditionDic = (from o in soulAdditionDic orderby o.Key select o).ToDictionary(o => o.Key, p => p.Value);

        return soulAdditionDic;
    }
    /// <summary>
    /// Edits GameAPI's player soul list directly, for a 1-based slot. An empty itemId removes
    /// whatever is in the slot. A non-empty itemId inserts a new entry into an empty slot or
    /// replaces the slot's entry under its existing id.
    /// </summary>
    public void SetFakeSoultoUnit(string unitID, string itemId, int lv, int space)
    {
        APIClass.Player_Get_Soul_List.Soul_Data[] unitSoulDataArray = GetUnitSoulData(Utility.LoadInt(unitID, 0));
        // Removal uses the id that GetUnitSoulData stored on the slot entry. m_UnitSoulDataDic is
        // not updated here, so GetUnitSoulData keeps returning the slots it cached earlier unless
        // SetUnitSoulData is also called.
        if (itemId == string.Empty && unitSoulDataArray[space - 1] != null)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Remove(unitSoulDataArray[space - 1].id);
        }
        else if (itemId != string.Empty)
        {
            // soul_using is set to 1 and unit_id to the parsed unit id, so GetSoulCount, which
            // counts only unit_id 0, does not count this entry as free.
            if (unitSoulDataArray[space - 1] == null)
            {
                APIClass.Player_Get_Soul_List.Soul_Data newSoul = new APIClass.Player_Get_Soul_List.Soul_Data();
                newSoul.item_id = itemId;
                newSoul.soul_using = 1;
                newSoul.space = space;
                newSoul.star = lv;
                newSoul.unit_id = Utility.LoadInt(unitID, 0);
                // The key is built as itemId + "_" + counter, so repeated inserts of the same item
                // get distinct keys such as "x_0" and "x_1".
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Add(itemId + "_" + fakeSoulID, newSoul);
                fakeSoulID++;
            }
            else
            {
                // Replacing keeps the old entry's key but puts a new object under it.
                APIClass.Player_Get_Soul_List.Soul_Data newSoul = new APIClass.Player_Get_Soul_List.Soul_Data();
                newSoul.item_id = itemId;
                newSoul.soul_using = 1;
                newSoul.space = space;
                newSoul.star = lv;
                newSoul.unit_id = Utility.LoadInt(unitID, 0);
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict[unitSoulDataArray[space - 1].id] = newSoul;
            }
        }
    }
    /// <summary>
    /// 泉淚晶的 角色實際屬性
    /// </summary>
    /// <param name="unitID"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public float GetSoulStatValue(string unitID, ENUM.StatType type)
    {
        // Recomputes the whole soul bonus map for one stat. OtherBonus calls this once per stat
        // type. Returns 0 when the stat has no bonus.
        Dictionary<int, APIClass.Master_Data_Char.Soul_Data> soulAdditionDic = DataManager.Instance.GetUnitSoulValueData(Utility.LoadInt(unitID, 0));
        foreach (int key in soulAdditionDic.Keys)
        {
            if ((int)type == key)
            {
                return soulAdditionDic[key].value_addition;
            }
        }
        return 0;
    }
    public APIClass.Master_Data_Char.Soul_Data[] GetQuench_Data(int unitID, int targetint)
    {
        // Picks the targetint-th quench group of the unit in enumeration order and lists its count
        // bonuses, each with the group's value_type. The array holds three; unused positions stay
        // null, and a targetint past the last group returns three nulls.
        APIClass.Master_Data_Char.Soul_Data[] quenchvalue = new APIClass.Master_Data_Char.Soul_Data[3];
        int index = 0;
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.data_Dict.Keys)
        {
            if (index == targetint)
            {
                int count = 0;
                foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).value_addition.Keys)
                {
                    quenchvalue[count] = new APIClass.Master_Data_Char.Soul_Data();
                    quenchvalue[count].value_type = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).value_type;
                    quenchvalue[count].value_addition = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).value_addition[key2];
                    count++;
                }
            }
            index++;
        }
        return quenchvalue;
    }
    public APIClass.Master_Data_Char.Soul_Data[] GetStar_Data(int unitID, int targetint)
    {
        // Same positional selection as GetQuench_Data, but lists the group's star threshold
        // bonuses with star_value_type. GetStar_DataKey returns the matching threshold numbers in
        // the same positions.
        APIClass.Master_Data_Char.Soul_Data[] starvalue = new APIClass.Master_Data_Char.Soul_Data[3];
        int index = 0;
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.data_Dict.Keys)
        {
            if (index == targetint)
            {
                int count = 0;
                foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).star_value_addition.Keys)
                {
                    starvalue[count] = new APIClass.Master_Data_Char.Soul_Data();
                    starvalue[count].value_type = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).star_value_type;
                    starvalue[count].value_addition = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).star_value_addition[key2];
                    count++;
                }
            }
            index++;
        }
        return starvalue;
    }
    public List<string> SortSoulByType(int type)
    {
        // Type 1 returns every soul id in dictionary order. Type 2 sorts by star and type 3 by
        // item talent, both descending. Any other type returns an empty list.
        var soul_dic = new Dictionary<string, int>();
        List<string> result = new List<string>();
        switch (type)
        {
            case 1:// party

                foreach (var id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
                {
                    if (!result.Contains(id))
                    {
                        result.Add(id);
                    }
                }
                break;
            case 2:
                foreach (var id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
                {
                    soul_dic.Add(id, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(id).star);
                }
                break;
            case 3:
                foreach (var id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
                {
                    soul_dic.Add(id, GetItemTalent(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(id).item_id));
                }
                break;
        }
        if (type != 1)
        {
            var items = from pair in soul_dic orderby pair.Value descending select pair;
            foreach (KeyValuePair<string, int> pair in items)
            {
                result.Add(pair.Key);
            }
        }
        return result;
    }

    public List<string> SortSoulWeaponByType(int type)
    {
        // Type 1 returns every soul weapon id in dictionary order and type 2 sorts by level,
        // descending. Any other type returns an empty list.
        var soul_dic = new Dictionary<string, int>();
        List<string> result = new List<string>();
        switch (type)
        {
            case 1:// party
                foreach (var id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.data_Dict.Keys)
                {
                    if (!result.Contains(id))
                    {
                        result.Add(id);
                    }
                }
                break;
            case 2:
                foreach (var id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.data_Dict.Keys)
                {
                    soul_dic.Add(id, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(id).lv);
                }
                break;
        }
        if (type != 1)
        {
            var items = from pair in soul_dic orderby pair.Value descending select pair;
            foreach (KeyValuePair<string, int> pair in items)
            {
                result.Add(pair.Key);
            }
        }
        return result;
    }
    public int[] GetStar_DataKey(int unitID, int targetint)
    {
        // The threshold keys of the targetint-th group, parsed to ints, in the same order
        // GetStar_Data lists their values.
        int[] starkey = new int[3];
        int index = 0;
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.data_Dict.Keys)
        {
            if (index == targetint)
            {
                int count = 0;
                foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).star_value_addition.Keys)
                {
                    starkey[count] = Utility.LoadInt(key2, 0);
                    count++;
                }
            }
            index++;
        }
        return starkey;
    }
    public int GetQuenchPowerCount(int unitID, int targetInt)
    {
        // Counts the equipped souls matching the targetint-th quench group's items. This is the
        // same count GetUnitSoulValueData uses to pick the count bonus. The star sum is computed
        // too but not returned here.
        int index = 0, level = 0, infoCount = 0;

        APIClass.Player_Get_Soul_List.Soul_Data[] _unitSoulDataArray = GetUnitSoulData((int)Utility.LoadInt(unitID, 0));

        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.data_Dict.Keys)
        {
            if (infoCount == targetInt)
            {
                foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).eng_quench)
                {
                    foreach (APIClass.Player_Get_Soul_List.Soul_Data _soulData in _unitSoulDataArray)
                    {
                        if (_soulData != null && _soulData.item_id == key2)
                        {
                            index++;
                            level += _soulData.star;
                        }
                    }
                }
            }

            infoCount++;
        }
        return index;
    }

    public int GetQuenchStarCount(int unitID, int targetInt)
    {
        // Same walk as GetQuenchPowerCount, but returns the star sum. It is compared against the
        // star thresholds listed by GetStar_DataKey.
        int index = 0, level = 0, infoCount = 0;

        APIClass.Player_Get_Soul_List.Soul_Data[] _unitSoulDataArray = GetUnitSoulData((int)Utility.LoadInt(unitID, 0));

        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.data_Dict.Keys)
        {
            if (infoCount == targetInt)
            {
                foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID.ToString()).data_list.GetData(key).eng_quench)
                {
                    foreach (APIClass.Player_Get_Soul_List.Soul_Data _soulData in _unitSoulDataArray)
                    {
                        if (_soulData != null && _soulData.item_id == key2)
                        {
                            index++;
                            level += _soulData.star;
                        }
                    }
                }
            }

            infoCount++;
        }
        return level;
    }
    /// <summary>
    /// Writes into the cached slot array only. GameAPI's soul list is unchanged. Passing null
    /// clears the 1-based slot.
    /// </summary>
    public void SetUnitSoulData(int unitID, APIClass.Player_Get_Soul_List.Soul_Data msouldata, int space)
    {
        if (!m_UnitSoulDataDic.ContainsKey(unitID))
        {
            // GetUnitSoulData stores the array it builds, so this assignment stores the same array
            // again.
            m_UnitSoulDataDic[unitID] = GetUnitSoulData(unitID);
        }
        m_UnitSoulDataDic[unitID][space - 1] = msouldata;
    }
    public APIClass.Player_Get_Soul_List.Soul_Data[] GetUnitSoulData(int unitID)
    {
        // The first call for a unit builds the slot array from GameAPI's list. Later calls return
        // the cached array.
        if (!m_UnitSoulDataDic.ContainsKey(unitID))
        {
            // Six slots, so a soul whose space is outside 1 to 6 would not fit. When two souls
            // share a space, the later one in enumeration order wins.
            APIClass.Player_Get_Soul_List.Soul_Data[] unitSoulDataArray = new APIClass.Player_Get_Soul_List.Soul_Data[6];
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List() != null)
            {
                //得到已经装着的数据
                foreach (string id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(id).unit_id == unitID)
                    {
                        // Each entry's id field is set to its dictionary key. The lookups and
                        // removals above rely on that id.
                        unitSoulDataArray[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(id).space - 1] = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(id);
                        unitSoulDataArray[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(id).space - 1].id = id;
                    }
                }
            }
            // Cached even when the soul list was null, so a unit first read before the list loaded
            // keeps six empty slots.
            m_UnitSoulDataDic[unitID] = unitSoulDataArray;
            return unitSoulDataArray;
        }
        else
        {
            return m_UnitSoulDataDic[unitID];
        }


    }

    public bool CheckSameSoul(int unitID, string itemId, int space = -1)
    {
        // Returns true when the same item id sits in any slot other than space. The default of -1
        // matches no slot, so any equipped copy counts.
        APIClass.Player_Get_Soul_List.Soul_Data[] unitSoulDataArray = GetUnitSoulData(Utility.LoadInt(unitID, 0));
        foreach (APIClass.Player_Get_Soul_List.Soul_Data _soulData in unitSoulDataArray)
        {
            if (_soulData != null)
            {
                // space is compared with the entry's 1-based slot, so re-equipping an item into
                // its own slot is not reported as a duplicate.
                if (_soulData.item_id == itemId && _soulData.space != space)
                {
                    return true;
                }


            }
        }
        return false;


    }
    /// <summary>
    /// 淚晶凹槽是否有空間
    /// </summary>
    /// <param name="unitID"></param>
    /// <returns></returns>
    public bool isSoulEmptySpace(int unitID)
    {
        // Only the first soul_number slots are usable.
        APIClass.Player_Get_Soul_List.Soul_Data[] unitSoulDataArray = GetUnitSoulData(Utility.LoadInt(unitID, 0));
        bool find_empty_space = false;
        for (int i = 0; i < unitSoulDataArray.Length; i++)
        {
            // For example, with soul_number 3 and slots 1 to 3 filled, the result is false even
            // though slots 4 to 6 are empty.
            if (unitSoulDataArray[i] == null && i + 1 <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_number)
            {
                find_empty_space = true;
            }
        }
        return find_empty_space;
    }
    public int GetSoulEmptySpace(int unitID)
    {
        // Returns the first usable empty slot as a 1-based number, or 0 after logging when there
        // is none.
        APIClass.Player_Get_Soul_List.Soul_Data[] unitSoulDataArray = GetUnitSoulData(Utility.LoadInt(unitID, 0));
        int emptySpace = 0;
        for (int i = 0; i < unitSoulDataArray.Length; i++)
        {
            if (unitSoulDataArray[i] == null && i + 1 <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_number)
            {
                return i + 1;
            }
        }
        Debug.LogError(emptySpace);
        return emptySpace;
    }
    /// <summary>
    /// Counts free souls of the item at exactly this star, meaning entries whose unit_id is 0.
    /// </summary>
    public int GetSoulCount(string item_id, int star)
    {
        int count = 0;
        foreach (string soul_id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(soul_id).item_id == item_id && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(soul_id).star == star && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(soul_id).unit_id == 0)
            {
                count++;
            }
        }
        return count;
    }

    public APIClass.Master_Data_Char.Soul_Data GetSoulElc(int unitID, string itemId)
    {
        APIClass.Master_Data_Char.Soul_Data _soulDataElc = new APIClass.Master_Data_Char.Soul_Data();
        _soulDataElc = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_elc_data.GetData(unitID.ToString()).soul_data.GetData(itemId);
        return _soulDataElc;
    }
    #endregion

    #region SoulWeapon

    /// <summary>
    /// Cache-only write for soul weapons, with the same rules as SetUnitSoulData.
    /// </summary>
    public void SetUnitSoulWeaponData(int unitID, APIClass.Player_Get_Lng_List.Lng_Data msoulweapondata, int space)
    {
        if (!m_UnitSoulWeaponDataDic.ContainsKey(unitID))
        {
            m_UnitSoulWeaponDataDic[unitID] = GetUnitSoulWeaponData(unitID);
        }
        m_UnitSoulWeaponDataDic[unitID][space - 1] = msoulweapondata;
    }
    public APIClass.Player_Get_Lng_List.Lng_Data[] GetUnitSoulWeaponData(int unitID)
    {
        // Built and cached once per unit like the soul slots, including caching an empty array
        // when the list was not loaded, and the id field is set to the dictionary key in the same
        // way.
        if (!m_UnitSoulWeaponDataDic.ContainsKey(unitID))
        {
            APIClass.Player_Get_Lng_List.Lng_Data[] unitSoulDataArray = new APIClass.Player_Get_Lng_List.Lng_Data[6];
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List() != null)
            {
                //得到已经装着的数据
                foreach (string id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.data_Dict.Keys)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(id).unit_id == unitID)
                    {
                        unitSoulDataArray[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(id).space - 1] = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(id);
                        unitSoulDataArray[MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(id).space - 1].id = id;
                    }
                }
            }
            m_UnitSoulWeaponDataDic[unitID] = unitSoulDataArray;
            return unitSoulDataArray;
        }
        else
        {
            return m_UnitSoulWeaponDataDic[unitID];
        }
    }
    public bool isSoulWeaponEmptySpace(int unitID)
    {
        // Usable weapon slots are bounded by lng_number instead of soul_number.
        APIClass.Player_Get_Lng_List.Lng_Data[] unitSoulWeaponDataArray = GetUnitSoulWeaponData(unitID);
        bool find_empty_space = false;
        for (int i = 0; i < unitSoulWeaponDataArray.Length; i++)
        {
            if (unitSoulWeaponDataArray[i] == null && i + 1 <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number)
            {
                find_empty_space = true;
            }
        }
        return find_empty_space;
    }
    public int GetSoulWeaponEmptySpace(int unitID)
    {
        // Returns the first usable empty slot as a 1-based number, or 0 when there is none,
        // without logging.
        APIClass.Player_Get_Lng_List.Lng_Data[] unitSoulDataArray = GetUnitSoulWeaponData(unitID);
        int emptySpace = 0;
        for (int i = 0; i < unitSoulDataArray.Length; i++)
        {
            if (unitSoulDataArray[i] == null && i + 1 <= MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number)
            {
                return i + 1;
            }
        }
        return emptySpace;
    }
    public bool CheckSameSoulWeapon(int unitID, string soulweapon_itemid, int space, int valueType)
    {
        // A weapon counts as a duplicate when another slot holds the same item, or any item with
        // the same value_type in soul_weapon_data, so two different weapons boosting the same stat
        // also conflict.
        APIClass.Player_Get_Lng_List.Lng_Data[] unitSoulWeaponDataArray = GetUnitSoulWeaponData(unitID);
        foreach (APIClass.Player_Get_Lng_List.Lng_Data _soulweapondata in unitSoulWeaponDataArray)
        {
            if (_soulweapondata != null)
            {
                // Both conditions exclude the slot being edited by comparing space.
                if (_soulweapondata.item_id == soulweapon_itemid && _soulweapondata.space != space)
                {

                    return true;
                }
                else if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.GetData(_soulweapondata.item_id).value_type == valueType && _soulweapondata.space != space)
                {

                    return true;
                }


            }
        }
        return false;


    }
    public int GetSoulWeaponCount(string item_id, int lv)
    {


        // Counts free soul weapons of this item at exactly this level, meaning entries whose
        // unit_id is 0.
        int count = 0;
        foreach (string soul_id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.data_Dict.Keys)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(soul_id).item_id == item_id && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(soul_id).lv == lv && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(soul_id).unit_id == 0)
            {
                count++;
            }
        }
        return count;


    }
    public Dictionary<int, APIClass.Master_Data_Char.Soul_Data> GetUnitSoulWeaponValueData(int unitID)
    {
        // Each equipped weapon adds its value_addition at its own level, and weapons with the same
        // stat type are summed.
        APIClass.Player_Get_Lng_List.Lng_Data[] unitSoulWeaponDataArray = GetUnitSoulWeaponData(unitID);
        Dictionary<int, APIClass.Master_Data_Char.Soul_Data> soulweaponAdditionDic = new Dictionary<int, APIClass.Master_Data_Char.Soul_Data>();

        for (int i = 0; i < unitSoulWeaponDataArray.Length; i++)
        {
            if (unitSoulWeaponDataArray[i] != null)
            {

                APIClass.Master_Data_Char.Soul_Data _soulWeaponStarValue = new APIClass.Master_Data_Char.Soul_Data();
                _soulWeaponStarValue.value_type = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.GetData(unitSoulWeaponDataArray[i].item_id).value_type;
                // value_addition is keyed by level as a string. For example, two level-2 weapons
                // on stat 7 each add value_addition["2"] to stat 7.
                _soulWeaponStarValue.value_addition = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.GetData(unitSoulWeaponDataArray[i].item_id).value_addition[unitSoulWeaponDataArray[i].lv.ToString()];
                if (soulweaponAdditionDic.ContainsKey(_soulWeaponStarValue.value_type))
                {
                    float previousAddition = soulweaponAdditionDic[_soulWeaponStarValue.value_type].value_addition;
                    soulweaponAdditionDic[_soulWeaponStarValue.value_type].value_addition = previousAddition + _soulWeaponStarValue.value_addition;
                }
                else
                {


                    soulweaponAdditionDic.Add(_soulWeaponStarValue.value_type, _soulWeaponStarValue);
                }
            }
        }
        // Rebuilt in ascending stat-type order, the same as the soul map.
        soulweaponAdditionDic = (from o in soulweaponAdditionDic orderby o.Key select o).ToDictionary(o => o.Key, p => p.Value);

        return soulweaponAdditionDic;



    }
    public void SetFakeSoulWeapontoUnit(string unitID, string itemId, int lv, int space)
    {
        // Edits GameAPI's soul weapon list directly, with the same remove, insert and replace
        // rules as SetFakeSoultoUnit. The cached slot arrays are not updated here.
        APIClass.Player_Get_Lng_List.Lng_Data[] unitSoulWeaponDataArray = GetUnitSoulWeaponData(Utility.LoadInt(unitID, 0));
        if (itemId == string.Empty && unitSoulWeaponDataArray[space - 1] != null)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.data_Dict.Remove(unitSoulWeaponDataArray[space - 1].id);
        }
        else if (itemId != string.Empty)
        {
            if (unitSoulWeaponDataArray[space - 1] == null)
            {

                //射入一笔资料
                APIClass.Player_Get_Lng_List.Lng_Data newSoulWeapon = new APIClass.Player_Get_Lng_List.Lng_Data();
                newSoulWeapon.item_id = itemId;
                newSoulWeapon.lng_using = 1;
                newSoulWeapon.space = space;
                newSoulWeapon.lv = lv;
                newSoulWeapon.unit_id = Utility.LoadInt(unitID, 0);
                // The key is itemId + "_" + counter, using a counter separate from the soul one.
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.data_Dict.Add(itemId + "_" + fakeid, newSoulWeapon);
                fakeid++;
            }
            else
            {
                APIClass.Player_Get_Lng_List.Lng_Data newSoulWeapon = new APIClass.Player_Get_Lng_List.Lng_Data();
                newSoulWeapon.item_id = itemId;
                newSoulWeapon.lng_using = 1;
                newSoulWeapon.space = space;
                newSoulWeapon.lv = lv;
                newSoulWeapon.unit_id = Utility.LoadInt(unitID, 0);
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.data_Dict[unitSoulWeaponDataArray[space - 1].id] = newSoulWeapon;
            }
        }
    }
    public float GetSoulWeaponStatValue(string unitID, ENUM.StatType type)
    {
        // Recomputes the whole weapon bonus map for one stat. Returns 0 when the stat has no
        // bonus.
        Dictionary<int, APIClass.Master_Data_Char.Soul_Data> soulAdditionDic = DataManager.Instance.GetUnitSoulWeaponValueData(Utility.LoadInt(unitID, 0));
        foreach (int key in soulAdditionDic.Keys)
        {
            if ((int)type == key)
            {
                return soulAdditionDic[key].value_addition;
            }
        }
        return 0;
    }
    #endregion
    #region Util
    public string GetValueTypeString(int type)
    {
        // Builds a localization key by adding the type to the base number and prefixing "0". For
        // example, type 5 gives "037000005".
        int value = 37000000;
        int valueType = value + type;
        return Localization.GetString("0" + valueType.ToString());
    }
    public string GetValueString(int type, float value, bool roundToTwo = false)
    {
        string resultStr = value.ToString();
        // These eight types are shown as flat numbers. Every other type is shown as a percentage.
        // CheckisStatValue lists the same types, so the two lists must change together.
        if (type == 1 || type == 2 || type == 3 || type == 4 || type == 5 || type == 24 || type == 30 || type == 31)
        {
            return resultStr;
        }
        else
        {
            // The ".00" format gives two decimals, so 12.5 becomes "12.50%".
            if (roundToTwo)
            {
                return (value * 100 / 100).ToString(".00") + "%";
            }
            else
            {
                return resultStr + "%";
            }
        }
    }
    public bool CheckisStatValue(int type)
    {
        // True for the flat-number types, the same list GetValueString uses to decide against a
        // percent sign.
        if (type == 1 || type == 2 || type == 3 || type == 4 || type == 5 || type == 24 || type == 30 || type == 31)
        {
            return true;
        }
        return false;
    }

    public string GetCurrencyIconKey(int value)
    {
        // The int is turned into a string and parsed as a Currency value. Enum.Parse accepts a
        // numeric string, so an undefined number reaches the default case and returns an empty
        // string. ordeal_gold also returns an empty string.
        switch ((Currency)Enum.Parse(typeof(Currency), Utility.LoadString(value, string.Empty)))
        {
            case ENUM.Currency.gold:
                return "[gold]";

            case ENUM.Currency.honor_gold:
                return "[honor_gold]";

            case ENUM.Currency.honor_silver:
                return "[honor_silver]";

            case ENUM.Currency.ordeal_gold:
                return string.Empty;

            case ENUM.Currency.guild_gold:
                return "[guild_gold]";

            case ENUM.Currency.equip_frag_gold:
                return "[equip_frag_gold]";

            case ENUM.Currency.quartz:
                return "[quartz]";
            case ENUM.Currency.friend_point:
                return "[friend_point]";
            default:
                return string.Empty;
        }
    }

    public string GetCurrencyName(int value)
    {
        // Same parsing as GetCurrencyIconKey. Each known currency maps to a localization key,
        // while ordeal_gold and unknown values return an empty string.
        switch ((Currency)Enum.Parse(typeof(Currency), Utility.LoadString(value, string.Empty)))
        {
            case ENUM.Currency.gold:
                return "016000021".ToLocalizationString();

			case ENUM.Currency.honor_gold:
				return "016000022".ToLocalizationString();

			case ENUM.Currency.honor_silver:
				return "016000023".ToLocalizationString();

			case ENUM.Currency.ordeal_gold:
				return String.Empty;

			case ENUM.Currency.guild_gold:
				return "016000024".ToLocalizationString();

			case ENUM.Currency.equip_frag_gold:
				return "016000025".ToLocalizationString();

			case ENUM.Currency.quartz:
				return "016000026".ToLocalizationString();

			case ENUM.Currency.friend_point:
				return "016000027".ToLocalizationString();

			default:
                return string.Empty;
        }
    }
    #endregion
    #region Guardian

    public APIClass.Master_Data_Sometimes.Guardian_Data GetGuardian_Data(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(id);
    }
    public APIClass.Master_Data_Seldom.Guardian_Lv_Data GetGuardian_Lv_Data(int lv)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().guardian_lv_data.GetData(lv.ToString());
    }

    /// <summary>
    /// Rebuilds the per-guardian stat totals from the player's guardian levels. GetAllGuardianStat
    /// and GetGuardianStat call it when the map is empty, and after SetFakeGuardianLevel it must be
    /// called for new levels to show.
    /// </summary>
    public void SetGuardianStat()
    {
        var playerGuardianInfos = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian();
        // Without guardian data the existing map is kept as is.
        if (playerGuardianInfos == null)
        {
            return;
        }
        // A new map replaces the old one, so guardians that were re-locked drop out.
        m_GuardianStatDict = new Dictionary<string, Dictionary<StatType, float>>();

        ElneRo.ApiGenerator.Dict<APIClass.Master_Data_Sometimes.Guardian_Data> guardianDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data;
        ElneRo.ApiGenerator.Dict<APIClass.Master_Data_Seldom.Guardian_Lv_Data> guardianLvDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().guardian_lv_data;

        foreach (string guardianKey in playerGuardianInfos.guardian_data.data_Dict.Keys)
        {
            APIClass.Player_Guardian.Guardian_Data myPlayerGuardianData = playerGuardianInfos.guardian_data.GetData(guardianKey);
            if (myPlayerGuardianData.guardian_unlock == 1)
            {
                APIClass.Master_Data_Sometimes.Guardian_Data myGuardianData = guardianDatas.GetData(guardianKey);
                // Each unlocked guardian starts with its four stats at 0. If two of its props
                // share a stat type, the second Add throws ArgumentException.
                m_GuardianStatDict.Add(guardianKey, new Dictionary<StatType, float>());
                m_GuardianStatDict[guardianKey].Add((StatType)(int)myGuardianData.prop_1, 0f);
                m_GuardianStatDict[guardianKey].Add((StatType)(int)myGuardianData.prop_2, 0f);
                m_GuardianStatDict[guardianKey].Add((StatType)(int)myGuardianData.prop_3, 0f);
                m_GuardianStatDict[guardianKey].Add((StatType)(int)myGuardianData.prop_4, 0f);
                // Levels 1 up to the guardian's level each add one level's worth to one of the
                // four props.
                for (int j = 1; j <= myPlayerGuardianData.guardian_lv; j++)
                {
                    string lv = j.ToString();
                    // The props take turns by level: remainder 1 to 3 selects prop_1 to prop_3 by
                    // field name, and remainder 0 selects prop_4. For example, level 6 adds to
                    // prop_1, prop_2, prop_3, prop_4, prop_1, prop_2.
                    int keyNum = j % 4;
                    StatType propType = (StatType)(keyNum == 0 ? (int)myGuardianData.prop_4 : Utility.GetValue<int>(myGuardianData, "prop_" + keyNum));
                    // Each level's value is read from the guardian_lv_data field named after the
                    // stat type's enum name. Stat types above 5 are read as float and those at 5
                    // or below as int.
                    if ((int)propType > 5)
                    {
                        m_GuardianStatDict[guardianKey][propType] += Utility.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat>(guardianLvDatas.GetData(lv), propType.ToString());
                    }
                    else
                    {
                        m_GuardianStatDict[guardianKey][propType] += Utility.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(guardianLvDatas.GetData(lv), propType.ToString());
                    }
                }
            }
        }
    }
    /// <summary>
    /// 拿對應屬性的所有守護神總值
    /// </summary>
    /// <param name="statName"></param>
    /// <returns></returns>
    public float GetAllGuardianStat(StatType type)
    {
        // Builds lazily. With no unlocked guardian the map stays empty, so the rebuild runs again
        // on every call.
        if (m_GuardianStatDict.Count <= 0)
        {
            SetGuardianStat();
        }

        float statTotalInGuardian = 0;
        // Sums over every unlocked guardian, not only the one in use. For example, two guardians
        // adding 30 and 20 to a stat give 50.
        foreach (string guardianKey in m_GuardianStatDict.Keys)
        {
            if (m_GuardianStatDict[guardianKey].ContainsKey(type))
            {
                statTotalInGuardian += m_GuardianStatDict[guardianKey][type];
            }
        }
        return statTotalInGuardian;
    }
    /// <summary>
    /// 拿對應屬性的守護神
    /// </summary>
    /// <param name="statName"></param>
    /// <returns></returns>
    public float GetGuardianStat(string id, StatType type)
    {
        // Same lazy build. Returns 0 when the guardian is locked or does not boost this stat.
        if (m_GuardianStatDict.Count <= 0)
        {
            SetGuardianStat();
        }

        if (m_GuardianStatDict.ContainsKey(id) && m_GuardianStatDict[id].ContainsKey(type))
        {
            return m_GuardianStatDict[id][type];
        }
        return 0f;
    }

    #endregion
    #region Practice
    public void SetFakePracticeData(string charId, Dictionary<string, int> _statTypeLvDic)
    {
        // A character missing from practice master data is logged and nothing is written.
        if (!MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().practice_data.ContainsKey(charId))
        {
            Debug.LogError("MasterData.practice_data 沒有該角色 id:" + charId);
            return;
        }
        // The input is copied, so later changes by the caller do not reach the stored data.
        var _tmpDic = new Dictionary<string, int>();
        foreach (var key in _statTypeLvDic.Keys)
        {
            _tmpDic.Add(key, _statTypeLvDic[key]);
        }
        // Existing practice data is only updated: known stat keys are overwritten and unknown keys
        // are logged and skipped.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data.ContainsKey(charId))
        {
            //如果該char有資料
            foreach (string keyStatNum in _tmpDic.Keys)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data[charId].ContainsKey(keyStatNum))
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data[charId][keyStatNum] = _tmpDic[keyStatNum];
                }
                else
                {
                    Debug.LogError("角色(" + charId + ")沒有該屬性:" + ((ENUM.StatType)Utility.LoadInt(keyStatNum, 0)).ToString());
                }
            }
        }
        else
        {
            // New practice data keeps only the stat keys the master record defines. The others are
            // logged, removed, and the filtered copy is added.
            List<string> errKeys = new List<string>();
            foreach (var key in _tmpDic.Keys)
            {
                if (!MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().practice_data.GetData(charId).value_type.ContainsKey(key))
                {
                    errKeys.Add(key);
                    Utility.DebugLog("角色(" + charId + ")沒有該屬性:" + ((ENUM.StatType)Utility.LoadInt(key, 0)).ToString());
                }
            }
            foreach (var key in errKeys)
            {
                _tmpDic.Remove(key);
            }
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data.Add(charId, _tmpDic);
        }
    }

    /// <summary>
    /// Each missing piece of master or player data returns 0 after a debug log, so callers such as
    /// OtherBonus can ask for every stat type.
    /// </summary>
    public float GetPracticeStat(string chadId, StatType statType)
    {
        if (!MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().practice_data.ContainsKey(chadId))
        {
            Utility.DebugLog("MasterData.practice_data 沒有該角色(id:" + chadId + ")");
            return 0;
        }
        string index = ((int)statType).ToString();
        if (!MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().practice_data.GetData(chadId).value_type.ContainsKey(index))
        {
            Utility.DebugLog("角色(id:" + chadId + ")沒有該屬性(" + statType.ToString() + ")");
            return 0;
        }
        if (!MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data.ContainsKey(chadId))
        {
            Utility.DebugLog("鍛鍊api(GetPlayer_Practice_Query)沒有該角色(id:" + chadId + ")");
            return 0;
        }
        if (!MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data[chadId].ContainsKey(index))
        {
            Utility.DebugLog("鍛鍊api(GetPlayer_Practice_Query)角色(id:" + chadId + ")沒有該屬性(" + statType.ToString() + ")");
            return 0;
        }
        // The bonus is the per-level addition times the practice level. For example, 0.5 × 8 gives
        // 4. The result is logged on every call.
        float res;
        float practiceAdditionValue = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().practice_data.GetData(chadId).value_type.GetData(index).lv_value_addition;
        int practiceLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Practice_Query().practice_data[chadId][index];
        res = practiceAdditionValue * practiceLv;
        Utility.DebugLog("charid = " + chadId + " statType = " + statType.ToString() + " ResultValue = " + practiceAdditionValue + "(practiceAdditionValue) * " + practiceLv + "(practiceLv) = " + res);
        return res;
    }
    #endregion
    /// <summary>
    /// Checks whether the guardian can go up one level with the player's current gold and
    /// materials.
    /// </summary>
    public bool GuardianCanLevel(string id)
    {
        var guardianDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian();
        var nextLevel = guardianDatas.guardian_data.GetData(id).guardian_lv + 1;

        // A next level above guardian_level_max cannot be reached.
        if (nextLevel > (int)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.guardian_level_max)
        {
            return false;
        }

        // Step 0 checks gold against the next level's cost_gold. Steps 1 to 3 check materials.
        for (int i = 0; i < 4; i++)
        {
            if (i == 0)
            {
                if ((int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.gold < (int)MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(nextLevel).cost_gold)
                {
                    return false;
                }
            }
            else
            {
                // Material i is item "glv_improver_i", and its required count is read from field
                // "material_i". For example, needing 3 of "glv_improver_2" while holding 2 returns
                // false.
                string key = "glv_improver_" + i;
                var materialRequest = Utility.GetValue<CodeStage.AntiCheat.ObscuredTypes.ObscuredInt>(MonoBehaviourSingleton<DataManager>.Instance.GetGuardian_Lv_Data(nextLevel), "material_" + i);
                int materialHave = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(key);
                if (materialHave < materialRequest)
                {
                    return false;
                }

            }
        }
        return true;
    }

    public int GetItemTalent(string id)
    {
        // The plus_img field of the item record is parsed as an integer, and int.Parse throws
        // FormatException when it is not numeric. SortSoulByType uses this value as its sort key.
        return int.Parse(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(id).plus_img);
    }

    public ENUM.GACHA_STATE GetGahaState(int value)
    {
        // The int is parsed as an enum name or number. GetRewardType below works the same way.
        return (ENUM.GACHA_STATE)Enum.Parse(typeof(ENUM.GACHA_STATE), Utility.LoadString(value, string.Empty));
    }

    public ENUM.GACHA_REWARD_TYPE GetRewardType(int value)
    {
        return (ENUM.GACHA_REWARD_TYPE)Enum.Parse(typeof(ENUM.GACHA_REWARD_TYPE), Utility.LoadString(value, string.Empty));
    }

    /// <summary>
    /// One-shot hint: the toast appears only when both flags are set.
    /// </summary>
    public void CheckShowTravelShopHint()
    {
        if (showTravelShopHint)
        {
            if (shouldGetTravelShopDataInGameLobby)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage("001000059".ToLocalizationString(), 1f);
            }
            // showTravelShopHint is cleared whether or not the toast was shown, so the hint is
            // checked at most once per setting.
            showTravelShopHint = false;
        }
    }

    /// <summary>
    /// Returns the first guardian in enumeration order whose guardian_using is 1. Returns an empty
    /// string when there is none or guardian data is not loaded.
    /// </summary>
    public string GetUsingGuardian()
    {
        APIClass.Player_Guardian playerGuardianData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian();
        if (playerGuardianData != null)
        {
            foreach (string guardianId in playerGuardianData.guardian_data.data_Dict.Keys)
            {
                if (playerGuardianData.guardian_data.GetData(guardianId).guardian_using == 1)
                {
                    return guardianId;
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Writes straight into GameAPI's guardian data. m_GuardianStatDict is not rebuilt here, and
    /// the getters rebuild only when it is empty.
    /// </summary>
    public void SetFakeGuardianLevel(string guardian_id, int guardian_lv)
    {
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(guardian_id).guardian_lv = guardian_lv;
        // A guardian is marked unlocked exactly when its level is above 0.
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(guardian_id).guardian_unlock = guardian_lv > 0 ? 1 : 0;
    }

    /// <summary>
    /// Clears guardian_using on every guardian, then sets it on the given one, so afterwards only
    /// that guardian is marked in use.
    /// </summary>
    public void SetFakeGuardianUsing(string guardian_id)
    {
        foreach (string guardianKey in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.data_Dict.Keys)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(guardianKey).guardian_using = 0;
        }

        // The target guardian must exist in guardian data.
        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(guardian_id).guardian_using = 1;
    }

    /// <summary>
    /// Collects the stat bonus of each open fate of type 1 or 3. Type 2 fates grant no stat here;
    /// GetCharacterSkill uses them for the skill swap instead.
    /// </summary>
    public Dictionary<int, APIClass.Master_Data_Char.Soul_Data> GetUnitFateValue(string unit_id)
    {
        Dictionary<int, APIClass.Master_Data_Char.Soul_Data> unitFateValues = new Dictionary<int, APIClass.Master_Data_Char.Soul_Data>();
        foreach (string fateId in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_fate_data.GetData(unit_id).fates)
        {
            // CheckFateOpen decides whether each fate is open.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).type == 1 || MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).type == 3)
            {
                if (DataManager.Instance.CheckFateOpen(unit_id, fateId))
                {
                    APIClass.Master_Data_Char.Soul_Data newFateValue = new APIClass.Master_Data_Char.Soul_Data();

                    newFateValue.value_type = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).property;
                    newFateValue.value_addition = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).prop_value;
                    // Keyed by stat type, so two open fates boosting the same stat make Add throw
                    // ArgumentException.
                    unitFateValues.Add(newFateValue.value_type, newFateValue);
                }
            }
        }
        return unitFateValues;


    }

    /// <summary>
    /// 命书的 角色實際屬性
    /// </summary>
    /// <param name="unitID"></param>
    /// <param name="type"></param>
    /// <returns></returns>
    public float GetFateStatValue(string unitID, ENUM.StatType type)
    {
        // Rebuilt on every call. Returns 0 when no open fate boosts this stat.
        Dictionary<int, APIClass.Master_Data_Char.Soul_Data> unitFateValue = GetUnitFateValue(unitID);
        if (unitFateValue.ContainsKey((int)type))
        {
            return unitFateValue[(int)type].value_addition;
        }
        return 0;
    }
    /// <summary>
    /// 是否達成羈絆條件
    /// </summary>
    /// <param name="unit_id"></param>
    /// <param name="fateId"></param>
    /// <returns></returns>
    public bool CheckFateOpen(string unit_id, string fateId)
    {
        // Type 1 fates open when the player owns every unit listed in para_list. Type 2 opens when
        // the unit's weapon star level is above 0. Type 3 opens when the equipment slot named by
        // para_list[0] has a star level above 0. Other types stay closed. Types 2 and 3 read unit
        // data, so the unit must be owned.
        bool setBool = false;
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).type == 1)
        {
            //需要羈絆
            int totalUnitCount = 0;
            int ownUnitCount = 0;
            // Counts owned units whose id appears in para_list.
            foreach (string checkUnit in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
            {
                //確認對應角色是否已解鎖
                for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).para_list.Length; i++)
                {
                    if (checkUnit == MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).para_list[i])
                    {
                        ownUnitCount += 1;
                    }
                }
            }
            //需求數量加總
            foreach (string needUnitId in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).para_list)
            {
                // Entries of "0" are empty placeholders and are not required. For example,
                // ["1001", "1002", "0"] requires 2 units.
                if (needUnitId != "0")
                {
                    totalUnitCount += 1;
                }
            }
            // Owning both 1001 and 1002 gives 2 of 2 and opens the fate.
            if (ownUnitCount == totalUnitCount)
            {
                setBool = true;
            }
            else
            {
                setBool = false;
            }
        }
        else if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).type == 2)
        {
            //自身條件
            if (DataManager.Instance.GetEquipStarLevel(unit_id, EquipType.Weapon) > 0)
            {
                setBool = true;
            }
            else
            {
                setBool = false;
            }
        }
        else if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).type == 3)
        {
            //需要裝備達成
            if (DataManager.Instance.GetEquipStarLevel(unit_id, ((EquipType)Utility.LoadInt(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).para_list[0], 0))) > 0)
            {
                setBool = true;
            }
            else
            {
                setBool = false;
            }
        }
        return setBool;
    }

    /// <summary>
    /// 設定命書開放 mark
    /// </summary>
    /// <param name="specialRecord"></param>
    public void SetFakeFate(string unit_id, bool[] isOpenArray)
    {
        // Stores the caller's array itself. Its positions follow the unit's full fate list, type-2
        // fates included.
        if (FateFakeOpenDic.ContainsKey(unit_id))
        {
            FateFakeOpenDic[unit_id] = isOpenArray;
        }
        else
        {
            FateFakeOpenDic.Add(unit_id, isOpenArray);
        }
    }

    public Dictionary<int, APIClass.Master_Data_Char.Soul_Data> GetFakeUnitFateValue(string unit_id)
    {

        // Same result shape as GetUnitFateValue, but open state comes from the flags set by
        // SetFakeFate.
        Dictionary<int, APIClass.Master_Data_Char.Soul_Data> unitFateValues = new Dictionary<int, APIClass.Master_Data_Char.Soul_Data>();
        int fateIndex = 0;
        foreach (string fateId in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().char_fate_data.GetData(unit_id).fates)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).type == 1 || MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).type == 3)
            {
                // SetFakeFate must have been called for this unit first; otherwise the indexer
                // throws KeyNotFoundException. The flag array must reach every fate position.
                if (FateFakeOpenDic[unit_id][fateIndex] == true)
                {
                    APIClass.Master_Data_Char.Soul_Data newFateValue = new APIClass.Master_Data_Char.Soul_Data();
                    newFateValue.value_type = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).property;
                    newFateValue.value_addition = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().fate_data.GetData(fateId).prop_value;
                    unitFateValues.Add(newFateValue.value_type, newFateValue);
                }
            }
            // The index advances for every fate, type 2 included, so flag positions line up with
            // the full fate list.
            fateIndex += 1;
        }
        return unitFateValues;
    }

    public float GetFakeFateStatValue(string unitID, ENUM.StatType type)
    {
        // Returns the fake bonus for one stat, or 0.
        Dictionary<int, APIClass.Master_Data_Char.Soul_Data> unitFateValue = GetFakeUnitFateValue(unitID);
        foreach (int key in unitFateValue.Keys)
        {
            if ((int)type == key)
            {
                return unitFateValue[key].value_addition;
            }
        }

        return 0f;
    }

    public APIClass.Dungeon_List.DungeonList_Data GetDungeonData(string key)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().stage_list.GetData(key);
    }

    public bool CheckHaveUnit(string id)
    {
        return MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.ContainsKey(id);
    }

    /// <summary>
    /// Computes the stat bonus from intimacy. Each grade's degree rows pair a stat type with a
    /// per-level value, and the bonus adds up each grade's value over the levels spent in that
    /// grade.
    /// </summary>
    public float GetCharRelationshipStat(string unit_id, ENUM.StatType type, int favorite_lv = -99)
    {



        // An explicit level 0 gives no bonus.
        if (favorite_lv == 0)
        {
            return 0;
        }
        APIClass.Master_Data_Char.Role_Ambiguous_Value_Data mAmbiguousValueData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().role_ambiguous_value_data.GetData(unit_id);
        // -99 means "use the unit's current favorite_lv", so the unit must be owned.
        if (favorite_lv == -99)
        {
            favorite_lv = (int)MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unit_id).favorite_lv;
        }
        // The grade for this level comes from the intimacy level table. The grade thresholds are
        // built once, on first need.
        APIClass.Master_Data_Seldom.Intimacy_Lv_Data mIntimacyLvData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().intimacy_lv_data.GetData(favorite_lv.ToString());
        //一個可以得到羈絆等級 和等級上限的方法
        if (RelationshipGradeOfMaxLevel_Dic.Count <= 0)
        {
            CalculateRelationGradeOfMaxLevel();
        }
        Dictionary<int, Dictionary<StatType, float>> DegreeDic = new Dictionary<int, Dictionary<StatType, float>>();

        // Collects degree rows for grades 1 up to the current grade.
        for (int degreeIndex = 1; degreeIndex <= mIntimacyLvData.grade; degreeIndex += 1)
        {
            Dictionary<StatType, float> tempDic = new Dictionary<StatType, float>();

            for (int i = 0; i < mAmbiguousValueData.degree[degreeIndex.ToString()].Length; i++)
            {
                // Row element 0 is the stat type and element 1 is the per-level value.
                tempDic.Add((ENUM.StatType)(int)mAmbiguousValueData.degree[degreeIndex.ToString()][i][0], (float)mAmbiguousValueData.degree[degreeIndex.ToString()][i][1]);
            }
            DegreeDic.Add(degreeIndex, tempDic);
        }

        // When no grade reached so far lists the stat, the bonus is 0.
        bool hasType = false;
        foreach (int key in DegreeDic.Keys)
        {

            foreach (StatType rankKey in DegreeDic[key].Keys)
            {
                if (rankKey == type)
                {
                    hasType = true;
                    break;
                }
            }
        }
        if (!hasType)
        {
            return 0;
        }


        float themeValue = 0;

        // Within grade 1 the bonus is simply level × value. For example, level 7 with 2 per level
        // gives 14.
        if (mIntimacyLvData.grade == 1)
        {
            themeValue = favorite_lv * DegreeDic[1][type];
        }
        else
        {
            // Grades that do not list the stat are skipped.
            for (int index = 1; index <= mIntimacyLvData.grade; index++)
            {
                if (!DegreeDic[index].ContainsKey(type))
                {

                }
                else if (index < mIntimacyLvData.grade && DegreeDic[index].ContainsKey(type))
                {
                    if (index == 1)
                    {
                        // Grade 1 contributes its full level span. For example, a grade-1 maximum
                        // of 10 at 2 per level gives 20.
                        themeValue += DegreeDic[index][type] * RelationshipGradeOfMaxLevel_Dic[index];
                    }
                    else
                    {
                        // A full middle grade contributes the width of its level span, this
                        // grade's maximum minus the previous one's.
                        themeValue += DegreeDic[index][type] * (RelationshipGradeOfMaxLevel_Dic[index] - RelationshipGradeOfMaxLevel_Dic[index - 1]);
                    }

                }
                else
                {
                    // The current grade contributes only the levels reached inside it. For
                    // example, grade 1 ends at 10, level 14 at 3 per level adds 12, for 20 + 12 =
                    // 32 in total.
                    themeValue += ((int)favorite_lv - RelationshipGradeOfMaxLevel_Dic[index - 1]) * DegreeDic[index][type];
                }
            }

        }

        return themeValue;
    }
    /// <summary>
    /// 建立羈絆的等級和最大經驗值數之關係
    /// </summary>
    public void CalculateRelationGradeOfMaxLevel()
    {
        // Intimacy levels are read under keys "1" to Count. Each grade maps to the last level
        // before the grade changes.
        APIClass.Master_Data_Seldom masterDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom();
        for (int i = 1; i <= masterDatas.intimacy_lv_data.Count; i += 1)
        {
            // For example, grades by level [1, 1, 1, 2, 2, 3] give {1: 3, 2: 5, 3: 6}. A grade
            // that appears again after another grade makes Add throw ArgumentException.
            if (i + 1 <= masterDatas.intimacy_lv_data.Count)
            {
                if (masterDatas.intimacy_lv_data.GetData(i.ToString()).grade != masterDatas.intimacy_lv_data.GetData((i + 1).ToString()).grade)
                {
                    RelationshipGradeOfMaxLevel_Dic.Add(masterDatas.intimacy_lv_data.GetData(i.ToString()).grade, i);
                }
            }
            else
            {
                // The final level always closes the last grade. The map is only ever added to, so
                // callers run this only while the map is empty.
                RelationshipGradeOfMaxLevel_Dic.Add(masterDatas.intimacy_lv_data.GetData(i.ToString()).grade, i);
            }
        }
    }

    /// <summary>
    /// 角色下一好感度要的經驗數
    /// </summary>
    /// <param name="unit_Id"></param>
    /// <returns></returns>
    public int CharNextFavoriteExp(string unit_Id)
    {
        APIClass.Master_Data_Seldom masterDatas = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom();

        // The exp multiplier is set by talent: SSR 1, SR 2, R 3, N 4. A talent outside these four
        // throws KeyNotFoundException.
        Dictionary<int, float> talant_dic = new Dictionary<int, float>() {
            { (int)CharacterTalent.SSR, 1}, { (int)CharacterTalent.SR, 2 }, { (int)CharacterTalent.R, 3 }, { (int)CharacterTalent.N, 4 }
        };
        if (RelationshipGradeOfMaxLevel_Dic.Count <= 0)
        {
            CalculateRelationGradeOfMaxLevel();
        }

        int FavoriteLevel = (int)GetUnitData(unit_Id).favorite_lv;

        // The entry under key Count is the highest grade's maximum, assuming grades are numbered 1
        // to Count, which makes it the top level overall.
        int maxLevelDictionaryKey = RelationshipGradeOfMaxLevel_Dic[RelationshipGradeOfMaxLevel_Dic.Count];
        // At the top level, the next level stays at the current one, so the exp shown is the top
        // level's requirement.
        int nextLevel = (FavoriteLevel + 1) > maxLevelDictionaryKey ? FavoriteLevel : (FavoriteLevel + 1);
        float TotalExp = masterDatas.intimacy_lv_data.GetData(nextLevel.ToString()).exp * talant_dic[(int)GetCharacterData(unit_Id).talent];
        // The exp is rounded up. For example, 33.5 × 2 = 67 and 100 × 3 = 300.
        return Utility.LoadInt(Mathf.Ceil(TotalExp), 0);
    }
    /// <summary>
    /// Sums the bonus sources outside the character's base stats for each stat type. Id "0" returns
    /// an empty map. favorite_lv is passed on to the relationship bonus, where -99 means the unit's
    /// current level.
    /// </summary>
    public Dictionary<ObscuredString, ObscuredFloat> OtherBonus(string id, int favorite_lv = -99)
    {
        Dictionary<ObscuredString, ObscuredFloat> result = new Dictionary<ObscuredString, ObscuredFloat>();
        if (id == "0")
        {
            return result;
        }
        // Covers stat values 0 to 35, keyed by the enum name string. A value with no named member
        // would be keyed by its digits, which is what Enum.ToString gives for it.
        for (int i = 0; i < 36; i++)
        {
            ENUM.StatType key = (StatType)i;
            if (!result.ContainsKey(key.ToString()))
            {
                result.Add(key.ToString(), 0f);
            }
            // The guardian part is the total of all unlocked guardians and does not depend on id.
            // Each of the other sources recomputes its data on every pass, so one call rebuilds
            // the soul and fate maps 36 times.
            result[key.ToString()] += GetAllGuardianStat((StatType)i);
            result[key.ToString()] += GetFateStatValue(id, (StatType)i);
            result[key.ToString()] += GetSoulStatValue(id, (StatType)i);
            result[key.ToString()] += GetSoulWeaponStatValue(id, (StatType)i);
            result[key.ToString()] += GetCharRelationshipStat(id, (StatType)i, favorite_lv);
            result[key.ToString()] += GetPracticeStat(id, (StatType)i);
        }
        return result;
    }
    /// <summary>
    /// A null or empty partyIndex that is not a party key falls back to the active party in
    /// use_party.
    /// </summary>
    public int GetPartyPower(string partyIndex = null)
    {
        int num = 0;
        if (partyIndex == null)
        {
            partyIndex = string.Empty;
        }
        int[] charIndex;
        // An empty string that is itself a party key is used as given.
        if (partyIndex == string.Empty && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data.ContainsKey(partyIndex) == false)
        {
            string nowUseParty = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().use_party.ToString();
            charIndex = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[nowUseParty];
        }
        else
        {
            charIndex = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[partyIndex];
        }
        for (int i = 0; i < charIndex.Length; i++)
        {
            if ((int)charIndex[i] != 0)
            {
                // Adds each member's stored power field, skipping empty slots. For example, slots
                // [1001, 0, 1003] with powers 500 and 700 give 1200.
                num += (int)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(charIndex[i].ToString()).power;

            }
        }
        return num;
    }

    /// <summary>
    /// Counts the non-empty slots of the named party.
    /// </summary>
    public int GetPartyUnitCount(string partyIndex)
    {
        int count = 0;

        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[partyIndex].Length; i++)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data[partyIndex][i] != 0)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Computed through CharacterStatManager for owned units and 0 otherwise, unlike GetPartyPower,
    /// which reads the stored power field.
    /// </summary>
    public int GetUnitPower(string id)
    {
        int unitPower = 0;
        if (CheckHaveUnit(id))
        {
            unitPower = MonoBehaviourSingleton<CharacterStatManager>.Instance.GetPower(id);
        }
        return unitPower;
    }

    /// <summary>
    /// Returns false at the first unowned id, and true for an empty array.
    /// </summary>
    public bool CheckCollectionComplete(int[] unitarray)
    {
        bool complete = true;
        foreach (int id in unitarray)
        {
            if (!CheckHaveUnit(id.ToString()))
            {
                return false;
            }
        }
        return complete;
    }

    /// <summary>
    /// Checks whether a gacha item reward is fragments of a character the player already owns, in
    /// exactly that character's frag_replace quantity.
    /// </summary>
    public bool CheckRePlaceFrag(APIClass.Gacha_Draw.Draw_List reward)
    {
        string rewardId = reward.reward_id;
        if (GetRewardType(reward.reward_type) == GACHA_REWARD_TYPE.Item &&
            GetItemData(rewardId).type == 3)
        {
            // Item type 3 marks fragment items. The character id is the reward id with "frag_"
            // removed, so "frag_1001" gives "1001".
            if (CheckHaveUnit(rewardId.Replace("frag_", string.Empty)))
            {
                // The quantity must equal frag_replace exactly; any other amount returns false.
                if (reward.reward_qty == (int)GetCharacterData(rewardId.Replace("frag_", string.Empty)).frag_replace)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
