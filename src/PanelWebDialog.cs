using UnityEngine;
using System;

// Webページのダイアログ(2D/Prefab/Common/Panel_Web): a title, the page in WebViewer's view, a close
// button (answers true) and a reload button (hidden unless the caller shows it).
public class PanelWebDialog : MonoBehaviour
{
	public UILabel			_title;
	public UIButtonMessage	_closeButton;
	public UIButtonMessage	_reloadButton;

	private Action<bool>	_callback;
	private WebViewObject	_webView;

	public void SetWebViewDialog(Action<bool> callback, string title, string url)
	{
		_callback = callback;
		_title.text = title;
		gameObject.SetActive(true);
		_webView = WebViewer.CreateWebViewInstance(new Rect(0, 0, Screen.width, Screen.height), url, gameObject).GetComponent<WebViewObject>();
	}

	public void Dismiss(bool destroy)
	{
		if (_webView != null) {
			_webView.SetVisibility(false);
			if (destroy) {
				Destroy(_webView.gameObject);
			}
		}
		gameObject.SetActive(false);
		if (destroy) {
			Destroy(gameObject);
		}
	}

	private void OnClickClose()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		if (_callback != null) {
			_callback(true);
		}
	}

	private void OnClickReload()
	{
		_webView.Reload();
	}
}
