//
// カード合成シーン 制御クラス
//

using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 合成シーン 制御クラス
/// </summary>
public class SeqCompose : MonoBehaviour {
	
	/// <summary>合成画面状態 列挙型</summary>
	private enum PanelState {
		/// <summary>
		/// The current screen. Update refreshes the selection counter only in CardList. SendRequest
		/// keeps the compose button disabled while a request is being confirmed or sent. Error is
		/// set while an error window is open.
		/// </summary>
		Compose = 0,		// 合成操作画面
		CardList,			// カードリスト画面
		CardInfo,			// カード詳細情報画面
		SendRequest,		// 合成リクエスト送信
		Error,				// エラー

		/// <summary>
		/// Not a real panel: ExitSeqCompose sets it while leaving the scene so that no other
		/// state-dependent logic runs.
		/// </summary>
		Max					// 合成画面状態数
	}
	
	/// <summary>合成画面 種別 列挙型</summary>
	private enum ComposeType {
		/// <summary>
		/// _type says which list the card list panel is showing. Max means no list, so the compose
		/// screen itself is showing; ShowCardInfo and OnClickExit use this to decide which panel to
		/// hide and restore.
		/// </summary>
		Base = 0,			// ベースキャラ選択
		Resource,			// 素材カード選択
		Sell,				// 売るカードの選択
		Max					// 合成カードリストタイプ数
	}

	/// <summary>素材カード・売却カードの最大選択数</summary>
	public static readonly int _maxComposeResourceNum = 10;
	
	/// <summary>
	/// Here both limits are read only by Update: reaching them turns the count label red and plays
	/// the warning animation on _nullSelNumInfo.
	/// </summary>
	public static readonly int _maxSellNum            = 50;

	/// <summary>
	/// Being static, this value outlives the component, so Start can restore the base card when the
	/// scene is re-entered. -1 means no base; ClearComposeData, DeSelectBaseItem and BringSellPanel
	/// reset it to -1.
	/// </summary>
	public static long _baseCharaIdx = -1;			// 合成に使われているベースキャラのindex
	/// <summary>
	/// Set after a successful compose or sale that changed the party; ExitSeqCompose then saves the
	/// parties before changing sequence.
	/// </summary>
	private bool _isPartyMemberChanged = false;		// 合成に使用され、パーティのメンバーが変更されているか
	/// <summary>
	/// Both flags are cleared and recomputed from the current resource list on every
	/// UpdateComposePanelState call, so they reflect the latest selection.
	/// </summary>
	public static bool _weaponReinforce = false;	// 武器強化フラグ
	public static bool _weaponSmelt     = false;	// 武器精錬フラグ

	// カメラ
	public Camera _camera = null;

	/// <summary> カード画像管理用マネージャ </summary>
	public CardResourceManager _texManager = null;
	
	/// <summary> 各種ダイアログGameObject </summary>
	public GameObject 		_nullCommonDialog 				 = null;
	public GameObject 		_nullCharaInfo           		 = null;
	public GameObject 		_nullCardList             		 = null;
	public PanelCardList 		_panelCardList    			 = null;
	public SeqComposeTutorial 	_composeTutorial = null;		// チュートリアル制御
	public GameObject		_rootPanelCompose			= null;
	public GameObject		_rootPanelSell				= null;
	public ComposeBase		_compBase					= null;
	public UIGrid			_nulResourceCard 			= null;
	public GameObject		_spInfo 					= null;
	public UILabel			_txtReqGoldVal 				= null;
	public UILabel			_txtCurGoldVal 				= null;
	public UIButton 		_btnSwitch 					= null;
	public UISprite 		_switchLabel 				= null;
	public UIButton 		_btnMap 					= null;
	
	// 売却用
	public UILabel			_txtSellGoldVal 				= null;
	public UILabel			_txtCurGoldVal_Sell 			= null;
	public UILabel			_txtSellRingVal 				= null;
	public UILabel			_txtCurRingVal 					= null;
	public UIButton 		_btnExecSell 					= null;
	
	// カード選択数表示用
	public GameObject 		_nullSelNumInfo          		 = null;
	public UILabel			_txtSelectNum 					= null;
	public UIButton 		_btnDecideResource 					= null;
	public UILabel			_txtSelectResource 				= null;
	public UIButton 		_btnSelResouce 					= null;
	public UIButton 		_btnExecCompose 				= null;

	// 汎用
	private PartyManager 				_partyManager  = null;						// パーティ情報
	private CharaInfo 					_charaInfo     = null;						// カード詳細情報
	private List<ItemComposeResource> 	_resouceListItems = null;					// 素材リスト
	
	// スプライト テクスチャ名
	private readonly string _labelSell = "main_gui_icon_logo_16";
	private readonly string _labelBack = "main_gui_icon_logo_13";

	/// <summary>
	/// Width in label units that the selection-count text may occupy; Update shrinks the label's x
	/// scale when the printed text would be wider.
	/// </summary>
	private readonly float _maxNameWidth = 110f;

	private PanelState _curPanel = PanelState.Compose;
	/// <summary>
	/// Max here means no card list is open, which is the initial compose screen.
	/// </summary>
	private ComposeType _type    = ComposeType.Max;
	/// <summary>
	/// Recomputed from scratch by UpdateComposePanelState; compared with _curGoldVal in Execute and
	/// SetComposeButtonState.
	/// </summary>
	private int _reqGoldVal      = 0;		// 合成に必要なゴールド量
	/// <summary>
	/// Refreshed from the player's money only by UpdateCurrentGoldVal.
	/// </summary>
	private int _curGoldVal      = 0;		// 現在のゴールド量
	/// <summary>
	/// Running total kept by SelectSellingCard and DeSelectSellingCard, reset to 0 when the sell
	/// panel opens and after a successful sale.
	/// </summary>
	private int _curSellingVal   = 0;		// 売却額合計値
	private int _curRingEquivalence = 0;		//	売却したカードの天命の輪相当分の個数
	/// <summary>
	/// Set by RemoveAll and RemoveResourceCard and consumed once in the next Update, so the summary
	/// is recomputed at most once per frame.
	/// </summary>
	private bool _updateComposeInfo = false;	// 合成情報表示が切り替わっているか否か
	/// <summary>
	/// Set by LockChanged; Switch checks it when leaving the card list to rebuild the resource row
	/// even when the list was not the resource list.
	/// </summary>
	private bool _updateResourceList = false;	// 素材リスト表示が切り替わっているか否か
	public UITweener _tween = null;

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake() {
	}
	
	/// <summary>
	/// 開始処理
	/// </summary>
	private void Start() {

		// Music starts before any panel setup so it plays under the first fade.
		SoundManager.GetBgmPlayer().Play("BGM_MENU"); 
		// Every selection, sale and party change in this scene goes through this one PartyManager
		// instance.
		_partyManager = new PartyManager(false);
		
		_resouceListItems = new List<ItemComposeResource>();
		
		_charaInfo = null;
		_isPartyMemberChanged = false;

		// The list panel is set up once here with the resource list type and hidden; later
		// openings call CreateCardList to switch it to the base, resource or selling type.
		_panelCardList.InitCardList(gameObject, _partyManager, PartyManager.ListType.Compose_Resource, SeqMap.isConquestTown);
		// DoneTweenCharaList is called when the list's tween finishes; it either completes an
		// opening transition or restores the compose screen.
		_panelCardList.SetTweenEventReceiver(gameObject, "DoneTweenCharaList");
		_panelCardList.Dismiss();
		// Hides the sell UI, clears any compose marking and hides the switch button;
		// BringComposePanel below makes the switch button visible again.
		DismissSellPanel();

		// 合成ベースキャラがあるか
		if (_baseCharaIdx >= 0) {
			// A stored index whose card lookup returns null is skipped, so the screen opens with
			// no base while _baseCharaIdx keeps its old value.
			CardInfo baseCard = DataManager.user.player.GetCardInfoByIndex(_baseCharaIdx);
			if (baseCard != null) {
				_partyManager.ChangeTypeCompose(baseCard, PartyManager.ComposeType.Base);
				// The card is marked as Base in PartyManager before SetBaseCharacter so that the
				// base list already treats it as selected.
				SetBaseCharacter(baseCard);
			}
		}
		
		// 初期状態として合成画面を表示
		BringComposePanel();

		// チュートリアルの表示
		if (SequenceManager.IsTutorial()) {
			// In the tutorial, the switch and map buttons are locked. BringComposePanel, Update,
			// DoneTweenCharaList and DisableAllButtons all check IsTutorial before re-enabling
			// them, so they stay locked.
			_composeTutorial.StartTutorial();
			_btnSwitch.isEnabled = false;
			_btnSwitch.UpdateColor(false, true);
			_btnMap.isEnabled = false;
			_btnMap.UpdateColor(false, true);
		}
	}

	/// <summary>
	/// 破棄時処理
	/// </summary>
	private void OnDestroy() {
		// Only the list is cleared; the item GameObjects are children of the scene and go with it.
		if (_resouceListItems != null) {
			_resouceListItems.Clear();
		}

		if (_charaInfo != null) {
			// The detail view is created lazily by ShowCardInfo, so it exists only if a card was
			// inspected.
			_charaInfo.Destroy();
			_charaInfo = null;
		}

		if (_nullSelNumInfo != null) {
			// Stops the selection-limit warning animation if it is still running when the scene
			// goes away.
			_nullSelNumInfo.animation.Stop();
		}
	}

