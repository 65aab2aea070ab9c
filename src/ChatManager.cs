using System;
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using ENUM;
using Photon.Chat;

/// <summary>
/// The chat room over Photon Chat. Each game server has its own Photon app id (SetAppID, from the
/// server list), so channel names need no server prefix except where they carry the player:
/// World is "World", System is "System", Guild is ServerID + GuildName (just ServerID while the
/// player has no guild, which Popup_Chat reads as "no guild tab"), and private messages are kept
/// under ServerID + PlayerName. The Photon user id is the player's name, so a private message is
/// sent to a name.
/// Messages wait in ChatDict per channel name. One for the channel on screen (CurrentChannel)
/// raises onMessage; any other lights that channel's notification. CurrentChannel is empty while
/// the chat window is closed.
/// </summary>
public class ChatManager : MonoBehaviourSingleton<ChatManager>, IChatClientListener
{
    public enum Channel
    {
        World,
        Guild,
        Private,
        System,
    }

    public enum ChatType
    {
        Message,
        Self,
        Sticker,
        System,
    }

    /// <summary>
    /// One line of chat. A player's message carries the payload Popup_Chat sends:
    /// { text, sender uid, UTC timestamp, 1 }.
    /// </summary>
    public class Message
    {
        public string name;
        public string uid;
        public string message;
        public long timestamp;
        public ChatType type;

        public Message(string name, string uid, string message, long timestamp, ChatType type)
        {
            this.name = name;
            this.uid = uid;
            this.message = message;
            this.timestamp = timestamp;
            this.type = type;
        }
    }

    /// <summary>
    /// Most messages kept per channel; Popup_Chat shows at most this many bubbles too.
    /// </summary>
    public const int MAX_CHAT = 50;

    const string WORLD_CHANNEL = "World";
    const string SYSTEM_CHANNEL = "System";
    /// <summary>
    /// Private messages are copied here for the game's monitors; the client never reads it.
    /// </summary>
    const string MONITOR_CHANNEL = "Monitor";
    const string APP_VERSION = "1.0";

    public Action onConnect;
    public Action onMessage;
    public Action<Channel, bool> onNotification;
    public Action onGuildNotice;

    private ChatClient m_ChatClient;
    private string m_AppID = string.Empty;
    private bool m_HasInfo;

    private Dictionary<Channel, string> m_ChannelDict = new Dictionary<Channel, string>()
    {
        { Channel.World, WORLD_CHANNEL },
        { Channel.Guild, string.Empty },
        { Channel.Private, string.Empty },
        { Channel.System, SYSTEM_CHANNEL },
    };
    private Dictionary<string, List<Message>> m_ChatDict = new Dictionary<string, List<Message>>();
    private Dictionary<Channel, bool> m_NotificationDict = new Dictionary<Channel, bool>();

    #region Properties
    public string UID { get; private set; } = string.Empty;
    public string ServerID { get; private set; } = string.Empty;
    public string PlayerName { get; private set; } = string.Empty;
    public string GuildName { get; private set; } = string.Empty;
    public bool IsConnected { get; private set; }
    public string CurrentChannel { get; private set; } = string.Empty;
    public Dictionary<Channel, string> ChannelDict { get { return m_ChannelDict; } }
    public Dictionary<string, List<Message>> ChatDict { get { return m_ChatDict; } }
    #endregion

    #region unity function
    protected override void OnAwake()
    {
        // Made on the title screen and used in every scene after it.
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        if (m_ChatClient != null)
        {
            m_ChatClient.Service();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Disconnect();
    }
    #endregion

    #region connection
    /// <summary>
    /// The Photon app id of the chosen server. Choosing another server drops the connection and
    /// what was said on the old one.
    /// </summary>
    public void SetAppID(string photonAppId)
    {
        photonAppId = photonAppId ?? string.Empty;
        if (photonAppId == m_AppID)
        {
            return;
        }
        Disconnect();
        m_AppID = photonAppId;
        m_ChatDict.Clear();
        m_NotificationDict.Clear();
        m_HasInfo = false;
    }

    /// <summary>
    /// Connects as the logged-in player; onConnect follows once the channels are joined.
    /// </summary>
    public void Connect()
    {
        if (m_ChatClient != null)
        {
            return;
        }
        if (!Utility.StringCheck(m_AppID))
        {
            Utility.DebugLog("ChatManager: no Photon app id, chat stays offline");
            return;
        }

        RefreshInfo();

        m_ChatClient = new ChatClient(this);
        string userId = Utility.StringCheck(PlayerName) ? PlayerName : UID;
        if (!m_ChatClient.Connect(m_AppID, APP_VERSION, new AuthenticationValues(userId)))
        {
            Utility.DebugLog("ChatManager: connect failed");
            m_ChatClient = null;
        }
    }

    void Disconnect()
    {
        if (m_ChatClient != null)
        {
            ChatClient client = m_ChatClient;
            m_ChatClient = null;
            client.Disconnect();
        }
        IsConnected = false;
    }

    public void OnConnected()
    {
        List<string> channels = new List<string>() { WORLD_CHANNEL, SYSTEM_CHANNEL };
        if (HasGuild())
        {
            channels.Add(m_ChannelDict[Channel.Guild]);
        }
        m_ChatClient.Subscribe(channels.ToArray());
    }

    public void OnDisconnected()
    {
        IsConnected = false;
    }

    public void OnSubscribed(string[] channels, bool[] results)
    {
        if (IsConnected)
        {
            return;
        }
        IsConnected = true;
        if (onConnect != null)
        {
            onConnect();
        }
    }
    #endregion

    #region window
    public void OpenChatWindow()
    {
        RefreshInfo();
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Chat);
    }

