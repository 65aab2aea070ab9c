/*
 * Passes Firebase Cloud Messaging events to two delegates supplied by the caller, from a singleton
 * that survives scene loads. Init stores the token and message handlers, and on its first call
 * only it subscribes to the static TokenReceived and MessageReceived events. Each event handler
 * forwards the token string, or the sender and data dictionary, to whichever delegate is set at
 * that moment. A static ListenPack pool keyed by CallbackType works as in FBAPI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Messaging;

namespace ElneRo
{
	public class FirebaseAPI : MonoBehaviourSingleton<FirebaseAPI>
	{
		public delegate void OnCallback(bool isSuccess, object userData);
		public delegate void TokenDelegate(string token);
		public delegate void MessageDelegate(string from, IDictionary<string,string> message);
		public enum CallbackType
		{
			Init,
		}
 
		public FirebaseAPI.TokenDelegate onToken; 
        public FirebaseAPI.MessageDelegate onMessage; 
        
		private bool m_IsReady = false; 
		private bool m_Init = false;
		private static Dictionary<int, ListenPack> listenPackPool;
        
		public bool IsReady
		{
			get { return m_IsReady; }   
		}
		
		public void Init(FirebaseAPI.TokenDelegate tokenDelegate, FirebaseAPI.MessageDelegate messageDelegate, object userData = null)
		{ 
			// Handlers are replaced on every call, so a later Init redirects events without
			// subscribing again.
			onToken = tokenDelegate; 
			onMessage = messageDelegate;

            // m_Init keeps the static events from gaining a second subscription, which would
            // deliver each token and message twice.
            if (!m_Init)
			{
				FirebaseMessaging.TokenReceived += OnTokenReceived; 
				FirebaseMessaging.MessageReceived += OnMessageReceived; 
				m_Init = true; 
			}  
        } 
        
        private void OnTokenReceived(object sender, TokenReceivedEventArgs token)
		{
			if (onToken != null)
			{
				onToken(token.Token);  
			}
		} 
		
		private void OnMessageReceived(object sender, MessageReceivedEventArgs message)
		{
			if (onMessage != null)
			{
				// Passes the sender and the message's key-value data on as they are.
				onMessage(message.Message.From, message.Message.Data);  
			}
		}
		
		protected override void OnAwake() 
		{
			DontDestroyOnLoad(gameObject);  
		}
		
		
		private ListenPack createListenPack(FirebaseAPI.OnCallback callback, CallbackType type)
		{
			return createListenPack(callback, type, null);  
		}
 
		private ListenPack createListenPack(FirebaseAPI.OnCallback callback, CallbackType type, object userData)
		{
			ListenPack finalPack = new ListenPack(); 
			if (GetListenPack(type) == null)
			{
				finalPack.packID = (int)type;
				finalPack.callback = callback;  
				finalPack.userData = userData; 
				
				if (listenPackPool == null) 
				{
					listenPackPool = new Dictionary<int, ListenPack>(); 
				}   
				listenPackPool.Add(finalPack.packID, finalPack);    
			}  
			else
			{
			Utility.DebugLog("Listen Pack already existed");  
			} 
			
			return finalPack; 
		}
		
		
		private ListenPack GetListenPack(CallbackType type)
		{
			int packID = (int)type;
			if(listenPackPool == null || listenPackPool.ContainsKey(packID) == false)
			{
				return null; 
			} 
			
			return listenPackPool[packID];
		}
		
		private void CallAction(ListenPack pack, bool isSuccess, object userData)
		{
			if (pack != null) 
			{
				pack.callAction(isSuccess, userData);   
			}
		}
		
		private class ListenPack
		{
			public int packID;
			public FirebaseAPI.OnCallback callback;
			public object userData; 
			
			public void callAction(bool isSuccess, object userData)
			{
				if (listenPackPool != null) 
				{
					listenPackPool.Remove(packID);        
				}
				
				if (callback != null) 
				{
					callback(isSuccess, userData);
				}
			}
			
			public void callNoAction()
			{
				if (listenPackPool != null) 
				{
					listenPackPool.Remove(packID);
				} 			        
			}
			
			/// <summary>
			/// Unlike callAction, this leaves the pack in the pool, so the same callback can be
			/// called more than once.
			/// </summary>
			public void callActionNoRemove(bool isSuccess, object userData)
			{
				if (callback != null) 
				{
					callback(isSuccess, userData);
				}
			}
		}
	}
}
