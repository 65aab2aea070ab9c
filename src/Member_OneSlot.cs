/*
 * Fills one row of a guild list, either for a current member or for a player with a pending
 * application, and opens the shared option menu for that player. SetInfo looks the record up by
 * uid in the member query when isJoined is true and in the application query otherwise, then
 * writes the fields both have. Position is shown only for members and team power only for
 * applicants. The option click passes the join state, the uid and the row index parsed from the
 * GameObject name to Guild_Option.
 */
using UnityEngine;
using UnityEngine.UI;

using ElneRo;
using APIClass;

public class Member_OneSlot : MonoBehaviour
{
    public CharacterFrame leaderIcon_image;

    public GameObject option_btn;

    public Text position_text;
    public Text vip_text;
    public Text name_text;
    public Text level_text;
    public Text power_text;
    public Text loginTime_text;

    public Guild_Option guildOption;

    /// <summary>
    /// Set only in the member branch of SetInfo; UpdatePosition and GetPosition read it, so they
    /// apply only to member rows.
    /// </summary>
    private APIClass.System_Corps_Query_Member.Corps_Member_Data member_Data;
    private APIClass.System_Corps_Application_Query.WaitingList_Data waiting_Data;

    private bool isMember = false;

    private string PlayerUID = string.Empty;

    // Use this for initialization
    void Start()
    {
        EventListenerScroll.Get(option_btn).onClick = OnClickFunction;
    }

    public void SetInfo(bool isJoined, string uid)
    {
        string name_value = string.Empty;
        string char_ID = string.Empty;
        int char_Lv = 0;
        int char_StarLv = 0;
        int char_QualityLv = 0;
        string vip_value = string.Empty;
        string level_value = string.Empty;
        string power_value = string.Empty;
        long loginTimew_value = 0;

        isMember = isJoined;
        PlayerUID = uid;

        if (isMember)
        {
            member_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query_Member().corps_member.GetData(uid);

            name_value = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(member_Data.nickname);
            char_ID = member_Data.unit_id.ToString();
            char_Lv = member_Data.unit_lv;
            char_StarLv = member_Data.unit_star_lv;
            char_QualityLv = member_Data.unit_quality_lv;
            vip_value = member_Data.vip_level.ToString();
            level_value = member_Data.level.ToString();
            loginTimew_value = member_Data.last_login;
        }
        else
        {
            waiting_Data = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Application_Query().corps_application_query.GetData(uid);

            name_value = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(waiting_Data.nickname);
            char_ID = waiting_Data.unit_id.ToString();
            char_Lv = waiting_Data.unit_lv;
            char_StarLv = waiting_Data.unit_star_lv;
            char_QualityLv = waiting_Data.unit_quality_lv;
            vip_value = waiting_Data.vip_level.ToString();
            level_value = waiting_Data.level.ToString();
            power_value = waiting_Data.team_power.ToString();
            loginTimew_value = waiting_Data.last_login;
        }

        name_text.text = name_value;
        leaderIcon_image.SetInfo(char_ID, char_Lv, char_StarLv, char_QualityLv);
        vip_text.text = vip_value;
        level_text.text = level_value;

        // Members show a position title; applicants leave position_text untouched.
        if (isMember)
        {
            position_text.text = GetMemberPosition(member_Data.position);
        }

        if (!isMember)
        {
            power_text.text = power_value;
        }

        loginTime_text.text = GetLoginTime(loginTimew_value);
    }

    /// <summary>
    /// Reports elapsed time in the largest non-zero unit, checking days, then hours, minutes and
    /// seconds. A gap of 1 day 5 hours gives the day text with 1; 0 days 3 hours 20 minutes gives
    /// the hour text with 3. These are TimeSpan components, not totals, so 26 hours reads as 1 day.
    /// </summary>
    string GetLoginTime(long time)
    {
        System.DateTime last_login = Utility.ReturnTimestamp(time);
        // Compared against local DateTime.Now.
        System.TimeSpan dt_span = System.DateTime.Now.Subtract(last_login);

        if (dt_span.Days > 0)
        {
            return Localization.GetString("005000031", dt_span.Days); //last Login {0} day(s) ago
        }

        if (dt_span.Hours > 0)
        {
            return Localization.GetString("005000032", dt_span.Hours); //last Login {0} hour(s) ago
        }

        if (dt_span.Minutes > 0)
        {
            return Localization.GetString("005000033", dt_span.Minutes); //last Login {0} minute(s) ago
        }
        return Localization.GetString("005000034", dt_span.Seconds); //last Login {0} second(s) ago
    }

    /// <summary>
    /// Positions 1 to 4 each have a localized title; any other value returns a fixed literal
    /// instead.
    /// </summary>
    string GetMemberPosition(int pos)
    {
        switch (pos)
        {
            case 1:
                return Localization.GetString("024000101");
            case 2:
                return Localization.GetString("024000092");
            case 3:
                return Localization.GetString("024000093");
            case 4:
                return Localization.GetString("024000094");
            default:
                return "外星人";
        }
    }

    /// <summary>
    /// Keeps the cached record and the label in step after a position change.
    /// </summary>
    public void UpdatePosition(int pos)
    {
        member_Data.position = pos;
        position_text.text = GetMemberPosition(pos);
    }

    public int GetPosition()
    {
        return member_Data.position;
    }

    /// <summary>
    /// Moves a shared highlight object onto this row, centred and at unit scale. Sibling index 0
    /// puts it first among the row's children, so the rest of the row draws over it.
    /// </summary>
    public void SetSelect(GameObject effect_obj)
    {
        effect_obj.transform.SetParent(transform);
        effect_obj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        effect_obj.transform.localScale = Vector3.one;
        effect_obj.transform.SetSiblingIndex(0);
    }

    void OnClickFunction(GameObject btn)
    {
        if (btn == option_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // The row index comes from the GameObject name, so rows must be named with integers;
            // otherwise int.Parse throws a FormatException.
            guildOption.SetInfo(isMember, PlayerUID, int.Parse(gameObject.name));
            guildOption.SetPosition(option_btn.transform);
        }
    }
}
