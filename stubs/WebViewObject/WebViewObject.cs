// Stands in for the in-game web view plugin (WebViewObject). Nothing is drawn: LoadURL fetches the
// page with the engine's WWW (user agent and cookies sent as headers), keeps its text, and calls
// back "FinishLoad" when it arrives or "LoadError" when the fetch fails, as the native view does. A
// page's script command (e.g. "GoPresent", "CopyClipboard?text=..") comes in through PageCommand (the
// host: "WebViewObject PageCommand GoPresent") and goes to the callback as the native view sends it.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	Action<string> _callback;
	string _userAgent;
	readonly Dictionary<string, string> _cookies = new Dictionary<string, string>();
	readonly List<string> _history = new List<string>();
	bool _visible;

	/// <summary>Left, top, right and bottom margins from the screen's edges, in pixels.</summary>
	public int[] Margins { get; private set; }

	/// <summary>The text of the page last loaded (null until one arrives).</summary>
	public string Text { get; private set; }

	public void Init(Action<string> callback, string userAgent)
	{
		_callback = callback;
		_userAgent = userAgent;
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		Margins = new int[] { left, top, right, bottom };
	}

	public void SetCookie(string name, string value, string path, string domain)
	{
		_cookies[name] = value;
	}

	public void LoadURL(string url)
	{
		_history.Add(url);
		StartCoroutine(Fetch(url));
	}

	public void Reload()
	{
		if (_history.Count > 0)
			StartCoroutine(Fetch(_history[_history.Count - 1]));
	}

	public void PageCommand(string message) { Send(message); }

	public bool CanGoBack() { return _history.Count > 1; }

	public void SetVisibility(bool visible) { _visible = visible; }

	public bool GetVisibility() { return _visible; }

	IEnumerator Fetch(string url)
	{
		var headers = new Hashtable();
		if (!string.IsNullOrEmpty(_userAgent))
			headers["User-Agent"] = _userAgent;
		if (_cookies.Count > 0) {
			var pairs = new List<string>();
			foreach (KeyValuePair<string, string> c in _cookies)
				pairs.Add(c.Key + "=" + c.Value);
			headers["Cookie"] = string.Join("; ", pairs);
		}
		WWW www = new WWW(url, null, headers);
		yield return www;
		if (!string.IsNullOrEmpty(www.error)) {
			Send("LoadError");
		} else {
			Text = www.text;
			Send("FinishLoad");
		}
	}

	void Send(string message)
	{
		if (_callback != null)
			_callback(message);
	}
}
