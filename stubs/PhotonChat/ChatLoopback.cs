// Stand-in for the Photon Chat cloud: an in-process loopback that hands each published or private message to the connected clients of the same app id (Photon.Chat.ChatLoopback, used by ChatClient); one line printed per message.
using System.Collections.Generic;
using UnityEngine;

namespace Photon.Chat
{
	public static class ChatLoopback
	{
		static readonly List<ChatClient> clients = new List<ChatClient>();

		static ChatLoopback()
		{
			EngineLoop.Resetting += () => clients.Clear();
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
