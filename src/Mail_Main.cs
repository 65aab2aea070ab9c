/*
 * Runs the mail, friend and ban-list panel. When opened it fetches friend, recommendation,
 * blacklist and pending-request data, then builds pooled slot objects for whichever tab is
 * selected. Every button goes through OnClickFunction, which sends a GameAPI request and, in its
 * callback, updates the cached GameAPI responses locally before rebuilding the affected list.
 * ChangeTab is the central switch: it clears the tab's red point, relights the tab sprites, shows
 * the matching sections and bottom bar, and then repopulates the slots. Friend red points persist
 * in ObscuredPrefs per player uid, while the mail red point comes from unread mail states.
 */
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;

public class Mail_Main : GamePanel
{
    public ScrollRect mailScrollRect;
    public Slider mailSlider;
    public GameObject rightMailTabObj;
    public GameObject rigthMailTabRedPointObj;
    public GameObject mainObj;
    public GameObject bottomObj;
    public GameObject receiveBtn;
    public GameObject receiveAllBtn;
    public GameObject deleteBtn;
    public ScrollRect friendScrollRect;
    public Slider friendSlider;
    public GameObject rightFriendTabObj;
    public GameObject rightFriendTabRedPointObj;
    public GameObject friendListTabObj;
    public GameObject friendListTabRedPointObj;
    public GameObject verifyTabObj;
    public GameObject friendVerifyTabRedPointObj;
    public GameObject recommendTabObj;
    public GameObject friendCountObj;
    public GameObject remainderSentStrCountObj;
    public GameObject mailOneSlotObj;
    public GameObject friendOneSlotObj;
    public GameObject banListOneSlotObj;
    public GameObject oneKeySentStrBtn;
    public GameObject oneKeyReceiveStrBtn;
    public GameObject refreshRecommendBtn;
    public GameObject acceptAllBtn;
    public GameObject rejectAllBtn;
    public GameObject searchPlayerBtn;
    public Text searchPlayerText;
    public GameObject noFriendHintObj;
    public GameObject rightBanListTabObj;
    public ScrollRect banListScrollRect;
    public Slider banListSlider;

    /// <summary>
    /// Last tab passed to ChangeTab. Reset sets it to null so the first ChangeTab after opening
    /// always rebuilds, while a repeat click on the selected tab is ignored.
    /// </summary>
    GameObject currentTab;
    /// <summary>
    /// Time of the last accepted recommendation refresh. DateTime.MinValue means none has been
    /// accepted since the last Reset, which lets the next click through at once.
    /// </summary>
    System.DateTime lastTimeCleckedRefreshRecommendBtn;
    public RawImage background_rawImage;

    /// <summary>
    /// Text tints for unselected and selected tabs, applied together with the on and off sprites by
    /// SetTabImageAndText and CheckLightUpTabImageAndText.
    /// </summary>
    private readonly Color UNSELECTED_TEXT_COLOR   = new Color(216f/255, 171f/255, 148f/255);
    private readonly Color SELECTED_TEXT_COLOR   = new Color(250f/255, 248f/255, 217f/255);

    /// <summary>
    /// Pool tags, each paired with one slot list below; spawn and despawn calls for a list must use
    /// the same tag.
    /// </summary>
    private readonly string MAIL_OBJ_TAG = "MAIL_OBJ_TAG";
    private readonly string FRIEND_OBJ_TAG = "FRIEND_OBJ_TAG";
    private readonly  string BAN_LIST_OBJ_TAG = "BAN_LIST_OBJ_TAG";

    private int mailRedPointCount;

    /// <summary>
    /// Mail slots keyed by mail id string, kept in step with m_MailObjList so receive results can
    /// find a slot by id. checkBoxTickedMailList holds the slots the player has ticked.
    /// </summary>
    private Dictionary<string, GameObject> m_MailObjDic = new Dictionary<string, GameObject>();
    List<GameObject> checkBoxTickedMailList = new List<GameObject>();
    List<GameObject> m_MailObjList = new List<GameObject>();
    List<GameObject> m_FriendObjList = new List<GameObject>();
    List<GameObject> m_BanListObjList = new List<GameObject>();

    private static GameAPI.OnCallback processCallback;

    /// <summary>
    /// Minimum gap in seconds between accepted recommendation refreshes, checked by
    /// CouldClickRefreshRecommendBtn.
    /// </summary>
    private readonly int REFRESH_RECOMMAND_BUTTON_TIME_LIMIT_SECONEDS = 3;

