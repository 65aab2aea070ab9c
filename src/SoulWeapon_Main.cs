/*
 * Shows one character's soul weapon slots and the player's owned soul weapon list, and lets the
 * player equip, remove, replace or combine the selected weapon. In queues asset loads, then asks
 * the server for the weapon list; OnGetLngList draws the character, and OnIn spawns the list.
 * WeaponSelect stores the chosen weapon in mFocusData, and CheckStatus turns it into focusStatus,
 * which SetButtonStatus uses to decide which buttons to show. Button clicks send equip or remove
 * requests. Their callbacks patch the locally cached list and slot data to match, then redraw
 * through RefreshInfo, PopulateWeapon(false) and WeaponSelect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;
using ENUM;

public class SoulWeapon_Main : GamePanel
{
    #region Inspector

    public RawImage bg_RawImage;
    public RawImage character_RawImage;
    public Text characterName_Text;
    /// <summary>
    /// Unit id of the character whose slots are shown. It is set by SetInfo before the panel opens
    /// and replaced by SetMainCharacterInfo and RefreshInfo.
    /// </summary>
    public int nowFocusCharacter;
    /// <summary>
    /// Slot boards indexed by slot position minus one, so SetMainCharacterInfo needs the unit's
    /// slot data to be no longer than this array.
    /// </summary>
    public GameObject[] soulWeaponBoard_Obj = new GameObject[6];
    /// <summary>
    /// Overlay shown while replace mode is active; clicking it goes through OnClickFunction to
    /// CloseReplaceMove.
    /// </summary>
    public GameObject alphaMask_Image;

    // Scroll Area
    public GameObject soulWeaponList_Obj;
    /// <summary>
    /// Pool key shared by every spawn and despawn of list items, so they all reuse the same pool.
    /// </summary>
    public const string SOULWEAPONLISTOBJ = "soulWeaponList_Obj";
    /// <summary>
    /// Live list items. Each carries its data key and list index, which PopulateWeapon(false) and
    /// WeaponSelect read back.
    /// </summary>
    private List<GameObject> soulWeaponList = new List<GameObject>();
    /// <summary>
    /// Scroll content whose local y position SetScorll sets directly.
    /// </summary>
    public GameObject RootMove;
    /// <summary>
    /// Layout rebuilt after the action buttons change visibility, so the remaining buttons are laid
    /// out again.
    /// </summary>
    public LayoutGroup mLayout;

    public GameObject remove_Btn;
    public GameObject equip_Btn;
    public GameObject combine_Btn;
    /// <summary>
    /// Currently selected weapon, set only in WeaponSelect. CheckStatus, the click handlers and the
    /// API callbacks all read it.
    /// </summary>
    public APIClass.Player_Get_Lng_List.Lng_Data mFocusData;
    public Text weaponName_Text;
    public GameObject nowEquipOn_Obj;
    public GameObject plusValue_Obj;

    /// <summary>
    /// Set true by ReplaceMove and false by RefreshInfo and CloseReplaceMove.
    /// </summary>
    public bool inReplace;
    /// <summary>
    /// Number of entries in the server weapon list, updated whenever the list is fully respawned.
    /// </summary>
    public int maxCount;
    public Text infoTitle_Text;
    public GameObject totalPlusValue_Obj;
    private const string TOTALPLUSVALUEOBJ = "totalPlusValue_Obj";
    private List<GameObject> totalPlusValueList = new List<GameObject>();

    public GameObject sort_Btn;
    public GameObject sortMask_Obj;
    /// <summary>
    /// Tracks whether the sort list was last played in or out. OnOut resets it, so the next toggle
    /// plays the in animation.
    /// </summary>
    private bool isOpenSort;
    public GameObject sortlist_obj;
    public GameObject allSort_Btn;
    public GameObject lvSort_Btn;

    public GameObject helpBtnObj;

    /// <summary>
    /// Anchored position the character image is reset to each time the character info is redrawn.
    /// </summary>
    private Vector2 defaultPosi = new Vector2(-140f, -34f);
    #endregion

    #region Logic


    /// <summary>
    /// Wires every clickable object. Remove, equip, combine, the mask and help all share
    /// OnClickFunction, which tells them apart by comparing the sender. The sort button and its
    /// mask both toggle the sort list, and both sort options share OnClickSortBtn.
    /// </summary>
    private void Start()
    {
        #region Listener
        EventListener.Get(remove_Btn).onClick = OnClickFunction;
        Utility.GetComponent<Text>(remove_Btn, "Title_Text").text = Localization.GetString("030000007");
        EventListener.Get(equip_Btn).onClick = OnClickFunction;
        Utility.GetComponent<Text>(equip_Btn, "Title_Text").text = Localization.GetString("030000006");
        EventListener.Get(combine_Btn).onClick = OnClickFunction;
        Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
        infoTitle_Text.text = Localization.GetString("030000025");
        Utility.GetComponent<Text>(allSort_Btn, "Btn_Text").text = Localization.GetString("020000001");
        Utility.GetComponent<Text>(lvSort_Btn, "Btn_Text").text = Localization.GetString("036000045");
        EventListener.Get(alphaMask_Image).onClick = OnClickFunction;
        EventListener.Get(sort_Btn).onClick = OnClickSort;
        EventListener.Get(sortMask_Obj).onClick = OnClickSort;
        EventListener.Get(allSort_Btn).onClick = OnClickSortBtn;
        EventListener.Get(lvSort_Btn).onClick = OnClickSortBtn;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
        #endregion

    }

    // Update is called once per frame
    private void Update()
    {

    }
    #endregion

    #region Override
    private static UnityAction atr;
    private static UnityAction ats;
    /// <summary>
    /// Queues the background, the icon of every master soul weapon entry and the asset of every
    /// owned unit. Preload runs its callback after that. The callback requests the weapon list and
    /// resets the detail area, and focusStatus -1 hides all three action buttons until a weapon is
    /// selected.
    /// </summary>
    public override void In()
    {
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("gacha_bg", bg_RawImage);

        foreach (string mKey in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.data_Dict.Keys)
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(mKey).icon_resource);
        }
        foreach (string mKey in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(mKey);
        }

        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(delegate ()
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Lng_List(OnGetLngList);
            weaponName_Text.text = string.Empty;
            nowEquipOn_Obj.SetActive(false);
            plusValue_Obj.SetActive(false);
            focusStatus = -1;
            SetButtonStatus();
        }, true);
    }

    /// <summary>
    /// base.In is only reached when the list request succeeds, so on failure the character info is
    /// not drawn and the base open step does not run.
    /// </summary>
    void OnGetLngList(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            SetMainCharacterInfo(nowFocusCharacter);
            base.In();
        }
    }

    /// <summary>
    /// Drops texture references and returns both pooled lists to the pool so the next In starts
    /// empty.
    /// </summary>
    protected override void OnOut()
    {
        isOpenSort = false;
        character_RawImage.texture = null;
        bg_RawImage.texture = null;

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SOULWEAPONLISTOBJ, soulWeaponList);
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(TOTALPLUSVALUEOBJ, totalPlusValueList);
    }
    /// <summary>
    /// Spawns the list from the freshly loaded data. SetScorll(0) gives row 1, which is under 3, so
    /// the list returns to y 0.
    /// </summary>
    protected override void OnIn()
    {
        PopulateWeapon(true);
        SetScorll(0);
    }
    /// <summary>
    /// Only the first argument is used, as a unit id. It must be set before In, because
    /// OnGetLngList draws nowFocusCharacter.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        nowFocusCharacter = Utility.LoadInt(_data[0]);
    }
    #endregion

    /// <summary>
    /// Redraws portrait, name, slots and total bonuses for unit_id. Slot data is fetched before
    /// nowFocusCharacter is assigned, so it comes from the value held on entry.
    /// </summary>
    public void SetMainCharacterInfo(int unit_id)
    {
        APIClass.Player_Get_Lng_List.Lng_Data[] focuData = MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulWeaponData(nowFocusCharacter);
        // Kept hidden until LoadCharacter's completion callback re-enables it.
        character_RawImage.gameObject.SetActive(false);
        nowFocusCharacter = unit_id;
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(Utility.LoadString(nowFocusCharacter), character_RawImage, false, delegate ()
        {
            character_RawImage.gameObject.SetActive(true);
        });
        character_RawImage.GetComponent<RectTransform>().anchoredPosition = defaultPosi;
        MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(CharDisplayType.wide, unit_id.ToString(), character_RawImage);
        // The master name value is used as a localization key.
        string name = Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(Utility.LoadString(nowFocusCharacter)).name.ToString());

        string tag = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(
    MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().
    unit_data.GetData(Utility.LoadString(nowFocusCharacter)).
    quality_lv.ToString()).
    quality_tag;
        // The quality tag is appended only when StringCheck accepts it; otherwise only the name is
        // shown.
        characterName_Text.text = name + (Utility.StringCheck(tag) ? tag : string.Empty);
        // The unit's quality level selects a display row, and its equip_frame, cast to
        // CharacterQuality, picks the name color.
        Color color = CONST.characterQualityDic
            [(CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().
            unit_data.GetData(Utility.LoadString(nowFocusCharacter)).
            quality_lv.ToString()).
            equip_frame];
        characterName_Text.color = color;

        // Each slot gets one of three states. A filled slot is shown with its data. An empty slot
        // below lng_number is open but empty. Any other slot is locked and shows the user level
        // from soul_weapon_number_data keyed by slot number. Example: with lng_number 3, empty
        // index 4 is locked and looks up key "5".
        for (int i = 0; i < focuData.Length; i++)
        {
            if (focuData[i] != null)
            {
                soulWeaponBoard_Obj[i].GetComponent<SoulWeaponBoard>().SetInfo(true, 0, i + 1, focuData[i]);
            }
            else
            {
                if (i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number)
                {
                    soulWeaponBoard_Obj[i].GetComponent<SoulWeaponBoard>().SetInfo(true, 0, i + 1, null);
                    continue;
                }
                soulWeaponBoard_Obj[i].GetComponent<SoulWeaponBoard>().SetInfo(false, MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_number_data.GetData((i + 1).ToString()).user_lv, i + 1, null);
            }
        }

        // Returning the old entries first keeps repeated redraws from stacking duplicate bonus
        // rows.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(TOTALPLUSVALUEOBJ, totalPlusValueList);
        // One bonus row is spawned per key in the unit's value data, showing its type and
        // addition.
        foreach (int mKey in MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulWeaponValueData(nowFocusCharacter).Keys)
        {
            GameObject newValue = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(TOTALPLUSVALUEOBJ, totalPlusValue_Obj, totalPlusValueList);
            newValue.GetComponent<PlusvalueControl>().SetPlusValue
                (
                MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulWeaponValueData(nowFocusCharacter)[mKey].value_type,
                MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulWeaponValueData(nowFocusCharacter)[mKey].value_addition,
                0,
                true
                );
            newValue.SetActive(true);
        }
    }

    /// <summary>
    /// With needSpawn true, items are despawned and respawned in the dictionary's key order, and
    /// each gets its position as listindex. With false, existing items are rebound to fresh data
    /// under their stored key and index, keeping the current order, including one set by
    /// OnClickSortBtn.
    /// </summary>
    public void PopulateWeapon(bool needSpawn)
    {
        if (needSpawn)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SOULWEAPONLISTOBJ, soulWeaponList);
            int index = 0;
            foreach (string mKey in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.data_Dict.Keys)
            {
                GameObject newWeapon = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SOULWEAPONLISTOBJ, soulWeaponList_Obj, soulWeaponList);
                newWeapon.GetComponent<SoulWeaponListObj>().SetInfo
                    (
                    MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mKey),
                    index,
                    mKey
                    );
                newWeapon.SetActive(true);
                index++;
            }
            // Counts lng_data entries, which matches the number spawned above.
            maxCount = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.Count;
        }
        else
        {
            foreach (GameObject mObj in soulWeaponList)
            {
                string datakey = mObj.GetComponent<SoulWeaponListObj>().datakey;
                int index = mObj.GetComponent<SoulWeaponListObj>().listindex;
                mObj.GetComponent<SoulWeaponListObj>().SetInfo
            (
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(datakey),
            index,
            datakey
            );
            }
        }
    }

    /// <summary>
    /// Redraws the character and leaves replace mode. The API callbacks use it after changing
    /// equipment.
    /// </summary>
    public void RefreshInfo(int unitID)
    {
        nowFocusCharacter = unitID;
        SetMainCharacterInfo(nowFocusCharacter);
        alphaMask_Image.SetActive(false);
        inReplace = false;
    }

    /// <summary>
    /// Enters replace mode. It is also passed as the confirm action of the equip prompt for
    /// focusStatus 4, so it closes that message popup too.
    /// </summary>
    public void ReplaceMove()
    {
        alphaMask_Image.SetActive(true);
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
        inReplace = true;
    }

    public void CloseReplaceMove()
    {
        alphaMask_Image.SetActive(false);
        inReplace = false;
    }

    /// <summary>
    /// Shows the select frame only on the item whose data id matches, and remembers that item's
    /// listindex for scrolling. It then fills name, current owner and bonus, and updates
    /// focusStatus.
    /// </summary>
    public void WeaponSelect(APIClass.Player_Get_Lng_List.Lng_Data mdata, bool setScroll = false)
    {
        int index = 0;
        foreach (GameObject mobj in soulWeaponList)
        {
            mobj.GetComponent<SoulWeaponListObj>().selectFrame_Obj.SetActive(false);
            if (mobj.GetComponent<SoulWeaponListObj>().mfocusdata.id == mdata.id)
            {
                mobj.GetComponent<SoulWeaponListObj>().selectFrame_Obj.SetActive(true);
                index = mobj.GetComponent<SoulWeaponListObj>().listindex;
            }
        }

        mFocusData = mdata;
        weaponName_Text.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Daily().item_data.GetData(mdata.item_id).name);

        // unit_id 0 means the weapon is unequipped, so the owner line is hidden.
        if (mdata.unit_id == 0)
        {
            nowEquipOn_Obj.SetActive(false);
        }
        else
        {
            nowEquipOn_Obj.SetActive(true);
            Utility.GetComponent<Text>(nowEquipOn_Obj, "Title_Text").text = Localization.GetString("030000011");
            Utility.GetComponent<Text>(nowEquipOn_Obj, "Value_Text").text = Localization.GetString((string)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(mdata.unit_id.ToString()).name);
            // The color comes from the quality of nowFocusCharacter.
            Utility.GetComponent<Text>(nowEquipOn_Obj, "Value_Text").color = CONST.characterQualityDic[(CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(Utility.LoadString(nowFocusCharacter)).quality_lv.ToString()).equip_frame];

        }

        plusValue_Obj.SetActive(true);
        // The bonus comes from the master soul weapon row for this item, with value_addition keyed
        // by level as a string. For example, lv 3 reads key "3".
        int type = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.GetData(mdata.item_id).value_type;
        float value = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.GetData(mdata.item_id).value_addition[mdata.lv.ToString()];
        plusValue_Obj.GetComponent<PlusvalueControl>().SetPlusValue(type,
            MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.GetData(mdata.item_id).value_addition[mdata.lv.ToString()],
            0,
            true);
        // Must run after mFocusData is assigned, since CheckStatus reads it.
        CheckStatus();
        if (setScroll)
            SetScorll(index);
    }

    /// <summary>
    /// The list has four items per row, and each row past the second moves the content up 140
    /// units. Example: listindex 13 gives row 13/4+1 = 4, so y = 140*(4-2) = 280; index 5 gives row
    /// 2, so y stays 0.
    /// </summary>
    private void SetScorll(int listindex)
    {
        int tRow = (listindex / 4) + 1;
        if (tRow < 3)
        {
            RootMove.transform.localPosition = new Vector2(RootMove.transform.localPosition.x, 0);
        }
        else
        {
            RootMove.transform.localPosition = new Vector2(RootMove.transform.localPosition.x, 140 * (tRow - 2));
        }
    }

    /// <summary>
    /// Derives focusStatus from who owns the selected weapon and whether nowFocusCharacter has a
    /// free slot. The free-slot check only matters when the weapon is not already on this
    /// character.
    /// </summary>
    private void CheckStatus()
    {
        if (mFocusData.unit_id == 0)
        {
            if (MonoBehaviourSingleton<DataManager>.Instance.isSoulWeaponEmptySpace(nowFocusCharacter))
            {
                focusStatus = 0;
            }
            else
            {
                focusStatus = 1;
            }
        }
        else if (mFocusData.unit_id == nowFocusCharacter)
        {
            focusStatus = 2;
        }
        else
        {
            if (MonoBehaviourSingleton<DataManager>.Instance.isSoulWeaponEmptySpace(nowFocusCharacter))
            {
                focusStatus = 3;
            }
            else
            {
                focusStatus = 4;
            }
        }
        SetButtonStatus();
    }

    public int focusStatus = -1;
    // -1 = no select
    //0 = not equipped and wearable
    //1 = not equipped and not wearable
    //2 = equipped on this character
    //3 = equipped on another character and wearable
    //4 = equipped on another character and not wearable

    private void SetButtonStatus()
    {
        // Every case sets text and sprite again because the equip button is reused with two labels
        // and colors: blue for a direct equip and yellow where a free slot is missing.
        switch (focusStatus)
        {
            case -1:
                remove_Btn.SetActive(false);
                equip_Btn.SetActive(false);
                combine_Btn.SetActive(false);
                break;
            case 0:
                remove_Btn.SetActive(false);
                equip_Btn.SetActive(true);
                combine_Btn.SetActive(true);
                Utility.GetComponent<Text>(equip_Btn, "Title_Text").text = Localization.GetString("030000006");
                Utility.GetComponent<Image>(equip_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
                Utility.GetComponent<Image>(combine_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
                break;
            case 1:
                remove_Btn.SetActive(false);
                equip_Btn.SetActive(true);
                combine_Btn.SetActive(true);
                Utility.GetComponent<Text>(equip_Btn, "Title_Text").text = Localization.GetString("030000026");
                Utility.GetComponent<Image>(equip_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
                Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
                Utility.GetComponent<Image>(combine_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
                break;
            case 2:
                remove_Btn.SetActive(true);
                equip_Btn.SetActive(false);
                combine_Btn.SetActive(true);
                Utility.GetComponent<Text>(remove_Btn, "Title_Text").text = Localization.GetString("030000007");
                Utility.GetComponent<Image>(remove_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
                Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
                Utility.GetComponent<Image>(combine_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
                break;
            case 3:
                remove_Btn.SetActive(true);
                equip_Btn.SetActive(true);
                combine_Btn.SetActive(true);
                Utility.GetComponent<Text>(remove_Btn, "Title_Text").text = Localization.GetString("030000007");
                Utility.GetComponent<Image>(remove_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
                Utility.GetComponent<Text>(equip_Btn, "Title_Text").text = Localization.GetString("030000006");
                Utility.GetComponent<Image>(equip_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
                Utility.GetComponent<Image>(combine_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
                break;
            case 4:
                remove_Btn.SetActive(true);
                equip_Btn.SetActive(true);
                combine_Btn.SetActive(true);
                Utility.GetComponent<Text>(remove_Btn, "Title_Text").text = Localization.GetString("030000007");
                Utility.GetComponent<Image>(remove_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
                Utility.GetComponent<Text>(equip_Btn, "Title_Text").text = Localization.GetString("030000026");
                Utility.GetComponent<Image>(equip_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
                Utility.GetComponent<Text>(combine_Btn, "Title_Text").text = Localization.GetString("030000009");
                Utility.GetComponent<Image>(combine_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
                break;
        }

        // Forces an immediate layout pass so hidden buttons leave no gap in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(mLayout.GetComponent<RectTransform>());
    }

    /// <summary>
    /// Dispatches by sender. Remove and equip act only for the focusStatus values listed in their
    /// switches; any other value plays the sound and does nothing more.
    /// </summary>
    private void OnClickFunction(GameObject btn)
    {
        if (btn == remove_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(ConstString.AudioPath.SYS_UI_CON02);
            switch (focusStatus)
            {
                // Removes the weapon from this character. Action code 2 is used for removals and 1
                // for equips throughout this class. OnEquipRemove reads mobj as the unit whose
                // slot it clears.
                case 2:
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(nowFocusCharacter, mFocusData.id, 2, mFocusData.space, OnEquipRemove, true, nowFocusCharacter);
                    MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowFocusCharacter.ToString());
                    break;
                // For cases 3 and 4 the owner is another unit, so that unit is sent and its power
                // rechecked.
                case 3:
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(mFocusData.unit_id, mFocusData.id, 2, mFocusData.space, OnEquipRemove, true, mFocusData.unit_id);
                    MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(mFocusData.unit_id.ToString());
                    break;
                case 4:
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(mFocusData.unit_id, mFocusData.id, 2, mFocusData.space, OnEquipRemove, true, mFocusData.unit_id);
                    MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(mFocusData.unit_id.ToString());
                    break;
            }

        }
        else if (btn == equip_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(ConstString.AudioPath.SYS_UI_CON02);
            switch (focusStatus)
            {
                case 0:
                    // If CheckSameSoulWeapon reports a matching weapon for this character, only a
                    // toast is shown and no request is sent.
                    if (MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoulWeapon(nowFocusCharacter, mFocusData.item_id, 0, MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.GetData(mFocusData.item_id).value_type))
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000009"), 1);
                    }
                    else
                    {
                        // The target slot is the first free space DataManager reports for this
                        // character.
                        MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(nowFocusCharacter, mFocusData.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulWeaponEmptySpace(
                    nowFocusCharacter), OnNormalEquip);
                        MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowFocusCharacter.ToString());
                    }
                    break;
                // No free slot, so the player must pick a slot to replace.
                case 1:
                    ReplaceMove();
                    break;
                // Equipped elsewhere with a free slot: the prompt names the current owner and the
                // item, and confirming runs ConfirmEquip.
                case 3:
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000006"), Localization.GetString(
                        "030000028",
                        Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(mFocusData.unit_id.ToString()).name.ToString()),
                        MonoBehaviourSingleton<DataManager>.Instance.GetItemName(mFocusData.item_id)), ConfirmEquip, delegate ()
                        {
                            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                        });
                    break;
                // Equipped elsewhere with no free slot: confirming enters replace mode instead.
                case 4:
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000006"), Localization.GetString(
                      "030000028",
                      Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(mFocusData.unit_id.ToString()).name.ToString()),
                      MonoBehaviourSingleton<DataManager>.Instance.GetItemName(mFocusData.item_id)), ReplaceMove, delegate ()
                      {
                          MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                      });
                    break;
            }

        }
        else if (btn == combine_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(ConstString.AudioPath.SYS_UI_CON02);
            // Combine opens only below the configured maximum level; at or above it a toast is
            // shown instead.
            if (mFocusData.lv < MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.soul_weapon_lv_max)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.SoulWeaponCombine, mFocusData);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.SoulWeaponCombine);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("030000102"), 1);
            }                     
        }
        else if (btn == alphaMask_Image)
        {
            CloseReplaceMove();
        }
        else if (btn == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(ConstString.AudioPath.SYS_UI_CON02);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information, "030000024");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
        }
    }

    /// <summary>
    /// Toggles the sort list's in and out animation; the sort button and its mask share this
    /// toggle.
    /// </summary>
    private void OnClickSort(GameObject btn)
    {
        isOpenSort = !isOpenSort;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(ConstString.AudioPath.SYS_UI_CON02);

        if (isOpenSort)
        {
            sortlist_obj.GetComponent<Animation>().Play("CommonIn");

        }
        else
        {
            sortlist_obj.GetComponent<Animation>().Play("CommonOut");
        }
    }

    /// <summary>
    /// Repeats the duplicate check, then removes the weapon from its current owner.
    /// OnEquipRemoveAndEquip chains the equip onto this character once that succeeds.
    /// </summary>
    private void ConfirmEquip()
    {
        if (MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoulWeapon(nowFocusCharacter, mFocusData.item_id, 0, MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Seldom().soul_weapon_data.GetData(mFocusData.item_id).value_type))
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000009"), 1);
        }
        else
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(mFocusData.unit_id, mFocusData.id, 2, mFocusData.space, OnEquipRemoveAndEquip, true, mFocusData.unit_id);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(mFocusData.unit_id.ToString());
        }
    }

#region Api

    /// <summary>
    /// Mirrors a successful removal in local data. It clears the removed unit's slot at the
    /// weapon's space and marks the weapon unowned. The redraw comes after these updates, so it
    /// reads the new state.
    /// </summary>
    private void OnEquipRemove(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int remove_unitID = Utility.LoadInt(mobj);
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulWeaponData(remove_unitID, null, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mFocusData.id).space);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mFocusData.id).unit_id = 0;
            RefreshInfo(nowFocusCharacter);
            PopulateWeapon(false);
            WeaponSelect(mFocusData);
        }
    }

    /// <summary>
    /// Mirrors a successful equip. The space is recomputed from GetSoulWeaponEmptySpace after
    /// success, and it is written before SetUnitSoulWeaponData because that call reads it back.
    /// </summary>
    private void OnNormalEquip(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mFocusData.id).space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulWeaponEmptySpace(nowFocusCharacter);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mFocusData.id).unit_id = nowFocusCharacter;
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulWeaponData(nowFocusCharacter, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mFocusData.id), MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mFocusData.id).space);
            RefreshInfo(nowFocusCharacter);
            PopulateWeapon(false);
            WeaponSelect(mFocusData);
        }
    }

    /// <summary>
    /// Clears the old owner's slot and ownership locally, then sends the equip request for
    /// nowFocusCharacter. OnNormalEquip then updates and redraws.
    /// </summary>
    private void OnEquipRemoveAndEquip(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int remove_unitID = Utility.LoadInt(mobj);
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulWeaponData(remove_unitID, null, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mFocusData.id).space);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mFocusData.id).unit_id = 0;
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(nowFocusCharacter, mFocusData.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulWeaponEmptySpace(
                nowFocusCharacter), OnNormalEquip);
            // Closes the confirmation message the equip prompt opened.
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
        }
    }
#endregion

    /// <summary>
    /// allSort_Btn sends type 1 and lvSort_Btn type 2, and the list is respawned in the key order
    /// SortSoulWeaponByType returns, so indexes follow the sorted order. The sort list stays open;
    /// isOpenSort is not changed here.
    /// </summary>
    private void OnClickSortBtn(GameObject btn)
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SOULWEAPONLISTOBJ, soulWeaponList);
        int type = 0;
        if (btn == allSort_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(ConstString.AudioPath.SYS_UI_CON02);
            type = 1;
        }
        else if (btn == lvSort_Btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect(ConstString.AudioPath.SYS_UI_CON02);
            type = 2;
        }

        int index = 0;
        foreach (string mKey in MonoBehaviourSingleton<DataManager>.Instance.SortSoulWeaponByType(type))
        {
            GameObject newWeapon = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SOULWEAPONLISTOBJ, soulWeaponList_Obj, soulWeaponList);
            newWeapon.GetComponent<SoulWeaponListObj>().SetInfo
                (
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mKey),
                index,
                mKey
                );
            newWeapon.SetActive(true);
            index++;
        }
        maxCount = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.Count;
    }
}
