using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guild icon picker. Icon button i shows sprite "guild_icon_guild" + (i + 1), the id the guild
/// screens use. Opened with true from the guild view it changes the joined guild's icon
/// (System_Corps_Edit_Icon); opened with false from guild creation it hands the id to Guild_Main.
/// </summary>
public class Popup_SetGuildIcon : GamePanel
{
    public GameObject close_btn;
    public GameObject[] icon_btns;

    /// <summary>
    /// True: edit the joined guild's icon on the server. False: pick the icon of a guild being
    /// created.
    /// </summary>
    private bool isEdit;

    private void Awake()
    {
        EventListener.Get(close_btn).onClick = OnClickFunction;
        for (int i = 0; i < icon_btns.Length; i++)
        {
            EventListener.Get(icon_btns[i]).onClick = OnClickFunction;
            icon_btns[i].GetComponent<Image>().sprite = SpriteManager.Instance.LoadSprite("guild_icon_guild" + (i + 1));
        }
    }

    public override void SetInfo(params object[] _data)
    {
        isEdit = Utility.LoadBool(_data[0], false);
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == close_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.SetGuildIcon);
            return;
        }

        int index = System.Array.IndexOf(icon_btns, btn);
        if (index < 0)
        {
            return;
        }
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        string iconId = (index + 1).ToString();

        if (isEdit)
        {
            GameAPI.Instance.System_Corps_Edit_Icon(iconId, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    PanelManager.Instance.GetPanelScript<Guild_Main>(GamePanelType.Guild, PanelType.Main).UpdateIcon(iconId);
                    PanelManager.Instance.ClosePopPanel(PopPanelType.SetGuildIcon);
                }
            });
        }
        else
        {
            PanelManager.Instance.SetPanelInfo(GamePanelType.Guild, PanelType.Main, GuildSetting.SelectIcon, iconId);
            PanelManager.Instance.ClosePopPanel(PopPanelType.SetGuildIcon);
        }
    }
}
