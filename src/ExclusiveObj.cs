/*
 * Shows one soul in a unit's soul list and controls what its single action button does, based on a
 * status code. SetInfo must run before any click, because it stores the unit, the soul and the
 * status that OnClickFunction later reads, and it sets the row's look for that status. Clicks send
 * equip requests (action 1) or remove requests (action 2) through GameAPI. The success callbacks
 * write the new slot and owner into GameAPI's cached soul list, copy that into DataManager with
 * SetUnitSoulData, and refresh the Soul_Main panel. Moving a soul from another unit takes two
 * requests: the remove from the old owner runs first, and the equip onto nowUnit is sent only if
 * the remove succeeds.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using ENUM;
using APIClass;

public class ExclusiveObj : MonoBehaviour, IReset
{
    public GameObject soul_Obj;
    public Text soulName_Text;
    public Text soulTitle_Text;
    public Text soulValue_Text;
    public GameObject action_Btn;
    public GameObject nonHave;

    /// <summary>
    /// Status code from the last SetInfo call; it picks both the look set in SetInfo and the branch
    /// taken in OnClickFunction.
    /// </summary>
    private int nowStatus;
    /// <summary>
    /// Unit this row is shown for; equip requests target it, and it is the unit Soul_Main is
    /// refreshed with.
    /// </summary>
    private int nowUnit;
    /// <summary>
    /// Soul passed to SetInfo; its id keys the cached soul list, its unit_id is its current owner
    /// and its space is its slot on that owner.
    /// </summary>
    private Player_Get_Soul_List.Soul_Data Soul_Data;

    void Start()
    {
        // Every click on the button goes to OnClickFunction, which acts on whatever state the last
        // SetInfo stored.
        EventListener.Get(action_Btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// Clears the slot and the button background so a reused row shows no leftover sprite; SetInfo
    /// sets them again.
    /// </summary>
    public void Reset()
    {
        soul_Obj.GetComponent<Item_OneSlot2>().Reset();
        Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = null;
    }

    void Update()
    {
    }

    public void SetInfo(int unitID, Player_Get_Soul_List.Soul_Data itemData, int status)
    {
        nowStatus = status;
        nowUnit = unitID;
        Soul_Data = itemData;
        soul_Obj.GetComponent<Item_OneSlot2>().SetInfo(itemData.item_id, 0, itemData.star, ENUM.ItemOneSlotType.Item, null);

        soulName_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetItemName(itemData.item_id);
        // The stat label and the bonus text both come from GetSoulElc for this unit and item; for
        // example, a value_addition of 15 shows as "+15".
        soulTitle_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetValueTypeString(MonoBehaviourSingleton<DataManager>.Instance.GetSoulElc(unitID, itemData.item_id).value_type);
        soulValue_Text.text = "+" + MonoBehaviourSingleton<DataManager>.Instance.GetSoulElc(unitID, itemData.item_id).value_addition;
        
        Utility.GetComponent<Text>(nonHave, "Title_Text").text = Localization.GetString("030000008");

        // Statuses 0 to 5 each set the row's look; case 0 leaves soulValue_Text's color as it was.
        // Any other value matches no case, so the row keeps its previous look and the button keeps
        // its previous label.
        switch (status)
        {
            // Case 0 greys the whole row, shows the nonHave marker and hides the button, so the
            // row offers no action.
            case 0:
                Utility.SetColor(gameObject.transform, Color.gray);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                nonHave.SetActive(true);
                action_Btn.SetActive(false);
                break;
            // Cases 1 and 2 look the same, with the blue button and the same label. They differ
            // only in OnClickFunction: 1 equips directly and 2 asks for confirmation first.
            case 1:
                Utility.SetColor(gameObject.transform, Color.white);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                soulValue_Text.color = new Color(159f / 255f, 223f / 255f, 62f / 255f);
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000006");
                
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                break;
            case 2:
                Utility.SetColor(gameObject.transform, Color.white);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                soulValue_Text.color = new Color(159f / 255f, 223f / 255f, 62f / 255f);
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000006");
                
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                break;
            // Cases 3 and 4 share a label. Case 4 uses the yellow button and asks for confirmation
            // before switching Soul_Main to replace mode; case 3 switches at once.
            case 3:
                Utility.SetColor(gameObject.transform, Color.white);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                soulValue_Text.color = new Color(159f / 255f, 223f / 255f, 62f / 255f);
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000026");
                
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                break;
            case 4:
                Utility.SetColor(gameObject.transform, Color.white);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                soulValue_Text.color = new Color(159f / 255f, 223f / 255f, 62f / 255f);
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000026");
                
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
                break;
            // Case 5 uses the red button with its own label; clicking it removes the soul from
            // nowUnit's slot Soul_Data.space.
            case 5:
                Utility.SetColor(gameObject.transform, Color.white);
                soulValue_Text.color = new Color(159f / 255f, 223f / 255f, 62f / 255f);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000007");
                
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
                break;
        }
    }

    void OnClickFunction(GameObject btn)
    {
        switch (nowStatus)
        {
            case 1:
                // Equipping is refused with a toast when CheckSameSoul reports a match for nowUnit
                // and this item; otherwise the request targets the slot returned by
                // GetSoulEmptySpace.
                if (MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoul(nowUnit, Soul_Data.item_id))
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000041"), 1f);
                else
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(nowUnit, Soul_Data.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(nowUnit), OnPlayerSoulEquiped);
                    // The power recheck is flagged right after the request is sent, without
                    // waiting for its reply.
                    MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowUnit.ToString());
                }
                break;
            case 2:
                // The dialog names the current owner (Soul_Data.unit_id) and the soul. Confirming
                // calls ConfirmEquip; cancelling only closes the dialog.
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000004"), Localization.GetString("030000028", Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(Soul_Data.unit_id.ToString()).name), MonoBehaviourSingleton<DataManager>.Instance.GetItemName(Soul_Data.item_id)), ConfirmEquip, delegate ()
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                });
                break;
            case 3:
                ChangeStatusToReplace();
                break;
            case 4:
                // Same dialog as case 2, but confirming switches Soul_Main to replace mode instead
                // of moving the soul.
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000004"), Localization.GetString("030000028", Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Char().character_data.GetData(Soul_Data.unit_id.ToString()).name), MonoBehaviourSingleton<DataManager>.Instance.GetItemName(Soul_Data.item_id)), ChangeStatusToReplace, delegate ()
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                });
                break;
            case 5:
                // OnRemoveSoulEquiped reads the unit to clear from its callback object, not from
                // nowUnit.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(nowUnit, Soul_Data.id, 2, Soul_Data.space, OnRemoveSoulEquiped, true, nowUnit);
                MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowUnit.ToString());
                break;
        }
    }

    /// <summary>
    /// On success, records the new slot and owner in the cached soul list, then hands that entry to
    /// DataManager for the same slot. The slot is read from GetSoulEmptySpace before
    /// SetUnitSoulData fills it, so it matches the slot used in the request as long as nothing
    /// filled a slot in between. On failure nothing changes and no message is shown.
    /// </summary>
    void OnPlayerSoulEquiped(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(nowUnit);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).unit_id = nowUnit;

            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(nowUnit, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id), MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).space);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(nowUnit);
        }
    }

    /// <summary>
    /// On success, empties slot Soul_Data.space for the unit parsed from mobj, marks the cached
    /// soul as unowned (unit_id 0), then refreshes Soul_Main for nowUnit.
    /// </summary>
    void OnRemoveSoulEquiped(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int selecUnitID = Utility.LoadInt(mobj);
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(selecUnitID, null, Soul_Data.space);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).unit_id = 0;

            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(nowUnit);
        }
    }

    /// <summary>
    /// First step of moving a soul from another unit to nowUnit. After the same-item check, it
    /// removes the soul from its current owner and flags that owner for a power recheck;
    /// OnRemoveEquip continues with the equip.
    /// </summary>
    private void ConfirmEquip()
    {
        if (MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoul(nowUnit, Soul_Data.item_id))
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000041"), 1f);
        else
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(Soul_Data.unit_id, Soul_Data.id, 2, Soul_Data.space, OnRemoveEquip, true, Soul_Data.unit_id);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(Soul_Data.unit_id.ToString());
        }
    }

    /// <summary>
    /// Second step: clears the old owner's slot and the soul's owner in the caches, then sends the
    /// equip request for nowUnit. If the remove fails, the chain stops here and no equip request is
    /// sent.
    /// </summary>
    void OnRemoveEquip(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            int selecUnitID = Utility.LoadInt(mobj);
            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(selecUnitID, null, Soul_Data.space);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).unit_id = 0;

            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped(nowUnit, Soul_Data.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(nowUnit), OnSetEquip);
            MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(nowUnit.ToString());
        }
    }

    /// <summary>
    /// Last step: closes the confirmation dialog only on success, so the dialog stays open on
    /// failure. It then records the new slot and owner and copies them to DataManager, as
    /// OnPlayerSoulEquiped does.
    /// </summary>
    void OnSetEquip(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace(nowUnit);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).unit_id = nowUnit;

            MonoBehaviourSingleton<DataManager>.Instance.SetUnitSoulData(nowUnit, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id), MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).space);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(nowUnit);
        }
    }

    /// <summary>
    /// Called directly for status 3 and as the confirm action for status 4; Soul_Main receives the
    /// soul's current owner and its id.
    /// </summary>
    void ChangeStatusToReplace()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).StatusToReplace(Soul_Data.unit_id, Soul_Data.id);
    }
}