	/// <summary>
	/// 描画処理前に毎回呼ばれる更新処理
	/// </summary>
	private void Update() {

		// Android端末の[戻る]ボタン
		if (SequenceManager.IsAndroidBack() && (SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max)   && SequenceManager.GetBlockFlag() == false && _compBase.IsShowingFirstDesc() == false) {
			
			// ソートリストが出てるなら消す
			if (_panelCardList.IsSortListIn()) {
				// The Android back button first closes an open sort list and does nothing else
				// that frame.
				_panelCardList.DismissSortPanel();
				return;
			}	
			else if (_btnMap.isEnabled == true) {	
				// Back only leaves to the map when the map button is enabled, so it is blocked
				// whenever DisableAllButtons or the tutorial has disabled that button.
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				ExitSeqCompose("Map", TransitionType.FadeWait, false);
				return;
			}
			
		}

		// 合成情報表示が切り替わっているか確認
		if (_updateComposeInfo) {
			// The flag is cleared after the recompute, so several removals in one frame cost a
			// single refresh.
			UpdateComposePanelState();
			_updateComposeInfo = false;
		}

		// カードリスト表示なら、選択数などを更新
		if (_curPanel == PanelState.CardList) {
			// Polled every frame because selections are made inside PanelCardList, which does not
			// notify this class of each change.
			int selNum = _panelCardList.GetSelectedCardNum();
			string strSel = string.Empty;
			if (_type == ComposeType.Resource) {
				// The resource list uses a format string with the ten-card limit, while the base
				// and sell lists use the plain count format.
				strSel = StrFormat.Replace( Localization.instance.Get ("ID_UI_TEN_SHEETS"), new string[] {selNum.ToString() });
			} else {
				strSel = StrFormat.Replace( Localization.instance.Get ("ID_UI_SHEETS_NL"), new string[] {selNum.ToString() });
			}
			
			strSel += Localization.instance.Get ("ID_UI_SELECTED");
			_txtSelectNum.text = strSel;
			Vector3 baseScale = _txtSelectNum.cachedTransform.localScale;
			Vector2 size = _txtSelectNum.font.CalculatePrintedSize(_txtSelectNum.text, true, UIFont.SymbolStyle.None);
			// Width in screen units is height scale times printed width. For example, with y scale
			// 20 and printed width 8 the width is 160, which exceeds 110, so x becomes 20 ×
			// 110/160 = 13.75 and the text fits in 110.
			float bfWidth = baseScale.y * size.x;

			if (bfWidth > _maxNameWidth) {
				baseScale.x = baseScale.y * (_maxNameWidth / bfWidth);
			} else {
				// When the text fits, x is reset to y, undoing any squeeze from a longer earlier
				// string.
				baseScale.x = baseScale.y;
			}

			_txtSelectNum.cachedTransform.localScale = baseScale;

			// 選択数が0のとき、確定ボタン選択不可に
			bool enabled = false;
			if (selNum > 0) {
				enabled = true;
				
				// チュートリアル：タッチ可能に
				if (SequenceManager.IsTutorial() && _btnDecideResource.isEnabled == false) {
					// The button is still disabled on the first frame after the count goes from 0
					// to 1, so the tutorial advances exactly once on that first selection.
					_composeTutorial.OnTapGUI();
				}
			}
			// The decide button is active only in the resource list. While cards are picked there
			// outside the tutorial, the switch (back) button is disabled, so the list must be
			// closed with the decide button.
			if (_btnDecideResource.gameObject.activeSelf) {
				_btnDecideResource.isEnabled = enabled;
				
				if( !SequenceManager.IsTutorial() ){
					_btnSwitch.isEnabled = !enabled;
				}
			}

			// 素材の選択限界数に達していたらエフェクトを挿す
			if ((_type == ComposeType.Resource && selNum >= _maxComposeResourceNum)
				|| (_type == ComposeType.Sell && selNum >= _maxSellNum)) {
				// The animation is restarted only when it is not already playing, so holding at
				// the limit does not restart it every frame.
				if (_nullSelNumInfo.activeSelf && !_nullSelNumInfo.animation.isPlaying) {
					_nullSelNumInfo.animation.Play();
				}
				_txtSelectNum.color = Color.red;
			} else {
				if (_nullSelNumInfo.activeSelf) {
					if (_nullSelNumInfo.animation.isPlaying) {
						_nullSelNumInfo.animation.Stop();
						// Sampling at time 0 after stopping returns the warning object to its
						// first-frame pose instead of leaving it mid-animation.
						_nullSelNumInfo.SampleAnimation(_nullSelNumInfo.animation.clip, 0.0f);
					}
				}
				_txtSelectNum.color = Color.white;
			}
		}
	}

	/// <summary>
	/// ベースキャラとするカードの設定
	/// </summary>
	/// <param name="card">card.</param>
	public void SetBaseCharacter(CardInfo card) {

		// Passing null clears the base: all resource marks and resource items are dropped, because
		// resources are only meaningful relative to a base.
		if (card == null) {
			_partyManager.ResetResourceList();
			ResetResourceList();
			_compBase.DisableItem();
			_baseCharaIdx = -1;
			
		} else {

			// When a different card replaces an existing base, the old base is unmarked and the
			// resources chosen for it are discarded. Re-selecting the same card keeps them.
			if (_baseCharaIdx >= 0 && _baseCharaIdx != card.idx) {
				CardInfo baseCard = DataManager.user.player.GetCardInfoByIndex(_baseCharaIdx);
				_partyManager.ChangeTypeCompose(baseCard, PartyManager.ComposeType.None);
				_partyManager.ResetResourceList();
				ResetResourceList();
			}
			
			// Party role and main-party slot are looked up in the current main party so that
			// ComposeBase can show them.
			PartyManager.CharacterType charaType = _partyManager.GetCharaType(_partyManager.MainPartyIdx, card.idx);
			int mainIdx                        = _partyManager.GetMainPartyIdx(_partyManager.MainPartyIdx, card.idx);

			_compBase.SetCardInfo(card, charaType, mainIdx);
			// Resets the experience gauge preview to zero gain for the new base.
			_compBase.setUpdateExpGage(0, false);

			_baseCharaIdx = card.idx;
		}
		
		// Choosing a base always returns to the compose screen with no list open.
		_curPanel = PanelState.Compose;
		_type = ComposeType.Max;
		
		// チュートリアルを返す
		if (SequenceManager.IsTutorial()) {
			_composeTutorial.OnTapGUI();
		}
		
		// リストが出てるなら閉じる
		if(_panelCardList.IsPanelIn()){
			// The list is dismissed inside a fade; when its tween ends, DoneTweenCharaList sees a
			// non-list state and brings the compose panel back.
			SequenceManager.StartTransition(TransitionType.FadeWait, () => {
				_panelCardList.Dismiss();
			});
		}
	}
	
	/// <summary>
	/// 武器装備が変更され、限界突破回数が変更された場合に呼ぶ
	/// </summary>
	public void WeaponChanged() {

		// Each selected weapon-evolve resource is checked against the current base. If any is no
		// longer usable, the whole resource selection is cleared instead of removing single cards.
		if (_baseCharaIdx <= 0) {
			return;
		}

		bool resetSelect = false;

		// 素材カード
		PartyManager.MemberData[] resources = _partyManager.GetComposeResources();
		if (resources != null) {
			for (int i = 0; i < resources.Length; ++i) {
				if (resources[i]._cardInfo.type == CardType.WeaponEvolve) {
					bool b = _panelCardList.IsUsableWeaponCard(_compBase.GetCardInfo(), resources[i]._cardInfo);
					if (b == false) {
						resetSelect = true;
						break;
					}
				}
			}
		}
		else {
			// No resource array from PartyManager is treated as needing a reset, which simply
			// clears an empty list.
			resetSelect = true;
		}

		if (resetSelect) {
			// 武器ごとで持てる限界突破回数が変わってくる関係上、一旦リストをリセット
			_partyManager.ResetResourceList();
			ResetResourceList();
		}
	}

	/// <summary>
	/// 独自設定情報が変更されたので、その情報を反映させる
	/// </summary>
	public void LockChanged(CardInfo card) {

		// A change to the base card itself, or with no base chosen, leaves the selection
		// untouched.
		if (_baseCharaIdx <= 0 || _baseCharaIdx == card.idx) {
			return;
		}

		// The changed card is removed from the compose selection, and the list's counter is
		// refreshed to match.
		_partyManager.ChangeTypeCompose( card, PartyManager.ComposeType.None );
		_panelCardList.UpdateSelectedCardNum();

		// The resource row is not rebuilt here; Switch rebuilds it when the player leaves the card
		// list.
		_updateResourceList = true;

	}

	/// <summary>
	/// 合成ベースカード選択解除
	/// </summary>
	public void DeSelectBaseItem() {
		// Same clearing as SetBaseCharacter(null), minus the tutorial step.
		_partyManager.ResetResourceList();
		ResetResourceList();
		_compBase.DisableItem();
		_baseCharaIdx = -1;
		
		_curPanel = PanelState.Compose;
		_type = ComposeType.Max;
		
		// リストが出てるなら閉じる
		if(_panelCardList.IsPanelIn()){
			SequenceManager.StartTransition(TransitionType.FadeWait, () => {
				_panelCardList.Dismiss();
			});
		}
	}

