/*
 * Drives one soul entry in the soul panel's quench list. SetQuenchInfo fills the Item_OneSlot2 and
 * the frames from a Soul_Data and a status code, and a click on the slot goes through OnClick to
 * the Soul_Main panel. ActionMove then branches on that same status: it sends an equip or unequip
 * request through GameAPI, asks for confirmation first, or hands off to the panel's replace mode.
 * Each success callback writes the soul's new slot and owner into the cached soul list and
 * DataManager, refreshes the panel's character and power displays, and reselects this entry
 * through OnClick. A confirmed equip chains two requests: first an unequip from the current owner,
 * then an equip to the focused character.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using static ElneRo.MonoBehaviourSingleton<GameAPI>;
using static ElneRo.Utility;

public class QuenchObj : MonoBehaviour , ElneRo.IReset
{
    /// <summary>
    /// Shows the soul's icon and stars, and is also the click source, since SetQuenchInfo passes
    /// OnClick to it as its action.
    /// </summary>
    public Item_OneSlot2 mSoulItem;
    public GameObject selectFrame_Image;
    public GameObject equipedFrame_Image;

    /// <summary>
    /// mData and status are set only by SetQuenchInfo, and ActionMove and every callback read them,
    /// so SetQuenchInfo must run first. ActionMove acts on statuses 1 to 5 only; any other value
    /// does nothing.
    /// </summary>
    public APIClass.Player_Get_Soul_List.Soul_Data mData;
    public int status = 0;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Resets only the slot widget; mData and status keep their last values.
    /// </summary>
    public void Reset()
    {
        mSoulItem.Reset();
    }

    /// <summary>
    /// Tint and frames are reset before the new status is applied, so a grey tint or equipped frame
    /// from an earlier fill does not carry over when this object is filled again.
    /// </summary>
    public void SetQuenchInfo(APIClass.Player_Get_Soul_List.Soul_Data mdata, int statu)
    {
        Utility.SetColor(mSoulItem.gameObject.transform, Color.white);
        Utility.SetColor(mSoulItem.transform.Find("Collider"), new Color(0, 0, 0, 0));
        selectFrame_Image.SetActive(false);
        equipedFrame_Image.SetActive(false);

        mData = mdata;
        status = statu;
        mSoulItem.SetInfo(mdata.item_id, 0, mdata.star, ENUM.ItemOneSlotType.Item, new UnityEngine.Events.UnityAction(OnClick));

        // Status 0 greys the slot and then clears the Collider again, in the same white-then-clear
        // order used above; status 5 shows the equipped frame.
        if (status == 0)
        {
            Utility.SetColor(mSoulItem.gameObject.transform, Color.gray);
            Utility.SetColor(mSoulItem.gameObject.transform.Find("Collider"), new Color(0, 0, 0, 0));
        }
        else if (status == 5)
            equipedFrame_Image.SetActive(true);
    }

    /// <summary>
    /// CloseAllQuenchSelect runs before SetSelect(true), so whatever it turns off cannot hide this
    /// entry's frame afterwards. The panel receives this status so that its action button matches
    /// the path ActionMove will take.
    /// </summary>
    public void OnClick()
    {
        PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).CloseAllQuenchSelect();
        SetSelect(true);
        PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetQuenchActionBtn(status);
        PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetSelectSoul(gameObject);
    }

    public void SetSelect(bool isOn)
    {
        selectFrame_Image.SetActive(isOn);
    }

    public void ActionMove()
    {
        // The focused character is read from Soul_Main at call time, not stored on this object.
        int _nowCharacter = PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;

        switch (status)
        {
            //選中魂靈
            case 1:
                // Action 1 is sent together with a free slot from GetSoulEmptySpace.
                // ShouldCheckPower is called right after sending, not in the callback.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(_nowCharacter, mData.id, 1,
                    DataManager.Instance.GetSoulEmptySpace(_nowCharacter), OnPlayerSoulEquiped, true);
                CharacterStatManager.Instance.ShouldCheckPower(_nowCharacter.ToString());

                break;

            //詢問要不要卸下後裝上
            case 2:
                // The message names the current owner, looked up in the master character data by
                // mData.unit_id, and the item. Confirm goes to ConfirmEquip; cancel only closes
                // the popup.
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("030000004"),
                    Localization.GetString("030000028", Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(mData.unit_id.ToString()).name.ToString()),
                    DataManager.Instance.GetItemName(mData.item_id)),
                    ConfirmEquip, () =>
                    {
                        PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                    }
                    );
                break;

            //置換
            case 3:
                ChangeStatusToReplace();
                break;

            //詢問要不要卸下置換
            case 4:
                // Same message as status 2, but confirm goes to replace mode instead of equipping.
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("030000004"),
                    Localization.GetString("030000028", Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(mData.unit_id.ToString()).name.ToString()),
                    DataManager.Instance.GetItemName(mData.item_id)),
                    ChangeStatusToReplace, () =>
                    {
                        PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                    }
                    );
                break;

            //卸下
            case 5:
                // Action 2 is sent with the soul's current slot, for example slot 2 when
                // mData.space is 2, and _nowCharacter as an extra trailing argument.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(_nowCharacter, mData.id, 2, mData.space, OnRemoveSoulEquiped, true, _nowCharacter);
                CharacterStatManager.Instance.ShouldCheckPower(_nowCharacter.ToString());

                break;
        }
    }


    /// <summary>
    /// On failure nothing happens. The slot is found again with GetSoulEmptySpace rather than
    /// reusing the one sent, so this relies on DataManager not changing between request and
    /// response. OnClick then reselects with the unchanged status.
    /// </summary>
    void OnPlayerSoulEquiped(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int _nowCharacter = PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).space = DataManager.Instance.GetSoulEmptySpace(_nowCharacter);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).unit_id = _nowCharacter;
            DataManager.Instance.SetUnitSoulData(_nowCharacter,
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id),
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).space);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(_nowCharacter);
            PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetQuenchPower(PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowQuenchGroup);
            PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetStarPower(PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowQuenchGroup);

            OnClick();
        }
    }


    /// <summary>
    /// The unit read from mobj gets its slot at mData.space cleared, and the cached owner is set to
    /// 0; the cached space field is left as it was. The display is refreshed for the focused
    /// character.
    /// </summary>
    void OnRemoveSoulEquiped(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int _unitID = Utility.LoadInt(mobj, 0);
            int _nowUnitID = PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;
            DataManager.Instance.SetUnitSoulData(_unitID, null, mData.space);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).unit_id = 0;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(_nowUnitID);
            PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetQuenchPower(PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowQuenchGroup);
            PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetStarPower(PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowQuenchGroup);
            OnClick();
        }
    }

    /// <summary>
    /// This first unequips the soul from its current owner, mData.unit_id, not from the focused
    /// character. The equip to the focused character starts only when OnRemoveEquip succeeds.
    /// </summary>
    void ConfirmEquip()
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(mData.unit_id, mData.id, 2, mData.space, OnRemoveEquip, true, mData.unit_id);
        CharacterStatManager.Instance.ShouldCheckPower(mData.unit_id.ToString());
    }

    /// <summary>
    /// Clears the old owner's slot using the cached space, then asks to equip the soul to the
    /// focused character in a free slot. The confirmation popup stays open until OnSetEquip closes
    /// it.
    /// </summary>
    void OnRemoveEquip(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int _unitID = Utility.LoadInt(mobj, 0);
            int _nowUnitID = PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;
            DataManager.Instance.SetUnitSoulData(_unitID, null, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).space);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).unit_id = 0;
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(_nowUnitID, mData.id, 1,
                DataManager.Instance.GetSoulEmptySpace(_nowUnitID), OnSetEquip, true);
            CharacterStatManager.Instance.ShouldCheckPower(_nowUnitID.ToString());
        }
    }

    /// <summary>
    /// Performs the same updates as OnPlayerSoulEquiped, and also closes the confirmation popup
    /// left open by the status 2 path.
    /// </summary>
    void OnSetEquip(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int _nowCharacter = PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowFocusCharacter;

            PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).space = DataManager.Instance.GetSoulEmptySpace(_nowCharacter);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).unit_id = _nowCharacter;
            DataManager.Instance.SetUnitSoulData(_nowCharacter, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id),
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(mData.id).space);
            PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(_nowCharacter);
            PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetQuenchPower(PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowQuenchGroup);
            PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetStarPower(PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).nowQuenchGroup);

            OnClick();
        }
    }

    /// <summary>
    /// Passes the owner and the soul id to Soul_Main's replace mode and closes the popup. Status 3
    /// calls it directly, with no popup open; status 4 calls it on confirm.
    /// </summary>
    void ChangeStatusToReplace()
    {
        PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).StatusToReplace(mData.unit_id, mData.id);
        PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
    }
}