    public void CloseChatWindow()
    {
        // With no channel on screen every new message lights a notification, and the next
        // Popup_Chat.SetTab repopulates its channel.
        CurrentChannel = string.Empty;
        MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.Chat);
    }

    public void SetCurrentChannel(string channelName)
    {
        CurrentChannel = channelName ?? string.Empty;
    }
    #endregion

    #region messages
    /// <summary>
    /// Makes sure every channel, the one on screen included, has its list in ChatDict.
    /// </summary>
    public void CheckChatDict()
    {
        foreach (string channelName in m_ChannelDict.Values)
        {
            ChatList(channelName);
        }
        ChatList(CurrentChannel);
    }

    /// <summary>
    /// Keeps a message under a channel name, unless its sender (uid) is on the player's blacklist.
    /// The oldest message goes once the channel holds MAX_CHAT.
    /// </summary>
    public void SetChatDict(string uid, string channelName, Message message)
    {
        Store(uid, channelName, message);
    }

    /// <summary>
    /// Sends to the channel on screen (World or Guild). The message comes back from Photon like
    /// anyone else's and shows then.
    /// </summary>
    public void PublishMessage(object[] data)
    {
        if (m_ChatClient == null || !IsConnected || !Utility.StringCheck(CurrentChannel))
        {
            return;
        }
        m_ChatClient.PublishMessage(CurrentChannel, data);
    }

    /// <summary>
    /// Sends to one player by name. Popup_Chat keeps its own copy, so the copy Photon echoes back
    /// to the sender is dropped in OnPrivateMessage.
    /// </summary>
    public void SendPrivateMessage(string target, object[] data)
    {
        if (m_ChatClient == null || !IsConnected)
        {
            return;
        }
        m_ChatClient.SendPrivateMessage(target, data);
    }

    /// <summary>
    /// Copies a private message, with sender and recipient names, to the monitor channel.
    /// </summary>
    public void SendMessageToMonitor(object[] data, string name)
    {
        if (m_ChatClient == null || !IsConnected || data == null)
        {
            return;
        }
        object[] monitorData = new object[data.Length + 2];
        Array.Copy(data, monitorData, data.Length);
        monitorData[data.Length] = PlayerName;
        monitorData[data.Length + 1] = name;
        m_ChatClient.PublishMessage(MONITOR_CHANNEL, monitorData);
    }

    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        Channel channel;
        if (!TryGetChannel(channelName, out channel))
        {
            return;
        }
        ChatType type = channel == Channel.System ? ChatType.System : ChatType.Message;

        bool stored = false;
        for (int i = 0; i < messages.Length; i++)
        {
            Message message = ToMessage(senders[i], messages[i], type);
            stored |= Store(message.uid, channelName, message);
        }
        if (stored)
        {
            Arrived(channel, channelName);
        }
    }

    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        if (m_ChatClient == null || sender == m_ChatClient.UserId)
        {
            return;
        }
        string privateName = m_ChannelDict[Channel.Private];
        Message privateMessage = ToMessage(sender, message, ChatType.Message);
        if (Store(privateMessage.uid, privateName, privateMessage))
        {
            Arrived(Channel.Private, privateName);
        }
    }

    Message ToMessage(string sender, object data, ChatType type)
    {
        object[] array = data as object[];
        if (array == null)
        {
            return new Message(sender, string.Empty, Utility.LoadString(data, string.Empty), Utility.GetUtcTimestamp(), type);
        }
        string text = array.Length > 0 ? Utility.LoadString(array[0], string.Empty) : string.Empty;
        string uid = array.Length > 1 ? Utility.LoadString(array[1], string.Empty) : string.Empty;
        long timestamp = array.Length > 2 ? Utility.LoadLong(array[2], Utility.GetUtcTimestamp()) : Utility.GetUtcTimestamp();
        return new Message(sender, uid, text, timestamp, type);
    }

    bool Store(string uid, string channelName, Message message)
    {
        if (message == null || !Utility.StringCheck(channelName) || IsBlocked(uid))
        {
            return false;
        }
        List<Message> list = ChatList(channelName);
        list.Add(message);
        if (list.Count > MAX_CHAT)
        {
            list.RemoveAt(0);
        }
        return true;
    }

    void Arrived(Channel channel, string channelName)
    {
        if (channelName == CurrentChannel)
        {
            if (onMessage != null)
            {
                onMessage();
            }
        }
        else
        {
            SetNotification(channel, true);
        }
    }

    List<Message> ChatList(string channelName)
    {
        List<Message> list;
        if (!m_ChatDict.TryGetValue(channelName, out list))
        {
            list = new List<Message>();
            m_ChatDict.Add(channelName, list);
        }
        return list;
    }

    bool TryGetChannel(string channelName, out Channel channel)
    {
        foreach (KeyValuePair<Channel, string> pair in m_ChannelDict)
        {
            if (pair.Value == channelName)
            {
                channel = pair.Key;
                return true;
            }
        }
        channel = Channel.World;
        return false;
    }

    bool IsBlocked(string uid)
    {
        if (!Utility.StringCheck(uid) || uid == UID)
        {
            return false;
        }
        APIClass.Player_Blacklist blacklist = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Blacklist();
        return blacklist != null && blacklist.list != null && blacklist.list.data_Dict != null && blacklist.list.ContainsKey(uid);
    }
    #endregion

    #region notification
    public void SetNotification(Channel channel, bool isOn)
    {
        m_NotificationDict[channel] = isOn;
        if (onNotification != null)
        {
            onNotification(channel, isOn);
        }
    }

    public bool HasNotification()
    {
        foreach (bool isOn in m_NotificationDict.Values)
        {
            if (isOn)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Reports every channel's notification again, so a newly shown window can draw them.
    /// </summary>
    public void CheckNotification()
    {
        if (onNotification == null)
        {
            return;
        }
        foreach (Channel channel in Enum.GetValues(typeof(Channel)))
        {
            bool isOn;
            m_NotificationDict.TryGetValue(channel, out isOn);
            onNotification(channel, isOn);
        }
    }
    #endregion

    #region player info
    bool HasGuild()
    {
        return Utility.StringCheck(GuildName);
    }

    /// <summary>
    /// Reads who is chatting from the login and the player data. The guild comes from the cached
    /// user info when that info is the player's own (Guild_Main keeps its guild_name up to date);
    /// a change of guild moves the guild channel and raises onGuildNotice.
    /// </summary>
    void RefreshInfo()
    {
        APIClass.Login login = MonoBehaviourSingleton<GameAPI>.Instance.GetLogin();
        UID = login != null && login.uid != null ? login.uid : string.Empty;
        ServerID = MonoBehaviourSingleton<DataManager>.Instance.NowLoginServerId ?? string.Empty;

        APIClass.Player_Me me = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
        if (me != null && me.user_data != null)
        {
            PlayerName = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname() ?? string.Empty;
        }

        string guildName = GuildName;
        APIClass.Player_User_Info userInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info();
        if (userInfo != null && userInfo.userinfo_data != null && me != null && me.user_data != null &&
            MonoBehaviourSingleton<DataManager>.Instance.GetNickName(userInfo.userinfo_data.nickname) == PlayerName)
        {
            string cachedName = userInfo.userinfo_data.guild_name;
            guildName = cachedName ?? string.Empty;
        }

        string oldGuildChannel = m_ChannelDict[Channel.Guild];
        bool hadGuild = HasGuild();
        bool guildChanged = guildName != GuildName;
        GuildName = guildName;

        m_ChannelDict[Channel.Guild] = ServerID + GuildName;
        m_ChannelDict[Channel.Private] = ServerID + PlayerName;

        if (m_HasInfo && guildChanged)
        {
            if (m_ChatClient != null && IsConnected)
            {
                if (hadGuild)
                {
                    m_ChatClient.Unsubscribe(new string[] { oldGuildChannel });
                }
                if (HasGuild())
                {
                    m_ChatClient.Subscribe(new string[] { m_ChannelDict[Channel.Guild] });
                }
            }
            m_NotificationDict[Channel.Guild] = false;

            if (onGuildNotice != null)
            {
                onGuildNotice();
            }
        }
        m_HasInfo = true;
    }
    #endregion
}
