/*
 * Drives the in-game chat popup: it shows message bubbles for the World, Guild, Private and System
 * channels held by the ChatManager singleton, and lets the player send messages and act on other
 * players. Opening runs In, which hooks the manager callbacks, optionally refreshes the blacklist,
 * checks the chat ban, then StartUp clears bubbles, selects the World tab and finally calls
 * base.In. Bubbles come from a pool and are tracked in a dictionary and a list that Reset and
 * PopulateMessage keep in step. Tapping a bubble opens a small player popup whose buttons act on
 * m_CurrentMessage. Sending applies a five-second World cooldown and a ban check, and echoes
 * private messages into the local chat store.
 */
using DG.Tweening;
using ENUM;
using ElneRo;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Popup_Chat : GamePanel
{
    public GameObject chat_Obj;
    public GameObject close_Button;
    public GameObject send_Button;
    public GameObject sticker_Button;
    public GameObject[] tab_Buttons;

    public GameObject addFriend_Button;
    public GameObject blacklist_Button;
    public GameObject playerInfo_Button;
    public GameObject privateMessage_Button;

    public Transform loading_Transform;
    public ScrollRect scroll_Rect;
    public InputField chat_InputField;
    public InputField name_InputField;

    string m_PlayerName;
    string m_GuildName;
    string m_UID;
    string m_ServerID;

    ChatManager.Channel m_CurrentChannel;

    #region 氣泡框控制
    /// <summary>
    /// Maps "name_timestamp" to the spawned bubble, so PopulateMessage can skip messages already on
    /// screen when it is called again for the same channel.
    /// </summary>
    Dictionary<string, GameObject> m_ChatObjDict = new Dictionary<string, GameObject>();
    /// <summary>
    /// Holds the same bubbles as m_ChatObjDict in spawn order; index 0 is the oldest and is the one
    /// evicted when the bubble count reaches ChatManager.MAX_CHAT.
    /// </summary>
    List<GameObject> m_ChatObjList = new List<GameObject>();
    #endregion

    /// <summary>
    /// Tab GameObjects must be named this prefix plus a ChatManager.Channel name, such as
    /// "Tab_World"; LanguageCheck, SetButton, OnNotification and OnTab all match tabs by that name.
    /// </summary>
    readonly string TAB = "Tab_";

    readonly string CHAT_ITEM_TAG = "CHAT_ITEM_TAG";
    readonly string SYSTEM_MESSAGE_TAG = "SYSTEM_MESSAGE_TAG";

    readonly string TAB_OFF = "common_tab_horizontal01";
    readonly string TAB_ON = "common_tab_horizontal02";

    /// <summary>
    /// Minimum number of seconds between two World channel sends, checked in OnClick against
    /// m_WorldTimestamp.
    /// </summary>
    readonly float CD = 5F;

    bool m_HasInit;
    /// <summary>
    /// When true, each newly spawned bubble snaps the list to the bottom; OnPress clears it while
    /// the player holds the scroll view and sets it again only if they release at the bottom.
    /// </summary>
    bool m_CanResetScroll;

    Sequence m_PopupSequence;

    public RectTransform popupInfo_Rect;

    /// <summary>
    /// Message whose sender was last tapped; OnUser sets it and the popup buttons handled in OnInfo
    /// read its uid and name.
    /// </summary>
    string m_CurrentUID;

    ChatManager.Message m_CurrentMessage;

    /// <summary>
    /// UTC timestamp of the last World send that passed the cooldown; zero means no World message
    /// has been sent yet, so the first one is never delayed.
    /// </summary>
    long m_WorldTimestamp;

    private void Start()
    {
        // Close, send and sticker share OnClick, and the four popup buttons share OnInfo, so each
        // handler tells its sender apart by comparing the GameObject.
        EventListener.Get(close_Button).onClick = OnClick;
        EventListener.Get(send_Button).onClick = OnClick;
        EventListener.Get(sticker_Button).onClick = OnClick;

        EventListener.Get(scroll_Rect.gameObject).onPress = OnPress;

        EventListener.Get(addFriend_Button).onClick = OnInfo;
        EventListener.Get(blacklist_Button).onClick = OnInfo;
        EventListener.Get(playerInfo_Button).onClick = OnInfo;
        EventListener.Get(privateMessage_Button).onClick = OnInfo;

        foreach (GameObject obj in tab_Buttons)
        {
            EventListener.Get(obj).onClick = OnTab;
        }

        // Spins the loading icon forever at one turn per second; StartUp and OnConnect only toggle
        // its visibility.
        loading_Transform.DORotate(new Vector3(0F, 0F, -360F), 1F, RotateMode.FastBeyond360).SetEase(Ease.Linear).SetLoops(-1);

        // Both fields are checked when editing ends, which lets the System channel restore its
        // fixed notice text in the chat field.
        name_InputField.onEndEdit.AddListener(a => ValueCheck(name_InputField));
        chat_InputField.onEndEdit.AddListener(a => ValueCheck(chat_InputField));
    }

    /// <summary>
    /// Assigning the handlers, rather than adding to them, replaces whatever another owner had set
    /// on the manager. The panel only becomes visible through StartUp after CheckBan succeeds; if
    /// the blacklist or the ban request fails, base.In is never called.
    /// </summary>
    public override void In()
    {
        //Add event listener
        MonoBehaviourSingleton<ChatManager>.Instance.onMessage = PopulateMessage;
        MonoBehaviourSingleton<ChatManager>.Instance.onConnect = OnConnect;
        MonoBehaviourSingleton<ChatManager>.Instance.onNotification = OnNotification;
        MonoBehaviourSingleton<ChatManager>.Instance.onGuildNotice = OnGuildNotice;

        MonoBehaviourSingleton<ChatManager>.Instance.CheckNotification();

        LanguageCheck();

        // A blacklist refresh is requested first when GameManager flags it; the flag is cleared
        // only on success, so a failed refresh is retried the next time the panel opens.
        if (MonoBehaviourSingleton<GameManager>.Instance.ShouldCheckBL)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Blacklist((isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    MonoBehaviourSingleton<GameManager>.Instance.SetShouldCheckBL(false);
                    CheckBan();
                }
            });
        }
        else
        {
            CheckBan();
        }
    }

    /// <summary>
    /// Fills every button, placeholder and tab label with localized text.
    /// </summary>
    void LanguageCheck()
    {
        Utility.GetComponent<Text>(addFriend_Button, "Btn_Text").text = Localization.GetString("015000100");
        Utility.GetComponent<Text>(blacklist_Button, "Btn_Text").text = Localization.GetString("015000101");
        Utility.GetComponent<Text>(playerInfo_Button, "Btn_Text").text = Localization.GetString("015000102");
        Utility.GetComponent<Text>(privateMessage_Button, "Btn_Text").text = Localization.GetString("015000103");

        Utility.GetComponent<Text>(send_Button, "Btn_Text").text = Localization.GetString("015000097");
        Utility.GetComponent<Text>(sticker_Button, "Btn_Text").text = Localization.GetString("015000098");

        Utility.GetComponent<Text>(chat_InputField.gameObject, "Placeholder").text = Localization.GetString("015000099");
        Utility.GetComponent<Text>(name_InputField.gameObject, "Title_Text").text = Localization.GetString("015000117");

        foreach (GameObject obj in tab_Buttons)
        {
            // Enum.Parse throws if a tab's name, once the prefix is removed, is not a Channel
            // name; a channel without a case here leaves the key empty.
            string tabName = obj.name.Replace(TAB, string.Empty);
            string text = string.Empty;

            switch ((ChatManager.Channel)Enum.Parse(typeof(ChatManager.Channel), tabName))
            {
                case ChatManager.Channel.World:
                    text = "015000093";
                    break;
                case ChatManager.Channel.Guild:
                    text = "015000094";
                    break;
                case ChatManager.Channel.Private:
                    text = "015000095";
                    break;
                case ChatManager.Channel.System:
                    text = "015000096";
                    break;
            }

            Utility.GetComponent<Text>(obj, "Text").text = Localization.GetString(text);
        }
    }

    /// <summary>
    /// Queries the ban state; a banned player still gets the chat opened after a confirm message,
    /// and World sends are then blocked in OnClick.
    /// </summary>
    void CheckBan()
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Chatroom_Ban((isSuccess, errorCode, userData) =>
        {
            if (isSuccess)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Chatroom_Ban().is_ban)
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000115"), MessageType.Confirm);
                }

                StartUp();
            }
        });
    }
    /// <summary>
    /// Reset runs before SetTab so stale bubbles are gone; the spinner shows only while the manager
    /// is not yet connected.
    /// </summary>
    void StartUp()
    {
        Reset();
        SetTab(ChatManager.Channel.World);

        loading_Transform.gameObject.SetActive(!MonoBehaviourSingleton<ChatManager>.Instance.IsConnected);

        base.In();
    }

    /// <summary>
    /// Clears the popup and returns every bubble to the pool when the panel closes, so the next In
    /// starts empty.
    /// </summary>
    protected override void OnOut()
    {
        Reset();
    }

    public void OnConnect()
    {
        if (loading_Transform.gameObject.activeSelf)
        {
            loading_Transform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Switches the visible channel: it updates the manager's current channel, clears that
    /// channel's red dot, rebuilds the bubbles from the top and sets the input fields for the
    /// channel. For example, choosing Private shows the name field and enables send; choosing
    /// System shows the fixed notice text and greys out the send button.
    /// </summary>
    void SetTab(ChatManager.Channel channel)
    {
        // If the manager is already on this channel, only the local field is synced and any
        // missing bubbles are populated. Returning here avoids resetting the bubbles.
        if (MonoBehaviourSingleton<ChatManager>.Instance.CurrentChannel == MonoBehaviourSingleton<ChatManager>.Instance.ChannelDict[channel])
        {
            m_CurrentChannel = channel;
            PopulateMessage();
            return;
        }

        // When the Guild channel's id equals the server id, the Guild tab is not switched to;
        // SetButton also removes its click handler in that state.
        if (channel == ChatManager.Channel.Guild && MonoBehaviourSingleton<ChatManager>.Instance.ChannelDict[channel].Equals(MonoBehaviourSingleton<ChatManager>.Instance.ServerID))
        {
            return;
        }

        MonoBehaviourSingleton<ChatManager>.Instance.SetCurrentChannel(MonoBehaviourSingleton<ChatManager>.Instance.ChannelDict[channel]);
        MonoBehaviourSingleton<ChatManager>.Instance.SetNotification(channel, false);

        m_CurrentChannel = channel;

        // Reset after switching is required; otherwise PopulateMessage would keep the previous
        // channel's bubbles, since its keys do not include the channel.
        Reset();
        SetButton(channel);

        // Zero on verticalNormalizedPosition is the bottom of the list, where the newest messages
        // are placed.
        scroll_Rect.verticalNormalizedPosition = 0F;

        PopulateMessage();

        if (channel == ChatManager.Channel.Private)
        {
            name_InputField.gameObject.SetActive(true);
        }
        else
        {
            name_InputField.gameObject.SetActive(false);
        }

        if (channel == ChatManager.Channel.System)
        {
            chat_InputField.text = Localization.GetString("015000110");
            Utility.GetComponent<Image>(send_Button, "Btn_Image").color = Color.grey;
        }
        else
        {
            chat_InputField.text = string.Empty;
            Utility.GetComponent<Image>(send_Button, "Btn_Image").color = Color.white;
        }
    }

    /// <summary>
    /// Highlights the tab for the given channel with the TAB_ON sprite and white text, and gives
    /// all others TAB_OFF and the hex tint. It also re-evaluates whether the Guild tab is
    /// clickable, which OnGuildNotice relies on after the guild changes.
    /// </summary>
    void SetButton(ChatManager.Channel channel)
    {
        foreach (GameObject obj in tab_Buttons)
        {
            Image image = Utility.GetComponent<Image>(obj, "Tab_Image");
            Text text = Utility.GetComponent<Text>(obj, "Text");

            string path = obj.name == TAB + channel.ToString() ? TAB_ON : TAB_OFF;
            Color color = obj.name == TAB + channel.ToString() ? Color.white : Utility.HexToColor("d8ab93");

            if (obj.name == TAB + ChatManager.Channel.Guild.ToString())
            {
                if (MonoBehaviourSingleton<ChatManager>.Instance.ChannelDict[ChatManager.Channel.Guild].Equals(MonoBehaviourSingleton<ChatManager>.Instance.ServerID))
                {
                    EventListener.Get(obj).onClick = null;
                }
                else
                {
                    EventListener.Get(obj).onClick = OnTab;
                }
            }

            image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(path);
            text.color = color;
        }
    }

    /// <summary>
    /// Hides the player popup, turns auto-scroll back on and despawns every tracked bubble before
    /// clearing both collections, keeping the dictionary and list in step.
    /// </summary>
    void Reset()
    {
        CloseInfo();

        m_CanResetScroll = true;

        foreach (GameObject chatObj in m_ChatObjList)
        {
            MonoBehaviourSingleton<PoolManager>.Instance.Despawn(CHAT_ITEM_TAG, chatObj);
        }

        m_ChatObjDict.Clear();
        m_ChatObjList.Clear();
    }

    /// <summary>
    /// For the chat field on the System channel, any typed text is replaced by the fixed notice.
    /// For the name field, a non-empty name is sent to Player_Chatroom_Check with no callback.
    /// </summary>
    void ValueCheck(InputField target)
    {
        if (target == chat_InputField)
        {
            if (m_CurrentChannel == ChatManager.Channel.System)
            {
                chat_InputField.text = Localization.GetString("015000110");
            }
        }
        else if (target == name_InputField)
        {
            if (Utility.StringCheck(name_InputField.text))
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Chatroom_Check(name_InputField.text, null);
            }
        }
    }

    /// <summary>
    /// Removes one bubble from both collections; the loop stops right after Remove, so the
    /// dictionary is never enumerated after it has been changed.
    /// </summary>
    void RemoveGameObject(GameObject obj)
    {
        foreach (string key in m_ChatObjDict.Keys)
        {
            if (m_ChatObjDict[key] == obj)
            {
                m_ChatObjDict.Remove(key);
                break;
            }
        }

        m_ChatObjList.Remove(obj);
    }

    #region Populate
    /// <summary>
    /// 初次進來聊天室或是切換頫道時會呼叫
    /// </summary>
    void PopulateMessage()
    {
        // No current channel id on the manager means there is nothing to show yet.
        if (!Utility.StringCheck(MonoBehaviourSingleton<ChatManager>.Instance.CurrentChannel))
        {
            return;
        }

        MonoBehaviourSingleton<ChatManager>.Instance.CheckChatDict();
        List<ChatManager.Message> messageList = MonoBehaviourSingleton<ChatManager>.Instance.ChatDict[MonoBehaviourSingleton<ChatManager>.Instance.CurrentChannel];

        foreach (ChatManager.Message message in messageList)
        {
            // The dedup key joins sender name and timestamp, so a second message from the same
            // name with the same timestamp is treated as already shown.
            string chatKey = message.name + "_" + message.timestamp;

            if (!m_ChatObjDict.ContainsKey(chatKey))
            {
                // With the count at MAX_CHAT, the oldest bubble is despawned before a new one is
                // spawned, so the screen never holds more than the cap; for example, when the cap
                // is reached the next message removes m_ChatObjList[0] and appends itself at the
                // end.
                if (m_ChatObjDict.Count >= ChatManager.MAX_CHAT)
                {
                    GameObject chatObj = m_ChatObjList[0];

                    MonoBehaviourSingleton<PoolManager>.Instance.Despawn(CHAT_ITEM_TAG, chatObj);
                    RemoveGameObject(chatObj);
                }

                // The pooled copy of the chat_Obj template is put under the template's parent so
                // it lands in the same scroll content, and its scale is reset to one after
                // reparenting.
                GameObject obj = MonoBehaviourSingleton<PoolManager>.Instance.Spawn(CHAT_ITEM_TAG, chat_Obj);
                obj.name = message.timestamp.ToString();
                obj.transform.SetParent(chat_Obj.transform.parent);
                obj.transform.localScale = Vector3.one;

                // OnUser is passed to the slot, which later calls it with the tapped message and a
                // screen position.
                obj.GetComponent<Chat_OneSlot>().SetInfo(message, OnUser);
                obj.SetActive(true);

                m_ChatObjDict.Add(chatKey, obj);
                m_ChatObjList.Add(obj);

                // Only snaps to the bottom while the player is not holding or reading older
                // messages.
                if (m_CanResetScroll)
                {
                    scroll_Rect.verticalNormalizedPosition = 0F;
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// 展示玩家資料時會呼叫
    /// </summary>
    void OnUser(ChatManager.Message message, Vector2 position)
    {
        if (message.uid.Equals(MonoBehaviourSingleton<ChatManager>.Instance.UID))
        {
            return;
        }

        m_CurrentMessage = message;

        // A popup animation still running is killed and the scale reset to zero, so the new popup
        // always grows from nothing.
        if (m_PopupSequence != null && m_PopupSequence.IsPlaying())
        {
            m_PopupSequence.Kill();
            CloseInfo();
        }

        GameObject obj = popupInfo_Rect.gameObject;
        Text name_Text = Utility.GetComponent<Text>(obj, "Name_Text");

        name_Text.text = message.name;

        // Add friend is hidden when the sender is already a friend, and blacklist is hidden when
        // the sender is already blacklisted.
        addFriend_Button.SetActive(!MonoBehaviourSingleton<GameAPI>.Instance.GetFriend_List().friend_list_data.ContainsKey(message.uid));
        blacklist_Button.SetActive(!MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist().list.ContainsKey(message.uid));

        // The world position is set from the screen point, then local z is forced to zero so the
        // popup stays on the canvas plane.
        popupInfo_Rect.position = new Vector3(position.x, position.y);
        popupInfo_Rect.localPosition = new Vector3(popupInfo_Rect.localPosition.x, popupInfo_Rect.localPosition.y, 0);

        m_PopupSequence = DOTween.Sequence();
        m_PopupSequence.Append(popupInfo_Rect.DOScale(Vector3.one, 0.25F).SetEase(Ease.OutBack));
    }

    /// <summary>
    /// Hiding is done by scale alone; the popup object stays active and OnUser scales it back up.
    /// </summary>
    void CloseInfo()
    {
        popupInfo_Rect.localScale = Vector3.zero;
    }

    #region event method
    /// <summary>
    /// Shows or hides the red dot on the tab whose name matches the channel.
    /// </summary>
    void OnNotification(ChatManager.Channel channel, bool isOn)
    {
        foreach (GameObject obj in tab_Buttons)
        {
            if (obj.name.Equals(TAB + channel.ToString()))
            {
                Utility.GetGameObject(obj, "RedPoint_Image").SetActive(isOn);
            }
        }
    }

    /// <summary>
    /// Handles losing the guild: an empty guild name moves a player on the Guild tab to World, or
    /// otherwise refreshes the tabs so the Guild tab loses its click handler, then shows a notice.
    /// </summary>
    void OnGuildNotice()
    {
        if (!Utility.StringCheck(MonoBehaviourSingleton<ChatManager>.Instance.GuildName))
        {
            if (m_CurrentChannel == ChatManager.Channel.Guild)
            {
                SetTab(ChatManager.Channel.World);
            }
            else
            {
                SetButton(m_CurrentChannel);
            }

            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000119"), MessageType.Confirm);
        }
    }
    #endregion

    #region onClick
    /// <summary>
    /// Tab clicks do nothing while disconnected or when the tab name already matches the prefix
    /// plus the manager's current channel id; otherwise the enum value whose tab name matches is
    /// passed to SetTab.
    /// </summary>
    void OnTab(GameObject obj)
    {
        if (!MonoBehaviourSingleton<ChatManager>.Instance.IsConnected)
        {
            return;
        }

        if ((TAB + MonoBehaviourSingleton<ChatManager>.Instance.CurrentChannel).Equals(obj.name))
        {
            return;
        }

        foreach (ChatManager.Channel channel in Enum.GetValues(typeof(ChatManager.Channel)))
        {
            if ((TAB + channel.ToString()).Equals(obj.name))
            {
                SetTab(channel);
            }
        }
    }

    /// <summary>
    /// A press on the scroll view also closes the player popup. Auto-scroll is paused while pressed
    /// and resumed on release only if the list is at the bottom, so reading history is not
    /// interrupted by incoming messages.
    /// </summary>
    public void OnPress(GameObject obj, bool isPressed)
    {
        if (obj == scroll_Rect.gameObject)
        {
            CloseInfo();

            if (isPressed)
            {
                m_CanResetScroll = false;
            }
            else if (!isPressed && scroll_Rect.verticalNormalizedPosition <= 0F)
            {
                m_CanResetScroll = true;
            }
        }
    }

    /// <summary>
    /// Popup buttons act on m_CurrentMessage while connected. Each request clears the stored
    /// message on success, and the private message button fills the name field and switches to the
    /// Private tab.
    /// </summary>
    void OnInfo(GameObject obj)
    {
        if (!MonoBehaviourSingleton<ChatManager>.Instance.IsConnected)
        {
            return;
        }

        CloseInfo();

        if (obj == addFriend_Button)
        {
            if (m_CurrentMessage != null && Utility.StringCheck(m_CurrentMessage.uid))
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Friend_Apply(m_CurrentMessage.uid, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        m_CurrentMessage = null;

                        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000107"), MessageType.Confirm);
                    }
                });
            }
        }
        else if (obj == blacklist_Button)
        {
            if (m_CurrentMessage != null && Utility.StringCheck(m_CurrentMessage.uid))
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Blacklist_Add(m_CurrentMessage.uid, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        // Besides asking for a full blacklist refresh next time, the uid is added
                        // locally at once so OnUser hides the blacklist button for this player
                        // right away.
                        MonoBehaviourSingleton<GameManager>.Instance.SetShouldCheckBL(true);

                        MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist().list.data_Dict.Add(m_CurrentMessage.uid, null);
                        m_CurrentMessage = null;

                        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000106"), MessageType.Confirm);
                    }
                });
            }
        }
        else if (obj == playerInfo_Button)
        {
            if (m_CurrentMessage != null && Utility.StringCheck(m_CurrentMessage.uid))
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_User_Info(m_CurrentMessage.uid, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.LeaderboardPlayerInfo, 1, m_CurrentMessage.uid);
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.LeaderboardPlayerInfo);

                        m_CurrentMessage = null;
                    }
                });
            }
        }
        else if (obj == privateMessage_Button)
        {
            if (m_CurrentMessage != null && Utility.StringCheck(m_CurrentMessage.name))
            {
                name_InputField.text = m_CurrentMessage.name;
            }

            if (m_CurrentChannel != ChatManager.Channel.Private)
            {
                SetTab(ChatManager.Channel.Private);
            }
        }
    }

    void OnClick(GameObject obj)
    {
        // Closing hides the popup and hands window closing to ChatManager rather than closing the
        // panel here.
        if (obj == close_Button)
        {
            CloseInfo();
            MonoBehaviourSingleton<ChatManager>.Instance.CloseChatWindow();
        }
        else if (obj == sticker_Button)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000105"), 1F);
        }
        else if (MonoBehaviourSingleton<ChatManager>.Instance.IsConnected && obj == send_Button && m_CurrentChannel != ChatManager.Channel.System && m_CurrentChannel != ChatManager.Channel.Private)
        {
            if (Utility.StringCheck(chat_InputField.text) && m_CurrentChannel != ChatManager.Channel.System && MonoBehaviourSingleton<ChatManager>.Instance.IsConnected)
            {
                // Payload order is message text, the sender's UID, a UTC timestamp, then the value
                // 1; the same layout is built for private sends.
                object[] publishData = new object[]
                {
                chat_InputField.text,
                MonoBehaviourSingleton<ChatManager>.Instance.UID,
                Utility.GetUtcTimestamp(),
                1
                };

                bool shouldPublish = true;

                // World sends are held back when banned or within CD seconds of the last one. For
                // example, 3.2 seconds after a send the duration is 3.2, which is not over 5, so
                // the text becomes the cooldown notice with "1.80" left; m_WorldTimestamp is only
                // moved forward when a send passes.
                if (m_CurrentChannel == ChatManager.Channel.World)
                {
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Chatroom_Ban().is_ban)
                    {
                        publishData[0] = Localization.GetString("015000114");
                        shouldPublish = false;
                    }
                    else if (m_WorldTimestamp > 0)
                    {
                        TimeSpan duration = DateTime.Now.Subtract(Utility.ReturnTimestamp(m_WorldTimestamp));

                        if (duration.TotalSeconds <= CD)
                        {
                            publishData[0] = Localization.GetString("015000104", (CD - duration.TotalSeconds).ToString("N2"));
                            shouldPublish = false;
                        }
                        else
                        {
                            m_WorldTimestamp = Utility.GetUtcTimestamp();
                        }
                    }
                    else
                    {
                        m_WorldTimestamp = Utility.GetUtcTimestamp();
                    }
                }

                if (shouldPublish)
                {
                    MonoBehaviourSingleton<ChatManager>.Instance.PublishMessage(publishData);
                }
                else
                {
                    // A blocked send is not published; the ban or cooldown text is instead stored
                    // as a Self message in the World channel and shown locally through
                    // PopulateMessage.
                    ChatManager.Message selfMessage = new ChatManager.Message(string.Empty, MonoBehaviourSingleton<ChatManager>.Instance.UID, Utility.LoadString(publishData[0], string.Empty), Utility.GetUtcTimestamp(), ChatManager.ChatType.Self);
                    MonoBehaviourSingleton<ChatManager>.Instance.SetChatDict(MonoBehaviourSingleton<ChatManager>.Instance.UID, MonoBehaviourSingleton<ChatManager>.Instance.ChannelDict[ChatManager.Channel.World], selfMessage);

                    PopulateMessage();
                }

                chat_InputField.text = string.Empty;
            }
        }
        else if (MonoBehaviourSingleton<ChatManager>.Instance.IsConnected && obj == send_Button && m_CurrentChannel == ChatManager.Channel.Private)
        {
            //送之前檢查內容文字是否為空，把私訊名稱欄印字
            if (!Utility.StringCheck(name_InputField.text))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000112"), MessageType.Confirm);
                return;
            }
            if (Utility.StringCheck(chat_InputField.text) && m_CurrentChannel != ChatManager.Channel.System && MonoBehaviourSingleton<ChatManager>.Instance.IsConnected)
            {
                object[] publishData = new object[]
                {
                chat_InputField.text,
                MonoBehaviourSingleton<ChatManager>.Instance.UID,
                Utility.GetUtcTimestamp(),
                1
                };

                // The payload goes to the monitor and then to the named recipient, and the
                // player's own copy is stored under the server id plus player name with a
                // localized prefix before the recipient's name, so it appears in the Private list.
                MonoBehaviourSingleton<ChatManager>.Instance.SendMessageToMonitor(publishData, name_InputField.text);
                MonoBehaviourSingleton<ChatManager>.Instance.SendPrivateMessage(name_InputField.text, publishData);

                string toggleTitle = Localization.GetString("015000113") + " ";

                ChatManager.Message selfMessage = new ChatManager.Message(toggleTitle + name_InputField.text, MonoBehaviourSingleton<ChatManager>.Instance.UID, chat_InputField.text, Utility.GetUtcTimestamp(), ChatManager.ChatType.Message);
                MonoBehaviourSingleton<ChatManager>.Instance.SetChatDict(MonoBehaviourSingleton<ChatManager>.Instance.UID, MonoBehaviourSingleton<ChatManager>.Instance.ServerID + MonoBehaviourSingleton<ChatManager>.Instance.PlayerName, selfMessage);

                PopulateMessage();

                // The chat field is cleared after every accepted send so the same text is not sent
                // twice.
                chat_InputField.text = string.Empty;
            }

        }
    }
    #endregion
}
