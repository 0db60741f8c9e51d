/*
 * Shows the player's transfer ID and lets the player set a transfer password that is entered
 * twice. Start loads the account from the server when it is not cached, and setInfo then fills in
 * the ID and the password validity text. SetFirstPassword checks the format and unlocks the second
 * field. SetSecondPassword sets _updateBtn on a match, which lets Update enable the decide button
 * for matching passwords of 6 to 12 characters. Decide sends the password, and ShowIssueOK reports
 * success and rebuilds the form.
 */
using UnityEngine;
using System.Text.RegularExpressions;

/// <summary>
/// ID発行コンポーネント
/// </summary>
public class PanelIssueID : MonoBehaviour {
	/// <summary>
	/// プレイヤーIDテキスト
	/// </summary>
	public UILabel _txtID;

	/// <summary>
	/// パスワード有効期限キテキスト
	/// </summary>
	public UILabel _passValidTime;
	
	/// <summary>
	/// 1回目のパスワードのインプット
	/// </summary>
	public UIInput _firstPass;

	/// <summary>
	/// 2回目のパスワードのインプット
	/// </summary>
	public UIInput _secondPass;

	/// <summary>
	/// 決定ボタン
	/// </summary>
	public UIButton _btnDecide;

	/// <summary>
	/// IDコピーボタン
	/// </summary>
	public UIButton _btnCopyID;

	/// <summary>
	/// 1回目のパスワードのInputテキストの背景
	/// </summary>
	public UISlicedSprite _firstPassBG;

	/// <summary>
	/// 2回目のパスワードのInputテキストの背景
	/// </summary>
	public UISlicedSprite _secondPassBG;
	
	/// <summary>
	/// PWのデフォルトテキスト
	/// </summary>
	private string firstPassDefault = "영문 및 숫자 6문자 이상 12문자 이내";	// Alphanumeric characters and   6 or more characters, 12 characters or less

	/// <summary>
	/// IDの方付けチェック
	/// </summary>
	private static System.Action<bool> _checkCallback;

	/// <summary>
	/// 入力されたパスワード１
	/// </summary>
	private string _password1;
	
	/// <summary>
	/// 入力されたパスワード２
	/// </summary>
	private string _password2;

	/// <summary>
	/// 実行中か
	/// </summary>
	private bool _inProgress;

	/// <summary>
	/// 適用ボタンを更新するか
	/// </summary>
	private bool _updateBtn;

	/// <summary>
	/// ロード中か
	/// </summary>
	private bool _onLoad;

