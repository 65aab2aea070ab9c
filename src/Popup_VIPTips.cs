/*
 * Shows a VIP tip popup whose title is set by SetInfo. Close just dismisses it; confirm opens the
 * IAP panel with info 1, closes the popup, then runs an optional callback passed as the second
 * SetInfo argument.
 */
using ENUM;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using static ElneRo.EventListener;

public class Popup_VIPTips : GamePanel {
    public GameObject closeBtn;
    public GameObject confirmBtn;
    public Text titleText;
    public Text UpText;
    public Text BotText;
    UnityEngine.Events.UnityAction close_PopupPanel;
    private void Awake() {
        RegisterBtnEvent();
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel() {
        titleText.text = Localization.GetString("018000004");
        UpText.text = Localization.GetString("015000001");
        BotText.text = Localization.GetString("015000002");
        Utility.GetComponent<Text>(confirmBtn, "Text").text = Localization.GetString("016000011");
    }

    public override void SetInfo(params object[] _data) {
        // Replaces the localized title set in Awake.
        titleText.text = (string)_data[0];

        // The callback is optional; without a second argument it keeps its previous value, null if
        // never set.
        if (_data.Length > 1) close_PopupPanel = (UnityEngine.Events.UnityAction)_data[1];
    }

    private void RegisterBtnEvent() {
        EventListener.Get(closeBtn).onClick = (VoidDelegate)((go) => {
            OnClickFunction(go);
        });
        EventListener.Get(confirmBtn).onClick = (VoidDelegate)((go) => {
            OnClickFunction(go);
        });
    }

    private void OnClickFunction(GameObject go) {
        if (go == closeBtn) {
            AudioManager.Instance.PlayEffect("sys_ui_bo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.VIPTips);
        } else if (go == confirmBtn) {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            PanelManager.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, 1);
            PanelManager.Instance.ShowPanel(GamePanelType.IAP);
            PanelManager.Instance.ClosePopPanel(PopPanelType.VIPTips);
            // Runs after the popup has been closed, and only from confirm, not from close.
            close_PopupPanel?.Invoke();
        }
    }
}
