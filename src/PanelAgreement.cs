/*
 * Shows a consent panel that tweens in on Initialize and reports the player's choice to the
 * sequence object given there. Accept and Decline each play a sound, tween the panel out, send
 * CloseAgreementMessage with true or false, disable the buttons and set _isDecided so later clicks
 * are ignored. ShowAgreement opens a web dialog and holds the same flag until the dialog's
 * callback clears it. When a reverse tween ends, TweenEventReceiver destroys the panel.
 */
using UnityEngine;

public class PanelAgreement : MonoBehaviour {
	public UITweener _tweenPanel;
	public UIButton _btnCancel;
	public UIButton _btnGameStart;
	public UIButton _btnNotice;

	private GameObject _seqObj;
	private PanelWebDialog _webDialog;
	/// <summary>
	/// Set once a choice is made or the web dialog is open; every handler returns early while it is
	/// true.
	/// </summary>
	private bool _isDecided;
	/// <summary>
	/// True from starting a tween until TweenEventReceiver runs; the back key is ignored in
	/// between.
	/// </summary>
	private bool _isPlayingTween;

	private void Start()
	{
		_webDialog = null;
		_isDecided = false;
		_isPlayingTween = false;
	}

	public void Initialize(GameObject seqObj)
	{
		_seqObj = seqObj;
		
		_tweenPanel.Play(true);
		_isPlayingTween = true;
	}
	
	private void Update()
	{
		// PC를 위한 뒤로가기 버튼 추가(manager에서 밀림 예정이라 하여 영향력이 적은 업데이트에 추가함)
		if(SequenceManager.IsAndroidBack() && SequenceManager.GetBlockFlag() == false && _isPlayingTween == false)
		{
			// The back key counts as declining, but only after the tween has finished and while
			// the sequence is not blocked.
			Decline();
		}
	}

	private void EnableInputs(bool enable)
	{
		_btnCancel.isEnabled = enable;
		_btnGameStart.isEnabled = enable;
		_btnNotice.isEnabled = enable;
	}

	private void Decline()
	{
		if (_isDecided) 
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");

		// Tween Play
		_tweenPanel.Play(false);
		_isPlayingTween = true;
		
		// 패널 제거. 부모에 전달
		_seqObj.SendMessage("CloseAgreementMessage", false);
		
		EnableInputs(false);
		
		_isDecided = true;
	}

	private void Accept()
	{
		if (_isDecided) 
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		// Tween Play
		_tweenPanel.Play(false);
		_isPlayingTween = true;
		
		// 패널 제거. 부모에 전달
		_seqObj.SendMessage("CloseAgreementMessage", true);
		
		EnableInputs(false);
		
		_isDecided = true;		
		
	}

	private void ShowAgreement()
	{
		if (_isDecided) 
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		GameObject _panelWeb = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		_panelWeb.name = "Panel_Web";
		_webDialog = _panelWeb.GetComponent<PanelWebDialog>();
		
		EnableInputs(false);

		_isDecided = true;
		
		// Closing the web dialog re-enables the buttons and clears _isDecided, so the player can
		// still accept or decline afterwards.
		System.Action<bool> act = delegate(bool sel)
		{
			// 씬 전환 시 오브젝트가 사라지므로 아래의 에러 방어코드 추가
			DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if(this == null)
				return;

			_webDialog.Dismiss(true);
			_webDialog = null;

			EnableInputs(true);
			_isDecided = false;
		};
		
		_webDialog.SetWebViewDialog(act, Localization.instance.Get("ID_UI_AGREEMENT"), DataManager.accessor.getWebURL("web/support/article"));
	}

	// TweenEvent
	private void TweenEventReceiver()
	{
		_isPlayingTween = false;

		// Only the closing tween started by Accept or Decline destroys the panel; the opening
		// tween from Initialize just clears _isPlayingTween.
		if (_tweenPanel.direction != AnimationOrTween.Direction.Forward)
		{
			_seqObj = null;
			
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}
}
