/*
 * Runs the party formation screen. Start builds a PartyManager for normal or conquest parties and
 * shows the party list, and from then on button callbacks and Update act according to the
 * DispState held in _state. The panels for character details, supporter selection, drama playback,
 * dialogs and the party-select drum are loaded from Resources prefabs the first time they are
 * needed and then reused. _lastState and _tmpState record where to return after a detail view, a
 * lock save or a failed exit. Lock toggles are saved to the server in batches, and ExitSeqParty
 * sends formation, lock, weapon and supporter changes before switching sequence, or switches
 * straight away when nothing changed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Start and the callbacks use every public reference without null checks, so all of them must be
/// assigned in the scene.
/// </summary>
public class SeqParty : MonoBehaviour {

	public	Transform			_uiRoot;
	public	Camera				_camera;
	public	CardResourceManager	_resourceManager;
	public	PanelPartyList		_panelPartyList;
	public	PanelCardList		_panelCardList;
	public	SeqPartyTutorial	_partyTutorial;
	public	GameObject			_nullCharaInfo;
	public	GameObject			_nullSupporterSelect;
	public	GameObject			_nullEventPlayer;
	public	GameObject			_nullCommonDialog;
	public	GameObject			_nullRenameParty;
	public	GameObject			_nullButtons;
	public	UIButton			_btnReset;
	public	UIButton			_btnSwitch;
	public	UISprite			_txtSwitch;
	public	UISprite			_txtReset;
	public	UISprite			_txtMap;
	public	UIButton			_btnMap;
	/// <summary>
	/// SetSideCover always toggles these together: they are hidden while a drama plays and shown
	/// again when it ends.
	/// </summary>
	public	GameObject[]		_sideCover;
	public	GameObject			_nullPartySelDrum;
	public	GameObject			_fadeBG;
	public	UIButton			_btnSelectParty;
	/// <summary>
	/// SetPartySelectButton writes the same text and scale to entries 0 and 1 and reads both, so
	/// the array needs at least two labels.
	/// </summary>
	public	UILabel[]			_curPartyType;
	public	UISprite			_partyLogo;
	public	GameObject			_nullPartyLabel;

	private	PartyManager		_partyManager;
	private	CharaInfo			_charaInfo;
	private	PanelSupporterSelect _supSelector;
	private	PanelDrama			_dramaPanel;
	private	PanelCommonDialog	_panelCommon;

	/// <summary>
	/// _state is the mode that Update switches on. _lastState is where OnClickExit,
	/// OnClickSupporterExit and FinishLockSave return. _tmpState keeps the mode that ExitSeqParty
	/// replaced with Wait, so a failed exit can restore it.
	/// </summary>
	private	DispState			_state;
	private	DispState			_lastState;
	private	DispState			_tmpState;

	/// <summary>
	/// Stays false until SwitchList or ChangePartyMember first builds the card list, because Start
	/// only initializes that panel.
	/// </summary>
	private	bool				_isCardListInitialized;
	private	int					_maxPartyCost;
	/// <summary>
	/// Net count of lock toggles since the last save. OnLockSelect adds one when a card's flag
	/// moves away from the state PartyManager reports and subtracts one when it moves back.
	/// </summary>
	private	int					_lockChangedNum;
	/// <summary>
	/// Seconds since a lock save began; the save dialog is kept up until this reaches one second.
	/// </summary>
	private	float				_lockMsgTime;
	private	DrumRoll			_partySelectRoll;
	private	int					_curPartyIdx;
	/// <summary>
	/// Party index the card list was last built for. If it differs from _curPartyIdx, the next list
	/// switch rebuilds the list.
	/// </summary>
	private	int					_curOtherPartyIdx;
	private	GameObject			_panelButtonRename;
	/// <summary>
	/// Static, so another sequence can set it before this scene's Start reads it. Both successful
	/// exits in ExitSeqParty set it back to false.
	/// </summary>
	public	static bool			_isConquestParty = false;
	private	readonly int		_maxLockChangeNum = 30;	// ロック状態変更回数
	private readonly string		_labelOther = "main_gui_icon_logo_18";
	private readonly string		_labelBack = "main_gui_icon_logo_13";
	private readonly string		_labelMap = "main_Gui_icon-logo_14";
	private readonly string		_labelOK = "main_gui_logo_ok_01";
	/// <summary>
	/// Upper limit on the printed width of the party name label, in the label's scaled units; it is
	/// applied in SetPartySelectButton.
	/// </summary>
	private readonly float		_maxNameWidth = 90f;

	//外部から指定されたパーティ番号に対して
	//編成出来るようになる。ー１の時、指定されたメインパーティが編成される
	//SeqMapから代入する。
	public	static int			_targetPartyIdx = -1;

	/// <summary>
	/// Max is also used as the final state once ChangeSequence has been called.
	/// </summary>
	private enum DispState {
		CardList_Party = 0,		// 誰がパーティに入るの？
		CardList_Other,			// パーティメンバーと静的に交代できるカードリスト
		CharaInfo,				// 詳細画面
		PlayingEvent,			// 新規加入ドラマ再生中
		SupporterSelect,		// サポーター選択画面
		Wait,					// 遷移待ち
		LockWait,				// ロック保存待ち
		LockMsgWait,			// ロック保存待ち(1秒経過)
		Max
	}

	/// <summary>
	/// Clears the lazily created panels so the creation checks in ShowCardInfo, SelectSupporter,
	/// PlayDrama and BringPartySelDrum start from null. A null _panelCommon also lets the Android
	/// back handling in Update run.
	/// </summary>
	void Awake() {
		_charaInfo = null;
		_supSelector = null;
		_dramaPanel = null;
		_panelCommon = null;
		_partySelectRoll = null;
	}

	// Use this for initialization
	void Start() {

		SoundManager.GetBgmPlayer().Play("BGM_MENU");

		//データ生成
		_partyManager = new PartyManager(_isConquestParty);
		// A non-negative target index set by the map screen overrides the main party, and the map
		// button then shows the OK sprite instead of the map sprite.
		if (_targetPartyIdx >= 0) {
			_curPartyIdx = _targetPartyIdx;

			_txtMap.spriteName = _labelOK;
		} else {
			_curPartyIdx = _partyManager.MainPartyIdx;

			_txtMap.spriteName = _labelMap;
		}
		_txtMap.MakePixelPerfect();
		// Starts equal to the current party, so the first list switch rebuilds only because
		// _isCardListInitialized is false.
		_curOtherPartyIdx = _curPartyIdx;
		_lockChangedNum = 0;
		_lockMsgTime = 0.0f;

		//UI初期化
		_panelPartyList.InitPartyList(gameObject, _partyManager);
		_panelPartyList.CreatePartyList(_curPartyIdx);
		_panelCardList.InitCardList(gameObject, _partyManager, PartyManager.ListType.Party_Other, _isConquestParty);
		_isCardListInitialized = false;

		_panelPartyList.BringIn();
		_panelCardList.Dismiss();

		// The player's costMax is the cap shown next to the party's total cost.
		_maxPartyCost = DataManager.user.player.costMax;
		SetPartyCostInfo();
		_panelCardList.SetCardNumInfo();

		_txtSwitch.spriteName = _labelOther;
		_txtSwitch.MakePixelPerfect();

		_state = DispState.CardList_Party;
		_lastState = _state;

		//チュートリアル
		if (SequenceManager.IsTutorial()) {
			// In the tutorial the reset, switch, map and party-select buttons start disabled and
			// greyed. SwitchList re-enables party select only when the tutorial is not running.
			_partyTutorial.StartTutorial();
			_btnReset.isEnabled = false;
			_btnReset.UpdateColor(false);
			_txtReset.color = Color.gray;
			_btnSwitch.isEnabled = false;
			_btnSwitch.UpdateColor(false);
			_btnMap.isEnabled = false;
			_btnMap.UpdateColor(false);
			_btnSelectParty.isEnabled = false;
		}
		// For conquest parties, reset is enabled only when the party has members and is not
		// currently on an expedition, and the party logo is replaced by the name label.
		if (_isConquestParty) {
			bool enableFlg = _panelPartyList.IsPartyMemberExists();
			enableFlg &= !DataManager.conquest.isExpeditionParty(_curPartyIdx);
			_btnReset.isEnabled = enableFlg;
			_btnReset.UpdateColor(enableFlg);
			if (enableFlg) {
				_txtReset.color = Color.white;
			} else {
				_txtReset.color = Color.gray;
			}
			_btnSelectParty.isEnabled = true;
			SetPartySelectButton(PartyManager.PartyType.Conquest, _curPartyIdx);
			_partyLogo.enabled = false;
			_nullPartyLabel.SetActive(true);
		} else {
			SetPartySelectButton(PartyManager.PartyType.Normal, _curPartyIdx);
			_partyLogo.enabled = true;
			_nullPartyLabel.SetActive(false);
		}

		SetSideCover(true);
	}

	// Update is called once per frame
	void Update () {
		switch (_state) {
			// 会話イベント再生中
			case DispState.PlayingEvent:
				// The state is set to CharaInfo before the transition starts, so this branch does
				// not start a second fade on the next frame while the first is still running.
				if (_dramaPanel != null && _dramaPanel.IsDramaDone()) {
					//イベント消化が済んだらカード情報に戻す
					_state = DispState.CharaInfo;
					SequenceManager.StartTransition(
						TransitionType.Fade,
						() => {
							SoundManager.GetBgmPlayer().Play("BGM_MENU");
							_dramaPanel.ExitEvent();
							_dramaPanel.gameObject.SetActive(false);
							SetSideCover(true);
							_charaInfo.Hide(false);
						}
					);
				}
				break;

			// ロック保存待ち
			case DispState.LockWait:
			// Both states accumulate time, but only LockMsgWait finishes here. If the server
			// replies at 0.4s, the callback sets LockMsgWait and Update calls FinishLockSave at
			// 1.0s; if it replies at 1.5s, the callback finishes the save itself.
			case DispState.LockMsgWait:
				_lockMsgTime += Time.deltaTime;
				if (_lockMsgTime >= 1.0f && _state == DispState.LockMsgWait) {
					FinishLockSave();
				}
				break;
		
			default:
				{
					// Android back does nothing during supporter selection, while the block flag
					// is set, during a transition (transition state not Max) or while a common
					// dialog exists. Otherwise it closes the sort panel first, then the drum,
					// which counts as open when its collider is enabled. Failing both, it goes to
					// the map, but only if the map button is enabled, so in the tutorial back does
					// nothing.
					if (_state != DispState.SupporterSelect) {
						// Androidの戻るボタンクリック
						if (SequenceManager.IsAndroidBack() &&
							!SequenceManager.GetBlockFlag() &&
							SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max &&
							_panelCommon == null
						) {
							if (_panelCardList.IsSortListIn()) {
								_panelCardList.DismissSortPanel();
							} else {
								if (_nullPartySelDrum.collider.enabled) {
									DismissPartySelDrum();
								} else {
									if (_btnMap.isEnabled) {
										SoundManager.GetSePlayer().PlaySE("SE_FIX");
										ExitSeqParty("Map");
									}
								}
							}
						}
					}
				}
				break;
		}
	}

	/// <summary>
	/// Destroys the detail view explicitly, then unloads assets that are no longer referenced, such
	/// as the Resources prefabs this screen loaded, and runs a full garbage collection.
	/// </summary>
	void OnDestroy() {

		if (_charaInfo != null) {
			_charaInfo.Destroy();
			_charaInfo = null;
		}

		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	//-- コールバック --

	// CharaInfo作成＆表示
	public void ShowCardInfo(PartyManager.MemberData memData) {
		// Reuses an existing child named UI_Root_CharaInfo or instantiates the prefab. If no
		// CharaInfo component is found, the method returns before any panel is hidden or the state
		// changes.
		if (_charaInfo == null) {
			Transform trs = _nullCharaInfo.transform.FindChild("UI_Root_CharaInfo");
			GameObject root = null;
			if (trs == null) {
				root = NGUITools.AddChild(_nullCharaInfo, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject);
				root.name = "UI_Root_CharaInfo";
			} else {
				root = trs.gameObject;
			}
			CharaInfo[] infos = root.GetComponentsInChildren<CharaInfo>(true);
			if (infos != null && infos.Length > 0) {
				_charaInfo = infos[0];
				_charaInfo.Initialize(_camera, gameObject, CharaInfo.SideMenuType.Party);
			} else {
				return;
			}
		}

		CharaInfo.SideMenuType type = CharaInfo.SideMenuType.Party;

		//操作対象の当たり判定をOFFにする
		if (_state == DispState.CardList_Party) {
			_panelPartyList.Hide(true);
			if (_partySelectRoll != null) {
				DismissPartySelDrum();
			}
			_nullPartySelDrum.collider.enabled = false;
		} else if (_state == DispState.CardList_Other) {
			_panelCardList.Hide(true);
		} else if(_state == DispState.SupporterSelect){
			_supSelector.Hide();
			type = CharaInfo.SideMenuType.Ability;
		}

		CardInfo supCard = null;
		// Only a positive supporter index gets looked up; zero or less passes a null supporter
		// card to Show.
		if (memData._supporterCardIdx > 0) {
			if (_state == DispState.CardList_Party ||
				_state == DispState.CardList_Other ||
				_state == DispState.SupporterSelect
			) {
				supCard = DataManager.user.player.GetCardInfoByIndex(memData._supporterCardIdx);
			}
		}
		_charaInfo.Show(memData._cardInfo, type, supCard);

		_nullButtons.SetActive(false);
		// OnClickExit uses this saved mode to restore whichever view was hidden.
		_lastState = _state;
		_state = DispState.CharaInfo;
	}

	// サポーター選択Listを表示
	public void SelectSupporter() {
		// Same reuse-or-instantiate pattern as ShowCardInfo. If the prefab has no
		// PanelSupporterSelect, the support target is cleared and the method returns with the
		// state unchanged.
		if (_supSelector == null) {
			Transform trs = _nullSupporterSelect.transform.FindChild("Panel_SupporterSelect");
			GameObject root = null;
			if (trs == null) {
				root = NGUITools.AddChild(_nullSupporterSelect, Resources.Load("2D/Prefab/Party/Panel_SupporterSelect") as GameObject);
				root.name = "Panel_SupporterSelect";
			} else {
				root = trs.gameObject;
			}
			PanelSupporterSelect[] scripts = root.GetComponentsInChildren<PanelSupporterSelect>(true);
			if (scripts != null && scripts.Length > 0) {
				_supSelector = scripts[0];
				_supSelector.Initialize(_uiRoot, gameObject, _partyManager, _resourceManager);
			} else {
				PartyManager.SetSupportTarget(null);
				return;
			}
		}
		// The list is rebuilt for the current party on every call, not only when the panel is
		// first created.
		_supSelector.CreateCardList(_curPartyIdx);

		if (_state == DispState.CardList_Party) {
			_panelPartyList.Hide(true);
			if (_partySelectRoll != null) {
				DismissPartySelDrum();
			}
			_nullPartySelDrum.collider.enabled = false;
		}

		_nullButtons.SetActive(false);

		_supSelector.Show();

		_lastState = _state;
		_state = DispState.SupporterSelect;
	}

	// LockUI選択結果
	// ロック状態が変更されたらサーバー保存に行く
	public void OnLockSelect(CardListItem listItem) {
		// Example: a card PartyManager reports as unlocked gets locked, and the count goes to 1;
		// unlocking it again brings the count back to 0. Thirty net changes start a save.
		CardInfo card = listItem.GetCardInfo();
		bool isLocked = _partyManager.IsLockedCard(card.idx);
		bool isLockState = card.locked;
		if (isLocked == isLockState) {
			//等しい、差し引く
			_lockChangedNum--;
		} else {
			//増える
			_lockChangedNum++;
		}

		// Enters LockWait and resets the timer before sending, so the one-second minimum is
		// measured from the request. The server receives the manager's setLocked and setUnlocked
		// lists.
		if (_lockChangedNum >= _maxLockChangeNum) {
			_lastState = _state;
			_state = DispState.LockWait;
			_lockMsgTime = 0.0f;

			//そこで鍵情報を保存しておく
			_partyManager.IsLockMemberChanged();

			CreateCommonDialog();
			_panelCommon.SetCommonDialog(
				gameObject, string.Empty, PanelCommonDialog.TitleType.None, string.Empty, "锁定情报更新中", false, false
			);

			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.changeCardLockState(
				(res) => {
					SequenceManager.ShowProgressIcon(false);
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様" );
					// Unity's == treats a destroyed component as null, so this stops the callback
					// from touching fields after the screen is gone.
					if (this == null) {
						return;
					}
					if (res == DP_RESULT.NO_ERROR) {
						//ロック時間が満了してたら共通ダイアログを消して終了
						if (_lockMsgTime >= 1.0f) {
							FinishLockSave();
						} else {
							_state = DispState.LockMsgWait;
						}
					} else {
						// On failure the dialog is closed, and after the error window's OK the
						// card's lock flag is set back to the stored value, the list item redraws,
						// the count drops by one and the prior mode returns.
						_panelCommon.Dismiss();
						_panelCommon = null;

						string error = "[D61900]网络发生错误[-]\n"
										+ "卡片锁定失败。\n"
										+ "请重新设定。\n"
										+ "(Err: " + (int)res + ")";
						SequenceManager.SetErrorWindow(
							(r) => {
								DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様" );
								if (this == null) {
									return;
								}
								//表示ももとに戻す
								PartyManager.MemberData memData = _partyManager.GetMemberDataFromIndex(card.idx, _curPartyIdx);
								memData._cardInfo.locked = isLocked;
								listItem.SetLockState();
								_lockChangedNum--;
								_state = _lastState;
							},
							error,
							"OK"
						);
					}
				},
				_partyManager.setLocked,
				_partyManager.setUnlocked
			); //パーティ情報をサーバーに転送
		}
	}

	// ロック情報保存完了
	// フラグを戻して終了処理
	private void FinishLockSave() {
		// Closes the dialog if it is still open, resets the timer and the counter, and refreshes
		// the manager's lock state, then returns to the mode saved before the save.
		if (_panelCommon != null) {
			_panelCommon.Dismiss();
			_panelCommon = null;
		}

		_lockMsgTime = 0.0f;
		_state = _lastState;
		_partyManager.GetCurLockedCards();	// 状態を更新
		_lockChangedNum = 0;
	}

	// 静的なパーティメンバー交換
	public void ChangePartyMember() {
		// Works like SwitchList's CardList_Party branch but builds the Party_Select list, plays no
		// sound, does not check the current state and notifies the tutorial. The list is rebuilt
		// if it was never built, if members changed elsewhere, if it was built for another party,
		// or if it was built as another list type.
		bool memChangedFlg = _partyManager.IsOtherMemberChanged();
		if (!_isCardListInitialized ||
			memChangedFlg ||
			_curPartyIdx != _curOtherPartyIdx ||
			_panelCardList.GetCurrentListType() != PartyManager.ListType.Party_Select
		) {
			// 編成中リストの表示切替かつパーティが変わっていたのでキャッシュ原するためにCreateCardList()
			_panelCardList.CreateCardList(PartyManager.ListType.Party_Select, _curPartyIdx);
			_curOtherPartyIdx = _curPartyIdx;
			_isCardListInitialized = true;
			_partyManager.ClearChangedFlgOther();
		}

		//所属と所属外入れ替わり
		_panelPartyList.Dismiss();
		_panelCardList.BringIn();
		if (_partySelectRoll != null) {
			DismissPartySelDrum();
		}
		_nullPartySelDrum.collider.enabled = false;
		_btnSelectParty.isEnabled = false;

		_lastState = _state;
		_state = DispState.CardList_Other;

		//チュートリアル
		if (SequenceManager.IsTutorial()) {
			_partyTutorial.OnTapGUI();
		}

		// The reset button is hidden while a card list is shown. The switch label gets the back
		// sprite at a fixed scale instead of MakePixelPerfect.
		_btnReset.gameObject.SetActive(false);
		_txtSwitch.spriteName = _labelBack;
		_txtSwitch.cachedTransform.localScale = new Vector3(60f, 37f, 1);			// 「編成中」→「←」
	}

	// カード編成コスト情報を設定
	private void SetPartyCostInfo() {
		// Sends the current party's total cost and the player's cap to the card list panel.
		int curCost = _partyManager.GetTotalPartyCost(_curPartyIdx);
		_panelCardList.SetConstInfo(curCost, _maxPartyCost);
	}

	// パーティを再命名
	private void ShowRenameParty() {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// A new rename panel is instantiated on each call. The party renamed is the drum's snapped
		// item, which can differ from _curPartyIdx.
		GameObject obj = NGUITools.AddChild(_nullRenameParty, Resources.Load("2D/Prefab/Party/Panel_RenameParty") as GameObject);
		obj.name = "Panel_RenameParty";
		PanelRenameParty mPanel = obj.GetComponent<PanelRenameParty>();
		if (mPanel != null) {
			PartyManager.PartyType partyType = _isConquestParty?PartyManager.PartyType.Conquest: PartyManager.PartyType.Normal;
			int index = _partySelectRoll.GetSnappedIndex();
			mPanel.Initialize(partyType, index);
			mPanel.BringIn((ret) => {
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様" );
				if (this == null) {
					return;
				}
				mPanel.Dismiss(true);
				// The select button label is refreshed only when the renamed party is the current
				// one. The drum entry is always rewritten, with star markers for the normal main
				// party, in the same format BringPartySelDrum uses.
				if (_curPartyIdx == index) {
					SetPartySelectButton(partyType, _curPartyIdx);
				}
				string name = PartyManager.GetPartyName(partyType, index);
				if ((index == _partyManager.MainPartyIdx) && (!_isConquestParty)) {
					name = "★　" + name + "　★";
				}
				_partySelectRoll.SetItemText(index, name);
			});
		}
	}

	// 編成リストと交代リストを切り替える
	private void Switch() {
		SwitchList(true);
	}

	private void SwitchList(bool playSE) {
		// The change target is cleared in every state. States other than the two list modes do
		// nothing else here.
		_partyManager.SetChangeTarget(null);
		switch (_state) {
			case DispState.CardList_Party:
				if (playSE) {
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				}

				// Example: the list was built as Party_Other for party 0 and the user has since
				// picked party 2. The indexes differ, so the list is rebuilt and _curOtherPartyIdx
				// becomes 2.
				bool memChangedFlg = _partyManager.IsOtherMemberChanged();
				if (!_isCardListInitialized ||
					memChangedFlg ||
					_curPartyIdx != _curOtherPartyIdx ||
					_panelCardList.GetCurrentListType() != PartyManager.ListType.Party_Other
				) {
					// 交代リストの表示切替かつパーティが変わっていたのでキャッシュ原するためにCreateCardList()
					_panelCardList.CreateCardList(PartyManager.ListType.Party_Other, _curPartyIdx);
					_curOtherPartyIdx = _curPartyIdx;
					_isCardListInitialized = true;
					_partyManager.ClearChangedFlgOther();
				}

				//所属と所属外入れ替わり
				_panelPartyList.Dismiss();
				_panelCardList.BringIn();
				if (_partySelectRoll != null) {
					DismissPartySelDrum();
				}
				_nullPartySelDrum.collider.enabled = false;
				_btnSelectParty.isEnabled = false;

				_lastState = _state;
				_state = DispState.CardList_Other;
				_btnReset.gameObject.SetActive(false);

				_txtSwitch.spriteName = _labelBack;
				_txtSwitch.cachedTransform.localScale = new Vector3(60f, 37f, 1);			// 「編成中」→「←」
				break;

			case DispState.CardList_Other:
				if (playSE) {
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				}

				// The party list is rebuilt only if members changed while the card list was shown;
				// the cost display is always refreshed.
				if (_partyManager.IsPartyMemberChanged()) {
					_panelPartyList.CreatePartyList(_curPartyIdx);
					_partyManager.ClearChangedFlgParty();
				}

				//所属と所属外入れ替わり
				SetPartyCostInfo();
				_panelCardList.Dismiss();
				_panelPartyList.BringIn();

				_lastState = _state;
				_state = DispState.CardList_Party;
				// In the tutorial the tap is forwarded and party select stays disabled. Otherwise
				// reset availability is recomputed by the same rule Start uses.
				if (SequenceManager.IsTutorial()) {
					_partyTutorial.OnTapGUI();
				} else {
					_btnSelectParty.isEnabled = true;
				}
				_btnReset.gameObject.SetActive(true);
				if (!SequenceManager.IsTutorial()) {
					bool enableFlg = _panelPartyList.IsPartyMemberExists();
					if (_isConquestParty) {
						enableFlg &= !DataManager.conquest.isExpeditionParty(_curPartyIdx);
					}
					_btnReset.isEnabled = enableFlg;
					_btnReset.UpdateColor(enableFlg);
					if (enableFlg) {
						_txtReset.color = Color.white;
					} else {
						_txtReset.color = Color.gray;
					}
				}
				_txtSwitch.spriteName = _labelOther;
				_txtSwitch.MakePixelPerfect();
				break;
		}
	}

	// フェードのためのカバーをセット
	private void SetSideCover(bool set) {
		for (int i = 0; i < _sideCover.Length; i++) {
			_sideCover[i].SetActive(set);
		}
	}

	// CharaInfoで「もどる」を押した
	private void OnClickExit() {
		// Ignored unless the detail view is open.
		if (_state != DispState.CharaInfo) {
			return;
		}
		// When the detail view came from supporter selection, the supporter panel returns after a
		// fade. _lastState is set to CardList_Party so that OnClickSupporterExit later returns to
		// the party list.
		if (_lastState == DispState.SupporterSelect) {
			SequenceManager.StartTransition(
				TransitionType.Fade,
				() => {
					_charaInfo.Hide(true);
					_supSelector.Show();
					_state = _lastState;
					_lastState = DispState.CardList_Party;
				}
			);
		} else {
			// Otherwise the list that ShowCardInfo hid is shown again along with the bottom
			// buttons, and CharaInfo becomes the remembered previous mode.
			if (_lastState == DispState.CardList_Party) {
				_panelPartyList.Hide(false);
			} else if (_lastState == DispState.CardList_Other) {
				_panelCardList.Hide(false);
			}
			_nullButtons.SetActive(true);

			_state = _lastState;
			_lastState = DispState.CharaInfo;
		}
	}

	// サポーター選択Listで「もどる」を押した
	private void OnClickSupporterExit() {
		if (_state != DispState.SupporterSelect) {
			return;
		}
		_panelPartyList.ResetSupporterBtn();
		_panelPartyList.Hide(false);
		// Only conquest parties have their supporter choices reset on leaving, and the party list
		// is rebuilt only when a reset actually happened.
		if (_isConquestParty) {
			if (_partyManager.ResetSupporterMember()) {
				_panelPartyList.CreatePartyList(_curPartyIdx);
			}
		}
		SetPartyCostInfo();
		_nullButtons.SetActive(true);

		_state = _lastState;
		_lastState = DispState.SupporterSelect;
	}

	//マップ画面に遷移
	private void OnClickMap() {

		// No sound is played from the detail view; ExitSeqParty runs either way.
		if (_state != DispState.CharaInfo) {
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
		}

		ExitSeqParty("Map");
	}

	//資産管理画面に遷移
	private void OnClickCompose() {
		ExitSeqParty("Compose");
	}

	//マップ画面に遷移
	private void OnClickGo() {
		ExitSeqParty("Map");
	}

	// 新たに敵が登場し仲間になるドラマ再生
	private void PlayNewComerDrama(int questID) {
		PlayDrama(questID, true);
	}

	// 敵とのドラマ再生
	private void PlayQuestDrama(int questID) {
		PlayDrama(questID, false);
	}

	// ドラマ再生
	private void PlayDrama(int questID, bool isNewComer) {

		// The BGM fades out over 0.3 seconds, and the player is swapped in inside the FadeWait
		// transition callback.
		SoundManager.GetBgmPlayer().FadeOut(0.3f);

		SequenceManager.StartTransition(
			TransitionType.FadeWait,
			() => {
				_charaInfo.Hide(true);
				SetSideCover(false);

				//イベントプレイヤー生成
				if (_dramaPanel == null) {
					GameObject go = NGUITools.AddChild(_nullEventPlayer, Resources.Load("2D/Prefab/Scenario/PanelDramaViewer") as GameObject);
					_dramaPanel = go.GetComponent<PanelDrama>();
					_dramaPanel.gameObject.SetActive(false);
				}
				_dramaPanel.PlayQuestDrama(questID, isNewComer);
				_state = DispState.PlayingEvent;
			}
		);
	}

	// パーティ選択ドラムを出す前に
	private void BringPartySelDrum() {
		// Does nothing while the party-select button is disabled, for example in the tutorial or
		// while a card list is shown.
		if (!_btnSelectParty.isEnabled) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		//パーティ選択ドラムを出して
		int mainIdx	= _partyManager.MainPartyIdx;

		// On first use the drum is instantiated with one entry per party slot, up to
		// _maxPartySetNum. In normal mode the main party's name is wrapped in star markers.
		if (_partySelectRoll == null) {
			GameObject obj = NGUITools.AddChild(_nullPartySelDrum, Resources.Load("2D/Prefab/Common/Panel_DrumRoll") as GameObject);
			obj.name = "Panel_DrumRoll";
			obj.collider.enabled = false;
			_partySelectRoll = obj.GetComponent<DrumRoll>();
			List<string> partyNames	= new List<string>(PartyManager._maxPartySetNum);
			string str = string.Empty;
			for (int i = 0; i < PartyManager._maxPartySetNum; i++) {
				string name = PartyManager.GetPartyName((_isConquestParty)? PartyManager.PartyType.Conquest: PartyManager.PartyType.Normal, i);
				if ((i == mainIdx) && (!_isConquestParty)) {
					str = "★　" + name + "　★";
				} else {
					str = name;
				}
				partyNames.Add(str);
			}
			// The string passed here matches the name of the SelectParty handler below.
			_partySelectRoll.Initialize(partyNames, _curPartyIdx, gameObject, "SelectParty");

			//再命名ボタンをつける
			DrumRoll roll = obj.GetComponent<DrumRoll>();
			GameObject root = roll._drumRoot;
			_panelButtonRename = NGUITools.AddChild(root, Resources.Load("2D/Prefab/Party/Panel_ButtonRename") as GameObject);
			_panelButtonRename.name = "Panel_ButtonRename";
			_panelButtonRename.gameObject.transform.localPosition = new Vector3(280f, -150f, -1f
			);
			PanelButtonRename rename = _panelButtonRename.GetComponent<PanelButtonRename>();
			GameObject box = rename._button;
			// The rename button's UIButtonMessage is pointed at this object, so its click reaches
			// this component.
			UIButtonMessage mess = box.GetComponent<UIButtonMessage>();
			mess.target = gameObject;
		} else {
			// On later opens only the entry texts are rewritten, because names or the main party
			// may have changed since the drum was built.
			string str = string.Empty;
			for (int i = 0; i < PartyManager._maxPartySetNum; i++) {
				string name = PartyManager.GetPartyName((_isConquestParty)? PartyManager.PartyType.Conquest: PartyManager.PartyType.Normal, i);
				if ((i == mainIdx) && (!_isConquestParty)) {
					str = "★　" + name + "　★";
				} else {
					str = name;
				}
				_partySelectRoll.SetItemText(i, str);
			}
		}
		_partySelectRoll.BringIn(_curPartyIdx);

		//コライダーを有効にして、ボタン操作を可能にする
		_fadeBG.SetActive(true);
		// Update treats this enabled collider as the drum being open when handling Android back.
		_nullPartySelDrum.collider.enabled = true;
	}

	// パーティ選択後
	private void SelectParty(DrumRollItem selectedItem) {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		int curIdx = selectedItem.GetIndex();
		// Choosing the party that is already current just closes the drum.
		if (curIdx == _curPartyIdx) {
			DismissPartySelDrum();
			return;
		}

		//今選択しているパーティが空か、メインパーティが空の時、取りかえるのはナシ
		if (_partyManager.GetSubMemberNum(_curPartyIdx) > 0 &&
			_partyManager.GetPartyMemberNum(_curPartyIdx) == 0
		) {

			SequenceManager.SetErrorWindow(
				(ret) => {
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様" );
					if (this == null) {
						return;
					}
				},
				Localization.instance.Get("ID_MSG_SETUP_MAIN_PARTY"),
				Localization.instance.Get("ID_UI_OK")
			);

			DismissPartySelDrum();
			return;
		}

		//パーティを変える
		_curPartyIdx = curIdx;
		SetPartySelectButton((_isConquestParty)? PartyManager.PartyType.Conquest: PartyManager.PartyType.Normal, _curPartyIdx);

		DismissPartySelDrum();
		_panelPartyList.CreatePartyList(_curPartyIdx);
		_partyManager.ClearChangedFlgParty();
		SetPartyCostInfo();
		_panelPartyList.SetMainPartyTagState();

		if (!SequenceManager.IsTutorial()) {
			bool enableFlg = _panelPartyList.IsPartyMemberExists();
			if (_isConquestParty) {
				enableFlg &= !DataManager.conquest.isExpeditionParty(_curPartyIdx);
			}
			_btnReset.isEnabled = enableFlg;
			_btnReset.UpdateColor(enableFlg);
			if (enableFlg) {
				_txtReset.color = Color.white;
			} else {
				_txtReset.color = Color.gray;
			}
		}
	}

	// パーティ選択ドラムをしまう
	private void DismissPartySelDrum() {
		// Works before the drum exists: only the background and the collider are reset then.
		if (_partySelectRoll != null) {
			_partySelectRoll.Dismiss(false);
		}

		_fadeBG.SetActive(false);
		_nullPartySelDrum.collider.enabled = false;
	}

	// 武器編成の情報を保存する
	// ここで保存しておけば後であるかどうか調べられる
	private void SaveWeaponChange(CardInfo card) {
		// Records the card's current weapon. ExitSeqParty turns these records into
		// changeWeaponForm, and a non-empty result forces a server save.
		_partyManager.AddWeaponChangeList(card.idx, card.currentWeapon);
	}

	// パーティを全解除
	private void ClearParty() {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		CreateCommonDialog();
		string mess = string.Empty;
		string okText = string.Empty;
		string cancelText = string.Empty;

		// A leader-only party and a conquest party on an expedition each get an OK-only message.
		// Every other case asks for confirmation with yes and no buttons.
		if (_panelPartyList.IsReaderOnly()) {
			mess = "无法移除领队。\n";
			okText = "OK";
		} else {
			if (_isConquestParty) {
				if (DataManager.conquest.isExpeditionParty(_curPartyIdx)) {
					mess = "出击中的部队无法一键解除。\n";
					okText = "OK";
				} else {
					mess = "移除现在所有的队伍\n";
					if ((_curPartyIdx == _partyManager.MainPartyIdx) && (!_isConquestParty)) {
						mess += NGUIFontColorTag.red + "※只有领队无法移除[-]\n";
					}
					mess += "\n";
					mess += "确认吗？";
					okText = "是的";
					cancelText = "不是";
				}
			} else {
				mess = "移除现在所有的队伍\n";
				if ((_curPartyIdx == _partyManager.MainPartyIdx) && (!_isConquestParty)) {
					mess += NGUIFontColorTag.red + "※只有领队无法移除[-]\n";
				}
				mess += "\n";
				mess += "确认吗？";
				okText = "是的";
				cancelText = "不是";
			}
		}

		_panelCommon.SetCommonDialog(
			(ret) => {
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if (this == null) {
					return;
				}
				_panelCommon.Dismiss(true);
				_panelCommon = null;
				// When RemoveAllPartyMember returns false, the reset button is disabled and
				// greyed; the cost and main-party tag are refreshed either way.
				if (ret) {
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					bool enableFlg = _panelPartyList.RemoveAllPartyMember();
					
					if (!enableFlg) {
						//本体は解除できなかった。
						_btnReset.isEnabled = false;
						_btnReset.UpdateColor(false);
						_txtReset.color = Color.gray;
					}
					
					SetPartyCostInfo();
					_panelPartyList.SetMainPartyTagState();
				} else {
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				}
			},
			PanelCommonDialog.TitleType.None, string.Empty, mess,
			true, cancelText.Length > 0
		);
		_panelCommon.SetOKButtonTxt(okText);
		_panelCommon.SetCancelButtonTxt(cancelText);
	}

	// パーティ変更警戒メッセージ
	private void WarningSwitch(CardListItem listItem) {

		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		//とっておきも判定する
		CreateCommonDialog();
		string mess = string.Empty;
		string okText = string.Empty;
		string cancelText = string.Empty;
		bool isSupporter = false;
		// First looks for the character as a party member. A negative first index means it is not
		// one, and the supporter lookup is used instead.
		int[] indices = _partyManager.getInPartyIdx(listItem.GetCharaID());
		if (indices[0] < 0) {
			indices = _partyManager.getInPartySupporterIdx(listItem.GetCharaID());
			isSupporter = true;
		}

		// Indexes are zero-based and the text is one-based: a character in party index 1 is shown
		// as party 2.
		int partyNo = indices[0] + 1;
		PartyManager.MemberData memData = _partyManager.GetOtherPartySupporterBase(_curPartyIdx, listItem.GetCharaID());
		// The supporter message needs the base member's data; when memData is null the plain
		// member message is used instead.
		if (isSupporter && memData != null) {
			mess += NGUIFontColorTag.red + "和第" + partyNo + "部队" + "[-]的" + NGUIFontColorTag.blue + memData._cardName + "[-]\n";
			mess += "结成羁绊的角色。\n";
			mess += NGUIFontColorTag.blue + memData._cardName + "[-]的设定被移除\n";
			mess += "确定吗？";
		} else {
			mess = "现在在" + NGUIFontColorTag.red + "第" + partyNo + "部队" + "[-]中。\n";
			mess += "选择后会从" + NGUIFontColorTag.red + "第" + partyNo + "部队" + "[-]中移除\n";
			mess += "确认选择吗？";
		}
		okText = "是的";
		cancelText = "不是";

		_panelCommon.SetCommonDialog(
			(ret) => {
				DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様" );
				if (this == null) {
					return;
				}
				_panelCommon.Dismiss(true);
				_panelCommon = null;
				if (ret) {
					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					// On confirmation the list item is removed from the other party, either as a
					// supporter or as a member depending on the earlier lookup.
					if (isSupporter) {
						_panelCardList.SwitchOtherPartySupporter(listItem);
					} else {
						_panelCardList.SwitchOtherPartyMember(listItem);
					}
				} else {
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				}
			},
			PanelCommonDialog.TitleType.None, string.Empty, mess,
			true, cancelText.Length > 0
		);
		_panelCommon.SetOKButtonTxt(okText);
		_panelCommon.SetCancelButtonTxt(cancelText);
	}

	// 確認ダイアログを作成する
	private void CreateCommonDialog() {
		// Only one dialog exists at a time. Callers set _panelCommon to null after dismissing it,
		// so the next call instantiates a fresh one.
		if (_panelCommon == null) {
			GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			obj.name = "Panel_Common";
			_panelCommon = obj.GetComponent<PanelCommonDialog>();
		}
	}

	// サーバーに保存して画面を切り替える
	private void ExitSeqParty(string nextSeqName) {

		// Saves the current mode and enters Wait, and freezes both panels' updates until the exit
		// either succeeds or is undone.
		_tmpState = _state;
		_state = DispState.Wait;
		_panelPartyList.SetUpdateState(false);
		_panelCardList.SetUpdateState(false);

		//今選択しているパーティが空か、メインパーティが空の時、取りかえるのはナシ
		if (_partyManager.GetSubMemberNum(_curPartyIdx) > 0 &&
			_partyManager.GetPartyMemberNum(_curPartyIdx) == 0
		) {

			SequenceManager.SetErrorWindow(
				(ret) => {
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if (this == null) {
						return;
					}
					_state = _tmpState;
					_panelPartyList.SetUpdateState(true);
					_panelCardList.SetUpdateState(true);
					if (_state == DispState.CharaInfo && _charaInfo != null) {
						_charaInfo.ResetStaticData();
					}
				},
				Localization.instance.Get("ID_MSG_SETUP_MAIN_PARTY"),
				Localization.instance.Get("ID_UI_OK")
			);
			return;
		}

		//対象パーティの設定
		if (nextSeqName == "Compose") {
			_targetPartyIdx = -1;
			SeqMap._selectedQuestId = -1;
			PanelHelperSelect._isHelperSelected = false;
		} else {
			if (_curPartyIdx >= 0 && _targetPartyIdx >= 0) {
				//クエスト挑戦時でない場合はターゲットパーティを維持する。
				_targetPartyIdx = _curPartyIdx;
			}
		}
		bool formChanged = _partyManager.IsFormationChanged();
		bool lockChanged = _partyManager.IsLockMemberChanged();
		string changeWeaponForm = _partyManager.makeChangeWeaponForm();
		bool supporterChanged = false;
		// For conquest, the supporter change flag is read and cleared and any reset is added to
		// it; for normal parties only a reset counts.
		if (_isConquestParty) {
			supporterChanged = _partyManager.IsSupporterChanged();
			_partyManager.ClearChangedFlgSupporter();
			supporterChanged |= _partyManager.ResetSupporterMember();
		} else {
			supporterChanged = _partyManager.ResetSupporterMember();
		}

		// With no formation, lock, weapon or supporter change, the sequence changes without any
		// server request.
		if (!formChanged && !lockChanged && changeWeaponForm.Length == 0 && !supporterChanged) {
			_isConquestParty = false;
			SequenceManager.ChangeSequence(nextSeqName);
			_state = DispState.Max;
			return;
		}

		int mainIdx = _partyManager.MainPartyIdx;
		// The main party index is stored in PlayerPrefs under a key built from "BattlePartyIdx"
		// and a per-player suffix.
		PlayerPrefs.SetInt("BattlePartyIdx" + TalrorixPlugin.PlayerPref, mainIdx);

		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.setParties(
			(res) => {
				SequenceManager.ShowProgressIcon(false);
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if (this == null) {
					return;
				}
				if (res == DP_RESULT.NO_ERROR) {
					// For normal parties, the player's cached party data is updated from the main
					// party's member, sub, and supporter arrays.
					if (!_isConquestParty) {
						DataManager.user.player.UpdatePartyInfo(
							_partyManager.GetMainMemberArray(mainIdx),
							_partyManager.GetSubMemberArray(mainIdx),
							_partyManager.GetSupMainMemberArray(mainIdx),
							_partyManager.GetSupSubMemberArray(mainIdx)
						);
					}
					_state = DispState.Max;
					SequenceManager.ChangeSequence(nextSeqName);
					_isConquestParty = false;
				} else {
					// In the tutorial a failed save throws an exception instead of showing an
					// error window.
					if (SequenceManager.IsTutorial()) {
						throw new Exception("ReturnToTitle");
					}
					// Starts from the generic network-failure text with the numeric result code.
					// Known codes then replace it with specific messages.
					string error = Localization.instance.Get("ID_MSG_NETWORK_ERROR")
									+ Localization.instance.Get("ID_MSG_PARTY_SETTING_FAIL")
									+ StrFormat.Replace(Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC3"), new string[]{((int)res).ToString()});
					if (res == DP_RESULT.ERR_CARD_NOT_HAVE_CARDS) {
						// メインパーティ0枚
						error = Localization.instance.Get("ID_MSG_PARTY_MEMBER_EMPTY");
					} else if (res == DP_RESULT.ERR_SUPPORTER_NOT_ENOUGH_LV || res == DP_RESULT.ERR_SUPPORTER_NOT_OPEN) {
						// サポーターキャラのレベル不足/スロットが開いていない
						error = "队伍的设定失败了。\n\n由于没有解放羁绊能力功能\n无法设定羁绊能力。\n解放功能后，请重新设定。";
					} else if (res == DP_RESULT.ERR_SUBJUGATION_DUPLICATE_OVER_PARTY) {
						error = "队伍的设定失败了。\n\n由于设定了多个同一角色\n讨伐队无法设定。\n请重新设定。";
					} else if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED) {
						error = "队伍的设定失败了。\n\n讨伐战结束\n讨伐队无法设定。\n回到主菜单。";
					}
					SequenceManager.SetErrorWindow(
						(r) => {
							DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様" );
							if (this == null) {
								return;
							}
							_state = _tmpState;
							_panelPartyList.SetUpdateState(true);
							_panelCardList.SetUpdateState(true);
							if (_state == DispState.CharaInfo && _charaInfo != null) {
								_charaInfo.ResetStaticData();
							}
							// If the event has ended, closing the error goes to the map and clears
							// the map screen's static values.
							if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED) {
								SequenceManager.ChangeSequence("Map");
								SeqMap.ClearMapStaticValues();
							}
						},
						error,
						"OK"
					);
				}
			},
			_partyManager.MainPartyIdx,
			_partyManager.setForm,
			_partyManager.setLocked,
			_partyManager.setUnlocked,
			changeWeaponForm,
			_isConquestParty
		); //パーティ情報をサーバーに転送

	
	}
	// パーティ選択
	private void SetPartySelectButton(PartyManager.PartyType type, int index) {
		// Both labels get the name. Example: with scale.y 20 and a printed width of 6, the width
		// is 120, which exceeds 90, so scale.x becomes 20 × 0.75 = 15 and the label is squeezed
		// horizontally to 90. Otherwise scale.x is set equal to scale.y.
		string partyName = PartyManager.GetPartyName(type, index);
		_curPartyType[0].text = partyName;
		_curPartyType[1].text = partyName;

		// 讨伐队名が長すぎると改行されるので、幅にあわせてサイズを調整
		Vector3 localScale = _curPartyType[0].cachedTransform.localScale;
		Vector2 size = _curPartyType[0].font.CalculatePrintedSize(_curPartyType[0].text, true, UIFont.SymbolStyle.None);
		float width = localScale.y * size.x;
		if (width > _maxNameWidth) {
			localScale.x = localScale.y * (_maxNameWidth / width);
		} else {
			localScale.x = localScale.y;
		}
		_curPartyType[0].cachedTransform.localScale = localScale;
		_curPartyType[1].cachedTransform.localScale = localScale;
	}
}
