/*
 * Shows one stage entry, made of its name, a one-line excerpt of its description and a number
 * label, and opens a common dialog with the full text on request. InitConquestStageItem fills the
 * labels. ShowInfomationAll builds the dialog lazily through CreateCommonDialog, and the dialog's
 * callback releases the guard and drops the dialog again.
 */
using UnityEngine;

public class ConquestStageItem : MonoBehaviour
{
	readonly int _dispLetterNum = 25;

	private GameObject _parentObj;
	public UILabel _stageName;
	public UILabel _txtInfo;
	public UILabel _txtDifficulty;
	public UIButton _detailButton;
	GameObject _nullCommonDialog;
	PanelCommonDialog _commonDialog;
	private ConquestStageInfo _enemyInfo;

	/// <summary>
	/// _decided blocks a second dialog while one is open, and _isDispInfo stays true from opening
	/// until OK is chosen.
	/// </summary>
	bool _decided;
	bool _isDispInfo;

	void Awake()
	{
		_decided = false;
		_isDispInfo = false;
	}

	// Update is called once per frame
	void Update () {
	
	}

	//***********************************
	public void InitConquestStageItem(GameObject parent, ConquestStageInfo info, int stageNum)
	{
		int nextLineLetter;
		_parentObj = parent;
		_enemyInfo = info;

		_stageName.text = _enemyInfo.name;
		// Split always yields at least one entry, so words[0] exists, and only that first line is
		// shown. With _dispLetterNum at 25, a 24-character line shows in full, with … added if
		// more lines follow; a 30-character line shows 23 characters followed by ….
		string[] words = _enemyInfo.info.Split('\n');

		nextLineLetter = words[0].Length;

		if(nextLineLetter < _dispLetterNum)
		{
			//一行に入る場合

			if(words.Length <= 1)	//改行なしの場合
			{
				_txtInfo.text = words[0].Substring(0,nextLineLetter);
			}
			else
			{
				_txtInfo.text = words[0].Substring(0,nextLineLetter);
				_txtInfo.text += "…";
			}
		}
		else
		{
			//一行に入らない場合

			_txtInfo.text = words[0].Substring(0,_dispLetterNum-2);
			_txtInfo.text += "…";
		}
		_txtDifficulty.text = stageNum.ToString();
	}

	//***********************************
	void ShowInfomationAll()
	{
		if (_decided) {
			return;
		}
		_decided = true;
		_isDispInfo = true;
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// ダイアログ作る
		CreateCommonDialog();
		_commonDialog.SetCommonDialog(
			(result) => {
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
				// Unity's == reports a destroyed object as null, so the callback does nothing if
				// the item is already gone.
				if (this == null) return;
				_decided = false;
				// Any other result leaves _isDispInfo set to true.
				if (result == true) { // OKを選んだ
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					_isDispInfo = false;
				}
				
				// Clearing the field makes CreateCommonDialog build a fresh panel next time.
				if (_commonDialog != null) {
					_commonDialog.Dismiss(true);
					_commonDialog = null;
				}
			},
			PanelCommonDialog.TitleType.CommonBase,
			_enemyInfo.name,
			_enemyInfo.info,
			true,
			false);
		_commonDialog.SetOKButtonTxt("OK");
	}

	//**************************************
	void CreateCommonDialog()
	{
		// Finds the host object by name once, then creates the Panel_Common prefab under it only
		// when no dialog is currently held.
		if (_nullCommonDialog == null) {
			_nullCommonDialog = GameObject.Find ("Null_CommonDialog");
		}
		if (_commonDialog == null) {
			GameObject obj = NGUITools.AddChild (_nullCommonDialog, Resources.Load ("2D/Prefab/Common/Panel_Common") as GameObject);
			_commonDialog = obj.GetComponent<PanelCommonDialog> ();
		}
	}

	//**************************************
	//ゲット
	//**************************************
	public bool isDispInfo()
	{
		return _isDispInfo;
	}
}
