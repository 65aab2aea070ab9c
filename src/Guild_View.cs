/*
 * Shows one guild's details and the action buttons the current player may use on it. A caller runs
 * SetGuildViewInfo first. It fills the localization key table and stores the guild data, guild ID,
 * join state and leader authority that the other methods read. The caller then runs SetButtons to
 * choose which join, quick-join, cancel or leave button is visible. Clicks on the seven wired
 * buttons go through OnClickFunction, which either sends a guild request through GameAPI with a
 * callback from the Callback region or opens a prompt whose confirm action sends it. The callbacks
 * report the result and pass success on to the not-joined list view or the main guild panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using ElneRo;
using APIClass;
using ENUM;

public class Guild_View : MonoBehaviour
{
    /// <summary>
    /// List view for a player outside a guild; the callbacks refresh it after an application is
    /// sent or cancelled.
    /// </summary>
    public Guild_NotJoinView _noJoinViw;
    public Guild_JoinedView joinedView;

    public GameObject leader_obj;
    public GameObject member_obj;
    public GameObject icon_btn;
    public GameObject changeName_btn;
    public GameObject join_btn;
    public GameObject fastJoin_btn;
    public GameObject cancel_btn;
    public GameObject leave_btn;
    public GameObject rank_btn;

    public Text guildName_text;
    public Text infoTitle_text;
    public InputField info_input;
    public HorizontalLayoutGroup buttons_group;

    /// <summary>
    /// Set by SetGuildViewInfo and read by SetButtons, UpdatePersons, the prompts and the
    /// callbacks, so that call must have run first.
    /// </summary>
    private APIClass.System_Corps_Query.CorpsList_Data guildData;
    private string guild_ID;
    /// <summary>
    /// Both flags must be true for SetGuildInfo to send an edited description; authority means the
    /// player's member position is 1.
    /// </summary>
    private bool isPlayerJoin = false;
    private bool isHaveAuthority = false;

    /// <summary>
    /// Maps readable names to localization keys; KeyListInit fills it and every label and message
    /// looks it up.
    /// </summary>
    private Dictionary<string, string> keyList = new Dictionary<string, string>();
    private Dictionary<string, MsgType> msgTypeList = new Dictionary<string, MsgType>();
    /// <summary>
    /// Together with _byte it forms the byte limit that SetGuildInfo passes to CheckTextBytes: 3 *
    /// 70 = 210.
    /// </summary>
    private int max_textCount = 70;
    private int _byte = 3;

    /// <summary>
    /// Clears leader rights and hides the action buttons, so a reopened view shows no stale rights
    /// or buttons until SetGuildViewInfo and SetButtons run again.
    /// </summary>
    void OnDisable()
    {
        isHaveAuthority = false;
        ButtonsInit();
    }

    // Use this for initialization
    void Start()
    {
        // All seven buttons share one handler, which tells them apart by reference.
        EventListener.Get(join_btn).onClick = OnClickFunction;
        EventListener.Get(fastJoin_btn).onClick = OnClickFunction;
        EventListener.Get(cancel_btn).onClick = OnClickFunction;
        EventListener.Get(leave_btn).onClick = OnClickFunction;
        EventListener.Get(changeName_btn).onClick = OnClickFunction;
        EventListener.Get(icon_btn).onClick = OnClickFunction;
        EventListener.Get(rank_btn).onClick = OnClickFunction;
        // Sends the edited description when editing ends; SetGuildInfo drops the edit unless the
        // player is a joined leader.
        info_input.onEndEdit.AddListener(delegate { SetGuildInfo(info_input.textComponent); });
    }

    public void SetGuildViewInfo(bool isJoined, string guildID, APIClass.System_Corps_Query.CorpsList_Data data)
    {
        // Must come before the keyList lookups below, which would throw KeyNotFoundException on a
        // first open if the table were still empty.
        KeyListInit();

        isPlayerJoin = isJoined;
        guildData = data;
        guild_ID = guildID;

        // The rank button is only tinted here, and OnClickFunction repeats the level check before
        // it opens the leaderboard. For example, level 12 against an unlock level of 15 leaves the
        // button grey.
        var lv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level;
        int openNeedLv = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("3").act_lv;

        if (lv >= openNeedLv)
        {
            Utility.SetColor(rank_btn.transform, (Color.white));
        }
        else
        {
            Utility.SetColor(rank_btn.transform, (Color.grey));
        }

        SetIcon(guildData.corps_icon);
        SetGuildName(guildData.corps_name);

        Utility.GetComponent<Text>(rank_btn, "TitleStint_Text").text = Localization.GetString(keyList["Rank"]);

        // Authority is recomputed only for a joined player; otherwise it keeps its current value,
        // which OnDisable resets to false.
        if (isJoined)
        {
            isHaveAuthority = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query_Member().corps_member.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid).position == 1;
        }

        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(leader_obj, Localization.GetString(keyList["GuildLeader"]), MonoBehaviourSingleton<DataManager>.Instance.GetNickName(guildData.corpsmaster_nickname));
        // Shows the current count over the master-data cap, so 18 persons with a cap of 30 reads
        // "18/30"; UpdatePersons rebuilds the same text.
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(member_obj, Localization.GetString(keyList["GuildMember"]), guildData.persons + "/" + MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.corps_people_max);

        infoTitle_text.text = Localization.GetString(keyList["InfoTitle"]);
        Utility.GetComponent<Text>(info_input.gameObject, "Placeholder").text = Localization.GetString(keyList["Infomation"]);
        info_input.text = guildData.corps_info;

        // Leaders get an editable description and the rename button; other players get a disabled,
        // read-only field.
        if (isHaveAuthority)
        {
            info_input.readOnly = false;
            info_input.enabled = true;

            changeName_btn.SetActive(true);
        }
        else
        {
            info_input.readOnly = true;
            info_input.enabled = false;

            changeName_btn.SetActive(false);
        }

        Utility.GetComponent<Text>(join_btn, "Btn_Text").text = Localization.GetString(keyList["Join"]);
        Utility.GetComponent<Text>(fastJoin_btn, "Btn_Text").text = Localization.GetString(keyList["FastJoin"]);
        Utility.GetComponent<Text>(cancel_btn, "Btn_Text").text = Localization.GetString(keyList["CancelJoin"]);
        Utility.GetComponent<Text>(leave_btn, "Btn_Text").text = Localization.GetString(keyList["LeaveGuild"]);

        // Activated last so the view appears already filled.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Lets a caller update leader rights after a position change; only position 1 grants them.
    /// </summary>
    public void SetAuthority(int position)
    {
        isHaveAuthority = position == 1 ? true : false;
    }

    public void SetIcon(string icon_id)
    {
        // The sprite name is the fixed prefix plus the icon ID, so ID "5" loads
        // "guild_icon_guild5".
        icon_btn.GetComponent<Image>().sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("guild_icon_guild" + icon_id);
    }

    public void SetGuildName(string name)
    {
        guildName_text.text = name;
    }

    /// <summary>
    /// Hides every action button and then shows only those that fit the player's state. A joined
    /// player gets leave; a pending application (application_type 1) gets cancel; otherwise the
    /// player gets join, plus quick join on the NewGuild page. Needs guildData from
    /// SetGuildViewInfo.
    /// </summary>
    public void SetButtons(bool isJoined, PageType type = PageType.GuildList)
    {
        ButtonsInit();

        if (isJoined)
        {
            leave_btn.SetActive(true);
        }
        else
        {
            if (guildData.application_type == 1)
            {
                cancel_btn.SetActive(true);
            }
            else
            {
                if (type == PageType.NewGuild)
                {
                    join_btn.SetActive(true);
                    fastJoin_btn.SetActive(true);
                }
                else
                {
                    join_btn.SetActive(true);
                }
            }
        }

        // The group is re-enabled after ButtonsInit hid it, and its horizontal layout is
        // recalculated because the set of active buttons just changed.
        buttons_group.gameObject.SetActive(true);
        buttons_group.CalculateLayoutInputHorizontal();
    }

    public void SetGuildInfo(Text text)
    {
        // Runs only for a joined leader; any other player's edit is ignored.
        if (isPlayerJoin && isHaveAuthority)
        {
            // Byte length is checked before legality. Either failure shows a dialog and returns
            // before any server request.
            if (!MonoBehaviourSingleton<GameManager>.Instance.CheckTextBytes(text.text, _byte * max_textCount))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), Localization.GetString(keyList["InfoLengthError"]), MessageType.Confirm);
                return;
            }

            if (!MonoBehaviourSingleton<GameManager>.Instance.CheckTextLegal(text.text))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), Localization.GetString(keyList["SetInfoError"]), MessageType.Confirm);
                return;
            }

            info_input.text = text.text;

            // OnSystem_Corps_Info_Setting reports the result and shows a message only on success.
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Info_Setting(info_input.text, OnSystem_Corps_Info_Setting, lockButton: true);
        }
    }

    /// <summary>
    /// Confirm action for the cancel-application prompt built in OnClickFunction.
    /// </summary>
    void CancelJoin()
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Application_Cancel(guild_ID, OnSystem_Corps_Application_Cancel, lockButton: true);
    }

    /// <summary>
    /// Confirm action for the leave prompt; this request takes no guild ID.
    /// </summary>
    void LeaveGuild()
    {
        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Exit(OnSystem_Corps_Exit, lockButton: true);
    }

    /// <summary>
    /// Lowers the local member count by one and redraws it without a server query, so 18/30 becomes
    /// 17/30.
    /// </summary>
    public void UpdatePersons()
    {
        guildData.persons--;
        MonoBehaviourSingleton<ObjValueManager>.Instance.SetText(member_obj, Localization.GetString(keyList["GuildMember"]), guildData.persons + "/" + MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().game_settings_table_data.corps_people_max);
    }

    /// <summary>
    /// Common shows a confirm-only dialog and Toast shows a toast. Other shows a dialog whose
    /// confirm runs action, which is how the cancel and leave prompts hold back their request until
    /// the player confirms.
    /// </summary>
    void ShowMessage(string msg, MsgType msg_type, UnityEngine.Events.UnityAction action = null)
    {
        switch (msg_type)
        {
            case ENUM.MsgType.Common:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), msg, ElneRo.MessageType.Confirm);
                break;
            case ENUM.MsgType.Toast:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(msg);
                break;
            case ENUM.MsgType.Other:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), msg, action, null);
                break;
        }
    }

    /// <summary>
    /// Maps server error codes to a message style; any code not listed falls back to Other.
    /// </summary>
    MsgType GetMessagePopupType(int errorCode)
    {
        switch (errorCode)
        {
            case 2917:
            case 2920:
            case 2906:
                return ENUM.MsgType.Common;
            case 2916:
            case 2918:
            case 2901:
            case 2902:
            case 2910:
                return ENUM.MsgType.Toast;
            default:
                return ENUM.MsgType.Other;
        }
    }

    /// <summary>
    /// Fills both tables only while they are empty, so repeated SetGuildViewInfo calls never reach
    /// Dictionary.Add with an existing key, which would throw.
    /// </summary>
    void KeyListInit()
    {
        if (keyList.Count <= 0)
        {
            keyList.Add("GuildLeader", "024000101");
            keyList.Add("GuildMember", "024000014");
            keyList.Add("InfoTitle", "024000015");

            keyList.Add("Join", "024000030");
            keyList.Add("FastJoin", "024000012");
            keyList.Add("CancelJoin", "024000019");
            keyList.Add("LeaveGuild", "024000096");

            keyList.Add("Infomation", "024000090");

            keyList.Add("SystemTitle", "016000012");
            keyList.Add("CancelMessage", "024000098");
            keyList.Add("SendJoinSuccess", "024000038");
            keyList.Add("JoinSuccess", "024000041");
            keyList.Add("CancelSuccess", "024000017");
            keyList.Add("leaveGuildTip", "024000076");
            keyList.Add("LeaveGuildSuccess", "024000100");
            keyList.Add("InfoLengthError", "024000097");
            keyList.Add("SetInfoError", "024000036");
            keyList.Add("SetInfoSuccess", "024000114");

            keyList.Add("Rank", "031000024");
        }

        if (msgTypeList.Count <= 0)
        {
            msgTypeList.Add("2906", ENUM.MsgType.Common);
            msgTypeList.Add("2917", ENUM.MsgType.Common);
            msgTypeList.Add("2912", ENUM.MsgType.Common);
            msgTypeList.Add("2905", ENUM.MsgType.Common);
            msgTypeList.Add("2920", ENUM.MsgType.Common);
            msgTypeList.Add("2916", ENUM.MsgType.Toast);
        }
    }

    /// <summary>
    /// Hides every action button and their group but keeps the rank button shown; SetButtons and
    /// OnDisable both start from this state.
    /// </summary>
    void ButtonsInit()
    {
        join_btn.SetActive(false);
        fastJoin_btn.SetActive(false);
        cancel_btn.SetActive(false);
        leave_btn.SetActive(false);
        buttons_group.gameObject.SetActive(false);

        rank_btn.SetActive(true);
    }

    #region Callback
    /// <summary>
    /// On success with corps_type 2 an application was only sent, so the not-joined list refreshes.
    /// Any other type means the player joined at once, so the main guild panel is told first and
    /// then the message with the guild name appears. Failure shows nothing here.
    /// </summary>
    void OnSystem_Corps_Application(bool isSuccess, int errorCode, object userData)
    {
        string show_Message = string.Empty;
        
        if (isSuccess)
        {
            if (guildData.corps_type == 2)
            {
                show_Message = Localization.GetString(keyList["SendJoinSuccess"]);
                ShowMessage(show_Message, ENUM.MsgType.Common);

                _noJoinViw.UpdateList();
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guild_Main>(GamePanelType.Guild, PanelType.Main).JoinSuccess();

                show_Message = Localization.GetString(keyList["JoinSuccess"], guildData.corps_name);
                ShowMessage(show_Message, ENUM.MsgType.Common);
            }
        }
    }

    void OnSystem_Corps_Join_Quickly(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            string show_Message = string.Empty;

            // Quick join names no guild here, so the {0} placeholder is stripped from the join
            // text rather than filled.
            show_Message = Localization.GetString(keyList["JoinSuccess"]).Replace("{0}", string.Empty);
            ShowMessage(show_Message, ENUM.MsgType.Common);

            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guild_Main>(GamePanelType.Guild, PanelType.Main).JoinSuccess();
        }
    }

    void OnSystem_Corps_Application_Cancel(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            ShowMessage(Localization.GetString(keyList["CancelSuccess"]), ENUM.MsgType.Common);

            _noJoinViw.UpdateList();
        }
        else
        {
            // On failure the error code itself is used as the localization key for the message.
            ShowMessage(Localization.GetString(errorCode.ToString()), ENUM.MsgType.Common);
        }
    }

    void OnSystem_Corps_Exit(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The message uses the guild name before ExitGuildSuccess runs on the main guild
            // panel.
            string show_Message = Localization.GetString(keyList["LeaveGuildSuccess"], guildData.corps_name);
            ShowMessage(show_Message, ENUM.MsgType.Common);
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guild_Main>(GamePanelType.Guild, PanelType.Main).ExitGuildSuccess();
        }
    }

    /// <summary>
    /// Only success is reported; after a failed save the field still shows the edited text.
    /// </summary>
    void OnSystem_Corps_Info_Setting(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            ShowMessage(Localization.GetString(keyList["SetInfoSuccess"]), ENUM.MsgType.Common);
        }
    }
    #endregion

    void OnClickFunction(GameObject btn)
    {
        string show_Message = string.Empty;

        // Join and quick join go straight to the server, while cancel and leave first show a
        // prompt.
        if (btn == join_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Application(guild_ID, OnSystem_Corps_Application, lockButton: true);
        }
        else if (btn == fastJoin_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Join_Quickly(OnSystem_Corps_Join_Quickly, lockButton: true);
        }
        else if (btn == cancel_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            show_Message = Localization.GetString(keyList["CancelMessage"], guildData.corps_name);
            ShowMessage(show_Message, ENUM.MsgType.Other, CancelJoin);
        }
        else if (btn == leave_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            show_Message = Localization.GetString(keyList["leaveGuildTip"], guildData.corps_name);
            ShowMessage(show_Message, ENUM.MsgType.Other, LeaveGuild);
        }
        else if (btn == changeName_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.ChangeName, ChangeNameType.Guild);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.ChangeName);
        }
        else if (btn == icon_btn)
        {
            // Leader rights are read again from the member query rather than from isHaveAuthority.
            // Only position 1 opens the icon picker; any other position gets no sound and no
            // response.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query_Member().corps_member.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid).position == 1)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.SetGuildIcon, true);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.SetGuildIcon);
            }
        }
        else if (btn == rank_btn)
        {
            // Level is checked again at click time. Below the unlock level the click does nothing,
            // matching the grey tint set in SetGuildViewInfo.
            var lv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level;
            int openNeedLv = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data_Sometimes().ui_activate_data.GetData("3").act_lv;

            if (lv >= openNeedLv)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Leaderboard);

            }

        }
    }
}
