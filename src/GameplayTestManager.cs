/*
 * Keeps a test party of up to five characters, each with equipment, soul weapons, souls, skill and
 * practice levels, fate flags and bonus values, stored as JSON in PlayerPrefs under "party" and
 * mirrored into DataManager through its SetFake calls. LoadPartyData either rebuilds the party
 * from that JSON and pushes each filled slot into DataManager, or builds a default party. Every
 * Set method loads on first use, changes one slot, mirrors the change where needed, then rewrites
 * the whole JSON through SaveParty. GetMasterData and GetEditorData lock buttons, chain API
 * callbacks, and unlock and run the caller's action only on the success path. Update lets F1 show
 * or hide the editor test popup.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using ElneRo;
using CodeStage.AntiCheat.ObscuredTypes;

using ENUM;
/// <summary>
/// Singleton component whose state lives in m_PartyTest; OnAwake keeps it alive across scene loads.
/// </summary>
public class GameplayTestManager : MonoBehaviourSingleton<GameplayTestManager>
{
    /// <summary>
    /// Stays null until Load or a Set method runs; SaveParty does not load on its own, so it needs
    /// this set first.
    /// </summary>
    private PartyTest      m_PartyTest = null;

    public PartyTest Party { get { return m_PartyTest; } }

    /// <summary>
    /// Replaces the whole in-memory party with the stored or default one, discarding unsaved
    /// changes.
    /// </summary>
    public void Load()
    {
        m_PartyTest = LoadPartyData();
    }

    //파티 세팅
    public void SetParty( string index, string id, int level, int star_lv, int quality_lv )
    {
        // Lazy load, so the first Set call on a fresh session reads PlayerPrefs before changing
        // anything.
        if ( m_PartyTest == null ) Load();

        m_PartyTest.character.GetData( index ).id = id;
        m_PartyTest.character.GetData( index ).level = level;
        m_PartyTest.character.GetData( index ).star_lv = star_lv;
        m_PartyTest.character.GetData( index ).quality_lv = quality_lv;

        // An id of "0" marks an empty slot (the GetNewCharacter default), so fate is pushed only
        // for a real character.
        if ( id != "0" ) MonoBehaviourSingleton<DataManager>.Instance.SetFakeFate( m_PartyTest.character.GetData( index ).id, m_PartyTest.character.GetData( index ).fate );

        // The bonus values depend on the character id, so they are recomputed after the id may
        // have changed.
        SetOther( index );

        SaveParty();
    }

    //선호도 레벨 세팅
    public void SetFavoriteLV( string index, int favorite_lv )
    {
        if ( m_PartyTest == null ) Load();

        m_PartyTest.character.GetData( index ).favorite_lv = favorite_lv;

        SetOther( index );

        SaveParty();
    }

    //혼의 무기 세팅
    public void SetSoulWeapon( string index, string id, int level, int space )
    {
        if ( m_PartyTest == null ) Load();

        // When Utility.StringCheck rejects the id, nothing is stored, mirrored or saved.
        if ( !Utility.StringCheck( id ) ) return;

        // Space is 1-based while slot keys are 0-based, e.g. space 3 writes slot "2".
        int indexNumber = space - 1;
        m_PartyTest.character.GetData( index ).soulWeapon.GetData( indexNumber.ToString() ).id = id;
        m_PartyTest.character.GetData( index ).soulWeapon.GetData( indexNumber.ToString() ).lv = level;
        m_PartyTest.character.GetData( index ).soulWeapon.GetData( indexNumber.ToString() ).space = space;

        MonoBehaviourSingleton<DataManager>.Instance.SetFakeSoulWeapontoUnit( m_PartyTest.character.GetData( index ).id, id, level, space );

        SaveParty();
    }

    //혼 세팅
    public void SetSoul( string index, string id, int level, int space )
    {
        if ( m_PartyTest == null ) Load();

        if ( !Utility.StringCheck( id ) ) return;

        int indexNumber = space - 1;
        m_PartyTest.character.GetData( index ).soul.GetData( indexNumber.ToString() ).id = id;
        m_PartyTest.character.GetData( index ).soul.GetData( indexNumber.ToString() ).lv = level;
        m_PartyTest.character.GetData( index ).soul.GetData( indexNumber.ToString() ).space = space;
        
        MonoBehaviourSingleton<DataManager>.Instance.SetFakeSoultoUnit( m_PartyTest.character.GetData( index ).id, id, level, space );

        SaveParty();
    }

    /// <summary>
    /// Recomputes the "other" bonus from the character's id and favorite_lv through
    /// DataManager.OtherBonus; it does not save, so its callers save afterwards.
    /// </summary>
    public void SetOther( string index )
    {
        if ( m_PartyTest == null ) Load();
        m_PartyTest.character.GetData( index ).other = MonoBehaviourSingleton<DataManager>.Instance.OtherBonus( m_PartyTest.character.GetData( index ).id, m_PartyTest.character.GetData( index ).favorite_lv );
    }

    //운명 개방 세팅
    public void SetFate( string index, int fateIndex, bool isOn )
    {
        if ( m_PartyTest == null ) Load();

        // Fate must hold six flags; a null or shorter array is replaced by a fresh all-false
        // array, so any earlier flags in it are lost. fateIndex must be 0 to 5.
        if (m_PartyTest.character.GetData( index ).fate == null || m_PartyTest.character.GetData( index ).fate.Length < 6)
        {
            m_PartyTest.character.GetData( index ).fate = new bool[6] ;
        } 
        m_PartyTest.character.GetData( index ).fate[fateIndex] = isOn;

        // The whole fate array is pushed, not just the changed flag.
        MonoBehaviourSingleton<DataManager>.Instance.SetFakeFate( m_PartyTest.character.GetData( index ).id, m_PartyTest.character.GetData( index ).fate );

        SaveParty();
    }

    //장비 세팅
    public void SetEquipment( string charIndex, string index, int level, int star_lv, int quality_lv )
    {
        if ( m_PartyTest == null ) Load();

        // Equipment keys are "0" to "5", the same range SaveParty reads back.
        m_PartyTest.character.GetData( charIndex ).equipment.GetData( index ).level = level;
        m_PartyTest.character.GetData( charIndex ).equipment.GetData( index ).star_lv = star_lv;
        m_PartyTest.character.GetData( charIndex ).equipment.GetData( index ).quality_lv = quality_lv;

        SaveParty();
    }

    //연습 레벨 세팅
    public void SetPracticeLevel( string index, int practiceIndex, int level, Dictionary<string, int> practiceDict )
    {
        if ( m_PartyTest == null ) Load();

        // practiceIndex must fit practice_lvs, which has four entries in a default character.
        m_PartyTest.character.GetData( index ).practice_lvs[practiceIndex] = level;

        // The caller supplies the full practice dictionary; only the single level is stored
        // locally.
        MonoBehaviourSingleton<DataManager>.Instance.SetFakePracticeData( m_PartyTest.character.GetData( index ).id, practiceDict );

        SaveParty();
    }

    //스킬 레벨 세팅
    public void SetSkillLevel( string index, int skillIndex, int level )
    {
        if ( m_PartyTest == null ) Load();

        // skill_lvs has seven entries in a default character, so skillIndex 0 to 6 fits.
        m_PartyTest.character.GetData( index ).skill_lvs[skillIndex] = level;

        SaveParty();
    }

    /// <summary>
    /// Chain: Convert_Editor_Data, then OnConvert, then Editor_Data, then OnMaster_Data, then
    /// ReplaceMasterData, which unlocks buttons and invokes the action carried along as userData.
    /// </summary>
    public void GetMasterData( UnityAction action = null )
    {
        GameManager.Instance.SetButtonLock( true );
        GameAPI.Instance.Convert_Editor_Data( OnConvert, true, action  );
    }

    /// <summary>
    /// Same chain as GetMasterData but starting at Editor_Data, skipping the convert step.
    /// </summary>
    public void GetEditorData(UnityAction action = null)
    {
        GameManager.Instance.SetButtonLock(true);
        GameAPI.Instance.Editor_Data( OnMaster_Data, true, action );
    }

    void OnConvert( bool isSuccess,int errorCode, object userData)
    {
        // When isSuccess is false the chain stops here and the action is not invoked.
        if ( isSuccess )
        {
            UnityAction action = (UnityAction)userData;
            GameAPI.Instance.Editor_Data( OnMaster_Data, true, action );
        }
    }

    /// <summary>
    /// Builds plain Hashtables mirroring PartyTest so MiniJSON can encode them; every character is
    /// expected to have sub-slots "0" to "5" for equipment, soul weapons and souls.
    /// </summary>
    public void SaveParty()
    {
        Hashtable characters = new Hashtable();
        
        foreach ( string index in m_PartyTest.character.data_Dict.Keys)
        {
            Hashtable equipCharacter = new Hashtable();
            for ( int i = 0; i < 6; i++ )
            {
                equipCharacter.Add( i.ToString(), new Hashtable()
                    {
                        {"level", m_PartyTest.character.GetData( index ).equipment.GetData( i.ToString() ).level},
                        {"star_lv", m_PartyTest.character.GetData( index ).equipment.GetData( i.ToString() ).star_lv},
                        {"quality_lv", m_PartyTest.character.GetData( index ).equipment.GetData( i.ToString() ).quality_lv},
                    } );
            }

            Hashtable soulWeaponCharacter = new Hashtable();
            for ( int i = 0; i < 6; i++ )
            {
                soulWeaponCharacter.Add( i.ToString(), new Hashtable()
                {
                    {"lv", m_PartyTest.character.GetData( index ).soulWeapon.GetData( i.ToString() ).lv},
                    {"id", m_PartyTest.character.GetData( index ).soulWeapon.GetData( i.ToString() ).id},
                    {"space", m_PartyTest.character.GetData( index ).soulWeapon.GetData( i.ToString() ).space},
                } );
            }

            Hashtable soulCharacter = new Hashtable();
            for ( int i = 0; i < 6; i++ )
            {
                soulCharacter.Add( i.ToString(), new Hashtable()
                {
                    {"lv", m_PartyTest.character.GetData( index ).soul.GetData( i.ToString() ).lv},
                    {"id", m_PartyTest.character.GetData( index ).soul.GetData( i.ToString() ).id},
                    {"space", m_PartyTest.character.GetData( index ).soul.GetData( i.ToString() ).space},
                } );
            }

            // Obscured values are cast to plain int and string, and the level arrays copied to int
            // arrays, so the JSON holds ordinary values that JSONPopulate can read back into
            // PartyTest.
            characters.Add( index, new Hashtable()
                    {
                        {"id", (string)m_PartyTest.character.GetData( index ).id},
                        {"level", (int)m_PartyTest.character.GetData( index ).level},
                        {"star_lv", (int)m_PartyTest.character.GetData( index ).star_lv},
                        {"quality_lv", (int)m_PartyTest.character.GetData( index ).quality_lv},
                        {"favorite_lv", (int)m_PartyTest.character.GetData( index ).favorite_lv},
                        {"equipment", equipCharacter },
                        {"skill_lvs",ConvertToIntArray( m_PartyTest.character.GetData( index ).skill_lvs )},
                        {"practice_lvs",ConvertToIntArray( m_PartyTest.character.GetData( index ).practice_lvs )},
                        {"fate",m_PartyTest.character.GetData( index ).fate },
                        {"soulWeapon", soulWeaponCharacter },
                        {"soul", soulCharacter },
                    } );
        }

        Hashtable data = new Hashtable();
        data.Add( "character", characters );
        
        Debug.Log( "SaveTable : " + MiniJSON.jsonEncode( data ) );

        // Overwrites the previously stored party in full on every save.
        PlayerPrefs.SetString( "party", MiniJSON.jsonEncode( data ) );
       
    }

    /// <summary>
    /// F1 only toggles a popup that is already active; it never opens one that is not.
    /// </summary>
    void Update()
    {
        // F1 키
        if ( Input.GetKeyUp( KeyCode.F1 ) )
        {
            var popup = PanelManager.Instance.GetPopPanelScript<Popup_EditorTest>( PopPanelType.EditorTest );
            if ( popup != null && popup.gameObject.activeSelf )
            {
                if ( popup.IsHide )
                {
                    PanelManager.Instance.GetPopPanelScript<Popup_EditorTest>( PopPanelType.EditorTest ).Show();
                }
                else
                {
                    PanelManager.Instance.GetPopPanelScript<Popup_EditorTest>( PopPanelType.EditorTest ).Hide();
                }
            }
        }
    }

    void GetCustomMasterData(UnityAction action = null)
    {
        ReplaceMasterData( action );
    }

    /// <summary>
    /// On success, passes the action from userData on to ReplaceMasterData.
    /// </summary>
    void OnMaster_Data( bool isSuccess, int errorCode, object userData )
    {
        if ( isSuccess )
        {
            UnityAction action = (UnityAction)userData;
            GetCustomMasterData( action );
        }
    }

    /// <summary>
    /// End of the data chain: unlocks buttons locked by GetMasterData or GetEditorData, then runs
    /// the optional callback.
    /// </summary>
    private void ReplaceMasterData( UnityAction action = null )
    {
        GameManager.Instance.SetButtonLock( false );

        if ( action != null ) action();
    }

    /// <summary>
    /// Copies element by element through ObscuredInt's implicit conversion, e.g. default skill
    /// levels {1,1,1,1,1,1,0} become the same plain int array.
    /// </summary>
    private int[] ConvertToIntArray( ObscuredInt[] target )
    {
        int[] intArray = new int[target.Length];
        for ( int i = 0; i < target.Length; i++ )
        {
            intArray[i] = target[i];
        }
        return intArray;
    }

    /// <summary>
    /// Returns the party and also stores it in m_PartyTest, and saves in both branches, so a first
    /// run writes the defaults to PlayerPrefs.
    /// </summary>
    private PartyTest LoadPartyData()
    {
        string partyData = PlayerPrefs.GetString( "party", string.Empty );
        if ( Utility.StringCheck( partyData ) )
        {
            // Assigned before the loops below because SetSoulWeapon, SetSoul and SetOther read
            // m_PartyTest, and seeing null there would make them call Load again.
            m_PartyTest = (PartyTest)ApiGenerator.Instance.JSONPopulate( partyData, typeof( PartyTest ) );

            //저장된 파티에 들어있는 캐릭터들의 혼 or 무기 정보를 확인해 엡솔루트에 직접 넣어준다.
            foreach (string key in m_PartyTest.character.data_Dict.Keys)
            {
                // Empty slots ("0") are skipped, so nothing is mirrored into DataManager for them.
                if (m_PartyTest.character.GetData(key).id != "0")
                {
                    string id = (string)m_PartyTest.character.GetData(key).id;

                    //무기
                    foreach (string soulWeapon_key in m_PartyTest.character.GetData(key).soulWeapon.data_Dict.Keys)
                    {
                        // Feeds each stored slot back through SetSoulWeapon so DataManager gets
                        // the data; that method rewrites the same slot and saves once per slot.
                        SetSoulWeapon(key , m_PartyTest.character.GetData(key).soulWeapon.GetData(soulWeapon_key).id
                            , m_PartyTest.character.GetData(key).soulWeapon.GetData(soulWeapon_key).lv 
                            , m_PartyTest.character.GetData(key).soulWeapon.GetData(soulWeapon_key).space);
                    }

                    //혼
                    foreach (string soul_key in m_PartyTest.character.GetData(key).soul.data_Dict.Keys)
                    {
                        SetSoul(key, m_PartyTest.character.GetData(key).soul.GetData(soul_key).id
                            , m_PartyTest.character.GetData(key).soul.GetData(soul_key).lv
                            , m_PartyTest.character.GetData(key).soul.GetData(soul_key).space);
                    }

                    //특성
                    ApiGenerator.Dict<APIClass.Master_Data_Char.Practice_Data> practiceDatas = GameAPI.Instance.GetMaster_Data_Char().practice_data;
                    // Practice levels are mirrored only when master data lists a practice entry
                    // for this character id.
                    if(practiceDatas.ContainsKey(id))
                    {
                        Dictionary<string, int> practiceDict = new Dictionary<string, int>();

                        int i = 0;
                        foreach( string type in practiceDatas.GetData(id).value_type.data_Dict.Keys )
                        {
                            // Levels are paired with practice types by enumeration order: the
                            // first type gets practice_lvs[0], the second practice_lvs[1], so
                            // practice_lvs needs at least as many entries as there are types.
                            practiceDict.Add(type, m_PartyTest.character.GetData(key).practice_lvs[i]);
                            i++;
                        }

                        MonoBehaviourSingleton<DataManager>.Instance.SetFakePracticeData( id, practiceDict );

                    }

                    //운명

                    MonoBehaviourSingleton<DataManager>.Instance.SetFakeFate( id , m_PartyTest.character.GetData( key ).fate );

                    SetOther( key );
                }
            }
        }
        else
        {
            // No stored JSON: builds five empty characters keyed "0" to "4".
            m_PartyTest = new PartyTest();
            m_PartyTest.character = new ApiGenerator.Dict<PartyTest.Character>();
            m_PartyTest.character.data_Dict = new Dictionary<string, System.Object>();
            m_PartyTest.character.data_Dict.Add( "0", GetNewCharacter() );
            m_PartyTest.character.data_Dict.Add( "1", GetNewCharacter() );
            m_PartyTest.character.data_Dict.Add( "2", GetNewCharacter() );
            m_PartyTest.character.data_Dict.Add( "3", GetNewCharacter() );
            m_PartyTest.character.data_Dict.Add( "4", GetNewCharacter() );

            foreach (string key in m_PartyTest.character.data_Dict.Keys)
            {
                //임시 값
                int soulWeapon_space = 0;
                // Counters give the six soul weapon and six soul slots spaces 0 to 5, matching
                // their keys.
                int soul_space = 0;

                //장비 정보
                m_PartyTest.character.GetData( key ).equipment = new ApiGenerator.Dict<PartyTest.Equipment>();
                m_PartyTest.character.GetData( key ).equipment.data_Dict = new Dictionary<string, System.Object>();
                m_PartyTest.character.GetData( key ).equipment.data_Dict.Add( "0" , GetNewEquipment() );
                m_PartyTest.character.GetData( key ).equipment.data_Dict.Add( "1" , GetNewEquipment() );
                m_PartyTest.character.GetData( key ).equipment.data_Dict.Add( "2" , GetNewEquipment() );
                m_PartyTest.character.GetData( key ).equipment.data_Dict.Add( "3" , GetNewEquipment() );
                m_PartyTest.character.GetData( key ).equipment.data_Dict.Add( "4" , GetNewEquipment() );
                m_PartyTest.character.GetData( key ).equipment.data_Dict.Add( "5" , GetNewEquipment() );

                //혼의 무기 정보
                m_PartyTest.character.GetData( key ).soulWeapon = new ApiGenerator.Dict<PartyTest.SoulWeapon>();
                m_PartyTest.character.GetData( key ).soulWeapon.data_Dict = new Dictionary<string, System.Object>();
                m_PartyTest.character.GetData( key ).soulWeapon.data_Dict.Add( "0", GetNewSoulWeapon( soulWeapon_space++ ) );
                m_PartyTest.character.GetData( key ).soulWeapon.data_Dict.Add( "1", GetNewSoulWeapon( soulWeapon_space++ ) );
                m_PartyTest.character.GetData( key ).soulWeapon.data_Dict.Add( "2", GetNewSoulWeapon( soulWeapon_space++ ) );
                m_PartyTest.character.GetData( key ).soulWeapon.data_Dict.Add( "3", GetNewSoulWeapon( soulWeapon_space++ ) );
                m_PartyTest.character.GetData( key ).soulWeapon.data_Dict.Add( "4", GetNewSoulWeapon( soulWeapon_space++ ) );
                m_PartyTest.character.GetData( key ).soulWeapon.data_Dict.Add( "5", GetNewSoulWeapon( soulWeapon_space++ ) );

                //혼 정보
                m_PartyTest.character.GetData( key ).soul = new ApiGenerator.Dict<PartyTest.Soul>();
                m_PartyTest.character.GetData( key ).soul.data_Dict = new Dictionary<string, System.Object>();
                m_PartyTest.character.GetData( key ).soul.data_Dict.Add( "0", GetNewSoul( soul_space++ ) );
                m_PartyTest.character.GetData( key ).soul.data_Dict.Add( "1", GetNewSoul( soul_space++ ) );
                m_PartyTest.character.GetData( key ).soul.data_Dict.Add( "2", GetNewSoul( soul_space++ ) );
                m_PartyTest.character.GetData( key ).soul.data_Dict.Add( "3", GetNewSoul( soul_space++ ) );
                m_PartyTest.character.GetData( key ).soul.data_Dict.Add( "4", GetNewSoul( soul_space++ ) );
                m_PartyTest.character.GetData( key ).soul.data_Dict.Add( "5", GetNewSoul( soul_space++ ) );
            }
        }

        // Writes the loaded or default party back right away, including any bonus values SetOther
        // recomputed.
        SaveParty();

        return m_PartyTest;
    }

    private PartyTest.Character GetNewCharacter()
    {
        // Default character: id "0" marks it empty, six skills at level 1 and a seventh at 0, four
        // practice levels at 0, six fate flags all false.
        return new PartyTest.Character() { id = "0", level = 1, star_lv = 1, quality_lv = 1, favorite_lv = 1,
        skill_lvs = new ObscuredInt[7] { 1, 1, 1, 1, 1, 1 , 0}, 
        practice_lvs = new ObscuredInt[4] {0,0,0,0},
        fate = new bool[6] };
    }

    private PartyTest.Equipment GetNewEquipment()
    {
        return new PartyTest.Equipment() { level = 1, star_lv = 0, quality_lv = 1 };
    }

    private PartyTest.SoulWeapon GetNewSoulWeapon(int space)
    {
        // Soul weapon slots start at level 0 with an empty id.
        return new PartyTest.SoulWeapon() { id = string.Empty, lv = 0,space = space};
    }

    private PartyTest.Soul GetNewSoul(int space)
    {
        // Soul slots start at level 1, unlike soul weapons, with an empty id.
        return new PartyTest.Soul() { id = string.Empty, lv = 1, space = space };
    }

    /// <summary>
    /// Keeps the manager and its party state when scenes change.
    /// </summary>
    protected override void OnAwake()
    {
        DontDestroyOnLoad( gameObject );
    }

    /// <summary>
    /// Shape that JSONPopulate fills from the stored JSON; its field names match the keys SaveParty
    /// writes.
    /// </summary>
    public class PartyTest
    {
        public ApiGenerator.Dict<Character> character;

        public class Character : ApiGenerator.ApiTemplate
        {
            public ObscuredString id;
            public ObscuredInt level;
            public ObscuredInt star_lv;
            public ObscuredInt quality_lv;
            public ObscuredInt favorite_lv;
            public ApiGenerator.Dict<Equipment> equipment;
            public ApiGenerator.Dict<SoulWeapon> soulWeapon;
            public ApiGenerator.Dict<Soul> soul;
            public ObscuredInt[] skill_lvs;
            public ObscuredInt[] practice_lvs;
            /// <summary>
            /// Six opened or closed flags, indexed 0 to 5 by SetFate.
            /// </summary>
            public bool[] fate;
            // 추가 HP, 추가 MP, 치명타 계수, 최종 경감
            public Dictionary<ObscuredString, ObscuredFloat> other;
        }

        public class Equipment : ApiGenerator.ApiTemplate
        {
            public int level;
            public int star_lv;
            public int quality_lv;
        }

        public class SoulWeapon : ApiGenerator.ApiTemplate
        {
            public string id;
            public int lv;
            /// <summary>
            /// 1-based when set through SetSoulWeapon, 0-based in a default slot.
            /// </summary>
            public int space;
        }

        public class Soul : ApiGenerator.ApiTemplate
        {
            public string id;
            public int lv;
            public int space;
        }
    }
}
