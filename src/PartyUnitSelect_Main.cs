/*
 * Runs the character-roster panel. It shows owned characters on a Collected tab and not-yet-owned
 * ones on an Uncollected tab, and opens a per-character detail popup whose buttons lead to other
 * panels. In loads the needed assets, then OnIn and SetInfoTab fill a horizontal scroll list with
 * pooled PartyFrame objects. The lists m_IDList and m_unCollectList, together with their cached
 * counts, decide whether a tab is rebuilt or only refreshed. checkNormalRedPoint supplies three
 * notification flags (enhance, equipment, relationship) that the frames and the detail popup
 * display. nowType must be set before frames are populated, because PopulateCharacter uses it to
 * choose the target list.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using System.Collections.Generic;
using APIClass;

public class PartyUnitSelect_Main : GamePanel
{
    /// <summary>
    /// Pool key used for every frame spawned and despawned by this panel, on both tabs.
    /// </summary>
    private readonly string CHAROBJ = "PartyUnitSelect_Main_CharObj";

    /// <summary>
    /// Sprite for the selected tab; TABSPRITEDARK below is the one for the unselected tab.
    /// </summary>
    private readonly string TABSPRITELIGHT = "common_tab_vertical02";
    private readonly string TABSPRITEDARK = "common_tab_vertical01";
    public GameObject character_Obj;
    public GameObject collected_Obj;
    public GameObject uncollected_Obj;
    public GameObject collection_Btn;
    public ScrollRect mSrollRect;
    /// <summary>
    /// Frames on the Collected tab, including the empty padding frames added by CheckCount.
    /// </summary>
    List<GameObject> m_CharObjList = new List<GameObject>();
    List<GameObject> m_unCollectCharObjList = new List<GameObject>();
    /// <summary>
    /// Character ids shown on the Collected tab; padding frames are not added here.
    /// </summary>
    List<string> m_IDList = new List<string>();
    /// <summary>
    /// m_IDList.Count from the last Collected build. The starting value of -1 can never equal a
    /// list count, so the first SetCollectedInfo call always builds.
    /// </summary>
    int IdListCount = -1;
    List<string> m_unCollectList = new List<string>();
    /// <summary>
    /// Same role as IdListCount, for the Uncollected tab and m_unCollectList.
    /// </summary>
    int unCollectListCount = -1;
    ElneRo.ApiGenerator.Dict<Master_Data_Char.Character_Data> character_Data;
    /// <summary>
    /// Party slot index taken from SetInfo when the panel is opened from the Party panel, and
    /// passed to every frame through SetFromPanel.
    /// </summary>
    int unit_index = 0;
    ENUM.GamePanelType fromPanel;

    /// <summary>
    /// Scratch lists used only inside SetUnCollectedInfo: collectlist holds unowned characters with
    /// enough fragments, uncollectlist holds the remaining open ones. Both are cleared after each
    /// build.
    /// </summary>
    List<string> collectlist = new List<string>();
    List<string> uncollectlist = new List<string>();

    public TabType nowType;

    public GameObject detailFrame_Obj;
    /// <summary>
    /// Whether the detail popup is open. ShowDetailFrame flips it, so callers that only want to
    /// close the popup check it first.
    /// </summary>
    public bool isShowDetail;
    public GameObject detail_Btn;
    public GameObject enchance_Btn;
    public GameObject redPointEnchance_Obj;
    public GameObject equip_Btn;
    public GameObject redPointEquip_Obj;
    public GameObject relationship_Btn;
    public GameObject redPointRelationship_Obj;

    public RawImage background_rawImage;

    /// <summary>
    /// Character whose detail popup was opened last. The detail, enhance, equip and relationship
    /// buttons act on this id.
    /// </summary>
    string nowChar;
    public bool isShowing = false;

    /// <summary>
    /// Running index used to name spawned frames "0", "1", .... It is reset at the start of each
    /// tab build.
    /// </summary>
    int Characterindex;
    public Image white_Image;
    public enum TabType
    {
        Collected,
        Uncollected

    }
    /// <summary>
    /// Caches the character master table, subscribes every button and the scroll drag to one shared
    /// handler, and fills the localized labels.
    /// </summary>
    void Start()
    {
        character_Data = GameAPI.Instance.GetMaster_Data_Char().character_data;
        EventListener.Get(collected_Obj).onClick += OnClicked;
        EventListener.Get(uncollected_Obj).onClick += OnClicked;
        EventListener.Get(detail_Btn).onClick += OnClicked;
        EventListener.Get(enchance_Btn).onClick += OnClicked;
        EventListener.Get(equip_Btn).onClick += OnClicked;
        EventListener.Get(relationship_Btn).onClick += OnClicked;
        EventListener.Get(mSrollRect.gameObject).onDrag += OnDrag;

        // Plain assignment replaces any handler already on this button's onClick instead of adding
        // to it.
        EventListener.Get(collection_Btn).onClick = OnClicked;

        collection_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("041000105");
        collected_Obj.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000108");
        uncollected_Obj.GetComponent<Text>("Btn_Text").text = Localization.GetString("036000109");
        detail_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("036000110");
        enchance_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("036000111");
        equip_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("036000112");
        relationship_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("036000113");

    }
	/// <summary>
	/// Starts the asset loads, then enters the panel. base.In runs inside the callback given to
	/// Preload, so it runs after the queued loads rather than straight away.
	/// </summary>
	public override void In()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("member_background2", background_rawImage);
        CheckBtnState();
        collection_Btn.transform.Find("RedPoint").gameObject.SetActive(CheckCollectionRed());

        // Queues the model and name assets of every open player character (id below 1000,
        // char_open == 1). Fragment-ready characters with char_open other than 1 are not queued
        // here, even though the Uncollected tab can list them.
        foreach (string id in GameAPI.Instance.GetMaster_Data_Char().character_data.data_Dict.Keys)
        {
            if (Utility.LoadInt(id) < 1000)
            {
                if (GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(id).char_open == 1)
                {
                    string model_id = GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(id).model_id;
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(model_id);
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterName(model_id);
                }
            }
        }

        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            base.In();
        });
    }
    /// <summary>
    /// Each entry scrolls back to the start, shows the Collected frames and hides the Uncollected
    /// ones, then builds or refreshes the Collected tab.
    /// </summary>
    protected override void OnIn()
    {
        mSrollRect.horizontalNormalizedPosition = 0f;
        changeTab(TabType.Collected);
        SetInfoTab(TabType.Collected);
    }

    /// <summary>
    /// Closes the detail popup if it is open, then returns every frame to the pool so the next
    /// entry starts from empty lists.
    /// </summary>
    protected override void OnOut()
    {
        if (isShowDetail)
        {
            ShowDetailFrame(0, nowChar);
        }
        resetAllInfo();
    }
    /// <summary>
    /// Runs when the panel regains focus. It updates the collection red point and, on the Collected
    /// tab only, recomputes each frame's notification flag. Padding frames have an empty
    /// CharacterID and are skipped. A frame is flagged if any of the three flags from
    /// checkNormalRedPoint is true.
    /// </summary>
    public override void OnFocus()
    {
        collection_Btn.transform.Find("RedPoint").gameObject.SetActive(CheckCollectionRed());

        if (nowType == TabType.Collected)
        {
            foreach (GameObject obj in m_CharObjList)
            {
                if (obj.GetComponent<PartyFrame>().CharacterID != string.Empty)
                {
                    bool redbyChar = false;
                    bool[] result = checkNormalRedPoint(obj.GetComponent<PartyFrame>().CharacterID);
                    foreach (bool item in result)
                    {
                        if (item == true)
                        {
                            redbyChar = true;
                            break;
                        }
                    }
                    obj.GetComponent<PartyFrame>().UpdataPower(redbyChar);
                }

            }
        }
    }
    public override void SetInfo(params object[] _data)
    {
        // data = null default 
        // data = [ int ] party_unit index 
        if (MonoBehaviourSingleton<PanelManager>.Instance.CurrentPanel.type == ENUM.GamePanelType.Party)
        {
            // When opened from the Party panel, _data[0] must be present; it becomes the party
            // slot index. The Uncollected tab is hidden there.
            unit_index = Utility.LoadInt(_data[0]);
            uncollected_Obj.SetActive(false);
            fromPanel = GamePanelType.Party;
        }
        else
        {
            uncollected_Obj.SetActive(true);
            fromPanel = GamePanelType.GameLobby;
        }
    }
    /// <summary>
    /// Greys out the collection button's background and label while the player's level is below the
    /// activation level of ui_activate_data entry "36". The click handler checks the same entry.
    /// </summary>
    void CheckBtnState()
    {
        collection_Btn.GetComponent<Image>("Bg_Image").color = GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("36").act_lv <= GameAPI.Instance.GetPlayer_Me().user_data.level ? Color.white : Color.gray;
        collection_Btn.GetComponent<Text>("Btn_Text").color = GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("36").act_lv <= GameAPI.Instance.GetPlayer_Me().user_data.level ? Color.white : Color.gray;
    }
    /// <summary>
    /// Switches the tab look, fills the chosen tab, and scrolls back to the start. nowType is set
    /// first because PopulateCharacter reads it to decide which list a new frame joins.
    /// </summary>
    public void SetInfoTab(TabType type)
    {
        nowType = type;
        collected_Obj.GetComponent<Image>("Btn_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(type == TabType.Collected ? TABSPRITELIGHT : TABSPRITEDARK);
        uncollected_Obj.GetComponent<Image>("Btn_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(type == TabType.Uncollected ? TABSPRITELIGHT : TABSPRITEDARK);

        Color whiteColor = Utility.HexToColor("FAF8D9");
        Color brownColor = Utility.HexToColor("D8AB94");

        collected_Obj.GetComponent<Text>("Btn_Text").color = type == TabType.Collected ? whiteColor : brownColor;
        uncollected_Obj.GetComponent<Text>("Btn_Text").color = type == TabType.Uncollected ? whiteColor : brownColor;

        // The active tab's button is made non-interactable, so clicking the current tab does
        // nothing.
        collected_Obj.GetComponent<Button>().interactable = type != TabType.Collected;
        uncollected_Obj.GetComponent<Button>().interactable = type != TabType.Uncollected;

        // Moves the active tab to sibling index 2 and the other tab to 0, so the active one is
        // drawn above the other.
        collected_Obj.transform.SetSiblingIndex(type == TabType.Collected ? 2 : 0);
        uncollected_Obj.transform.SetSiblingIndex(type == TabType.Uncollected ? 2 : 0);
        switch (type)
        {
            case TabType.Collected:
                SetCollectedInfo();
                break;
            case TabType.Uncollected:
                SetUnCollectedInfo();
                break;
        }

        mSrollRect.horizontalNormalizedPosition = 0f;
    }

    /// <summary>
    /// Builds the Uncollected tab only when m_unCollectList.Count differs from the cached count;
    /// otherwise ResetInfo refreshes the existing frames. Unowned characters whose fragment count
    /// reaches frag_replace are listed first, whatever their char_open value. Open characters
    /// without enough fragments follow. For example, ids A (enough fragments) and B (too few, open)
    /// give frames "0" = A and "1" = B.
    /// </summary>
    void SetUnCollectedInfo()
    {
        Characterindex = 0;
        if (m_unCollectList.Count != unCollectListCount)
        {
            foreach (string id in character_Data.data_Dict.Keys)
            {
                if (!MonoBehaviourSingleton<DataManager>.Instance.HasCharacter(id) && Utility.LoadInt(id) < 1000)//1000以下為玩家使用角色
                {
                    int frag = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterFrag(id);
                    int FragReplace = (int)MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(id).frag_replace;
                    if (frag >= FragReplace)
                    {
                        collectlist.Add(id);
                    }
                    else
                    {
                        if (GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(id).char_open == 1)
                        {
                            uncollectlist.Add(id);
                        }
                    }
                }
            }
            // Contains checks skip ids already placed, so no character gets two frames on this
            // tab.
            for (int i = 0; i < collectlist.Count; i++)
            {
                if (!m_unCollectList.Contains(collectlist[i]))
                {
                    PopulateCharacter(collectlist[i]);
                }
            }

            for (int i = 0; i < uncollectlist.Count; i++)
            {
                if (!m_unCollectList.Contains(uncollectlist[i]))
                {
                    PopulateCharacter(uncollectlist[i]);
                }
            }
            // The cached count is stored before the scratch lists are cleared. An unchanged list
            // size on the next call then leads to a refresh instead of a rebuild.
            unCollectListCount = m_unCollectList.Count;
            collectlist.Clear();
            uncollectlist.Clear();
        }

        else
        {
            ResetInfo();
        }
    }
    /// <summary>
    /// Pads the Collected tab to at least five frames with empty ones. m_IDList.Count does not
    /// change inside the loop, because empty frames are not recorded. With 3 owned characters, 5 -
    /// 3 = 2 empty frames are added; with 5 or more, none are.
    /// </summary>
    void CheckCount()
    {
        if (m_IDList.Count < 5)
        {
            for (int i = 0; i < 5 - m_IDList.Count; i++)
            {
                PopulateCharacter();
            }
        }
    }
    /// <summary>
    /// Builds the Collected tab when m_IDList.Count differs from the cached count; otherwise it
    /// refreshes through ResetInfo.
    /// </summary>
    void SetCollectedInfo()
    {
        Characterindex = 0;
        if (IdListCount != m_IDList.Count)
        {
            //已上陣方角色表示(Party Char)
            int[] parray = GameAPI.Instance.GetPlayer_Party().party_data[GameAPI.Instance.GetPlayer_Party().use_party.ToString()];
            // Party members come first, in the active party's slot order. A value of 0 marks an
            // empty slot and is skipped. Contains keeps a character from being listed twice.
            for (int i = 0; i < parray.Length; i++)
            {
                if (parray[i] != 0 && !m_IDList.Contains(parray[i].ToString()))
                {
                    PopulateCharacter(Utility.LoadString(parray[i]));
                }
            }

            //擁有角色表示 Play Unit
            foreach (string id in GameAPI.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
            {
                if (!m_IDList.Contains(id))
                {
                    PopulateCharacter(id);
                }
            }
            // The count is cached before padding, so the empty frames from CheckCount never affect
            // the rebuild check.
            IdListCount = m_IDList.Count;
            CheckCount();
        }

        else
        {
            ResetInfo();
        }
    }
    /// <summary>
    /// Refreshes frames already spawned on both tabs without respawning them. Collected frames get
    /// the combined notification flag; Uncollected frames get the fragment-ready flag. Frames with
    /// no character id are reset to empty.
    /// </summary>
    void ResetInfo()
    {
        foreach (GameObject go in m_CharObjList)
        {
            if (!string.IsNullOrEmpty(go.GetComponent<PartyFrame>().CharacterID))
            {
                bool redbyChar = false;
                bool[] result = checkNormalRedPoint(go.GetComponent<PartyFrame>().CharacterID);
                foreach (bool item in result)
                {
                    if (item == true)
                    {
                        redbyChar = true;
                        break;
                    }
                }
                go.GetComponent<PartyFrame>().SetFromPanel(fromPanel, unit_index);
                go.GetComponent<PartyFrame>().SetUnitInfo(go.GetComponent<PartyFrame>().CharacterID, true, redbyChar);
            }
            else
            {
                go.GetComponent<PartyFrame>().SetEmpty();
            }
        }
        foreach (GameObject go in m_unCollectCharObjList)
        {
            if (!string.IsNullOrEmpty(go.GetComponent<PartyFrame>().CharacterID))
            {
                bool redbyFrag = checkEnoughFrag(go.GetComponent<PartyFrame>().CharacterID);
                go.GetComponent<PartyFrame>().SetFromPanel(fromPanel, unit_index);
                go.GetComponent<PartyFrame>().SetUnitInfo(go.GetComponent<PartyFrame>().CharacterID, false, redbyFrag);
            }
            else
            {
                go.GetComponent<PartyFrame>().SetEmpty();
            }
        }
    }
    /// <summary>
    /// Returns every frame of both tabs to the pool and clears both id lists. The cached counts
    /// keep their old values, so a later build runs only if a list's new size differs from the
    /// cached one.
    /// </summary>
    public void resetAllInfo()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHAROBJ, m_CharObjList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHAROBJ, m_unCollectCharObjList);
        m_IDList.Clear();
        m_unCollectList.Clear();
    }
    /// <summary>
    /// Like resetAllInfo, but for the Collected tab only.
    /// </summary>
    public void ResetCharObj()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(CHAROBJ, m_CharObjList);
        m_IDList.Clear();
    }
    /// <summary>
    /// With no id, spawns an empty frame, and always into the Collected list. With an id, spawns a
    /// frame into the list chosen by nowType, names it with the running index, and records the id
    /// so the Contains checks in the builders skip it later.
    /// </summary>
    void PopulateCharacter(string id = null)
    {
        if (string.IsNullOrEmpty(id))
        {
            GameObject go = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHAROBJ, character_Obj, m_CharObjList);
            go.SetActive(true);
            go.GetComponent<PartyFrame>().SetEmpty();
        }
        else
        {
            switch (nowType)
            {
                case TabType.Collected:
                    GameObject temp = null;
                    bool redbyChar = false;
                    // A Collected frame shows a notification if any of the three
                    // checkNormalRedPoint flags is set.
                    bool[] result = checkNormalRedPoint(id);
                    foreach (bool item in result)
                    {
                        if (item == true)
                        {
                            redbyChar = true;
                            break;
                        }

                    }
                    temp = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHAROBJ, character_Obj, m_CharObjList);
                    temp.GetComponent<PartyFrame>().SetFromPanel(fromPanel, unit_index);
                    temp.GetComponent<PartyFrame>().SetUnitInfo(id, true, redbyChar);
                    temp.name = Characterindex.ToString();
                    Characterindex++;
                    temp.SetActive(true);
                    m_IDList.Add(id);
                    break;
                case TabType.Uncollected:
                    bool redbyFrag = checkEnoughFrag(id);
                    GameObject temp2 = null;
                    temp2 = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(CHAROBJ, character_Obj, m_unCollectCharObjList);
                    temp2.GetComponent<PartyFrame>().SetFromPanel(fromPanel, unit_index);
                    temp2.GetComponent<PartyFrame>().SetUnitInfo(id, false, redbyFrag);
                    temp2.name = Characterindex.ToString();
                    Characterindex++;
                    temp2.SetActive(true);
                    m_unCollectList.Add(id);
                    break;
            }
        }
    }
    /// <summary>
    /// True when the player's "frag_&lt;id&gt;" item count is at least the character's frag_replace
    /// value. For example, 30 fragments against frag_replace 30 returns true, and 29 returns false.
    /// </summary>
    public bool checkEnoughFrag(string unit_ID)
    {
        bool result = false;
        if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("frag_" + unit_ID) >= GameAPI.Instance.GetMaster_Data_Char().character_data.GetData(unit_ID).frag_replace)
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Returns three flags for an owned unit: [0] level, quality, rarity or skill upgrade possible;
    /// [1] any equipment upgrade possible; [2] relationship material held. ShowDetailFrame maps
    /// these to the enhance, equip and relationship red points. The unit must exist in the player's
    /// unit data, because every check reads it.
    /// </summary>
    public bool[] checkNormalRedPoint(string unit_ID)
    {


        int selfLv = GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).lv;
        int selfQualityLv = GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).quality_lv;
        int selfRarityLv = GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).star_lv;

        bool[] tempbool = new bool[3];

        // A level-up is flagged only if the unit is below both the game's level cap and the
        // player's own level, and at least one exp_water item is held.
        if (selfLv < (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_level_max && selfLv < GameAPI.Instance.GetPlayer_Me().user_data.level)
        {

            if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_01") > 0 ||
                MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_02") > 0 ||
                MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_03") > 0 ||
                MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_04") > 0 ||
                MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_05") > 0 ||
                MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("exp_water_06") > 0)
            {
                tempbool[0] = true;
            }

        }


        // The next quality tier's row (current + 1) gives the upgrade requirements.
        APIClass.Master_Data_Seldom.Char_Quality_Data tempChar_Quality_Data =
            GameAPI.Instance.GetMaster_Data_Seldom().char_quality_data.GetData((selfQualityLv + 1).ToString());
        // Material names are copied into a three-slot array. The condition below therefore reads
        // exactly three materials, and a row with a fourth key would run past the array.
        string[] tempmaterialname = new string[3];
        int count = 0;
        foreach (string key in tempChar_Quality_Data.material.Keys)
        {
            tempmaterialname[count] = key;
            count++;
        }
        
        // The quality upgrade needs all of these: below the quality cap, unit level at least the
        // tier's lv_limit, enough gold, enough breath, and each of the three materials.
        if (selfQualityLv < (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_quality_max &&
            selfLv >= (int)tempChar_Quality_Data.lv_limit &&
            GameAPI.Instance.GetPlayer_Me().user_data.gold >= (int)tempChar_Quality_Data.gold_cost &&
            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("breath") >= (int)tempChar_Quality_Data.breath_cost

            && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(tempmaterialname[0]) >= tempChar_Quality_Data.material[tempmaterialname[0]]

            && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(tempmaterialname[1]) >= tempChar_Quality_Data.material[tempmaterialname[1]]

            && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(tempmaterialname[2]) >= tempChar_Quality_Data.material[tempmaterialname[2]]
            )
        {
            tempbool[0] = true;
        }
        
        // Rarity (star) upgrade uses the next star row: below the rarity cap, quality at least
        // quality_limit, enough of the unit's own fragments, and enough gold.
        APIClass.Master_Data_Seldom.Char_Rarity_Data tempChar_Rarity_Data =
            GameAPI.Instance.GetMaster_Data_Seldom().char_rarity_data.GetData((selfRarityLv + 1).ToString());

        if (selfRarityLv < (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_rarity_max &&
            selfQualityLv >= (int)tempChar_Rarity_Data.quality_limit &&
            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("frag_" + unit_ID) >= (int)tempChar_Rarity_Data.frag_cost &&
            GameAPI.Instance.GetPlayer_Me().user_data.gold >= (int)tempChar_Rarity_Data.gold_cost)
        {
            tempbool[0] = true;
        }

        // Skills are checked only when the player has skill points. The next-level row of
        // skill_level_data holds a separate gold column for each skill index 0 to 4. Any higher
        // index leaves money at 0.
        if (GameAPI.Instance.GetPlayer_Me().user_data.skill_point > 0)
        {
            for (int i = 0; i < MonoBehaviourSingleton<DataManager>.Instance.GetCharacterSkill(unit_ID).Length; i++)
            {
                int money = 0;
                switch (i)
                {
                    case 0:
                        money = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] + 1).ToString()).gold_cost_sk0;
                        break;
                    case 1:
                        money = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] + 1).ToString()).gold_cost_sk1;
                        break;
                    case 2:
                        money = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] + 1).ToString()).gold_cost_sk2;
                        break;
                    case 3:
                        money = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] + 1).ToString()).gold_cost_sk3;
                        break;
                    case 4:
                        money = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData(((int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] + 1).ToString()).gold_cost_sk4;
                        break;
                }

                // A skill is flagged when its level is below char_level_max, is not 0, is below
                // the unit's level, and the player can pay. Skill level 0 never counts.
                if ((int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] < (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_level_max
                    && (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i] != 0
                    && (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[i]
                    < (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).lv
                    && GameAPI.Instance.GetPlayer_Me().user_data.gold >= money)
                {
                    tempbool[0] = true;
                }
            }
        }

        /////surperRedPoint
        CodeStage.AntiCheat.ObscuredTypes.ObscuredInt[][] info = GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).equip_info;

        for (int i = 0; i < 6; i++)
        {

            if ((int)info[i][0] < (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.equip_level_max)
            {
                // Level ceiling for the current equipment quality: 10 + (quality - 1) * 5. For
                // example, quality 1 gives 10 and quality 3 gives 20. Leveling is flagged only
                // below both this ceiling and the quality row's max_lv.
                int addlimitLv = 10 + ((int)info[i][1] - 1) * 5;
                if ((int)info[i][0] < addlimitLv //未達提升品等限制
                    && (int)info[i][0] < (int)GameAPI.Instance.GetMaster_Data_Seldom().equip_quality_data.GetData(info[i][1].ToString()).max_lv)
                {
                    // Slots 0 to 3 level up with gold. Slot 4 uses token_exp items and slot 5 uses
                    // seal_exp items, each only after the player reaches the activation level of
                    // its own ui_activate_data entry.
                    if (i < 4)
                    {
                        if (GameAPI.Instance.GetPlayer_Me().user_data.gold >= (int)GameAPI.Instance.GetMaster_Data_Seldom().equip_level_data.GetData(info[i][0].ToString()).gold_cost)
                        {
                            tempbool[1] = true;
                        }
                    }
                    else //野獸毛皮
                    if (i == 4 && GameAPI.Instance.GetPlayer_Me().user_data.level >= (int)GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("10").act_lv)
                    {
                        if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("token_exp_01") > 0 ||
                            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("token_exp_02") > 0 ||
                            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("token_exp_03") > 0 ||
                            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("token_exp_04") > 0)
                        {
                            tempbool[1] = true;
                        }
                    }
                    else if (i == 5 && GameAPI.Instance.GetPlayer_Me().user_data.level >= (int)GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("11").act_lv)
                    {
                        if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("seal_exp_01") > 0 ||
                            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("seal_exp_02") > 0 ||
                            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("seal_exp_03") > 0 ||
                            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("seal_exp_04") > 0)
                        {
                            tempbool[1] = true;
                        }
                    }
                }
            }

            // An equipment quality upgrade reads the next quality row and its two material names.
            // The unit's level must reach the current row's max_lv.
            APIClass.Master_Data_Seldom.Equip_Quality_Data tempEquip_Quality_Data =
                GameAPI.Instance.GetMaster_Data_Seldom().equip_quality_data.GetData(((int)info[i][1] + 1).ToString());
            string[] tempEquipMaterialName = new string[2];
            int equipCount = 0;
            foreach (string key in tempEquip_Quality_Data.materials.Keys)
            {
                tempEquipMaterialName[equipCount] = key;
                equipCount++;
            }

            if ((int)info[i][1] < (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.equip_quality_max
                && selfLv >= (int)GameAPI.Instance.GetMaster_Data_Seldom().equip_quality_data.GetData(info[i][1].ToString()).max_lv
                && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(tempEquipMaterialName[0]) >= tempEquip_Quality_Data.materials[tempEquipMaterialName[0]]
                && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(tempEquipMaterialName[1]) >= tempEquip_Quality_Data.materials[tempEquipMaterialName[1]])
            {
                // The currency check depends on the slot. Slot 4 needs honor_gold and gold. Slot 5
                // compares honor_gold against the honor_silver cost, plus gold. Slots 0 to 3 need
                // gold only.
                if (i >= 4)
                {
                    if (i == 4)
                    {
                        if (GameAPI.Instance.GetPlayer_Me().user_data.honor_gold >= (int)tempEquip_Quality_Data.honor_gold && GameAPI.Instance.GetPlayer_Me().user_data.gold >= (int)tempEquip_Quality_Data.gold_consumpt)
                        {
                            tempbool[1] = true;
                        }
                    }
                    else if (i == 5 && GameAPI.Instance.GetPlayer_Me().user_data.honor_gold >= (int)tempEquip_Quality_Data.honor_silver && GameAPI.Instance.GetPlayer_Me().user_data.gold >= (int)tempEquip_Quality_Data.gold_consumpt)
                    {
                        tempbool[1] = true;
                    }
                }
                else
                {
                    if (GameAPI.Instance.GetPlayer_Me().user_data.gold >= (int)tempEquip_Quality_Data.gold_consumpt)
                    {
                        tempbool[1] = true;
                    }
                }
            }

            // An equipment rarity upgrade reads the next rarity row and the slot's current equip
            // record, and always needs rarity_stone. Slot 0 also checks the equip's
            // rarity_material against w_material_cost, and slots 4 and 5 against ts_material_cost.
            // Slots 1 to 3 are flagged on the stone alone.
            APIClass.Master_Data_Seldom.Equip_Rarity_Data tempEquip_Rarity_Data = GameAPI.Instance.GetMaster_Data_Seldom().equip_rarity_data.GetData(((int)info[i][2] + 1).ToString());
            APIClass.Master_Data_Seldom.Equip_Data tempEquip = GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData(MonoBehaviourSingleton<DataManager>.Instance.GetEquipName(unit_ID, (ENUM.EquipType)i, info[i][2]));
            if ((int)info[i][2] < (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.equip_rarity_max
                && MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem("rarity_stone") >= (int)tempEquip_Rarity_Data.stone_cost)
            {
                if (i == 0)
                {
                    if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(tempEquip.rarity_material) >= (int)tempEquip_Rarity_Data.w_material_cost)
                    {
                        tempbool[1] = true;
                    }
                }
                else if (i == 4)
                {
                    if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(tempEquip.rarity_material) >= (int)tempEquip_Rarity_Data.ts_material_cost)
                    {
                        tempbool[1] = true;
                    }
                }
                else if (i == 5)
                {
                    if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(tempEquip.rarity_material) >= (int)tempEquip_Rarity_Data.ts_material_cost)
                    {
                        tempbool[1] = true;
                    }
                }
                else
                {
                    tempbool[1] = true;
                }
            }


        }

        // The relationship flag needs at least one of the first three intimacy materials held and
        // the player's level at the activation level of entry "21". The click handler uses the
        // same level gate.
        APIClass.Master_Data_Char.Char_Intimacy_Data char_Intimacy_Data =
            GameAPI.Instance.GetMaster_Data_Char().char_intimacy_data.GetData(unit_ID);

        string[] materials = char_Intimacy_Data.material_list;
        if (MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials[0]) > 0 ||
            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials[1]) > 0 ||
            MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(materials[2]) > 0)
        {

            if (GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("21").act_lv <= GameAPI.Instance.GetPlayer_Me().user_data.level)
            {
                tempbool[2] = true;
            }

        }
        return tempbool;

    }
    /// <summary>
    /// True when any illustration whose reward has not been received has its unit_array completed.
    /// Received ids are copied into a list first so the loop can check membership against it.
    /// </summary>
    bool CheckCollectionRed()
    {
        bool isRed = false;

        List<string> collect_cache = new List<string>();

        foreach (string repId in GameAPI.Instance.Get_System_Collect_Info().collect_reward_receive)
        {
            collect_cache.Add(repId);
        }

        foreach (string illusId in GameAPI.Instance.GetMaster_Data_Sometimes().event_data.illustration.data_Dict.Keys)
        {
            if (!collect_cache.Contains(illusId))
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.CheckCollectionComplete(GameAPI.Instance.GetMaster_Data_Sometimes().event_data.illustration.GetData(illusId).unit_array))
                {
                    isRed = true;
                }
            }
        }

        return isRed;
    }

    /// <summary>
    /// Dragging the list closes an open detail popup, so it does not stay fixed while the frames
    /// scroll away.
    /// </summary>
    void OnDrag(GameObject go, Vector2 delta)
    {
        if (isShowDetail)
        {
            ShowDetailFrame(0, nowChar);
        }
    }

    /// <summary>
    /// Tab visibility is done by toggling frames, not despawning them, so switching back keeps
    /// frames already built.
    /// </summary>
    void changeTab(TabType mtab)
    {
        foreach (GameObject go in m_CharObjList)
        {
            go.SetActive(mtab == TabType.Collected);
        }
        foreach (GameObject go in m_unCollectCharObjList)
        {
            go.SetActive(mtab == TabType.Uncollected);
        }
    }
    void OnClicked(GameObject go)
    {
        // Tab clicks call SetInfoTab before changeTab. Frames spawned during the build are first
        // activated, then changeTab sets the final visibility for both lists.
        if (go == collected_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            SetInfoTab(TabType.Collected);
            changeTab(TabType.Collected);
        }
        else if (go == uncollected_Obj)
        {

            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            SetInfoTab(TabType.Uncollected);
            changeTab(TabType.Uncollected);
        }
        else if (go == detail_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.PartyUnitInfo, PanelType.Main, nowChar);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.PartyUnitInfo);

        }
        else if (go == enchance_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Forging receives this panel's type as an extra argument, and the character is also
            // set on the Member_Bot script fetched with the Equip panel type.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.Forging, PanelType.Main, nowChar, GamePanelType.PartyUnitSelect);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(GamePanelType.Equip, PanelType.Bottom).SetCharacteID(nowChar);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Forging);
        }
        else if (go == equip_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Equip_Main>(GamePanelType.Equip, PanelType.Main).nowCharId = nowChar;
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Equip);
        }
        else if (go == relationship_Btn)
        {
            // Relationship opens only from the activation level of entry "21". Below it, a toast
            // shows the required level, and the click sound plays in both cases.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("21").act_lv <= GameAPI.Instance.GetPlayer_Me().user_data.level)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.RelationshipTest, nowChar);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.RelationshipTest);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000059", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("21").act_lv), 1);
            }
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

        }
        else if (go == collection_Btn)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("36").act_lv <= GameAPI.Instance.GetPlayer_Me().user_data.level)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Collection);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000059", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("36").act_lv), 1);
            }
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        }

        // Any click closes an open detail popup; this also runs after the popup's own buttons open
        // another panel.
        if (isShowDetail)
        {
            ShowDetailFrame(0, nowChar);
        }
    }

    /// <summary>
    /// Toggles the detail popup for charId. On opening, it fills the three red points and places
    /// the frame beside xposition: left of -0.6 it shifts right by 0.6 and mirrors the background,
    /// otherwise it shifts left by 0.6. For example, -1.0 places it at -0.4 mirrored, and 0.5 at
    /// -0.1. Both directions pop to 1.1 scale over 0.1 s. Opening then settles to 1 and closing
    /// shrinks to 0, each over another 0.1 s.
    /// </summary>
    public void ShowDetailFrame(float xposition, string charId)
    {
        nowChar = charId;

        isShowDetail = !isShowDetail;
        if (isShowDetail)
        {
            bool[] showredPoint = checkNormalRedPoint(charId);
            redPointEnchance_Obj.SetActive(showredPoint[0]);
            redPointEquip_Obj.SetActive(showredPoint[1]);
            redPointRelationship_Obj.SetActive(showredPoint[2]);

            if (xposition < -0.6f)
            {
                detailFrame_Obj.transform.position = new Vector3(xposition + 0.6f, detailFrame_Obj.transform.position.y, 100);
                detailFrame_Obj.transform.Find("BgFrame_Image").transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0, -180, 90);
                detailFrame_Obj.transform.Find("ButtonRect").transform.localPosition = new Vector2(20, 0);
            }
            else
            {
                detailFrame_Obj.transform.position = new Vector3(xposition - 0.6f, detailFrame_Obj.transform.position.y, 100);
                detailFrame_Obj.transform.Find("BgFrame_Image").transform.GetComponent<RectTransform>().eulerAngles = new Vector3(0, 0, 90);
                detailFrame_Obj.transform.Find("ButtonRect").transform.localPosition = new Vector2(0, 0);
            }
        }

        Sequence tween = DOTween.Sequence();

        Tweener tween1;
        Tweener tween2;

        if (isShowDetail)
        {
            tween1 = detailFrame_Obj.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f);
            tween2 = detailFrame_Obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.1f);
        }
        else
        {
            tween1 = detailFrame_Obj.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 0.1f);
            tween2 = detailFrame_Obj.transform.DOScale(new Vector3(0f, 0f, 0f), 0.1f);

        }
        tween.Append(tween1);
        tween.Append(tween2);

    }
    /// <summary>
    /// Fades the white overlay to opaque over one second. At full white it requests fresh unit
    /// data, with OnPlayer_UnitShowEnd as the callback, and opens the new-unit popup. It then fades
    /// the overlay out over half a second.
    /// </summary>
    public void turnToGetPage(string unit_ID)
    {
        Sequence tween = DOTween.Sequence();
        tween.Append(white_Image.DOColor(new Color(1, 1, 1, 1), 1.0f)).AppendCallback(delegate ()
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Unit(OnPlayer_UnitShowEnd);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.GetNewUnit, unit_ID, false);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.GetNewUnit);
            isShowing = false;
        });

        tween.Append(white_Image.DOColor(new Color(1, 1, 1, 0), 0.5f));

    }
    /// <summary>
    /// On a failed unit request, only the error code is logged and the lists stay as they were. On
    /// success, all frames are despawned and the Collected tab is rebuilt and shown.
    /// </summary>
    void OnPlayer_UnitShowEnd(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
        {
            Debug.Log("errorCode : " + errorCode);
            return;
        }
        else
        {
            resetAllInfo();
            SetInfoTab(TabType.Collected);
            changeTab(TabType.Collected);
        }
    }

}
