using UnityEngine;
using System;

/// <summary>
/// Renames a party: the field shows the current name until a new one is typed, which is kept on the
/// device (PartyManager.SetPartyName) when OK is tapped; an empty name keeps the old one. The callback hears true for OK, false for cancel.
/// </summary>
public class PanelRenameParty : MonoBehaviour
{
	public UIInput		_input;
	public UILabel		_txtTitle;

	private static readonly int _maxNameLength = 10;

	private PartyManager.PartyType	_type;
	private int						_index;
	private Action<bool>			_callback;

	public void Initialize(PartyManager.PartyType type, int index) {
		_type = type;
		_index = index;
		_input.maxChars = _maxNameLength;
		_input.defaultText = PartyManager.GetPartyName(type, index);
		_input.text = string.Empty;
		_txtTitle.text = "队伍名称变更";
	}

	public void BringIn(Action<bool> callback) {
		_callback = callback;
		gameObject.SetActive(true);
		_input.selected = true;
	}

	public void Dismiss(bool destroy) {
		_input.selected = false;
		if (destroy) {
			Destroy(gameObject);
		} else {
			gameObject.SetActive(false);
		}
	}

	private void OnClickOK() {
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		string name = _input.text.Trim();
		if (name.Length > 0) {
			PartyManager.SetPartyName(_type, _index, name);
		}
		Finish(true);
	}

	private void OnClickCancel() {
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		Finish(false);
	}

	// 入力欄で改行したら OK と同じ
	private void OnSubmit(string text) {
		OnClickOK();
	}

	private void Finish(bool ret) {
		Action<bool> callback = _callback;
		_callback = null;
		if (callback != null) {
			callback(ret);
		}
	}
}
