using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Notice shown by the purchase screen after a VIP level rise: the new VIP level, in the words the
/// purchase screen uses for it. ok_btn closes it.
/// </summary>
public class Popup_VipUp : GamePanel
{
    public GameObject ok_btn;
    public Text vipLevel_Text;

    private int vipLevel;

    private void Awake()
    {
        EventListener.Get(ok_btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// _data[0] is the new VIP level.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        vipLevel = Utility.LoadInt(_data[0]);
    }

    public override void In()
    {
        vipLevel_Text.text = Localization.GetString("001000026") + " " + vipLevel.ToString("00");
        base.In();
    }

    private void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        PanelManager.Instance.ClosePopPanel(PopPanelType.VipUp);
    }
}
