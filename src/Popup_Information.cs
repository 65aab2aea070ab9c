/*
 * Shows a popup whose text is looked up from a localization key passed in SetInfo, with a close
 * button that plays a sound and closes the Information pop panel.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using ElneRo;

public class Popup_Information : GamePanel
{
    public Text text;
    public GameObject closeBtnObj;

    private void Awake()
    {
        EventListener.Get(closeBtnObj).onClick =
            go => {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.Information);
            };
    }

    public override void SetInfo(params object[] _data)
    {
        // _data[0] is used as a Localization key, not as display text, so callers pass the key.
        text.text = Localization.GetString(Utility.LoadString(_data[0], string.Empty));
    }
}
