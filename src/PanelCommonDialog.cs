/*
 * Shows a reusable dialog by setting the title parts, message and visible buttons, then reports
 * which button was pressed. Each Set call arms one answer path and clears the other. A banner
 * texture is requested from the asset bundle, and Update polls for it each frame until it arrives.
 * The dialog never closes itself on an answer; Dismiss hides it or destroys it.
 */
using UnityEngine;
using System;

// 汎用ダイアログ(2D/Prefab/Common/Panel_Common): a title, a message, an optional banner and OK /
// Cancel buttons. The answer goes to a callback (true for OK) or, in the target form, as a message
// to the target carrying the caption of the pressed button.
public class PanelCommonDialog : MonoBehaviour
{
	public enum TitleType {
		None,			// タイトルなし
		Text,			// テキストタイトル
		TextOnly,		// テキストのみ
		Texture,		// スプライトのタイトル
		SimpleTexture,	// テクスチャ(パス指定)のタイトル
		CommonBase,		// 共通ベースのテキストタイトル
	}

	public enum BannerPosition {
		Top,
		Bottom,
	}

	public class BannerItem {
		public BannerPosition	_pos;
		public Vector2			_size;
		public string			_path;
		public string			_fileName;
		public string			_text;
	}

	public UILabel			_titleText;
	public UISprite			_titleSprite;
	public UITexture		_titleTexture;
	public UILabel			_message;
	public UIButtonMessage	_okButton;
	public UIButtonMessage	_cancelButton;
	public UILabel			_okLabel;
	public UILabel			_cancelLabel;
	public GameObject		_fadeBG;
	public UITexture		_banner;
	public UILabel			_bannerText;

	private Action<bool>	_callback;
	private GameObject		_target;
	private string			_functionName;
	private string			_bannerName;

	public void SetCommonDialog(Action<bool> callback, TitleType type, string title, string msg, bool okEnable, bool cancelEnable = false)
	{
		_callback = callback;
		// Clearing the target means a callback dialog never also sends a message; the target form
		// clears the callback in the same way.
		_target = null;
		Show(type, title, msg, okEnable, cancelEnable);
	}

	public void SetCommonDialog(GameObject target, string functionName, TitleType type, string title, string msg, bool okEnable, bool cancelEnable)
	{
		_callback = null;
		_target = target;
		_functionName = functionName;
		Show(type, title, msg, okEnable, cancelEnable);
	}

	public void SetCommonDialogWithBanner(Action<bool> callback, TitleType type, string title, string msg, BannerItem banner, bool okEnable, bool cancelEnable)
	{
		SetCommonDialog(callback, type, title, msg, okEnable, cancelEnable);
		// A null or empty file name hides the banner, but the banner text is still set.
		_bannerName = string.IsNullOrEmpty(banner._fileName) ? null : banner._fileName;
		_banner.gameObject.SetActive(_bannerName != null);
		_bannerText.text = banner._text;
		if (_bannerName == null) {
			return;
		}
		Transform trans = _banner.cachedTransform;
		trans.localScale = new Vector3(banner._size.x, banner._size.y, 1f);
		// The banner is scaled to its size and placed one height above or below the centre, so
		// size (600, 120) at Bottom goes to y = -120.
		trans.localPosition = new Vector3(0f, banner._pos == BannerPosition.Top ? banner._size.y : -banner._size.y, trans.localPosition.z);
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), banner._path, _bannerName);
	}

	private void Show(TitleType type, string title, string msg, bool okEnable, bool cancelEnable)
	{
		gameObject.SetActive(true);
		_fadeBG.SetActive(true);
		// Text, TextOnly and CommonBase all use the text label; the sprite and texture titles show
		// only for their own type, with title read as a sprite name or a Resources path.
		bool isText = type == TitleType.Text || type == TitleType.TextOnly || type == TitleType.CommonBase;
		_titleText.gameObject.SetActive(isText);
		_titleText.text = isText ? title : string.Empty;
		_titleSprite.gameObject.SetActive(type == TitleType.Texture);
		if (type == TitleType.Texture) {
			_titleSprite.spriteName = title;
		}
		_titleTexture.gameObject.SetActive(type == TitleType.SimpleTexture);
		if (type == TitleType.SimpleTexture) {
			_titleTexture.mainTexture = Resources.Load(title) as Texture2D;
		}
		_message.text = msg;
		_okButton.gameObject.SetActive(okEnable);
		_cancelButton.gameObject.SetActive(cancelEnable);
		_okLabel.gameObject.SetActive(okEnable);
		_cancelLabel.gameObject.SetActive(cancelEnable);
		// Button captions go back to the localised OK and Cancel on every Show, so SetOKButtonTxt
		// and SetCancelButtonTxt must come after the Set call.
		_okLabel.text = Localization.instance.Get("ID_UI_OK");
		_cancelLabel.text = Localization.instance.Get("ID_UI_CANCEL");
	}

	private void Update()
	{
		// バナー読み込み待ち
		if (_bannerName != null) {
			Texture2D tex = AssetBundleManager.Get().GetObject(typeof(Texture2D), _bannerName, null) as Texture2D;
			if (tex != null) {
				_banner.mainTexture = tex;
				// Clearing the name stops the polling once the texture is in.
				_bannerName = null;
			}
		}
	}

	public void SetOKButtonTxt(string txt)
	{
		_okLabel.text = txt;
	}

	// PanelBattleGUI passes a second flag that no line gives a meaning to; the text is set alike.
	public void SetCancelButtonTxt(string txt, bool flag = false)
	{
		_cancelLabel.text = txt;
	}

	public void EnableFadeBG(bool enable)
	{
		_fadeBG.SetActive(enable);
	}

	// 閉じる: destroy removes the panel, otherwise it is only hidden and can be set again
	public void Dismiss()
	{
		Dismiss(false);
	}

	public void Dismiss(bool destroy)
	{
		gameObject.SetActive(false);
		if (destroy) {
			Destroy(gameObject);
		}
	}

	private void OnClickOK()
	{
		// The target form receives the caption as shown, which may be custom text set by
		// SetOKButtonTxt.
		Answer(true, _okLabel.text);
	}

	private void OnClickCancel()
	{
		Answer(false, _cancelLabel.text);
	}

	private void Answer(bool ok, string caption)
	{
		// With neither a callback nor a target, a press does nothing.
		if (_callback != null) {
			_callback(ok);
		}
		else if (_target != null) {
			_target.SendMessage(_functionName, caption, SendMessageOptions.DontRequireReceiver);
		}
	}
}