	/// <summary>
	/// 売却するキャラの選択イベント
	/// </summary>
	/// <param name="item">item.</param>
	public void SelectSellingCard(CardListItem item) {
		
		// Totals are kept incrementally. For example, selecting cards worth 1,500 and 2,000 gives
		// "+3,500G", and deselecting the first returns to "+2,000G".
		_curSellingVal += item.GetSellPrice();
		_curRingEquivalence += item.GetRingEquivarence();

		_txtSellGoldVal.text = "+" + _curSellingVal.ToString("#,0") + "G";
		_txtSellRingVal.text = "+" + _curRingEquivalence.ToString("#,0") + "個";

		// The sell button is enabled as soon as the running total is positive; DeSelectSellingCard
		// disables it again at zero or below.
		if (_curSellingVal > 0) {
			_btnExecSell.isEnabled = true;
		}
	}

	/// <summary>
	/// 売却するキャラの売却取りやめイベント
	/// </summary>
	/// <param name="item">item.</param>
	public void DeSelectSellingCard(CardListItem item) {
		
		_curSellingVal -= item.GetSellPrice();
		_curRingEquivalence -= item.GetRingEquivarence();

		_txtSellGoldVal.text = "+" + _curSellingVal.ToString("#,0") + "G";
		_txtSellRingVal.text = "+" + _curRingEquivalence.ToString("#,0") + "個";
		if (_curSellingVal <= 0) {
			_btnExecSell.isEnabled = false;
		}
	}
	
	/// <summary>
	/// 素材リストでキャラが選択されたとき
	/// </summary>
	public void SelectResourceCard(long cardIdx) {
		// The index is not used; any tap on a resource slot reopens the full resource list.
		SelectResource();
	}

	/// <summary>
	/// 合成画面の表示
	/// </summary>
	public void BringComposePanel() {
		// Shows the compose root and turns the switch button into the go-to-sell button.
		_rootPanelCompose.SetActive(true);
		
		_btnSwitch.gameObject.SetActive(true);
		if( !SequenceManager.IsTutorial() ){
			_btnSwitch.isEnabled = true;
			_btnSwitch.UpdateColor(true, true);
		}
		
		_switchLabel.spriteName  = _labelSell;
		_switchLabel.MakePixelPerfect();
		
		
		// キャラ画像の更新
		_compBase.SetCardTex();
		// Icons are reapplied on every return because ResetResourceList unloads textures through
		// _texManager before rebuilding.
		if (_resouceListItems.Count > 0) {
			foreach (ItemComposeResource item in _resouceListItems) {
				item.SetCharaIcon();
			}
			// Reposition lays the items out again after their content may have changed.
			_nulResourceCard.Reposition();
		}

		// 合成情報の更新
		UpdateComposePanelState();
		_updateComposeInfo = false;
		_updateResourceList = false;
	}

	/// <summary>
	/// 合成画面を非表示にする
	/// </summary>
	public void DismissComposePanel() { 
		_rootPanelCompose.SetActive(false);
	}

	/// <summary>
	/// 売却画面の表示
	/// </summary>
	public void BringSellPanel() {
		// Entering sell mode discards the compose selection and the base, so returning to compose
		// starts with no base.
		_rootPanelSell.SetActive(true);

		// 素材リストを開放
		_partyManager.ResetComposeState();
		ResetResourceList();
		_compBase.DisableItem();
		_baseCharaIdx = -1;

		// The shared list panel is switched to the selling list for the current main party.
		_panelCardList.CreateCardList(PartyManager.ListType.Selling, _partyManager.MainPartyIdx);
		_panelCardList.BringIn();

		_nullSelNumInfo.SetActive(true);
		// Resets the count-warning animation to its first frame so it starts from rest.
		_nullSelNumInfo.SampleAnimation(_nullSelNumInfo.animation.clip, 0.0f);

		// Totals start at zero; the button stays disabled until SelectSellingCard adds a positive
		// price.
		_curSellingVal = 0;
		_curRingEquivalence = 0;
		_txtSellGoldVal.text = "+0G";
		_txtSellRingVal.text = Localization.instance.Get ("ID_UI_ZERO_PIECES");
		UpdateCurrentGoldVal();

		_btnExecSell.gameObject.SetActive(true);
		_btnExecSell.isEnabled = false;

		// The sell screen counts as a card list, so Update keeps its counter live and Switch
		// treats the next press as back.
		_curPanel = PanelState.CardList;
		_type = ComposeType.Sell;
	}
	
	/// <summary>
	/// 売却画面の非表示
	/// </summary>
	public void DismissSellPanel() { 
		
		// Clears any sale marks in PartyManager so cards picked for sale are not left marked after
		// leaving.
		_partyManager.ResetComposeState();
		_btnExecSell.gameObject.SetActive(false);
		_rootPanelSell.SetActive(false);
		_nullSelNumInfo.animation.Stop();
		_nullSelNumInfo.SampleAnimation(_nullSelNumInfo.animation.clip, 0.0f);
		_nullSelNumInfo.SetActive(false);

		// Hidden here; BringComposePanel or DoneTweenCharaList shows it again.
		_btnSwitch.gameObject.SetActive(false);
		
		_panelCardList.Dismiss();
		
		_curPanel = PanelState.Compose;
		_type = ComposeType.Max;
	}
	/// <summary>
	/// 合成で使用された静的データを削除
	/// </summary>
	public static void ClearComposeData() {

		// Static reset for the values that outlive the scene, so a later visit starts with no base
		// and no weapon flags.
		_baseCharaIdx     = -1;		
		_weaponReinforce = false;
		_weaponSmelt     = false;
	}

