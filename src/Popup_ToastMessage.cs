/*
 * Shows a toast message for a given number of seconds and then closes its own pop panel. SetInfo
 * sets the text and duration, and OnIn starts the timer.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Popup_ToastMessage : GamePanel
{
    public Text message_Text;

    private float m_duration;

    public override void SetInfo(params object[] data)
    {
        // Stops a timer still running from an earlier toast so it cannot close this one early.
        StopAllCoroutines();
        string text = Utility.LoadString(data[0], string.Empty);
        // data[1] is the display time in seconds, read with a default of 0.
        m_duration = Utility.LoadFloat(data[1], 0f);
        message_Text.text = text;
    }

    protected override void OnIn()
    {
        StartCoroutine(Showing());
    }

    private IEnumerator Showing()
    {
        yield return new WaitForSeconds(m_duration);
        Close();
    }

    private void Close()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ToastMessage);
    }
}
