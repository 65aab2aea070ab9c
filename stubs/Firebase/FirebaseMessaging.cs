// Stand-in for Firebase Cloud Messaging's Firebase.Messaging.FirebaseMessaging: the device's push token arrives once, on the frame after the first handler subscribes; no push message ever arrives.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Messaging
{
	public static class FirebaseMessaging
	{
		/// <summary>The registration token of this device.</summary>
		const string LocalToken = "local-firebase-token";

		static EventHandler<TokenReceivedEventArgs> tokenReceived;
		static bool tokenScheduled;

		static FirebaseMessaging()
		{
			EngineLoop.Resetting += () =>
			{
				EngineLoop.BeforeFrame -= SendToken;
				tokenReceived = null;
				MessageReceived = null;
				tokenScheduled = false;
			};
		}

		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add
			{
				tokenReceived += value;
				if (!tokenScheduled)
				{
					tokenScheduled = true;
					EngineLoop.BeforeFrame += SendToken;
				}
			}
			remove { tokenReceived -= value; }
		}

		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

		static void SendToken()
		{
			EngineLoop.BeforeFrame -= SendToken;
			Debug.Log("[Firebase] token " + LocalToken);
			if (tokenReceived != null) tokenReceived(null, new TokenReceivedEventArgs(LocalToken));
		}
	}

	public sealed class TokenReceivedEventArgs : EventArgs
	{
		public TokenReceivedEventArgs(string token)
		{
			Token = token;
		}

		public string Token { get; private set; }
	}

	/// <summary>No push message arrives here, so none is ever made.</summary>
	public sealed class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; }
	}

	/// <summary>A push message: who sent it and its data payload.</summary>
	public sealed class FirebaseMessage
	{
		public string From { get; }
		public IDictionary<string, string> Data { get; }
	}
}