	/// <summary>
	/// 合成情報の表示を切り替える
	/// </summary>
	private void UpdateComposePanelState() {

		// A server setting decides whether the info sprite on the compose screen is shown.
		bool compupFlg = DataManager.gameinfo.settings.compose_up;
		_spInfo.SetActive( compupFlg );

		weaponParameter evoPara = null;		// 武器進化パラメータ
		// Starts at -1 so the first reinforcement rate found always becomes the maximum.
		float maxRate = -1.0f;				// 武器強化成功率
		float totalRate = 0.0f;
		bool multiEvo = false;				// 武器進化複数選択フラグ

		_reqGoldVal = 0;				// 消費ゴールド

		// エラー解除
		_compBase.SetMultiEvoError(false);

		// 素材のフラグ設定
		CardInfo baseCard = null;
		// The base card is looked up only when the index is greater than 0.
		if (_baseCharaIdx > 0) {
			baseCard = DataManager.user.player.GetCardInfoByIndex(_baseCharaIdx);
		}
		
		int resourceCharaNum     = 0;
		int weaponReinNum        = 0;
		bool limitBreakNotice    = false;	// リミットブレイク可能フラグ

		// Both weapon flags are recomputed from scratch on every pass over the resources.
		_weaponReinforce = false;
		_weaponSmelt     = false;

		// Walks the resource items once, counting character-type materials, reinforcement cards
		// and evolve and smelt cards, and accumulating gold and success rates.
		foreach (ItemComposeResource item in _resouceListItems) {
			
			CardInfo card = item.GetCardInfo();

			if (card != null) {
				
				// キャラ
				if (card.type == CardType.Character) {
					
					// 素材選択中なら、同キャラカードのリミットブレイク数を参照する
					charaParameter baseChara = DataManager.chara.get(baseCard.ID);
					// A same-ID character material shows the limit-break notice when the
					// character's limit_break cap is above the base's current limit_break.
					if (baseCard.ID == card.ID && baseChara.limit_break > 0)
					{
						if (baseChara.limit_break > baseCard.limit_break) {
							limitBreakNotice = true;
						}
					}
					
					resourceCharaNum++;
				// 武器進化
				} else if(card.type == CardType.WeaponEvolve) {

					// 選択してきた武器カードがなければ記憶
					if( evoPara == null )
					{	
						// Only the first evolve card's destination weapon is kept. Later evolve
						// cards set multiEvo, but each one still adds gold priced from that first
						// destination.
						weaponEvolve evol = DataManager.weapon.getEvolve(card.ID);
						evoPara = DataManager.weapon.get(evol.evol_dst);
					}
					else
					{
						// 複数選択フラグオン
						multiEvo = true;
					}

					// Evolve gold is base rarity × (destination rank − 1) × 5000, so a rarity 4
					// base evolving to a rank 3 weapon costs 4 × 2 × 5000 = 40,000 per evolve
					// card.
					_reqGoldVal += GetWeaponEvoReqGold(baseCard.rarity, evoPara);
				// 武器強化
				} else if(card.type == CardType.WeaponReinforce) {
					weaponReinforce reinParam = DataManager.weapon.getReinforce(card.ID);
					if (reinParam != null) {
						
						weaponParameter currentWeapon = DataManager.weapon.get(baseCard.weaponid);
						// 達成率加算
						float success = reinParam.success_rate;
						// 属性一致かどうか
						if( reinParam.type != WeaponKind.ALL && reinParam.type != currentWeapon.type  ){
							// A reinforcement card whose kind is neither ALL nor the current
							// weapon's kind counts at half rate; for example, 30 becomes 15.
							success = success / 2;
						}
						// totalRate sums every card's rate, and maxRate tracks the single highest;
						// both go into GetWeaponSuccessRate later.
						totalRate += success;
						if (maxRate < success) {
							maxRate = success;
						}
						
						_weaponReinforce = true;
						weaponReinNum++;
					}
					
				// リミットブレイク
				} else if (card.type == CardType.CharaLimitBreak) {
					charaParameter chara_para = DataManager.chara.get(baseCard.ID);
					
					if (chara_para.limit_break > 0) {
						if ( chara_para.limit_break > baseCard.limit_break ) {
							limitBreakNotice = true;
						}
					}
					resourceCharaNum++;
					
				} else if(card.type == CardType.WeaponSmelt ) {
					weaponSmelt winfo = DataManager.weapon.getSmelt(card.ID);
					if( winfo != null ){
						_weaponSmelt = true;							
						// Smelt gold is base rarity × smelt rarity × 5000, for example 3 × 2 ×
						// 5000 = 30,000.
						_reqGoldVal += baseCard.rarity * winfo.rarity * 5000;	
					}
				} else {
					// Any other card type is priced as a character material.
					resourceCharaNum++;
				}
			}
		}
		
		// Reinforcement and character-type cards count one each, while any number of evolve cards
		// and any number of smelt cards each add only one.
		int resourceNum = weaponReinNum + resourceCharaNum;
		
		if (evoPara != null) {
			resourceNum++;
		}
		if( _weaponSmelt ){
			resourceNum++;
		}

		// 消費金額計算
		if( baseCard != null )
		{
			// Reinforcement gold is added once for all reinforcement cards together. Character
			// materials cost base level × 100 each; for example, a level 30 base with 4 materials
			// costs 12,000.
			_reqGoldVal += GetWeaponReinReqGold( baseCard , weaponReinNum , evoPara );
			
			_reqGoldVal += ( baseCard.lv * 100 * resourceCharaNum );
		}
		
		// ゴールド判定
		_txtReqGoldVal.text = _reqGoldVal.ToString("#,0") + "G";
		UpdateCurrentGoldVal();

		// 経験値の取得量更新
		_compBase.setUpdateExpGage(0, false);
		
		// 合成ボタンの設定
		bool enabled = false;
		// The player's gold is not compared here; Execute reports a shortfall in its dialog, and
		// SetComposeButtonState also checks it.
		if (_reqGoldVal > 0 && _baseCharaIdx >= 0) {
			enabled = !(_curPanel == PanelState.SendRequest);
		}
		if (enabled) {
			_btnExecCompose.isEnabled = true;
			_tween.enabled = true;
			
		} else {
			_btnExecCompose.isEnabled = false;
			_tween.enabled = false;
			// When the tween is stopped, scale is reset so the button is not left mid-pulse.
			_tween.transform.localScale = Vector3.one;
		}

		// 素材選択の設定
		if (resourceNum == 0) {
			if (baseCard != null) {
				if (_btnSelResouce.gameObject.activeSelf) {
					_btnSelResouce.isEnabled = true;
					_txtSelectResource.text = Localization.instance.Get ("ID_UI_CHOOSE_MATERIAL");
				}
			}
			else {
				if (_btnSelResouce.gameObject.activeSelf) {
					_btnSelResouce.isEnabled = false;
					_txtSelectResource.text = Localization.instance.Get ("ID_MSG_PLZ_SELECT_BASE");
				}
			}

			// 修練ランクアップの「!」を消す
			_compBase.SetLimitBreakNotice(false);
			_compBase.SetWeaponUpNotice(null, false, false, 0.0f);
			
		} else {
				
			if (baseCard != null) {
				_txtSelectResource.text = string.Empty;

				_compBase.SetLimitBreakNotice( limitBreakNotice );
				
				float weaponSuccessRate = 0.0f;
				if( _weaponReinforce )
				{
					// maxRate is removed from totalRate here and added back in
					// GetWeaponSuccessRate, so the result is the plain sum. For example, rates 30
					// and 15 give maxRate 30 and a remainder of 15, and 30 + 15 = 45 before the
					// correction.
					totalRate       -= maxRate;
					weaponSuccessRate = GetWeaponSuccessRate(maxRate, totalRate, baseCard, evoPara);
				}
				
				// With several evolve cards, no destination is shown and the multi-evolve error is
				// raised on the base display.
				if( multiEvo )
				{
					_compBase.SetWeaponUpNotice(null, _weaponReinforce, _weaponSmelt, weaponSuccessRate);
					_compBase.SetMultiEvoError(true);
				}
				else
				{
					_compBase.SetWeaponUpNotice(evoPara, _weaponReinforce, _weaponSmelt, weaponSuccessRate);
				}
				
			}
			else {
				// 修練ランクアップの「!」を消す
				_compBase.SetLimitBreakNotice(false);	
				_compBase.SetWeaponUpNotice(null, false, false, 0.0f);
			}


		}
		
		// 素材カード数表示の更新
		_nullSelNumInfo.animation.Stop();
		_nullSelNumInfo.SampleAnimation(_nullSelNumInfo.animation.clip, 0.0f);
		_nullSelNumInfo.SetActive(false);
		_btnDecideResource.gameObject.SetActive(false);
		_panelCardList.SetCardNumInfo();
		
		// The recompute also resets the screen state to the compose screen with no list.
		_curPanel = PanelState.Compose;
		_type = ComposeType.Max;
	}
	
	/// <summary>
	/// 武器進化の必要ゴールド取得
	/// </summary>
	/// <returns>必要ゴールド.</returns>
	/// <param name="evoPara">武器進化先パラメータ.</param>
	private int GetWeaponEvoReqGold(int baseRarity, weaponParameter evoPara) {
		// For example, rarity 5 and destination rank 4 give 5 × 3 × 5000 = 75,000.
		int reinGold = baseRarity * (evoPara.rank - 1) * 5000;
		return reinGold;
	}

	/// <summary>
	/// 武器強化の必要ゴールド取得
	/// </summary>
	/// <returns>The weapon rein req gold.</returns>
	/// <param name="baseCard">Base card.</param>
	/// <param name="reinNum">Resource num.</param>
	/// <param name="evoPara">Evo para.</param>
	private int GetWeaponReinReqGold(CardInfo baseCard, int reinNum, weaponParameter evoPara) {

		int reinVal = 0;
		if( evoPara != null )
		{	
			// When evolving, each current weapon stat is capped at the destination's maximum
			// before pricing, so stats above the new cap are not charged.
			reinVal += Mathf.Clamp( baseCard.weaponAttack , 0 , evoPara.attackMax );
			reinVal += Mathf.Clamp( baseCard.weaponCritical , 0 , evoPara.criticalMax );
			reinVal += Mathf.Clamp( baseCard.weaponGuard , 0 , evoPara.guardMax );
		}
		else
		{
			reinVal = baseCard.weaponAttack + baseCard.weaponCritical + baseCard.weaponGuard;
		}

		// Cost is rarity × (stat sum × 50 + 100) × card count. For example, rarity 4, stat sum 12
		// and 2 cards give 4 × 700 × 2 = 5,600.
		int reinGold = baseCard.rarity * (reinVal * 50 + 100) * reinNum;
		
		return reinGold;
	}

	/// <summary>
	/// 属性相性を含めた武器強化成功率の取得
	/// </summary>
	/// <returns>The weapon success rate.</returns>
	/// <param name="maxRate">Max rate.</param>
	/// <param name="totalRate">Total rate.</param>
	/// <param name="baseCard">Base card.</param>
	/// <param name="evoPara">Evo para.</param>
	private float GetWeaponSuccessRate(float maxRate, float totalRate, CardInfo baseCard, weaponParameter evoPara) {

		// The stat sum uses the same clamping as GetWeaponReinReqGold, so cost and rate are judged
		// on the same stat total.
		int reinVal = 0;
		
		if( evoPara != null )
		{	
			reinVal += Mathf.Clamp( baseCard.weaponAttack , 0 , evoPara.attackMax );
			reinVal += Mathf.Clamp( baseCard.weaponCritical , 0 , evoPara.criticalMax );
			reinVal += Mathf.Clamp( baseCard.weaponGuard , 0 , evoPara.guardMax );
		}
		else
		{
			reinVal = baseCard.weaponAttack + baseCard.weaponCritical + baseCard.weaponGuard;
		}
		
		
		float slipCorrection = 0;

		// Higher existing stats lower the rate in bands: under 10 keeps it whole, and 50 or more
		// keeps a tenth. For example, a stat sum of 25 gives 0.6, so a summed rate of 45 shows as
		// 27.
		if (reinVal < 10) {
			slipCorrection = 1.0f;
		} else if (reinVal < 20) {
			slipCorrection = 0.8f;
		} else if (reinVal < 30) {
			slipCorrection = 0.6f;
		} else if (reinVal < 40) {
			slipCorrection = 0.3f;
		} else if (reinVal < 50) {
			slipCorrection = 0.2f;
		} else {
			slipCorrection = 0.1f;
		}
		
		// maxRate + totalRate restores the sum of all card rates because the caller subtracted
		// maxRate from totalRate.
		return (maxRate + totalRate) * slipCorrection;
	}
	
