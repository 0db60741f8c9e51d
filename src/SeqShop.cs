/*
 * Runs the shop screen as a small state machine. Start requests the shop list from the server, and
 * InitializeShopItem then builds one row for each enabled item. Update handles the Android back
 * key and rebuilds the list whenever a row reports that its time has run out. Choosing an item
 * opens a quantity drum roll, and OnDecideNum confirms the price and sends the purchase. The
 * slot-expansion path confirms and calls extendCardBox instead. After each server reply the stone
 * count and the list are refreshed. _state, _cmnDialog and _drumRoll are shared by these steps and
 * decide when the back key may act.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SeqShop : MonoBehaviour {
	// ソウルストーン所持数
	public UILabel _stoneNum = null;

	// リスト
	public UITable _listTable = null;

	/// <summary>
	/// Parent under which every dialog, drum roll and the coin shop panel is created.
	/// </summary>
	public GameObject _UITop = null;
	/// <summary>
	/// Played forward only after the shop list has loaded successfully.
	/// </summary>
	public UITweener _tweener = null;

	// アイテムリスト
	private List<GameObject> _itemObjList = new List<GameObject>();

	// スタッツ拡張売り切れ時の表示先
	public GameObject _PurchaseStone;
	public GameObject _nullSaleInfo;
	/// <summary>
	/// Only ever hidden here, by InitializeShopItem, when one more expansion would pass the
	/// configured card limit.
	/// </summary>
	public GameObject _PurchaseExpand;

	// コインショップ
	private PanelCoinShop _coinShop = null;

	// 購入する指定アイテム
	ShopItemDesc _currentItem = null;

	// ドラムロール
	DrumRoll _drumRoll = null;
	/// <summary>
	/// Card slots added by one expansion. It is used both in the confirmation text and in the limit
	/// check; for example, a cardMax of 40 is shown as 40 to 45.
	/// </summary>
	private const int _expandNum = 5;
	/// <summary>
	/// Dialog opened through the shared field, or null. In BuyCheck, Update requires it to be null
	/// before the back key may close the drum roll.
	/// </summary>
	private PanelCommonDialog _cmnDialog = null;

	// ステート
	private enum eState
	{
		Init = 0,
		Select,		// メニュー選択
		StoneShop,	// ソウルストーンショップ
		BuyCheck,	// どれくらい買うか
		Exit,
	}
	/// <summary>
	/// Starts at Init, and Update ignores the back key in that state, so the key does nothing until
	/// the server reply moves the screen on.
	/// </summary>
	private eState _state = eState.Init;

	/// <summary>
	/// 開始
	/// </summary>
	private void Start () {
		// BGMを再生
		SoundManager.GetBgmPlayer ().Play ( "BGM_MENU" );

		// リストを整列
		_listTable.Reposition ();

		// 通信アイコン表示
		SequenceManager.ShowProgressIcon ( true );

		// The reply callback decides whether to go straight to Select or to pass through the
		// first-visit guide first.
		_state = eState.Init;
		_cmnDialog = null;

		// check-shopを取得
		DataManager.accessor.checkShopItem ( ( DP_RESULT res ) => {
			// 通信アイコン非表示
			SequenceManager.ShowProgressIcon ( false );
			DebugUtils.Assert ( this != null, Localization.instance.Get ("ID_DEBUG_LABMDA") );
			// The reply can arrive after this component has been destroyed. Unity's overloaded
			// null comparison is true in that case, so the callback stops before touching any
			// fields; the same guard appears in every callback below.
			if ( this == null ){
				return;
			}

			// リストを更新
			if ( res == DP_RESULT.DP_OK || res == DP_RESULT.ERR_API_NOT_MODIFIED ) {// アクセス成功
				// 初期化
				InitializeShopItem ();

				// UI__トゥイーン開始
				_tweener.Play ( true );

				// 前回読み込んだか判定（Shop_guideを見るか）
				if( !DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_SHOP_GUIDE )){
					// 初回画面
					SetFirstShopInfo();
				} else {
					// 選択
					_state = eState.Select;
				}
			} else {
				// 情報取得失敗
				GameObject g_dialog = NGUITools.AddChild ( _UITop, Resources.Load ( "2D/Prefab/Common/Panel_Common" ) as GameObject );
				_cmnDialog = g_dialog.GetComponent < PanelCommonDialog > ();
				// Any result other than DP_OK or ERR_API_NOT_MODIFIED, both of which count as a
				// successful load, lands here. The dialog's only button leaves the shop for the
				// map, so the list is never shown.
				_cmnDialog.SetCommonDialog ( ( bool r ) => {
					// SE再生
					SoundManager.GetSePlayer ().PlaySE ( "SE_TOUCH" );
					DebugUtils.Assert ( this != null, Localization.instance.Get ("ID_DEBUG_LABMDA") );
					if ( this == null ){
						return;
					}

					_cmnDialog.Dismiss ( true );

					_state = eState.Select;
					OnClickMap ();
				},
				              PanelCommonDialog.TitleType.None,
				              string.Empty,
				              Localization.instance.Get ("ID_MSG_SHOPINFO_LOAD_FAIL"),
				              true,
				              false );
				_cmnDialog.SetOKButtonTxt ( Localization.instance.Get ("ID_UI_OK") );
			}
		});

		// ソウルストーンの更新
		UpdateStoneNum ();
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update () {
		// 戻る
		if ( SequenceManager.IsAndroidBack () && ( !SequenceManager.GetBlockFlag () ) && ( SequenceManager.GetTransitionState () == LoadingTransition.TransitionState.Max ) ) {
			// The back key acts only when input is not blocked and no transition is running. In
			// Select it leaves the shop for the map.
			if ( _state == eState.Select ) {
				OnClickMap ();
				return;
			} else if ( ( _state == eState.BuyCheck ) && ( _cmnDialog == null ) && ( _drumRoll != null ) ) {
				// A null element is handled by OnDecideNum as a cancel, so the drum roll closes
				// and the state returns to Select.
				OnDecideNum ( null );
				return;
			}
		}

		// 時間を更新
		bool isShopItemUpdateNeeded = false;
		// Called every frame for each row; a false return from UpdateTimeLeft marks that row as
		// expired.
		foreach ( GameObject shopListItemObj in this._itemObjList ) {
			ShopListItem item = shopListItemObj.GetComponent < ShopListItem > ();
			if ( !item.UpdateTimeLeft() ) {
				isShopItemUpdateNeeded = true;
			}
		}
		// 更新期限切れアイテムが有ったら、再初期化
		if ( isShopItemUpdateNeeded ) {
			// One rebuild covers every expired row, because InitializeShopItem recreates the whole
			// list from the locally held DataManager.shop.list.
			InitializeShopItem ();
		}
	}

	/// <summary>
	/// ショップアイテムを初期化
	/// </summary>
	private void InitializeShopItem () {
		// 現在表示しているアイテム削除
		foreach ( GameObject go in this._itemObjList ) {
			// DestroyImmediate is used rather than Destroy so the old rows are already gone when
			// _listTable.Reposition runs at the end of this method.
			DestroyImmediate ( go );
		}
		this._itemObjList.Clear ();

		//// 特別商取引法表記
		if( ( DataManager.gameinfo.settings.purchase==false ) || ( DataManager.shop.purchase==null ) ){
			// Hidden when purchases are disabled in the settings or when no purchase data is held.
			this._PurchaseStone.SetActive( false );
		} else {
			bool bool_check = false;
			this._nullSaleInfo.SetActive( bool_check );
		}

		// 上限を超えてたら拡張導線非表示
		if( DataManager.config.card_limit < DataManager.user.player.cardMax + _expandNum ){
			// Example: with card_limit 100 and cardMax 96, 96 + 5 = 101 is over the limit, so the
			// entry is hidden. At cardMax 95 it is left as it was.
			this._PurchaseExpand.SetActive( false );
		}

		// ボタン生成
		int number = 0;
		int listNum = DataManager.shop.list.Length;
		GameObject go_item = null;
		ShopItemDesc desc = null;
		GameObject list_parent = _listTable.gameObject;
		GameObject prefab_listItem = null;
		// Items whose enable flag is false are skipped. number counts only the rows shown, so rows
		// are numbered 0, 1, 2 and so on with no gaps, even when list indices are skipped.
		for ( int i = 0; i < listNum; i++ ) {
			desc = DataManager.shop.list [ i ];
			if ( !desc.enable ){// 販売中かチェック
				continue;
			}
			if ( prefab_listItem == null ) {
				// The prefab is loaded at most once per rebuild, and only if at least one item is
				// enabled.
				prefab_listItem = Resources.Load ( "2D/Prefab/Shop/ShopListItem" ) as GameObject;
			}
			go_item = NGUITools.AddChild ( list_parent, prefab_listItem );
			ShopListItem item = go_item.GetComponent < ShopListItem > ();
			item.Initialize ( number , desc , this.gameObject );
			_itemObjList.Add ( go_item );
			number++;
		}

		// リストを整列
		_listTable.Reposition ();
	}

	/// <summary>
	/// ソウルストーンを購入するボタンを押した際の処理
	/// </summary>
	private void OnSelectCoinShop () {
		// SE再生
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		// The coin shop panel is created once and then reused on later openings.
		if ( _coinShop == null ){
			GameObject go = NGUITools.AddChild ( _UITop, Resources.Load ( "2D/Prefab/Shop/Null_CoinShop" ) as GameObject );
			_coinShop = go.GetComponent < PanelCoinShop > ();
		}
		// OnCloseCoinShop is registered by name as the close callback; it rebuilds the list,
		// refreshes the stone count and returns to Select.
		_coinShop.setCloseCallback ( this.gameObject, "OnCloseCoinShop" );
		_coinShop.BringIn ();
		_state = eState.StoneShop;
	}

	/// <summary>
	/// コインショップを終了した際の処理
	/// </summary>
	private void OnCloseCoinShop() {
		InitializeShopItem ();
		UpdateStoneNum ();
		_state = eState.Select;
	}

	/// <summary>
	/// ソウルストーンの更新
	/// </summary>
	private void UpdateStoneNum () {
		// The "#,0" format adds digit grouping and no decimals, so 12345 is shown as "x 12,345" in
		// a culture that groups with commas.
		_stoneNum.text = "x " + DataManager.user.player.soulStone.ToString ( "#,0" );
	}

	/// <summary>
	/// 拡張スロットを選択した場合
	/// </summary>
	private void OnSelectArcanaSlot () {
		// SE再生
		SoundManager.GetSePlayer ().PlaySE ( "SE_TOUCH" );
		// BuyCheck is set before the dialog opens. Because _cmnDialog is then set and _drumRoll is
		// null, the back key is ignored until a dialog callback returns the screen to Select.
		_state = eState.BuyCheck;

		// Only checks that at least one stone is held. A server reply of ERR_PURCHASE_LACK in
		// OnExpand covers the case where the player cannot pay the actual cost.
		if ( DataManager.user.player.soulStone > 0 ) {
			// 現在のカード捕捉数
			int currentNum = DataManager.user.player.cardMax;
			// 広がった後の数
			int expandedNum = currentNum + _expandNum;

			// ポップアップを描画・テキスト反映
			string message = StrFormat.Replace ( Localization.instance.Get ( "ID_MSG_ARCANA_EXPAND_POSSESSION" ) , new string[] { currentNum.ToString () , expandedNum.ToString () } );
			GameObject go_cmnpop = NGUITools.AddChild ( this._UITop , Resources.Load ( "2D/Prefab/Common/Panel_Common" ) as GameObject );
			_cmnDialog = go_cmnpop.GetComponent < PanelCommonDialog > ();
			// OnExpand is called by name with the label of the button that was pressed.
			_cmnDialog.SetCommonDialog ( this.gameObject,
		                           "OnExpand",
		                           PanelCommonDialog.TitleType.None,
		                           string.Empty,
		                           message,
		                           true,
		                           true );
			_cmnDialog.SetOKButtonTxt ( Localization.instance.Get ("ID_UI_EXTEND") );
			_cmnDialog.SetCancelButtonTxt ( Localization.instance.Get ("ID_UI_QUIT") );

		}else {
			ErrorStoneShortage ();
		}
	}

	/// <summary>
	/// エラーポップアップ表示：ストーン不足
	/// </summary>
	private void ErrorStoneShortage () {
		// Shared by the slot-expansion path, by the ERR_PURCHASE_LACK reply and by OnDecideNum.
		// Its OK button clears _cmnDialog and returns the screen to Select.
		GameObject go_cmnpop = NGUITools.AddChild ( this._UITop , Resources.Load ( "2D/Prefab/Common/Panel_Common" ) as GameObject );
		_cmnDialog = go_cmnpop.GetComponent < PanelCommonDialog > ();
		_cmnDialog.SetCommonDialog ( ( bool res ) => {
			// SE再生
			SoundManager.GetSePlayer ().PlaySE ( "SE_TOUCH" );
			DebugUtils.Assert ( this != null, Localization.instance.Get ("ID_DEBUG_LABMDA") );
			if ( this == null ){
				return;
			}

			_cmnDialog.Dismiss ( true );
			_cmnDialog = null;

			_state = eState.Select;
		},
		              PanelCommonDialog.TitleType.Texture,
		              "com_gui_Caption_Caution",
		              Localization.instance.Get ("ID_MSG_STONESOUL_LACK"),
		              true,
		              false );
		_cmnDialog.SetOKButtonTxt ( Localization.instance.Get ("ID_UI_OK") );
	}

	/// <summary>
	/// スロットを拡張しますか？　ダイアログ
	/// </summary>
	private void OnExpand ( string buttonName ) {
		// Closed and cleared first so that the result dialogs below can reuse _cmnDialog.
		_cmnDialog.Dismiss ( true );
		_cmnDialog = null;

		// 拡張キャンセル？
		if ( buttonName == Localization.instance.Get ("ID_UI_QUIT") ) {
			// SE再生
			SoundManager.GetSePlayer ().PlaySE ( "SE_CANCEL" );

			// そのまま
			_state = eState.Select;
		} else { // 拡張する
			// Any label other than the localized ID_UI_QUIT text, which OnSelectArcanaSlot set as
			// the cancel label, is treated as a confirmation.
			SoundManager.GetSePlayer ().PlaySE ( "SE_FIX" );

			// 通信アイコン表示
			SequenceManager.ShowProgressIcon ( true );

			// 拡張
			DataManager.accessor.extendCardBox ( ( DP_RESULT res ) => {
				// 通信アイコン非表示
				SequenceManager.ShowProgressIcon ( false );
				DebugUtils.Assert ( this != null, Localization.instance.Get ("ID_DEBUG_LABMDA") );
				if ( this == null ){
					return;
				}

				if ( res == DP_RESULT.DP_OK ) {
					// ソウルストーン数を更新
					UpdateStoneNum ();

					// Rebuilt so the expansion entry is hidden if the new cardMax plus _expandNum
					// now exceeds the limit.
					InitializeShopItem ();

					// 購入完了ポップアップ
					GameObject go_cmnpop = NGUITools.AddChild ( this._UITop , Resources.Load ( "2D/Prefab/Common/Panel_Common" ) as GameObject );
					_cmnDialog = go_cmnpop.GetComponent < PanelCommonDialog > ();
					_cmnDialog.SetCommonDialog ( ( bool r ) => {
						DebugUtils.Assert ( this != null, Localization.instance.Get ("ID_DEBUG_LABMDA") );
						if ( this == null ){
							return;
						}

						// SE再生
						SoundManager.GetSePlayer ().PlaySE ( "SE_TOUCH" );
						_cmnDialog.Dismiss ( true );
						_cmnDialog = null;

						_state = eState.Select;
					},
					              PanelCommonDialog.TitleType.None,
					              string.Empty,
					              StrFormat.Replace ( Localization.instance.Get ( "ID_MSG_ARCANA_EXPAND_MAX" ) , new string[] { DataManager.user.player.cardMax.ToString () } ),
					              true,
					              false );
					_cmnDialog.SetOKButtonTxt ( Localization.instance.Get ("ID_UI_OK") );
				}
				else if ( res == DP_RESULT.ERR_USER_OVER_CARD_MAX_LIMIT ) {
					// ポップアップ
					string message = Localization.instance.Get ( "ID_MSG_REACH_MAX_CARD" );
					// The server refused because the card box is already at its maximum.
					GameObject go_cmnpop = NGUITools.AddChild ( this._UITop , Resources.Load ( "2D/Prefab/Common/Panel_Common" ) as GameObject );
					_cmnDialog = go_cmnpop.GetComponent < PanelCommonDialog > ();
					_cmnDialog.SetCommonDialog ( ( bool ret ) => {
						DebugUtils.Assert ( this != null, Localization.instance.Get ("ID_DEBUG_LABMDA") );
						if ( this == null ){
							return;
						}

						// SE再生
						SoundManager.GetSePlayer ().PlaySE ( "SE_TOUCH" );
						_cmnDialog.Dismiss ( true );
						_cmnDialog = null;

						_state = eState.Select;
					},
					              PanelCommonDialog.TitleType.None,
					              string.Empty,
					              message,
					              true,
					              false );
					_cmnDialog.SetOKButtonTxt ( Localization.instance.Get ("ID_UI_OK") );
				} else if ( res == DP_RESULT.ERR_PURCHASE_LACK ) {// ストーンが足りない
					// A stone shortage reported by the server reuses the shared shortage dialog.
					ErrorStoneShortage ();
				}
				else {
					// その他エラー
					GameObject go_cmnpop = NGUITools.AddChild ( this._UITop , Resources.Load ( "2D/Prefab/Common/Panel_Common" ) as GameObject );
					// Any other result shows a generic failure message; in every branch, OK
					// returns the screen to Select.
					_cmnDialog = go_cmnpop.GetComponent < PanelCommonDialog > ();
					_cmnDialog.SetCommonDialog ( ( bool r ) => {
						// SE再生
						SoundManager.GetSePlayer ().PlaySE ( "SE_TOUCH" );
						DebugUtils.Assert ( this != null, Localization.instance.Get ("ID_DEBUG_LABMDA") );
						if ( this == null ){
							return;
						}

						_cmnDialog.Dismiss ( true );
						_cmnDialog = null;

						_state = eState.Select;
					},
					              PanelCommonDialog.TitleType.None,
					              string.Empty,
					              Localization.instance.Get ( "ID_MSG_CANT_EXTEND_SLOT" ),
					              true,
					              false );
					_cmnDialog.SetOKButtonTxt ( Localization.instance.Get ("ID_UI_OK") );
				}
			});
		}
	}

	/// <summary>
	/// アイテムを選択した際の処理
	/// </summary>
	/// <param name="item">選択アイテム</param>
	private void OnSelectItem ( ShopItemDesc item ) {
		// SE再生
		SoundManager.GetSePlayer ().PlaySE ( "SE_TOUCH" );

		// 購入数を指定するドラムロールの表示
		// ドラムロール用項目リストを作成
		List < string > contents = new List < string > ();
		// Entry 0 of the drum roll means "do not buy", so the index of each later entry equals its
		// quantity.
		contents.Add ( Localization.instance.Get ( "ID_UI_NOT_PURCHASE" ) );
		// With no limit, up to 10 can be chosen; with a limit, only the remaining count. For
		// example, limit 3 with 1 bought gives entries 1 and 2, and once bought reaches the limit
		// only entry 0 is left.
		int purchaseMax = 10;
		if ( item.limit > 0 ) {// 購入制限あり
			purchaseMax = item.limit - item.bought;
		}
		for ( int i = 1; i <= purchaseMax; i++ ) {
			contents.Add ( StrFormat.Replace ( Localization.instance.Get ( "ID_UI_PURCHASE_NUM" ) , new string[] { i.ToString () } ) );
		}

		// ドラムロールを生成
		GameObject go = NGUITools.AddChild ( _UITop.gameObject, Resources.Load ( "2D/Prefab/Common/Panel_DrumRoll" ) as GameObject );
		go.transform.localPosition = new Vector3 ( -70, 0.0f, 0.0f );
		_drumRoll = go.GetComponent < DrumRoll > ();
		// Opens at index 0 and calls OnDecideNum by name with the chosen element.
		_drumRoll.Initialize ( contents , 0 , this.gameObject , "OnDecideNum" );
		_drumRoll.BringIn ();

		// 選択アイテムを保存
		_currentItem = item;

		// 状態変更
		_state = eState.BuyCheck;
	}

	/// <summary>
	/// 購入数を決定後の処理
	/// </summary>
	private void OnDecideNum ( DrumRollItem selectElem ) {
		// ドラムロールを非表示
		_drumRoll.Dismiss ( true );
		// Cleared so that Update's back-key branch stops acting on this drum roll.
		_drumRoll = null;

		// A null element (from the back key) and index 0 are both treated as a cancel.
		if ( ( selectElem != null ) && ( selectElem.GetIndex () > 0 ) ) { // 0以外＝購入数ボタン
			// SE再生
			SoundManager.GetSePlayer ().PlaySE ( "SE_TOUCH" );

			// 購入数
			int numPurchase = selectElem.GetIndex ();

			// ストーンが足りない
			if ( numPurchase * this._currentItem.price > DataManager.user.player.soulStone ) {
				// The total is quantity times unit price. For example, 3 items at 50 stones need
				// 150, so this error appears when only 120 are held.
				ErrorStoneShortage ();
			}
			else {
				// ポップアップ表示
				string str_msg = StrFormat.Replace ( Localization.instance.Get ( "ID_MSG_BUY_ITME_WITH_SOULSTONE" )
				                                    , new string[] {
					(numPurchase * this._currentItem.price).ToString (),
					this._currentItem.title,
					KoreanStringExtension.GetJosa ( this._currentItem.title , "을" , "를" ),
					numPurchase.ToString ()}
				);
				// The message receives the total price, the item title, the Korean object particle
				// chosen for that title, and the quantity.
				string str_modeTrue = Localization.instance.Get ( "ID_UI_PURCHASE" );
				string str_modeFalse = Localization.instance.Get ( "ID_UI_QUIT" );
				GameObject go = NGUITools.AddChild ( _UITop.gameObject, Resources.Load ( "2D/Prefab/Common/Panel_Common" ) as GameObject );
				PanelCommonDialog dialog = go.GetComponent < PanelCommonDialog > ();
				// Kept in a local variable rather than _cmnDialog. The back key still cannot act
				// here, because _drumRoll is already null.
				dialog.SetCommonDialog ( ( bool result ) => {
					DebugUtils.Assert ( this != null, Localization.instance.Get ( "ID_DEBUG_LABMDA" ) );
					if ( this == null ){
						return;
					}
					
					dialog.Dismiss ( true );

					// モードによって処理を分ける
					if ( result ) {
						// 選択音を再生
						SoundManager.GetSePlayer ().PlaySE ( "SE_FIX" );

						// アイテムを購入通信
						SequenceManager.ShowProgressIcon ( true );
						// Sends goods_id and the quantity. The reply shows a success or failure
						// dialog, then hides the progress icon, refreshes the stone count and
						// rebuilds the list in both cases.
						DataManager.accessor.purchaseShopItem ( ( DP_RESULT res ) => {
							DebugUtils.Assert ( this != null, Localization.instance.Get ( "ID_DEBUG_LABMDA" ) );
							if ( this == null ){
								return;
							}

							// 成功
							if ( res == DP_RESULT.DP_OK ) {
								// 購入完了ポップアップ
								GameObject dg = NGUITools.AddChild ( _UITop.gameObject, Resources.Load ( "2D/Prefab/Common/Panel_Common" ) as GameObject );
								PanelCommonDialog dialog2 = dg.GetComponent < PanelCommonDialog > ();
								dialog2.SetCommonDialog ( ( bool result2 ) => {
									DebugUtils.Assert ( this != null, Localization.instance.Get ( "ID_DEBUG_LABMDA" ) );
									if ( this == null ){
										return;
									}

									// 購入情報を更新
									this._currentItem.bought += numPurchase;
									// bought is raised locally only when the success dialog is
									// closed. The list is then rebuilt again so that limited items
									// show the new remaining count.
									InitializeShopItem ();

									// SE再生
									SoundManager.GetSePlayer ().PlaySE ( "SE_TOUCH" );

									// ポップアップを破棄
									dialog2.Dismiss ( true );
									_state = eState.Select;
								},
								PanelCommonDialog.TitleType.CommonBase,
								Localization.instance.Get ( "ID_UI_CONFIRM" ),
								Localization.instance.Get ( "ID_MSG_PURCHASE_DONE" ),
								true,
								false );
							}
							// 失敗
							else {
								// 購入失敗ポップアップ
								GameObject dg = NGUITools.AddChild ( _UITop.gameObject, Resources.Load ( "2D/Prefab/Common/Panel_Common" ) as GameObject );
								PanelCommonDialog dialog2 = dg.GetComponent < PanelCommonDialog > ();
								string str_msg = string.Empty;
								// The failure text is a reason (not for sale, over the limit, or a
								// generic error) followed by the shared "cannot complete purchase"
								// text.
								switch ( res ) {
								case DP_RESULT.ERR_SHOP_NOT_SELL:
									str_msg = Localization.instance.Get ( "ID_MSG_CAUSE_NOT_FOR_SALE" );
									break;
								case DP_RESULT.ERR_SHOP_OVER_LIMIT:
									str_msg = Localization.instance.Get ( "ID_MSG_CAUSE_REACH_LIMIT" );
									break;
								default:
									str_msg = Localization.instance.Get ( "ID_MSG_CAUSE_ERROR" );
									break;
								}
								str_msg += Localization.instance.Get ( "ID_MSG_CANT_DONE_PURCHASE" );
								// その他エラー
								dialog2.SetCommonDialog ( ( bool result2 ) => {
									DebugUtils.Assert ( this != null, Localization.instance.Get ( "ID_DEBUG_LABMDA" ) );
									if ( this == null ){
										return;
									}

									// SE再生
									SoundManager.GetSePlayer ().PlaySE ( "SE_TOUCH" );
									dialog2.Dismiss ( true );
									_state = eState.Select;
								},
								PanelCommonDialog.TitleType.CommonBase,
								Localization.instance.Get ( "ID_UI_CONFIRM" ),
								str_msg,
								true,
								false );
							}

							// 通信アイコン非表示
							SequenceManager.ShowProgressIcon ( false );

							// ソウルストーンを更新
							UpdateStoneNum ();

							// アイテムリストも更新
							InitializeShopItem ();
						}
						, this._currentItem.goods_id
						, numPurchase
						);
					}
					else {
						// SE再生
						SoundManager.GetSePlayer ().PlaySE ( "SE_CANCEL" );
						_state = eState.Select;
					}
				},
				PanelCommonDialog.TitleType.None,
				string.Empty,
				str_msg,
				true,
				true );
				dialog.SetOKButtonTxt ( str_modeTrue );
				dialog.SetCancelButtonTxt ( str_modeFalse );
			}
		}
		else {
			// SE再生
			SoundManager.GetSePlayer ().PlaySE ( "SE_CANCEL" );

			_state = eState.Select;
		}
	}

	/// <summary>
	/// マップゾーンへ
	/// </summary>
	private void OnClickMap () {
		// ステートによって無視
		if ( _state == eState.Exit ) {
			// After the screen has left for the map, further calls from the back key or from the
			// load-failure dialog do nothing.
			return;
		}

		// SE再生
		SoundManager.GetSePlayer ().PlaySE ( "SE_FIX" );

		// マップに戻る
		SequenceManager.ChangeSequence ( "Map" );

		// ステート変更
		_state = eState.Exit;
	}

	/// <summary>
	/// 初回通信成功時の処理
	/// </summary>
	private void SetFirstShopInfo() {
		// Shows the first-visit shop guide. The state reaches Select only when the guide's
		// callback runs, so the back key is ignored while the guide is open.
		FirstDesc.ShowFirstDesc(() =>
		                        {
			DebugUtils.Assert ( this != null, Localization.instance.Get ( "ID_DEBUG_LABMDA" ) );
			if ( this == null ){
				return;
			}

			_state = eState.Select;
		}
		,eFirstDescID.SHOP_GUIDE
		,this._UITop
		,true
		);
	}

	/// <summary>
	/// プレゼントボックスレコメンド
	/// </summary>
	private void checkPresentBoxRecommend() {
		// Builds a yes/no warning with a fixed message; either answer only closes the dialog and
		// plays a sound.
		GameObject go_cmnpop = NGUITools.AddChild ( this._UITop , Resources.Load ( "2D/Prefab/Common/Panel_Common" ) as GameObject );
		PanelCommonDialog dialog = go_cmnpop.GetComponent < PanelCommonDialog > ();
		go_cmnpop.transform.localPosition = new Vector3 ( 0 , 0 , -40 );
		string str_msg = NGUIFontColorTag.red + "礼盒已满！[-]\n";
		str_msg += "\n";
		str_msg += "获得特典后\n";
		str_msg += "有可能会失去旧的道具。\n";
		str_msg += "\n";
		str_msg += "确认不整理礼盒\n";
		str_msg += "就填写评价吗？";
		dialog.SetCommonDialog ( ( bool sel ) => {
			DebugUtils.Assert ( this != null, Localization.instance.Get ( "ID_DEBUG_LABMDA" ) );
			if ( this == null ){
				return;
			}
			
			dialog.Dismiss ( true );
			dialog = null;
			if ( sel ) {
				SoundManager.GetSePlayer ().PlaySE ( "SE_FIX" );
			}
			else {
				SoundManager.GetSePlayer ().PlaySE ( "SE_CANCEL" );
			}
		},
		PanelCommonDialog.TitleType.None,
		string.Empty,
		str_msg,
		true,
		true );
		dialog.SetOKButtonTxt ( Localization.instance.Get ( "ID_UI_YES" ) );
		dialog.SetCancelButtonTxt ( Localization.instance.Get ( "ID_UI_NO" ) );
	}
}
