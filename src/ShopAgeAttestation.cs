/*
 * Drives a one-time birth year and month entry, polled from Update. setStart sets Start, and
 * AgeAttestation acts only on the frame the state changes, by comparing _State with _preState.
 * Dialog callbacks advance Start to Input to Check to Verify. Verify sends the chosen year and
 * month through setBirthday and waits in Wait until the reply sets End or Error. Callers poll
 * isWait, isEnd and isError, and reset closes any open dialog and returns the flow to None.
 */
using UnityEngine;
using System.Collections.Generic;
using System;				// DateTime用

public class ShopAgeAttestation : MonoBehaviour {
	#region constant
	/// <summary>
	/// 年齢認証ステート
	/// </summary>
	public enum AgeAttestationState
	{
		None = 0,
		Start,
		Input,
		Check,
		Verify,
		Wait,
		End,
		Error,
		Max,
	}

	private readonly int YEAR_START = 1900;
	/// <summary>
	/// Default year in the drum: index 1990 - 1900 = 90 in _YearList.
	/// </summary>
	private readonly int YEAR_INIT = 1990;
	private readonly int MONTH_START = 1;
	private readonly int MONTH_END = 12;
	#endregion constant

	/// <summary>
	/// Taken from server time, not from the device clock, and used as the last year in the list.
	/// </summary>
	private int _nowYear;

	// ダイアログの親
	public GameObject _parent = null;

	// 年齢認証ステート
	private AgeAttestationState _State = AgeAttestationState.None;
	/// <summary>
	/// Last state handled by AgeAttestation. Setting both fields to None lets the same state be
	/// shown again later.
	/// </summary>
	private AgeAttestationState _preState = AgeAttestationState.None;
	private List<string> _YearList = new List<string>();
	private List<string> _MonthList = new List<string>();
	/// <summary>
	/// Indices into _YearList and _MonthList. They are kept between Input and Check, so going back
	/// to Input reopens the drum at the earlier choice.
	/// </summary>
	private int _curYearIdx;
	private int _curMonthIdx;

	// ダイアログ
	private PanelCommonDialog _dialogCommon = null;
	private PanelAgeAttestation _dialogAge = null;

	private void Awake () {
		this._State = AgeAttestationState.None;
		this._preState = AgeAttestationState.None;
		DateTime dt = DataManager.getDateTime ( DataManager.getServerTime () );
		this._nowYear = dt.Year;
		// One entry per year from 1900 to _nowYear inclusive, so index i stands for year 1900 + i.
		for ( int year = YEAR_START; year <= this._nowYear; ++year ) {
			this._YearList.Add ( year.ToString () );
		}
		for ( int month = MONTH_START; month <= MONTH_END; ++month ) {
			this._MonthList.Add ( month.ToString () );
		}
		this._curYearIdx = YEAR_INIT - YEAR_START;
		// Months start at 1, so index 0 is the first month.
		this._curMonthIdx = MONTH_START - 1;
	}

	private void Update () {
		// 年齢認証ダイアログ表示
		this.AgeAttestation();
	}

	//--------------------
	// 年齢認証
	//--------------------
	/// <summary>
	/// 年齢認証開始
	/// </summary>
	public void setStart() {
		// Only sets the state; the dialog appears on the next Update.
		this._State = AgeAttestationState.Start;
	}

	/// <summary>
	/// ServerAPI待ちか？
	/// </summary>
	/// <returns>true:API待ち</returns>
	public bool isWait() {
		return this._State == AgeAttestationState.Wait;
	}

	/// <summary>
	/// 完了か？
	/// </summary>
	/// <returns>完了</returns>
	public bool isEnd() {
		return this._State == AgeAttestationState.End;
	}

	/// <summary>
	/// エラーか？
	/// </summary>
	/// <returns>エラー</returns>
	public bool isError() {
		return this._State == AgeAttestationState.Error;
	}

	/// <summary>
	/// リセット
	/// </summary>
	public void reset() {
		// Dismisses whichever dialog is open, so a restarted flow does not stack panels.
		if ( this._dialogCommon != null ) {
			this._dialogCommon.Dismiss ( true );
			this._dialogCommon = null;
		}
		if ( this._dialogAge != null ) {
			this._dialogAge.Dismiss ( true );
			this._dialogAge = null;
		}
		this._State = AgeAttestationState.None;
		this._preState = AgeAttestationState.None;
	}

