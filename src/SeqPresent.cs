/*
 * Runs the present-box screen. It fetches the present list from the server and builds one row per
 * present, highest index first. The player can receive everything, everything except cards, a
 * checked selection, or a single row. Each receive records the requested indices and counts in
 * static fields, so the result message can be built in the callback or, after a card sends play to
 * the Reward sequence, when this screen starts again. _state gates input: buttons act only in
 * Selecting, dialogs park it in ReceiveMsg or WaitExit, and Update slides rows up during Adjust.
 * Only one common dialog exists at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレゼント受取り画面
/// </summary>
public class SeqPresent : MonoBehaviour
{
	/// <summary>
	/// Screen phases; every button handler checks for Selecting and ignores clicks in any other
	/// phase.
	/// </summary>
	public enum PresentMenuState
	{
		ReceiveMsg = 0,	// 受取り報酬セットアップ中
		UpdateList,	// 情報更新中
		Selecting,	// プレゼント選択待ち
		Receive,	// プレゼント受取り中
		Adjust,	// データ移動中
		WaitExit,	// 終了待ち
		Max
	}

	/// <summary>
	/// Indices sent in the latest receive request. It is static, like the _last* counters, so these
	/// values outlive this component when the sequence changes and are read again when the screen
	/// restarts.
	/// </summary>
	private static List<long> _lastReceivedList = new List<long>();
	private PresentMenuState _state;
	private List<PresentInfoItem> _presentItems;

	// オブジェクト参照
	public Transform _rootTrans;
	public UIDraggablePanel _panelPresentList;
	public UIGrid _listGrid;
	public UILabel _numPresent;
	public UILabel _numCard;
	public UILabel _numStone;
	public UILabel _numGold;
	public UILabel _numArcana;
	public UILabel _numSelected;
	public UIButton _btnGetAll;
	public UIButton _btnGetExceptCard;
	public UIButton _btnGetSelected;
	public UITweener _nullBtnGetSelected;
	public UITweener _tweener;
	public GameObject _nullCommonDialog;

	// ローカル変数
	private float _adjustLen;
	/// <summary>
	/// First row that still has to slide up after a single row is removed; rows before it stay
	/// where they are.
	/// </summary>
	private int _adjustIdx;
	/// <summary>
	/// Limit passed to inner rows, set in Start to 500 times the root's vertical scale.
	/// </summary>
	private float _listBorderY;
	private int _checkedItemNum;
	/// <summary>
	/// Counters from the last receive request, -1 when cleared. The item and card counts add up
	/// each present's val, so they count quantities, not rows.
	/// </summary>
	private static int _lastPresentItemCount;
	private static int _lastPresentCardCount;
	private static int _lastPresentCount;
	/// <summary>
	/// Number of indices actually sent in the last request, at most present_recv.
	/// </summary>
	private static int _lastPresentRecv;
	private CardResourceManager _texManager;
	private Texture2D _dummyIcon;
	private PanelCommonDialog _commonDialog;

	/// <summary>
	/// プレゼントカウント情報（最後に受取りしたプレゼント数等）のクリア
	/// </summary>
	public static void ClearPresentCounts()
	{
		// -1 marks the counters as cleared. Initialize requires both _lastPresentRecv and
		// _lastPresentCount to be above zero, so a cleared state never triggers the result
		// message.
		_lastPresentItemCount = -1;
		_lastPresentCardCount = -1;
		_lastPresentCount = -1;
		_lastPresentRecv = -1;
		if (_lastReceivedList != null)
		{
			_lastReceivedList.Clear();
		}
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	protected void Start()
	{
		SoundManager.GetBgmPlayer().Play("BGM_MENU");
		// The texture manager on this GameObject and the blank icon are handed to every row in
		// CreatePresentList.
		_texManager = gameObject.GetComponent<CardResourceManager>();
		_dummyIcon = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
		_tweener.enabled = false;
		_listBorderY = 500f * _rootTrans.localScale.y;
		// ClearCheckBox runs before _presentItems exists, so its null check skips the row loop and
		// only the counter, label and buttons are reset.
		ClearCheckBox();

		// ダイアログ初期化
		_commonDialog = null;
		
		// 様々なものを初期化
		_presentItems = new List<PresentInfoItem>();
		// Initialize hands its work to a callback, so the holdings labels are filled here rather
		// than waiting for the list response.
		Initialize();
		
		// まずは所持情報を見られるように画面を更新
		UpdateInfo();
	}

	/// <summary>
	/// 毎フレーム毎の挙動
	/// </summary>
	protected void Update()
	{
		if (_state == PresentMenuState.Selecting)
		{
			// プレゼントが一つもない場合は、終了ダイアログ出して終わる
			if (_presentItems.Count == 0)
			{
				// Switching to WaitExit before the dialog is created stops the next frame from
				// entering this branch and asking CreateCommonDialog for a second dialog.
				_state = PresentMenuState.WaitExit;
				CreateCommonDialog();
				_commonDialog.SetCommonDialog(delegate(bool ret)
				{
					// オブジェクトが無効なら無視
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					// Unity's overloaded equality makes a destroyed component compare equal to
					// null, so a callback arriving after the screen is gone returns early; every
					// callback below uses the same guard.
					if (this == null)
					{
						return;
					}

					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					_commonDialog.Dismiss(true);
					_commonDialog = null;
					ReturnToMap();
				},
				                        PanelCommonDialog.TitleType.None,
				                        Localization.instance.Get("ID_MSG_NO_PRESENT_GO_BACK"),
				                        Localization.instance.Get("ID_MSG_NO_PRESENT_GO_BACK"),
				                        true,
				                        false);
				_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
			}
			// Androidバックキーで戻る
			else if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag()
				&& (SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.Max) 
				&& (GameObject.Find("Panel_Common") == null))
			{
				// Back is honoured only when nothing blocks input, no transition runs and no
				// object named Panel_Common exists. CreateCommonDialog gives every dialog that
				// name, so the key is ignored while a dialog is open.
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				ReturnToMap();
			}
		}
		else if (_state == PresentMenuState.Adjust)
		{
			// Rows move at cellHeight / 0.2 units per second, so one row's gap closes in about 0.2
			// s. Each step is capped at the remaining _adjustLen, so the total shift is exactly
			// one cellHeight. Example: cellHeight 100 and a 0.016 s frame give 8 units per frame,
			// about 13 frames in all.
			float deltaTime = Mathf.Min(Time.deltaTime*(_listGrid.cellHeight/0.2f), _adjustLen);
			_adjustLen -= deltaTime;

			int count = _presentItems.Count;
			for (int i = _adjustIdx; i < count; i++)
			{
				Vector3 pos = _presentItems[i].cachedTransform.localPosition;
				pos.y += deltaTime;
				_presentItems[i].cachedTransform.localPosition = pos;
			}

			// Selecting resumes only after the whole gap has closed, so the buttons stay inactive
			// during the slide.
			if (_adjustLen <= 0f)
			{
				_state = PresentMenuState.Selecting;
			}
		}
	}

	/// <summary>
	/// 所持情報更新処理
	/// </summary>
	private void UpdateInfo()
	{
		// カード情報
		_numCard.text = string.Format(Localization.instance.Get("ID_UI_CARD_COUNT"), DataManager.user.player.card.Length, DataManager.user.player.cardMax);

		// ソウルストーン情報
		_numStone.text = "" + DataManager.user.player.soulStone.ToString("#,0") + " " + Localization.instance.Get("ID_UI_COUNT");

		// アルカナ情報
		_numArcana.text = string.Format(Localization.instance.Get("ID_UI_CARD_NUMBER"), DataManager.user.player.gachaPt.ToString("#,0"));

		// 所持金
		_numGold.text = DataManager.user.player.money.ToString("#,0") + " Ｇ";
	}

	//===============================================================
	/// <summary>
	///処理Init
	///  戻り値:なし
	//===============================================================
	public void Initialize()
	{
		// UpdateList blocks every button handler until the response arrives, and the old rows are
		// destroyed first so the list is rebuilt from scratch.
		_state = PresentMenuState.UpdateList;
		SequenceManager.ShowProgressIcon(true);
		DestroyItems();
		DataManager.accessor.getPresentList(delegate(DP_RESULT result)
		{
			SequenceManager.ShowProgressIcon(false);

			// オブジェクトが無効なら無視
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null)
			{
				return;
			}

			// ERR_API_NOT_MODIFIED is handled like success and uses the player's present list as
			// it already stands.
			if (result == DP_RESULT.OK || 
				result == DP_RESULT.ERR_API_NOT_MODIFIED)
			{
				_tweener.Play(true);
				// プレゼント
				if (DataManager.user.player.presentList != null && DataManager.user.player.presentList.Length > 0)
				{
					CreatePresentList();
				}
				else
				{
					_numPresent.text = StrFormat.Replace(Localization.instance.Get("ID_MSG_PRESENT_COUNT"), "0");
				}
				_state = PresentMenuState.Selecting;
				
				// プレゼント受取直後の場合はメッセージ表示
				int presentCount = (DataManager.user.player.presentList != null) ? DataManager.user.player.presentList.Length : 0;
				// The result message is shown only if an earlier receive had positive counts and
				// the list length has changed since then. Example: 12 presents before, 7 now gives
				// 12 != 7, so it runs; cleared counters of -1 fail the first test.
				bool process = (_lastPresentRecv > 0 && _lastPresentCount > 0);
				process &= (_lastPresentCount != presentCount);
				if (process)
				{
					// ガチャ画面から帰ってきていたらそっち優先
					if (SequenceManager.GetLastSequenceName() == "Reward")
					{
						// The stored result is shown only when arriving from the Reward sequence;
						// arriving from anywhere else, the stale counters are dropped instead.
						ShowPresentRecvNumMessage(false);
					}
					else
					{
						ClearPresentCounts();
					}
				}
			}
			else
			{
				// A failed fetch leaves only one way out, back to the map.
				CreateCommonDialog();
				_commonDialog.SetCommonDialog(delegate(bool res2)
				{
					// オブジェクトが無効なら無視
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if (this == null)
					{
						return;
					}

					SoundManager.GetSePlayer().PlaySE("SE_FIX");
					_commonDialog.Dismiss(true);
					_commonDialog = null;
					ReturnToMap();
				},
				                        PanelCommonDialog.TitleType.None,
				                        string.Empty,
				                        Localization.instance.Get("ID_MSG_LOAD_PRESENT_LIST_FAIL"),
				                        true,
				                        false);
				_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
			}
		});
	}

	/// <summary>
	/// プレゼント受取数表示
	/// </summary>
	/// <param name="exceptCards">カードを除いて受取ったかどうか</param>
	private void ShowPresentRecvNumMessage(bool exceptCards)
	{
		// The caller's state is saved and restored when the dialog closes, and ReceiveMsg blocks
		// the buttons in between.
		PresentMenuState prevState = _state;
		_state = PresentMenuState.ReceiveMsg;

		// メッセージ作成
		string msg;
		if (exceptCards)
		{
			msg = Localization.instance.Get("ID_MSG_ACCEPT_PRESENT_EXCEPT_ARCANA");
		}
		else
		{
			msg = Localization.instance.Get("ID_MSG_ACCEPT_PRESENT");
		}
		
		// ゲットできるだけ受取ってるか
		int recv = GetReceivedPresentCount();
		// rest is how much remained beyond what was received; with exceptCards only the non-card
		// quantity counts.
		int rest = _lastPresentCount - recv;
		if (exceptCards)
		{
			rest = _lastPresentItemCount - recv;
		}
		
		// Example: cap 10, 15 presents and 10 received give rest 5 with recv equal to the cap, so
		// the note about the per-request maximum is appended.
		if (rest > 0 && recv == DataManager.config.present_recv)
		{
			msg += StrFormat.Replace(Localization.instance.Get("ID_MSG_MAX_ACCEPT_COUNT"), DataManager.config.present_recv.ToString());
		}
		else if (recv < _lastPresentRecv)
		{
			// カードも含めて受け取ろうとしてた場合
			if (!exceptCards)
			{
				// Fewer were received than requested. If current cards plus the requested card
				// total reach cardMax, the card limit is named; otherwise the error is unknown. A
				// recv of zero then adds the none-received text, and any other number adds the
				// partial text.
				bool maxOverflow = (DataManager.user.player.card.Length + _lastPresentCardCount) >= DataManager.user.player.cardMax;
				msg = (maxOverflow) ? Localization.instance.Get("ID_MSG_REACH_MAX_PRESENT") : Localization.instance.Get("ID_MSG_PRESENT_ERROR_UNKNOWN");
				if (recv == 0)
				{
					msg += Localization.instance.Get("ID_MSG_CANT_ACCEPT_PRESENT");
				}
				else
				{
					msg += Localization.instance.Get("ID_MSG_ACCEPCT_PART");
				}
			}
			// カード以外を受け取ろうとしてた場合
			else
			{
				msg = Localization.instance.Get("ID_MSG_PRESENT_ERROR_UNKNOWN");
				if (recv == 0)
				{
					msg += Localization.instance.Get("ID_MSG_CANT_ACCEPT_PRESENT");
				}
				else
				{
					msg += Localization.instance.Get("ID_MSG_ACCEPCT_PART");
				}
			}
		}
		
		CreateCommonDialog();
		_commonDialog.SetCommonDialog(delegate(bool ret)
		{
			// オブジェクトが無効なら無視
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null)
			{
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// Closing the dialog clears the counters and rebuilds the list and checkboxes from the
			// player's current present list.
			ClearPresentCounts();
			CreatePresentList();
			ClearCheckBox();
			_state = prevState;
		},
		                        PanelCommonDialog.TitleType.None,
		                        string.Empty,
		                        msg,
		                        true,
		                        false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
	}

	//===============================================================
	/// <summary>
	///処理GetReceivedPresentCount
	///  戻り値:プレゼント受取数
	//===============================================================
	private int GetReceivedPresentCount()
	{
		// Starts from the number requested and subtracts one for each requested index still in the
		// new list, since a present that is still listed was not received. Example: 5 requested
		// with 2 still listed gives 3.
		int result = _lastPresentRecv;
		PresentInfo[] presentsNew = DataManager.user.player.presentList;
		for (int i = 0; i < _lastReceivedList.Count; i++)
		{
			for (int j = 0; j < presentsNew.Length; j++)
			{
				if (_lastReceivedList[i] == presentsNew[j].idx)
				{
					result--;
				}
			}
		}
		return result;
	}

	//===============================================================
	/// <summary>
	///処理ShowPresentRecvError
	///  戻り値:なし
	//===============================================================
	private void ShowPresentRecvError(DP_RESULT result)
	{
		PresentMenuState prevState = _state;
		_state = PresentMenuState.ReceiveMsg;

		// メッセージ作成
		string msg = Localization.instance.Get("ID_MSG_CANT_ACCEPT_PRESENT_CAUSE_ERROR") +
			StrFormat.Replace(Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC3"), ((int)result).ToString());
		// Any other failure shows the numeric result code in the message; a missing present or a
		// full card box replaces it with the limit message.
		if (result == DP_RESULT.ERR_PRESENT_NON_EXIST ||
			DataManager.user.player.card.Length >= DataManager.user.player.cardMax)
		{
			msg = Localization.instance.Get("ID_MSG_REACH_LIMIT_HAVE_ITEM");
		}

		CreateCommonDialog();
		_commonDialog.SetCommonDialog(delegate(bool ret)
		{
			// オブジェクトが無効なら無視
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null)
			{
				return;
			}

			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			ClearPresentCounts();
			CreatePresentList();
			ClearCheckBox();
			_state = prevState;
		},
		                        PanelCommonDialog.TitleType.None,
		                        string.Empty,
		                        msg,
		                        true,
		                        false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
	}

	//===============================================================
	/// <summary>
	///処理CreatePresentList
	///  戻り値:なし
	//===============================================================
	private void CreatePresentList()
	{
		// Copies the player's array into a list, so sorting leaves the player data in its original
		// order.
		List<PresentInfo> presents = new List<PresentInfo>(DataManager.user.player.presentList);

		// プレゼントをインデックスで降順ソート
		presents.Sort((PresentInfo a, PresentInfo b) =>
		{
			// The comparer orders by idx, highest first.
			return (b.idx - a.idx < 0) ? (-1) : (1);
		});
		
		// リスト化を行う
		GameObject presentItem = null;
		GameObject parent = _listGrid.gameObject;
		GameObject presentResource = null;
		int i = 0;
		for (; i < presents.Count; i++)
		{
			// Existing rows are reused in order and only missing ones are created, with the prefab
			// loaded once, on first need.
			if (i < _presentItems.Count)
			{
				presentItem = _presentItems[i].gameObject;
			}
			else
			{
				if (presentResource == null)
				{
					presentResource = Resources.Load("2D/Prefab/Present/PresentItem") as GameObject;
				}
				presentItem = NGUITools.AddChild(parent, presentResource);
				_presentItems.Add(presentItem.GetComponent<PresentInfoItem>());
			}
			// Rows are named by position in four digits; the eighth row, for example, becomes
			// PresentItem_0007.
			presentItem.name = "PresentItem_" + string.Format("{0:D4}", i);
			
			PresentInfoItem item = presentItem.GetComponent<PresentInfoItem>();
			item.Initialize(gameObject, _texManager, _dummyIcon);
			item.SetPresentItem(presents[i]);

			// The first and last rows get limit 0 and inner rows get _listBorderY; ResetListItems
			// applies the same rule after a removal.
			if (i == 0 || i == presents.Count - 1)
			{
				// 端の場合は移動制限なし
				item.SetListLimitPos(0f);
			}
			else
			{
				// 端以外は制限あり
				item.SetListLimitPos(_listBorderY);
			}
		}
		
		// 余分なプレゼント項目を削除
		for (int j = _presentItems.Count - 1; j >= i; j--)
		{
			// Rows beyond the new count are removed from the end backward, so the indices still to
			// be visited stay valid.
			PresentInfoItem item = _presentItems[j];
			_presentItems.Remove(item);
			item.DestroyItem();
		}
		
		// The grid places the rows before the draggable panel is reset to the new layout.
		_listGrid.Reposition();
		
		// 高さの再計算を行う
		_panelPresentList.ResetPosition();

		// ラベルを更新
		_numPresent.text = StrFormat.Replace(Localization.instance.Get("ID_MSG_PRESENT_COUNT"), presents.Count.ToString());
	}

	/// <summary>
	/// すべて受け取るボタンが押された時の挙動
	/// </summary>
	public void OnClickReceiveAll()
	{
		// 選択待ちじゃなければ何もせず終了
		if (_state != PresentMenuState.Selecting)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_state = PresentMenuState.Receive;

		// プレゼント受け取り
		SequenceManager.ShowProgressIcon(true);

		// 受け取ろうとしてるメッセージを作る
		_lastReceivedList.Clear();
		PresentInfoItem item;
		PresentInfo info;
		// The request takes rows from the top of the list until present_recv indices are gathered,
		// and the rest stay for a later receive.
		for (int i = 0; i < _presentItems.Count; i++)
		{
			item = _presentItems[i];
			info = item.GetPresentInfo();
			_lastReceivedList.Add(info.idx);
			if (_lastReceivedList.Count >= DataManager.config.present_recv)
			{
				break;
			}
		}
		// The new-card list is emptied before sending, and the callback reads its count to decide
		// whether to open the Reward sequence.
		SeqReward.ClearNewCardList();

		// プレゼント受取通信
		DataManager.accessor.receivePresent(delegate(DP_RESULT result)
		{
			SequenceManager.ShowProgressIcon(false);

			// オブジェクトが無効なら無視
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null)
			{
				return;
			}

			if (result != DP_RESULT.OK)
			{
				// On failure, the error dialog clears the counters and rebuilds the list when it
				// is dismissed.
				_state = PresentMenuState.Selecting;
				ShowPresentRecvError(result);
			}
			else
			{
				bool presentCard = false;

				// カード情報を更新
				UpdateInfo();

				// カウント求める
				_lastPresentRecv = _lastReceivedList.Count;
				_lastPresentCount = _presentItems.Count;
				_lastPresentItemCount = 0;
				_lastPresentCardCount = 0;
				foreach (PresentInfoItem tempInfoItem in _presentItems)
				{
					info = tempInfoItem.GetPresentInfo();
					if (info.data.isCardType)
					{
						if (SeqReward.GetCardListNum() > 0)
						{
							presentCard = true;
						}
						_lastPresentCardCount += info.data.val;
					}
					else
					{
						_lastPresentItemCount += info.data.val;
					}
				}

				// With a new card the screen switches to Reward and the stored counters drive the
				// message on return; otherwise the message is shown at once.
				if (presentCard)
				{
					// カードゲット画面を実行
					SoundManager.GetBgmPlayer().FadeOut(0.5f);
					SequenceManager.ChangeSequence("Reward");
				}
				else
				{
					// アイテム受取成功のみ
					_state = PresentMenuState.Selecting;
					ShowPresentRecvNumMessage(false);
				}
			}
			_state = PresentMenuState.Selecting;
		},
		                                _lastReceivedList.ToArray());
	}

	/// <summary>
	/// カード以外を受け取るボタンが押された時の挙動
	/// </summary>
	public void OnClickReceiveExceptCards()
	{
		// 選択待ちじゃなければ何もせず終了
		if (_state != PresentMenuState.Selecting)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_state = PresentMenuState.Receive;

		// 受け取ろうとしてるメッセージを作る
		_lastReceivedList.Clear();
		// Here the counters are set before sending. The item quantity covers every non-card row,
		// while only the first present_recv of those rows are requested.
		_lastPresentCount = _presentItems.Count;
		_lastPresentItemCount = 0;
		_lastPresentCardCount = 0;
		PresentInfo info;
		foreach (PresentInfoItem tempInfoItem in _presentItems)
		{
			info = tempInfoItem.GetPresentInfo();
			if (!info.data.isCardType)
			{
				if (_lastReceivedList.Count < DataManager.config.present_recv)
				{
					_lastReceivedList.Add(info.idx);
				}
				_lastPresentItemCount += info.data.val;
			}
		}
		_lastPresentRecv = _lastReceivedList.Count;

		// 実際に受け取るもの無ければ終了
		if (_lastReceivedList.Count == 0)
		{
			// With no non-card presents, no request is made; the dialog clears the counters and
			// returns to Selecting.
			_state = PresentMenuState.ReceiveMsg;
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(delegate
			{
				// オブジェクトが無効なら無視
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if (this == null)
				{
					return;
				}

				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				ClearPresentCounts();
				_state = PresentMenuState.Selecting;
			},
			                        PanelCommonDialog.TitleType.None,
			                        string.Empty,
			                        Localization.instance.Get("ID_MSG_NO_PRESENT_EXCEPT_ARCANA"),
			                        true,
			                        false);
			_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
			return;
		}

		// プレゼント受け取り
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.receivePresent(delegate(DP_RESULT result)
		{
			SequenceManager.ShowProgressIcon(false);

			// オブジェクトが無効なら無視
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null)
			{
				return;
			}

			if (result != DP_RESULT.OK)
			{
				_state = PresentMenuState.Selecting;
				ShowPresentRecvError(result);
			}
			else
			{
				UpdateInfo();
				_state = PresentMenuState.Selecting;
				// Passing true selects the except-cards text and compares against the item total
				// instead of the full count.
				ShowPresentRecvNumMessage(true);
			}
			_state = PresentMenuState.Selecting;
		},
		                                _lastReceivedList.ToArray());
	}

	/// <summary>
	/// プレゼント受け取り要求
	/// </summary>
	public void OnClickReceive(PresentInfoItem item)
	{
		// 選択待ちじゃなければ何もせず終了
		if (_state != PresentMenuState.Selecting)
		{
			return;
		}

		// チェックボックス選択時は何もしない
		if (_checkedItemNum > 0)
		{
			// Tapping a single row is ignored while any checkbox is ticked, so the checked
			// selection takes priority.
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_state = PresentMenuState.Receive;

		// プレゼント受け取り
		SequenceManager.ShowProgressIcon(true);

		// 画面遷移かダイアログ出すかのチェックを行う
		SeqReward.ClearNewCardList();
		// Sends a request for this one present only.
		long[] idxList = new long[1];
		PresentInfo info = item.GetPresentInfo();
		idxList[0] = info.idx;
		DataManager.accessor.receivePresent(delegate(DP_RESULT result)
		{
			SequenceManager.ShowProgressIcon(false);

			// オブジェクトが無効なら無視
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null)
			{
				return;
			}

			if (result != DP_RESULT.OK)
			{
				_state = PresentMenuState.Selecting;
				ShowPresentRecvError(result);
			}
			else
			{
				// カード情報を更新
				UpdateInfo();
				// A card leads to Reward when the new-card list has entries, and otherwise to an
				// error dialog naming the present. Any other present shows a received dialog whose
				// close removes its row.
				if (info.data.isCardType && SeqReward.GetCardListNum() > 0)
				{
					SoundManager.GetBgmPlayer().FadeOut(0.5f);
					SequenceManager.ChangeSequence("Reward");
				}
				else if (info.data.isCardType)
				{
					CreateCommonDialog();
					_commonDialog.SetCommonDialog(delegate(bool param)
					{
						// オブジェクトが無効なら無視
						DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
						if (this == null)
						{
							return;
						}

						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						_commonDialog.Dismiss(true);
						_commonDialog = null;
						_state = PresentMenuState.Selecting;
						CreatePresentList();
					},
					                        PanelCommonDialog.TitleType.None,
					                        string.Empty,
					                        StrFormat.Replace(Localization.instance.Get("ID_MSG_CANT_ACCEPT_PRESENT_UNKNOWN_ERROR"), info.name, info.name.GetJosa("을", "를")),
					                        true,
					                        false);
				}
				else
				{
					CreateCommonDialog();
					_commonDialog.SetCommonDialog(delegate(bool param)
					{
						// オブジェクトが無効なら無視
						DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
						if (this == null)
						{
							return;
						}

						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						_commonDialog.Dismiss(true);
						_commonDialog = null;

						// The received row's position decides which rows slide; Adjust in Update
						// then moves every row after it up by one cellHeight.
						int index = _presentItems.IndexOf(item);
						// 最下部の場合は単純にリスト再描画だけして終了
						if (index >= _presentItems.Count)
						{
							_state = PresentMenuState.Selecting;
							CreatePresentList();
						}
						// その他の場合は後続の項目を詰める
						else
						{
							_state = PresentMenuState.Adjust;
							// The row leaves the list before ResetListItems runs, so the edge
							// limits are applied to the new first and last rows.
							_presentItems.Remove(item);
							item.DestroyItem();
							_adjustIdx = index;
							_adjustLen = _listGrid.cellHeight;
							ResetListItems();
							_numPresent.text = StrFormat.Replace(Localization.instance.Get("ID_MSG_PRESENT_COUNT"), _presentItems.Count.ToString());
						}
					},
					                        PanelCommonDialog.TitleType.None,
					                        string.Empty,
					                        StrFormat.Replace(Localization.instance.Get("ID_MSG_RECEIVE_ITEM"), info.name, info.name.GetJosa("을", "를")),
					                        true,
					                        false);
					_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
				}
			}
		},
		                                idxList);
	}

	/// <summary>
	/// リスト項目の端別リスト制限を再設定する。
	/// </summary>
	private void ResetListItems()
	{
		// Same edge rule as CreatePresentList; a list with one row gets limit 0.
		for (int i = 0; i < _presentItems.Count; i++)
		{
			if (i == 0 || i == _presentItems.Count - 1)
			{
				// 端の場合は移動制限なし
				_presentItems[i].SetListLimitPos(0f);
			}
			else
			{
				// 端以外は制限あり
				_presentItems[i].SetListLimitPos(_listBorderY);
			}
		}
	}

	/// <summary>
	/// 選択項目の受け取りボタンが押された時の挙動
	/// </summary>
	private void OnClickReceiveSelected()
	{
		// 選択待ちじゃなければ何もせず終了
		if (_state != PresentMenuState.Selecting)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_state = PresentMenuState.Receive;

		// プレゼント受け取り
		SequenceManager.ShowProgressIcon(true);

		// 受け取ろうとしてるメッセージを作る
		_lastReceivedList.Clear();
		PresentInfo info;
		bool cardFlag = false;
		// Checked rows are gathered in list order up to present_recv, and the new-card list is
		// cleared only when a card is among them.
		foreach (PresentInfoItem tempInfoItem in _presentItems)
		{
			if (tempInfoItem.IsChecked())
			{
				info = tempInfoItem.GetPresentInfo();
				_lastReceivedList.Add(info.idx);
				if (info.data.isCardType)
				{
					cardFlag = true;
				}

				if (_lastReceivedList.Count >= DataManager.config.present_recv)
				{
					break;
				}
			}
		}
		if (cardFlag)
		{
			SeqReward.ClearNewCardList();
		}

		// プレゼント受取通信
		DataManager.accessor.receivePresent(delegate(DP_RESULT result)
		{
			SequenceManager.ShowProgressIcon(false);

			// オブジェクトが無効なら無視
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null)
			{
				return;
			}

			if (result != DP_RESULT.OK)
			{
				_state = PresentMenuState.Selecting;
				ShowPresentRecvError(result);
			}
			else
			{
				bool presentCard = false;

				// カード情報を更新
				UpdateInfo();

				// カウント求める
				_lastPresentRecv = _lastReceivedList.Count;
				_lastPresentCount = _presentItems.Count;
				_lastPresentItemCount = 0;
				_lastPresentCardCount = 0;
				// Counters here add up only the checked rows, which OnClickCheckBox keeps at or
				// below present_recv, so they match what was sent.
				foreach (PresentInfoItem tempInfoItem in _presentItems)
				{
					if (tempInfoItem.IsChecked())
					{
						info = tempInfoItem.GetPresentInfo();
						if (info.data.isCardType)
						{
							if (SeqReward.GetCardListNum() > 0)
							{
								presentCard = true;
							}
							_lastPresentCardCount += info.data.val;
						}
						else
						{
							_lastPresentItemCount += info.data.val;
						}
					}
				}

				if (presentCard)
				{
					// カードゲット画面を実行
					SoundManager.GetBgmPlayer().FadeOut(0.5f);
					SequenceManager.ChangeSequence("Reward");
				}
				else
				{
					// アイテム受取成功のみ
					_state = PresentMenuState.Selecting;
					ShowPresentRecvNumMessage(false);
				}
			}
			_state = PresentMenuState.Selecting;
		},
		                                _lastReceivedList.ToArray());
	}

	/// <summary>
	/// プレゼントアイテムのクリア
	/// </summary>
	private void DestroyItems()
	{
		foreach (PresentInfoItem tempInfoItem in _presentItems)
		{
			tempInfoItem.DestroyItem();
		}
		_presentItems.Clear();
	}

	/// <summary>
	/// オブジェクト消滅時に呼ばれる処理
	/// </summary>
	protected void OnDestroy()
	{
		// Leaving the screen unloads assets that are no longer referenced and forces a garbage
		// collection.
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	/// <summary>
	/// マップ画面に戻る
	/// </summary>
	private void Back()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		ReturnToMap();
	}

	/// <summary>
	/// マップ画面に戻る
	/// </summary>
	private void ReturnToMap()
	{
		_state = PresentMenuState.Max;

		// 別の画面に遷移するだけなら、元の画面に戻れるようにプレゼント情報をクリア
		ClearPresentCounts();
		// The counters are cleared and the remaining row count is written to the player data
		// before switching to the map.
		DataManager.user.player.presentCnt = _presentItems.Count;
		SequenceManager.ChangeSequence("Map");
	}

	/// <summary>
	/// 共通ダイアログ生成処理
	/// </summary>
	private void CreateCommonDialog()
	{
		// Only one dialog exists at a time: if one is already open the call keeps it, and only the
		// assertion reports the clash. The name Panel_Common is what Update looks for to ignore
		// the back key.
		DebugUtils.Assert(_commonDialog == null, "既に何かのCommonDialogが出ているようですよ！！");
		if (_commonDialog == null)
		{
			GameObject obj = NGUITools.AddChild(_nullCommonDialog, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			obj.name = "Panel_Common";
			_commonDialog = obj.GetComponent<PanelCommonDialog>();
		}
	}

	/// <summary>
	/// チェックボックスのチェックが切り替わった時の処理。
	/// </summary>
	/// <param name="isChecked">チェック項目か</param>
	private void OnClickCheckBox(bool isChecked)
	{
		// チェック数を変更
		if (isChecked)
		{
			// The count never drops below zero; unchecking at zero changes nothing except the
			// refresh below.
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_checkedItemNum++;
		}
		else if (_checkedItemNum > 0)
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			_checkedItemNum--;
		}
		// The label shows the checked count over the per-request cap, for example 3/10.
		_numSelected.text = _checkedItemNum.ToString() + "/" + DataManager.config.present_recv.ToString();

		// 色を変更
		if (_checkedItemNum >= DataManager.config.present_recv)
		{
			_numSelected.color = Color.red;
		}
		else
		{
			_numSelected.color = Color.black;
		}

		// チェック数によってチェックを回避し、いくつかチェックできないようにする
		if (_checkedItemNum >= DataManager.config.present_recv)
		{
			// At the cap every unchecked box is disabled so no more can be ticked, and below it
			// they are all enabled again. Example: cap 10 with 10 checked turns the label red and
			// locks the remaining boxes.
			for (int i = 0; i < _presentItems.Count; i++)
			{
				if (!_presentItems[i].IsChecked())
				{
					_presentItems[i].EnableCheckBox(false);
				}
			}
		}
		else
		{
			for (int i = 0; i < _presentItems.Count; i++)
			{
				if (!_presentItems[i].IsChecked())
				{
					_presentItems[i].EnableCheckBox(true);
				}
			}
		}

		// 選択項目受取ボタンの制御
		if (_checkedItemNum > 0)
		{
			// While any box is checked, only the selected-receive button works, and its tween
			// plays once when it first appears. With none checked, the other two buttons come back
			// and it is hidden.
			_btnGetSelected.isEnabled = true;
			_btnGetExceptCard.isEnabled = false;
			_btnGetAll.isEnabled = false;
			if (!_nullBtnGetSelected.gameObject.activeSelf)
			{
				_nullBtnGetSelected.gameObject.SetActive(true);
				_nullBtnGetSelected.Play(true);
			}
		}
		else
		{
			_btnGetSelected.isEnabled = false;
			_btnGetExceptCard.isEnabled = true;
			_btnGetAll.isEnabled = true;
			if (_nullBtnGetSelected.gameObject.activeSelf)
			{
				_nullBtnGetSelected.Reset();
				_nullBtnGetSelected.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// チェックボックス状態をクリアする。
	/// </summary>
	private void ClearCheckBox()
	{
		// Untick and re-enable every box and restore the same button layout that OnClickCheckBox
		// uses at zero checked.
		_checkedItemNum = 0;
		if (_presentItems != null)
		{
			for (int i = 0; i < _presentItems.Count; i++)
			{
				_presentItems[i].SetChecked(false);
				_presentItems[i].EnableCheckBox(true);
			}
		}
		_numSelected.text = _checkedItemNum.ToString() + "/" + DataManager.config.present_recv.ToString();
		_btnGetSelected.isEnabled = false;
		_btnGetSelected.UpdateColor(false, true);
		_btnGetAll.isEnabled = true;
		_btnGetAll.UpdateColor(true, true);
		_btnGetExceptCard.isEnabled = true;
		_btnGetExceptCard.UpdateColor(true, true);
		_nullBtnGetSelected.Reset();
		_nullBtnGetSelected.gameObject.SetActive(false);
	}
}
