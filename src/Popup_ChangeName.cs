using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rename popup. Opened with ChangeNameType.Guild from the guild view it renames the guild
/// (System_Corps_Edit, cost corps_name_change_cost quartz); opened with no data from the player
/// profile it changes the nickname (Player_Modify_Nickname, free while nickname_free is left,
/// otherwise rename_cost quartz).
/// </summary>
public class Popup_ChangeName : GamePanel
{
    public GameObject close_btn;
    public GameObject confirm_btn;
    public InputField name_InputField;
    public Text cost_Text;

    /// <summary>
    /// The name limit of the guild screens: eight 3-byte characters.
    /// </summary>
    private const int NAME_MAX_BYTES = 24;

    private bool isGuild;
    private int cost;

    private void Awake()
    {
        EventListener.Get(close_btn).onClick = OnClickFunction;
        EventListener.Get(confirm_btn).onClick = OnClickFunction;
    }

    /// <summary>
    /// _data[0] is ChangeNameType.Guild for the guild; an empty call is the player's nickname.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        isGuild = _data.Length > 0 && _data[0] is ChangeNameType && (ChangeNameType)_data[0] == ChangeNameType.Guild;
    }

    public override void In()
    {
        name_InputField.text = string.Empty;
        if (isGuild)
        {
            cost = GameAPI.Instance.GetMaster_Data_Sometimes().game_settings_table_data.corps_name_change_cost;
        }
        else
        {
            cost = GameAPI.Instance.GetPlayer_Me().user_data.nickname_free > 0 ? 0 : (int)GameAPI.Instance.GetPlayer_User_Info().userinfo_data.rename_cost;
        }
        cost_Text.text = cost.ToString();
        base.In();
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == close_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.ChangeName);
        }
        else if (btn == confirm_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            string newName = name_InputField.text;

            // The same checks as the guild creation: blank, too long, a reserved word, then the
            // quartz for the fee.
            if (newName.Replace(" ", string.Empty) == string.Empty)
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("040000009"), MessageType.Confirm);
            }
            else if (!GameManager.Instance.CheckTextBytes(newName, NAME_MAX_BYTES))
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("024000097"), MessageType.Confirm);
            }
            else if (!GameManager.Instance.CheckTextLegal(newName))
            {
                PanelManager.Instance.ShowToastMessage(Localization.GetString("040000007"), 1);
            }
            else if (!DataManager.Instance.HasEnoughQuartz(cost))
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
            }
            else if (isGuild)
            {
                GameAPI.Instance.System_Corps_Edit(newName, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        PanelManager.Instance.GetPanelScript<Guild_Main>(GamePanelType.Guild, PanelType.Main).ChangeGuildName(newName);
                        PanelManager.Instance.ClosePopPanel(PopPanelType.ChangeName);
                    }
                });
            }
            else
            {
                GameAPI.Instance.Player_Modify_Nickname(newName, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        SetNickname(newName);
                        PanelManager.Instance.ClosePopPanel(PopPanelType.ChangeName);
                    }
                });
            }
        }
    }

    /// <summary>
    /// The new name is a custom one from now on; the free change is used up first. The lobby top
    /// bar shows the name just set, and the quartz is asked again for the fee.
    /// </summary>
    private void SetNickname(string newName)
    {
        APIClass.Player_Me.User_Data me = GameAPI.Instance.GetPlayer_Me().user_data;
        if (me.nickname_free > 0)
        {
            me.nickname_free--;
        }
        me.nickname.is_default = false;
        me.nickname.str = newName;

        APIClass.Player_User_Info.UserInfo_Data info = GameAPI.Instance.GetPlayer_User_Info().userinfo_data;
        info.nickname.is_default = false;
        info.nickname.str = newName;

        if (PanelManager.Instance.CurrentPanel != null && PanelManager.Instance.CurrentPanel.type == GamePanelType.GameLobby)
        {
            PanelManager.Instance.GetPanelScript<GameLobby_Top>(GamePanelType.GameLobby, PanelType.Top).RefreshNickNameLabel();
        }
        GameManager.Instance.Player_Query_Quartz(null);
    }
}
