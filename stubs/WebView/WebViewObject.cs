// Stand-in for unity-webview's WebViewObject (global): a native web view over the game; here it prints what it would load and reports the page loaded on the next frame (no page is fetched).
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> onLoaded;
	string pendingUrl;
	bool visible;

	/// <summary>
	/// cb receives messages from the page's script, err load errors, ld the URL of each page
	/// loaded. transparent, ua and enableWKWebView only shape the native view.
	/// </summary>
	public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld, bool enableWKWebView)
	{
		onLoaded = ld;
	}

	/// <summary>Prints the URL; ld hears it loaded on the next frame.</summary>
	public void LoadURL(string url)
	{
		Debug.Log("[WebView] LoadURL " + url);
		pendingUrl = url;
	}

	public void SetVisibility(bool v)
	{
		if (v != visible) Debug.Log("[WebView] " + (v ? "shown" : "hidden"));
		visible = v;
	}

	/// <summary>Insets of the view from the screen edges, in pixels.</summary>
	public void SetMargins(int left, int top, int right, int bottom)
	{
	}

	void Update()
	{
		if (pendingUrl == null) return;
		string url = pendingUrl;
		pendingUrl = null;
		if (onLoaded != null) onLoaded(url);
	}
}
