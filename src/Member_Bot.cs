/*
 * Shows the player's units as a scrollable strip of pooled character frames, which the current
 * main panel uses to switch the unit it is working on. OnIn spawns one frame per owned unit,
 * highlights the frame matching m_id and sets each frame's red dot from checkRedPoint. OnOut
 * clears the frames and despawns them under the same CHARACTER_OBJ key. Clicking a frame forwards
 * its ID to whichever main panel is current (Equip, Forging, Practice, Soul or SoulWeapon) and
 * moves the highlight. The six sort buttons rebuild the strip in the order
 * DataManager.SortUnitByType returns, and checkRedPoint's rules also change with the current panel
 * type.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using DG.Tweening;
using APIClass;
using ElneRo;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 成員下方列表
/// </summary>
public class Member_Bot : GamePanel
{
    /// <summary>
    /// 角色圖片
    /// </summary>
    public GameObject character_Obj;
    /// <summary>
    /// 列表
    /// </summary>
    public FoldScroll fold_Scroll;
    /// <summary>
    /// 排序按鈕
    /// </summary>
    public GameObject sort_Obj;
    /// <summary>
    /// 排序遮罩
    /// </summary>
    public GameObject sortMask_Obj;
    /// <summary>
    /// 隊伍
    /// </summary>
    public GameObject party_Btn;
    /// <summary>
    /// 威力
    /// </summary>
    public GameObject power_Btn;
    /// <summary>
    /// 稀有度
    /// </summary>
    public GameObject rarity_Btn;
    /// <summary>
    /// 等級
    /// </summary>
    public GameObject level_Btn;
    /// <summary>
    /// 星級
    /// </summary>
    public GameObject star_Btn;
    /// <summary>
    /// 品質
    /// </summary>
    public GameObject quality_Btn;

    /// <summary>
    /// 是否開啟排序
    /// </summary>
    bool isOpenSort = false;

    /// <summary>
    /// 排序列表
    /// </summary>
    public GameObject sortlist_obj;
    /// <summary>
    /// 角色圖片物件名稱
    /// </summary>
    readonly string CHARACTER_OBJ = "Member_Bottom";

    /// <summary>
    /// 角色圖片列表
    /// </summary>
    List<GameObject> m_CharacterList = new List<GameObject>();

    /// <summary>
    /// Wires the six sort buttons to the GameObject overload of OnClick, and both the sort toggle
    /// and its mask to OnClickSort, so tapping the mask closes the list the same way the toggle
    /// does. Each button's child Btn_Text gets its localized label.
    /// </summary>
    private void Awake()
    {
        EventListener.Get(party_Btn).onClick = OnClick;
        EventListener.Get(power_Btn).onClick = OnClick;
        EventListener.Get(rarity_Btn).onClick = OnClick;
        EventListener.Get(level_Btn).onClick = OnClick;
        EventListener.Get(star_Btn).onClick = OnClick;
        EventListener.Get(quality_Btn).onClick = OnClick;
        EventListener.Get(sort_Obj).onClick = OnClickSort;
        EventListener.Get(sortMask_Obj).onClick = OnClickSort;
        Utility.GetComponent<Text>(party_Btn, "Btn_Text").text = Localization.GetString("036000042");
        Utility.GetComponent<Text>(power_Btn, "Btn_Text").text = Localization.GetString("036000043");
        Utility.GetComponent<Text>(rarity_Btn, "Btn_Text").text = Localization.GetString("036000044");
        Utility.GetComponent<Text>(level_Btn, "Btn_Text").text = Localization.GetString("036000045");
        Utility.GetComponent<Text>(star_Btn, "Btn_Text").text = Localization.GetString("036000046");
        Utility.GetComponent<Text>(quality_Btn, "Btn_Text").text = Localization.GetString("036000047");
    }

    /// <summary>
    /// Only defers to GamePanel.In; the strip itself is built in OnIn.
    /// </summary>
    public override void In()
    {
        base.In();
    }

    protected override void OnIn()
    {
        // Iterates the keys of the player's unit dictionary, so the first order shown is whatever
        // that dictionary yields rather than a sort order. SpawnInList receives m_CharacterList,
        // the same list that is later given to Populate and DespawnList.
        foreach (string id in GameAPI.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys)
        {
            GameObject character = PoolManager.Instance.SpawnInList(CHARACTER_OBJ, character_Obj, m_CharacterList);
            character.name = id;
            character.GetComponent<CharacterFrame>().SetInfo(id.ToString());
            // The red dot depends on which panel is current, because checkRedPoint branches on
            // PanelManager.CurrentPanel.type.
            character.transform.Find("RedPoint").gameObject.SetActive(checkRedPoint(id));
            // m_id must be set through SetCharacteID before this runs for any frame to start
            // highlighted. If it is null or matches no key, every frame starts unselected.
            if (m_id == id)
            {
                character.transform.Find("Select_Image").gameObject.SetActive(true);
            }
            else
            {
                character.transform.Find("Select_Image").gameObject.SetActive(false);
            }
        }
        fold_Scroll.Populate(m_CharacterList, Listener);
    }

    protected override void OnOut()
    {
        // Resets the toggle to closed and hides the sort list instantly with zero scale instead of
        // playing CommonOut, so the next OnClickSort opens it again.
        isOpenSort = false;
        sortlist_obj.transform.localScale = Vector3.zero;

        foreach (GameObject obj in m_CharacterList)
        {
            // Unit data on each frame is cleared before the frames go back to the pool, the same
            // teardown the sort handler performs.
            obj.GetComponent<CharacterFrame>().ClearUnitData();
        }

        PoolManager.Instance.DespawnList(CHARACTER_OBJ, m_CharacterList);
    }


    /// <summary>
    /// 重載角色數值
    /// </summary>
    public void ResetUnitData(string id)
    {
        // Recomputes every frame's red dot, not just this unit's, because checkRedPoint reads
        // shared balances such as gold and items. A change made for one unit can therefore change
        // the dots of others. After that, only frames whose CharacterFrame.ID equals id reload
        // their info.
        RefreshAllCharsRedPoint();

        foreach (GameObject go in m_CharacterList)
        {
            if (go.GetComponent<CharacterFrame>().ID == id)
            {
                go.GetComponent<CharacterFrame>().SetInfo(id);
            }
        }
    }

    /// <summary>
    /// ID of the selected unit. It is compared to frame IDs to set Select_Image when the strip is
    /// built, when it is sorted and when a frame is clicked.
    /// </summary>
    string m_id;
    public void SetCharacteID(string id)
    {
        m_id = id;
    }

    /// <summary>
    /// 選擇角色按鈕
    /// </summary>
    private void OnClick(string id, GameObject obj)
    {
        // Dispatch follows the current panel type. On any other type nothing is forwarded, but the
        // highlight and m_id below are still updated.
        if (PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Equip)
        {
            PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(id);
        }
        else if (PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Forging)
        {
            // Each call looks up Forging_Main again. The order sets the character first, then
            // refreshes its info, exp and texture, and finally re-applies the page already shown
            // through the panel's own nowPage.
            PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).SetCharactertInfo(id);
            PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).charInfo.SetCharInfo();
            PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).charInfo.SetExp();
            PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).SetCharacterTexture();
            PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).SetPageType(PanelManager.Instance.GetPanelScript<Forging_Main>(ENUM.GamePanelType.Forging, ENUM.PanelType.Main).nowPage);
        }
        else if (PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Practice)
        {
            // Practice receives the ID as the single element of an info array rather than through
            // a direct method call.
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.Practice, ENUM.PanelType.Main, new object[] { id });
        }
        else if (PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Soul)
        {
            // Soul_Main and SoulWeapon_Main take the ID after Utility.LoadInt converts it, so
            // these panels key units by integer.
            PanelManager.Instance.GetPanelScript<Soul_Main>(ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo(Utility.LoadInt(id));
        }
        else if (PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.SoulWeapon)
        {
            // Clicking the unit already focused in SoulWeapon does nothing on that panel.
            // Otherwise RefreshInfo runs first, and if a weapon is still in focus afterwards,
            // WeaponSelect re-applies it for the new unit.
            if (PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter != Utility.LoadInt(id))
            {
                PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).RefreshInfo(Utility.LoadInt(id));
                if (PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData != null)
                {
                    PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData);
                }
            }
            
        }

        // Only frames whose ID equals the clicked id show Select_Image; all others have it turned
        // off.
        foreach (GameObject frameObj in m_CharacterList)
        {
            frameObj.transform.Find("Select_Image").gameObject.SetActive(frameObj.GetComponent<CharacterFrame>().ID == id);
        }

        m_id = id;
    }

    /// <summary>
    /// 列表項目設定點擊事件
    /// </summary>
    private void Listener(GameObject go, int index)
    {
        // Hooks each item the scroll lays out to the string overload of OnClick, so frame clicks
        // carry the unit ID.
        go.GetComponent<CharacterFrame>().onClick = OnClick;
    }

    /// <summary>
    /// 角色排序按鈕
    /// </summary>
    private void OnClick(GameObject btn)
    {

        // The whole strip is torn down and rebuilt rather than reordered. Frames are cleared and
        // despawned and the scroll is emptied before frames are respawned in sorted order.
        foreach (GameObject obj in m_CharacterList)
        {
            obj.GetComponent<CharacterFrame>().ClearUnitData();
        }

        PoolManager.Instance.DespawnList(CHARACTER_OBJ, m_CharacterList);

        fold_Scroll.Clear();

        // sortType maps party to 1, power to 2, rarity to 3, level to 4, star to 5 and quality to
        // 6. A button matching none of them leaves 0, which is still passed to SortUnitByType. For
        // example, tapping the star button plays the click sound and requests order 5.
        int sortType = 0;
        if (party_Btn == btn) //隊伍
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            sortType = 1;
        }
        else if (power_Btn == btn) //威力
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            sortType = 2;
        }
        else if (rarity_Btn == btn) //稀有度
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            sortType = 3;
        }
        else if (level_Btn == btn) //等級
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            sortType = 4;
        }
        else if (star_Btn == btn) //星級
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            sortType = 5;
        }
        else if (quality_Btn == btn) //品質
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            sortType = 6;
        }

        // The returned ID list replaces the dictionary order used in OnIn.
        List<string> id_List = MonoBehaviourSingleton<DataManager>.Instance.SortUnitByType(sortType);

        foreach (string id in id_List)
        {
            GameObject character = PoolManager.Instance.SpawnInList(CHARACTER_OBJ, character_Obj, m_CharacterList);
            character.name = id;
            character.GetComponent<CharacterFrame>().SetInfo(id.ToString());
            // Selection survives sorting because the highlight is recomputed from m_id for each
            // new frame.
            if (id == m_id)
            {
                character.transform.Find("Select_Image").gameObject.SetActive(true);
            }
            else
            {
                character.transform.Find("Select_Image").gameObject.SetActive(false);
            }
        }
        fold_Scroll.Populate(m_CharacterList, Listener);
    }

    /// <summary>
    /// 開啟排序按鈕
    /// </summary>
    private void OnClickSort(GameObject btn)
    {
        // isOpenSort is the only record of whether the list is shown. Any other path that hides
        // the list has to reset it, as OnOut does, or the next tap plays the wrong animation.
        isOpenSort = !isOpenSort;
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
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
    /// 刷新所有成員的紅點
    /// </summary>
    public void RefreshAllCharsRedPoint()
    {
        // Finds RedPoint on each frame by child name and uses the frame's stored ID, so frames
        // must already have had SetInfo applied.
        foreach (GameObject obj in m_CharacterList)
        {
            obj.transform.Find("RedPoint").gameObject.SetActive(checkRedPoint(obj.GetComponent<CharacterFrame>().ID));
        }
    }

    /// <summary>
    /// 檢查該單位的功能是否可執行
    /// </summary>
    /// <param name="unit_ID">單位的ID</param>
    bool checkRedPoint(string unit_ID)
    {
        // Returns true if any upgrade path for the unit on the current panel is affordable. Checks
        // only set the flag and never clear it, so once one passes the result is true. On the
        // SoulWeapon panel, or a panel type not listed, it stays false.
        bool isCanUpgradeSomething = false;
        // The unit's level is read once here; the equipment evolution check below uses it.
        int nowUnitLevel = (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).lv;
        if (PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Equip)
        {
            //裝備
            #region 裝備
            ObscuredInt[][] equip_info = GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).equip_info;
            // Loops over six equipment slots. For each slot, equip_info[i][0] is used as the
            // enhancement level, [1] as the quality and [2] as the rarity in the table lookups
            // below.
            for (int i = 0; i < 6; i++)
            {
                if (equip_info[i][0] < GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.equip_level_max) //等級是否已經頂點
                {
                    // Enhancement cap derived from quality: 10 + (quality - 1) * 5, so quality 1
                    // allows 10 and quality 3 allows 20. The slot must also be below that
                    // quality's own max_lv.
                    int temp = (10 + (((int)equip_info[i][1] - 1) * 5));
                    if ((equip_info[i][0] < temp) && //強化等級是否 < 角色等級限制
                       (equip_info[i][0] < GameAPI.Instance.GetMaster_Data_Seldom().equip_quality_data.GetData(equip_info[i][1].ToString()).max_lv)) //強化等級是否 < 裝備品階限制
                    {
                        // Slots before Accessories1 need only gold, priced from equip_level_data
                        // at the current enhancement level.
                        if (i < (int)ENUM.EquipType.Accessories1)
                        {
                            //所需金錢,檢查是否足夠
                            if (GameAPI.Instance.GetPlayer_Me().user_data.gold >= GameAPI.Instance.GetMaster_Data_Seldom().equip_level_data.GetData(equip_info[i][0].ToString()).gold_cost)
                            {
                                isCanUpgradeSomething = true;
                                // break leaves the slot loop entirely, skipping the evolution and
                                // rarity checks for this slot and later ones. Those checks cannot
                                // change a result that is already true.
                                break;
                            }
                        }
                        else if ((i == (int)ENUM.EquipType.Accessories1) && (GameAPI.Instance.GetPlayer_Me().user_data.level >= GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("10").act_lv))
                        {
                            // Accessories1 can be enhanced only once the player reaches the act_lv
                            // of ui_activate_data entry "10". After that, holding at least one of
                            // the four token_exp items is enough.
                            if ((DataManager.Instance.GetPlayerItem("token_exp_01") > 0) ||
                                (DataManager.Instance.GetPlayerItem("token_exp_02") > 0) ||
                                (DataManager.Instance.GetPlayerItem("token_exp_03") > 0) ||
                                (DataManager.Instance.GetPlayerItem("token_exp_04") > 0))
                            {
                                isCanUpgradeSomething = true;
                                break;
                            }
                        }
                        else if ((i == (int)ENUM.EquipType.Accessories2) && (GameAPI.Instance.GetPlayer_Me().user_data.level >= GameAPI.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("11").act_lv))
                        {
                            // Accessories2 follows the same pattern, gated by entry "11" and the
                            // seal_exp items.
                            if ((DataManager.Instance.GetPlayerItem("seal_exp_01") > 0) ||
                                (DataManager.Instance.GetPlayerItem("seal_exp_02") > 0) ||
                                (DataManager.Instance.GetPlayerItem("seal_exp_03") > 0) ||
                                (DataManager.Instance.GetPlayerItem("seal_exp_04") > 0))
                            {
                                isCanUpgradeSomething = true;
                                break;
                            }
                        }
                    }
                }
                //進化的紅點演算

                APIClass.Master_Data_Seldom.Equip_Quality_Data new_equip_quality_data = GameAPI.Instance.GetMaster_Data_Seldom().equip_quality_data.GetData((equip_info[i][1] + 1).ToString());
                // Material names are copied from the next quality row's dictionary keys in
                // enumeration order. The check below compares the first two against the player's
                // stock.
                string[] materials_array = new string[2];

                int bliber = 0;
                foreach (string material in new_equip_quality_data.materials.Keys)
                {
                    materials_array[bliber] = material;
                    bliber++;
                }

                // Evolution needs quality below equip_quality_max, unit level at least the current
                // quality's max_lv, and both materials. Currency is then checked by slot type.
                if (equip_info[i][1] < GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.equip_quality_max && //品質是否已經頂點
                    nowUnitLevel >= GameAPI.Instance.GetMaster_Data_Seldom().equip_quality_data.GetData(equip_info[i][1].ToString()).max_lv &&
                    DataManager.Instance.GetPlayerItem(materials_array[0]) >= new_equip_quality_data.materials[materials_array[0]] &&
                    DataManager.Instance.GetPlayerItem(materials_array[1]) >= new_equip_quality_data.materials[materials_array[1]])
                {
                    //進化所需道具的消耗
                    #region 金錢是否足夠
                    if (i >= (int)ENUM.EquipType.Accessories1)// i >= 4 所有飾品
                    {
                        if (i == (int)ENUM.EquipType.Accessories1)//飾品1
                        {
                            // Both accessory slots test user_data.honor_gold plus gold_consumpt.
                            // Accessories1 compares honor_gold against the row's honor_gold, and
                            // Accessories2 compares it against the row's honor_silver.
                            if (GameAPI.Instance.GetPlayer_Me().user_data.honor_gold >= (int)new_equip_quality_data.honor_gold &&
                           GameAPI.Instance.GetPlayer_Me().user_data.gold >= (int)new_equip_quality_data.gold_consumpt)
                            {
                                isCanUpgradeSomething = true;
                            }
                        }
                        else if (i == (int)ENUM.EquipType.Accessories2)//飾品2
                        {
                            if (GameAPI.Instance.GetPlayer_Me().user_data.honor_gold >= (int)new_equip_quality_data.honor_silver &&
                                GameAPI.Instance.GetPlayer_Me().user_data.gold >= (int)new_equip_quality_data.gold_consumpt)
                            {
                                isCanUpgradeSomething = true;
                            }
                        }
                    }
                    else // i < 4 所有武器 && 防具 
                    {
                        if (GameAPI.Instance.GetPlayer_Me().user_data.gold >= (int)new_equip_quality_data.gold_consumpt)
                        {
                            isCanUpgradeSomething = true;
                        }
                    }
                    #endregion
                }

                #region 稀有度
                // Rarity upgrade looks up the next rarity row, and the equipment row that
                // DataManager.GetEquipName names for this unit, slot and current rarity. That
                // equipment row supplies the slot-specific material.
                APIClass.Master_Data_Seldom.Equip_Rarity_Data new_equip_rarity_data = GameAPI.Instance.GetMaster_Data_Seldom().equip_rarity_data.GetData((equip_info[i][2] + 1).ToString());
                APIClass.Master_Data_Seldom.Equip_Data new_equip_data = GameAPI.Instance.GetMaster_Data_Seldom().equip_data.GetData(DataManager.Instance.GetEquipName(unit_ID, (ENUM.EquipType)i, (int)equip_info[i][2]));
                if ((equip_info[i][2] < GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.equip_rarity_max) && //稀有度是否已結到頂點
                        DataManager.Instance.GetPlayerItem("rarity_stone") >= new_equip_rarity_data.stone_cost)
                {
                    // Weapons pay w_material_cost and both accessories pay ts_material_cost of
                    // that material. Any other slot passes on rarity stones alone.
                    if (i == (int)ENUM.EquipType.Weapon)
                    {
                        if (DataManager.Instance.GetPlayerItem(new_equip_data.rarity_material) >= new_equip_rarity_data.w_material_cost)
                        {
                            isCanUpgradeSomething = true;
                        }
                    }
                    else
                    {
                        if (i == (int)ENUM.EquipType.Accessories1)
                        {
                            if (DataManager.Instance.GetPlayerItem(new_equip_data.rarity_material) >= new_equip_rarity_data.ts_material_cost)
                            {
                                isCanUpgradeSomething = true;
                            }
                        }
                        else if (i == (int)ENUM.EquipType.Accessories2)
                        {
                            if (DataManager.Instance.GetPlayerItem(new_equip_data.rarity_material) >= new_equip_rarity_data.ts_material_cost)
                            {
                                isCanUpgradeSomething = true;
                            }
                        }
                        else
                        {
                            isCanUpgradeSomething = true;
                        }
                    }
                }
                #endregion
            }


            #endregion

        }
        else if (PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Forging)
        {
            #region 角色
            // Forging checks leveling, quality evolution and rarity for the character, then its
            // skills; any one path being possible sets the dot.
            int nowUnitQualityLevel = (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).quality_lv;
            int nowUnitStarLevel =  (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).star_lv;
             
            //角色等級道具是否足夠
            //角色是否已經 == 品質限制角色等級 或是 等級限制
            if ((nowUnitLevel < GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_level_max) && (nowUnitLevel< GameAPI.Instance.GetPlayer_Me().user_data.level))
            {
                // Leveling needs the unit below char_level_max and below the player's own level,
                // plus at least one of the six exp_water items.
                if (DataManager.Instance.GetPlayerItem("exp_water_01") > 0
                    || DataManager.Instance.GetPlayerItem("exp_water_02") > 0
                    || DataManager.Instance.GetPlayerItem("exp_water_03") > 0
                    || DataManager.Instance.GetPlayerItem("exp_water_04") > 0
                    || DataManager.Instance.GetPlayerItem("exp_water_05") > 0
                    || DataManager.Instance.GetPlayerItem("exp_water_06") > 0)
                {
                    isCanUpgradeSomething = true;
                }
            }
            //進化的資料
            APIClass.Master_Data_Seldom.Char_Quality_Data new_char_quality_data = GameAPI.Instance.GetMaster_Data_Seldom().char_quality_data.GetData((nowUnitQualityLevel + 1).ToString());

            // Three material names are taken from the next quality row's keys in enumeration
            // order, and each is compared with its required count.
            string[] materials_array = new string[3];
            int bliber = 0;
            foreach (string material in new_char_quality_data.material.Keys)
            {
                materials_array[bliber] = material;
                bliber++;
            }

            // Quality evolution requires quality below char_quality_max, unit level at least the
            // next row's lv_limit, and enough gold, breath and all three materials.
            if ((nowUnitQualityLevel < GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_quality_max) &&
                    (nowUnitLevel >= new_char_quality_data.lv_limit) && ( //角色等級是否大於進化角色等級
                    GameAPI.Instance.GetPlayer_Me().user_data.gold >= new_char_quality_data.gold_cost) && ( 
                    DataManager.Instance.GetPlayerItem("breath") >= new_char_quality_data.breath_cost) &&
                    (DataManager.Instance.GetPlayerItem(materials_array[0]) >= new_char_quality_data.material[materials_array[0]]) &&
                    (DataManager.Instance.GetPlayerItem(materials_array[1]) >= new_char_quality_data.material[materials_array[1]]) &&
                    (DataManager.Instance.GetPlayerItem(materials_array[2]) >=  new_char_quality_data.material[materials_array[2]]))
            {
                isCanUpgradeSomething = true;
            }

            //稀有度的資料
            APIClass.Master_Data_Seldom.Char_Rarity_Data new_char_rarity_data = GameAPI.Instance.GetMaster_Data_Seldom().char_rarity_data.GetData((nowUnitStarLevel + 1).ToString());

            // Rarity reads the row for star_lv + 1. Fragments are the item "frag_" plus the unit
            // ID, so unit "101" needs at least frag_cost of frag_101.
            if ((nowUnitStarLevel < GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_rarity_max) && //是否已到角色稀有度的最高點
                    (nowUnitQualityLevel >= new_char_rarity_data.quality_limit)&& //進化以後的品質有沒有比角色的品質來的高
                    (DataManager.Instance.GetPlayerItem("frag_" + unit_ID) >= new_char_rarity_data.frag_cost)&& //角色碎片是否足夠
                    (GameAPI.Instance.GetPlayer_Me().user_data.gold >= new_char_rarity_data.gold_cost)) //金錢是否足夠
            {
                isCanUpgradeSomething = true;
            }

            #endregion
            #region 角色技能

            //指定角色技能
            if (GameAPI.Instance.GetPlayer_Me().user_data.skill_point > 0)
            {
                // Skills are checked only when the player has skill points. The length of
                // GetCharacterSkill sets how many skill indices are tested.
                for (int j = 0; j < DataManager.Instance.GetCharacterSkill(unit_ID).Length; j++)
                {

                    // nowSKillLevel holds the gold cost to raise skill j by one level. It is read
                    // from the next level's row, in the column gold_cost_sk0 through gold_cost_sk4
                    // matching j; for j above 4 it stays 0.
                    int nowSKillLevel = 0;
                    switch (j)
                    {
                        case 0:
                            nowSKillLevel = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData((GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[j] + 1).ToString()).gold_cost_sk0;
                            break;
                        case 1:
                            nowSKillLevel = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData((GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[j] + 1).ToString()).gold_cost_sk1;
                            break;
                        case 2:
                            nowSKillLevel = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData((GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[j] + 1).ToString()).gold_cost_sk2;
                            break;
                        case 3:
                            nowSKillLevel = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData((GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[j] + 1).ToString()).gold_cost_sk3;
                            break;
                        case 4:
                            nowSKillLevel = (int)GameAPI.Instance.GetMaster_Data_Seldom().skill_level_data.GetData((GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[j] + 1).ToString()).gold_cost_sk4;
                            break;
                    }
                        //當前技能
                        if ((GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[j] < 
                            GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.char_level_max) &&
                        (GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[j] != 0) &&
                        (GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).skill_info[j] < GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unit_ID).lv) &&
                        (GameAPI.Instance.GetPlayer_Me().user_data.gold >= nowSKillLevel))
                    {
                        // Reached when skill j is nonzero, below char_level_max, below the unit's
                        // level, and gold covers the cost. A skill at 0 never qualifies.
                        isCanUpgradeSomething = true;
                    }
                }
            }
            #endregion
        }
        else if (PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Practice)
        {//修練
            // Practice needs the unit to have a practice entry and the player to hold some of the
            // item under CONST.SOUL_MINE_ITME_KEY.
            int maxLevel = (int)GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.practice_level_max;//修煉 等級上限
            int playerLingling = DataManager.Instance.GetPlayerItem(CONST.SOUL_MINE_ITME_KEY);
            if (playerLingling > 0 && GameAPI.Instance.GetPlayer_Practice_Query().practice_data.ContainsKey(unit_ID))
            {
                foreach (string field in GameAPI.Instance.GetPlayer_Practice_Query().practice_data[unit_ID].Keys)
                {
                    int nowLevel = GameAPI.Instance.GetPlayer_Practice_Query().practice_data[unit_ID][field];
                    APIClass.Master_Data_Char.Practice_Data.Value_Type typeData = GameAPI.Instance.GetMaster_Data_Char().practice_data.GetData(unit_ID).value_type.GetData(field);

                    if (nowLevel < maxLevel)//等級是否到最高等級
                    {
                        // Cost grows with level: (nowLevel + 1) * lingling_consumption, so a field
                        // at level 2 with consumption 30 needs 90. The first affordable field ends
                        // the loop.
                        if (playerLingling >= (nowLevel + 1) * typeData.lingling_consumption)//靈玲 是否足夠
                        {
                            isCanUpgradeSomething = true;
                            break;
                        }
                    }
                }
            }
        }
        else if (PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Soul)
        {
            // id_list gathers the item_ids of souls already on this unit from GetUnitSoulData,
            // skipping null slots. The gathering repeats once per soul_elc key, so entries may
            // repeat, which does not affect Contains.
            List<string> id_list = new List<string>();
            foreach (string key in GameAPI.Instance.GetMaster_Data_Char().soul_elc_data.GetData(unit_ID).soul_data.data_Dict.Keys)
            {
                //取得角色上限制靈體id
                foreach (var unitSoul in DataManager.Instance.GetUnitSoulData(int.Parse(unit_ID)))
                {
                    if (unitSoul != null)
                    {
                        id_list.Add(unitSoul.item_id);
                    }
                }
            }
            //讀取所有靈體 && 讀取角色要紅點所需靈體
            foreach (string key in GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
            {
                // A dot appears when the player owns a soul with unit_id 0 whose item_id is listed
                // for this unit in soul_elc_data and is not already on the unit. break ends only
                // the inner loop, and the flag stays true.
                foreach (string dataKey in GameAPI.Instance.GetMaster_Data_Char().soul_elc_data.GetData(unit_ID).soul_data.data_Dict.Keys)
                {
                    //可紅點的靈體
                    if (GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key).item_id == dataKey 
                        && GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key).unit_id == 0
                        && !id_list.Contains(dataKey))
                    {
                        isCanUpgradeSomething = true;
                        break;
                    }
                }
            }
            //精煉
            foreach (string key in GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.data_Dict.Keys)
            {
                // Same test, applied to souls listed in any eng_quench array of this unit's
                // soul_quench_data rows.
                foreach (string data_elcKey in GameAPI.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unit_ID).data_list.data_Dict.Keys)
                {
                    foreach (string soul_quenchKey in GameAPI.Instance.GetMaster_Data_Char().soul_quench_data.GetData(unit_ID).data_list.GetData(data_elcKey).eng_quench)
                    {
                        //可紅點的靈體
                        if (GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key).item_id == soul_quenchKey
                            && GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(key).unit_id == 0 && !id_list.Contains(soul_quenchKey))
                        {
                            isCanUpgradeSomething = true;
                            break;
                        }
                    }
                }
            }
        }
        else if (PanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.SoulWeapon)
        {

        }
        // Single exit; the flag carries whatever the branch for the current panel set.
        return isCanUpgradeSomething;
    }
}
