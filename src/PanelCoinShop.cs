/*
 * Runs an in-game currency shop panel as a state machine driven by the tween end event and by
 * polling in Update. BringIn sets Open and plays the tween. When the tween ends,
 * TweenEventReceiver asks for the product list, reusing a cached list that is still valid. Update
 * waits for the download, copies the products into _items and builds the buttons with CreateList,
 * then waits in Select. A tapped button calls Select, which starts the payment and shows the
 * result dialog. Closing that dialog calls Dismiss, whose reverse tween ends in the Close branch.
 * That branch deactivates the panel and sends the caller's close callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TALVORA.Ad;
using TALVORA.Ad.VO;

public class PanelCoinShop : MonoBehaviour {

	[SerializeField] public UITweener		_panelTweener = null;			//!< パネルトゥイーナー.
	[SerializeField] public UIDraggablePanel _panelItemList = null;			//!< アイテムリストのパネル.
	[SerializeField] public UITable			_listRoot = null;				//!< 購入アイテムリストの親.
	[SerializeField] public Collider		_touchBlock = null;				//!< タッチブロック.

	/// <summary>
	/// Index into _items taken from the tapped button's name; -1 means nothing is selected.
	/// </summary>
	private int							_selectedIdx;					//!< 選択中のアイテムID.
	private PanelState					_state;							//!< パネル状態.
	/// <summary>
	/// Buttons are pooled per kind and reused across rebuilds, so these lists keep growing or
	/// shrinking to match the current product list.
	/// </summary>
	private List<ShopCoinItem>			_itemListNormal;				//!< 購入アイテムインスタンスリスト.
	private List<ShopCoinItem>			_itemListSale;					//!< 購入アイテムインスタンスリスト.
	private StoneShopInfo[]				_items;							//!< 商品一覧.
	
	[SerializeField] public UILabel		_currentCoin;					//!< 現在のソウルストーン数.
	[SerializeField] public UILabel		_pleaseWait;					//!< お待ちください.
	/// <summary>
	/// Seconds spent waiting, used as the phase of the pulsing wait label.
	/// </summary>
	private float						_pleaseWaitTimer;				//!< お待ちください用タイマー.

	private GameObject					_parent;						//!< 自身を呼び出した個所へのフィードバック用
	private string						_closeCallBackFunc = null;		//!< 自身を呼び出した個所へのフィードバック用

	private	PanelCommonDialog			_dialog = null;					//!< ダイアログ

	/// <summary>
	/// BGM volume recorded in Awake; Dismiss fades the music back to this level after BringIn faded
	/// it to zero.
	/// </summary>
	private float _curBGMVolume = 0.0f;                                 //!< 現在のＢＧＭの音量

	/*! パネル状態 */
	public enum PanelState{
		Open = 0,				//!< 開く.
		Close,					//!< 閉じる.
		CheckItem,				//!< アイテムチェック.
		CheckItem1,				//!< アイテム一覧解凍待ち
		CheckItem2,				//!< アイテム一覧リクエスト.
		ShopError,				//!< エラー.
		Select,					//!< 選択中.
		Purchasing,				//!< 購入プロセス中.
		PurchasingWait,			//!< 購入プロセス終了待ち中.
		EndPurchase,			//!< 購入終了済み.
		MarketPurchase,			//!< 課金プロセス中.
		MarketPurchaseWait,		//!< 課金プロセス終了待ち中.
		Max
	}

	/// <summary>
	/// Awake also calls Dismiss, so the panel starts with its tween reversed, the touch block off
	/// and the list hidden. Its Close tween end then deactivates the object; at that point the
	/// callback target is still empty, so nothing is sent.
	/// </summary>
	void Awake(){
		_selectedIdx = -1;
		_itemListNormal = new List<ShopCoinItem>();
		_itemListSale   = new List<ShopCoinItem>();
		_items = null;
		_curBGMVolume = SoundManager.GetBgmPlayer().GetCurrentVolume();
		
		Dismiss();
		_pleaseWait.cachedGameObject.SetActive(false );
		_parent = null;
		_closeCallBackFunc = string.Empty;
		_state = PanelState.Close;
	}

	/// <summary>
	/// Fills the pooled buttons from _items, adding prefabs only when a pool runs short and
	/// destroying leftovers. Example: 5 normal buttons in the pool and 3 normal products gives
	/// reuse of buttons 0 to 2 and destruction of 4 then 3. Each button is named after its index in
	/// the combined _items array, not its index within its pool.
	/// </summary>
	private void CreateList(){
		_listRoot.gameObject.SetActive( true );
		
		GameObject     _obj = null;
		ShopCoinItem _item = null;
		
		int itemCntNormal = 0; // 中身のないアイテムを発生させないため、アイテム数をカウント
		int itemCntSale = 0;   // 中身のないアイテムを発生させないため、アイテム数をカウント
		for( int i = 0; i < _items.Length; ++i ){
			if( !_listRoot.gameObject.activeInHierarchy ){
				_item.cachedGameObject.SetActive( true );
			}
			
			if (_items[i].isSaleItem)
			{
				if( itemCntSale < _itemListSale.Count ) {
					_item = _itemListSale[itemCntSale];
				}else{
					_obj = NGUITools.AddChild( _listRoot.gameObject, Resources.Load( "2D/Prefab/Shop/CoinButton2" ) as GameObject );
					_item = _obj.GetComponent<ShopCoinItem>();
					_itemListSale.Add( _item );
				}
				// Passes this panel's object and the method name "Select" to the button; Select
				// later reads the index back from the button's name.
				_item.Initialize( i, _items[i], this.gameObject, "Select" );

				// セール中の表示
				if (_items[i].onSaleNow || _items[i].end == 0)
				{
					_item.SetSaleInfo(_items[i].sale, _items[i].end);
				}
				itemCntSale++;
			}
			else
			{
				if( itemCntNormal < _itemListNormal.Count ) {
					_item = _itemListNormal[itemCntNormal];
				}else{
					_obj = NGUITools.AddChild( _listRoot.gameObject, Resources.Load( "2D/Prefab/Shop/CoinButton2" ) as GameObject );
					_item = _obj.GetComponent<ShopCoinItem>();
					_itemListNormal.Add( _item );
				}
				_item.Initialize( i, _items[i], this.gameObject, "Select" );
				itemCntNormal++;
			}

			// D2 pads the index, so index 7 becomes "ShopItem_07". Select parses the text after
			// the last underscore back into 7.
			_item.cachedGameObject.name = string.Format( "ShopItem_{0:D2}", i );
		}
		
		// 余計なオブジェクトを削除
		if( itemCntNormal < _itemListNormal.Count ) {
			ShopCoinItem _excessItem = null;
			// Goes from the end toward the first unused slot, so removals never shift the entries
			// still to be visited.
			for( int i = _itemListNormal.Count-1; i >= itemCntNormal; --i ) {
				_excessItem = _itemListNormal[i];
				_itemListNormal.Remove( _excessItem );
				_excessItem.cachedGameObject.SetActive( false );
				DestroyImmediate( _excessItem.cachedGameObject );
			}
		}
		// 余計なオブジェクトを削除
		if( itemCntSale < _itemListSale.Count ) {
			ShopCoinItem _excessItem = null;
			for( int i = _itemListSale.Count-1; i >= itemCntSale; --i ) {
				_excessItem = _itemListSale[i];
				_itemListSale.Remove( _excessItem );
				_excessItem.cachedGameObject.SetActive( false );
				DestroyImmediate( _excessItem.cachedGameObject );
			}
		}
		
		// Runs after the excess buttons are destroyed, so the table is laid out only over the
		// buttons that remain.
		ResetListPosition();

		_selectedIdx = -1;
	}

	void Update() {
		// The Android back key closes the panel only in Select. During loading, payment or an open
		// result dialog it is ignored.
		if (SequenceManager.IsAndroidBack() && SequenceManager.GetBlockFlag() == false && this.gameObject.activeSelf) {
			if (_state == PanelState.Select)
			{
				OnTapClose();
				return;
			}
		}


		switch( _state ){
		case PanelState.CheckItem:
			_pleaseWaitTimer = _pleaseWaitTimer + Time.deltaTime;
			// The alpha is 0.3 plus |cos(2t)|, so it swings between 0.3 and 1.3 and repeats about
			// every 1.57 seconds.
			_pleaseWait.color = new Color(0.0f, 0.0f, 0.0f, 0.3f + Mathf.Abs(Mathf.Cos(2.0f * _pleaseWaitTimer)));
			break;

		case PanelState.CheckItem2:
			_pleaseWaitTimer = _pleaseWaitTimer + Time.deltaTime;
			_pleaseWait.color = new Color(0.0f, 0.0f, 0.0f, 0.3f + Mathf.Abs(Mathf.Cos(2.0f * _pleaseWaitTimer)));
			// Polled every frame until the product download finishes; until then the panel stays
			// in CheckItem2 with the pulsing label.
			if (PurchaseDelegate.IsDownloadComplete())
			{
				_pleaseWait.cachedGameObject.SetActive(false);
				_pleaseWaitTimer = 0.0f;

				// 商品一覧を再生成
				List<StoneShopInfo> purchase_list = new List<StoneShopInfo>();
				foreach( shopStoneInfo info in DataManager.shop.purchase.list ) {
					StoneShopInfo _stone = new StoneShopInfo();
					// Formats the numeric price with a yen sign and thousands separators; 1200
					// becomes "￥1,200".
					_stone.price = info.price.ToString( "￥#,0" );
					_stone.itemid = info.id;
					_stone.name = info.name;
					_stone.itemnum = 1;
					_stone.foxid = info.fox;
					_stone.sale = info.sale;
					_stone.end = info.end;
					_stone.bonus = info.bonus;
					_stone.addItemCount = info.cnt;
					_stone.orderId = info.order_id;
					_stone.product_type = info.product_type;
					_stone.alert_message = info.alert_message;
					purchase_list.Add( _stone );
				}
				_items = purchase_list.ToArray();
			
				SequenceManager.ShowProgressIcon(false);
				// An empty list goes to ShopError. The error window's OK closes the panel, and the
				// panel never reaches Select.
				if (_items != null && _items.Length > 0)
				{
					CreateList();
					_state = PanelState.Select;
					break;
				}
				else
				{
					// 購入一覧が取得できなかったので、エラー
					SequenceManager.SetErrorWindow(
						(bool res) => { Dismiss(); },
						Localization.instance.Get("ID_MSG_CANT_PURCHASE"),
						Localization.instance.Get("ID_UI_OK"),
						null
						);
					_state = PanelState.ShopError;
				}
			}

			break;

		case PanelState.Select :
			break;
		
		case PanelState.Purchasing:
			// Once the platform reports the purchase as done, the transaction commit starts. Any
			// status other than PURCHASING ends the purchase immediately.
			if (PurchaseDelegate.GetPurchaseStatus() == PurchaseDelegate.ePurchaseStatus.PURCHASED){
				_state = PanelState.PurchasingWait;
				PurchaseDelegate.ExecTransactionCommit();
				
			} else if (PurchaseDelegate.GetPurchaseStatus() != PurchaseDelegate.ePurchaseStatus.PURCHASING) {
				_state = PanelState.EndPurchase;
			}
			break;
			
		case PanelState.PurchasingWait:
			// Leaves the wait on a plugin error, when no commits remain pending, or on a commit
			// error. EndPurchase then chooses the message from the final status.
			if( PurchasePlugin.isIAPError() ) {
				_state = PanelState.EndPurchase;
			} else if( 0 >= PurchaseDelegate.GetCommitingNum() ) {
				_state = PanelState.EndPurchase;
			} else if( PurchaseDelegate.GetPurchaseStatus() == PurchaseDelegate.ePurchaseStatus.COMMIT_ERROR ) {
				_state = PanelState.EndPurchase;
			}
			break;

		case PanelState.EndPurchase:
			// Moving to Max first means the result dialog is built once, because the switch has no
			// Max case.
			_state = PanelState.Max;
			SequenceManager.ShowProgressIcon(false);
			
			// 課金メッセージの生成.
			string msg = string.Empty;

			// 結果を取得.
			PurchaseDelegate.ePurchaseStatus _status = PurchaseDelegate.GetPurchaseStatus();

			// お礼のメッセージ
			if( _status == PurchaseDelegate.ePurchaseStatus.COMMIT_SUCCESS ){
				msg = Localization.instance.Get("ID_MSG_PURCHASE_SUCCESS");
				// Refreshes all server data before updating the currency label and telling the
				// caller, so the shown total comes from the refreshed data.
				DataManager.accessor.updateAllData(
					(DP_RESULT result)=>{
						// Unity's == reports a destroyed component as null, so the callback stops
						// here if the panel was destroyed while waiting.
						DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
						if( this == null ) {
							return;
						}
						UpdateSoulStone();
						_parent.SendMessage( "UpdateStoneNum", SendMessageOptions.DontRequireReceiver );
					}
				);

			}else if( _status == PurchaseDelegate.ePurchaseStatus.COMMIT_ERROR ){
				msg = Localization.instance.Get("ID_MSG_PURCHASE_ERROR");
			
			} else if (PurchasePlugin.isIAPError()) {
				string error_msg      = PurchasePlugin.getIAPErrorMessage();
				int error_code        = PurchasePlugin.getIAPErrorCode();
				int error_response    = PurchasePlugin.getIAPErrorCodeResponse();
				int error_total       = PurchasePlugin.getIAPErrorTotal();
				// Reads the error details first and then clears the error state, so the next
				// isIAPError check starts clean.
				PurchasePlugin.clearIAPError();
				
				msg = StrFormat.Replace(Localization.instance.Get("ID_MSG_PURCHASE_ERROR_REPORT"),
										new string[] { 
											error_code.ToString(),
											error_response.ToString(),
											error_total.ToString()
										});
			}
			
			// ユーザーのキャンセルによる結果報告.
			else
			{
				msg = Localization.instance.Get("ID_MSG_PURCHASE_FAIL");
			}

			// メッセージの作成.
			GameObject dlgObj =  NGUITools.AddChild( this.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject );
			dlgObj.transform.localPosition = new Vector3( 0, 0, -20 );
			_dialog = dlgObj.GetComponent<PanelCommonDialog>();
			_dialog.SetCommonDialog(
				(bool resultTmp)=>{
					DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
					if( this == null ) {
						return;
					}
					
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

					_dialog.Dismiss(true);
					_dialog = null;

					// Closing the result dialog closes the whole shop; the Close tween end then
					// deactivates the panel and sends the close callback.
					Dismiss();
				},
				PanelCommonDialog.TitleType.None,
				string.Empty,
				msg,
				true,
				false
			);

			break;
			
		case PanelState.MarketPurchase:
			// The Select state is left at once, so taps and the back key stop acting while payment
			// or the warning dialog is open.
			_state = PanelState.MarketPurchaseWait;
			break;

		case PanelState.MarketPurchaseWait:
			break;
		}
	}


	//============================================================
	/*! パネルをトゥイーンさせて表示する.
	*/
	public void BringIn() {
		// Open is read by TweenEventReceiver when the show tween ends, which starts loading the
		// product list.
		_state = PanelState.Open;
		
		//スクリーン座標に配置するのでキャメラをアクティブにする
		gameObject.SetActive( true );

		_panelTweener.Play(true);

		// 0にフェード処理でBGMを消しておく
		SoundManager.GetBgmPlayer().FadeOut(1.0f, false);

		UpdateSoulStone();
		_pleaseWait.cachedGameObject.SetActive(true );
		// The touch block stays on while the panel is shown; Dismiss turns it off.
		_touchBlock.enabled = true;
	}

	public void UpdateSoulStone()
	{
		// Inserts the player's currency count, grouped with separators, into the localized label
		// text.
		_currentCoin.text  = StrFormat.Replace( Localization.instance.Get("ID_UI_SOULSTONE"), new string[] { DataManager.user.player.soulStone.ToString( "#,0" ) } );


	}

	//============================================================
	/*! 呼び出しもとにパネル操作が終了したことを通知する.
	\param parent 呼び出しもとのオブジェクト
	\param funcName アクションの通知先関数名
	*/
	public void setCloseCallback( GameObject parent, string funcName ) {
		_parent = parent;
		_closeCallBackFunc = funcName;
	}
	
	//============================================================
	/*! パネルを閉じる.
	*/
	public void Dismiss(){
		// Close tells TweenEventReceiver to deactivate the panel and send the close callback once
		// the reverse tween ends.
		_state = PanelState.Close;

		// パネル消したら元に戻す
		SoundManager.GetBgmPlayer().FadeIn( 1.0f, 0, _curBGMVolume );

		_touchBlock.enabled = false;
		_listRoot.gameObject.SetActive( false );
		
		_panelTweener.Play(false);
	}

	//============================================================
	/*! ゲームに戻るボタンを押したときの対応
	*/
	private void OnTapClose(){
		if( _state != PanelState.Select ){
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		Dismiss();
	}

	//============================================================
	/*! 状態を取得する.
	*/
	public PanelState GetPanelState(){
		return _state;
	}
	
	//============================================================
	/*! 現在選択中のアイテムのインデックスを返す.
	*/
	public int GetSelectedIdx() {
		return _selectedIdx;
	}


	//============================================================
	/*! 選択処理
	\param 選択中のオブジェクト.
	*/
	private void Select( GameObject obj ){
		// The index comes from the button name set in CreateList, the digits after the last
		// underscore.
		string idx = obj.name;

		idx = idx.Substring( idx.LastIndexOf('_')+1 );
		
		bool success = int.TryParse( idx, out _selectedIdx );
		if( !success ){
			_selectedIdx = -1;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		
		#region 課金実行はend.shipではなくSDKを使用　
		
		
		//パラメータをそろえないとAndroid.mediationで課金処理できない
		string billtype = "Market=1&OS=Talrorix";
		// This later value is the one passed to Pay.
		billtype = "Market=1&OS=Android";
		
		#endregion
		
		_state = PanelState.MarketPurchase;
		// A product with a warning message shows only that message, and closing it dismisses the
		// shop without paying.
		if( 0 < _items[_selectedIdx].alert_message.Length ){
			GameObject dlgObj =  NGUITools.AddChild( this.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject );
			dlgObj.transform.localPosition = new Vector3( 0, 0, -20 );
			_dialog = dlgObj.GetComponent<PanelCommonDialog>();
			_dialog.SetCommonDialog(
				(bool resultTmp)=>{
					DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
					if( this == null ) {
						return;
					}

					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					
					_dialog.Dismiss(true);
					_dialog = null;

					Dismiss();
				},
				PanelCommonDialog.TitleType.None,
				string.Empty,
				_items[_selectedIdx].alert_message,
				true,
				false
			);
		}else{
			TalrorixPlugin.Pay(
				_items[_selectedIdx].orderId,
				_items[_selectedIdx].itemid,
				billtype,
				(int code, string msg) => {
					// Code 0 is treated as success: the product's addItemCount is added to the
					// local total. The returned message is shown in every case.
					if (code == 0)
					{
						DataManager.user.player.soulStone += _items[_selectedIdx].addItemCount;
						UpdateSoulStone();
						_parent.SendMessage( "UpdateStoneNum", SendMessageOptions.DontRequireReceiver );
					}
					
					// 課金メッセージの生成.
					_state = PanelState.Max;
					SequenceManager.ShowProgressIcon(false);

					// メッセージの作成.
					GameObject dlgObj =  NGUITools.AddChild( this.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject );
					dlgObj.transform.localPosition = new Vector3( 0, 0, -20 );
					_dialog = dlgObj.GetComponent<PanelCommonDialog>();
					_dialog.SetCommonDialog(
						(bool resultTmp)=>{
							DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
							if( this == null ) {
								return;
							}

							SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
							
							_dialog.Dismiss(true);
							_dialog = null;

							Dismiss();
						},
						PanelCommonDialog.TitleType.None,
						string.Empty,
						msg,
						true,
						false
					);
			});
			
			// The progress icon is turned on after Pay returns; the callback turns it off before
			// showing the result.
			SequenceManager.ShowProgressIcon(true);
		}
	}
	
	
	//============================================================
	/*! パネルの動作終了時に呼び出される.
	*/
	private void TweenEventReceiver(){
		switch( _state ){
		case PanelState.Open:
			#region １度ネットに繋いで正しく購入できる商品一覧を生成
			_state = PanelState.CheckItem;
			SequenceManager.ShowProgressIcon(true);
			// The list is requested again when there is no cached list or its validtime is earlier
			// than the server time; otherwise the cached list is downloaded at once.
			if( DataManager.shop.purchase == null || DataManager.shop.purchase.validtime < DataManager.getServerTime() ) {
				DataManager.accessor.checkStoneList(
					(DP_RESULT res)=>{
						DebugUtils.Assert( this != null, "在Lambda演算中对象无效" );
						if( this == null ) {
							return;
						}
						PurchaseDelegate.DownloadProducts( DataManager.shop.purchase.GetItems() );
						_state = PanelState.CheckItem2;
					}
				);
				// CheckItem1 waits, with no polling in Update, until the list callback moves the
				// panel to CheckItem2.
				_state = PanelState.CheckItem1;
			} else {
				PurchaseDelegate.DownloadProducts( DataManager.shop.purchase.GetItems() );
				_state = PanelState.CheckItem2;
			}
			#endregion
			break;
			
		case PanelState.Close:
			gameObject.SetActive( false );

			// アクションを受け取る側がいたら、CallBackを返す
			if (_parent != null && _closeCallBackFunc != string.Empty)
			{
				_parent.SendMessage(_closeCallBackFunc, SendMessageOptions.DontRequireReceiver);
			}
			break;
		}
	}
	
	//============================================================
	/*! アイテムの位置をTableスクリプトで調整する.
	*/
	private void ResetListPosition(){
		_listRoot.Reposition();
		// Moves the scroll panel by the negative of its current offset to bring it back to its
		// origin. An offset of (0,120,0) moves by (0,-120,0).
		Vector3 _pos = _panelItemList.transform.localPosition; _pos *= -1.0f;
		_panelItemList.MoveRelative( _pos );
	}

	private void OnTapPaymentRule(){
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		Application.OpenURL("http://payment-rules.example/members/trade/index.html");
	}

}
