// Stand-in for the publisher's platform SDK wrapper ElneRo.API (sign-in, account, store billing, local notifications, event logs): sign-in is a local user from settings, the store lists what is asked and never takes money, the rest prints one line.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ElneRo
{
	/// <summary>
	/// The platform SDK as the game sees it. Nothing leaves the machine:
	/// - sign-in succeeds with the local user whose uid and token come from the settings
	///   GAME_USER_UID and GAME_USER_TOKEN (defaults "local-user" and "local-token");
	/// - a store purchase answers unpaid, unless a test's own call to PayForTest(true) makes the
	///   next one pay;
	/// - product queries list the requested ids as the store would, with the store's currency;
	/// - account, notification, clipboard and log calls do the plain thing and print one line.
	/// </summary>
	public class API : MonoBehaviourSingleton<API>
	{
		public delegate void OnCallback(bool isSuccess, object userData);

		/// <summary>The currency the stand-in store lists its prices in.</summary>
		const string StoreCurrencyCode = "TWD";
		const string StoreCurrencySymbol = "NT$";
		/// <summary>The stand-in store knows no price list: every product costs nothing.</summary>
		const string StorePrice = "0";

		/// <summary>Set only by a test's own PayForTest(true); a purchase uses it up.</summary>
		static bool s_PayNext;

		private UserInfo m_UserInfo;
		private SwitchAndBindInfo m_SwitchAndBindInfo = new SwitchAndBindInfo();
		private WebLoginInfo m_WebLoginInfo = new WebLoginInfo();
		private ProductInfo m_ProductInfo = new ProductInfo();
		private int m_PendingNotifications;

		static API()
		{
			EngineLoop.Resetting += () => { s_PayNext = false; };
		}

		protected override void OnAwake()
		{
			DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Test hook: true makes the next Purchase answer paid (once); false takes that back.
		/// Nothing but a test's own call sets it.
		/// </summary>
		public static void PayForTest(bool pay)
		{
			s_PayNext = pay;
		}

		#region startup
		public void Init(bool debug)
		{
			Log("Init debug=" + debug);
		}

		/// <summary>The device locale the SDK reports: the game's home locale.</summary>
		public string GetLocale()
		{
			return "zh-TW";
		}

		public void SetSDKLanguage(int language)
		{
			Log("SetSDKLanguage " + language);
		}
		#endregion

		#region sign-in
		public void GalleTecAuth(string language, OnCallback callback, object userData)
		{
			Log("GalleTecAuth " + language + ": signed in as " + GetUserInfo().uid);
			Call(callback, true, userData);
		}

		public UserInfo GetUserInfo()
		{
			if (m_UserInfo == null)
			{
				m_UserInfo = LocalUser();
			}
			return m_UserInfo;
		}

		/// <summary>
		/// Registers the listener for a sign-in made from the SDK's own tool list (the game then
		/// restarts at the logo). The local user is already signed in and no other sign-in can
		/// happen here, so the listener is never called.
		/// </summary>
		public void InformalLogin(OnCallback callback)
		{
			Log("InformalLogin: signed in as " + GetUserInfo().uid);
		}

		public void SetToolListInfo(string uid, string server)
		{
			Log("SetToolListInfo uid=" + uid + " server=" + server);
		}

		static UserInfo LocalUser()
		{
			UserInfo info = new UserInfo();
			info.uid = Setting("GAME_USER_UID", "local-user");
			info.token = Setting("GAME_USER_TOKEN", "local-token");
			return info;
		}

		static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(value) ? fallback : value;
		}
		#endregion

		#region account
		/// <summary>There is no other account to switch to: the local account is bound.</summary>
		public void AccountSwitchAndBind(OnCallback callback, object userData = null)
		{
			m_SwitchAndBindInfo = new SwitchAndBindInfo();
			m_SwitchAndBindInfo.type = "Binding";
			Log("AccountSwitchAndBind: " + GetUserInfo().uid + " bound");
			Call(callback, true, userData);
		}

		public SwitchAndBindInfo GetSwitchAndBindInfo()
		{
			return m_SwitchAndBindInfo;
		}

		public void TransferAccount(string uid, string level, OnCallback callback, object userData)
		{
			Log("TransferAccount uid=" + uid + " level=" + level);
			Call(callback, true, userData);
		}

		/// <summary>The browser log-in code for the local user: its uid and token.</summary>
		public void WebLogin(OnCallback callback, object userData)
		{
			m_WebLoginInfo = new WebLoginInfo();
			m_WebLoginInfo.account = GetUserInfo().uid;
			m_WebLoginInfo.password = GetUserInfo().token;
			Log("WebLogin account=" + m_WebLoginInfo.account);
			Call(callback, true, userData);
		}

		public WebLoginInfo GetWebLoginInfo()
		{
			return m_WebLoginInfo;
		}

		public void CopyTextToClipboard(string text)
		{
			Log("CopyTextToClipboard " + text);
		}

		/// <summary>The listener for a switch of the iOS store account; no such switch happens here.</summary>
		public void RegisteriOSSwitchCallback(OnCallback callback)
		{
			Log("RegisteriOSSwitchCallback");
		}
		#endregion

		#region VIP
		/// <summary>The listener for a VIP phone bind made from the SDK's tool list; none happens here.</summary>
		public void ToollistVIPCallback(OnCallback callback)
		{
			Log("ToollistVIPCallback");
		}

		/// <summary>The VIP dialog shows and is closed without binding a phone.</summary>
		public void VIPDialog(int type, OnCallback callback)
		{
			Log("VIPDialog " + type + ": closed, nothing bound");
			Call(callback, false, null);
		}

		public void NewStarRating(int type, string serverId, string uid)
		{
			Log("NewStarRating " + type + " server=" + serverId + " uid=" + uid);
		}
		#endregion

		#region notifications
		public void ClearLocalNotification()
		{
			Log("ClearLocalNotification (" + m_PendingNotifications + " cleared)");
			m_PendingNotifications = 0;
		}

		public void RegisterLocalNotification(string title, string message, int secondsFromNow)
		{
			m_PendingNotifications++;
			Log("RegisterLocalNotification in " + secondsFromNow + "s: " + title + " / " + message);
		}

		public void AFUninstall(string firebaseToken)
		{
			Log("AFUninstall token=" + firebaseToken);
		}

		public static void EventLog(string eventName, params string[] values)
		{
			Log("EventLog " + eventName + (values == null || values.Length == 0 ? string.Empty : " " + string.Join(",", values)));
		}
		#endregion

		#region IAP
		public void iOSIAPInit(string[] productIds, OnCallback callback, object userData)
		{
			Log("iOSIAPInit " + Join(productIds));
			Call(callback, true, userData);
		}

		/// <summary>Lists every requested product, in the order asked, as the store would.</summary>
		public void QueryProductInfo(string[] productIds, string publicKey, OnCallback callback)
		{
			List<Product> products = new List<Product>();
			if (productIds != null)
			{
				foreach (string id in productIds)
				{
					Product product = new Product();
					product.id = id;
					product.price = StorePrice;
					product.currencyCode = StoreCurrencyCode;
					product.currencySymbol = StoreCurrencySymbol;
					products.Add(product);
				}
			}
			m_ProductInfo = new ProductInfo();
			m_ProductInfo.products = products.ToArray();
			Log("QueryProductInfo " + Join(productIds));
			Call(callback, true, null);
		}

		public ProductInfo GetProductInfo()
		{
			return m_ProductInfo;
		}

		/// <summary>Unpaid, unless a test's own PayForTest(true) came first.</summary>
		public void Purchase(string productId, string gameOrder, string serverNumber, string platformId, string publicKey, OnCallback callback)
		{
			bool paid = s_PayNext;
			s_PayNext = false;
			Log("Purchase " + productId + " order=" + gameOrder + " server=" + serverNumber + ": " + (paid ? "paid (test)" : "not paid"));
			Call(callback, paid, null);
		}
		#endregion

		static void Call(OnCallback callback, bool isSuccess, object userData)
		{
			if (callback != null)
			{
				callback(isSuccess, userData);
			}
		}

		static void Log(string line)
		{
			Debug.Log("[PlatformSDK] " + line);
		}

		static string Join(string[] values)
		{
			return values == null ? string.Empty : string.Join(",", values);
		}

		public class UserInfo
		{
			public string uid = string.Empty;
			public string token = string.Empty;
		}

		public class SwitchAndBindInfo
		{
			/// <summary>"Switch" or "Binding".</summary>
			public string type = string.Empty;
		}

		public class WebLoginInfo
		{
			public string account = string.Empty;
			public string password = string.Empty;
		}

		public class ProductInfo
		{
			public Product[] products = new Product[0];
		}

		public class Product
		{
			public string id = string.Empty;
			public string price = string.Empty;
			public string currencyCode = string.Empty;
			public string currencySymbol = string.Empty;
		}
	}
}
