/*
 * Drives a Unity panel for one character's souls: the character art and name, six slot boards, a
 * list of bonus values, and two tabs that each rate master-data soul items against the player's
 * soul list. SetInfo must run first to store the unit id that every later step reads from
 * nowFocusCharacter. In loads the background and requests the player's soul list; the callback
 * preloads heads, fills the panel through SetMainCharacterInfo, and calls base.In only once
 * preloading finishes. SetMainCharacterInfo ends in SwitchTabType, which rebuilds the active tab
 * through SetExclusive or SetQuench. Pooled rows are returned to the pool before each rebuild and
 * again in OnOut.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;

public class Soul_Main : GamePanel
{

    public RawImage Bg_RawImage;
    /// <summary>
    /// Pool key for the bonus-value rows. The same key must be passed to SpawnInList and
    /// DespawnList so the rows go back to the pool they came from.
    /// </summary>
    private const string PLUSVALUEOBJ = "plusValue_Obj";
    public GameObject plusValue_Obj;
    /// <summary>
    /// Unit id of the character the panel shows. SetInfo, SetMainCharacterInfo and every rebuild
    /// read it, so it must be set before In's callback runs.
    /// </summary>
    public int nowFocusCharacter;
    public int tabType = 1;//1外鍛 2淬煉
    public RawImage character_RawImage;
    public Text characterName_Text;
    public Text soulPlus_Text;
    public GameObject rightTab1_Obj;
    public GameObject rightTab2_Obj;
    public GameObject exclusiveTab_Obj;
    public GameObject exclusiveRed_obj;
    public GameObject exclusiveMain_Obj;
    public GameObject quenchTab_Obj;
    public GameObject quenchRed_obj;
    public GameObject quenchMain_Obj;
    public GameObject quenchGrid_Obj;
    public GameObject alphaMask_Image;
    public ScrollRect mQuenchScroll;
    public GameObject quenchSoul_Obj;
    public List<GameObject> quenchSoulobjList;
    /// <summary>
    /// Pool key for the quench-tab entries. SetQuench and OnOut both despawn quenchSoulobjList
    /// under it.
    /// </summary>
    public const string QUENCHSOUL = "quenchSoul_Obj";
    public GameObject quenchTab1_Obj;
    public GameObject quenchTab2_Obj;
    /// <summary>
    /// 1 shows quenchPower_Obj and 2 shows starPower_Obj. SetQuench reapplies it on every rebuild.
    /// </summary>
    public int quenchTabType = 1;
    public GameObject quenchPower_Obj;
    public GameObject starPower_Obj;
    /// <summary>
    /// Group picked by the last SetQuenchPosition snap (0, 1 or 2).
    /// </summary>
    public int quenchGroup;
    /// <summary>
    /// Group whose power and star texts are currently shown. It stays at -1 until the first snap,
    /// and SetQuenchPower and SetStarPower do nothing while it is -1.
    /// </summary>
    public int nowQuenchGroup = -1;
    public GameObject action_Btn;
    /// <summary>
    /// Entry that action_Btn acts on. It must be set through SetSelectSoul before the button is
    /// pressed, because the click handler calls GetComponent on it without a null check.
    /// </summary>
    public GameObject SelectSoul;
    /// <summary>
    /// Set by StatusToReplace. SwitchTabType and SwitchQuenchTabType clear it, so any tab change
    /// ends the replace state.
    /// </summary>
    public bool StatusReplace = false;
    int replaceItem;
    string replaceItemID;
    public Text[] quenchPower_Text = new Text[3];
    public Text[] starPower_Text = new Text[3];
    /// <summary>
    /// One board per slot, indexed by slot position. SetMainCharacterInfo indexes it with the
    /// length of GetUnitSoulData, so that data must not hold more than six slots.
    /// </summary>
    public GameObject[] SoulBoard_Obj = new GameObject[6];
    private List<GameObject> plusValueList = new List<GameObject>();
    /// <summary>
    /// Filled by SetExclusive in the order of the master-data keys, so the character's exclusive
    /// entries must not outnumber its three elements.
    /// </summary>
    public GameObject[] exclusive_Obj = new GameObject[3];
    /// <summary>
    /// Parent containers for the quench groups. SetQuench places every item of the n-th group under
    /// element n, so the group count must fit the three elements.
    /// </summary>
    public GameObject[] quenchSoulList = new GameObject[3];
    /// <summary>
    /// Anchored position that SetMainCharacterInfo restores before each new character texture is
    /// applied.
    /// </summary>
    private Vector2 defaultPosi = new Vector2(-140, -34);
    public GameObject helpBtnObj;
    int changeSpace;

    void Start()
    {
        // All six buttons share one handler, which tells them apart by comparing references.
        EventListener.Get(rightTab1_Obj).onClick = OnClickFunction;
        EventListener.Get(rightTab2_Obj).onClick = OnClickFunction;
        EventListener.Get(action_Btn).onClick = OnClickFunction;
        EventListener.Get(quenchTab1_Obj).onClick = OnClickFunction;
        EventListener.Get(quenchTab2_Obj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// _data[0] is read as the unit id to show. The value is only stored here; the panel is filled
    /// later, when the soul-list callback runs.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        nowFocusCharacter = Utility.LoadInt(_data[0]);
    }

    public override void In()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("gacha_bg", Bg_RawImage);
        
        // The panel is filled in OnGetSoulList, not here, so it only shows once the soul list has
        // been fetched.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Soul_List(OnGetSoulList, true);

        // Resets the panel to tab 1 on each entry. SetMainCharacterInfo passes this value to
        // SwitchTabType.
        tabType = 1;
        
        rightTab1_Obj.GetComponent<Text>("Tab_Text").text = Localization.GetString("030000004");
        rightTab2_Obj.GetComponent<Text>("Tab_Text").text = Localization.GetString("030000005");
        quenchTab1_Obj.GetComponent<Text>("Tab_Text").text = Localization.GetString("030000019");
        quenchTab2_Obj.GetComponent<Text>("Tab_Text").text = Localization.GetString("030000020");

    }

    void Update()
    {
    }

    /// <summary>
    /// Callback for the soul-list request. isSuccess and errorCode are not checked; the cached list
    /// is read straight from GameAPI.
    /// </summary>
    private void OnGetSoulList(bool isSuccess, int errorCode, object mobj)
    {
        foreach(var key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
        {
            // Removes the "soul_" prefix from the item id to get the key LoadCharacterHead takes.
            // For example, "soul_1001" becomes "1001".
            string uni_id = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key).item_id.Replace("soul_", string.Empty);
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(uni_id);
        }
        SetMainCharacterInfo(nowFocusCharacter);
        // base.In runs inside the Preload callback, so the panel's own entry step waits until the
        // head loads queued above have been preloaded.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() => { base.In(); });
    }

    protected override void OnIn()
    {
    }

    protected override void OnOut()
    {
        // Drops the texture references on exit so the next entry starts blank until new textures
        // load.
        Bg_RawImage.texture = null;
        character_RawImage.texture = null;

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PLUSVALUEOBJ, plusValueList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(QUENCHSOUL, quenchSoulobjList);
        foreach (GameObject obj in plusValueList)
        {
            obj.GetComponent<Image>("TypeIcon_Image").sprite = null;
        }
    }
    
    /// <summary>
    /// CheckRed returns two flags: one for the exclusive tab and one for the quench tab. It is
    /// called once for each flag.
    /// </summary>
    public void checkTabRedPoint()
    {
        exclusiveRed_obj.SetActive(CheckRed(nowFocusCharacter.ToString())[0]);
        quenchRed_obj.SetActive(CheckRed(nowFocusCharacter.ToString())[1]);
    }

    /// <summary>
    /// Redraws everything for unit_id and becomes the new focus. The current tabType is kept, so
    /// switching characters rebuilds whichever tab is open.
    /// </summary>
    public void SetMainCharacterInfo(int unit_id)
    {
        // Hides the mask that StatusToReplace shows, which ends any pending replace view when the
        // character changes.
        alphaMask_Image.SetActive(false);
        // The art stays hidden until LoadCharacter's callback runs, so the old texture is not
        // shown in the new position.
        character_RawImage.gameObject.SetActive(false);
        nowFocusCharacter = unit_id;
        checkTabRedPoint();
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Bot>(ENUM.GamePanelType.Soul, ENUM.PanelType.Bottom).RefreshAllCharsRedPoint();
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(Utility.LoadString(nowFocusCharacter), character_RawImage, false, () => {
            character_RawImage.gameObject.SetActive(true);
        });
        character_RawImage.GetComponent<RectTransform>().anchoredPosition = defaultPosi;
        MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.wide, unit_id.ToString(), character_RawImage);
        string nameStr = Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(Utility.LoadString(nowFocusCharacter)).name.ToString());
        // Looks up the display row for the unit's quality_lv. The tag is appended to the name only
        // when Utility.StringCheck accepts it, and the name color comes from the same row's
        // equip_frame.
        string tag = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(Utility.LoadString(nowFocusCharacter)).quality_lv.ToString()).quality_tag;
        characterName_Text.text = nameStr + (Utility.StringCheck(tag) ? tag : string.Empty);
        characterName_Text.color = CONST.characterQualityDic[(ENUM.CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(Utility.LoadString(nowFocusCharacter)).quality_lv.ToString()).equip_frame];
        soulPlus_Text.text = Localization.GetString("030000001");

        // Each slot gets one of three states. A filled slot shows its soul. An empty slot whose
        // index is below soul_number is open. Any other slot is locked and shows the user_lv
        // stored under its 1-based number. For example, with soul_number 3 an empty fourth slot (i
        // = 3) reads key "4" and is drawn locked.
        for (int i = 0; i < MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulData(nowFocusCharacter).Length; i++)
        {
            if (MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulData(nowFocusCharacter)[i] != null)
            {
                SoulBoard_Obj[i].GetComponent<SoulBoardObj>().SetInfo(true, MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulData(nowFocusCharacter)[i], 0, i + 1);
            }
            else
            {
                if (i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_number)
                    SoulBoard_Obj[i].GetComponent<SoulBoardObj>().SetInfo(true, null, 0, i + 1);
                else
                    SoulBoard_Obj[i].GetComponent<SoulBoardObj>().SetInfo(false, null, MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_number_data.GetData((i + 1).ToString()).user_lv, i + 1);
            }
        }

        // Runs before SwitchTabType so the bonus rows are already current when the tab content is
        // rebuilt.
        PopulateAddValue();

        SwitchTabType(tabType);
    }

    /// <summary>
    /// Rebuilds the bonus list with one pooled row per key in the unit's soul value data.
    /// Despawning first keeps rows from a previous character from piling up.
    /// </summary>
    void PopulateAddValue()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PLUSVALUEOBJ, plusValueList);
        foreach (int key in MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulValueData(nowFocusCharacter).Keys)
        {
            GameObject singleObject = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(PLUSVALUEOBJ, plusValue_Obj, plusValueList);
            singleObject.GetComponent<Text>("Title_Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulValueData(nowFocusCharacter)[key].value_type);
            // The icon sprite name is the fixed prefix with the value_type appended, so every
            // value type needs a sprite with that name.
            singleObject.GetComponent<Image>("TypeIcon_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("member_icon_fightingValue_" + MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulValueData(nowFocusCharacter)[key].value_type);
            singleObject.GetComponent<Text>("Value_Text").text = "+" + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulValueData(nowFocusCharacter)[key].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulValueData(nowFocusCharacter)[key].value_addition, false);
            singleObject.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds the quench tab. Each item of each master-data group is given a status by up to
    /// three passes over the player's soul list, and the first pass that sets abc to an item id
    /// accepted by Utility.StringCheck decides the status. If no pass does, the item becomes a
    /// placeholder with status 0.
    /// </summary>
    void SetQuench()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(QUENCHSOUL, quenchSoulobjList);

        int index = 0;
        // index counts groups, not items. It goes up after each group's items are spawned, so all
        // items of one group share one container.
        foreach (var key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(nowFocusCharacter.ToString()).data_list.data_Dict.Keys)
        {
            foreach (string item in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(nowFocusCharacter.ToString()).data_list.GetData(key).eng_quench)
            {
                APIClass.Player_Get_Soul_List.Soul_Data abc = new APIClass.Player_Get_Soul_List.Soul_Data();
                int status = 0;//0沒擁有未淬煉 1這角色相同沒裝備 2其他角色相同沒裝備 3這角色相同有裝備 4其他角色相同有裝備 5已淬煉
                int star = -1;
                // First pass: a copy already bound to this unit gives status 5. There is no break,
                // so if several copies match, the last one enumerated is kept.
                foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).item_id == item && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).unit_id == nowFocusCharacter)
                    {
                        abc = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2);
                        status = 5;
                    }
                }
                if (!Utility.StringCheck(abc.item_id))
                {
                    // Second pass: among unbound copies (unit_id 0), the highest star wins, and
                    // the strict comparison keeps the first of any ties. For example, unbound
                    // stars 2 and 4 give the 4-star copy. The status is 1 when the unit has an
                    // empty slot and 3 otherwise.
                    foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).item_id == item && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).unit_id == 0 && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).star > star)
                        {
                            abc = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2);
                            star = abc.star;
                            if (MonoBehaviourSingleton<DataManager>.Instance.isSoulEmptySpace(nowFocusCharacter))
                            {
                                status = 1;
                            }
                            else
                            {
                                status = 3;
                            }

                        }
                    }
                }
                if (!Utility.StringCheck(abc.item_id))
                {
                    // Third pass: it runs only when no unbound copy exists, so any match here is
                    // bound to another unit. The highest star wins, giving status 2 when the unit
                    // has an empty slot and 4 otherwise.
                    foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).item_id == item && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).star > star)
                        {
                            abc = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2);
                            star = abc.star;
                            if (MonoBehaviourSingleton<DataManager>.Instance.isSoulEmptySpace(nowFocusCharacter))
                            {
                                status = 2;
                            }
                            else
                            {
                                status = 4;
                            }
                        }
                    }
                }
                // Not owned at all: the template item id is kept with star 0, so the entry still
                // shows.
                if (!Utility.StringCheck(abc.item_id))
                {
                    abc.item_id = item;
                    abc.star = 0;
                    status = 0;
                }
                SpawnQuench(status, abc, index);
            }
            index++;
        }

        // Reapplies the sub-tab and the group texts after respawning, so the visible panels match
        // the rebuilt list.
        SwitchQuenchTabType(quenchTabType);
        SetQuenchPower(nowQuenchGroup);
        SetStarPower(nowQuenchGroup);

        // Scrolls the list back to the top (1 is the top in normalized scroll units).
        mQuenchScroll.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// Fills three rows from GetQuench_Data entries 0 to 2 for the group, with the prefixes
    /// formatted with 2, 3 and 4. It then highlights the row whose number equals
    /// GetQuenchPowerCount. For example, a count of 3 whitens only the second row, and any count
    /// other than 2, 3 or 4 leaves all three gray.
    /// </summary>
    public void SetQuenchPower(int quenchGrouptype)
    {
        if (quenchGrouptype != -1)
        {
            quenchPower_Text[0].text = Localization.GetString("030000021", 2) + MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[0].value_type) + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[0].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[0].value_addition, false);
            quenchPower_Text[1].text = Localization.GetString("030000021", 3) + MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[1].value_type) + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[1].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[1].value_addition, false);
            quenchPower_Text[2].text = Localization.GetString("030000021", 4) + MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[2].value_type) + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[2].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetQuench_Data(nowFocusCharacter, quenchGrouptype)[2].value_addition, false);
            switch (MonoBehaviourSingleton<DataManager>.Instance.GetQuenchPowerCount(nowFocusCharacter, quenchGrouptype))
            {
                case 2:
                    quenchPower_Text[0].color = Color.white;
                    quenchPower_Text[1].color = Color.gray;
                    quenchPower_Text[2].color = Color.gray;
                    break;
                case 3:
                    quenchPower_Text[0].color = Color.gray;
                    quenchPower_Text[1].color = Color.white;
                    quenchPower_Text[2].color = Color.gray;
                    break;
                case 4:
                    quenchPower_Text[0].color = Color.gray;
                    quenchPower_Text[1].color = Color.gray;
                    quenchPower_Text[2].color = Color.white;
                    break;
                default:
                    quenchPower_Text[0].color = Color.gray;
                    quenchPower_Text[1].color = Color.gray;
                    quenchPower_Text[2].color = Color.gray;
                    break;
            }
        }

    }
    /// <summary>
    /// key holds three thresholds that the code treats as ascending, and the star count picks the
    /// one white row. For example, with key {3, 6, 9}, a count of 7 lies in [6, 9) and whitens row
    /// 1. A count of 9 or more whitens row 2, and a count below 3 leaves every row gray.
    /// </summary>
    public void SetStarPower(int quenchGrouptype)
    {
        if (quenchGrouptype != -1)
        {
            int[] key = MonoBehaviourSingleton<DataManager>.Instance.GetStar_DataKey(nowFocusCharacter, quenchGrouptype);
            starPower_Text[0].text = Localization.GetString("030000022", key[0]) + MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[0].value_type) + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[0].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[0].value_addition, false);
            starPower_Text[1].text = Localization.GetString("030000022", key[1]) + MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[1].value_type) + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[1].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[1].value_addition, false);
            starPower_Text[2].text = Localization.GetString("030000022", key[2]) + MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[2].value_type) + MonoBehaviourSingleton<DataManager>.Instance.GetValueString(MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[2].value_type, MonoBehaviourSingleton<DataManager>.Instance.GetStar_Data(nowFocusCharacter, quenchGrouptype)[2].value_addition, false);

            if (MonoBehaviourSingleton<DataManager>.Instance.GetQuenchStarCount(nowFocusCharacter, quenchGrouptype) >= key[0] && MonoBehaviourSingleton<DataManager>.Instance.GetQuenchStarCount(nowFocusCharacter, quenchGrouptype) < key[1])
            {
                starPower_Text[0].color = Color.white;
                starPower_Text[1].color = Color.gray;
                starPower_Text[2].color = Color.gray;
            }
            else if (MonoBehaviourSingleton<DataManager>.Instance.GetQuenchStarCount(nowFocusCharacter, quenchGrouptype) >= key[1] && MonoBehaviourSingleton<DataManager>.Instance.GetQuenchStarCount(nowFocusCharacter, quenchGrouptype) < key[2])
            {
                starPower_Text[0].color = Color.gray;
                starPower_Text[1].color = Color.white;
                starPower_Text[2].color = Color.gray;
            }
            else if (MonoBehaviourSingleton<DataManager>.Instance.GetQuenchStarCount(nowFocusCharacter, quenchGrouptype) >= key[2])
            {
                starPower_Text[0].color = Color.gray;
                starPower_Text[1].color = Color.gray;
                starPower_Text[2].color = Color.white;
            }
            else
            {
                starPower_Text[0].color = Color.gray;
                starPower_Text[1].color = Color.gray;
                starPower_Text[2].color = Color.gray;
            }
        }
    }

    /// <summary>
    /// Takes an entry from the pool and places it under its group's container. Setting
    /// transform.parent directly keeps the world position, not the local one.
    /// </summary>
    private void SpawnQuench(int status, APIClass.Player_Get_Soul_List.Soul_Data soul_item, int index)
    {
        GameObject singleObject = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(QUENCHSOUL, quenchSoul_Obj, quenchSoulobjList);
        singleObject.transform.parent = quenchSoulList[index].transform ;
        // The object is named after the item id, so entries can be found by item id in the
        // hierarchy.
        singleObject.name = soul_item.item_id;
        singleObject.GetComponent<QuenchObj>().SetQuenchInfo(soul_item, status);
        // OnClick is invoked for each entry right after it is set up, in spawn order.
        singleObject.GetComponent<QuenchObj>().OnClick();
        singleObject.SetActive(true);
    }
    /// <summary>
    /// Deselects every pooled quench entry, including ones that are inactive in the pool.
    /// </summary>
    public void CloseAllQuenchSelect()
    {
        foreach (GameObject obj in quenchSoulobjList)
        {
            obj.GetComponent<QuenchObj>().SetSelect(false);
        }
    }
    public void SetSelectSoul(GameObject mselectobj)
    {
        SelectSoul = mselectobj;
    }
    /// <summary>
    /// Fills the fixed exclusive slots with the same three-pass status choice as SetQuench, run
    /// over the unit's exclusive item keys. The first pass looks for a copy bound to this unit
    /// (status 5). The next looks for the best unbound copy (1 or 3). The last looks for the best
    /// copy bound elsewhere (2 or 4). Otherwise the entry is a placeholder with status 0.
    /// </summary>
    private void SetExclusive()
    {
        int index = 0;
        foreach (var key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_elc_data.GetData(nowFocusCharacter.ToString()).soul_data.data_Dict.Keys)
        {
            APIClass.Player_Get_Soul_List.Soul_Data abc = new APIClass.Player_Get_Soul_List.Soul_Data();
            int status = 0;//0沒擁有 1這角色相同沒裝備 2其他角色相同沒裝備 3這角色相同有裝備 4其他角色相同有裝備 5裝備中
            int star = -1;
            foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).item_id == key && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).unit_id == nowFocusCharacter)
                {
                    abc = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2);
                    status = 5;
                }
            }
            if (!Utility.StringCheck(abc.item_id))
            {
                foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).item_id == key && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).unit_id == 0 && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).star > star)
                    {
                        abc = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2);
                        star = abc.star;
                        if (MonoBehaviourSingleton<DataManager>.Instance.isSoulEmptySpace(nowFocusCharacter))
                        {
                            status = 1;
                        }
                        else
                        {
                            status = 3;
                        }

                    }
                }
            }
            if (!Utility.StringCheck(abc.item_id))
            {
                foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).item_id == key && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).star > star)
                    {
                        abc = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2);
                        star = abc.star;
                        if (MonoBehaviourSingleton<DataManager>.Instance.isSoulEmptySpace(nowFocusCharacter))
                        {
                            status = 2;
                        }
                        else
                        {
                            status = 4;
                        }
                    }
                }
            }
            if (!Utility.StringCheck(abc.item_id))
            {
                abc.item_id = key;
                abc.star = 0;
                status = 0;
            }
            // Entries are written in key order to exclusive_Obj. Unlike the quench tab, these are
            // fixed objects, not pooled ones.
            exclusive_Obj[index].GetComponent<ExclusiveObj>().SetInfo(nowFocusCharacter, abc, status);
            index++;
        }
    }

    /// <summary>
    /// Shows one tab's header and body and hides the other's, updates the tab sprites, and rebuilds
    /// only the tab being shown. Any other type still clears StatusReplace and hides both tabs
    /// without rebuilding.
    /// </summary>
    void SwitchTabType(int type)
    {
        tabType = type;
        StatusReplace = false;
        exclusiveTab_Obj.SetActive(type == 1);
        exclusiveMain_Obj.SetActive(type == 1);
        quenchTab_Obj.SetActive(type == 2);
        quenchMain_Obj.SetActive(type == 2);
        switch (type)
        {
            case 1:
                rightTab1_Obj.GetComponent<Image>("TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME);
                rightTab2_Obj.GetComponent<Image>("TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);

                // Sibling index 2 places the active tab after its siblings, so Unity UI draws it
                // above them.
                rightTab1_Obj.transform.SetSiblingIndex(2);
                rightTab2_Obj.transform.SetSiblingIndex(0);

                SetExclusive();
                break;
            case 2:
                rightTab1_Obj.GetComponent<Image>("TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
                rightTab2_Obj.GetComponent<Image>("TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME);

                rightTab1_Obj.transform.SetSiblingIndex(0);
                rightTab2_Obj.transform.SetSiblingIndex(2);

                SetQuench();
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Switches between the quench power panel (1) and the star power panel (2). Neither panel is
    /// refilled here; both are filled by SetQuenchPower and SetStarPower.
    /// </summary>
    void SwitchQuenchTabType(int type)
    {
        quenchTabType = type;
        StatusReplace = false;
        quenchPower_Obj.SetActive(type == 1);
        starPower_Obj.SetActive(type == 2);
        switch (type)
        {
            case 1:
                quenchTab1_Obj.GetComponent<Image>("TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME);
                quenchTab2_Obj.GetComponent<Image>("TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);

                quenchTab1_Obj.transform.SetSiblingIndex(2);
                quenchTab2_Obj.transform.SetSiblingIndex(0);
                break;
            case 2:
                quenchTab1_Obj.GetComponent<Image>("TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_OFF_SPRITE_NAME);
                quenchTab2_Obj.GetComponent<Image>("TabBg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.TAB_V_ON_SPRITE_NAME);

                quenchTab1_Obj.transform.SetSiblingIndex(0);
                quenchTab2_Obj.transform.SetSiblingIndex(2);
                break;
            default:
                break;
        }
    }
    public int originUnit_id;
    public string change_soul_id;
    /// <summary>
    /// Records which unit and soul a replace involves, then shows the mask. SwitchTabType,
    /// SwitchQuenchTabType and SetMainCharacterInfo each cancel this state.
    /// </summary>
    public void StatusToReplace(int origin_unit_id, string soul_id)
    {
        originUnit_id = origin_unit_id;
        change_soul_id = soul_id;
        StatusReplace = true;
        alphaMask_Image.SetActive(true);
    }

    void OnClickFunction(GameObject btn)
    {
        if (btn == rightTab1_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            SwitchTabType(1);
        }
        else if (btn == rightTab2_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            SwitchTabType(2);
        }
        else if (btn == action_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Acts on the entry stored by SetSelectSoul. A press with none stored throws.
            SelectSoul.GetComponent<QuenchObj>().ActionMove();
        }
        else if (btn == quenchTab1_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            SwitchQuenchTabType(1);
        }
        else if (btn == quenchTab2_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            SwitchQuenchTabType(2);
        }
        else if (btn == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The pop panel's info must be set before ShowPopPanel, so that it opens with the
            // given key.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "030000023");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
        }

    }

    /// <summary>
    /// Takes the same status codes that SetQuench and SetExclusive produce. Status 0 only grays the
    /// button and leaves the Bg_Image sprite it had before. Statuses 1 and 2 share one style, as do
    /// 3 and 4, and any other value leaves the button unchanged.
    /// </summary>
    public void SetQuenchActionBtn(int status)
    {
        switch (status)
        {
            case 0://未擁有
                action_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000006");
                action_Btn.transform.SetColor(Color.gray);
                break;
            case 1://未裝備
            case 2://未裝備
                action_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000006");
                action_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                action_Btn.transform.SetColor(Color.white);
                break;
            case 3://已裝備
            case 4://已裝備
                action_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000026");
                action_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
                action_Btn.transform.SetColor(Color.white);
                break;
            case 5://已淬煉
                action_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000007");
                action_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
                action_Btn.transform.SetColor(Color.white);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Snaps the grid to one of three resting heights and maps each to a group. For example, y =
    /// -50 snaps to -30 (group 2), y = -100 lies between the thresholds and snaps to -115 (group
    /// 1), and y = -170 snaps to -199 (group 0).
    /// </summary>
    public void SetQuenchPosition()
    {
        if (quenchGrid_Obj.transform.localPosition.y > -70)
        {
            quenchGrid_Obj.transform.localPosition = new Vector3(quenchGrid_Obj.transform.localPosition.x, -30, quenchGrid_Obj.transform.localPosition.z);
            quenchGroup = 2;
        }
        else if (quenchGrid_Obj.transform.localPosition.y < -155)
        {
            quenchGrid_Obj.transform.localPosition = new Vector3(quenchGrid_Obj.transform.localPosition.x, -199, quenchGrid_Obj.transform.localPosition.z);
            quenchGroup = 0;
        }
        else
        {
            quenchGrid_Obj.transform.localPosition = new Vector3(quenchGrid_Obj.transform.localPosition.x, -115, quenchGrid_Obj.transform.localPosition.z);
            quenchGroup = 1;
        }
        // The texts are refreshed only when the group changes, so repeated snaps within one group
        // cost nothing.
        if (quenchGroup != nowQuenchGroup)
        {
            nowQuenchGroup = quenchGroup;
            SetQuenchPower(nowQuenchGroup);
            SetStarPower(nowQuenchGroup);
        }
    }
    /// <summary>
    /// Returns two flags: element 0 for exclusive items and element 1 for quench items. A flag is
    /// true when the player holds an unbound copy (unit_id 0) of a matching item that is not
    /// already in one of the unit's slots.
    /// </summary>
    public bool[] CheckRed(string unitID)
    {
        bool[] returnBool = new bool[2] { false, false };
        // Item ids currently in the unit's slots. It is filled once for each exclusive key, so the
        // same ids are added again for every key; this only affects Contains checks, not the
        // result.
        List<string> soulin = new List<string>();
        foreach (var key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_elc_data.GetData(unitID).soul_data.data_Dict.Keys)
        {
            foreach (APIClass.Player_Get_Soul_List.Soul_Data s in MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulData(int.Parse(unitID)))
            {
                if (s != null)
                {
                    soulin.Add(s.item_id);
                }
            }
        }
        foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
        {
            foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_elc_data.GetData(unitID).soul_data.data_Dict.Keys)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).item_id == key && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).unit_id == 0 && !soulin.Contains(key))
                {
                    returnBool[0] = true;
                    // This break leaves only the innermost loop, so the outer loops keep running
                    // after a match. The flag, once set, stays true.
                    break;
                }
            }
        }
        foreach (string key2 in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
        {
            foreach (var key in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID).data_list.data_Dict.Keys)
            {
                foreach (string item in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unitID).data_list.GetData(key).eng_quench)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).item_id == item && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key2).unit_id == 0 && !soulin.Contains(item))
                    {
                        returnBool[1] = true;
                        // This also exits only the eng_quench loop of the current group; scanning
                        // goes on but cannot clear the flag.
                        break;
                    }
                }
            }

        }
        return returnBool;
    }
}
