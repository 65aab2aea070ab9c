/*
 * Runs one soul weapon slot on the soul weapon panel: it shows the slot as locked, open and empty,
 * or holding a weapon, and turns taps into server requests. When the panel is in replace mode, a
 * tap chains up to three requests through callbacks: first take the focused weapon off whoever
 * wears it, then take this slot's weapon off the current unit, then equip the focused weapon into
 * this slot. After each success step the callbacks update the cached weapon list and the per-unit
 * records before firing the next request, and the last step refreshes the panel. Tapping a locked
 * slot offers to buy one more slot.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class SoulWeaponBoard : MonoBehaviour
{
    /// <summary>
    /// Shown when the slot is open and empty, or when it is locked; only this object gets a click
    /// listener in Start.
    /// </summary>
    public GameObject emptyorLock_Obj;
    public GameObject soulWeapon_Obj;
    /// <summary>
    /// Weapon currently in this slot, or null when the slot is empty; in replace mode it is the
    /// weapon taken off before the focused one goes in.
    /// </summary>
    APIClass.Player_Get_Lng_List.Lng_Data mSoulWeaponData;
    /// <summary>
    /// Slot number: it is compared with lng_number to tell whether the slot is locked, and used as
    /// the target space on equip.
    /// </summary>
    int mSpace;

    // Use this for initialization
    void Start()
    {
        // Taps on a filled slot do not come through here; they reach ItemClick, which SetInfo
        // hands to Item_OneSlot2.
        EventListener.Get(emptyorLock_Obj).onClick = OnClickFunction;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Chooses one of three looks: open and empty, locked, or filled. The locked branch is tested
    /// before the filled one, so a closed slot shows as locked even when mdata is given.
    /// </summary>
    public void SetInfo(bool isOpen,int openLV, int space, APIClass.Player_Get_Lng_List.Lng_Data mdata = null)
    {

        mSoulWeaponData = mdata;
        mSpace = space;

        // Both indicators are reset first, so a board that is set again does not keep the lock
        // text or hidden plus image from its last state.
        emptyorLock_Obj.transform.Find("Plus_Image").gameObject.SetActive(true);
        emptyorLock_Obj.GetComponent<Text>("LvOpen_Text").gameObject.SetActive(false);
        if (mdata == null && isOpen)
        {
            emptyorLock_Obj.SetActive(true);
            soulWeapon_Obj.SetActive(false);
  
        }
        else if(!isOpen)
        {
            emptyorLock_Obj.SetActive(true);
            soulWeapon_Obj.SetActive(false);
            emptyorLock_Obj.GetComponent<Text>("LvOpen_Text").gameObject.SetActive(true);
            emptyorLock_Obj.GetComponent<Text>("LvOpen_Text").text = Localization.GetString("030000003", openLV);
            emptyorLock_Obj.transform.Find("Plus_Image").gameObject.SetActive(false);
        }
        else
        {
            emptyorLock_Obj.SetActive(false);
            soulWeapon_Obj.SetActive(true);
            soulWeapon_Obj.GetComponent<Item_OneSlot2>().SetInfo(mdata.item_id, 0, mdata.lv, ENUM.ItemOneSlotType.Item, ItemClick);
        }
    }

    void ItemClick()
    {
        // Focus unit and replace mode are read from SoulWeapon_Main on each tap, so the result
        // follows the panel's current state rather than anything cached here.
        int thisunitid = PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
        if (PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).inReplace)
        {
            APIClass.Player_Get_Lng_List.Lng_Data mtargetsoulweapon = GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id);
            // When this check returns true, no request is sent and only a localized toast shows
            // for one second.
            if (DataManager.Instance.CheckSameSoulWeapon(thisunitid, mtargetsoulweapon.item_id, mSpace, GameAPI.Instance.GetMaster_Data_Seldom().soul_weapon_data.GetData(mtargetsoulweapon.item_id).value_type))
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("015000009"), 1f);
            }
            else
            {
                
                int originUnitId = PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.unit_id;
                // If the focused weapon is worn by another unit, the chain starts by removing it
                // from that unit, and OnRemoveElseSoulWeapon continues it; otherwise the chain
                // starts at removing this slot's weapon.
                if (GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id).unit_id != 0)
                {
                    //這個武器原本就有穿到別人
                    GameAPI.Instance.Player_Lng_Equipped(originUnitId, PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id, 2, PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.space, OnRemoveElseSoulWeapon, true, originUnitId);
                    CharacterStatManager.Instance.ShouldCheckPower(originUnitId.ToString());
                }
                else
                {
                    GameAPI.Instance.Player_Lng_Equipped(thisunitid, mSoulWeaponData.id, 2, mSoulWeaponData.space, OnRemoveSoulWeapon, true, thisunitid);
                    CharacterStatManager.Instance.ShouldCheckPower(thisunitid.ToString());
                }
            }
        }
        else
        {
            // Outside replace mode, the tap only selects this slot's weapon on the panel, passing
            // true, whereas list entries pass false.
            PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(mSoulWeaponData, true);
        }
    }

    void OnClickFunction(GameObject btn)
    {
        // Same flow as ItemClick, for taps delivered as a button event.
        if(btn==soulWeapon_Obj)
        {
            int thisunitid = PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
            if (PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).inReplace)
            {
                APIClass.Player_Get_Lng_List.Lng_Data mtargetsoulweapon = GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id);
                if (DataManager.Instance.CheckSameSoulWeapon(thisunitid, mtargetsoulweapon.item_id, mSpace, GameAPI.Instance.GetMaster_Data_Seldom().soul_weapon_data.GetData(mtargetsoulweapon.item_id).value_type))
                {
                    PanelManager.Instance.ShowToastMessage(Localization.GetString("015000009"), 1f);
                }
                else
                {

                    int originUnitId = PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.unit_id;
                    if (GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id).unit_id != 0)
                    {
                        //這個武器原本就有穿到別人
                        GameAPI.Instance.Player_Lng_Equipped(originUnitId, PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id, 2, PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.space, OnRemoveElseSoulWeapon, true, originUnitId);
                        CharacterStatManager.Instance.ShouldCheckPower(originUnitId.ToString());
                    }
                    else
                    {
                        //這個武器沒穿任何人
                        GameAPI.Instance.Player_Lng_Equipped(thisunitid, mSoulWeaponData.id, 2, mSoulWeaponData.space, OnRemoveSoulWeapon, true, thisunitid);
                        CharacterStatManager.Instance.ShouldCheckPower(thisunitid.ToString());
                    }
                }
            }
            else
            {
                //選擇戰魂武器
                PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(mSoulWeaponData, true);
            }
        }
        else if(btn==emptyorLock_Obj)
        {
            //鎖住的空間
            if (mSpace > GameAPI.Instance.GetPlayer_Get_Lng_List().lng_number)
            {
                // Only a slot past the unlocked count prompts a purchase. The cost row is keyed by
                // the next count as a string. For example, with lng_number 3, a tap on slot 5
                // shows the level and quartz of row "4", and confirming requests expansion to 4,
                // so each confirm unlocks exactly one slot.
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("030000027"), Localization.GetString("030000035",
                    GameAPI.Instance.GetMaster_Data_Seldom().soul_weapon_number_data.GetData((GameAPI.Instance.GetPlayer_Get_Lng_List().lng_number + 1).ToString()).user_lv,
                    GameAPI.Instance.GetMaster_Data_Seldom().soul_weapon_number_data.GetData((GameAPI.Instance.GetPlayer_Get_Lng_List().lng_number + 1).ToString()).paid_quartz), () =>
                    {
                        GameAPI.Instance.Player_Lng_Expansion(GameAPI.Instance.GetPlayer_Get_Lng_List().lng_number + 1, OnSoulWeaponSpaceExpansion, true, null);
                    }, () =>
                    {
                        // Cancel only closes the prompt; no request is made.
                        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
                    });
            }
        }
    }

    /// <summary>
    /// Acts only on success; on failure nothing changes locally and the prompt stays open.
    /// </summary>
    void OnSoulWeaponSpaceExpansion(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int thisunitid = PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
            // The cached count is raised before RefreshInfo and PopulateWeapon run, so both see
            // the newly opened slot.
            GameAPI.Instance.GetPlayer_Get_Lng_List().lng_number += 1;
            PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).RefreshInfo(thisunitid);
            PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).PopulateWeapon(true);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
        }
    }

    /// <summary>
    /// Step one of the chain has succeeded. The unit id comes back through mobj, which defaults to
    /// 0, and that unit's record for the weapon's space is cleared.
    /// </summary>
    void OnRemoveElseSoulWeapon(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int thisunitid = PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
            int elseunitid = Utility.LoadInt(mobj, 0);
            DataManager.Instance.SetUnitSoulWeaponData(elseunitid, null, GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id).space);
            // The cached focused weapon is marked as worn by no one before the next request,
            // keeping the list in line with the server.
            GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id).unit_id = 0;


            // Continues the chain by removing this slot's weapon from the focused unit.
            GameAPI.Instance.Player_Lng_Equipped(thisunitid, mSoulWeaponData.id, 2, mSoulWeaponData.space,OnRemoveSoulWeapon,true, thisunitid);
            CharacterStatManager.Instance.ShouldCheckPower(thisunitid.ToString());
        }
    }
    /// <summary>
    /// Step two: this slot's weapon is cleared from the unit record and from the cached list, then
    /// the focused weapon is equipped. The equip call passes 1, where the removal calls pass 2, and
    /// targets this board's own space.
    /// </summary>
    void OnRemoveSoulWeapon(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int thisunitid = PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
            int elseunitid = Utility.LoadInt(mobj, 0);
            DataManager.Instance.SetUnitSoulWeaponData(elseunitid, null, GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mSoulWeaponData.id).space);
            GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mSoulWeaponData.id).unit_id = 0;

            GameAPI.Instance.Player_Lng_Equipped(thisunitid, PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id, 1, mSpace,OnEquipWeapon,true, null);
            CharacterStatManager.Instance.ShouldCheckPower(thisunitid.ToString());
        }
    }

    /// <summary>
    /// Last step: the cached focused weapon is given the current unit and this space, the unit
    /// record is set, and the panel is redrawn.
    /// </summary>
    void OnEquipWeapon(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int thisunitid = PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
            GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id).unit_id = thisunitid;
            // The space is overwritten with mSpace, because the weapon may have come from a
            // different slot or unit.
            GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id).space = mSpace;
            DataManager.Instance.SetUnitSoulWeaponData(thisunitid, GameAPI.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id), mSpace);

            PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).RefreshInfo(thisunitid);
            // The panel is repopulated with false here, while the expansion path passes true.
            PanelManager.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).PopulateWeapon(false);
        }
    }

}
