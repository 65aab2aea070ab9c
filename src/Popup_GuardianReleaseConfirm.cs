/*
 * Confirmation popup for releasing a guardian. SetInfo takes the guardian id and a confirm
 * callback, and Start wires both buttons to one click handler and fills in localized text. Confirm
 * plays a sound, flags every player unit for a power recheck, then runs the callback. Cancel plays
 * a close sound and runs nothing. Both paths end in DoAction, which closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using ENUM;
using ElneRo;

public class Popup_GuardianReleaseConfirm : GamePanel {
    public GameObject item_Obj;
    private int mGuardian_Id;
    public Text title_Text;				// Title Text
    public Text main_Text;				// Main Text
    public GameObject confirm_Btn;		// Release btn
    public GameObject cancel_Btn;		// Cancel btn

    private UnityEngine.Events.UnityAction m_ConfirmAction;

    void Start () {
        EventListener.Get(confirm_Btn).onClick = OnClick;
        EventListener.Get(cancel_Btn).onClick = OnClick;

        // Text
        Utility.GetComponent<Text>(confirm_Btn, "Text").text = Localization.GetString("016000005");
        Utility.GetComponent<Text>(cancel_Btn, "Text").text = Localization.GetString("016000006");
        title_Text.text = Localization.GetString("038000044");
        main_Text.text  = Localization.GetString("038000043");
    }

    void Update () {

    }

    public override void SetInfo (params object[] _data) {
        // _data[0] is read as an int, defaulting to 0; _data[1] must be a UnityAction or the cast
        // throws.
        mGuardian_Id = Utility.LoadInt(_data[0], 0);
        m_ConfirmAction = (UnityEngine.Events.UnityAction)_data[1];

        // The guardian's master data is found by its id as a string, and its lock_item is shown
        // with the player's item of that id, without a count.
        item_Obj.GetComponent<Item_OneSlot2>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().guardian_data.GetData(mGuardian_Id.ToString()).lock_item, MonoBehaviourSingleton<DataManager>.Instance.GetPlayerItem(mGuardian_Id.ToString()), ItemOneSlotType.Item, null).HideCountText();
    }

    private void OnClick(GameObject btn) {
        if(btn == confirm_Btn) {		// click yes
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Each player unit gets a power recheck before the callback runs.
            foreach(string u_id in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.data_Dict.Keys) {
                MonoBehaviourSingleton<CharacterStatManager>.Instance.ShouldCheckPower(u_id);
            }
            DoAction(m_ConfirmAction);
        }
        else if(btn == cancel_Btn) {	// click no
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            DoAction(null);
        }
    }

    private void DoAction(UnityEngine.Events.UnityAction maction) {
        // run action
        if(maction != null) {
            maction.Invoke();
        }

        // close panel
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.GuardianReleaseConfirm);
    }
}
