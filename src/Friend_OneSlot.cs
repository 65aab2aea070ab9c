/*
 * One row shared by several friend lists: current friends, recommended or searched players, and
 * incoming requests. The owner calls SetInfo and SetLeaderInfo to store the data, then
 * RefreshFreindUI to choose which child group is visible and to write the texts. SetInfo also sets
 * the GameObject name to the uid, and most click handlers send `name` as the target id. Each
 * button sends a GameAPI request. On success it patches GameAPI's cached lists and asks the
 * Mail_Main panel to redraw. On failure it shows a message whose text key is the error code.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;
using CLASS;

public class Friend_OneSlot : MonoBehaviour
{
    public GameObject charIconObj;
    public Text friendNameText;
    public GameObject playerLvObj;
    public GameObject lastLoginTimeObj;
    public GameObject friendListObj;
    public GameObject receiveStrBtn;
    public GameObject sentStrBtn;
    public GameObject deleteBtn;
    public GameObject addFriendObj;
    public GameObject applyBtn;
    public GameObject verifyObj;
    public GameObject acceptBtn;
    public GameObject rejectBtn;
    public GameObject friendInfoColliderObj;
    public Image redPointImg;

    private APIClass.Friend_List.Friend_List_Data friendListData;
    private string uid;
    private string nickname;
    private int lv;
    private int lastLoginTime;
    private string leaderID;
    private int leader_lv;
    private int leader_star_lv;
    private int leader_quality_lv;
    /// <summary>
    /// These four flags come only from SetInfo. The two stamina flags decide whether the send and
    /// receive buttons are live. fromSearchPlayer changes the cleanup after an apply. isNew drives
    /// the red dot.
    /// </summary>
    private bool canSentStr;
    private bool canReceiveStr;
    private bool fromSearchPlayer;
    private bool isNew;

    void Awake()
    {
        // 所有按鈕監聽事件
        RegisterBtnsEvent();
        // 顯示 UI 靜態文字
        SetUILocalizationLabel();
    }
    /// <summary>
    /// Every button on the row shares the single OnClick handler, which tells them apart by
    /// comparing the clicked object.
    /// </summary>
    private void RegisterBtnsEvent()
    {
        EventListenerScroll.Get(receiveStrBtn).onClick = OnClick;
        EventListenerScroll.Get(sentStrBtn).onClick = OnClick;
        EventListenerScroll.Get(deleteBtn).onClick = OnClick;
        EventListenerScroll.Get(applyBtn).onClick = OnClick;
        EventListenerScroll.Get(acceptBtn).onClick = OnClick;
        EventListenerScroll.Get(rejectBtn).onClick = OnClick;
        EventListenerScroll.Get(friendInfoColliderObj).onClick = OnClick;
    }
    private void SetUILocalizationLabel()
    {
        // Each labelled object needs a child at the given path ("Title_Text" or "Text") for its
        // static text.
        Utility.GetComponent<Text>(playerLvObj, "Title_Text").text = Localization.GetString("005000024");
        Utility.GetComponent<Text>(lastLoginTimeObj, "Title_Text").text = Localization.GetString("005000025");
        Utility.GetComponent<Text>(receiveStrBtn, "Text").text = Localization.GetString("005000026");
        Utility.GetComponent<Text>(sentStrBtn, "Text").text = Localization.GetString("005000027");
        Utility.GetComponent<Text>(deleteBtn, "Text").text = Localization.GetString("005000008");
        Utility.GetComponent<Text>(applyBtn, "Text").text = Localization.GetString("005000028");
        Utility.GetComponent<Text>(acceptBtn, "Text").text = Localization.GetString("005000029");
        Utility.GetComponent<Text>(rejectBtn, "Text").text = Localization.GetString("005000030");
    }
    /// <summary>
    /// After SetInfo, `name` and `uid` hold the same value, so requests and the info panel both
    /// target the player shown on this row.
    /// </summary>
    private void OnClick(GameObject go)
    {
        if (go == receiveStrBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            GameManager.Instance.Friend_Receiveap(name);
        }
        else if (go == sentStrBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            GameAPI.Instance.Friend_Giftap(name, delegate (bool isSuccess, int errorCode, object userData)
            {
                if (isSuccess)
                {
                    // Clears the cached gift flag before the friend list is redrawn, so the cached
                    // entry matches the completed send.
                    GameAPI.Instance.GetFriend_List().friend_list_data.GetData(name).is_can_ap_gift_today = false;
                    PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshFriendList();
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("005000020"), MessageType.Confirm);
                }
                else
                {
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                }
            }, true, null);
        }
        else if (go == deleteBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // The popup gets the uid, nickname, level as a string and the last-login text already
            // shown on this row. Its info must be set before ShowPopPanel opens it.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.DeleteFriendConfirm, new object[] { name, nickname, lv.ToString(), Utility.GetComponent<Text>(lastLoginTimeObj, "Value_Text").text });
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.DeleteFriendConfirm);
        }
        else if (go == applyBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // This is a local capacity check that runs before any request. For example, with
            // friend_count 50 and friend_max_count 50, the full-list message appears and nothing
            // is sent.
            if (GameAPI.Instance.GetFriend_List().friend_count >= GameAPI.Instance.GetFriend_List().friend_max_count)
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("005000019"), MessageType.Confirm);
                return;
            }
            GameAPI.Instance.Friend_Apply(name, delegate (bool isSuccess, int errorCode, object userData)
            {
                if (isSuccess)
                {
                    // Only rows from the recommendation list drop this uid from the recommendation
                    // cache. Rows from a player search skip that step.
                    if (!fromSearchPlayer)
                    {
                        GameAPI.Instance.GetFriend_Recommend_List().friend_list_data.data_Dict.Remove(name);
                    }
                    PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshRecommendFriendList();
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("005000021"), MessageType.Confirm);
                }
                else
                {
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                }
            }, true, null);
        }
        else if (go == acceptBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // This is the same local friend-cap check as for apply, because accepting a request
            // also adds a friend.
            if (GameAPI.Instance.GetFriend_List().friend_count >= GameAPI.Instance.GetFriend_List().friend_max_count)
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("005000019"), MessageType.Confirm);
                return;
            }
            GameAPI.Instance.Friend_Agree(name, delegate (bool isSuccess, int errorCode, object userData) {
                if (isSuccess)
                {
                    // The agree response carries a friend list of its own class. Every uid not
                    // already cached is copied field by field, with a new Nickname object, into a
                    // Friend_List entry. Uids already in the friend cache are left unchanged.
                    foreach (string uid in GameAPI.Instance.GetFriend_Agree().friend_list_data.data_Dict.Keys)
                    {
                        if (!GameAPI.Instance.GetFriend_List().friend_list_data.data_Dict.ContainsKey(uid))
                        {
                            APIClass.Friend_List.Friend_List_Data tmpData = new APIClass.Friend_List.Friend_List_Data();
                            APIClass.Friend_Agree.Friend_List_Data oriData = GameAPI.Instance.GetFriend_Agree().friend_list_data.GetData(uid);

                            tmpData.is_can_ap_gift_today = oriData.is_can_ap_gift_today;
                            tmpData.is_can_ap_receive_today = oriData.is_can_ap_receive_today;
                            tmpData.last_login = oriData.last_login;
                            tmpData.level = oriData.level;
                            tmpData.nickname = new APIClass.Friend_List.Nickname();
                            tmpData.nickname.is_default = oriData.nickname.is_default;
                            tmpData.nickname.sn_id = oriData.nickname.sn_id;
                            tmpData.nickname.str = oriData.nickname.str;
                            tmpData.vip_level = oriData.vip_level;
                            tmpData.leader_unit = oriData.leader_unit;
                            tmpData.leader_unit_lv = oriData.leader_unit_lv;
                            tmpData.leader_unit_quality_lv = oriData.leader_unit_quality_lv;
                            tmpData.leader_unit_star_lv = oriData.leader_unit_star_lv;

                            GameAPI.Instance.GetFriend_List().friend_list_data.data_Dict.Add(uid, tmpData);
                        }
                    }
                    // The cached friend count is overwritten with the count from the agree
                    // response rather than being incremented.
                    GameAPI.Instance.GetFriend_List().friend_count = GameAPI.Instance.GetFriend_Agree().friend_count;

                    // The accepted request leaves the pending list. The player is then also
                    // removed from the recommendation cache if listed there, so the player is not
                    // offered again.
                    GameAPI.Instance.GetFriend_Agree_List().friend_list_data.data_Dict.Remove(name);

                    if (GameAPI.Instance.GetFriend_Recommend_List().friend_list_data.ContainsKey(name))
                    {
                        GameAPI.Instance.GetFriend_Recommend_List().friend_list_data.data_Dict.Remove(name);
                    }

                    // Redraws the request list, then recalculates friend-related data and the tab
                    // red dot from the updated caches.
                    PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshVerifyFriendList();
                    PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).CalculatePlayerPerfFriendRelatedData();
                    PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshFriendTabRedPoint();
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("005000022"), MessageType.Confirm);
                }
                else
                {
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                }
            }, true, null);
        }
        else if (go == rejectBtn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            GameAPI.Instance.Friend_Reject(name, delegate (bool isSuccess, int errorCode, object userData) {
                if (isSuccess)
                {
                    // A rejection only removes the request from the pending cache. The friend list
                    // and the recommendation list are left as they are.
                    GameAPI.Instance.GetFriend_Agree_List().friend_list_data.data_Dict.Remove(name);

                    PanelManager.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshVerifyFriendList();
                }
                else
                {
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                }
            }, true, null);
        }
        else if (go == friendInfoColliderObj)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            GameManager.Instance.ShowPlayerInfoPanel(uid);
        }
    }

    /// <summary>
    /// Only stores values and renames the GameObject. Nothing is drawn until RefreshFreindUI runs.
    /// The four optional flags default to false.
    /// </summary>
    public void SetInfo(string _uid, string _nickname, int _lv, int _lastLoginTime, bool _canSentStr = false, bool _canReceiveStr = false, bool _fromSearchPlayer = false, bool _isNew = false)
    {
        uid = _uid;
        nickname = _nickname;
        lv = _lv;
        lastLoginTime = _lastLoginTime;
        canSentStr = _canSentStr;
        canReceiveStr = _canReceiveStr;
        fromSearchPlayer = _fromSearchPlayer;
        isNew = _isNew;
        name = uid;
    }
    /// <summary>
    /// Holds the leader unit's id, level, star level and quality level for the character frame
    /// drawn in RefreshFreindUI.
    /// </summary>
    public void SetLeaderInfo(string id, int lv, int star_lv, int quality_lv)
    {
        leaderID = id;
        leader_lv = lv;
        leader_star_lv = star_lv;
        leader_quality_lv = quality_lv;
    }

    public void RefreshFreindUI(ENUM.FRIEND_ONESLOT_TYPE friendOneSlotType)
    {
        // Every enum value except None needs a direct child whose name matches the value's
        // ToString. Only the child for the requested type stays active.
        foreach (ENUM.FRIEND_ONESLOT_TYPE type in System.Enum.GetValues(typeof(ENUM.FRIEND_ONESLOT_TYPE)))
        {
            if (type != ENUM.FRIEND_ONESLOT_TYPE.None)
            {
                transform.Find(type.ToString()).gameObject.SetActive(type == friendOneSlotType);
            }
        }

        charIconObj.GetComponent<CharacterFrame>().SetInfo(leaderID, leader_lv, leader_star_lv, leader_quality_lv);
        friendNameText.text = nickname;
        Utility.GetComponent<Text>(playerLvObj, "Value_Text").text = lv.ToString();
        SetLastLoginTimeLabel();
        OpenBtnObj(sentStrBtn, canSentStr);
        OpenBtnObj(receiveStrBtn, canReceiveStr);
        // The red dot appears only for new entries in the friend-request view.
        redPointImg.gameObject.SetActive(isNew && friendOneSlotType == ENUM.FRIEND_ONESLOT_TYPE.VerifyFriend);
    }

    /// <summary>
    /// A closed button turns its child "Image" gray and stops that image taking raycasts. An open
    /// button turns it white and lets it take raycasts.
    /// </summary>
    private void OpenBtnObj(GameObject btnObj, bool open)
    {
        Utility.GetComponent<Image>(btnObj, "Image").color = open ? Color.white : Color.gray;
        Utility.GetComponent<Image>(btnObj, "Image").raycastTarget = open;
    }

    /// <summary>
    /// Uses the same minute thresholds as the ban list row. For example, 90 minutes gives "1" hour.
    /// </summary>
    private void SetLastLoginTimeLabel()
    {
        System.DateTime lastLoginTimestamp = Utility.ReturnTimestamp(lastLoginTime);
        System.TimeSpan t = System.DateTime.Now.Subtract(lastLoginTimestamp);
        int timeOffset = (int)t.TotalMinutes;

        string tmpStr;

        if (timeOffset < 1)
        {
            tmpStr = string.Format(Localization.GetString("005000034"));
        }
        else if (timeOffset < 60)
        {
            tmpStr = string.Format(Localization.GetString("005000033"), timeOffset);
        }
        else if (timeOffset < 24 * 60)
        {
            tmpStr = string.Format(Localization.GetString("005000032"), timeOffset / 60);
        }
        else
        {
            tmpStr = string.Format(Localization.GetString("005000031"), timeOffset / (24 * 60));
        }

        Utility.GetComponent<Text>(lastLoginTimeObj, "Value_Text").text = tmpStr;
    }
}
