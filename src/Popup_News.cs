/*
 * Shows a news popup whose content is a web page loaded into a WebViewObject. Start sets up the
 * web view and its callbacks and wires the tab and close buttons to OnClickFunction. In resets the
 * gate flag, starts the spinner and selects the game-news tab, which starts the ShowWebView
 * coroutine. That coroutine waits until OnIn has set the view's margins and raised m_CanShow. The
 * loaded callback then hides the spinner and shows the view only while m_CanShow is set. OnOut and
 * the close button clear that flag and hide the view.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using APIClass;
using UnityEngine.Networking;
using System.IO;
using System;
using ElneRo;

public class Popup_News : GamePanel
{
	private enum tabState
	{
		gameNews,
		systemNews
	}

	public GameObject gameNewsTab_btn;
	public GameObject systemTab_btn;
	public GameObject close_btn;
	public GameObject gameNewsPage_obj;
	public GameObject systemNewsPage_obj;
	public GameObject loading_obj;
	public WebViewObject webView_Obj;
	public Transform anchorLeftTop;
	public Transform anchorRightBot;
	public Text title_text;

	Sequence loadSequence;
	/// <summary>
	/// Seconds for one full turn of the loading spinner.
	/// </summary>
	float rotateSpeed = 1f;
	/// <summary>
	/// Set only in OnIn, once margins are applied; cleared by In, Reset and close. ShowWebView
	/// waits on it, and the loaded callback checks it.
	/// </summary>
	bool m_CanShow;

	private void Start()
	{
		// 初始化webview
		webView_Obj.Init((msg) =>
		{
			Utility.DebugLog(string.Format("CallFromJS[{0}]", msg));
		}, true, string.Empty, (msg) =>
		{
			Utility.DebugLog(string.Format("CallOnError[{0}]", msg));
		}, (msg) =>
		{
			Utility.DebugLog(string.Format("CallOnLoaded[{0}]", msg));
			// A page may finish loading after the panel has closed, so visibility follows
			// m_CanShow rather than always turning on.
			loading_obj.SetActive(false);
			if(m_CanShow){
				webView_Obj.SetVisibility(true);
			}else{
				webView_Obj.SetVisibility(false);
			}
		}, true);

		EventListener.Get(gameNewsTab_btn).onClick = OnClickFunction;
		EventListener.Get(systemTab_btn).onClick = OnClickFunction;
		EventListener.Get(close_btn).onClick = OnClickFunction;
	}

	public override void In()
	{
		// Cleared before ChangeTabButton starts ShowWebView, so the URL is not loaded until OnIn
		// has positioned the view.
		m_CanShow = false;
		LoadAnimation();
		loading_obj.SetActive(true);
		ChangeTabButton(tabState.gameNews);
		ChangePage(gameNewsTab_btn);
		title_text.text = Localization.GetString("016000073");
		Utility.GetComponent<Text>(gameNewsTab_btn, "Text").text = Localization.GetString("016000074");
		Utility.GetComponent<Text>(systemTab_btn, "Text").text = Localization.GetString("016000075");
		base.In();
	}

	protected override void OnIn()
	{
		// Screen y grows upward, so the top margin is Screen.height minus the anchor's y. With
		// Screen.height 1080 and leftTopPos.y 980, top is 100.
		var leftTopPos = Camera.main.WorldToScreenPoint(anchorLeftTop.position);
		var rightBotPos = Camera.main.WorldToScreenPoint(anchorRightBot.position);
		int left = (int)leftTopPos.x;
		int right = Screen.width - (int)rightBotPos.x;
		int top = Screen.height - (int)leftTopPos.y;
		int botton = (int)rightBotPos.y;
		webView_Obj.SetMargins(left, top, right, botton);
		m_CanShow = true;
	}

	protected override void OnOut()
	{
		Reset();
	}

	void LoadAnimation()
	{
		loadSequence = DOTween.Sequence();
		// Spins -360 degrees over rotateSpeed seconds at a linear ease, and SetLoops(-1) repeats
		// it until Reset kills the sequence.
		loadSequence.Append(loading_obj.transform.DORotate(new Vector3(0f, 0f, -360), rotateSpeed, RotateMode.FastBeyond360).SetEase(Ease.Linear)).SetLoops(-1);
	}

	//TabButton狀態
	void ChangeTabButton(tabState state)
	{
		Utility.GetComponent<Image>(gameNewsTab_btn, "Image").sprite =
			(state == tabState.gameNews) ?
			MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal02") :
			MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal01");

		Utility.GetComponent<Text>(gameNewsTab_btn, "Text").color =
			(state == tabState.gameNews) ?
			Utility.HexToColor("F9F8D3FF") :
			Utility.HexToColor("C2A38FFF");

		Utility.GetComponent<Image>(systemTab_btn, "Image").sprite =
			(state == tabState.systemNews) ?
			MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal02") :
			MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("common_tab_horizontal01");

		Utility.GetComponent<Text>(systemTab_btn, "Text").color =
			(state == tabState.systemNews) ?
			Utility.HexToColor("F9F8D3FF") :
			Utility.HexToColor("C2A38FFF");

		// Hides the old page while the newly chosen tab loads; the loaded callback shows it again.
		webView_Obj.SetVisibility(false);

		// 取得路徑URL
		string targetUrl = "https://www.news-portal.example/Portal/GAnnounce?gameid=PNN&ostype={0}&type={1}&language={2}";
		// 1 asks for game news and 2 for system news, passed as the type query parameter.
		int tab = (state == tabState.gameNews) ? 1 : 2;
		var url = string.Format(targetUrl, MonoBehaviourSingleton<GameManager>.Instance.Device, tab, MonoBehaviourSingleton<GameManager>.Instance.Language);

		// 呼叫顯示WebView
		StartCoroutine(ShowWebView(url));
	}

	IEnumerator ShowWebView(string targetURL)
	{
		yield return new WaitUntil(() => m_CanShow == true);
		// Anything not starting with "http" is treated as a path relative to StreamingAssets.
		if (targetURL.StartsWith("http"))
		{
			webView_Obj.LoadURL(targetURL.Replace(" ", "%20"));
		}
		else
		{
			// 把檔案從 SteamingAssets 複製到 PersistentAssets
			var exts = new string[] { ".jpg", ".html" };
			foreach (var ext in exts)
			{
				// The .jpg is copied first and the .html last, and only the .html is loaded, so
				// the page can reference the copied image.
				var url = targetURL.Replace(".html", ext);
				var src = Path.Combine(Application.streamingAssetsPath, url);
				var dst = Path.Combine(Application.persistentDataPath, url);
				byte[] result = null;
				// When the source path is URL-shaped it is read with WWW; otherwise it is read
				// straight from disk.
				if (src.Contains("://"))
				{
					var www = new WWW(src);
					yield return www;
					result = www.bytes;
				}
				else
				{
					result = File.ReadAllBytes(src);
				}
				File.WriteAllBytes(dst, result);
				//基本上html及jpg需成對加入streaming的目錄內，可以執行
				if (ext == ".html")
				{
					webView_Obj.LoadURL("file://" + dst.Replace(" ", "%20"));
					break;
				}
			}
		}
	}

	void ChangePage(GameObject btn)
	{
		gameNewsPage_obj.SetActive((btn == gameNewsTab_btn) ? true : false);
		systemNewsPage_obj.SetActive((btn == systemTab_btn) ? true : false);
	}

	void Reset()
	{
		// Kill(true) completes the tween before removing it, leaving the spinner at its end
		// rotation.
		loadSequence.Kill(true);
		loading_obj.SetActive(false);
		m_CanShow = false;
		webView_Obj.SetVisibility(false);
	}

	void OnClickFunction(GameObject btn)
	{
		if (btn == gameNewsTab_btn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
			ChangeTabButton(tabState.gameNews);
			ChangePage(btn);
		}
		else if (btn == systemTab_btn)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_bo");
			ChangeTabButton(tabState.systemNews);
			ChangePage(btn);
		}
		else if (btn == close_btn)
		{
			// Cleared so a page that finishes loading after close stays hidden.
			m_CanShow = false;
			webView_Obj.SetVisibility(false);

			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.News);
		}
	}
}
