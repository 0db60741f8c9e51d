/*
 * Shows a card's selection status in an overlay panel. SetState picks sprites, an optional label
 * and an info message from the state, and keeps the current state so repeated calls with the same
 * state and text return early. None and Max hide the panel and skip every other change.
 */
using UnityEngine;

public class CardSelectState : MonoBehaviour
{
	public GameObject	_nullPanel;

	public UISprite		_stateBase;
	public UISprite		_stateTxt;
	public UILabel		_stateTxtLabel;
	public UILabel		_stateInfo;
	public GameObject	_infoBase;

	public enum SelectState
	{
		Selecting,
		InvalidCard,
		SameCharacter,
		CostOver,
		NeedEncount,
		DifferentWeapon,
		IsSupporter,
		InOtherParty,
		InOtherPartySupporter,
		InExpeditionrParty,
		None,
		Max,
	}

	/// <summary>
	/// Starts as None from Awake, so the first visible state always applies its sprites.
	/// </summary>
	private SelectState	_curState;

	/// <summary>
	/// Indexed by (int)state, with ten entries for Selecting through InExpeditionrParty. None and
	/// Max never reach it because SetState returns before the lookup.
	/// </summary>
	private static readonly string[]	_stateInfoTxt =
	{
		"移除",					// 未選択中
		"无法选择该卡片",		// 選択不可
		"相同角色\n无法登陆",	// 同一キャラクターが選択されている
		"COST值超过",			// コストオーバー
		"完成\n邂逅任务\n成为伙伴吧！",			// 邂逅イベントが終化していない.
		"这个武器\n无法进化",	// 呼び出した武器では同名進化できない.
		string.Empty,			// イベント進行度不足でサポーターになれない.
		string.Empty,			// 他のパーティでイベント進行中.
		string.Empty,			// 他のパーティでイベント進行中(サポーター).
		string.Empty,			// パーティにイベント進行中の人がいるので編成できない.
	};


	//==================================================
	private void Awake()
	{
		_curState = SelectState.None;
		_nullPanel.SetActive(false);
	}

	//==================================================
	//==================================================
	public void SetState(SelectState state, string msg, bool setMsgBase)
	{
		// The info text is shown again on every call, including the early returns below.
		HideText(false);

		if(state == SelectState.Max || state == SelectState.None) {
			_curState = state;
			_nullPanel.SetActive(false);
			return;
		}

		//いるなら選択されている.
		_nullPanel.SetActive(true);

		// Text is compared after lookup. If the table supplied the current text, an empty msg
		// differs from it, so the sprites are set again.
		if(_curState == state && _stateInfo.text == msg) {
			return;
		}
		_curState = state;

		// Reset each time, because only the three label-based states below hide the logo sprite or
		// fill the label.
		_stateTxt.enabled = true;
		_stateTxtLabel.text = string.Empty;

		if(state == SelectState.Selecting) {
			_stateBase.spriteName = "main_gui_box_04_blue";
			_stateTxt.spriteName = "main_gui_logo_selecet";

		} else if(state == SelectState.IsSupporter) {
			_stateBase.spriteName = "main_gui_box_04_blue";
			_stateTxt.spriteName = "main_gui_logo_kizuna_01";

		} else if(state == SelectState.InOtherParty) {
			_stateBase.spriteName = "main_gui_box_04_blue";
			_stateTxt.enabled = false;
			_stateTxtLabel.text = "已经向别的\n据点出击";

		} else if(state == SelectState.InOtherPartySupporter) {
			_stateBase.spriteName = "main_gui_box_04_blue";
			_stateTxt.enabled = false;
			_stateTxtLabel.text = "已经向别的\n据点出击";

		} else if(state == SelectState.InExpeditionrParty) {
			_stateBase.spriteName = "main_gui_box_04_blue";
			_stateTxt.enabled = false;
			_stateTxtLabel.text = "存在已经出击\n的队员";

		} else {
			_stateBase.spriteName = "main_gui_box_04_red";
			_stateTxt.spriteName = "main_gui_logo_selecet_no";
		}

		_stateTxt.MakePixelPerfect();

		_stateInfo.cachedGameObject.SetActive(true);
		// msg must not be null. An empty msg falls back to the table entry for the state.
		if(msg.Length > 0) {
			_stateInfo.text = msg;
		} else {
			_stateInfo.text = _stateInfoTxt[(int)state];
		}

		// For states whose table entry is string.Empty and an empty msg, the backing stays hidden
		// even when setMsgBase is true.
		if(setMsgBase == true && _stateInfo.text.Length > 0) {
			_infoBase.SetActive(true);
		} else {
			_infoBase.SetActive(false);
		}
	}

	//==================================================
	public SelectState GetSelectState()
	{
		return _curState;
	}

	//==================================================
	public void HideText(bool hide)
	{
		_stateInfo.cachedGameObject.SetActive(!hide);
	}

	//==================================================
	public void HideLabelText(bool hide)
	{
		_stateTxtLabel.cachedGameObject.SetActive(!hide);
	}
}
