/*
 * Shows a popup that lets the player pick an item to restore AP, soul power or brave points when
 * one runs short, confirms the choice in a dialog, and reports the result to a sequence object by
 * message name. A caller runs Initialize, which fills a row of RecoverItem entries, works out how
 * many items are needed and sizes the window, then BringIn, which plays the opening tween.
 * TweenEventReceiver moves the state to Update when that tween ends, and only then do item
 * selection, the close button and the Android Back key act. Picking an item closes the window and
 * opens a confirmation dialog; its callback either sends a message to the sequence object or calls
 * ReturnToSelect to rebuild and reopen the list. _useType, _useVal, _reqNum, _selectedItem and
 * _isFeverTime carry the choice between these steps.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelRecoverSelect : MonoBehaviour
{
	/// <summary>
	/// Chooses which resource is being restored, and with it the rows shown, the dialog text and
	/// the message names sent to the sequence object.
	/// </summary>
	public enum ItemUseType { Normal = 0, Raid, Conquest, Max };

	/// <summary>
	/// Update means the window is fully open and accepts input. Open and Close last while a tween
	/// plays, and Max means idle or hidden.
	/// </summary>
	private enum SelectState{
		Update = 0,
		Open = 1,
		Close,
		Max
	}

	public GameObject _touchBlock;
	public Transform _nullWindow;
	public Transform _transBase;
	public UIGrid _nullList;
	public UILabel _infoMsg;

	/// <summary>
	/// The rows are built on the first Initialize and reused on every later one.
	/// </summary>
	private List<RecoverItem> _itemList;
	private PanelCommonDialog _commonDialog;
	/// <summary>
	/// Receives every SendMessage call. The Back-key check in Update also requires it to be
	/// non-null, so it stays inert until Initialize runs.
	/// </summary>
	private GameObject		_seqObj;
	private TweenScale		_tweenWindow;
	private ItemUseType		_useType;

	private RecoverItem		_selectedItem;
	/// <summary>
	/// Set while the STAMINA_02 message is built and checked again in the dialog callback, to catch
	/// a fever that ended while the dialog was open.
	/// </summary>
	private bool _isFeverTime;

	private int _useVal;	//使用目的のパラメータ
	/// <summary>
	/// Set by ceiling division in Initialize. It is shown in the dialogs and must match the count
	/// recomputed at confirmation for STAMINA_03.
	/// </summary>
	private int _reqNum;	//必要数
	private SelectState _state;

	// レイアウト座標
	private readonly float		_windowPosS = -120f;
	/// <summary>
	/// The window Y positions pair with the base heights below by row count: two rows take S, three
	/// take M, and any other count takes L.
	/// </summary>
	private readonly float		_windowPosM = -30f;
	private readonly float		_windowPosL = 10f;

	private readonly float		_baseSizeS = 338f;
	private readonly float		_baseSizeM = 468f;
	private readonly float		_baseSizeL = 578f;

	void Awake()
	{
		_seqObj = null;
		_itemList = null;
		_commonDialog = null;
		_selectedItem = null;
		_isFeverTime = false;
		_useVal = 0;
		_reqNum = 0;

		_state = SelectState.Max;
		// _nullWindow must carry a TweenScale, because Update and TweenEventReceiver read its
		// direction.
		_tweenWindow = _nullWindow.GetComponent<TweenScale>();
		_touchBlock.SetActive( false );
	}

	void Update()
	{
		// Androidの Backボタン判定
		if ( SequenceManager.IsAndroidBack() == true && SequenceManager.GetBlockFlag() == false && _seqObj != null && _tweenWindow.direction == AnimationOrTween.Direction.Forward && _tweenWindow.gameObject.activeSelf == true )
		{
			// The Back key only counts while the window is open in the forward direction and no
			// sequence block is set. OnTapClose also ignores it unless the state is Update.
			OnTapClose();
		}
	}

	//============================================================================================================================
	// パブリック
	//============================================================================================================================
	//--------------------------------------------------------------
	// 開く前の初期化
	//--------------------------------------------------------------
	public void Initialize( GameObject seqObj, ItemUseType type, int useVal = 0 )
	{
		_seqObj 	= seqObj;
		_useType 	= type;
		_useVal		= useVal;
		// Stays 1 for Raid; Normal and Conquest overwrite it below.
		_reqNum		= 1;		// とりあえず

		// Four rows for Normal, three for Raid and Conquest.
		int itemNum = 4;
		if ( type == ItemUseType.Raid ) {
			itemNum = 3;
		}
		else if ( type == ItemUseType.Conquest ) {
			itemNum = 3;
		}

		CreateItemList( itemNum );
		// Row 0 is always the stone. Conquest initializes it again below so that it carries
		// _reqNum.
		_itemList[0].Initialize( base.gameObject, type, TreasureKind.stone, 0 );

		// 必要数計算
		switch ( type ) {
		case ItemUseType.Normal:
			_infoMsg.text = "ＡＰ不足！\n" + "请选择要使用的道具。";
			_itemList[1].Initialize( base.gameObject, type, TreasureKind.item, 1 );
			// Uses ceiling division. For example, useVal 25, staminaNow 10 and cut_stamina_recover
			// 10 give diff 15, and 15 / 10 = 1 with remainder 5, so _reqNum becomes 2.
			int diff = useVal - DataManager.user.player.staminaNow;
			_reqNum = diff / DataManager.config.cut_stamina_recover;
			if ( (diff % DataManager.config.cut_stamina_recover) > 0 ){
				_reqNum += 1;	// 切り捨てなんで
			}
			// Only this row receives the required count in the Normal case.
			_itemList[2].Initialize( base.gameObject, type, TreasureKind.item, 16, _reqNum );
			_itemList[3].Initialize( base.gameObject, type, TreasureKind.item, 4 );
			break;
		case ItemUseType.Raid:
			_infoMsg.text = "魂力不足！\n" + "请选择要使用的道具。";
			_itemList[1].Initialize(base.gameObject, type, TreasureKind.item, 2 );
			_itemList[2].Initialize(base.gameObject, type, TreasureKind.item, 5 );
			break;
		case ItemUseType.Conquest:
			// 覇者の証 3コ＝１勇気の泉
			_infoMsg.text = "勇气点不足！\n" + "请使用道具。";
			int diffBrave = useVal - DataManager.conquest.braveNow;
			// Each item restores 3 points. A shortfall of 7 gives 7 / 3 = 2 with remainder 1, so
			// _reqNum becomes 3.
			_reqNum = diffBrave / 3;
			if ( (diffBrave % 3) > 0 ){
				_reqNum += 1;	// 切り捨てなんで
			}
			_itemList[0].Initialize( base.gameObject, type, TreasureKind.stone, 0, _reqNum );
			_itemList[1].Initialize( base.gameObject, type, TreasureKind.item, 18, _reqNum );
			_itemList[2].Initialize( base.gameObject, type, TreasureKind.item, 19 );
			break;
		}

		// 背景のサイズ
		Vector3 vp = _nullWindow.localPosition;
		// The base height and the window Y are chosen together so the window sits on the resized
		// backdrop.
		Vector3 vb = _transBase.localScale;
		if ( itemNum == 2 ){
			vb.y	 = _baseSizeS;
			vp.y	 = _windowPosS;
		}
		else if ( itemNum == 3 ){
			vb.y	 = _baseSizeM;
			vp.y	 = _windowPosM;
		}
		else{
			vb.y	 = _baseSizeL;
			vp.y	 = _windowPosL;
		}
		_transBase.localScale = vb;
		_tweenWindow.transform.localPosition = vp;

		// 変数初期化
		_selectedItem = null;
		_isFeverTime = false;

		// The state stays Max until BringIn runs, so selections made before the window opens are
		// ignored.
		_state = SelectState.Max;
	}

	//--------------------------------------------------------------
	// フレームイン
	//--------------------------------------------------------------
	public void BringIn()
	{
		_touchBlock.SetActive( true );
		_tweenWindow.gameObject.SetActive( true );

		// Resetting before playing makes each open start from the tween's first frame, even after
		// a previous close played it in reverse.
		_tweenWindow.ResetForward();
		_tweenWindow.Play( true );
		// The state becomes Update only when TweenEventReceiver sees the forward tween finish.
		_state = SelectState.Open;
	}

	//--------------------------------------------------------------
	// フレームアウト
	//--------------------------------------------------------------
	public void Dismiss()
	{
		// The reverse tween hides the window when it ends, through TweenEventReceiver. The touch
		// block is released at once.
		_tweenWindow.Play( false );
		_touchBlock.SetActive( false );
		_state = SelectState.Close;
	}

	//--------------------------------------------------------------
	// アイテムの使用数を返す
	//--------------------------------------------------------------
	public int GetItemUseNum()
	{
		// Returns the count from the last Initialize, which is 1 for Raid.
		return _reqNum;
	}

	//============================================================================================================================
	// プライベート
	//============================================================================================================================
	//--------------------------------------------------------------
	// アイテムリスト生成
	//--------------------------------------------------------------
	private void
	CreateItemList( int num )
	{
		// ReturnToSelect calls Initialize again, so the existing rows are kept rather than
		// duplicated. When they exist, num has no effect.
		if ( (_itemList != null) && (_itemList.Count > 0) ){
			return;
		}
		_itemList = new List<RecoverItem>();

		GameObject prefab = Resources.Load( "2D/Prefab/Map/RecoverItem" ) as GameObject;
		GameObject obj = null;
		RecoverItem item = null;

		for ( int i = 0; i < num; i++ )
		{
			// Each row is parented under the grid object and named by its index.
			obj = NGUITools.AddChild( _nullList.gameObject, prefab );
			obj.name = "RecoverItem_" + i;
			item = obj.GetComponent<RecoverItem>();

			_itemList.Add( item );
		}
	}

	//--------------------------------------------------------------
	// アイテムがセレクトされた
	//--------------------------------------------------------------
	private void SelectItem( RecoverItem item )
	{
		// A selection only counts while the window is fully open. Dismiss sets the state to Close,
		// so a second selection during closing is dropped.
		if ( _state != SelectState.Update ){
			return;
		}
		// The list closes before the dialog opens. Cancel or a reselection error reopens it
		// through ReturnToSelect.
		Dismiss();

		_selectedItem = item;
		ItemCode code = item.GetItemCode();

		// 精霊石
		if ( item.GetItemType() == TreasureKind.stone ){
			// どのアイテムに使うかを教えといてあげる
			string msg = NGUIFontColorTag.green + "使用１个精灵石[-]后\n";
			if ( _useType == ItemUseType.Raid ){
				msg += "可以恢复３点魂力。\n\n";
			}
			else if ( _useType == ItemUseType.Conquest ){
				msg += "可以恢复３点勇气点。\n";
			}
			else{
				msg += "可以将AP完全恢复哟。\n\n";
			}

			// 覇王戦の使用数を表示するのはここだけ
			if ( _useType == ItemUseType.Conquest ) {
				// For Conquest the stone count comes from _reqNum; the other modes ask about the
				// stone without a count.
				msg += NGUIFontColorTag.green + "确认使用" + _reqNum + "个精灵石[-]吗？\n";
			}
			else {
				msg += NGUIFontColorTag.green + "确定要使用精灵石[-]吗？\n";
			}

			// 現在の状況を表示
			if ( _useType == ItemUseType.Raid ){
				int powerNow = DataManager.user.player.powerNow;
				int powerMax = DataManager.user.player.powerMax;
				msg += "（现在的魂力  " + powerNow + "/" + powerMax + "）";
			}
			else if ( _useType == ItemUseType.Conquest ) {
				int braveNow = DataManager.conquest.braveNow;
				int braveMax = DataManager.conquest.getCoquestEventData().cmdMax;
				msg += "（现在的勇气点 " + braveNow + "/" + braveMax + "）";
			}
			else{
				int nowAP = DataManager.user.player.staminaNow;
				int maxAP = DataManager.user.player.staminaMax;
				msg += "（现在的AP  " + nowAP + "/" + maxAP + "）";
			}

			// 使うかどうか
			UseRecoverItem( msg );

		}else{
			// FEVER TIMEフラグ初期化
			_isFeverTime = false;

			// アイテムの効果を教えといてあげる
			string msg = "使用后，";
			if ( code == ItemCode.STAMINA_01 || code == ItemCode.STAMINA_03 ){
				msg += "可以恢复AP的不可思议的果实。\n\n";
			}
			else if ( code == ItemCode.STAMINA_02 ){
				msg += "可以恢复AP\n";
				msg += "延长FEVER TIME 的时间";
				msg += "的超级不可思议的果实。\n\n";
			}
			else if ( code == ItemCode.GUTS_01 ){
				msg += "可以恢复３点魂力的不可思议的果实。\n\n";
			}
			else if ( code == ItemCode.PIPE_01 ){
				msg += "可以恢复３点勇气点的不可思议的笛子。\n\n";
			}
			else if ( code == ItemCode.PIPE_02 ){
				msg += NGUIFontColorTag.red + "ＢＲＡVＥＬY　TＩＭＥ[-]启动。\n";
				msg += "ＢＲＡVＥＬY　TＩＭＥ中\n";
				msg += "・可以不消耗勇气点挑战讨伐，\n　保持全力攻击。\n";
				msg += "・战斗中所获得的名誉点数增加\n";
				msg += "・ＢＲＡVＥＬY　TＩＭＥ结束后，勇气点全部恢复\n\n";
			}
			else {
				msg += "可以完全恢复魂力的超级不可思议的果实。\n\n";
			}
			// FEVERTIME中？
			if ( code == ItemCode.STAMINA_02 ){
				// GREAT FEVERTIME中
				if ( DataManager.cover.feverMode == FeverType.GreatFever ){
					msg += NGUIFontColorTag.red + "GREAT FEVER TIME 中！[-]\n";
					// Either fever mode marks this use as a fever use. The callback then checks
					// whether the fever still runs.
					_isFeverTime = true;
				}
				else if ( DataManager.cover.feverMode == FeverType.Fever ){
					msg += NGUIFontColorTag.red + "FEVER TIME 中！[-]\n";
					_isFeverTime = true;
				}
			}
			// 耐力果實切片は必要な数を表示
			if ( code == ItemCode.STAMINA_03 ) {
				// STAMINA_03 always shows the required count, and PIPE_01 shows it only in
				// Conquest mode.
				msg += NGUIFontColorTag.green + item.GetItemName() + " x " + _reqNum + "[-]，确定要使用吗？\n";
			}
			else if ( _useType == ItemUseType.Conquest && code == ItemCode.PIPE_01 ) {
				msg += NGUIFontColorTag.green + item.GetItemName() + " x " + _reqNum + "[-]，确定要使用吗？\n";
			}
			// その他は“确定要使用xxxx吗？”だけ
			else {
				msg += NGUIFontColorTag.green + item.GetItemName() + "[-]，确定要使用吗？\n";
			}

			// 現在の状況を表示
			if ( code == ItemCode.STAMINA_01 || code == ItemCode.STAMINA_02 || code == ItemCode.STAMINA_03 ){
				int nowAP = DataManager.user.player.staminaNow;
				int maxAP = DataManager.user.player.staminaMax;
				msg += "（现在的AP  " + nowAP + "/" + maxAP + "）";
				if ( code == ItemCode.STAMINA_02 ){
					// FEVERTIMEが起きていない
					if ( !_isFeverTime ){
						// STAMINA_02 can still be confirmed with no fever active; the text only
						// warns about it.
						msg += "\n\n" + NGUIFontColorTag.red + "※现在没有发生\n";
						msg += " FEVER TIME ！[-]";
					}
				}
			}
			else if ( code == ItemCode.PIPE_01 || code == ItemCode.PIPE_02 ){
				//勇気点（3点）or消費勇気点無しで戦えるパイプ
				int nowBrave = DataManager.conquest.braveNow;
				int maxBrave = DataManager.conquest.getCoquestEventData().cmdMax;
				msg += "（现在的勇气点 " + nowBrave + "/" + maxBrave + "）";
			}
			else{
				//魂力（3コ）
				int nowPower = DataManager.user.player.powerNow;
				int maxPower = DataManager.user.player.powerMax;
				msg += "（现在的魂力" + nowPower + "/" + maxPower + "）";
			}

			// 使うかどうか
			UseRecoverItem( msg );
		}
	}
	//--------------------------------------------------------------
	// 使用確認
	//--------------------------------------------------------------
	private void UseRecoverItem( string msg )
	{
		// Builds a new dialog when none exists. The callback clears the field, so each
		// confirmation gets a fresh dialog.
		CreateCommonDialog();

		_commonDialog.SetCommonDialog
		(
			delegate(bool sel)
			{
				// Stops the callback if this panel was destroyed while the dialog was open.
				DebugUtils.Assert( ( this != null ), Localization.instance.Get( "ID_DEBUG_LABMDA" ) );

				if(this == null)
				{
					return;
				}

				_commonDialog.Dismiss( true );
				_commonDialog = null;

				if ( sel == true )
				{
					SoundManager.GetSePlayer().PlaySE( "SE_FIX" );

					ItemCode code = _selectedItem.GetItemCode();
					if ( _selectedItem.GetItemType() == TreasureKind.stone ){
						if ( _useType == ItemUseType.Raid ){
							_seqObj.SendMessage( "RecoverSoul", SeqMap.RecoverSoulItem.Use_Stone );
						}
						else if ( _useType == ItemUseType.Conquest ) {
							_seqObj.SendMessage( "RecoverBrave", SeqMap.DawnItem.Use_Stone );
						}
						else{
							_seqObj.SendMessage( "RecoverAP", SeqMap.RecoverApItem.Use_Stone );
						}
					}else{
						if ( code == ItemCode.STAMINA_02 ){
							//秘伝の果实とフィーバーで矛盾
							if(_isFeverTime == true && DataManager.cover.feverMode == FeverType.None){
								_isFeverTime = false;

								SequenceManager.SetErrorWindow(delegate(bool isOK)
								{
									DebugUtils.Assert((this != null), Localization.instance.Get("ID_DEBUG_LABMDA"));
									if(this == null)
									{
										return;
									}

									ReturnToSelect();
								}, "FEVER TIME已经结束，\n超耐力果实无法使用。", "OK");
							}else{
								_seqObj.SendMessage( "UseItem", _selectedItem );
							}
						}
						else if ( code == ItemCode.STAMINA_03 ) {
							// ＡＰ回復に作戦デバイス使用
							int diff = _useVal - DataManager.user.player.staminaNow;
							int reqNum = 0;
							if ( diff > 0 ) {
								reqNum = diff / DataManager.config.cut_stamina_recover;
								if ( (diff % DataManager.config.cut_stamina_recover) > 0 ){
									reqNum += 1;	// 切り捨てなんで
								}
							}
							// 使用数が 0以下になった
							if ( reqNum <= 0 ){
								SequenceManager.SetErrorWindow(delegate(bool isOK)
								{
									DebugUtils.Assert((this != null), "Lambda中にオブジェクトが無効になった模様");
									if(this == null)
									{
										return;
									}
									_seqObj.SendMessage( "RecoverAPCancel" );
								}, "ＡＰ已经恢复，\n无法使用耐力果实切片。", "OK");
							}
							// 選び直しが必要
							else if ( reqNum != _reqNum ){
								SequenceManager.SetErrorWindow(delegate(bool isOK)
								{
									DebugUtils.Assert((this != null), "Lambda中にオブジェクトが無効になった模様");
									if(this == null)
									{
										return;
									}
									ReturnToSelect();
								}, "ＡＰ恢复，需要消耗的数量改变，\n请重新选择一次。", "OK");
							}
							else{
								_seqObj.SendMessage( "RecoverAP", SeqMap.RecoverApItem.Use_Stamina_03 );
							}
						}
						else if ( _useType == ItemUseType.Raid ){
							if ( code == ItemCode.GUTS_01 ){
								_seqObj.SendMessage( "RecoverSoul", SeqMap.RecoverSoulItem.Use_Guts_01 );
							}else{
								_seqObj.SendMessage( "RecoverSoul", SeqMap.RecoverSoulItem.Use_Guts_02 );
							}
						}
						else if ( _useType == ItemUseType.Conquest ) {
							if ( code == ItemCode.PIPE_01 ){
								_seqObj.SendMessage( "RecoverBrave", SeqMap.DawnItem.Use_Pipe_01 );
							}else{
								_seqObj.SendMessage( "RecoverBrave", SeqMap.DawnItem.Use_Pipe_02 );
							}
						}
						else{
							// Any other Normal-mode item ends up here and sends Use_Stamina_01.
							_seqObj.SendMessage( "RecoverAP", SeqMap.RecoverApItem.Use_Stamina_01 );
						}
					}
				}
				else
				{
					// Cancel rebuilds the list with the stored values and reopens it.
					SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );
					ReturnToSelect();
				}
			},
			PanelCommonDialog.TitleType.None,
			string.Empty,
			msg,
			true,
			true
		);

		// The button labels are set after SetCommonDialog.
		_commonDialog.SetOKButtonTxt( "使用" );
		_commonDialog.SetCancelButtonTxt( "放弃" );

	}
	//--------------------------------------------------------------
	// 未使用
	//--------------------------------------------------------------
	private void
	UseDawnItem( string msg )
	{
		ITEMUSE_TYPE itemType = ITEMUSE_TYPE.USE_STONE;
		int itemId = (int)_selectedItem.GetItemCode();

		if ( _selectedItem.GetItemType() == TreasureKind.stone ) {
			itemType = ITEMUSE_TYPE.USE_STONE;
		}
		else if ( _selectedItem.GetItemType() == TreasureKind.item ) {
			itemType = ITEMUSE_TYPE.USE_ITEM;
		}

		// 獲得する報酬の情報を送る
		DataManager.accessor.conquestDawn( delegate( DP_RESULT res )
		{
			SequenceManager.ShowProgressIcon( false );
			if ( res == DP_RESULT.SUCCESS ) {
			}
			else {
				string errMsg = string.Empty;

				if ( itemType == ITEMUSE_TYPE.USE_STONE && res == DP_RESULT.ERR_PURCHASE_LACK ) {
					errMsg = "精灵石不足。\n请重新选择一次。";
				}
				else if ( itemType == ITEMUSE_TYPE.USE_ITEM && res == DP_RESULT.ERR_ITEM_LACK ) {
					errMsg = "觉醒的黄金笛不足。\n请重新选择一次。";
				}
				else if ( res == DP_RESULT.ERR_SUBJUGATION_ALREADY_DAYTIME ) {
					errMsg = "已经天亮，\n无法使用道具。";
				}
				else if ( res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED || res == DP_RESULT.ERR_SUBJUGATION_NON_EXIST_STATUS ) {
					errMsg = "讨伐战活动已经结束。\n请重新选择一次。";
				}

				SequenceManager.SetErrorWindow( delegate( bool callback )
				{
					DebugUtils.Assert( ( this != null ), Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
					if( this == null ) {
						return;
					}
				}, errMsg, Localization.instance.Get( "ID_UI_OK" ) );
			}
		}, itemType, itemId );
	}

	//--------------------------------------------------------------
	// アイテム選択に戻る
	//--------------------------------------------------------------
	public void ReturnToSelect()
	{
		// Recomputes _reqNum from the current AP or brave values, clears the selection and resets
		// the state, then plays the opening tween again.
		Initialize( _seqObj, _useType, _useVal );
		BringIn();
	}

	//--------------------------------------------------------------
	// 閉じるボタンが押された
	//--------------------------------------------------------------
	private void OnTapClose()
	{
		if ( _state != SelectState.Update ){
			return;
		}
		SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );

		_selectedItem = null;
		Dismiss();

		// The cancel message matches the use type, so the sequence object knows which recovery
		// request was abandoned.
		if ( _useType == ItemUseType.Raid ){
			_seqObj.SendMessage( "RecoverSoulCancel" );
		}
		else if ( _useType == ItemUseType.Conquest ) {
			_seqObj.SendMessage( "RecoverBraveCancel" );
		}
		else{
			_seqObj.SendMessage( "RecoverAPCancel" );
		}
	}

	//--------------------------------------------------------------
	// ウィンドウトゥイーン終了
	//--------------------------------------------------------------
	private void TweenEventReceiver()
	{
		// オープン
		if ( _tweenWindow.direction == AnimationOrTween.Direction.Forward ){
			// A finished forward tween means the window is open, so input is accepted from now on.
			_state = SelectState.Update;
		}
		// クローズ
		else{
			// A finished reverse tween hides the window and leaves the panel idle.
			_tweenWindow.gameObject.SetActive( false );
			_state = SelectState.Max;
		}
	}

	//--------------------------------------------------------------
	// CommonDialog
	//--------------------------------------------------------------
	/// <summary>
	/// 選択肢型のダイアログ。
	/// </summary>
	private void
	CreateCommonDialog()
	{
		if ( _commonDialog == null ){
			// The dialog is added as a child of this panel's parent, so the panel must have a
			// parent.
			GameObject parent = base.transform.parent.gameObject;
			GameObject dlg = NGUITools.AddChild( parent, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );

			dlg.name = "Panel_Common";
			_commonDialog = dlg.GetComponent<PanelCommonDialog>();
		}
	}
}