	/// <summary>
	/// 年齢認証ダイアログ表示
	/// </summary>
	private void AgeAttestation() {
		if ( ( this._State == AgeAttestationState.None ) ) {
			return;
		}
		// A state already handled causes no new dialog to be built.
		if ( this._State == this._preState ) {
			return;
		}
		this._preState = this._State;

		GameObject go = null;
		// 年号月入力の場合
		if ( this._State == AgeAttestationState.Input ) {
			// Input uses the year and month drum panel; every other state creates a common dialog.
			go = NGUITools.AddChild ( this._parent , Resources.Load ( "2D/Prefab/Common/Panel_AgeAttestation" ) as GameObject );
			this._dialogAge = go.GetComponent < PanelAgeAttestation > ();
			if ( ( go == null ) || ( this._dialogAge == null ) ) {
				return;
			}
		}
		else {
			go = NGUITools.AddChild ( this._parent , Resources.Load ( "2D/Prefab/Common/Panel_Common" ) as GameObject );
			this._dialogCommon = go.GetComponent < PanelCommonDialog > ();
			if ( ( go == null ) || ( this._dialogCommon == null ) ) {
				return;
			}
		}
		go.transform.localPosition = new Vector3 ( 0 , 0 , -40 );
		string strMsg = string.Empty;
		string strTitle = string.Empty;
		// 年齢認証ステートときによって設定を分ける
		switch ( this._State ) {
		case AgeAttestationState.Start:
			// メッセージ設定
			strTitle += "年龄认证\n";
			strMsg += "购买消费道具时需要进行年龄认证。\n";
			strMsg += "每个月的限额为" + NGUIFontColorTag.red + "未满13周岁[-]为" + NGUIFontColorTag.red + "5,000円[-]。\n";
			strMsg += NGUIFontColorTag.red + "未满20周岁[-]为" + NGUIFontColorTag.red + "20,000円[-]。\n";
			strMsg += "\n";
			strMsg += "未成年的玩家需要得到监护人的同意。\n";
			strMsg += "此登录只会出现一次，下回将不再出现。\n";
			strMsg += "并且，登录内容除了年龄认证以外将不再使用。";
			break;
		case AgeAttestationState.Input:
			// メッセージ設定
			strTitle += "年龄认证\n";
			strMsg += NGUIFontColorTag.red + "请输入出生年月。[-]\n";
			strMsg += "\n";
			break;
		case AgeAttestationState.Check:
			// メッセージ設定
			strTitle += "年龄认证确认\n";
			// Echoes the stored selection by looking up the saved indices in the two lists.
			strMsg += NGUIFontColorTag.red + this._YearList[this._curYearIdx] + "[-]年 " + NGUIFontColorTag.red + this._MonthList[this._curMonthIdx] + "[-]月\n";
			strMsg += "，确认吗？";
			break;
		case AgeAttestationState.End:
			strTitle += "年龄认证结束\n";
			strMsg += "谢谢您的参与。\n";
			strMsg += "年龄认证已经结束。\n";
			strMsg += "请开始您的游戏\n";
			strMsg += "吧。";
			break;
		default:
			strTitle = string.Empty;
			strMsg = string.Empty;
			break;
		}
		// ステートが入力確認なら
		if ( this._State == AgeAttestationState.Check ) {
			// メッセージダイアログ
			this._dialogCommon.SetCommonDialog ( ( bool sel ) => {
				DebugUtils.Assert ( this != null, Localization.instance.Get ("ID_DEBUG_LABMDA") );
				if ( this == null ){
					return;
				}

				// Yes moves to Verify, which the next Update turns into the server call. No
				// returns to Input, which reopens the drum at the saved indices.
				this._dialogCommon.Dismiss ( true );
				this._dialogCommon = null;
				if ( sel ) {// 次に進む
					// 選択音を再生
					SoundManager.GetSePlayer ().PlaySE ( "SE_FIX" );
					// 認証伺い
					this._State = AgeAttestationState.Verify;
				}
				else {// 入力に戻る
					// キャンセル音再生
					SoundManager.GetSePlayer ().PlaySE ( "SE_CANCEL" );
					// 年齢認証ステートが途中の確認の場合
					if ( this._State == AgeAttestationState.Check ) {
						// 年齢認証入力ダイアログが前面に出る
						this._State = AgeAttestationState.Input;
					}
				}
			},
			PanelCommonDialog.TitleType.CommonBase,
			strTitle,
			strMsg,
			true,
			true );
			this._dialogCommon.SetOKButtonTxt ( Localization.instance.Get ("ID_UI_YES") );
			this._dialogCommon.SetCancelButtonTxt ( Localization.instance.Get ("ID_UI_NO") );
		}
		else if ( this._State == AgeAttestationState.Input ) {
			this._dialogAge.SetCommonDrumDialog ( ( bool sel ) => {
				DebugUtils.Assert ( this != null, Localization.instance.Get ("ID_DEBUG_LABMDA") );
				if ( this == null ){
					return;
				}

				// Indices are read before the panel is dismissed, so they are stored whichever
				// button is pressed.
				this._curYearIdx = this._dialogAge.getSelectButtonTxt ( PanelAgeAttestation.SelectIndex.First );
				this._curMonthIdx = this._dialogAge.getSelectButtonTxt ( PanelAgeAttestation.SelectIndex.Second );
				this._dialogAge.Dismiss ( true );
				this._dialogAge = null;
				if ( sel ) {// 次に進む
					// 選択音を再生
					SoundManager.GetSePlayer ().PlaySE ( "SE_FIX" );
					// 確認を表示
					if ( this._State == AgeAttestationState.Input ) {
						this._State = AgeAttestationState.Check;
					}
				}
				else {
					// キャンセル音再生
					SoundManager.GetSePlayer ().PlaySE ( "SE_CANCEL" );
				}
			},
			PanelAgeAttestation.TitleType.CommonBase,
			strTitle,
			strMsg,
			true,		// doModal
			false,	// autoDeactive
			true,	// hasFirstButton
			true,	// hasSecondButton
			this._YearList,
			this._MonthList,
			this._curYearIdx,
			this._curMonthIdx );
			this._dialogAge.SetOKButtonTxt ("ＯＫ");
		}
		else if ( this._State == AgeAttestationState.Verify ) {
			// 待ち
			this._State = AgeAttestationState.Wait;

			// 通信アイコン表示
			SequenceManager.ShowProgressIcon ( true );

			// 生年月日年会
			DataManager.accessor.setBirthday ( ( DP_RESULT res ) => {
				// 通信アイコン非表示
				SequenceManager.ShowProgressIcon ( false );

				// The reply moves the flow to End, whose thank-you dialog appears on the next
				// Update, or to Error, which callers detect through isError.
				if ( res == DP_RESULT.DP_OK ) {// 生年月日登録成功
					this._State = AgeAttestationState.End;
				}
				else {// 生年月日登録失敗
					this._State = AgeAttestationState.Error;
				}
			}
			, this._YearList[this._curYearIdx]
			, this._MonthList[this._curMonthIdx]
			);
		}
		else if ( this._State != AgeAttestationState.Wait ) {
			// メッセージダイアログ
			this._dialogCommon.SetCommonDialog ( ( bool sel ) => {
				DebugUtils.Assert ( this != null, Localization.instance.Get ("ID_DEBUG_LABMDA") );
				if ( this == null ){
					return;
				}

				this._dialogCommon.Dismiss ( true );
				this._dialogCommon = null;
				if ( sel ) {
					// 選択音を再生
					SoundManager.GetSePlayer ().PlaySE ( "SE_FIX" );
					// 年齢認証のステート更新
					if ( this._State == AgeAttestationState.Start ) {
						this._State = AgeAttestationState.Input;
					}
					else if ( this._State == AgeAttestationState.Input ) {
						this._State = AgeAttestationState.Check;
					}
					else if ( this._State == AgeAttestationState.Check ) {
						this._State = AgeAttestationState.End;
					}
					else if ( this._State == AgeAttestationState.End ) {
					}
				}
			},
			PanelCommonDialog.TitleType.CommonBase,
			strTitle,
			strMsg,
			true,
			false );
			this._dialogCommon.SetOKButtonTxt ( "ＯＫ" );
		}
	}
}// ShopAgeAttestation