	/// <summary>
	/// 初期化
	/// </summary>
	// Use this for initialization
	void Start () {
		_inProgress = false;
		_txtID.text = Localization.instance.Get("ID_UI_NOW_LOAD");						// Now loading ...
		_btnCopyID.isEnabled = false;
		_passValidTime.text = string.Empty;
		Initialize();

		// _onLoad blocks Update until the account is available. A failed load never clears it, so
		// the inputs stay inactive.
		_onLoad = DataManager.user.account == null;
		if(_onLoad == true)
		{
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.getTransAccount( delegate(DP_RESULT res){
				SequenceManager.ShowProgressIcon(false);
				if(res == DP_RESULT.SUCCESS)
				{
					setInfo();
					_onLoad = false;
				}
				else
				{
					_txtID.text = Localization.instance.Get("ID_UI_LOAD_ERROR");		// Read Error
					_btnCopyID.isEnabled = false;
					_firstPass.enabled = false;
					_secondPass.enabled = false;
					// The error window's callback is empty, so the panel stays in its error state
					// after the window closes.
					SequenceManager.SetErrorWindow(delegate(bool ret) {
						}, Localization.instance.Get("ID_MSG_TRANS_ACCOUNT_LOAD_FAIL") + StrFormat.Replace(Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC3"), new string[]{((int)res).ToString()}),
						Localization.instance.Get("ID_UI_OK"), null);
				}
			});
		}
		else
		{
			setInfo();
		}
	}

	private void setInfo()
	{
		_txtID.text = DataManager.user.account.account;
		_btnCopyID.isEnabled = true;
		int passValidTime = DataManager.user.account.pass_validtime;
		// A pass_validtime of zero or less leaves the validity text empty. A future time shows the
		// deadline and replaces the first field's placeholder text. A past time shows only the
		// expiry message.
		if(passValidTime > 0)
		{
			if(passValidTime > DataManager.getServerTime())
			{
				_passValidTime.text = StrFormat.Replace(Localization.instance.Get("ID_MSG_VALID_PW_UNTIL_DATA"), new string[]{DataManager.getTimeString(passValidTime, false)});
                // This overwrites firstPassDefault, so every later Initialize shows this text in
                // the first field.
                firstPassDefault = Localization.instance.Get("ID_MSG_SETTIN_DONE");	// setup done
				_firstPass.label.password = false;
				_firstPass.label.text = firstPassDefault;
			}
			else
			{
				_passValidTime.text = Localization.instance.Get("ID_MSG_PW_VALID_TIMEOVER");	// PW validity has expired.
			}
		}
	}
	
	/// <summary>
	/// 状態初期化
	/// </summary>
	public void Initialize()
	{
		// Masking is turned off on both labels while they show placeholder text.
		_firstPass.label.password = false;
		_firstPass.label.text = firstPassDefault;
		_firstPass.enabled = true;
		
		_secondPass.label.password = false;
		_secondPass.label.text = string.Empty;
		// Only the first field starts enabled. A valid first entry unlocks the second.
		_secondPass.enabled = false;
		
		_btnDecide.isEnabled = false;
		
		_password1 = string.Empty;
		_password2 = string.Empty;
		
		// Inputの背景
		_firstPassBG.color = new Color(1f,1f,1f,1f);
		// Opaque white marks the active field and half-grey, half-transparent marks the inactive
		// one. Update and the Set methods swap these colours.
		_secondPassBG.color = new Color(0.5f,0.5f,0.5f,0.5f);
		
		_updateBtn = false;
	}

	/// <summary>
	/// 発行中か
	/// </summary>
	/// <returns></returns>
	public bool IsInProgress()
	{
		return _inProgress;
	}

	/// <summary>
	/// 発行をキャンセルする
	/// </summary>
	public void CancelIssue()
	{
		_inProgress = false;
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		// Nothing runs while the account is loading, including the highlight changes.
		if(_onLoad == true)
		{
			return;
		}
		
		// 2回目の入力欄が選択されていたら
		if(_secondPass.selected == true)
		{
			// Inputの背景
			_firstPassBG.color = new Color(0.5f,0.5f,0.5f,0.5f);
			_secondPassBG.color = new Color(1f,1f,1f,1f);
		}

		// 1回目の入力欄が選択されていたら
		if(_firstPass.selected == true)
		{
			// Inputの背景
			_firstPassBG.color = new Color(1f,1f,1f,1f);
			_secondPassBG.color = new Color(0.5f,0.5f,0.5f,0.5f);
		}
		
		// 更新しないなら
		if(_updateBtn == false)
		{
			// The button is only recomputed after a matching second entry sets _updateBtn. Until
			// then it keeps whatever Initialize or the Set methods left.
			return;
		}
		
		// 条件を満たして入れば適用ボタンを有効にする
		if(_password1.Length >= 6 && _password1.Length <= 12 && _password1 == _password2){
			// Length and equality are rechecked every frame, but the letters-and-digits rule is
			// applied only in SetFirstPassword.
			_btnDecide.isEnabled = true;
		}else{
			_btnDecide.isEnabled = false;
		}
	}

	/// <summary>
	/// 1回目のパスワード設定
	/// </summary>
	private void SetFirstPassword(){
		// _inProgress is set on any attempt, valid or not. Only CancelIssue and ShowIssueOK clear
		// it.
		_inProgress = true;
		
		_password1 = _firstPass.text;
		
		// チェックメソッド
		// 半角英数のみ かつ 6文字以上12文字以下 であれば
		Match matItem = Regex.Match( _password1, "^[a-zA-Z0-9]+$" );

		// The entry must be letters and digits only, 6 to 12 characters long. "abc123" passes,
		// "abc12" is too short, and "abc-123" fails the pattern.
		if( matItem.Success && _password1.Length >= 6 && _password1.Length <= 12 ){
			
			// Inputの背景
			_firstPassBG.color = new Color(0.5f,0.5f,0.5f,0.5f);
			_secondPassBG.color = new Color(1f,1f,1f,1f);
			
			_secondPass.enabled = true;
			
			// If the second entry already matches, its text is kept. Otherwise it is replaced by
			// the re-enter prompt.
			if(_password1 != _password2){
				_secondPass.label.password = false;
				_secondPass.label.text = Localization.instance.Get("ID_MSG_ONE_MORE_INPUT");		// one more input
			}
		}else{
			
			_secondPass.enabled = false;
			_btnDecide.isEnabled = false;
			_updateBtn = false;
			
		SetCommonDialog(string.Empty, Localization.instance.Get("ID_MSG_PASSWORD_INFO"));		// Please check the password input information
		}
	}

	/// <summary>
	/// ２回目のパスワード設定
	/// </summary>
	private void SetSecondPassword(){
		_inProgress = true;
		_password2 = _secondPass.text;
		// A mismatch shows a dialog but leaves both fields enabled. A match lets Update evaluate
		// the button on the next frame.
		if(_password2 != _password1){
			SetCommonDialog(string.Empty, Localization.instance.Get("ID_MSG_WRONG_PASSWORD"));		// Password is different
			_updateBtn = false;
		} else {
			// Inputの背景
			_firstPassBG.color = new Color(1f,1f,1f,1f);
			_secondPassBG.color = new Color(1f,1f,1f,1f);
			_updateBtn = true;
		}
	}

	/// <summary>
	/// 決定ボタンを押す
	/// </summary>
	private void Decide()
	{
		// Both values are read again from the inputs, so edits made after the Set methods ran are
		// compared too. A mismatch resets the whole form.
		_password1 = _firstPass.text;
		_password2 = _secondPass.text;
		
		if(_password2 != _password1)
		{
			SetCommonDialog(string.Empty, Localization.instance.Get("ID_MSG_WRONG_PASSWORD"));	// Password is different
			Initialize();
		}
		else
		{
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			// The inputs and the button are locked until the server replies. Success goes to
			// ShowIssueOK; failure shows an error and resets the form.
			_firstPass.enabled = false;
			_secondPass.enabled = false;
			_btnDecide.isEnabled = false;
			_updateBtn = false;
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.setTransPassword(delegate(DP_RESULT res){
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));	// ラムダ式内でMonoBehaviourが消えている可能性があるのでチェック
				if(this == null){
					return;
				}
				if(res == DP_RESULT.SUCCESS)
				{
					ShowIssueOK();
				}
				else
				{
					SetCommonDialog(string.Empty, Localization.instance.Get("ID_MSG_PASSWORD_SETTING_ERROR"));
					Initialize();
				}
			}, _password1);
		}
	}

	/// <summary>
	/// コピーボタンを押したら
	/// </summary>
	void CopyID()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		NativePlugin.SetClipBoard(DataManager.user.account.account);
	}

	/// <summary>
	/// 発行完了表示
	/// </summary>
	void ShowIssueOK()
	{
		_inProgress = false;
		
		// NGUI colour tags wrap the validity time so it is drawn in black and then revert to the
		// previous colour.
		var colorstring = "[000000]";
		string str = StrFormat.Replace(Localization.instance.Get("ID_DESC_TRANS_ACCOUNT"), new string[]{colorstring + DataManager.getTimeString(DataManager.user.account.pass_validtime, false) + "[-]"});
		GameObject obj = NGUITools.AddChild(this.gameObject.transform.parent.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		obj.name = "Panel_Common";
		PanelCommonDialog panel = obj.GetComponent<PanelCommonDialog>();

		Vector3 nextPos = obj.transform.localPosition;
		nextPos.z = -5;
		obj.transform.localPosition = nextPos;
		panel.SetCommonDialog (delegate(bool ret){
			
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));	// ラムダ式内でMonoBehaviourが消えている可能性があるのでチェック
			if(this == null){
				return;
			}
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");	
			panel.Dismiss(true);
			panel = null;
			// Dismissing the success dialog resets the form and reruns setInfo, which now shows
			// the new validity time.
			Initialize();
			setInfo();
			_firstPass.enabled = true;
			}, PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution", str, true, false);
		panel.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
	}

	/// <summary>
	/// 共通ダイアログをセット
	/// </summary>
	/// <param name="msg">メッセージ</param>
	private void SetCommonDialog(string title, string msg)
	{
		GameObject obj = NGUITools.AddChild(this.gameObject.transform.parent.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		obj.name = "Panel_Common";
		PanelCommonDialog panel = obj.GetComponent<PanelCommonDialog>();

		Vector3 nextPos = obj.transform.localPosition;
		nextPos.z = -5;
		obj.transform.localPosition = nextPos;
		panel.SetCommonDialog (delegate(bool ret){
			
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));	// ラムダ式内でMonoBehaviourが消えている可能性があるのでチェック
			if(this == null){
				return;
			}
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");	
			panel.Dismiss(true);
			panel = null;
			}, title==string.Empty?PanelCommonDialog.TitleType.None:PanelCommonDialog.TitleType.Text, title, msg, true, false);
		panel.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
	}
}
