/*
 * Popup that shows another player's name, level, rank, power, leader unit and team, and lets the
 * viewer send a friend request. Callers first fetch the profile with Player_User_Info, then pass
 * {rank, uid} through SetPopPanelInfo before showing the popup. In reads that cached profile and
 * requests the team, and base.In runs only when the team request succeeds. Team frames are pooled
 * and are despawned on each team response and on exit.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using CLASS;

public class Popup_LeaderboardPlayerInfo : GamePanel
{
    public GameObject Mycharacter_Obj;
    public GameObject addFriend_Obj;

    public GameObject close_btn;

    public GameObject partyCharacter_Obj;
    private const string PARTYCHARACTER = "partycharacter";
    /// <summary>
    /// Pooled team frames kept under PARTYCHARACTER.
    /// </summary>
    List<GameObject> partycharacterlist = new List<GameObject>();

    public Text name_Text;
    public Text level_Text;
    public Text rank_Text;
    public Text power_Text;

    /// <summary>
    /// Rank and uid received through SetInfo. renk is shown as given, for example 1 when the popup
    /// is opened from the leaderboard's top-player button.
    /// </summary>
    private int renk;
    private string target_uid;

    private void Start()
    {
        EventListener.Get(close_btn).onClick = OnClick;
        EventListener.Get(addFriend_Obj).onClick = OnClick;
    }

    // Update is called once per frame
    void Update()
    {

    }

    protected override void OnOut()
    {
        PoolManager.Instance.DespawnList(PARTYCHARACTER, partycharacterlist);
    }

    public override void SetInfo(params object[] _data)
    {
        // _data must hold the rank at index 0 and the uid at index 1.
        renk = Utility.LoadInt(_data[0]);
        target_uid = Utility.LoadString(_data[1]);
    }

    public override void In()
    {
        name_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(GameAPI.Instance.GetPlayer_User_Info().userinfo_data.nickname);
        // Level and rank are inserted as format arguments, while power is appended after its
        // label.
        level_Text.text = Localization.GetString("033000022", GameAPI.Instance.GetPlayer_User_Info().userinfo_data.level.ToString());
        rank_Text.text = Localization.GetString("033000023", renk.ToString());
        power_Text.text = Localization.GetString("036000119") + GameAPI.Instance.GetPlayer_User_Info().userinfo_data.unit_total_power.ToString(); ;

        // The team request uses target_uid, so SetInfo must run before In.
        GameAPI.Instance.Player_User_Teaminfo(target_uid, 1, OnGetTeamInfo);
        Mycharacter_Obj.GetComponent<CharacterFrame>().SetInfo(GameAPI.Instance.GetPlayer_User_Info().userinfo_data.leader_unit, GameAPI.Instance.GetPlayer_User_Info().userinfo_data.leader_unit_lv,
              GameAPI.Instance.GetPlayer_User_Info().userinfo_data.leader_unit_star_lv, GameAPI.Instance.GetPlayer_User_Info().userinfo_data.leader_unit_quality_lv);
        Utility.GetComponent<Text>(addFriend_Obj, "Btn_Text").text = Localization.GetString("033000025");
        // The add-friend button is hidden when the popup shows the logged-in player.
        addFriend_Obj.SetActive(target_uid != GameAPI.Instance.GetLogin().uid);
    }

    private void OnGetTeamInfo(bool isSuccess, int errorCode, object mobj)
    {
        // Old frames are cleared even on failure, so repeated opens do not stack teams.
        PoolManager.Instance.DespawnList(PARTYCHARACTER, partycharacterlist);

        if (isSuccess)
        {
            for (int i = 0; i < GameAPI.Instance.GetPlayer_User_Teaminfo().teaminfo_data.Length; i++)
            {
                GameObject team = PoolManager.Instance.SpawnInList(PARTYCHARACTER, partyCharacter_Obj, partycharacterlist);
                // 리더 보드에서는 리더캐릭터 고정이라 표시 안해도 남..

                team.GetComponent<CharacterFrame>().SetInfo(GameAPI.Instance.GetPlayer_User_Teaminfo().teaminfo_data[i].unit_id, GameAPI.Instance.GetPlayer_User_Teaminfo().teaminfo_data[i].lv,
                GameAPI.Instance.GetPlayer_User_Teaminfo().teaminfo_data[i].star_lv, GameAPI.Instance.GetPlayer_User_Teaminfo().teaminfo_data[i].quality_lv);

                team.SetActive(true);
            }
            // Skipped on failure, so the popup is not brought in without a team.
            base.In();
        }
    }



    private void OnClick(GameObject btn)
    {
        if (btn == close_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.LeaderboardPlayerInfo);
        }
        else if (btn == addFriend_Obj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // When the friend count is at or above its cap, a notice is shown and no request is
            // sent.
            if (GameAPI.Instance.GetFriend_List().friend_count
                >= GameAPI.Instance.GetFriend_List().friend_max_count)
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("005000019"),
                   MessageType.Confirm);
                return;
            }

            // Only success is reported. A failed apply shows nothing.
            GameAPI.Instance.Friend_Apply(target_uid,(bool isSuccess, int errorCode, object userData) => {

                if(isSuccess)
                {
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("005000021"), MessageType.Confirm);
                }

            });
        }
    }
}
