// Stand-in for the Facebook SDK's Facebook.Unity.FB: init, log-in with a local user, Graph API calls, share and app requests, all answered at once with success and a line printed (nothing leaves the machine).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public enum OGActionType { SEND, ASKFOR, TURN }

	public static class FB
	{
		/// <summary>The local user every log-in signs in as.</summary>
		const string LocalUserId = "100000000000001";
		const string LocalUserName = "Local User";
		const string LocalAccessToken = "local-facebook-access-token";
		/// <summary>Unix time the local token expires (2100-01-01), fixed so runs repeat.</summary>
		const long LocalTokenExpiration = 4102444800L;

		static int nextPostId;

		static FB()
		{
			EngineLoop.Resetting += () =>
			{
				IsInitialized = false;
				IsLoggedIn = false;
				nextPostId = 0;
			};
		}

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get; private set; }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			Debug.Log("[Facebook] Init");
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		public static void ActivateApp()
		{
			Debug.Log("[Facebook] ActivateApp");
		}

		/// <summary>
		/// Logs the local user in. The answer carries no permission lists.
		/// </summary>
		public static void LogInWithPublishPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			Debug.Log("[Facebook] LogIn " + LocalUserId + " (" + string.Join(",", permissions ?? new string[0]) + ")");
			IsLoggedIn = true;
			Answer(callback, "{\"user_id\":\"" + LocalUserId + "\",\"access_token\":\"" + LocalAccessToken + "\",\"expiration_timestamp\":" + LocalTokenExpiration + "}");
		}

		public static void LogOut()
		{
			Debug.Log("[Facebook] LogOut");
			IsLoggedIn = false;
		}

		/// <summary>"/me" answers the local user (id, name, an empty picture URL); any other query answers a new id.</summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData)
		{
			Graph(query, method, callback);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
		{
			Graph(query, method, callback);
		}

		static void Graph(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			Debug.Log("[Facebook] API " + method + " " + query);
			if (query.TrimStart('/') == "me")
				Answer(callback, "{\"id\":\"" + LocalUserId + "\",\"name\":\"" + LocalUserName + "\",\"picture\":{\"data\":{\"url\":\"\"}}}");
			else
				Answer(callback, "{\"id\":\"" + NewPostId() + "\"}");
		}

		public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
		{
			Debug.Log("[Facebook] ShareLink " + contentURL);
			Answer(callback, "{\"postId\":\"" + NewPostId() + "\"}");
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			Debug.Log("[Facebook] FeedShare " + link);
			Answer(callback, "{\"postId\":\"" + NewPostId() + "\"}");
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data, string title, FacebookDelegate<IAppRequestResult> callback)
		{
			Debug.Log("[Facebook] AppRequest " + message);
			Answer(callback, "{\"request\":\"" + NewPostId() + "\"}");
		}

		public static class Canvas
		{
			/// <summary>Payments only exist on Facebook's web canvas: the answer is an error.</summary>
			public static void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax, string requestId, string pricepointId, string testCurrency, FacebookDelegate<IPayResult> callback)
			{
				Debug.Log("[Facebook] Canvas.Pay " + product);
				if (callback != null) callback(new Result(null, "Canvas payments are not available on this platform"));
			}
		}

		static string NewPostId()
		{
			return LocalUserId + "_" + (++nextPostId);
		}

		static void Answer<T>(FacebookDelegate<T> callback, string rawResult) where T : IResult
		{
			if (callback != null) callback((T)(IResult)new Result(rawResult, null));
		}
	}
}
