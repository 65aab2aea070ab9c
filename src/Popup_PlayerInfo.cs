using System.Collections.Generic;
using ElneRo;
using ENUM;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Player profile opened by GameManager.ShowPlayerInfoPanel, read from the Player_User_Info it
/// fetched. For the player's own profile the nickname, signature and leader can be changed; for
/// another player the team fetched by Player_User_Teaminfo is listed instead.
/// </summary>
public class Popup_PlayerInfo : GamePanel
{
    public GameObject close_btn;
    public GameObject changeName_btn;
    public GameObject leader_Obj;
    public GameObject team_Obj;
    public GameObject partyCharacter_Obj;

    public Text name_Text;
    public Text uid_Text;
    public Text level_Text;
    public Text power_Text;
    public Text rank_Text;
    public Text guild_Text;
    public InputField signature_InputField;

    private const string PARTYCHARACTER = "playerinfo_partycharacter";
    private List<GameObject> partycharacterlist = new List<GameObject>();

    /// <summary>
    /// True for the player's own profile ("GetMyInfo"), false for another player's
    /// ("GetFriendInfo").
    /// </summary>
    private bool isMine;

    private void Awake()
    {
        EventListener.Get(close_btn).onClick = OnClickFunction;
        EventListener.Get(changeName_btn).onClick = OnClickFunction;
        leader_Obj.GetComponent<CharacterFrame>().onClick = OnLeaderClick;
        signature_InputField.onEndEdit.AddListener(OnSignatureEndEdit);
        // The team slot is the template the other player's team is copied from.
        partyCharacter_Obj.SetActive(false);
    }

    /// <summary>
    /// _data[0] is "GetMyInfo" or "GetFriendInfo" before the popup opens. Popup_SelectUnit sends
    /// "UpdateLeader" with the new leader id while the popup is open under it.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        string type = Utility.LoadString(_data[0], string.Empty);
        if (type == "UpdateLeader")
        {
            UpdateLeader(Utility.LoadString(_data[1], string.Empty));
            return;
        }
        isMine = type == "GetMyInfo";
    }

    public override void In()
    {
        APIClass.Player_User_Info.UserInfo_Data info = GameAPI.Instance.GetPlayer_User_Info().userinfo_data;

        name_Text.text = DataManager.Instance.GetNickName(info.nickname);
        level_Text.text = Localization.GetString("033000022", info.level.ToString());
        rank_Text.text = Localization.GetString("033000023", info.arena_rank.ToString());
        power_Text.text = Localization.GetString("036000119") + info.unit_total_power.ToString();
        guild_Text.text = info.guild_name;
        signature_InputField.text = info.signature;
        // Only the player's own uid is known here; the popup is opened with it from the top bar.
        uid_Text.text = isMine ? GameAPI.Instance.GetLogin().uid : string.Empty;

        leader_Obj.GetComponent<CharacterFrame>().SetInfo(info.leader_unit, info.leader_unit_lv, info.leader_unit_star_lv, info.leader_unit_quality_lv);

        // Editing is for the owner only.
        signature_InputField.interactable = isMine;
        changeName_btn.SetActive(isMine);

        SetTeam();
        base.In();
    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(PARTYCHARACTER, partycharacterlist);
    }

    public override void OnFocus()
    {
        // Back from ChangeName: the nickname may have changed.
        if (isMine)
        {
            name_Text.text = DataManager.Instance.GetNickName(GameAPI.Instance.GetPlayer_User_Info().userinfo_data.nickname);
        }
    }

    /// <summary>
    /// Another player's team, from the Player_User_Teaminfo that ShowPlayerInfoPanel fetched; the
    /// own profile has no team list.
    /// </summary>
    private void SetTeam()
    {
        PoolManager.Instance.DespawnList(PARTYCHARACTER, partycharacterlist);
        team_Obj.SetActive(!isMine);
        if (isMine)
        {
            return;
        }

        APIClass.Player_User_Teaminfo team = GameAPI.Instance.GetPlayer_User_Teaminfo();
        for (int i = 0; i < team.teaminfo_data.Length; i++)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(PARTYCHARACTER, partyCharacter_Obj, partycharacterlist);
            obj.GetComponent<CharacterFrame>().SetInfo(team.teaminfo_data[i].unit_id, team.teaminfo_data[i].lv,
                team.teaminfo_data[i].star_lv, team.teaminfo_data[i].quality_lv);
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// Popup_SelectUnit has already stored the new leader id in the user info; its level, stars and
    /// quality come from the player's own unit.
    /// </summary>
    private void UpdateLeader(string leaderId)
    {
        APIClass.Player_User_Info.UserInfo_Data info = GameAPI.Instance.GetPlayer_User_Info().userinfo_data;
        APIClass.Player_Unit.Unit_Data unit = DataManager.Instance.GetUnitData(leaderId);
        info.leader_unit = leaderId;
        info.leader_unit_lv = unit.lv;
        info.leader_unit_star_lv = unit.star_lv;
        info.leader_unit_quality_lv = unit.quality_lv;
        GameAPI.Instance.GetPlayer_Me().user_data.leader_unit = Utility.LoadInt(leaderId);

        leader_Obj.GetComponent<CharacterFrame>().SetInfo(leaderId, unit.lv, unit.star_lv, unit.quality_lv);
    }

    private void OnSignatureEndEdit(string text)
    {
        if (!isMine || text == (string)GameAPI.Instance.GetPlayer_User_Info().userinfo_data.signature)
        {
            return;
        }

        GameAPI.Instance.Player_Set_Signature(text, (isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                GameAPI.Instance.GetPlayer_User_Info().userinfo_data.signature = text;
                GameAPI.Instance.GetPlayer_Me().user_data.signature = text;
            }
            else
            {
                // The field goes back to the signature the server has.
                signature_InputField.text = GameAPI.Instance.GetPlayer_User_Info().userinfo_data.signature;
            }
        });
    }

    private void OnClickFunction(GameObject btn)
    {
        if (btn == close_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(PopPanelType.PlayerInfo);
        }
        else if (btn == changeName_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // No ChangeNameType: the popup renames the player.
            PanelManager.Instance.SetPopPanelInfo(PopPanelType.ChangeName);
            PanelManager.Instance.ShowPopPanel(PopPanelType.ChangeName);
        }
    }

    /// <summary>
    /// Tapping the own leader opens the unit list to pick another one; it answers through
    /// Player_Set_Leader and SetInfo("UpdateLeader", id).
    /// </summary>
    private void OnLeaderClick(string id, GameObject obj)
    {
        if (!isMine)
        {
            return;
        }
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        PanelManager.Instance.SetPopPanelInfo(PopPanelType.SelectUnit, SelectType.Leader);
        PanelManager.Instance.ShowPopPanel(PopPanelType.SelectUnit);
    }
}
