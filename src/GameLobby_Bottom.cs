using UnityEngine;
using ElneRo;
using ENUM;

/// <summary>
/// Lobby bottom bar: the buttons to the party, the character roster, the bag, mail and friends,
/// the guild, the guardians and the practice menu. The practice button is locked below its
/// unlock level and carries the red point GameLobby_Main sets from the spot list.
/// </summary>
public class GameLobby_Bottom : GamePanel
{
    public GameObject party_btn;
    public GameObject unit_btn;
    public GameObject bag_btn;
    public GameObject mail_btn;
    public GameObject guild_btn;
    public GameObject guardian_btn;
    public GameObject practice_btn;

    void Start()
    {
        EventListener.Get(party_btn).onClick = OnClickFunction;
        EventListener.Get(unit_btn).onClick = OnClickFunction;
        EventListener.Get(bag_btn).onClick = OnClickFunction;
        EventListener.Get(mail_btn).onClick = OnClickFunction;
        EventListener.Get(guild_btn).onClick = OnClickFunction;
        EventListener.Get(guardian_btn).onClick = OnClickFunction;
    }

    public override void In()
    {
        // The practice button is set up on every In, so it unlocks once the player reaches the
        // level; below it the button shows the unlock tip and ignores taps.
        GameManager.Instance.CheckUIActive(practice_btn, OnClickFunction, UI_ACTIVE_TYPE.LobbyPractice, "016000076");
        base.In();
    }

    protected override void OnOut()
    {
        // The red point comes back with the next spot list answer.
        SetPracticeBtnRedPoint(false);
    }

    public void SetPracticeBtnRedPoint(bool isShow)
    {
        Utility.GetGameObject(practice_btn, "RedPoint_Image").SetActive(isShow && GameManager.Instance.UIAchieveActiveLv(UI_ACTIVE_TYPE.LobbyPractice));
    }

    void OnClickFunction(GameObject btn)
    {
        // Taps are ignored while the lobby is coming in or going out.
        if (!IsIn)
            return;

        MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
        if (btn == party_btn)
        {
            // Character 0 makes the party screen show the first member of the party in use.
            PanelManager.Instance.SetPanelInfo(GamePanelType.Party, PanelType.Main, 0, GameAPI.Instance.GetPlayer_Party().use_party);
            PanelManager.Instance.ShowPanel(GamePanelType.Party);
        }
        else if (btn == unit_btn)
        {
            // No slot index: the roster opens as a browser with the not-owned tab, not as a party
            // slot picker.
            PanelManager.Instance.SetPanelInfo(GamePanelType.PartyUnitSelect, PanelType.Main);
            PanelManager.Instance.ShowPanel(GamePanelType.PartyUnitSelect);
        }
        else if (btn == bag_btn)
        {
            PanelManager.Instance.ShowPanel(GamePanelType.Bag);
        }
        else if (btn == mail_btn)
        {
            // The mail screen reads the mail list as it comes in, so the list is fetched first.
            GameAPI.Instance.Mail_List((isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    PanelManager.Instance.ShowPanel(GamePanelType.Mail);
                }
            });
        }
        else if (btn == guild_btn)
        {
            PanelManager.Instance.ShowPanel(GamePanelType.Guild);
        }
        else if (btn == guardian_btn)
        {
            PanelManager.Instance.ShowPanel(GamePanelType.Guardian);
        }
        else if (btn == practice_btn)
        {
            PanelManager.Instance.ShowPanel(GamePanelType.PracticeMenu);
        }
    }
}
