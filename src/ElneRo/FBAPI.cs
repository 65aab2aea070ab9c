/*
 * Wraps the Facebook Unity SDK in a singleton that survives scene loads. It starts login, logout,
 * a profile fetch, link and feed shares, app requests and a photo upload, and turns each
 * asynchronous SDK result into a call of the caller's OnCallback. Each public request first
 * registers a ListenPack in a static pool, keyed by its CallbackType. The SDK callback finds the
 * pack by the same type, parses the result into one of the cached info objects, and CallAction
 * removes the pack and invokes the caller. Init starts SDK initialization, which the Facebook SDK
 * needs before the other calls, and parsed results stay readable through the Get…Info accessors.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System; 


namespace ElneRo
{
	public class FBAPI : MonoBehaviourSingleton<FBAPI>
	{
		//Delegate
		public delegate void OnCallback(bool isSuccess, object userData);
		public delegate void HideUnityDelegate(bool isGameShown);		
		
		//Event
		public HideUnityDelegate onHideUnity;
    
		/// <summary>
		/// Each value's integer is the key of its pending ListenPack, so at most one request per
		/// type is tracked at a time.
		/// </summary>
		public enum CallbackType
		{
			Login,
			Logout,
			Me,
			Share,
            FeedShare,
			AppRequest,
		}  
		        
		/// <summary>
		/// Replaced by a new object on each successful login and on logout; a failed login only
		/// overwrites its error field and keeps the earlier user data.
		/// </summary>
		private FBAPI.LoginInfo m_LoginInfo = new FBAPI.LoginInfo(); 
		private FBAPI.UserInfo m_UserInfo = new FBAPI.UserInfo(); 
		private FBAPI.ShareInfo m_ShareInfo = new FBAPI.ShareInfo(); 
		private FBAPI.AppRequestInfo m_AppRequestInfo = new FBAPI.AppRequestInfo();  
		
		
		/// <summary>
		/// Static, so it is shared by every instance; maps (int)CallbackType to the pack waiting
		/// for that SDK callback and is created on first registration.
		/// </summary>
		private static Dictionary<int, ListenPack> listenPackPool; 		    
               
		//API ================================================================= START
		public bool HasAccessToken
		{
			// Reads the token OnLogin saved in obscured prefs, which persist, so this can reflect
			// a token from an earlier session before the SDK reports a login.
			get {return Utility.StringCheck(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("FBAccessToken"));}           
		}
		
		public bool IsLoggedIn 
		{ 
			get { return Facebook.Unity.FB.IsLoggedIn; } 
		}  	
		
		public void Init()
		{
			// The guard keeps a repeated Init from calling FB.Init again once the SDK is up.
			if(!Facebook.Unity.FB.IsInitialized)
			{ 
				Facebook.Unity.FB.Init(OnFBInit, OnHideUnity);
			} 
		}   
        
        protected override void OnAwake() 
		{
			// Keeps this object, with its pending packs and cached info, alive across scene loads.
			DontDestroyOnLoad(gameObject);  
		}		
  		
		private void OnFBInit()
		{
           
			// ActivateApp runs only after a successful init; otherwise Init is called again, which
			// retries FB.Init.
			if (Facebook.Unity.FB.IsInitialized)  
            {
                Facebook.Unity.FB.ActivateApp();  
            }
            else
            {
                Init();  
            } 
		} 		
 				
		private void OnHideUnity(bool isGameShown)
		{ 
			if (onHideUnity != null) 
			{
				onHideUnity(isGameShown); 
			} 
		}
              
		//API ================================================================= END  
		//API For Facebook Method ============================================= START 
		public void Login(List<string> permission, FBAPI.OnCallback callback, object userData = null)
		{		
			// The pack is registered before the SDK call so OnLogin can find it. If a login is
			// already pending, the earlier pack keeps its callback and this one is not registered.
			ListenPack pack = createListenPack(callback, CallbackType.Login, userData);  
			Facebook.Unity.FB.LogInWithPublishPermissions(permission, OnLogin);	 		
		} 				
 		
		private void OnLogin(Facebook.Unity.ILoginResult result)
		{
			// The pack is found by type, not captured, so the result goes to the pack registered
			// for Login; with none pending, pack is null and CallAction does nothing.
			ListenPack pack = GetListenPack(CallbackType.Login); 
			object userData = pack != null ? pack.userData : null;  
			
			// Checks run in order: error text, cancellation, non-empty raw JSON, else a generic
			// failure; only the raw-JSON branch reports success.
			if (Utility.StringCheck(result.Error))
			{
				m_LoginInfo.error = result.Error; 
				
				Utility.DebugLog(result.Error);  
				CallAction(pack, false, userData);  
			} 
			else if (result.Cancelled)
			{
				m_LoginInfo.error = "User Cancelled"; 
				
				Utility.DebugLog(m_LoginInfo.error);  
				CallAction(pack, false, userData);   
			}   
			else if(Utility.StringCheck(result.RawResult))
			{   
                Debug.LogError("Success");
				Hashtable data = (Hashtable)MiniJSON.jsonDecode(result.RawResult);  
				// A fresh LoginInfo drops any error left by an earlier failed attempt.
				m_LoginInfo = new FBAPI.LoginInfo(); 				
				m_LoginInfo.userID = Utility.LoadString(data["user_id"], string.Empty);   
                m_LoginInfo.accessToken = Utility.LoadString(data["access_token"], string.Empty);   

                
				m_LoginInfo.expiration = Utility.LoadLong(data["expiration_timestamp"], 0L); 				               
				// The decoded JSON list is copied into a string array; anything that is not a list
				// gives an empty array.
				m_LoginInfo.grantedPermissions = ToStringArray(data["granted_permissions"]); 
				m_LoginInfo.declinedPermissions = ToStringArray(data["declined_permissions"]); 
				
				// The token is stored before the callback runs, so HasAccessToken already reflects
				// it inside the callback.
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("FBAccessToken", m_LoginInfo.accessToken);    
				CallAction(pack, true, userData); 
			}
			else
			{
				m_LoginInfo.error = "Unknown Error";  
				
				Utility.DebugLog(m_LoginInfo.error);  
				CallAction(pack, false, userData);     
			}
		}
		
		public FBAPI.LoginInfo GetLoginInfo()
		{
			// Returns the cached object itself, not a copy; a later login or logout replaces the
			// field, so callers holding this reference keep the older data.
			return m_LoginInfo;  
		}
        
		public void Logout(FBAPI.OnCallback callback, object userData)
		{
			// Logout finishes synchronously: in both branches the callback fires before this
			// method returns.
			ListenPack pack = createListenPack(callback, CallbackType.Logout, userData);
            
			if (IsLoggedIn) 
			{
				Facebook.Unity.FB.LogOut();
				// Cached login and profile info are reset to empty objects before the stored token
				// is overwritten.
				m_LoginInfo = new FBAPI.LoginInfo();
				m_UserInfo = new FBAPI.UserInfo();
				CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("FBAccessToken", string.Empty);   
				 
				CallAction(pack, true, userData);  
			} 
			else 
			{
				Utility.DebugLog("User not logged in");
				CallAction(pack, false, userData);  
			}
		} 
		
		public void Me(int size, FBAPI.OnCallback callback, object userData)
		{ 
			ListenPack pack = createListenPack(callback, CallbackType.Me, userData);  
			
            if (IsLoggedIn)
			{  
				// Asks only for name, id and a picture size by size; with size 100 the field reads
				// picture.height(100).width(100).redirect(false). redirect(false) makes the
				// picture come back as JSON with a data.url entry, which OnMe reads.
				Dictionary<string, string> data = new Dictionary<string, string>() { {"fields", string.Format("name,id,picture.height({0}).width({0}).redirect(false)", size)} };
				Facebook.Unity.FB.API("/me", Facebook.Unity.HttpMethod.GET, OnMe, data);
			} 
			else
			{
				Utility.DebugLog("User is not logged in"); 
				CallAction(pack, false, userData);
			} 
		} 
		
		private void OnMe(Facebook.Unity.IResult result)
		{ 
			ListenPack pack = GetListenPack(CallbackType.Me);	
			object userData = pack != null ? pack.userData : null; 
			// Any response without error text counts as success and is parsed; the casts expect
			// picture and picture.data to be JSON objects.
			if (Utility.StringCheck(result.Error)) 
			{
				Utility.DebugLog("OnMe Error : " + result.Error);   
				m_UserInfo.error = result.Error; 
				CallAction(pack, false, userData);
			}      
			else
			{  
				Utility.DebugLog(result.RawResult); 
				Hashtable data = (Hashtable)MiniJSON.jsonDecode(result.RawResult);  
				// Replaced only on success; on error the previous profile stays and only its error
				// is set.
				m_UserInfo = new FBAPI.UserInfo(); 
				m_UserInfo.id = Utility.LoadString(data["id"], string.Empty);
				m_UserInfo.name = Utility.LoadString(data["name"], string.Empty);
				Hashtable picture = (Hashtable)data["picture"];
				Hashtable img = (Hashtable)picture["data"];  
				m_UserInfo.url = Utility.LoadString(img["url"], string.Empty);
				CallAction(pack, true, userData);
			}
		}
		
		public FBAPI.UserInfo GetUserInfo()
		{
			return m_UserInfo;  
		}
		
		public void ShareScreenShot(Texture2D screenShot)
		{
            Debug.LogError("into Share");  

			if (IsLoggedIn)
			{
                // The texture is encoded as PNG and posted as multipart form data to me/photos; no
                // caller callback exists on this path, and the result is only logged.
                byte[] img = screenShot.EncodeToPNG();
                WWWForm wwwForm = new WWWForm();
                wwwForm.AddBinaryData("image", img, "PNN.png");
                wwwForm.AddField("message", "Write description here");
                Facebook.Unity.FB.API("me/photos", Facebook.Unity.HttpMethod.POST, OnShareScreenShot, wwwForm);
            } 
			else 
			{
				List<string> permission = new List<string>();
				permission.Add("publish_actions");
				// When not logged in, it logs in with publish_actions and passes the texture along
				// as userData.
				Login(permission, OnLoginByShareScreenShot, screenShot);  
			}
		} 
		
		private void OnLoginByShareScreenShot(bool isSuccess, object mobj)
		{
			if(isSuccess)
            {
                Debug.LogError("OnLoginByShareScreenShot =" + isSuccess);
            }
				
		}
		
		private void OnShareScreenShot(Facebook.Unity.IResult result)
		{
			Debug.LogError(result.RawResult); 
		}
              
        public void FeedShare(string m_toID = "",System.Uri m_link=null, string m_linkName = "",
                                    string m_mediaSource= "", string m_picture = "",OnCallback callback=null,object userData=null)
        {  
            // Registered under FeedShare, so a feed share and a link share can be pending
            // together.
            ListenPack pack = createListenPack(callback, CallbackType.FeedShare, userData);  

            System.Uri link = m_link;      
            Facebook.Unity.FB.FeedShare(string.Empty, link, string.Empty, string.Empty, string.Empty, null, string.Empty, OnFeedShare);
    	} 
		
		/// <summary>
		/// Same branch order as OnLogin; on success the postId field of the JSON goes into the
		/// ShareInfo that Share also writes.
		/// </summary>
		private void OnFeedShare(Facebook.Unity.IShareResult result)
		{
			ListenPack pack = GetListenPack(CallbackType.FeedShare);	
			object userData = pack != null ? pack.userData : null; 
			
			Utility.DebugLog(result.RawResult);  
			if (Utility.StringCheck(result.Error))
			{
				m_ShareInfo.error = result.Error; 
				
				Utility.DebugLog(m_ShareInfo.error);    
				CallAction(pack, false, userData);  
			} 
			else if (result.Cancelled)
			{
				m_ShareInfo.error = "User Cancelled"; 
				
				Utility.DebugLog(m_ShareInfo.error);  
				CallAction(pack, false, userData);   
			}   
			else if(Utility.StringCheck(result.RawResult))
			{
				Hashtable data = (Hashtable)MiniJSON.jsonDecode(result.RawResult);  				 
				m_ShareInfo.postID = Utility.LoadString(data["postId"], string.Empty);
				
				CallAction(pack, true, userData);  
			}
			else
			{
				m_ShareInfo.error = "Unknown Error";  
				
				Utility.DebugLog(m_ShareInfo.error);  
				CallAction(pack, false, userData);    
			}
		} 
		
		
		public void Share(string contentURL, string title, string description, string photoURL, 
			FBAPI.OnCallback callback, object userData)
		{ 
			ListenPack pack = createListenPack(callback, CallbackType.Share, userData);  
			
            if (IsLoggedIn)
			{						   
				// Both URLs go through the System.Uri constructor, which throws on a malformed
				// string before the SDK is called. An empty photo URL shares without a photo.
				Facebook.Unity.FB.ShareLink(new System.Uri(contentURL), title, description, Utility.StringCheck(photoURL) ? new System.Uri(photoURL) : null, OnShare);
	    	}else{
				Utility.DebugLog("User is not logged in");
				CallAction(pack, false, userData);
			}
        }
         
		/// <summary>
		/// Mirrors OnFeedShare but answers the pack registered under Share.
		/// </summary>
		private void OnShare(Facebook.Unity.IShareResult result)
		{
			ListenPack pack = GetListenPack(CallbackType.Share);	
			object userData = pack != null ? pack.userData : null; 
			
			Utility.DebugLog(result.RawResult);  
			if (Utility.StringCheck(result.Error))
			{
				m_ShareInfo.error = result.Error; 
				
				Utility.DebugLog(m_ShareInfo.error);    
				CallAction(pack, false, userData);  
			} 
			else if (result.Cancelled)
			{
				m_ShareInfo.error = "User Cancelled"; 
				
				Utility.DebugLog(m_ShareInfo.error);  
				CallAction(pack, false, userData);   
			}   
			else if(Utility.StringCheck(result.RawResult))
			{
				Hashtable data = (Hashtable)MiniJSON.jsonDecode(result.RawResult);  				 
				m_ShareInfo.postID = Utility.LoadString(data["postId"], string.Empty);
				
				CallAction(pack, true, userData);  
			}
			else
			{
				m_ShareInfo.error = "Unknown Error";  
				
				Utility.DebugLog(m_ShareInfo.error);  
				CallAction(pack, false, userData);    
			}
		}
	    
		public FBAPI.ShareInfo GetShareInfo()
		{
			return m_ShareInfo;
		}
		
		public void AppRequest(string message, Facebook.Unity.OGActionType type, string objectID, 
			List<string> to, string data, string title, FBAPI.OnCallback callback, object userData)
		{
			// Like Share, this calls back at once with failure when not logged in.
			ListenPack pack = createListenPack(callback, CallbackType.AppRequest, userData);  
			
            if (IsLoggedIn)
			{						   
				Facebook.Unity.FB.AppRequest(message, type, objectID, to, data, title, OnAppRequest);
	    	}else{
				Utility.DebugLog("User is not logged in");
				CallAction(pack, false, userData);
			}
        }
		
		private void OnAppRequest(Facebook.Unity.IAppRequestResult result)
		{
			ListenPack pack = GetListenPack(CallbackType.AppRequest);	
			object userData = pack != null ? pack.userData : null; 
			
			Utility.DebugLog(result.RawResult);  
			if (Utility.StringCheck(result.Error))
			{
				m_AppRequestInfo.error = result.Error; 
				
				Utility.DebugLog(m_AppRequestInfo.error);    
				CallAction(pack, false, userData);  
			} 
			else if (result.Cancelled)
			{
				m_AppRequestInfo.error = "User Cancelled"; 
				
				Utility.DebugLog(m_AppRequestInfo.error);  
				CallAction(pack, false, userData);   
			}   
			else if(Utility.StringCheck(result.RawResult))
			{
				Hashtable data = (Hashtable)MiniJSON.jsonDecode(result.RawResult);  				 
				// Both keys are optional in the response; if either is absent, the field gets an
				// empty ID or an empty recipient array.
				m_AppRequestInfo.requestID = data.ContainsKey("request")?Utility.LoadString(data["request"], string.Empty):string.Empty;  
				m_AppRequestInfo.toID = data.ContainsKey("to")?ToStringArray(data["to"]):new string[]{};
				
				CallAction(pack, true, userData);  
			}
			else
			{
				m_AppRequestInfo.error = "Unknown Error";  
				
				Utility.DebugLog(m_AppRequestInfo.error);  
				CallAction(pack, false, userData);    
			}
		}
		
		public FBAPI.AppRequestInfo GetAppRequestInfo()
		{
			return m_AppRequestInfo;
		}		
		
		/// <summary>
		/// Converts a decoded JSON list element by element; null items become empty strings, and
		/// any non-list, including null, gives an empty array. Example: a list ["email", null]
		/// gives {"email", ""}.
		/// </summary>
		private static string[] ToStringArray(object value)
		{
			IList list = value as IList;
			if (list == null)
			{
				return new string[]{};
			}
			string[] result = new string[list.Count];
			for (int i = 0; i < list.Count; i++)
			{
				result[i] = list[i] != null ? list[i].ToString() : string.Empty;
			}
			return result;
		}
        
		//API Method For Facebook ============================================= END 
		//Listen Pack Method For API ============================================= START 
		
		private ListenPack createListenPack(FBAPI.OnCallback callback, CallbackType type)
		{
			// Registers with no userData.
			return createListenPack(callback, type, null);  
		}
		
		private ListenPack createListenPack(FBAPI.OnCallback callback, CallbackType type, object userData)
		{
			// When a pack of this type is already pending, the new pack returned here is left out
			// of the pool, so only the earlier caller's callback is reached by the SDK result.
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
				// Add cannot meet a duplicate key here because the lookup above has already ruled
				// one out.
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
			// A null pack means nothing was waiting for this result, and the call is skipped.
			if (pack != null) 
			{
				pack.callAction(isSuccess, userData);   
			}
		}
		
		//Listen Pack Method for API ============================================= END
        
        
        private class ListenPack
		{
			public int packID;
			public FBAPI.OnCallback callback;
			public object userData; 
			
			/// <summary>
			/// Removes itself from the pool before invoking the callback, so the callback can start
			/// a new request of the same type and register a fresh pack.
			/// </summary>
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
		} 
		
		/// <summary>
		/// Every field starts as an empty string, empty array or zero, never null, so readers can
		/// use a fresh instance without null checks.
		/// </summary>
		public class LoginInfo 
		{
			public string userID;  
			public string accessToken;
			/// <summary>
			/// Taken from the expiration_timestamp field of the login JSON.
			/// </summary>
			public long expiration;
			public string[] grantedPermissions; 
			public string[] declinedPermissions;
			public string error;  
			
			public LoginInfo() 
			{
				userID = string.Empty; 
				accessToken = string.Empty; 
				expiration = 0; 
				grantedPermissions = new string[]{}; 
				declinedPermissions = new string[]{}; 
				error = string.Empty;    
			}
		}
		
		public class UserInfo
		{
			public string id; 
			public string name;
			public string url;
			public string error;   
			
			public UserInfo() 
			{
				id = string.Empty; 
				name = string.Empty; 
				url = string.Empty; 
				error = string.Empty;    
			}		
		}
		
		public class ShareInfo
		{
			public string postID; 
			public string error; 
			
			public ShareInfo()
			{
				postID = string.Empty; 
				error = string.Empty;  
			}
				
		} 
		
		/// <summary>
		/// Filled by OnAppRequest from the request and to fields of the response.
		/// </summary>
		public class AppRequestInfo
		{
			public string requestID; 
			public string[] toID; 
			public string error;  
			
			public AppRequestInfo() 
			{
				requestID = string.Empty;
				toID = new string[]{}; 
				error = string.Empty; 
			} 
		} 
		
	}
    

}
