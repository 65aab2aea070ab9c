// Stand-in for Photon Chat's Photon.Chat.ChatClient (with AuthenticationValues and IChatClientListener): connects, subscribes, publishes and sends private messages through the in-process loopback of ChatLoopback.cs (a new subscriber gets the channel's kept messages); answers arrive in Service(), as Photon's do.
using System.Collections.Generic;

namespace Photon.Chat
{
	/// <summary>What the client calls back from Service().</summary>
	public interface IChatClientListener
	{
		void OnConnected();
		void OnDisconnected();
		void OnSubscribed(string[] channels, bool[] results);
		void OnGetMessages(string channelName, string[] senders, object[] messages);
		void OnPrivateMessage(string sender, object message, string channelName);
	}

	/// <summary>Who this client is; UserId is the name others send private messages to.</summary>
	public class AuthenticationValues
	{
		public AuthenticationValues(string userId)
		{
			UserId = userId;
		}

		public string UserId { get; set; }
	}

	public class ChatClient
	{
		readonly IChatClientListener listener;
		readonly List<System.Action> inbox = new List<System.Action>();
		readonly HashSet<string> subscribed = new HashSet<string>();

		public ChatClient(IChatClientListener listener)
		{
			this.listener = listener;
		}

		public string AppId { get; private set; }
		public string UserId { get; private set; }
		public bool CanChat { get; private set; }

		/// <summary>Starts connecting; OnConnected follows in the next Service().</summary>
		public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
		{
			if (string.IsNullOrEmpty(appId) || authValues == null || string.IsNullOrEmpty(authValues.UserId))
			{
				return false;
			}
			AppId = appId;
			UserId = authValues.UserId;
			ChatLoopback.Join(this);
			Post(() =>
			{
				CanChat = true;
				listener.OnConnected();
			});
			return true;
		}

		public void Disconnect()
		{
			if (AppId == null)
			{
				return;
			}
			ChatLoopback.Leave(this);
			subscribed.Clear();
			bool wasConnected = CanChat;
			CanChat = false;
			AppId = null;
			inbox.Clear();
			if (wasConnected)
			{
				listener.OnDisconnected();
			}
		}

		/// <summary>Delivers what arrived since the last call; the game calls it every frame.</summary>
		public void Service()
		{
			while (inbox.Count > 0)
			{
				System.Action next = inbox[0];
				inbox.RemoveAt(0);
				next();
			}
		}

		public bool Subscribe(string[] channels)
		{
			if (!CanChat || channels == null)
			{
				return false;
			}
			bool[] results = new bool[channels.Length];
			for (int i = 0; i < channels.Length; i++)
			{
				results[i] = !string.IsNullOrEmpty(channels[i]);
				if (results[i])
				{
					subscribed.Add(channels[i]);
				}
			}
			string[] names = (string[])channels.Clone();
			Post(() => listener.OnSubscribed(names, results));
			for (int i = 0; i < names.Length; i++)
			{
				if (results[i])
				{
					ChatLoopback.SendHistory(this, names[i]);
				}
			}
			return true;
		}

		public bool Unsubscribe(string[] channels)
		{
			if (!CanChat || channels == null)
			{
				return false;
			}
			foreach (string channel in channels)
			{
				subscribed.Remove(channel);
			}
			return true;
		}

		/// <summary>Every client of the app subscribed to the channel, this one included, gets the message.</summary>
		public bool PublishMessage(string channelName, object message)
		{
			if (!CanChat || string.IsNullOrEmpty(channelName))
			{
				return false;
			}
			ChatLoopback.Publish(this, channelName, Copy(message));
			return true;
		}

		/// <summary>The target user and this client (as Photon echoes it) get the message, on channel "sender:target".</summary>
		public bool SendPrivateMessage(string target, object message)
		{
			if (!CanChat || string.IsNullOrEmpty(target))
			{
				return false;
			}
			ChatLoopback.SendPrivate(this, target, Copy(message));
			return true;
		}

		internal bool IsSubscribed(string channelName)
		{
			return subscribed.Contains(channelName);
		}

		internal void DeliverMessage(string channelName, string sender, object message)
		{
			DeliverMessages(channelName, new string[] { sender }, new object[] { message });
		}

		internal void DeliverMessages(string channelName, string[] senders, object[] messages)
		{
			Post(() => listener.OnGetMessages(channelName, senders, messages));
		}

		internal void DeliverPrivate(string sender, object message, string channelName)
		{
			Post(() => listener.OnPrivateMessage(sender, message, channelName));
		}

		void Post(System.Action action)
		{
			inbox.Add(action);
		}

		/// <summary>Photon sends a copy over the wire; an array the sender changes later stays as sent.</summary>
		static object Copy(object message)
		{
			object[] array = message as object[];
			return array != null ? array.Clone() : message;
		}
	}
}