	/// <summary>
	/// キャラ選択時
	/// </summary>
	private void OnCardTap() {
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		// リストの作成
		PartyManager.ListType lastType = _panelCardList.GetCurrentListType();
		// Opens the shared list as the base-card list for the current main party.
		_panelCardList.CreateCardList(PartyManager.ListType.Compose_Base, _partyManager.MainPartyIdx);
		_type = ComposeType.Base;
		
		// チュートリアルを返す
		if (SequenceManager.IsTutorial()) {
			_composeTutorial.OnTapGUI();
		}

		// Both the base and resource list openings finish through BringCardListIn.
		BringCardListIn();
	}

	/// <summary>
	/// 素材選択
	/// </summary>
	private void SelectResource() {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		PartyManager.ListType lastType = _panelCardList.GetCurrentListType();
		// Same flow as OnCardTap but for resources; ResetResourceList later turns the marks made
		// here into resource items.
		_panelCardList.CreateCardList(PartyManager.ListType.Compose_Resource, _partyManager.MainPartyIdx);
		_type = ComposeType.Resource;
		
		// チュートリアルを返す
		if (SequenceManager.IsTutorial()) {
			_composeTutorial.OnTapGUI();
		}

		BringCardListIn();
	}

	/// <summary>
	/// カードリストの表示
	/// </summary>
	private void BringCardListIn() {
		
		// The state is set before the fade so Update and DoneTweenCharaList already see the list
		// as open.
		_curPanel = PanelState.CardList;
		_btnSwitch.gameObject.SetActive(false);
		
		SequenceManager.StartTransition(TransitionType.Fade, () => {
			// 素材リストの場合は決定フィールドを出す
			if (_type == ComposeType.Resource) {
				_btnDecideResource.gameObject.SetActive(true);
			}
			
			if (_type == ComposeType.Resource || _type == ComposeType.Sell) {
				_nullSelNumInfo.SetActive(true);
				_nullSelNumInfo.SampleAnimation(_nullSelNumInfo.animation.clip, 0.0f);
			}
			
			// The compose panel is hidden only once the screen has faded.
			DismissComposePanel();
			_panelCardList.BringIn();
		});
	}
	
	/// <summary>
	/// 合成リストの消去と合成情報の更新
	/// </summary>
	private void RemoveAll() {
		// PartyManager's marks are cleared first so that ResetResourceList then finds no resources
		// and destroys every item.
		_partyManager.ResetResourceList();
		ResetResourceList();
		// The summary is refreshed on the next Update instead of immediately.
		_updateComposeInfo = true;
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
	}
	
