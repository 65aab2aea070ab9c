/*
 * Drives the guild panel for a player who is already in a guild, with three pages: guild main
 * (member rows and guild info), message board, and review of pending applications.
 * SetJoinedViewInfo requests member head images, then fills the localized texts and builds the
 * member list inside the AssetBundleManager Preload callback; building the list ends by switching
 * to the guild page. Tab clicks set nowPage through ChangePage and fire a GameAPI request, and
 * each callback rebuilds its list from data cached on the GameAPI singleton. Rows come from
 * PoolManager under one tag per list and are tracked in four GameObject lists, which Init returns
 * to the pool. While the message board is shown, Update re-requests messages on a countdown and
 * re-enables manual refresh after a short cooldown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using System.Linq;
using System;
using DG.Tweening;
using APIClass;

public class Guild_JoinedView : MonoBehaviour
{
    public Guild_Main _main;
    /// <summary>
    /// Row templates passed to PoolManager.SpawnInList; the pool hands back reused copies of these
    /// for the member, applicant, date header and message rows.
    /// </summary>
    public GameObject memberOneSlot_obj;
    public GameObject playerOneSlot_obj;
    public GameObject systemMsgOneSlot_obj;
    public GameObject playerMsgOneSlot_obj;
    public GameObject guildView_obj;
    public GameObject listView_obj;
    public GameObject msgBoardView_obj;
    public GameObject reviewView_obj;
    public GameObject listTitle_obj;
    public GameObject reViewTitle_obj;
    public GameObject selectEffect_obj;
    public GameObject mainTab_btn;
    public GameObject msgBoardTab_btn;
    public GameObject reViewTab_btn;
    public GameObject send_btn;
    public GameObject refresh_btn;
    public GameObject allOK_btn;
    public GameObject allCancel_btn;
    public GameObject setting_btn;
    /// <summary>
    /// Shows the LevelLimitTip text followed by the colored join setting built in
    /// GetGuildSettingText.
    /// </summary>
    public Text settingTip_text;
    public Text noWaitingTip_text;
    public InputField message_input;
    public ScrollRect msg_scroll;

    /// <summary>
    /// Pool tags, one per list: rows must be despawned under the same tag they were spawned with.
    /// </summary>
    private readonly string LIST_ITEM_TAG = "MEMBERLIST_OBJ";
    private readonly string WAIT_ITEM_TAG = "WAITINGLIST_OBJ";
    private readonly string SYSTEM_MSG_ITEM_TAG = "SYSTEM_MSG_OBJ";
    private readonly string PLAYER_MSG_ITEM_TAG = "PLAYER_MSG_OBJ";
    /// <summary>
    /// Maps readable names to localization keys; filled once by KeyListInit, and every keyList
    /// lookup throws KeyNotFoundException if that has not happened yet.
    /// </summary>
    private Dictionary<string, string> keyList = new Dictionary<string, string>();
    /// <summary>
    /// Messages keyed by the integer form of their string key; rebuilt on each CreateMessageList
    /// and then reordered ascending.
    /// </summary>
    private Dictionary<int, APIClass.System_Corps_Get_Message.message_data> mDic = new Dictionary<int, APIClass.System_Corps_Get_Message.message_data>();
    /// <summary>
    /// Rows currently spawned; each row's GameObject name is its index here, which OnClickMember,
    /// UpdatePosition and RemoveMember rely on.
    /// </summary>
    private List<GameObject> memberList = new List<GameObject>();
    private List<GameObject> waitingList = new List<GameObject>();
    private List<GameObject> systemMsgList = new List<GameObject>();
    private List<GameObject> playerMsgList = new List<GameObject>();
    /// <summary>
    /// Decides which views are active, which tab is highlighted, and whether Update's timers run.
    /// </summary>
    private ENUM.PageType nowPage = ENUM.PageType.Guild;
    /// <summary>
    /// Index 0 of the corps query data, cached in SetMemberList; setting_btn reads corps_type and
    /// level_limit from it, so SetMemberList has to run first.
    /// </summary>
    private APIClass.System_Corps_Query.CorpsList_Data guildData;
    /// <summary>
    /// Looping blink tween created by SelectEffect and killed in Init.
    /// </summary>
    private Sequence effectSequence;
    /// <summary>
    /// Cleared by a manual refresh and set back by Update once coolTime runs out.
    /// </summary>
    private bool isCanRefresh = true;
    /// <summary>
    /// Seconds left until the next automatic message fetch; reset to 60 on every page change and
    /// after each automatic fetch.
    /// </summary>
    public float refreshTime = 60f;
    public float coolTime = 1f;

    void Start()
    {
        // keyList must be filled before any handler or callback looks up a key.
        KeyListInit();

        // All eight buttons share one handler, which tells them apart by comparing the clicked
        // GameObject.
        EventListener.Get(mainTab_btn).onClick = OnClickFunction;
        EventListener.Get(msgBoardTab_btn).onClick = OnClickFunction;
        EventListener.Get(reViewTab_btn).onClick = OnClickFunction;
        EventListener.Get(send_btn).onClick = OnClickFunction;
        EventListener.Get(refresh_btn).onClick = OnClickFunction;
        EventListener.Get(setting_btn).onClick = OnClickFunction;
        EventListener.Get(allOK_btn).onClick = OnClickFunction;
        EventListener.Get(allCancel_btn).onClick = OnClickFunction;
        // When editing ends, the text component's text is copied back into the input field's text.
        message_input.onEndEdit.AddListener(delegate { CheckMessage(message_input.textComponent); });
    }

    private void Update()
    {
        // Both timers tick only on the message board page; leaving and returning restarts them
        // through SetPageState.
        if (nowPage == ENUM.PageType.MessageBoard)
        {
            // From 60 and at about 60 frames per second the fetch fires after roughly 3600 frames,
            // one frame after the value reaches zero, then the count restarts at 60.
            if (refreshTime <= 0)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Get_Message(OnSystem_Corps_Get_Message);
                refreshTime = 60;
            }
            else
            {
                refreshTime -= Time.deltaTime;
            }
            // After a manual refresh coolTime counts down from 1 second; at zero the button turns
            // white and the next click is accepted.
            if(!isCanRefresh)
            {
                if(coolTime <= 0)
                {
                    isCanRefresh = true;
                    UpdateRefreshBtn();
                    coolTime = 1.0f;
                }
                else
                {
                    coolTime -= Time.deltaTime;
                }
            }
        }
    }

    #region ----Set----
    public void SetJoinedViewInfo()
    {
        // Called here as well as in Start because this public method can run before Start; the
        // Count guard makes the second call do nothing.
        KeyListInit();

        //先取得會員頭像
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query_Member().corps_member.Count; i++)
        {
            // Head images for every member are requested with no callback, so they load ahead of
            // the member rows that display them.
            string unit_id = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query_Member().corps_member.GetDataByIndex(i).unit_id.ToString();
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(unit_id, null, false);
        }

        // All UI setup waits until Preload invokes this callback.
        ElneRo.MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            // Creates a new blink sequence on each call.
            SelectEffect();
            noWaitingTip_text.text = ElneRo.Localization.GetString(keyList["NoWaiting"]);
            message_input.gameObject.GetComponent<Text>("Placeholder").text = ElneRo.Localization.GetString("024000059");
            SetTabText(mainTab_btn, keyList["GuildMain"]);
            SetTabText(msgBoardTab_btn, keyList["MsgBoard"]);
            SetTabText(reViewTab_btn, keyList["Review"]);
            SetTitleText();
            SetButtonsText();
            SetMemberList();
        });
    }

    private void SetMemberList()
    {
        CreateMemberList();
        // The first entry of the corps query is treated as this player's guild.
        guildData = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.GetDataByIndex(0);
        // The player's own row is found by login uid; a position value of 3 or higher hides the
        // review tab.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query_Member().corps_member.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid).position >= 3)
        {
            reViewTab_btn.SetActive(false);
        }
        // With CanJoin and a level_limit of 20, this yields the LevelLimitTip text followed by the
        // LimitLevel text formatted with a red "20".
        string setting = ElneRo.Localization.GetString(keyList["LevelLimitTip"]) + GetGuildSettingText(GetGuildSetting(guildData.corps_type), guildData.level_limit);
        settingTip_text.text = setting;
        guildView_obj.GetComponent<Guild_View>().SetAuthority(ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query_Member().corps_member.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid).position);
        guildView_obj.GetComponent<Guild_View>().SetGuildViewInfo(true, ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.GetKeyByIndex(0), ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.GetDataByIndex(0));
        guildView_obj.GetComponent<Guild_View>().SetButtons(true, ENUM.PageType.GuildList);
        // Ends on the guild page, which also resets both timers and shows the guild views.
        ChangePage(ENUM.PageType.Guild);
    }

    private void SetTabText(GameObject tab_btn, string key)
    {
        tab_btn.GetComponent<Text>("Tab_Text").text = ElneRo.Localization.GetString(key);
    }

    private void SetTitleText()
    {
        listTitle_obj.GetComponent<Text>("TitleName_Text").text = ElneRo.Localization.GetString(keyList["Position"]);
        listTitle_obj.GetComponent<Text>("TitleLevel_Text").text = ElneRo.Localization.GetString(keyList["Level"]);
        listTitle_obj.GetComponent<Text>("TitleLoginTime_Text").text = ElneRo.Localization.GetString(keyList["LoginTime"]);
        reViewTitle_obj.GetComponent<Text>("TitleName_Text").text = ElneRo.Localization.GetString(keyList["Name"]);
        reViewTitle_obj.GetComponent<Text>("TitleLevel_Text").text = ElneRo.Localization.GetString(keyList["Level"]);
        reViewTitle_obj.GetComponent<Text>("TitlePower_Text").text = ElneRo.Localization.GetString(keyList["Power"]);
        reViewTitle_obj.GetComponent<Text>("TitleLoginTime_Text").text = ElneRo.Localization.GetString(keyList["LoginTime"]);
    }

    private void SetButtonsText()
    {
        send_btn.GetComponent<Text>("Btn_Text").text = ElneRo.Localization.GetString(keyList["SendMessage"]);
        refresh_btn.GetComponent<Text>("Btn_Text").text = ElneRo.Localization.GetString(keyList["Refresh"]);
        allOK_btn.GetComponent<Text>("Btn_Text").text = ElneRo.Localization.GetString(keyList["ALL_OK"]);
        allCancel_btn.GetComponent<Text>("Btn_Text").text = ElneRo.Localization.GetString(keyList["ALL_Canel"]);
        setting_btn.GetComponent<Text>("Btn_Text").text = ElneRo.Localization.GetString(keyList["GuildSetting"]);
    }

    private void UpdateRefreshBtn()
    {
        // White while refresh is allowed, gray during the cooldown.
        Color color = isCanRefresh ? Color.white : Color.gray;
        refresh_btn.GetComponent<Image>("Btn_Image").color = color;
        refresh_btn.GetComponent<Text>("Btn_Text").color = color;
    }

    /// <summary>
    /// Sets the row at index to newPos; when newPos is 1, the row at index 0 then takes the value
    /// chosen by GetNewPosition.
    /// </summary>
    public void UpdatePosition(int index, int newPos)
    {
        memberList[index].GetComponent<Member_OneSlot>().UpdatePosition(newPos);
        if(newPos == 1)
        {
            memberList[0].GetComponent<Member_OneSlot>().UpdatePosition(GetNewPosition());
        }
    }

    /// <summary>
    /// Counts rows at position 2 and at position 3, then returns the first of 2 or 3 that holds
    /// fewer than three rows, else 4. For example, three rows at 2 and one row at 3 give 3; three
    /// at each give 4.
    /// </summary>
    private int GetNewPosition()
    {
        int directorCount = 0;
        int memberCount = 0;
        for (int i = 0; i < memberList.Count; i++)
        {
            if(memberList[i].GetComponent<Member_OneSlot>().GetPosition() == 2)
            {
                directorCount++;
            }
            else if(memberList[i].GetComponent<Member_OneSlot>().GetPosition() == 3)
            {
                memberCount++;
            }
        }
        if(directorCount < 3)
        {
            return 2;
        }
        else if(memberCount < 3)
        {
            return 3;
        }
        else
        {
            return 4;
        }
    }

    /// <summary>
    /// Keeps the input field's text equal to what its text component shows when editing ends.
    /// </summary>
    public void CheckMessage(Text text)
    {
        message_input.text = text.text;
    }

    /// <summary>
    /// Returns rich text with color tags; any value outside the three cases gives an empty string,
    /// leaving the tip as the prefix alone.
    /// </summary>
    private string GetGuildSettingText(ENUM.GuildSetting setting, int limitlevel)
    {
        switch (setting)
        {
            case ENUM.GuildSetting.CanJoin:
                return ElneRo.Localization.GetString(keyList["LimitLevel"], "<color=#ff3000>" + limitlevel + "</color>");

            case ENUM.GuildSetting.CanNotJoin:
                return "<color=#ff3000>" + ElneRo.Localization.GetString(keyList["CanNotJoin"]) + "</color>";

            case ENUM.GuildSetting.Free:
                return "<color=#60fdfb>" + ElneRo.Localization.GetString(keyList["Free"]) + "</color>";
        }
        return string.Empty;
    }
    #endregion

    #region ----List----
    private void CreateMemberList()
    {
        // Earlier rows go back to the pool first, so repeated calls do not stack duplicates.
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIST_ITEM_TAG, memberList);
        for (int i = 0; i < ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query_Member().corps_member.Count; i++)
        {
            GameObject memberOneSlot = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(LIST_ITEM_TAG, memberOneSlot_obj, memberList);
            memberOneSlot.GetComponent<Member_OneSlot>().SetInfo(true, ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query_Member().corps_member.GetKeyByIndex(i));
            // The index stored as the name is parsed back in OnClickMember.
            memberOneSlot.name = i.ToString();
            // Removing before adding leaves exactly one OnClickMember handler on a pooled object
            // that is reused.
            EventListenerScroll.Get(memberOneSlot).onClick -= OnClickMember;
            EventListenerScroll.Get(memberOneSlot).onClick += OnClickMember;
            memberOneSlot.SetActive(true);
        }

    }

    private void CreateWaitingList()
    {
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(WAIT_ITEM_TAG, waitingList);
        for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Application_Query().corps_application_query.Count; i++)
        {
            GameObject playerOneSlot = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(WAIT_ITEM_TAG, playerOneSlot_obj, waitingList);
            playerOneSlot.GetComponent<Member_OneSlot>().SetInfo(false, MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Application_Query().corps_application_query.GetKeyByIndex(i));
            playerOneSlot.name = i.ToString();
            EventListenerScroll.Get(playerOneSlot).onClick -= OnClickMember;
            EventListenerScroll.Get(playerOneSlot).onClick += OnClickMember;
            playerOneSlot.SetActive(true);
        }
        // Gray approve and cancel buttons signal an empty list; OnClickFunction also checks
        // waitingList.Count before sending either request.
        if(waitingList.Count > 0)
        {
            SetButtonColor(Color.white);
        }
        else
        {
            SetButtonColor(Color.gray);
        }
    }

    private void SetButtonColor(Color color)
    {
        allOK_btn.GetComponent<Image>("Image").color = color;
        allOK_btn.GetComponent<Text>("Btn_Text").color = color;
        allCancel_btn.GetComponent<Image>("Image").color = color;
        allCancel_btn.GetComponent<Text>("Btn_Text").color = color;
    }

    public void RemoveWaitingPlayer(int index)
    {
        // Only the pooled object is despawned; waitingList keeps its entry, so the other rows'
        // indices stay the same.
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.Despawn(WAIT_ITEM_TAG, waitingList[index], true);
    }

    public void RemoveMember(int index)
    {
        // As with applicants, only the pooled row is despawned and memberList keeps its entry.
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.Despawn(LIST_ITEM_TAG, memberList[index], true);
    }

    public void UpdateGuildPersons()
    {
        guildView_obj.GetComponent<Guild_View>().UpdatePersons();
    }

    private void CreateMessageList()
    {
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SYSTEM_MSG_ITEM_TAG, systemMsgList);
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PLAYER_MSG_ITEM_TAG, playerMsgList);
        // Every row is rebuilt from the cached message data on each fetch.
        mDic.Clear();
        string year = string.Empty;
        APIClass.System_Corps_Get_Message.message_data data = new APIClass.System_Corps_Get_Message.message_data();
        foreach (string key in ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Get_Message().corps_get_message_data.data_Dict.Keys)
        {
            // Keys must stay distinct after conversion to int, because Dictionary.Add throws on a
            // repeat.
            mDic.Add(ElneRo.Utility.LoadInt(key, 0), ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Get_Message().corps_get_message_data.GetData(key));
        }
        // Numeric order puts key 9 before key 10, where ordering the string keys would put "10"
        // first.
        mDic = mDic.OrderBy(o => o.Key).Select(p => p).ToDictionary(p => p.Key, p => p.Value);
        foreach (int key in mDic.Keys)
        {
            data = mDic[key];
            GameObject messageOneSlot = null;
            DateTime date = data.create_date.ReturnTimestamp();
            // A date header row is inserted whenever the formatted month and day differ from the
            // last header; `year` holds that last header text. Two messages on one day and one on
            // the next give header, message, message, header, message.
            string day = Localization.GetString(keyList["Date"], date.Month.ToString("00"), date.Day.ToString("00"));
            if (year != day)
            {
                messageOneSlot = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SYSTEM_MSG_ITEM_TAG, systemMsgOneSlot_obj, systemMsgList);
                messageOneSlot.GetComponent<Text>().text = ElneRo.Localization.GetString(keyList["Date"], date.Month.ToString("00"), date.Day.ToString("00"));
                year = messageOneSlot.GetComponent<Text>().text;
                messageOneSlot.SetActive(true);
            }
            messageOneSlot = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(PLAYER_MSG_ITEM_TAG, playerMsgOneSlot_obj, playerMsgList);
            messageOneSlot.GetComponent<Text>().text = data.corps_message;
            messageOneSlot.GetComponent<Text>("Name_Text").text = ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetNickName(data.nickname);
            // Two-digit hour and minute, joined by a full-width colon.
            messageOneSlot.GetComponent<Text>("Time_Text").text = date.Hour.ToString("00") + "：" + date.Minute.ToString("00");
            messageOneSlot.SetActive(true);
        }
        // Layout is forced so the new rows are measured before scrolling; 0 on
        // verticalNormalizedPosition is the bottom, where the newest message sits, and the second
        // force applies that scroll.
        Canvas.ForceUpdateCanvases();
        msg_scroll.verticalNormalizedPosition = 0;
        Canvas.ForceUpdateCanvases();
    }

    public void UpdateIcon(string id)
    {
        // Writes to GameAPI's cached guild data, so later reads of the corps query show the new
        // icon, then updates the view.
        ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Corps_Query().corps_query_data.GetDataByIndex(0).corps_icon = id;
        guildView_obj.GetComponent<Guild_View>().SetIcon(id);
    }

    public void UpdateName(string name)
    {
        // Changes only the displayed name; the cached data is left as it is.
        guildView_obj.GetComponent<Guild_View>().SetGuildName(name);
    }

    public void UpdateSetting(ENUM.GuildSetting setting, int limitlevel)
    {
        // Updating the cache makes the next settings popup open with these values.
        guildData.corps_type = (int)setting;
        guildData.level_limit = limitlevel;
        string settingStr = ElneRo.Localization.GetString(keyList["LevelLimitTip"]) + GetGuildSettingText(setting, limitlevel);
        settingTip_text.text = settingStr;
    }

    private ENUM.GuildSetting GetGuildSetting(int type)
    {
        // Enum.Parse also accepts a numeric string with no matching named member, and that value
        // then falls to the empty string in GetGuildSettingText.
        return (ENUM.GuildSetting)Enum.Parse(typeof(ENUM.GuildSetting), type.ToString());
    }
    #endregion

    #region ----ChangePage----
    private void SelectEffect()
    {
        // Tweens alpha linearly from 0.5 to 1 over 0.75 seconds, with endless yoyo loops, so the
        // effect pulses between half and full opacity every 1.5 seconds.
        effectSequence = DOTween.Sequence();
        float alpha = 0.5f;
        effectSequence.Append(DOTween.To(
            () => alpha,
            x => alpha = x,
            1f,
            0.75f
        ).SetEase(Ease.Linear)
        .OnUpdate(() =>
        {
            selectEffect_obj.transform.SetAlpha(alpha);
        })).SetLoops(-1, LoopType.Yoyo);
    }

    private void ChangePage(ENUM.PageType page)
    {
        // nowPage must be set first because both state methods read it.
        nowPage = page;
        SetTabState();
        SetPageState();
    }

    //切換分頁時更新狀態
    private void SetTabState()
    {
        SetTabSprite(mainTab_btn, ENUM.PageType.Guild);
        SetTabSprite(msgBoardTab_btn, ENUM.PageType.MessageBoard);
        SetTabSprite(reViewTab_btn, ENUM.PageType.Review);
    }

    private void SetPageState()
    {
        // Entering the message board therefore always starts a full 60-second wait and a fresh
        // cooldown.
        refreshTime = 60.0f;
        coolTime = 1.0f;
        // The no-applicants tip is shown on every switch and hidden once an applicant fetch
        // succeeds.
        noWaitingTip_text.gameObject.SetActive(true);
        // The shared selection highlight stays hidden until the next row click moves it.
        selectEffect_obj.SetActive(false);
        listView_obj.SetActive(nowPage == ENUM.PageType.Guild);
        guildView_obj.SetActive(nowPage == ENUM.PageType.Guild);
        msgBoardView_obj.SetActive(nowPage == ENUM.PageType.MessageBoard);
        reviewView_obj.SetActive(nowPage == ENUM.PageType.Review);
    }

    // 設定Tab顏色
    private void SetTabSprite(GameObject tab_btn, ENUM.PageType targetPage)
    {
        // The tab for the current page gets the "02" sprite and the lighter text color; the others
        // get "01".
        Sprite sprite_Blue = (nowPage == targetPage) ? MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal02") : MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal01");
        // 判斷文字顏色
        string tabContentsColorString = (nowPage == targetPage) ? "FAF8D9FF" : "D8AB93FF";
        tab_btn.GetComponent<Text>("Tab_Text").color = Utility.HexToColor(tabContentsColorString);
        tab_btn.GetComponent<Image>("TabBg_Image").sprite = sprite_Blue;
    }

    private void KeyListInit()
    {
        // The Count guard makes repeated calls safe, because Add throws on a key that is already
        // present.
        if(keyList.Count == 0)
        {
            keyList.Add("GuildMain", "024000048");
            keyList.Add("MsgBoard", "024000049");
            keyList.Add("Review", "024000050");
            keyList.Add("Position", "024000106");
            keyList.Add("Name", "033000015");
            keyList.Add("Level", "001000026");
            keyList.Add("Power", "036000043");
            keyList.Add("LoginTime", "017000015");
            keyList.Add("SendMessage", "024000061");
            keyList.Add("Refresh", "016000010");
            keyList.Add("ALL_OK", "024000052");
            keyList.Add("ALL_Canel", "024000053");
            keyList.Add("GuildSetting", "024000054");
            keyList.Add("LevelLimitTip", "024000055");
            keyList.Add("LimitLevel", "024000107");
            keyList.Add("Free", "024000011");
            keyList.Add("CanNotJoin", "024000005");
            keyList.Add("NoWaiting", "024000057");
            keyList.Add("SystemTitle", "016000012");
            keyList.Add("Date", "024000060");
            keyList.Add("ADDALL_Success", "024000112");
            keyList.Add("MemberFull", "024000051");
            keyList.Add("CancelALL_Success", "024000113");
        }
    }

    #endregion

    #region ----ChangePage/Init----
    /// <summary>
    /// The public no-argument overload resets this view through Init, then calls ExitGuildSuccess
    /// on the Guild_Main panel.
    /// </summary>
    public void ChangePage()
    {
        Init();
        ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Guild_Main>(ENUM.GamePanelType.Guild, ENUM.PanelType.Main).ExitGuildSuccess();
    }

    #endregion

    #region ----Callback----

    /// <summary>
    /// On success this chains the member query, whose callback rebuilds the member list; on failure
    /// nothing happens.
    /// </summary>
    private void OnSystem_Corps_Query(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query_Member(OnSystem_Corps_Query_Member);
        }
    }

    private void OnSystem_Corps_Application_Query(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            CreateWaitingList();
            // The tip is hidden once an applicant fetch succeeds.
            noWaitingTip_text.gameObject.SetActive(false);
        }
    }

    private void OnSystem_Corps_Get_Message(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            CreateMessageList();
        }
    }

    /// <summary>
    /// The input is cleared only on success, so a failed send keeps the typed text; the board is
    /// then fetched again.
    /// </summary>
    private void OnSystem_Corps_Send_Message(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            message_input.text = string.Empty;
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Get_Message(OnSystem_Corps_Get_Message);
        }
    }

    private void OnSystem_Corps_Approved_All(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            string success = string.Empty;
            // userData is compared to 2, the value the approve-all click passes; any other value
            // shows the cancel-all message.
            success = (ElneRo.Utility.LoadInt(userData, 0) == 2) ? ElneRo.Localization.GetString(keyList["ADDALL_Success"]) : ElneRo.Localization.GetString(keyList["CancelALL_Success"]);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), success, MessageType.Confirm);
            // The applicant list is requested again so that handled players drop out of the rows.
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Application_Query(OnSystem_Corps_Application_Query);
        }
    }

    private void OnSystem_Corps_Query_Member(bool isSuccess, int errorCode, object userData)
    {
        if(isSuccess)
        {
            SetMemberList();
        }
    }

    #endregion

    #region ----Init----
    public void Init()
    {
        // Returns every row to the pool and resets page, timers, lists and tween before the view
        // is rebuilt.
        noWaitingTip_text.gameObject.SetActive(true);
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(LIST_ITEM_TAG, memberList);
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(WAIT_ITEM_TAG, waitingList);
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SYSTEM_MSG_ITEM_TAG, systemMsgList);
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(PLAYER_MSG_ITEM_TAG, playerMsgList);
        // Switching back to the guild page also resets the timers before they are set again below.
        ChangePage(ENUM.PageType.Guild);
        refreshTime = 60.0f;
        coolTime = 1.0f;
        isCanRefresh = true;
        mDic.Clear();
        memberList.Clear();
        waitingList.Clear();
        systemMsgList.Clear();
        playerMsgList.Clear();
        // Kill(true) completes the tween before killing it.
        effectSequence.Kill(true);
        KeyListInit();
    }

    #endregion

    #region ----OnClick----
    private void OnClickFunction(GameObject btn)
    {
        if (btn == mainTab_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            _main.SetPageType(5);
            ChangePage(ENUM.PageType.Guild);
            // Returning to the main tab re-fetches members, and OnSystem_Corps_Query_Member
            // rebuilds the rows.
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Query_Member(OnSystem_Corps_Query_Member);
        }

        else if (btn == msgBoardTab_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            _main.SetPageType(6);
            ChangePage(ENUM.PageType.MessageBoard);
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Get_Message(OnSystem_Corps_Get_Message);
        }

        else if (btn == reViewTab_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
            _main.SetPageType(7);
            ChangePage(ENUM.PageType.Review);
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Application_Query(OnSystem_Corps_Application_Query);
        }

        else if (btn == allOK_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            if (waitingList.Count > 0)
            {
                // 2 is passed twice; OnSystem_Corps_Approved_All reads the value back from
                // userData to choose its message.
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Approved_All(2, OnSystem_Corps_Approved_All, false, 2);
            }
            else
            {
                //無人可以處理
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString("024000118"), ElneRo.MessageType.Confirm);
            }
        }

        else if (btn == allCancel_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            if (waitingList.Count > 0)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Approved_All(3, OnSystem_Corps_Approved_All, false, 3);
            }
            else
            {
                //無人可以處理
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString("024000118"), ElneRo.MessageType.Confirm);
            }
        }

        else if (btn == setting_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The popup opens with the setting and level limit currently cached in guildData.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.ApplyGuildLimitSetting, GetGuildSetting(guildData.corps_type), guildData.level_limit);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ApplyGuildLimitSetting);
        }

        else if (btn == send_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Sends whatever the input currently holds, including an empty string.
            MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Send_Message(message_input.text, OnSystem_Corps_Send_Message);
        }
        else if (btn == refresh_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Clicks during the cooldown only play the sound.
            if (isCanRefresh)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.System_Corps_Get_Message(OnSystem_Corps_Get_Message);
                isCanRefresh = false;
                UpdateRefreshBtn();
            }
        }
    }

    private void OnClickMember(GameObject btn)
    {
        // int.Parse throws if the row's name is not a number.
        int index = int.Parse(btn.name);
        // Member rows and applicant rows share the same index names, so the object must match the
        // entry at that index in one of the two lists; an applicant row named "0" fails against
        // memberList[0] but matches waitingList[0].
        if((index < memberList.Count && btn == memberList[index]) || (index < waitingList.Count && btn == waitingList[index]))
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            selectEffect_obj.SetActive(true);
            // A single shared highlight object is handed to the clicked row, so only one row shows
            // as selected at a time.
            btn.GetComponent<Member_OneSlot>().SetSelect(selectEffect_obj);
        }
    }
    #endregion
}
