/*
 * Collects an ID and password for an account transfer and submits them through DataManager.
 * Initialize tweens the panel in with the start button disabled. SetID and SetPassword recheck
 * both fields after each change and enable start only when the ID has at least 6 characters, the
 * password has 6 to 12, and both contain only ASCII letters and digits. StartGame disables the
 * inputs, adds a common dialog, shows a progress icon and calls transAccount. On success the
 * dialog's OK tweens the panel out and reports true to the sequence object; on an error its OK
 * restores the inputs. Cancel reports false and tweens out, and TweenEventReceiver destroys the
 * panel after any reverse tween.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class PanelTransAccount : MonoBehaviour {
	public UITweener _tweenPanel;
	public UIInput _inputID;
	public UIInput _inputPassword;
	public UIButton _btnCancel;
	public UIButton _btnGameStart;
	public UILabel _labelStart;

	private GameObject _seqObj;
	private string _id;
	private string _password;
	/// <summary>
	/// Set while a cancel or transfer is in progress; EnableInputs(true) clears it again on the
	/// error path.
	/// </summary>
	private bool _isDecided;
	private bool _isPlayingTween;

	private void Start()
	{
	}

	public void Initialize(GameObject seqObj)
	{
		_seqObj = seqObj;
		_id = string.Empty;
		_password = string.Empty;
		// Start stays disabled until SetID or SetPassword finds both fields valid.
		_btnGameStart.isEnabled = false;
		_labelStart.color = Color.gray;
		_isDecided = false;
		
		_tweenPanel.Play(true);
		_isPlayingTween = true;
	}
	
	private void Update()
	{
		// The back key acts as Cancel only when nothing is blocked, no tween is running and the
		// cancel button is enabled; EnableInputs(false) disables that button while a transfer
		// runs.
		if (SequenceManager.IsAndroidBack() &&
		    SequenceManager.GetBlockFlag() == false &&
		    _isPlayingTween == false &&
		    _btnCancel.isEnabled)
		{
			Cancel();
		}
	}
	
	private void EnableInputs(bool enable)
	{
		_btnCancel.isEnabled = enable;
		_btnGameStart.isEnabled = enable;
		_inputID.enabled = enable;
		_inputPassword.enabled = enable;
		
		if (enable)
		{
			_isDecided = false;
		}
	}

	private void SetID(string input)
	{
		// 특수문자 파고들어오는것 검사
		_inputID.text = input;
		_id = input;

		// 아이디 & 패스워드 자리수 검사
		if (_id.Length >= 6 && _password.Length >= 6 && _password.Length <= 12)
		{
			Match match1 = Regex.Match(_id, @"^[a-zA-Z0-9]+$");
			Match match2 = Regex.Match(_password, @"^[a-zA-Z0-9]+$");
			
			if (match1.Success && match2.Success)
			{
				_btnGameStart.isEnabled = true;
				_labelStart.color = Color.white;
			}
			else
			{
				_btnGameStart.isEnabled = false;
				_labelStart.color = Color.gray;
			}
		}
		else
		{
			_btnGameStart.isEnabled = false;
			_labelStart.color = Color.gray;
		}
	}	

	private void SetPassword(string input)
	{
		// 특수문자 파고들어오는것 검사
		_inputPassword.text = input;
		// Same rule as SetID, so a change to either field can switch the start button on or off.
		_password = input;
		
		// 아이디 & 패스워드 자리수 검사
		if (_id.Length >= 6 && _password.Length >= 6 && _password.Length <= 12)
		{
			Match match1 = Regex.Match(_id, @"^[a-zA-Z0-9]+$");
			Match match2 = Regex.Match(_password, @"^[a-zA-Z0-9]+$");
			
			if (match1.Success && match2.Success)
			{
				_btnGameStart.isEnabled = true;
				_labelStart.color = Color.white;
			}
			else
			{
				_btnGameStart.isEnabled = false;
				_labelStart.color = Color.gray;
			}
		}
		else
		{
			_btnGameStart.isEnabled = false;
			_labelStart.color = Color.gray;
		}
	}
	
	private void Cancel()
	{
		if (_isDecided) 
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

		EnableInputs(false);
		
		// Tween Play
		_tweenPanel.Play(false);
		_isPlayingTween = true;		
		
		_isDecided = true;
		
		_seqObj.SendMessage("CloseTransAccountPanel", false);
	}
	
	private void StartGame()
	{
		if (_isDecided)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		EnableInputs(false);
		
		// The dialog is created before the request so that both result branches can fill it in; it
		// goes under this panel's parent, not under the panel itself.
		GameObject _panelObj = NGUITools.AddChild(gameObject.transform.parent.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		PanelCommonDialog _panel = _panelObj.GetComponent<PanelCommonDialog>();

		// 깊이 보정
		Vector3 _movePos = _panelObj.transform.localPosition;
		_movePos.z = -3f;
		_panelObj.transform.localPosition = _movePos;
		
		_isDecided = true;
		
		SequenceManager.ShowProgressIcon(true);
		// The request sends the _id and _password held at click time. Whatever the result, the
		// callback hides the progress icon first.
		DataManager.accessor.transAccount(delegate(DP_RESULT res)
		                                  {
			SequenceManager.ShowProgressIcon(false);
			if(res == DP_RESULT.RESULT_OK)
			{
				System.Action<bool> act = delegate(bool ret)
				{
					// 씬 전환 시 오브젝트가 사라지므로 아래의 에러 방어코드 추가
					DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if(this == null)
						return;

					_panel.Dismiss(true);
					_panel = null;

					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

					// Panel Tween
					_tweenPanel.Play(false);
					_isPlayingTween = true;

					// On success, tutorial prefs are reset before the sequence is told the
					// transfer succeeded.
					TutorialManager.InitPlayerPrefs();
					
					_seqObj.SendMessage("CloseTransAccountPanel", true);
				};
				_panel.SetCommonDialog(act, PanelCommonDialog.TitleType.None, string.Empty, Localization.instance.Get("ID_DESC_TRANS_ACCOUNT_SUCCESS"), true, false);
				_panel.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
			}
			else
			{
				// 이미 인수되었거나 패스워드가 정확하지 않습니다.
				string _msg = Localization.instance.Get("ID_MSG_TRANS_ACCOUNT_ERROR") + StrFormat.Replace(Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC3"), ((int)res).ToString());
				if (res == DP_RESULT.ERR_USER_INVALID_PASSWORD || res == DP_RESULT.ERR_USER_NON_EXIST_ACCOUNT)
				{
					_msg = Localization.instance.Get("ID_MSG_TRANS_ACCOUNT_WRONG_PW") + StrFormat.Replace(Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC3"), ((int)res).ToString());
				}
				else if (res == DP_RESULT.ERR_USER_EXPIRED_PASSWORD) // 패스워드 유효기간이 만료된 계정
				{
					_msg = Localization.instance.Get("ID_MSG_TIME_OUT_ACCOUNT");
				}
				else if (res == DP_RESULT.ERR_USER_ALREADY_TAKEOVER) // 이미 인수된 계정
				{
					_msg = Localization.instance.Get("ID_MSG_DONE_ACCOUNT");
				}
				
				System.Action<bool> act = delegate(bool ret)
				{
					// 씬 전환 시 오브젝트가 사라지므로 아래의 에러 방어코드 추가
					DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if(this == null)
						return;

					_panel.Dismiss(true);
					_panel = null;

					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					// EnableInputs(true) also re-enables start, so start is turned off again until
					// SetID or SetPassword next validates the fields.
					EnableInputs(true);
					_btnGameStart.isEnabled = false;
					_labelStart.color = Color.gray;
				};
				_panel.SetCommonDialog(act, PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution", _msg, true, false);
				_panel.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
			}
		                                  }, _id, _password);
	}

	// TweenEvent
	private void TweenEventReceiver()
	{
		_isPlayingTween = false;
		
		// Only the closing tween from Cancel or a successful transfer destroys the panel.
		if (_tweenPanel.direction != AnimationOrTween.Direction.Forward)
		{
			_seqObj = null;
			
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}
}