    /// <summary>
    /// Runs once per component, so click handlers and scroll/slider listeners are added a single
    /// time rather than on every In, and the static labels are filled once.
    /// </summary>
    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    /// <summary>
    /// Clears leftover slots, then issues the friend, recommendation, blacklist and pending-request
    /// calls between SetStart and Execute. Only the pending-request callback finishes opening: on
    /// success it computes red points, selects the mail tab and calls base.In after the preload, so
    /// on failure base.In is not reached from here.
    /// </summary>
    public override void In()
    {
        Reset();
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("lobby_bg", background_rawImage);

        MonoBehaviourSingleton<GameAPI>.Instance.SetStart();
        MonoBehaviourSingleton<GameAPI>.Instance.Friend_List();
        MonoBehaviourSingleton<GameAPI>.Instance.Friend_Recommend_List();
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Blacklist();
        MonoBehaviourSingleton<GameAPI>.Instance.Friend_Agree_List(delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                CalculatePlayerPerfFriendRelatedData();
                RefreshRightMailTabRedPoint();
                RefreshFriendTabRedPoint();
                // Always rebuilds the mail tab here, even if mail was the tab selected before,
                // because Reset cleared currentTab.
                ChangeTab(rightMailTabObj);
                MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() => { base.In(); });
            }
        });
        MonoBehaviourSingleton<GameAPI>.Instance.Execute();
    }

    protected override void OnOut()
    {
        Reset();
    }

    /// <summary>
    /// Recomputes both right-hand red points whenever the panel regains focus, since mail or friend
    /// data may have changed while another panel was on top.
    /// </summary>
    public override void OnFocus()
    {
        RefreshRightMailTabRedPoint();
        RefreshFriendTabRedPoint();
    }

    /// <summary>
    /// Puts the panel back in its closed state. Mail slots return to the pool, and the ticked set
    /// and id map are emptied so nothing refers to a pooled slot. The friend sub-tabs and search
    /// bar are hidden, and the refresh cooldown restarts.
    /// </summary>
    private void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(MAIL_OBJ_TAG, m_MailObjList);
        checkBoxTickedMailList.Clear();
        m_MailObjDic.Clear();
        m_MailObjList.Clear();
        currentTab = null;
        noFriendHintObj.SetActive(false);
        mainObj.transform.Find("Info/Friend/Tabs").gameObject.SetActive(false);
        mainObj.transform.Find("Info/Friend/SearchPlayer").gameObject.SetActive(false);
        friendCountObj.SetActive(true);
        remainderSentStrCountObj.SetActive(true);
        lastTimeCleckedRefreshRecommendBtn = System.DateTime.MinValue;//Init once time
    }

    /// <summary>
    /// Single click handler for every registered button. It tells them apart by comparing the
    /// clicked object with the serialized references; all tab objects go to ChangeTab, and an
    /// object matching none of them does nothing.
    /// </summary>
    public void OnClickFunction(GameObject obj)
    {
        if (obj == rightMailTabObj || obj == rightFriendTabObj || obj == friendListTabObj || obj == verifyTabObj || obj == recommendTabObj || obj == rightBanListTabObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            ChangeTab(obj);
        }
        else if (obj == receiveBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Every mail action first needs at least one mail slot on screen; otherwise
            // CheckMailEmptyOrNot shows the no-letter popup instead.
            CheckMailEmptyOrNot(CheckReceiveMails);
        }
        else if (obj == receiveAllBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            CheckMailEmptyOrNot(CheckReceiveAllMails);
        }
        else if (obj == deleteBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            CheckMailEmptyOrNot(CheckDeleteMail);
        }
        else if (obj == oneKeySentStrBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Sends strength to every eligible friend, then updates the cached friend list to
            // match. Each uid in success_uid_list loses today's gift flag, and the remaining daily
            // count drops by the number of successes. For example, 5 remaining and 3 successes
            // leaves 2; 5 successes leaves 0 and sets is_gift_max_today.
            MonoBehaviourSingleton<GameAPI>.Instance.Friend_Giftap_All(delegate (bool isSuccess, int errorCode, object userData)
            {
                if (isSuccess)
                {
                    foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Giftap_All().success_uid_list)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.GetData(key).is_can_ap_gift_today = false;
                    }
                    MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().gift_last_count_today -= MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Giftap_All().success_uid_list.Length;
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().gift_last_count_today <= 0)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().is_gift_max_today = true;
                    }
                    RefreshFriendList();
                    RefreshFriendInfoTitleLabels();
                    RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.FriendList);
                    PopupSystemInfo(Localization.GetString("005000013"));//you are sent strength to friend done.
                }
            });
        }
        else if (obj == oneKeyReceiveStrBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Same bookkeeping for received strength, except that uids missing from the cached
            // friend list are skipped rather than looked up.
            MonoBehaviourSingleton<GameAPI>.Instance.Friend_Receiveap_All(delegate (bool isSuccess, int errorCode, object userData)
            {
                if (isSuccess)
                {
                    foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Receiveap_All().success_uid_list)
                    {
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.ContainsKey(key))
                        {
                            MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.GetData(key).is_can_ap_receive_today = false;
                        }
                    }
                    MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().receive_last_count_today -= MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Receiveap_All().success_uid_list.Length;
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().receive_last_count_today <= 0)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().is_receive_max_today = true;
                    }
                    RefreshFriendList();
                    RefreshFriendInfoTitleLabels();
                    RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.FriendList);
                    PopupSystemInfo(Localization.GetString("005000014") );//You are requested strength from friend done.
                }
            });
        }
        else if (obj == refreshRecommendBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Throttled by CouldClickRefreshRecommendBtn; a refused click only shows a popup and
            // sends no request.
            if (CouldClickRefreshRecommendBtn())
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Friend_Refresh_Recommend(delegate (bool isSuccess, int errorCode, object userData)
                {
                    if (isSuccess)
                    {
                        // The cached recommendation list is emptied first so it ends up holding
                        // exactly the refreshed set, and the Add calls below cannot meet old keys.
                        // Each entry is copied field by field because the refresh response and the
                        // recommendation list use different data classes.
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.data_Dict.Clear();
                        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Refresh_Recommend().friend_list_data.data_Dict.Keys)
                        {
                            APIClass.Friend_Recommend_List.Friend_List_Data newData = new APIClass.Friend_Recommend_List.Friend_List_Data();
                            APIClass.Friend_Refresh_Recommend.Friend_List_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Refresh_Recommend().friend_list_data.GetData(key);
                            newData.nickname = new APIClass.Friend_Recommend_List.Nickname();
                            newData.nickname.is_default = data.nickname.is_default;
                            newData.nickname.sn_id = data.nickname.sn_id;
                            newData.nickname.str = data.nickname.str;
                            newData.level = data.level;
                            newData.vip_level = data.vip_level;
                            newData.last_login = data.last_login;
                            newData.is_new = data.is_new;
                            newData.leader_unit = data.leader_unit;
                            newData.leader_unit_lv = data.leader_unit_lv;
                            newData.leader_unit_quality_lv = data.leader_unit_quality_lv;
                            newData.leader_unit_star_lv = data.leader_unit_star_lv;
                            MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.data_Dict.Add(key, newData);
                        }
                        RefreshRecommendFriendList();
                    }
                });
            }
            else
            {
                PopupSystemInfo(Localization.GetString("005000044") );//Please do not this button so rapidly.
            }
        }
        else if (obj == acceptAllBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // With no pending requests, no accept request is sent and a nothing-to-do popup is
            // shown.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Count > 0)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Friend_Agree_All(delegate (bool isSuccess, int errorCode, object userData)
                {
                    if (isSuccess)
                    {
                        // If fewer requests were accepted than were pending, the friend list hit
                        // its cap and a warning appears. The pending count used here is read
                        // before that list is cleared below.
                        if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.data_Dict.Count != MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_All().friend_list_data.data_Dict.Count)
                        {
                            PopupSystemInfo(Localization.GetString("005000015") );//Notice, full of friend list.
                        }
                        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_All().friend_list_data.data_Dict.Keys)
                        {
                            // Accepted players are added to the cached friend list only if they
                            // are not already there, since Add throws on an existing key.
                            // friend_count is then taken from the accept response rather than
                            // counted locally.
                            if (!MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.data_Dict.ContainsKey(key))
                            {
                                APIClass.Friend_List.Friend_List_Data newData = new APIClass.Friend_List.Friend_List_Data();
                                APIClass.Friend_Agree_All.Friend_List_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_All().friend_list_data.GetData(key);
                                newData.is_can_ap_gift_today = data.is_can_ap_gift_today;
                                newData.is_can_ap_receive_today = data.is_can_ap_receive_today;
                                newData.last_login = data.last_login;
                                newData.level = data.level;
                                newData.nickname = new APIClass.Friend_List.Nickname();
                                newData.nickname.is_default = data.nickname.is_default;
                                newData.nickname.sn_id = data.nickname.sn_id;
                                newData.nickname.str = data.nickname.str;
                                newData.vip_level = data.vip_level;
                                MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.data_Dict.Add(key, newData);
                            }
                        }
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_count = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_All().friend_count;
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.data_Dict.Clear();
                        // Anyone now in the friend list is removed from the cached recommendations
                        // so they are not offered again.
                        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.data_Dict.Keys)
                        {
                            if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.ContainsKey(key))
                            {
                                MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.data_Dict.Remove(key);
                            }
                        }
                        // The verify list, the stored red-point data and the friend-tab red points
                        // are refreshed through the Mail panel instance returned by PanelManager.
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshVerifyFriendList();
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).CalculatePlayerPerfFriendRelatedData();
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshFriendTabRedPoint();
                        PopupSystemInfo(Localization.GetString("005000016") );//two-way friend Complete
                    }
                });
            }
            else
            {
                PopupSystemInfo(Localization.GetString("005000045") );//Don't have target of this work.
            }
        }
        else if (obj == rejectAllBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Count > 0)
            {
                // On success, pending requests are cleared locally and the verify list is rebuilt;
                // with nothing pending, that rebuild shows the no-friend hint.
                MonoBehaviourSingleton<GameAPI>.Instance.Friend_Reject_All(delegate (bool isSuccess, int errorCode, object userData)
                {
                    if (isSuccess)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.data_Dict.Clear();
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Mail_Main>(ENUM.GamePanelType.Mail, ENUM.PanelType.Main).RefreshVerifyFriendList();
                    }
                });
            }
            else
            {
                PopupSystemInfo(Localization.GetString("005000045") );//Don't have target of this work.
            }
        }
        else if (obj == searchPlayerBtn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // An empty input sends nothing. A successful search with at least one hit replaces the
            // current friend slots with the results, shown in the AddFriend layout; a search with
            // no hits leaves the list as it was.
            string searchUid = searchPlayerText.text;
            if (string.IsNullOrEmpty(searchUid))
                return;
            MonoBehaviourSingleton<GameAPI>.Instance.Friend_Search(searchUid, delegate (bool isSuccess, int errorCode, object userData)
            {
                if (isSuccess && MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Search().friend_list_data.Count > 0)
                {
                    MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FRIEND_OBJ_TAG, m_FriendObjList);
                    foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Search().friend_list_data.data_Dict.Keys)
                    {
                        GameObject newObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FRIEND_OBJ_TAG, friendOneSlotObj, m_FriendObjList);
                        APIClass.Friend_Search.Friend_List_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Search().friend_list_data.GetData(key);
                        string nickname = data.nickname.is_default == true ? string.Format(Localization.GetString(data.nickname.str), data.nickname.sn_id) : data.nickname.str;
                        newObj.GetComponent<Friend_OneSlot>().SetInfo(key, nickname, data.level, data.last_login, false, false, true, false);
                        newObj.GetComponent<Friend_OneSlot>().SetLeaderInfo(data.leader_unit, data.level, data.leader_unit_star_lv, data.leader_unit_quality_lv);
                        newObj.GetComponent<Friend_OneSlot>().RefreshFreindUI(ENUM.FRIEND_ONESLOT_TYPE.AddFriend);
                        newObj.SetActive(true);
                    }
                }
            });

        }
    }

    /// <summary>
    /// Accepts a click and records the time when no click has been accepted since Reset, or when at
    /// least REFRESH_RECOMMAND_BUTTON_TIME_LIMIT_SECONEDS have passed. A refused click does not
    /// move the recorded time. For example, after a click accepted at 0 s, a click at 2 s is
    /// refused and one at 3.5 s is accepted, which restarts the window.
    /// </summary>
    private bool CouldClickRefreshRecommendBtn()
    {
        if( lastTimeCleckedRefreshRecommendBtn == System.DateTime.MinValue)
        {
            lastTimeCleckedRefreshRecommendBtn = System.DateTime.Now;
            return true;
        }
        
        if( System.DateTime.Now.Subtract(lastTimeCleckedRefreshRecommendBtn).TotalSeconds >= REFRESH_RECOMMAND_BUTTON_TIME_LIMIT_SECONEDS)
        {
            lastTimeCleckedRefreshRecommendBtn = System.DateTime.Now;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts only spawned slots. Mail with state 3 is never spawned, so a server list holding only
    /// such mail counts as empty.
    /// </summary>
    private void CheckMailEmptyOrNot(UnityEngine.Events.UnityAction mailIsNotEmptyAction)
    {
        if (m_MailObjList.Count > 0)
        {
            mailIsNotEmptyAction();
        }
        else
        {
            PopupSystemInfo(Localization.GetString("005000010") );//No letter.
        }
    }

    private void RegisterBtnsEvent()
    {
        // All fifteen buttons and tabs share OnClickFunction; a button added to the panel also
        // needs its own branch there.
        EventListener.Get(rightMailTabObj).onClick = OnClickFunction;
        EventListener.Get(rightFriendTabObj).onClick = OnClickFunction;
        EventListener.Get(rightBanListTabObj).onClick = OnClickFunction;
        EventListener.Get(receiveBtn).onClick = OnClickFunction;
        EventListener.Get(receiveAllBtn).onClick = OnClickFunction;
        EventListener.Get(deleteBtn).onClick = OnClickFunction;
        EventListener.Get(oneKeySentStrBtn).onClick = OnClickFunction;
        EventListener.Get(oneKeyReceiveStrBtn).onClick = OnClickFunction;
        EventListener.Get(friendListTabObj).onClick = OnClickFunction;
        EventListener.Get(verifyTabObj).onClick = OnClickFunction;
        EventListener.Get(recommendTabObj).onClick = OnClickFunction;
        EventListener.Get(refreshRecommendBtn).onClick = OnClickFunction;
        EventListener.Get(acceptAllBtn).onClick = OnClickFunction;
        EventListener.Get(rejectAllBtn).onClick = OnClickFunction;
        EventListener.Get(searchPlayerBtn).onClick = OnClickFunction;

        // panel->slider
        mailScrollRect.onValueChanged.AddListener(delegate (Vector2 a)
        {
            // In Unity a vertical scroll position of 1 is the top, so the slider is inverted: at
            // the top the slider reads 0, at the bottom 1. The slider-to-panel listeners below
            // apply the same inversion back, so the two controls mirror each other.
            mailSlider.value = 1 - mailScrollRect.verticalNormalizedPosition;
        });

        friendScrollRect.onValueChanged.AddListener(delegate (Vector2 a)
        {
            friendSlider.value = 1 - friendScrollRect.verticalNormalizedPosition;
        });
        banListScrollRect.onValueChanged.AddListener(delegate (Vector2 a)
        {
            banListSlider.value = 1 - banListScrollRect.verticalNormalizedPosition;
        });

        //slider->panel
        mailSlider.onValueChanged.AddListener(delegate (float a)
        {
            mailScrollRect.verticalNormalizedPosition = 1 - mailSlider.value;
        });

        friendSlider.onValueChanged.AddListener(delegate (float a)
        {
            friendScrollRect.verticalNormalizedPosition = 1 - friendSlider.value;
        });

        banListSlider.onValueChanged.AddListener(delegate (float a)
        {
            banListScrollRect.verticalNormalizedPosition = 1 - banListSlider.value;
        });
    }

    /// <summary>
    /// Fills static labels once from Localization keys, each found by child path under its object,
    /// so these paths must exist in the prefab hierarchy.
    /// </summary>
    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(rightMailTabObj, "Text").text = Localization.GetString("005000001");
        Utility.GetComponent<Text>(rightFriendTabObj, "Text").text = Localization.GetString("005000002");
        Utility.GetComponent<Text>(rightBanListTabObj, "Text").text = Localization.GetString("029000001"); //Black-List
        Utility.GetComponent<Text>(friendCountObj, "Title_Text").text = Localization.GetString("005000003");
        Utility.GetComponent<Text>(remainderSentStrCountObj, "Title_Text").text = Localization.GetString("005000004");
        Utility.GetComponent<Text>(bottomObj, "Mail/Receive_Btn/Text").text = Localization.GetString("005000006");
        Utility.GetComponent<Text>(bottomObj, "Mail/ReceiveAll_Btn/Text").text = Localization.GetString("005000007");
        Utility.GetComponent<Text>(bottomObj, "Mail/Delete_Btn/Text").text = Localization.GetString("005000008");
        Utility.GetComponent<Text>(noFriendHintObj, "BubbleBoxHint/Image/Text").text =Localization.GetString("005000038");//There is no friend now.
        Utility.GetComponent<Text>(searchPlayerText.transform.parent.gameObject, "Placeholder").text = Localization.GetString("005000043");//Type your friend uid.   
        Utility.GetComponent<Text>(acceptAllBtn, "Text").text = Localization.GetString("005000047");
        Utility.GetComponent<Text>(rejectAllBtn, "Text").text = Localization.GetString("005000046");
        Utility.GetComponent<Text>(bottomObj, "Friend/FriendList/OneKeySentStr_Btn/Text").text = Localization.GetString("005000050"); //For All.
        Utility.GetComponent<Text>(bottomObj, "Friend/FriendList/OneKeyReceiveStr_Btn/Text").text = Localization.GetString("005000051"); //For All.
        Utility.GetComponent<Text>(bottomObj, "Friend/AddFriend/Refresh_Btn/Text").text = Localization.GetString("016000010");//Search Friend.
    }

    /// <summary>
    /// Order matters here. ChangeTabImage must light the sprites before CreateObjSlotsAndSetInfo
    /// runs, because ResetScrollRect at its end picks which scroll view to reset by reading the lit
    /// sprite name.
    /// </summary>
    private void ChangeTab(GameObject tabObj)
    {
        if (currentTab == tabObj)
            return;

        currentTab = tabObj;
        ClearTabRedPoint(currentTab);
        ChangeTabImage(currentTab);
        ChangeInfoUIByTab(tabObj);
        CreateObjSlotsAndSetInfo(tabObj);
    }

    public void RefreshRightMailTabRedPoint()
    {
        rigthMailTabRedPointObj.SetActive(MailTabNeedShowRedPoint());
    }

    /// <summary>
    /// The right-hand friend tab shows a red point when either sub-tab has one. Each flag is just
    /// whether its prefs key exists.
    /// </summary>
    public void RefreshFriendTabRedPoint()
    {
        rightFriendTabRedPointObj.SetActive(friendVerifyTabHasRedPoint() || friendListTabHasRedPoint());
        friendListTabRedPointObj.SetActive(friendListTabHasRedPoint());
        friendVerifyTabRedPointObj.SetActive(friendVerifyTabHasRedPoint());
    }

    /// <summary>
    /// Run after friend or pending-request data changes. For the pending list and then the friend
    /// list, it joins the current uids with commas and compares them with the string saved last
    /// time for this player. It sets that tab's red-point key when any current uid was missing from
    /// the saved list. The current string is then saved, and an empty list deletes both keys.
    /// </summary>
    public void CalculatePlayerPerfFriendRelatedData()
    {
        List<string> friendVerifyListUids = new List<string>();
        List<string> currentFriendVerifyFriendListUids = new List<string>();
        // first cal verify part
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.data_Dict.Count > 0)
        {
            foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.data_Dict.Keys)
            {
                friendVerifyListUids.Add(key);
            }
            string saveFriendVerifyString = string.Empty;
            for (int i = 0; i < friendVerifyListUids.Count; i++)
            {
                // Joins the uids into one string, for example "a,b,c"; only the first uid has no
                // leading comma.
                saveFriendVerifyString += i == 0 ? friendVerifyListUids[i] : "," + friendVerifyListUids[i]; 
            }
            currentFriendVerifyFriendListUids = ObscuredPrefs.GetString(CONST.Player_Perfs_Key_friendVerifyIds + CONST.Player_Uid).Split(',').ToList<string>();

            //compare friendVerifyListUids and server data, if member is different, set redpoint
            if (friendVerifyListUids.Count > 0 && friendVerifyListUids.Except(currentFriendVerifyFriendListUids).Count() > 0)
            {
                ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_friendVerifyTabHasRedPoint + CONST.Player_Uid, 1);
            }
            ObscuredPrefs.SetString(CONST.Player_Perfs_Key_friendVerifyIds + CONST.Player_Uid, saveFriendVerifyString);

        }
        else
        {
            DeletePlayerPerfsKey(CONST.Player_Perfs_Key_friendVerifyTabHasRedPoint + CONST.Player_Uid);
            DeletePlayerPerfsKey(CONST.Player_Perfs_Key_friendVerifyIds + CONST.Player_Uid);
        }

        // second cal friend part
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.data_Dict.Count > 0)
        {
            foreach(string key in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.data_Dict.Keys)
            {
                friendVerifyListUids.Add(key);
            }
            string saveFriendFriendString = string.Empty;
            for(int i = 0; i < friendVerifyListUids.Count; i++)
            {
                saveFriendFriendString += i == 0 ? friendVerifyListUids[i] : "," + friendVerifyListUids[i] ; 
            }

            currentFriendVerifyFriendListUids = ObscuredPrefs.GetString(CONST.Player_Perfs_Key_friendListIds + CONST.Player_Uid).Split(',').ToList<string>();

            //compare friendVerifyListUids and server data, if member is different, set redpoint
            if (friendVerifyListUids.Count > 0 && friendVerifyListUids.Except(currentFriendVerifyFriendListUids).Count() > 0)
            {
                ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_friendListTabHasRedPoint + CONST.Player_Uid, 1);
            }
            ObscuredPrefs.SetString(CONST.Player_Perfs_Key_friendListIds + CONST.Player_Uid, saveFriendFriendString);

        }
        else
        {
            DeletePlayerPerfsKey(CONST.Player_Perfs_Key_friendListTabHasRedPoint + CONST.Player_Uid);
            DeletePlayerPerfsKey(CONST.Player_Perfs_Key_friendListIds + CONST.Player_Uid);
        }
    }

    /// <summary>
    /// Deletes the key only when it exists, so callers can clear red-point data that was never
    /// written.
    /// </summary>
    private void DeletePlayerPerfsKey(string key)
    {
        if( ObscuredPrefs.HasKey(key))
        {
            ObscuredPrefs.DeleteKey(key);
        }

    }

    private bool friendListTabHasRedPoint()
    {
        // A red point exists while its key exists; the stored value is never read, and
        // ClearTabRedPoint deletes the key when the tab is opened.
        return ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_friendListTabHasRedPoint + CONST.Player_Uid) ? true : false;
    }

    private bool friendVerifyTabHasRedPoint()
    {
        return ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_friendVerifyTabHasRedPoint + CONST.Player_Uid) ? true : false;
    }

    /// <summary>
    /// True as soon as one cached mail has state 0; an empty mail list gives false.
    /// </summary>
    private bool MailTabNeedShowRedPoint()
    {
        foreach(string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data.data_Dict.Keys)
        {
            if(MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data.GetData(key).state == 0)//If there is something mail is not read
            {
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// Rebuilds one list without changing the tab selection or images. RefreshFriendList passes the
    /// right-hand friend tab, which builds the same friend list as the friend-list sub-tab.
    /// </summary>
    public void RefreshRecommendFriendList()
    {
        CreateObjSlotsAndSetInfo(recommendTabObj);
    }

    public void RefreshFriendList()
    {
        CreateObjSlotsAndSetInfo(rightFriendTabObj);
    }

    public void RefreshVerifyFriendList()
    {
        CreateObjSlotsAndSetInfo(verifyTabObj);
    }

    /// <summary>
    /// Rebuilds the slots for one tab from the cached GameAPI data. It first returns that list's
    /// slots to the pool, then spawns and activates one slot per entry. The friend sub-tabs share
    /// FRIEND_OBJ_TAG and m_FriendObjList, so switching among them replaces the slots. Ends with
    /// ResetScrollRect, except in branches that return early on an empty list, which leave the
    /// scroll position unchanged.
    /// </summary>
    private void CreateObjSlotsAndSetInfo(GameObject tabObj)
    {
        if (tabObj == rightMailTabObj)
        {
            // The ticked set and the id map are cleared along with the slots, because they point
            // at slot objects that are going back to the pool.
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(MAIL_OBJ_TAG, m_MailObjList);
            checkBoxTickedMailList.Clear();
            m_MailObjDic.Clear();
            m_MailObjList.Clear();
            foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data.data_Dict.Keys)
            {
                APIClass.Mail_List.Mail_List_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data.GetData(key);
                // Mail marked deleted (state 3) stays in the cached list but gets no slot.
                if (data.state != 3)
                {
                    GameObject newObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(MAIL_OBJ_TAG, mailOneSlotObj, m_MailObjList);
                    newObj.GetComponent<Mail_OneSlot>().SetInfo(key);
                    m_MailObjDic.Add(key, newObj);
                    newObj.SetActive(true);
                }
            }
        }
        else if (tabObj == rightFriendTabObj || tabObj == friendListTabObj)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FRIEND_OBJ_TAG, m_FriendObjList);
            // An empty friend list shows the no-friend hint and spawns nothing.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.Count < 1)
            {
                noFriendHintObj.SetActive(true);
                return;
            }
            else
            {
                noFriendHintObj.SetActive(false);
                foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.data_Dict.Keys)
                {
                    GameObject newObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FRIEND_OBJ_TAG, friendOneSlotObj, m_FriendObjList);
                    APIClass.Friend_List.Friend_List_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.GetData(key);
                    string nickname = data.nickname.is_default == true ? string.Format(Localization.GetString(data.nickname.str), data.nickname.sn_id) : data.nickname.str;
                    newObj.GetComponent<Friend_OneSlot>().SetInfo(key, nickname, data.level, data.last_login, data.is_can_ap_gift_today, data.is_can_ap_receive_today, false, false);
                    newObj.GetComponent<Friend_OneSlot>().SetLeaderInfo(data.leader_unit, data.level, data.leader_unit_star_lv, data.leader_unit_quality_lv);
                    // Once a daily limit is reached, that limit's send or receive button is hidden
                    // on every friend slot.
                    newObj.transform.Find("FriendList/ReceiveStr_Btn").gameObject.SetActive(!MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().is_receive_max_today);
                    newObj.transform.Find("FriendList/SentStr_Btn").gameObject.SetActive(!MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().is_gift_max_today);
                    newObj.GetComponent<Friend_OneSlot>().RefreshFreindUI(ENUM.FRIEND_ONESLOT_TYPE.FriendList);
                    newObj.SetActive(true);
                }
            }
        }
        else if (tabObj == verifyTabObj)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FRIEND_OBJ_TAG, m_FriendObjList);
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.Count < 1)
            {
                noFriendHintObj.SetActive(true);
                return;
            }
            else
            {
                noFriendHintObj.SetActive(false);

                foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.data_Dict.Keys)
                {
                    GameObject newObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FRIEND_OBJ_TAG, friendOneSlotObj, m_FriendObjList);
                    APIClass.Friend_Agree_List.Friend_List_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Agree_List().friend_list_data.GetData(key);
                    string nickname = data.nickname.is_default == true ? string.Format(Localization.GetString(data.nickname.str), data.nickname.sn_id) : data.nickname.str;
                    newObj.GetComponent<Friend_OneSlot>().SetInfo(key, nickname, data.level, data.last_login, false, false, false, data.is_new);
                    newObj.GetComponent<Friend_OneSlot>().SetLeaderInfo(data.leader_unit, data.level, data.leader_unit_star_lv, data.leader_unit_quality_lv);
                    newObj.GetComponent<Friend_OneSlot>().RefreshFreindUI(ENUM.FRIEND_ONESLOT_TYPE.VerifyFriend);
                    newObj.SetActive(true);
                    // After display, each pending request's is_new flag is cleared locally and
                    // Friend_Disable_New is sent, so later rebuilds of this list pass false for
                    // it.
                    data.is_new = false;
                }
                MonoBehaviourSingleton<GameAPI>.Instance.Friend_Disable_New(1);
            }
        }
        else if (tabObj == recommendTabObj)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(FRIEND_OBJ_TAG, m_FriendObjList);
            // The no-friend hint stays hidden here even when there are no recommendations; an
            // empty list just shows no slots.
            noFriendHintObj.SetActive(false);
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.Count < 1)
                return;
            foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.data_Dict.Keys)
            {
                GameObject newObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(FRIEND_OBJ_TAG, friendOneSlotObj, m_FriendObjList);
                APIClass.Friend_Recommend_List.Friend_List_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_Recommend_List().friend_list_data.GetData(key);
                string nickname = data.nickname.is_default == true ? string.Format(Localization.GetString(data.nickname.str), data.nickname.sn_id) : data.nickname.str;
                newObj.GetComponent<Friend_OneSlot>().SetInfo(key, nickname, data.level, data.last_login, false, false, false, false);
                newObj.GetComponent<Friend_OneSlot>().SetLeaderInfo(data.leader_unit, data.level, data.leader_unit_star_lv, data.leader_unit_quality_lv);
                newObj.GetComponent<Friend_OneSlot>().RefreshFreindUI(ENUM.FRIEND_ONESLOT_TYPE.AddFriend);
                newObj.SetActive(true);
            }
        }
        else if(tabObj == rightBanListTabObj)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(BAN_LIST_OBJ_TAG, m_BanListObjList);
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist().list.Count < 1)
                return;
            foreach( string key in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist().list.data_Dict.Keys)
            {
                GameObject newObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(BAN_LIST_OBJ_TAG, banListOneSlotObj, m_BanListObjList);
                newObj.GetComponent<BanList_OneSlot>().SetInfo(key);
                newObj.SetActive(true);
            }

        }

        ResetScrollRect();
    }

    /// <summary>
    /// Picks the scroll view of whichever right-hand tab shows the lit sprite
    /// common_tab_horizontal02. It forces that view's layout to rebuild so the content size covers
    /// the new slots, then sets its slider to 0, which moves the view to the top through the slider
    /// listener. If no right-hand tab is lit, nothing is reset.
    /// </summary>
    private void ResetScrollRect()
    {
        if (IsTargetRightTab(rightMailTabObj))
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(mailScrollRect.GetComponent<RectTransform>());
            mailSlider.value = 0f;
        }
        else if (IsTargetRightTab(rightFriendTabObj))
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(friendScrollRect.GetComponent<RectTransform>());
            friendSlider.value = 0f;
        }
        else if (IsTargetRightTab(rightBanListTabObj))
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(banListScrollRect.GetComponent<RectTransform>());
            banListSlider.value = 0f;
        }
    }

    private enum TAB_TYPE
    {
        MAIL,
        FRIEND,
        BAN_LIST,
    }

    /// <summary>
    /// Right-hand tabs swap the whole info and bottom sections through OpenMailRelatedObj. The
    /// friend sub-tabs only toggle the search bar and choose the bottom bar, leaving the friend
    /// section open. Only the recommendation sub-tab shows the search bar.
    /// </summary>
    private void ChangeInfoUIByTab(GameObject tabObj)
    {
        if (tabObj == rightMailTabObj)
        {
            OpenMailRelatedObj(TAB_TYPE.MAIL);
            noFriendHintObj.SetActive(false);
            mainObj.transform.Find("Info/Friend/Tabs").gameObject.SetActive(false);
            mainObj.transform.Find("Info/Friend/SearchPlayer").gameObject.SetActive(false);
            RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.FriendList);
        }
        else if (tabObj == rightFriendTabObj)
        {
            OpenMailRelatedObj(TAB_TYPE.FRIEND);
            mainObj.transform.Find("Info/Friend/Tabs").gameObject.SetActive(true);
            RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.FriendList);
            RefreshFriendInfoTitleLabels();
        }
        else if (tabObj == friendListTabObj)
        {
            mainObj.transform.Find("Info/Friend/SearchPlayer").gameObject.SetActive(false);
            RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.FriendList);
        }
        else if (tabObj == verifyTabObj)
        {
            mainObj.transform.Find("Info/Friend/SearchPlayer").gameObject.SetActive(false);
            RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.VerifyFriend);
        }
        else if (tabObj == recommendTabObj)
        {
            mainObj.transform.Find("Info/Friend/SearchPlayer").gameObject.SetActive(true);
            RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.AddFriend);
        }
        else if(tabObj == rightBanListTabObj)
        {
            OpenMailRelatedObj(TAB_TYPE.BAN_LIST);
            noFriendHintObj.SetActive(false);
            mainObj.transform.Find("Info/Friend/Tabs").gameObject.SetActive(false);
            mainObj.transform.Find("Info/Friend/SearchPlayer").gameObject.SetActive(false);
            // None turns every friend bottom bar off, because RefreshBottomFreindUI skips None and
            // no other member equals it.
            RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE.None);
        }
    }

    /// <summary>
    /// Shows the friend count as count/max, for example 12/50, and today's remaining gifts, both
    /// taken from the cached friend list.
    /// </summary>
    public void RefreshFriendInfoTitleLabels()
    {
        Utility.GetComponent<Text>(friendCountObj, "Value_Text").text = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_count + "/" + MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_max_count;
        Utility.GetComponent<Text>(remainderSentStrCountObj, "Value_Text").text = MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().gift_last_count_today.ToString();
    }

    /// <summary>
    /// Either greys the button image and turns off its raycast target so it cannot be clicked, or
    /// restores it to white and clickable.
    /// </summary>
    private void OpenBtnObj(GameObject btnObj, bool open)
    {
        Utility.GetComponent<Image>(btnObj, "Image").color = open == true ? Color.white : Color.gray;
        Utility.GetComponent<Image>(btnObj, "Image").raycastTarget = open;
    }

    /// <summary>
    /// Shows exactly one child of bottomObj's Friend node, found by the enum member's name. For
    /// example, VerifyFriend activates Friend/VerifyFriend and deactivates the others. Every member
    /// other than None therefore needs a child with that exact name, or Find returns null.
    /// </summary>
    public void RefreshBottomFreindUI(ENUM.FRIEND_ONESLOT_TYPE friendOneSlotType)
    {
        foreach (ENUM.FRIEND_ONESLOT_TYPE type in System.Enum.GetValues(typeof(ENUM.FRIEND_ONESLOT_TYPE)))
        {
            if (type == ENUM.FRIEND_ONESLOT_TYPE.None)
                continue;
            bottomObj.transform.Find("Friend/" + type).gameObject.SetActive(type == friendOneSlotType);
        }

        if (friendOneSlotType == ENUM.FRIEND_ONESLOT_TYPE.AddFriend)
        {
            bool open = !MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().is_gift_max_today;
            OpenBtnObj(oneKeySentStrBtn, open);
            open = !MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().is_receive_max_today;
            OpenBtnObj(oneKeyReceiveStrBtn, open);

        }
    }

    /// <summary>
    /// The ban list has an info section but no bottom bar, so BAN_LIST hides both bottom groups.
    /// </summary>
    private void OpenMailRelatedObj(TAB_TYPE tabType)
    {
        mainObj.transform.Find("Info/Mail").gameObject.SetActive(tabType == TAB_TYPE.MAIL);
        mainObj.transform.Find("Info/Friend").gameObject.SetActive(tabType == TAB_TYPE.FRIEND);
        mainObj.transform.Find("Info/BanList").gameObject.SetActive(tabType == TAB_TYPE.BAN_LIST);
        bottomObj.transform.Find("Mail").gameObject.SetActive(tabType == TAB_TYPE.MAIL);
        bottomObj.transform.Find("Friend").gameObject.SetActive(tabType == TAB_TYPE.FRIEND);
    }

    /// <summary>
    /// Opening the right-hand friend tab counts as viewing the friend list, so it clears that flag.
    /// The pending-request flag clears only when the verify sub-tab itself is opened.
    /// </summary>
    private void ClearTabRedPoint( GameObject tabObj)
    {
        if( tabObj == rightFriendTabObj || tabObj == friendListTabObj)
        {
            if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_friendListTabHasRedPoint + CONST.Player_Uid))
            {
                ObscuredPrefs.DeleteKey(CONST.Player_Perfs_Key_friendListTabHasRedPoint + CONST.Player_Uid);
                RefreshFriendTabRedPoint();

            }
        }
        else if (tabObj == verifyTabObj)
        {
            if (ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_friendVerifyTabHasRedPoint + CONST.Player_Uid))
            {
                ObscuredPrefs.DeleteKey(CONST.Player_Perfs_Key_friendVerifyTabHasRedPoint + CONST.Player_Uid);
                RefreshFriendTabRedPoint();

            }
        }
    }

    private bool IsTargetRightTab(GameObject tab)
    {
        // A right-hand tab counts as selected when its background shows the lit sprite that
        // ChangeTabImage assigns.
        return Utility.GetComponent<Image>(tab, "Bg_Image").sprite.name == "common_tab_horizontal02" ? true : false;
    }

    /// <summary>
    /// A right-hand tab lights itself and dims the other two. Choosing the friend tab also shows
    /// the friend-list sub-tab as selected, matching the list CreateObjSlotsAndSetInfo builds for
    /// it. A sub-tab click relights only the three sub-tabs.
    /// </summary>
    private void ChangeTabImage(GameObject tabObj)
    {
        if (tabObj == rightMailTabObj || tabObj == rightFriendTabObj|| tabObj == rightBanListTabObj)
        {
            CheckLightUpTabImageAndText(tabObj, rightMailTabObj, "common_tab_horizontal02" , "common_tab_horizontal01");
            CheckLightUpTabImageAndText(tabObj, rightFriendTabObj,"common_tab_horizontal02", "common_tab_horizontal01");
            CheckLightUpTabImageAndText(tabObj, rightBanListTabObj,"common_tab_horizontal02", "common_tab_horizontal01");
            if (tabObj == rightFriendTabObj)
            {
                SetTabImageAndText(friendListTabObj, true, CONST.TAB_V_ON_SPRITE_NAME, CONST.TAB_V_OFF_SPRITE_NAME);
                SetTabImageAndText(verifyTabObj, false, CONST.TAB_V_ON_SPRITE_NAME, CONST.TAB_V_OFF_SPRITE_NAME);
                SetTabImageAndText(recommendTabObj, false, CONST.TAB_V_ON_SPRITE_NAME, CONST.TAB_V_OFF_SPRITE_NAME);
            }
        }
        else
        {
            CheckLightUpTabImageAndText(tabObj, friendListTabObj, CONST.TAB_V_ON_SPRITE_NAME, CONST.TAB_V_OFF_SPRITE_NAME);
            CheckLightUpTabImageAndText(tabObj, verifyTabObj, CONST.TAB_V_ON_SPRITE_NAME, CONST.TAB_V_OFF_SPRITE_NAME);
            CheckLightUpTabImageAndText(tabObj, recommendTabObj, CONST.TAB_V_ON_SPRITE_NAME, CONST.TAB_V_OFF_SPRITE_NAME);
        }
    }

    private void SetTabImageAndText(GameObject tabObj, bool light, string lightTabSpriteName, string darkTabSpriteName)
    {
        Utility.GetComponent<Image>(tabObj, "Bg_Image").sprite = light == true ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(lightTabSpriteName) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(darkTabSpriteName);
        Utility.GetComponent<Text>(tabObj, "Text").color = light == true ? SELECTED_TEXT_COLOR : UNSELECTED_TEXT_COLOR;
    }

    private void CheckLightUpTabImageAndText(GameObject clickedTabObj, GameObject needCheckTabObj, string lightTabSpriteName, string darkTabSpriteName)
    {
        Utility.GetComponent<Image>(needCheckTabObj, "Bg_Image").sprite = needCheckTabObj == clickedTabObj ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(lightTabSpriteName) : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(darkTabSpriteName);
        Utility.GetComponent<Text>(needCheckTabObj, "Text").color = needCheckTabObj == clickedTabObj ? SELECTED_TEXT_COLOR : UNSELECTED_TEXT_COLOR;
    }

    /// <summary>
    /// Toggles a slot's membership in the ticked set, so a second call with the same slot removes
    /// it.
    /// </summary>
    public void tickMailCheckBox(GameObject mailObj)
    {
        if (checkBoxTickedMailList.Contains(mailObj))
        {
            checkBoxTickedMailList.Remove(mailObj);
        }
        else
        {
            checkBoxTickedMailList.Add(mailObj);
        }
    }

    /// <summary>
    /// Needs at least one ticked slot. Each slot's name is parsed as the mail id, so a non-numeric
    /// name throws FormatException. The ticked set is cleared whether or not the request succeeds.
    /// </summary>
    private void CheckDeleteMail()
    {
        if (checkBoxTickedMailList.Count == 0)
        {
            PopupSystemInfo(Localization.GetString("005000009"));//Please select a letter.
            return;
        }
        List<int> mailIdList = new List<int>();
        foreach (GameObject obj in checkBoxTickedMailList)
        {
            mailIdList.Add(int.Parse(obj.name));
        }
        MonoBehaviourSingleton<GameAPI>.Instance.Mail_Delete(mailIdList.ToArray(), delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                DealWithSuccessDeleteMails();
                string popupMessage = MailHasAttachmentAndNotReceive(checkBoxTickedMailList) == true ? Localization.GetString("005000017") : Localization.GetString("005000018");
                PopupSystemInfo(popupMessage);
            }
            ClearTickedMails();
        });
    }

    /// <summary>
    /// check the objList has mail which has attachment and not be receive
    /// </summary>
    /// <param name="objList"></param>
    /// <returns>true if a mail in the list has an attachment that was not received</returns>
    private bool MailHasAttachmentAndNotReceive(List<GameObject> objList)
    {
        bool isAttachment = false;
        foreach (GameObject obj in objList)
        {
            APIClass.Mail_List.Mail_List_Data data = obj.GetComponent<Mail_OneSlot>().mailListData;
            if (data.is_attach == true)
            {
                if (data.state == 0 || data.state == 1)
                {
                    isAttachment = true;
                    break;
                }
            }
        }
        return isAttachment;
    }

    /// <summary>
    /// Sends only ticked mail that has an attachment and state 0 or 1; other ticked mail is dropped
    /// without notice. If that leaves nothing, a popup shows, ticks are cleared and no request is
    /// sent.
    /// </summary>
    private void CheckReceiveMails()
    {
        if (checkBoxTickedMailList.Count == 0)
        {
            PopupSystemInfo(Localization.GetString("005000009"));//Please select a letter.
            return;
        }
        List<int> mailIdList = new List<int>();
        foreach (GameObject obj in checkBoxTickedMailList)
        {
            APIClass.Mail_List.Mail_List_Data data = obj.GetComponent<Mail_OneSlot>().mailListData;
            if (data.is_attach == true)
            {
                if (data.state == 0 || data.state == 1)
                {
                    mailIdList.Add(int.Parse(obj.name));
                }
            }
        }
        if (mailIdList.Count <= 0)
        {
            PopupSystemInfo(Localization.GetString("005000011"));//No attachment item.
            ClearTickedMails();
            return;
        }

        MonoBehaviourSingleton<GameAPI>.Instance.Mail_Receive(mailIdList.ToArray(), delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                AddPlayerItemsWhenSuccessReceiveMail(false);
                ChangeAllSuccessReceiveMailStatus(MonoBehaviourSingleton<GameAPI>.Instance.GetMail_Receive().receive_mail_id);
                RefreshRightMailTabRedPoint();
                PopupSystemInfo(Localization.GetString("005000017"));//Success receive mail.
            }
            ClearTickedMails();
        });
    }

    /// <summary>
    /// Only to be used receive action
    /// </summary>
    /// <param name="receiveAll"></param> true -> result of Mail_Receiveall, false -> result of Mail_Receive
    private void AddPlayerItemsWhenSuccessReceiveMail(bool receiveAll)
    {

        if (receiveAll)
        {
            APIClass.Mail_Receiveall.Receive_List[] reward = MonoBehaviourSingleton<GameAPI>.Instance.GetMail_Receiveall().receive_list;

            foreach (APIClass.Mail_Receiveall.Receive_List getItem in reward)
            {
                if (getItem.reward_type == 2)
                {
                    MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(getItem.reward_id, getItem.quantity);
                }
            }
        }
        else
        {
            APIClass.Mail_Receive.Receive_List[] reward = MonoBehaviourSingleton<GameAPI>.Instance.GetMail_Receive().receive_list;

            foreach (APIClass.Mail_Receive.Receive_List getItem in reward)
            {
                if (getItem.reward_type == 2)
                {
                    MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(getItem.reward_id, getItem.quantity);
                }
            }
        }
    }

    /// <summary>
    /// Needs no ticked mail; the server chooses which mail to receive. An empty receive_mail_id
    /// array leads to the no-attachment popup through ChangeAllSuccessReceiveMailStatus.
    /// </summary>
    private void CheckReceiveAllMails()
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Mail_Receiveall(delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                AddPlayerItemsWhenSuccessReceiveMail(true);
                ChangeAllSuccessReceiveMailStatus(MonoBehaviourSingleton<GameAPI>.Instance.GetMail_Receiveall().receive_mail_id);
                RefreshRightMailTabRedPoint();
            }
            ClearTickedMails();
        });
    }

    /// <summary>
    /// Clears the tick display on every spawned mail slot, not just the ticked ones, then empties
    /// the set.
    /// </summary>
    private void ClearTickedMails()
    {
        foreach (GameObject obj in m_MailObjList)
        {
            obj.GetComponent<Mail_OneSlot>().ClearTicked();
        }
        checkBoxTickedMailList.Clear();
    }

    /// <summary>
    /// Marks each received id as state 2 in both the cached mail list and the slot's own data, then
    /// redraws the slot. Every id needs a slot in m_MailObjDic, since the indexer throws
    /// KeyNotFoundException for an id without one. A null array returns without a popup, while an
    /// empty one shows the no-attachment popup.
    /// </summary>
    private void ChangeAllSuccessReceiveMailStatus(int[] receivedMailIdArray)
    {
        if (receivedMailIdArray == null)
            return;
        if (receivedMailIdArray.Length > 0)
        {

            foreach (int mailId in receivedMailIdArray)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data.GetData(mailId.ToString()).state = 2;
                GameObject mailObj = m_MailObjDic[mailId.ToString()];
                Mail_OneSlot mailOneSlot = mailObj.GetComponent<Mail_OneSlot>();
                mailOneSlot.mailListData.state = 2;
                mailOneSlot.RefreshMailUI();
            }
            PopupSystemInfo(Localization.GetString("005000017"));//receiveMentSucess.
        }
        else
        {
            PopupSystemInfo(Localization.GetString("005000011"));//No attachment item.
        }
    }

    /// <summary>
    /// Removes one ban-list slot, returns it to the pool, rebuilds the ban-list layout and scrolls
    /// back to the top through the slider.
    /// </summary>
    public void RemovePeopleFromBanList(GameObject obj)
    {
        m_BanListObjList.Remove(obj);
        MonoBehaviourSingleton<PoolManager>.Instance.Despawn(BAN_LIST_OBJ_TAG, obj);
        LayoutRebuilder.ForceRebuildLayoutImmediate(banListScrollRect.GetComponent<RectTransform>());
        banListSlider.value = 0f;
    }

    /// <summary>
    /// Marks each ticked mail as state 3 in the cache and in its slot so later rebuilds skip it,
    /// and removes the slot from the id map, the slot list and the pool. The ticked list itself is
    /// left for the caller, which clears it later through ClearTickedMails.
    /// </summary>
    private void DealWithSuccessDeleteMails()
    {
        foreach (GameObject obj in checkBoxTickedMailList)//Making success delete mail status 3
        {
            MonoBehaviourSingleton<GameAPI>.Instance.GetMail_List().mail_list_data.GetData(obj.name).state = 3;
            Mail_OneSlot mailOneSlot = obj.GetComponent<Mail_OneSlot>();
            mailOneSlot.mailListData.state = 3;
            m_MailObjDic.Remove(obj.name);
            m_MailObjList.Remove(obj);
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(MAIL_OBJ_TAG, obj);
        }
    }

    /// <summary>
    /// Every popup in this panel uses the same title key and a confirm-only message box.
    /// </summary>
    void PopupSystemInfo(string contentMessage)
    {
        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), contentMessage, MessageType.Confirm);
    }
}
