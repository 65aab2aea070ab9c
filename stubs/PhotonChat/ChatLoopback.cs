// Stand-in for the Photon Chat cloud: an in-process loopback that hands each published or private message to the connected clients of the same app id (Photon.Chat.ChatLoopback, used by ChatClient); one line printed per message. Like Photon, it keeps each channel's last messages and gives them to a new subscriber.
using System.Collections.Generic;
using UnityEngine;

namespace Photon.Chat
{
	public static class ChatLoopback
	{
		static readonly List<ChatClient> clients = new List<ChatClient>();

		/// <summary>Messages a channel keeps for new subscribers, as Photon's channel history.</summary>
		const int HistoryLength = 20;

		/// <summary>Per app id and channel: sender and message, oldest first.</summary>
		static readonly Dictionary<string, List<KeyValuePair<string, object>>> history = new Dictionary<string, List<KeyValuePair<string, object>>>();

		/// <summary>
		/// What was said before this process joined (channel, sender, sender uid, text): the test players of the
		/// server stand-in's data, in the payload the game sends (text, sender uid, UTC timestamp, 1). "1Lantern" is
		/// the guild channel of server 1's guild Lantern (the server stand-in's scenario guild-member).
		/// </summary>
		static readonly string[][] earlier =
		{
			new[] { "World", "Aki", "100002", "Anyone for the forest stages?" },
			new[] { "World", "Kai", "100005", "Looking for a guild, level 24" },
			new[] { "World", "Noisy", "100009", "Buy cheap quartz here!!!" },
			new[] { "System", "GM", "", "Maintenance ends at 15:00" },
			new[] { "1Lantern", "Ren", "100003", "Guild boss at nine tonight" },
		};

		static ChatLoopback()
		{
			EngineLoop.Resetting += () =>
			{
				clients.Clear();
				history.Clear();
			};
		}

		/// <summary>The channel's kept messages, starting with what was said earlier.</summary>
		static List<KeyValuePair<string, object>> History(string appId, string channelName)
		{
			string key = appId + "|" + channelName;
			List<KeyValuePair<string, object>> list;
			if (!history.TryGetValue(key, out list))
			{
				list = new List<KeyValuePair<string, object>>();
				long now = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
				for (int i = 0; i < earlier.Length; i++)
				{
					if (earlier[i][0] == channelName)
					{
						list.Add(new KeyValuePair<string, object>(earlier[i][1], new object[] { earlier[i][3], earlier[i][2], now - 600 + i * 60, 1 }));
					}
				}
				history.Add(key, list);
			}
			return list;
		}

		/// <summary>Hands a new subscriber the channel's kept messages, in one call as Photon does.</summary>
		internal static void SendHistory(ChatClient client, string channelName)
		{
			List<KeyValuePair<string, object>> list = History(client.AppId, channelName);
			if (list.Count == 0)
			{
				return;
			}
			string[] senders = new string[list.Count];
			object[] messages = new object[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				senders[i] = list[i].Key;
				messages[i] = list[i].Value;
			}
			client.DeliverMessages(channelName, senders, messages);
		}

		internal static void Join(ChatClient client)
		{
			if (!clients.Contains(client))
			{
				clients.Add(client);
			}
		}

		internal static void Leave(ChatClient client)
		{
			clients.Remove(client);
		}

		internal static void Publish(ChatClient from, string channelName, object message)
		{
			Debug.Log("[PhotonChat] " + channelName + " <- " + from.UserId + ": " + Describe(message));
			List<KeyValuePair<string, object>> kept = History(from.AppId, channelName);
			kept.Add(new KeyValuePair<string, object>(from.UserId, message));
			if (kept.Count > HistoryLength)
			{
				kept.RemoveAt(0);
			}
			foreach (ChatClient client in clients.ToArray())
			{
				if (client.AppId == from.AppId && client.IsSubscribed(channelName))
				{
					client.DeliverMessage(channelName, from.UserId, message);
				}
			}
		}

		internal static void SendPrivate(ChatClient from, string target, object message)
		{
			string channelName = from.UserId + ":" + target;
			Debug.Log("[PhotonChat] private " + channelName + ": " + Describe(message));
			foreach (ChatClient client in clients.ToArray())
			{
				if (client.AppId == from.AppId && (client.UserId == target || client == from))
				{
					client.DeliverPrivate(from.UserId, message, channelName);
				}
			}
		}

		static string Describe(object message)
		{
			object[] array = message as object[];
			if (array != null && array.Length > 0)
			{
				return array[0] == null ? string.Empty : array[0].ToString();
			}
			return message == null ? string.Empty : message.ToString();
		}
	}
}