	/// <summary>
	/// 合成実行
	/// </summary>
	private void Execute() {
		
		// Nothing happens without at least one resource item and a base.
		int resourceNum = _resouceListItems.Count;
		if (resourceNum == 0 || _baseCharaIdx < 0) {
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		// Buttons are locked until the dialog or the request finishes; every exit path calls
		// DisableAllButtons(false) or changes sequence.
		DisableAllButtons(true);
		
		// 実行するベースのレベルが最大かどうか取得する（canSynthの引数）
		CardInfo selectCardInfo = _compBase.GetCardInfo();
		charaParameter chara_para = DataManager.chara.get(selectCardInfo.ID);

		//EXP UP期間の終了チェック
		bool showExpUpEndWarning = false;
		int expUpId = 0;
		// An EXP-up base whose info is missing, not yet started, or already ended by server time
		// triggers the warning and loses its icon. A zero start or end is treated as no bound.
		if( _compBase.IsExpUpChara() )
		{
			CharaExpUpInfo expInfo = _compBase.GetExpUpInfo();
			if( expInfo != null )
			{
				expUpId = expInfo.id;
			}
			if( expInfo == null || (expInfo.start > 0 && expInfo.start > DataManager.getServerTime()) || (expInfo.end > 0 && expInfo.end < DataManager.getServerTime()) )
			{
				showExpUpEndWarning = true;
				_compBase.SetExpUpIcon(false);
			}
		}

		bool showLvMaxWarning = false;
		// Composing with an ordinary material is normally allowed only when the base is at its
		// current maximum level.
		bool canSynth = (selectCardInfo.lv == selectCardInfo.maxlv_now);
		
		// リミットブレイクできる余地が残っている場合はlvが最大でなくても合成できる
		int max_limit_num =  chara_para.limit_break - selectCardInfo.limit_break;
		//素材全部のリミットブレイク合計値
		int limit_Break_Total = 0;
		//素材全部のリミットブレイク素材の枚数
		int limit_break_materials_num = 0;

		bool showLimitMaxWarning = false;
	
		bool hasRareResource = false;
		bool hasWeaponResource = false;
		
		
		int weaponEvoNum = 0;
		int weaponReinNum = 0;
		int weaponSmeltNum = 0;
		bool weaponReinMax = false;
	
		bool evolversion = false;
		weaponParameter befPara_evo = null;
		weaponParameter nextPara_evo = null;
		weaponEvolve evol = null;
		
		long[] resourcesIdx  = new long[resourceNum];
		SeqComposeResult._resourceCharaNum = resourceNum;
		
		int i = 0;
		foreach (ItemComposeResource item in _resouceListItems) {
			
			// 武器？
			if (item.GetCardType() == CardType.WeaponEvolve || item.GetCardType() == CardType.WeaponReinforce || item.GetCardType() == CardType.WeaponSmelt) {
					
				hasWeaponResource = true;
					
				if (item.GetCardType() == CardType.WeaponEvolve) {
					weaponEvoNum++;
					
					// もし武器が進化できるのなら記憶しておく
					if(nextPara_evo == null)
					{
						

						evol = DataManager.weapon.getEvolve(item.GetCardID());
						nextPara_evo = DataManager.weapon.get( evol.evol_dst );
					
						befPara_evo = DataManager.weapon.get(selectCardInfo.weaponid);
						
						// 進化にて弱化
						if( befPara_evo.rank > nextPara_evo.rank )
						{
							evolversion = true;
						}
					}
						
				} else if (item.GetCardType() == CardType.WeaponReinforce) {


					weaponReinNum++;

						
				} else if(item.GetCardType() == CardType.WeaponSmelt) {
					weaponSmeltNum++;
				} 
			} else if (item.GetCardType() == CardType.CharaLimitBreak) {
				//リミット素材が含まれている場合は、限界突破数以内に収まるか確認する
				if( max_limit_num > 0 ){
					canSynth = false;
					showLvMaxWarning = false;
				}
				limit_break_materials_num++;
					
			} else {
				
				// ベースと同キャラのリミットブレイク数を確認する
				if (canSynth)
				{
					showLvMaxWarning = true;
				}
				
				// 素材カードのIDがベースと一緒でかつ、リミットブレイクできる余地が残っていれば、素材にしていてもリミットブレイクできる可能性があるので、ダイアログ表示条件
				CardInfo cardInfo = item.GetCardInfo();
				if ( cardInfo.ID == selectCardInfo.ID ) {
					
					if (max_limit_num > 0){
						canSynth = false; 
						showLvMaxWarning = false; 
					}
					
					// Same-ID materials count toward the limit-break total checked against
					// max_limit_num.
					limit_Break_Total++;
				}
			}
						
			
			// 素材カードのインデックスを記憶
			resourcesIdx[i] = item.GetCardInfo().idx;
			
			//図鑑のゲームオーバー数加算用レアリティ記憶
			int currentRarity = item.GetRarity();
			// The static result array is filled in the same order as resourcesIdx. Any rarity
			// above 2 marks the selection as containing a rare card for the dialog.
			SeqComposeResult._resourceCharaRarity[i] = currentRarity; 

			if(currentRarity >2){
				hasRareResource = true;
			}
			++i;
		}
		
		//武器強化のカンスト状態
		if (weaponReinNum > 0) { 


			// The reinforcement-max check uses the evolve destination's caps when evolving, and
			// the current weapon's caps otherwise.
			if( nextPara_evo == null || weaponEvoNum == 0 ){

				nextPara_evo = DataManager.weapon.get(selectCardInfo.weaponid);
			}
			
			// Reinforcement is refused only when all three stats are already at their caps.
			if( selectCardInfo.weaponAttack >= nextPara_evo.attackMax &&
			    selectCardInfo.weaponGuard >= nextPara_evo.guardMax &&
				selectCardInfo.weaponCritical >= nextPara_evo.criticalMax ){
				
				weaponReinMax = true;
			}
		}
		
		
		
		string strDialog = string.Empty;
		// Blocking warnings below turn this off so the dialog offers only OK.
		bool cancelFlg = true;

		string okTxt = Localization.instance.Get ("ID_UI_YES");
		PanelCommonDialog.TitleType titleType = PanelCommonDialog.TitleType.Texture;
		string titleTexName = "com_gui_Caption_Caution";
		
		// The checks run in this order and only the first match sets the message, so an expired
		// EXP-up warning hides every other problem.
		if (showExpUpEndWarning) {

			strDialog = "此角色的经验值UP期间\n已经结束。";
			okTxt = "OK";
			cancelFlg = false;

		} else if (limit_break_materials_num > 0 && limit_break_materials_num + limit_Break_Total > max_limit_num) {

			strDialog = Localization.instance.Get ("ID_MSG_REBIRTH_NUM_MAXIMUM_NOT_SYNTH");

			// Extra guidance is appended only when materials other than limit-break cards are also
			// selected.
			if (_resouceListItems.Count - limit_break_materials_num > 0) {
			strDialog += Localization.instance.Get ("ID_MSG_SYNTH_REBORN_ARCANA");
				strDialog += NGUIFontColorTag.red + "要进行合成的时候\n";
				strDialog += "必须从素材中移除界限突破卡片。" + "[-]";
			}

			okTxt = Localization.instance.Get ("ID_UI_OK");
			cancelFlg = false;
			showLimitMaxWarning = true;
		} else if (showLvMaxWarning ) {
			strDialog = Localization.instance.Get ("ID_MSG_SYNTH_NOT_MAX_LEVEL");

			if (hasWeaponResource) {
			strDialog += Localization.instance.Get ("ID_MSG_GET_RID_ARCANA_MATERIAL");
			}

			okTxt = Localization.instance.Get ("ID_UI_OK");
			cancelFlg = false;
		} else if ( _reqGoldVal > _curGoldVal ) {

			// This shortfall message is shown here even though the compose button may have been
			// enabled by UpdateComposePanelState.
			strDialog = NGUIFontColorTag.red + "金币不足，无法合成。" + "[-]\n\n";
			strDialog += "挑战任务来获得金币吧。\n";
			okTxt = "OK";
			cancelFlg = false;
			
		} else if ( weaponEvoNum > 1 ) {
			strDialog = Localization.instance.Get ("ID_MSG_PLZ_SELECT_ONE_WEAPON_EVOL");
			okTxt = Localization.instance.Get ("ID_UI_OK");
			cancelFlg = false;

		} else if ( weaponReinMax ) {
			strDialog = Localization.instance.Get ("ID_MSG_WEAPON_PARAM_NOT_ENHAN");
			okTxt = Localization.instance.Get ("ID_UI_OK");
			cancelFlg = false;
			
		} else if ( weaponSmeltNum > 1 ) {
			strDialog = Localization.instance.Get ("ID_MSG_SELECT_MULTI_WEAPON_SMELT_ARCANA");
			okTxt = Localization.instance.Get ("ID_UI_OK");
			cancelFlg = false;
			titleType = PanelCommonDialog.TitleType.Texture;
			titleTexName = "com_gui_Caption_Caution";
		}else if ( weaponEvoNum > 0 ) {
			
			strDialog = string.Empty;
			
			// 進化にて弱化
			if( evolversion )
			{
				strDialog += NGUIFontColorTag.red + "进化后的武器将低于现在的等级！[-]\n";
			}

			// currentWeapon is zero-based, so the displayed slot number adds one.
			int befIndex = selectCardInfo.currentWeapon + 1;
			// The weapon rank indexes CharaInfo's colour and rank-name arrays.
			strDialog += "第" + befIndex + "武器：" + befPara_evo.name + CharaInfo._rankColor[befPara_evo.rank] + "（" + CharaInfo._weaponRankName[befPara_evo.rank] + "）[-]\n";
			strDialog += "↓↓↓\n";
			strDialog += "第" + befIndex + "武器：" + nextPara_evo.name + CharaInfo._rankColor[nextPara_evo.rank] + "（" + CharaInfo._weaponRankName[nextPara_evo.rank] + "）[-]\n\n";

			strDialog += "消费金币：" + NGUIFontColorTag.red + _reqGoldVal.ToString("#,0") + "G[-]\n";
			strDialog += "要进行武器进化吗？";
			
		} else {
			strDialog = StrFormat.Replace (Localization.instance.Get("ID_DESC_SYNTHESIS_CONSUM_GOLD"), new string[] {_reqGoldVal.ToString ("#,0")});
			
			if (hasRareResource) {
				strDialog += Localization.instance.Get ("ID_MSG_RARE_ARCANA_INCLUDE_MAT");
			} 
			else {
				titleType = PanelCommonDialog.TitleType.None;
				titleTexName = string.Empty;
			}
			
			strDialog += Localization.instance.Get ("ID_MSG_EXECUTE");
		}
			
		// In the tutorial the dialog has no cancel button, so the flow can only go forward.
		if (SequenceManager.IsTutorial()) {
			_composeTutorial.OnTapGUI();
			cancelFlg = false;
		}
		// ダイアログの表示
		_curPanel = PanelState.SendRequest;
		GameObject dialogPrefab = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		dialogPrefab.name = "Panel_Common";
		PanelCommonDialog dialog = dialogPrefab.GetComponent<PanelCommonDialog>();
		dialog.SetCommonDialog(
			(bool ret) => {
				
				// thisが破棄されていたらreturn
				DebugUtils.Assert(this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
                // Unity's overloaded equality reports a destroyed component as null, so the
                // callback stops if the scene was torn down while the dialog was open.
                if( this == null )
                {
    				return;
                }
				
				dialog.Dismiss(true);
				dialog = null;
				
				if (ret) {
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					// 以下のケースの場合は実行しない
					if (showLimitMaxWarning || showLvMaxWarning || _reqGoldVal > _curGoldVal || weaponEvoNum > 1 || weaponReinMax || weaponSmeltNum > 1 || showExpUpEndWarning){
						_curPanel = PanelState.Compose;
						DisableAllButtons(false);
					} else {
						ExecCompose(resourcesIdx, expUpId);
					}
				}
				else {
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					_curPanel = PanelState.Compose;
					DisableAllButtons(false);
				}
			}, titleType, titleTexName, strDialog, true, cancelFlg);
		// Warning dialogs relabel OK, and only confirmations get a No button.
		dialog.SetOKButtonTxt(okTxt);
		if (cancelFlg) {
			dialog.SetCancelButtonTxt(Localization.instance.Get ("ID_UI_NO"));
		}
		
	}
	
	/// <summary>
	/// 合成リクエスト発行
	/// </summary>
	/// <param name="materials">素材カードのid配列</param>
	private void ExecCompose(long[] materials, int expup_id) {
		
		// チュートリアルを返す
		if (SequenceManager.IsTutorial()) {
			_composeTutorial.OnTapGUI();
		}

		// The progress icon stays up until the server replies.
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.execCompose((DP_RESULT result) => {
			
			SequenceManager.ShowProgressIcon(false);
			
			if (result == DP_RESULT.SUCCESS) {
				
				// 素材カードの削除
				_partyManager.RemoveComposedCards(PartyManager.ComposeType.Resource);
				// パーティ編成に変更があったか
				if (_partyManager.IsPartyMemberChanged()) {
					// The party change is only recorded here; ExitSeqCompose saves it to the
					// server before leaving.
					_isPartyMemberChanged = true;
					_partyManager.ClearChangedFlgParty();
				}
				// Music fades out for the result sequence.
				ExitSeqCompose("ComposeResult", TransitionType.FadeWait, true);
			} else {
				//チュートリアルの場合はタイトルに戻る
				if( SequenceManager.IsTutorial() ){
					// A failure during the tutorial throws an exception with the message
					// ReturnToTitle instead of showing an error window.
					throw new Exception("ReturnToTitle");
				}
				SequenceManager.SetErrorWindow((bool res) => {
					
					// thisが破棄されていたらreturn
					DebugUtils.Assert(this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
                    if( this == null )
                    {
    					return;
                    }
				
					// Closing the error window returns to the compose screen with buttons
					// re-enabled.
					_curPanel = PanelState.Compose;
					DisableAllButtons(false);
				},
				Localization.instance.Get ("ID_MSG_ERR_NOT_SYNTHESIS") + StrFormat.Replace (Localization.instance.Get ("ID_MSG_NETWORK_ERROR_DESC3"), new string[] { ((int)result).ToString() }), Localization.instance.Get ("ID_UI_OK"), null);
				
				// Error is set right away, and the window's callback later replaces it with
				// Compose.
				_curPanel = PanelState.Error;
			}
		}, _baseCharaIdx, materials, expup_id);
	}
	
	/// <summary>
	/// 売却実行
	/// </summary>
	private void Sell() {
		
		PartyManager.MemberData[] soldCards = _partyManager.GetSellingCards();
		// Nothing happens when no card is marked for sale.
		if (soldCards == null || soldCards.Length == 0) {
			return;
		}
		
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		DisableAllButtons(true);
		
		bool hasRareResource = false;
		long[] soldList = new long[soldCards.Length];
		for (int i=0; i<soldList.Length; ++i) {
			soldList[i] = soldCards[i]._cardInfo.idx;
			// As in Execute, a rarity above 2 adds the caution title and a rare-card line.
			if (soldCards[i].GetRarity() > 2) {
				hasRareResource = true;
			}
		}
		
		// ダイアログの表示
		string strDialog = string.Empty;
		strDialog += StrFormat.Replace (Localization.instance.Get ("ID_DESC_PROC_SALES"), new string[] { _curSellingVal.ToString ("#,0") });
		// The ring line is added only when the selection yields at least one.
		if (_curRingEquivalence > 0) {
		strDialog += StrFormat.Replace (Localization.instance.Get("ID_DESC_ACQ_FORTUNE_RING"), new string[] { _curRingEquivalence.ToString("#,0") });
		}
		strDialog += "\n";
		PanelCommonDialog.TitleType titleType = PanelCommonDialog.TitleType.None;
		string titleTexName = string.Empty;
		if (hasRareResource) {
			strDialog += Localization.instance.Get ("ID_MSG_RARE_ARCANA_CONTAINS");
			titleType = PanelCommonDialog.TitleType.Texture; 
			titleTexName = "com_gui_Caption_Caution";
		}
		strDialog += Localization.instance.Get ("ID_MSG_EXECUTE");
		
		// ダイアログの表示
		GameObject dialogPrefab = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		PanelCommonDialog dialog = dialogPrefab.GetComponent<PanelCommonDialog>();
		dialog.SetCommonDialog(
			(bool ret) => {

				// thisが破棄されていたらreturn
				DebugUtils.Assert(this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
				if( this == null )
				{
					return;
				}
				
				dialog.Dismiss(true);
				dialog = null;
				
				if (ret) {
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					ExecSell(soldList);
				} else {
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					// Cancelling returns to the sell list without touching the selection.
					_curPanel = PanelState.CardList;
					DisableAllButtons(false);
				}
			}, titleType, titleTexName, strDialog, true, true);
		
		dialog.SetOKButtonTxt(Localization.instance.Get ("ID_UI_YES"));
		dialog.SetCancelButtonTxt(Localization.instance.Get ("ID_UI_NO"));
	}
	
	/// <summary>
	/// 売却リクエスト発行
	/// </summary>
	/// <param name="soldList">売却カードのid配列</param>
	private void ExecSell(long[] soldList) {
		
		SequenceManager.ShowProgressIcon(true);
		// SendRequest covers the time the sale request is in flight.
		_curPanel = PanelState.SendRequest;
		DataManager.accessor.sellCard((DP_RESULT result) => {

			SequenceManager.ShowProgressIcon(false);

			// thisが破棄されていたらreturn
			DebugUtils.Assert(this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
            if( this == null )
            {
    			return;
            }
			
			if (result == DP_RESULT.SUCCESS) {
				
				_curSellingVal = 0;
				// The ring count is copied before the reset so the follow-up dialog can show it.
				int addyubiwa = _curRingEquivalence;
				_curRingEquivalence = 0;

				_txtSellGoldVal.text = "+0G";
				_txtSellRingVal.text = "+0個";
				// Gold is reread from player data so the labels show the balance after the sale.
				UpdateCurrentGoldVal();
				// Sold cards are removed locally, and the list is rebuilt without them.
				_partyManager.RemoveComposedCards(PartyManager.ComposeType.Sell);
				
				// パーティ編成に変更があったか
				if (_partyManager.IsPartyMemberChanged()) {
					_isPartyMemberChanged = true;
					_partyManager.ClearChangedFlgParty();
				}

				// 売却リストの更新
				_panelCardList.CreateCardList(PartyManager.ListType.Selling, _partyManager.MainPartyIdx);
				_panelCardList.SetCardTex();
				_panelCardList.SetCardNumInfo();

				// 禁域輪ゲット報告のダイアログ表示

				if (addyubiwa > 0) {
					GameObject dialogPrefab = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
					PanelCommonDialog dialog = dialogPrefab.GetComponent<PanelCommonDialog>();
					dialog.SetCommonDialog(
						(bool ret) => {
								
						// thisが破棄されていたらreturn
						DebugUtils.Assert(this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
						if( this == null )
						{
							return;
						}
						
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						dialog.Dismiss(true);
						dialog = null;
						
						DisableAllButtons(false);
						_curPanel = PanelState.CardList;
					}, PanelCommonDialog.TitleType.SimpleTexture, "2D/Texture/Common/banner_GetFortuneRing", StrFormat.Replace (Localization.instance.Get ("ID_MSG_GET_FORTURNRING"), new string[] { addyubiwa.ToString("#,0") }), true, false);

			} else {
				DisableAllButtons(false);
				_curPanel = PanelState.CardList;
			}
			
		} else {
			
			// ネットワークエラー
				if ((int)result < 0) {
					
					throw (new Exception("ReturnToTitle"));
				}
				
				SequenceManager.SetErrorWindow((bool res) => {
					
					// thisが破棄されていたらreturn
					DebugUtils.Assert(this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
					if( this == null )
					{
						return;
					}
					
					DisableAllButtons(false);
					_curPanel = PanelState.CardList;
				},
				Localization.instance.Get ("ID_MSG_ERR_CANNOT_SALE"), Localization.instance.Get ("ID_UI_OK"), null);
				
				// Error is set right away, and the window's callback later sets the state back to
				// CardList.
				_curPanel = PanelState.Error;
		}
			
		}, soldList);
	}
	
	/// <summary>
	/// ボタンの状態を切り替える
	/// </summary>
	/// <param name="disable">If set to <c>true</c> disable.</param>
	private void DisableAllButtons(bool disable) {

		// Outside the tutorial the switch and map buttons follow the flag; in the tutorial they
		// keep the locked state set in Start.
		if( !SequenceManager.IsTutorial() ){
			_btnSwitch.isEnabled = !disable;
			_btnMap.isEnabled = !disable;
		}
		
		if (disable) {
			_btnExecCompose.isEnabled = false;
			_tween.enabled = false;
			_tween.transform.localScale = Vector3.one;
			_btnExecSell.isEnabled = false;
		} else {
			// Re-enabling recomputes each button from the current state instead of turning
			// everything on.
			SetComposeButtonState();
			SetSellButtonState();
		}
	}
	
	/// <summary>
	/// 合成ボタンの状態を切り替える
	/// </summary>
	private void SetComposeButtonState() {
		
		bool enabled = false;
		// Unlike UpdateComposePanelState, this also requires enough gold. For example, 40,000
		// needed with 39,999 held leaves the button off.
		if (_reqGoldVal > 0 && _curGoldVal >= _reqGoldVal && _baseCharaIdx >= 0) {
			enabled = !(_curPanel == PanelState.SendRequest);
		}
		if (enabled) {
			_btnExecCompose.isEnabled = true;
			_tween.enabled = true;
		} else {
			_btnExecCompose.isEnabled = false;
			_tween.enabled = false;
			_tween.transform.localScale = Vector3.one;
		}
	}
	
	/// <summary>
	/// 売却ボタンの状態を切り替える
	/// </summary>
	private void SetSellButtonState() {
		
		// The sell button follows the list's selection count, not the running price total.
		int selNum = _panelCardList.GetSelectedCardNum();
		if (selNum > 0) {
			_btnExecSell.isEnabled = true;
		} else {
			_btnExecSell.isEnabled = false;
		}
	}
	
	/// <summary>
	/// 現在のゴールド量を更新
	/// </summary>
	private void UpdateCurrentGoldVal() {
		_curGoldVal = DataManager.user.player.money;
		// The compose balance turns red when it is below the required gold, for example 20,000
		// held against 40,000 needed.
		if (_curGoldVal < _reqGoldVal) {
			_txtCurGoldVal.text = NGUIFontColorTag.red + _curGoldVal.ToString("#,0") + "G[-]";
		} else {
			_txtCurGoldVal.text = _curGoldVal.ToString("#,0") + "G";
		}
		// The sell-screen balance is never coloured.
		_txtCurGoldVal_Sell.text = _curGoldVal.ToString("#,0") + "G";

		int ubiwa = DataManager.user.player.item[13];
		_txtCurRingVal.text = ubiwa.ToString("#,0") + "個";

	}

	/// <summary>
	/// 指定したカードの詳細画面を表示
	/// </summary>
	/// <param name="card">card.</param>
	public void ShowCardInfo(CardInfo card)
	{
		ShowCardInfo(card, CharaInfo.SideMenuType.Compose);
	}
	
	/// <summary>
	/// 指定したカードの詳細画面を表示
	/// </summary>
	/// <param name="card">card.</param>
	/// <param name="type">type.</param>
	public void ShowCardInfo(CardInfo card, CharaInfo.SideMenuType type)
	{

		// カード詳細情報作成
		if (_charaInfo == null) {
			// The detail view is created on first use and then reused; OnDestroy releases it.
			GameObject charaInfo = NGUITools.AddChild(_nullCharaInfo, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject);
			charaInfo.name = "UI_Root_CharaInfo";
			CharaInfo[] infos = charaInfo.GetComponentsInChildren<CharaInfo>(true);
			if (infos != null && infos.Length > 0) {
				_charaInfo = infos[0];
				_charaInfo.Initialize(_camera, gameObject, type);
	
			} else {
				// If the prefab has no CharaInfo component, nothing is shown and the state is left
				// unchanged.
				_charaInfo = null;
				return;
			}
		}

		// 詳細を表示しそれまでの表示パネルを消す
		if (_type == ComposeType.Max) {		// 合成画面
			DismissComposePanel();
		} else if (_type == ComposeType.Sell) {
			_rootPanelSell.SetActive(false);
		} else {		// カードリスト
			_nullCardList.SetActive(false);
		}
		
		_charaInfo.Show(card, type);
		// CardInfo is the only state in which OnClickExit acts.
		_curPanel = PanelState.CardInfo;
	}
	
	/// <summary>
	/// 合成画面 ⇔ 売却画面の切り替え
	/// </summary>
	private void Switch() {
		
		// The label sprite tells direction: the back label plays the cancel sound, and the sell
		// label plays the touch sound.
		if (_switchLabel.spriteName == _labelBack) {
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		}
		else {
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}
		
		// The switch button is hidden during the switch to prevent a second press mid-transition.
		_btnSwitch.gameObject.SetActive(false);
		
		switch (_curPanel) {
		case PanelState.Compose :	
			// From the compose screen, the switch fades to the sell panel.
			SequenceManager.StartTransition(TransitionType.FadeWait, () => {
				DismissComposePanel();
				BringSellPanel();
			});
			break;
		case PanelState.CardList :
				
			// Leaving the resource list, or any list after a lock change, rebuilds the resource
			// row. Leaving the sell list closes the sell panel instead.
			if (_updateResourceList || _type == ComposeType.Resource) {
				ResetResourceList();
			} else if (_type == ComposeType.Sell) {
				DismissSellPanel();
			}
			
			_curPanel = PanelState.Compose;
			_type = ComposeType.Max;
			
			_nullSelNumInfo.animation.Stop();
			_nullSelNumInfo.SampleAnimation(_nullSelNumInfo.animation.clip, 0.0f);
			_nullSelNumInfo.SetActive(false);
			_btnDecideResource.gameObject.SetActive(false);
			_btnSwitch.gameObject.SetActive(false);
			
			// The list closes inside a fade; DoneTweenCharaList then restores the compose panel.
			SequenceManager.StartTransition(TransitionType.FadeWait, () => {
				_panelCardList.Dismiss();
			});
			
			break;
		default :
			break;
		}
	}
	
	/// <summary>
	/// 合成画面の終了
	/// </summary>
	private void ExitSeqCompose(string nextSeqName, TransitionType transType, bool stopBGM) {
		
		// The Max state and locked buttons stop further input while the scene is leaving.
		_curPanel = PanelState.Max;
		DisableAllButtons(true);
		
		// When the party changed, the change of sequence waits for the party save to finish;
		// otherwise the sequence changes immediately.
		if (_isPartyMemberChanged) {
			SequenceManager.ShowProgressIcon(true);
			int pno = _partyManager.MainPartyIdx;
			DataManager.accessor.setParties((DP_RESULT result) => {
				
				SequenceManager.ShowProgressIcon(false);
				
				// thisが破棄されていたらreturn
				DebugUtils.Assert(this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
                if( this == null )
                {
    				return;
                }
				
				if (stopBGM) {
					SoundManager.GetBgmPlayer().FadeOut(0.5f);
				}
			
				SequenceManager.ChangeSequence(nextSeqName, transType);
			}, _partyManager.MainPartyIdx, _partyManager.setForm, null, null, null, SeqMap.isConquestTown);
		} else {
			if (stopBGM) {
				SoundManager.GetBgmPlayer().FadeOut(0.5f);
			}
			SequenceManager.ChangeSequence(nextSeqName, transType);
		}
	}
	
	/// <summary>
	/// 合成画面 終了ボタン
	/// </summary>
	private void OnClickExit() {
		
		// Acts only when a card detail view is open, and returns to the panel that ShowCardInfo
		// hid.
		if (_curPanel != PanelState.CardInfo) {
			return;
		}
		
		if (_type == ComposeType.Max) {
			BringComposePanel();
			_curPanel = PanelState.Compose;	
		} else if (_type == ComposeType.Sell) {
			_rootPanelSell.SetActive(true);
			_curPanel = PanelState.CardList;
		} else {
			_nullCardList.SetActive(true);
			// The card list is reactivated and its card states are reset after the detail view.
			_panelCardList.ResetCardState();
			_curPanel = PanelState.CardList;
		}
	}
	
	/// <summary>
	/// マップへ
	/// </summary>
	private void OnClickMap() {
		// The confirm sound is skipped when the map is left from a card detail view.
		if (_curPanel != PanelState.CardInfo) {
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
		}
		ExitSeqCompose("Map", TransitionType.FadeWait, false);
	}
	
	/// <summary>
	/// マップへ
	/// </summary>
	private void OnClickGo() {
		ExitSeqCompose("Map", TransitionType.FadeWait, false);
	}
	
	/// <summary>
	/// 素材選択を終了し、合成画面へ戻る
	/// </summary>
	private void DecideResources() {
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		
		// The resource row is rebuilt from PartyManager's marks before the list closes, so the
		// compose screen shows the chosen materials.
		ResetResourceList();
		_curPanel = PanelState.Compose;
		_type = ComposeType.Max;
		
		_nullSelNumInfo.animation.Stop();
		_nullSelNumInfo.SampleAnimation(_nullSelNumInfo.animation.clip, 0.0f);
		_nullSelNumInfo.SetActive(false);
		_btnDecideResource.gameObject.SetActive(false);
		_btnSwitch.gameObject.SetActive(false);
		
		if (SequenceManager.IsTutorial()) {

			_composeTutorial.OnTapGUI();
		}
		SequenceManager.StartTransition(TransitionType.FadeWait, () => {
			_panelCardList.Dismiss();
		});
	}
	
	/// <summary>
	/// 素材キャラリストを更新
	/// </summary>
	private void ResetResourceList() {
		// Textures are unloaded first; UI items are reused by position, new ones are created for
		// extra resources, and surplus ones are destroyed.
		_texManager.UnloadResouces(0, false);
		
		PartyManager.MemberData[] resources = _partyManager.GetComposeResources();
		int resourceNum                     = 0;
		if (resources != null) {
			resourceNum = resources.Length;
		}
		
		int curNum                         = _resouceListItems.Count;
		GameObject newListObj              = null;
		ItemComposeResource newItem        = null;
		GameObject cloneTarget             = _nulResourceCard.gameObject;
		GameObject resourceListObj         = null;
		
		// For example, with 3 items and 5 resources, items 0 to 2 are updated and 3 to 4 are
		// created.
		for (int i=0; i<resourceNum; ++i) {
			
			if (i >= curNum) {
				
				if (resourceListObj == null) {
					// The prefab is loaded at most once per call, and only when new items are
					// needed.
					resourceListObj = Resources.Load("2D/Prefab/Compose/ResourceListItem") as GameObject;			
				}
				newListObj = NGUITools.AddChild(cloneTarget, resourceListObj);
				// Names are zero-padded by index, for example ResourceListItem_003.
				newListObj.name = string.Format("ResourceListItem_{0:D3}", i);
				newItem = newListObj.GetComponent<ItemComposeResource>();
				newItem.Initialize(_texManager, this, resources[i]);
				_resouceListItems.Add(newItem);
				
			} else {
				
				newItem = _resouceListItems[i];
				newItem.SetResourceInfo(resources[i]);
			}
		}
		
		// Surplus items are removed from the end backwards so RemoveAt does not shift the indices
		// still to visit; with 5 items and 2 resources, items 4, 3 and 2 go.
		for (int i=curNum-1; i>=resourceNum; --i) {
			_resouceListItems[i].gameObject.SetActive(false);
			NGUITools.Destroy(_resouceListItems[i].gameObject); 
			_resouceListItems.RemoveAt(i);
		}
		
		_updateResourceList = false;
	}
	
	/// <summary>
	/// 合成するキャラを1枚除外する
	/// </summary>
	/// <param name="cardIndex">card index.</param>
	public void RemoveResourceCard(long cardIndex) {
		
		// Unmarks the card in PartyManager and rebuilds the row; the summary is refreshed on the
		// next Update.
		CardInfo card = DataManager.user.player.GetCardInfoByIndex(cardIndex);
		_partyManager.ChangeTypeCompose(card, PartyManager.ComposeType.None);
		ResetResourceList();
		
		if (_resouceListItems.Count > 0) {
			foreach (ItemComposeResource item in _resouceListItems) {
				item.SetCharaIcon();
			}
			_nulResourceCard.Reposition();
		}
		
		_updateComposeInfo = true;
	}
	
	/// <summary>
	/// Raises the button select event.
	/// </summary>
	private void OnButtonSelect () {
		// Opens the current base card's details with the base-specific side menu.
		CardInfo card = DataManager.user.player.GetCardInfoByIndex(_baseCharaIdx);
		ShowCardInfo(card, CharaInfo.SideMenuType.ComposeBase);
	}
	
	/// <summary>
	/// カードリストを表示し終わったら呼ばれるコールバック
	/// </summary>
	public void DoneTweenCharaList() {
		
		// After an opening tween, the pending transition is finished and the switch button becomes
		// the back button. After a closing tween, the compose panel is restored.
		if (_curPanel == PanelState.CardList) {
			
			SequenceManager.FinishTransition();
			_btnSwitch.gameObject.SetActive(true);
			
			if( !SequenceManager.IsTutorial() ){
				_btnSwitch.isEnabled = true;
				_btnSwitch.UpdateColor(true, true);
			}
			
			_switchLabel.spriteName = _labelBack;
			// The scale is set explicitly after swapping to the back sprite.
			_switchLabel.cachedTransform.localScale = new Vector3(60, 37, 1.0f);
			
		} else {
			SequenceManager.FinishTransition();
			BringComposePanel();
		}
	}
}
