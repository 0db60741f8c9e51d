/*
 * Builds a scrolling list of the player's held items from DataManager user data and lets the
 * player read about each item or use it. InitItemList reuses the ItemListItem rows from the
 * previous build, creates rows only when more are needed, and destroys any surplus. A tapped row
 * goes to OnTapItem, which composes a description for that item kind and opens either an info
 * dialog (SetItemInfo, SetStoneInfo) or a confirm-to-use dialog (UseRecoverItem). Confirming calls
 * one of the request wrappers (RecoverAP, RecoverSoul, UseItem, UseConquestItem,
 * EntryBraveryTime). Their callbacks dismiss the still-open dialog and usually rebuild the list.
 * All paths share the single _commonDialog field: CreateCommonDialog builds a dialog only when the
 * field is null, and every close path nulls it so the next request gets a fresh dialog.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelItemList : MonoBehaviour
{
	public GameObject _msgItemNone = null;	// アイテムがない時のメッセージ
	public UIDraggablePanel _dragPanel = null;	// ドラッグパネル
	public UIGrid _listRoot = null;	// 親

	private PanelCommonDialog _commonDialog = null;
	private PanelWebDialog _webDialog = null;

	/// <summary>
	/// Rows currently under _listRoot, in display order. When the player has soul stones, index 0
	/// is the soul stone row; InitItemList reuses entries by index.
	/// </summary>
	private List<ItemListItem> _listItems = null;
	/// <summary>
	/// Computed in Awake. It is given to every regular row, then overwritten with 0 for the first
	/// and last rows.
	/// </summary>
	private float _listBorderY = 0f;	// リストのしきりのローカル座標


	void Awake()
	{
		_commonDialog = null;				// ダイアログクラス

		_listItems = new List<ItemListItem>();	// リスト作成

		GameObject UI_Root = GameObject.Find("UI_Root");
		if (UI_Root != null)
		{
			// The 400-unit border is scaled by UI_Root's y scale; for example, a scale of 0.5
			// gives 200.
			_listBorderY = 400f * UI_Root.transform.localScale.y;
		}
		else
		{
			// Without a UI_Root the border is 0, the same value the first and last rows receive.
			_listBorderY = 0f;
		}
	}

	/// <summary>
	/// アイテムリストを初期化する
	/// </summary>
	public void InitItemList()
	{
		// ユーザーパラメータを取得
		int nKeyStoneMax = DataManager.user.player.soulStone;
		// Indexed by item code; index 0 is never listed because the loop below starts at 1.
		int[] nItemData = DataManager.user.player.item;

		GameObject charObj = null;
		ItemListItem charItem = null;
		// Row count from the previous build. Rows below this index are reused, rows past it are
		// created, and rows from nCount up to this value minus one are destroyed at the end.
		int nCountMax = _listItems.Count;
		// Number of rows filled so far; it is also the index of the next row to fill.
		int nCount = 0;

		GameObject tScrollBase = _listRoot.gameObject;
		// The prefab is loaded only when a new row actually has to be created.
		GameObject tPrehab = null;

		// 契約書あり
		if (nKeyStoneMax > 0)
		{
			// 作成時
			if (0 == nCountMax)
			{
				// アイテムオブジェクトを生成(初回のみ)
				if (tPrehab == null)
				{
					tPrehab = Resources.Load("2D/Prefab/Option/ItemListItem") as GameObject;
				}
				charObj = NGUITools.AddChild(tScrollBase, tPrehab);

				// リストを作成する
				charObj.name = "ItemListItem_000";
				charItem = charObj.GetComponent<ItemListItem>();
				_listItems.Add(charItem);
			}
			else
			{
				// Row 0 is reinitialised as the soul stone row even if it showed a regular item
				// last time.
				charItem = _listItems[0];
			}

			// 設定
			charItem.InitSoulStone(gameObject, nKeyStoneMax);
			nCount++;
		}

		// Worked case: previous build had 3 rows, soul stones present (nCount 1), and two items
		// with a positive count. Rows 1 and 2 are reused, nCount ends at 3 and nothing is
		// destroyed. If only one item remains next time, nCount ends at 2 and row 2 is destroyed
		// below.
		for (int i = 1; i < nItemData.Length; i++)
		{
			// アイテムコードが10,11,12は敵を倒した時にしか使わないので、
			// リストから外す
			if (i == (int)ItemCode.COIN_01 || i == (int)ItemCode.COIN_02 || i == (int)ItemCode.COIN_03)
			{
				continue;
			}

			// 灼熱の太陽の紋章を持っていなければリストから外す
			if (i == (int)ItemCode.STAMINA_02 && (DataManager.cover == null || !DataManager.cover.isOpen))
			{
				continue;
			}

			// The statue row stays listed while the player's statue effect is active, even when
			// its count is 0.
			bool affect = (i == (int)ItemCode.STATUE_01 && DataManager.user.player.onStatueAffect) ? true : false;

			if (nItemData[i] > 0 || affect)
			{
				if (nCount >= nCountMax)
				{
					// アイテムオブジェクトを生成(初回のみ)
					if (tPrehab == null)
					{
						tPrehab = Resources.Load("2D/Prefab/Option/ItemListItem") as GameObject;
					}
					charObj = NGUITools.AddChild(tScrollBase, tPrehab);

					// リストを作成する
					charObj.name = string.Format("ItemListItem_{0:D3}", nCount);
					charItem = charObj.GetComponent<ItemListItem>();
					_listItems.Add(charItem);
				}
				else
				{
					charItem = _listItems[nCount];
				}

				// 設定
				charItem.InitItem(gameObject, i, nItemData[i]);
				// Only regular rows get the border here; the soul stone row gets a limit position
				// only through the first/last override below.
				charItem.SetListLimitPos(_listBorderY);
				nCount++;
			}
		}

		// まだRemoveしていなければ全部消す
		for (int i = (nCountMax - 1); i >= nCount; i--)
		{
			GameObject destroyObj = _listItems[i].gameObject;
			DestroyImmediate(destroyObj);
			_listItems.RemoveAt(i);
		}

		if (nCount == 0)
		{
			// しきり非表示、アイテム無しメッセージ表示、アイテムリスト非表示
			_listRoot.gameObject.SetActive(false);
			_msgItemNone.SetActive(true);
		}
		else
		{
			// The first and last rows use 0 instead of the border; with a single row, both calls
			// hit the same row.
			_listItems[0].SetListLimitPos(0f);
			_listItems[nCount - 1].SetListLimitPos(0f);

			// 表示反映
			_msgItemNone.SetActive(false);
			_listRoot.gameObject.SetActive(true);
			// Lays out the grid children, then resets the drag panel to its start position with
			// the spring motion turned off.
			_listRoot.Reposition();
			_dragPanel.DisableSpring();
			_dragPanel.ResetPosition();
		}
	}

	/// <summary>
	/// Reached with the tapped row. The soul stone row gets its own dialog; every other row is
	/// dispatched on its item code.
	/// </summary>
	void OnTapItem(ItemListItem item)
	{
		// 契約書ならダイアログ表示
		if (item.IsSoulStone())
		{
			SetStoneInfo(item);
		}
		else
		{
			ItemCode itemCode = (ItemCode)item.GetItemId();
			// アイテムごとにダイアログの内容の説明文を出し分け
			switch (itemCode)
			{
				case ItemCode.STAMINA_01:
				case ItemCode.GUTS_01:
				case ItemCode.STAMINA_02:
				case ItemCode.GUTS_02:
				case ItemCode.STAMINA_03:
					{
						// The text is the shared usage header plus a per-item body. GUTS_02 falls
						// through to the last else branch.
						string info_text = Localization.instance.Get("ID_DESC_STAMINA_USE");
						if (itemCode == ItemCode.STAMINA_01)
						{
							info_text += Localization.instance.Get("ID_DESC_STAMINA_01");
						}
						else if(itemCode == ItemCode.STAMINA_02)
						{
							info_text += Localization.instance.Get("ID_DESC_STAMINA_02");
						}
						else if(itemCode == ItemCode.STAMINA_03)
						{
							info_text += "恢复少许AP哟！\n\n";
						}
						else if(itemCode == ItemCode.GUTS_01)
						{
							info_text += "可以恢复３点魂力的不可思议的果实。\n\n";
						}
						else
						{
							info_text += Localization.instance.Get("ID_DESC_GUTS_01");
						}

						// 使用できるかどうかで分岐
						if (item.IsUseable())
						{
							// 使用できる
							UseRecoverItem(item, info_text);
						}
						else
						{
							// 使用できない（システムダイアログタイプ3）
							// ソウル、スタミナの上限値取得
							if (itemCode == ItemCode.STAMINA_01 || itemCode == ItemCode.STAMINA_02 || itemCode == ItemCode.STAMINA_03)
							{
								int nowStaminaMax = DataManager.user.player.staminaMax;
								// Both arguments are staminaMax, so the message shows a full
								// gauge; for example, 120 is passed for both placeholders.
								info_text += StrFormat.Replace(Localization.instance.Get("ID_MSG_CUR_AP"), nowStaminaMax.ToString(), nowStaminaMax.ToString());
								// Appended only when no fever mode is active.
								if (itemCode == ItemCode.STAMINA_02 && DataManager.cover.feverMode == FeverType.None)
								{
									info_text += Localization.instance.Get("ID_MSG_NOW_NOT_FEVERTIME");
								}
							}
							else
							{
								int nowSoulMax = DataManager.user.player.powerMax;
								// As with stamina, the maximum fills both placeholders.
								info_text += StrFormat.Replace(Localization.instance.Get("ID_MSG_CUR_SOUL"), nowSoulMax.ToString(), nowSoulMax.ToString());
							}
							SetItemInfo(item, info_text);
						}
					}
					break;

				// 復刻のカードロケット,うるおいと恵みの雨
				case ItemCode.REVIVAL_01:
				case ItemCode.REVIVAL_02:
					{
						string info_text = Localization.instance.Get("ID_DESC_REVIVAL");
						SetItemInfo(item, info_text);
					}
					break;

				// チケット
				case ItemCode.TICKET_01:
				case ItemCode.TICKET_02:
				case ItemCode.TICKET_03:
					{
						string info_text = Localization.instance.Get("ID_DESC_TICKET");
						SetItemInfo(item, info_text);
					}
					break;

				// 輝石のリング
				case ItemCode.RING_01:
					{
						string info_text = Localization.instance.Get("ID_DESC_RING_01");
						SetItemInfo(item, info_text);
					}
					break;

				// いとおしさの記憶
				case ItemCode.COIN_04:
					{
						string info_text = "挑战游乐场的时候\n";
						info_text += "可以使用哟！";
						SetItemInfo(item, info_text);
					}
					break;

				// 名誉の証
				case ItemCode.HORNOR_01:
					{
						string info_text = "讨伐战商店可以在交换道具或\n";
						info_text += "卡片时使用哟。";
						SetItemInfo(item, info_text);
					}
					break;

				// 勇気の笛,勇気の水笛
				case ItemCode.PIPE_01:
				case ItemCode.PIPE_02:
					{
						string info_text = "使用的话，";
						if (itemCode == ItemCode.PIPE_01)
						{
							info_text += "可以恢复３点勇气点的不可思议的笛子。\n\n";
						}
						// 勇気の水笛
						else if (itemCode == ItemCode.PIPE_02)
						{
							info_text = info_text + NGUIFontColorTag.red + "ＢＲＡVＥＬY　TＩＭＥ[-]启动。\n";
							info_text += "ＢＲＡVＥＬY　TＩＭＥ中\n";
							info_text += "・可以不消耗勇气点挑战讨伐，\n　保持全力攻击\n";
							info_text += "・战斗中所获得的名誉点数增加\n";
							info_text += "・ＢＲＡVＥＬY　TＩＭＥ结束后，勇气点全部恢复\n\n";
						}

						if (item.IsUseable())
						{
							UseRecoverItem(item, info_text);
						}
						else
						{
							// Shows cmdMax as both the current and the maximum value.
							int iPointMax = DataManager.conquest.getCurrentCoquestEventData().cmdMax;
							info_text += "（现在的勇气点 " + iPointMax + "/" + iPointMax + "）";
							SetItemInfo(item, info_text);
						}
					}
					break;

				// 事件アイテム(合宿島珍道中)
				case ItemCode.STATUE_01:
					{
						string time = string.Empty;
						// The value is compared with second counts: 86400 gives 1 plus the day
						// label, 7200 gives 2 plus the hour label, and 1800 gives 30 plus the
						// minute label. Integer division truncates, so 5400 shows 1 hour.
						int timeMin = DataManager.config.exp_up;

						if (timeMin >= 24 * 60 * 60)
						{
							time = (timeMin / (24 * 60 * 60)) + Localization.instance.Get("ID_UI_DAILY");
						}
						else if (timeMin >= 60 * 60)
						{
							time = (timeMin / (60 * 60)) + Localization.instance.Get("ID_UI_TIME");
						}
						else
						{
							time = (timeMin / 60) + Localization.instance.Get("ID_UI_DURING_MINUTE");
						}

						string info_text = StrFormat.Replace(Localization.instance.Get("ID_DESC_STATUE_01"), time);

						// 使用できるかどうかで分岐
						if (item.IsUseable())
						{
							// 使用できる
							info_text += "\n\n";
							UseRecoverItem(item, info_text);
						}
						else
						{
							// 使用できない
							SetItemInfo(item, info_text);
						}
					}
					break;

				default:
					{
						// 1001～　抽選券
						if ((int)itemCode >= (int)ItemCode.SP_TICKET_01)
						{
							string playse = string.Empty;					// プレイスの名前

							// プレイス種別IDが7と8のときは、
							// ずれるので調整する
							int nPlaceID = (int)itemCode - (int)ItemCode.SP_TICKET_01;
							if (nPlaceID == 7 || nPlaceID == 8)
							{
								playse = DataManager.map.getCharaPlaceName(nPlaceID + 1);
							}
							else
							{
								playse = DataManager.map.getCharaPlaceName(nPlaceID);
							}

							string info_text = playse + "中可以抽取\n";
							info_text += "ＳＲ以上的卡片哟！";
							SetItemInfo(item, info_text);
						}
					}
					break;
			}
		}
	}

	/// <summary>
	/// Opens an OK-only info dialog. Closing it plays the touch sound, dismisses the dialog, clears
	/// the shared field, and re-enables the tapped row's button.
	/// </summary>
	void SetItemInfo(ItemListItem item, string msg)
	{
		CreateCommonDialog();

		_commonDialog.SetCommonDialog((ret) =>
		{
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			// Unity's overloaded == returns true for a destroyed component, so a callback that
			// arrives after this panel is destroyed exits here.
			if (this == null) return;
			
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_commonDialog.Dismiss(true);
			_commonDialog = null;

			item.EnableButton(true);
			return;
		},
		PanelCommonDialog.TitleType.None,
		string.Empty,
		msg,
		true,
		false);

		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
	}

	/// <summary>
	/// Same close handling as SetItemInfo, but the cancel button is labelled as history. Pressing
	/// it (ret false) also opens a web view of the soul stone history page.
	/// </summary>
	void SetStoneInfo(ItemListItem item)
	{
		string msg = Localization.instance.Get("ID_DESC_SOULSTONE");

		CreateCommonDialog();

		_commonDialog.SetCommonDialog((ret) =>
		{
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null) return;
			
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_commonDialog.Dismiss(true);
			_commonDialog = null;

			item.EnableButton(true);

			if (!ret)
			{
				// 履歴表示
				CreateWebDialog();
				// The web dialog clears its own field when closed, so CreateWebDialog builds a new
				// one next time.
				_webDialog.SetWebViewDialog((sel) =>
				{
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if (this == null) return;

					_webDialog.Dismiss(true);
					_webDialog = null;
					return;
				},
				Localization.instance.Get("ID_UI_SOULSTONE_HISTORY"),
				DataManager.accessor.getWebURL("web/support/stone_info"));
			}
			return;
		},
		PanelCommonDialog.TitleType.None,
		string.Empty,
		msg,
		true,
		true);

		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		_commonDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_HISTORY"));
	}

	// 回復アイテムを使用する
	void UseRecoverItem(ItemListItem item, string effectInfo)
	{
		// もう使い終わっているかどうかをチェック
		// (通信中に使用終わってると、次ボタン押して使おうとするので）
		// 果実は効果切れてないかどうか、太陽の紋章はFEVERタイムが終わってないかどうか
		int itemId = item.GetItemId();
		// The message is built in order: the description passed in, an optional fever note, the
		// use prompt, and then the current gauge for the item's kind.
		string useMsg = effectInfo;
		bool fever = false;
		// The fever state is captured when the dialog opens; the confirm callback compares it with
		// the state at confirm time.
		if (itemId == (int)ItemCode.STAMINA_02)
		{
			if (DataManager.cover.feverMode == FeverType.GreatFever)
			{
				useMsg += Localization.instance.Get("ID_MSG_GREAT_FEVER");
				fever = true;
			}
			else if (DataManager.cover.feverMode == FeverType.Fever)
			{
				useMsg += Localization.instance.Get("ID_MSG_FEVER");
				fever = true;
			}
		}
		// The item name fills the prompt twice: once as the name itself, and once as the particle
		// GetJosa picks from the two alternatives for that name.
		useMsg += StrFormat.Replace(Localization.instance.Get("ID_MSG_USER_ITEM"),	DataManager.item.GetName(itemId), System.KoreanStringExtension.GetJosa(DataManager.item.GetName(itemId), "을", "를"));

		// ソウルかスタミナ
		if (itemId == (int)ItemCode.STAMINA_01 ||
			itemId == (int)ItemCode.STAMINA_02 ||
			itemId == (int)ItemCode.STAMINA_03)
		{
			int nowStamina = DataManager.user.player.staminaNow;
			int nowStaminaMax = DataManager.user.player.staminaMax;
			useMsg += StrFormat.Replace(Localization.instance.Get("ID_MSG_CUR_AP"), nowStamina.ToString(), nowStaminaMax.ToString());
			// Only STAMINA_02 adds the not-fever note, and only when neither fever mode was active
			// at open time.
			if (itemId == (int)ItemCode.STAMINA_02 && !fever)
			{
				useMsg += Localization.instance.Get("ID_MSG_NOW_NOT_FEVERTIME");
			}
		}
		else if (itemId == (int)ItemCode.GUTS_01 ||
				 itemId == (int)ItemCode.GUTS_02)
		{
			int nowSoul = DataManager.user.player.powerNow;
			int nowSoulMax = DataManager.user.player.powerMax;
			useMsg += StrFormat.Replace(Localization.instance.Get("ID_MSG_CUR_SOUL"), nowSoul.ToString(), nowSoulMax.ToString());
		}
		else if (itemId == (int)ItemCode.PIPE_01 ||
				 itemId == (int)ItemCode.PIPE_02)
		{
			int nowPoint = DataManager.conquest.braveNow;
			int nowPointMax = DataManager.conquest.getCurrentCoquestEventData().cmdMax;
			useMsg += "（现在的勇气点 " + nowPoint + "/" + nowPointMax + "）";
		}

		CreateCommonDialog();
		// sel is true for the use button and false for quit. The dialog stays open on the success
		// paths until the request callback dismisses it.
		_commonDialog.SetCommonDialog((sel) =>
		{
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null) return;

			if (sel)
			{
				// OK 使用する
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				// STAMINA_02 is deliberately absent here; it goes to the fever-check branch below.
				if (itemId == (int)ItemCode.STAMINA_01 ||
					itemId == (int)ItemCode.STAMINA_03)
				{
					RecoverAP(itemId);
				}
				else if (itemId == (int)ItemCode.GUTS_01 ||
						 itemId == (int)ItemCode.GUTS_02)
				{
					RecoverSoul(itemId);
				}
				// FEVERチェックありなアイテム
				else if (itemId == (int)ItemCode.STAMINA_02 || 
						 itemId == (int)ItemCode.STATUE_01)
				{
					bool bItemUsable = item.IsUseable();	// 使用可能かどうか
					// feverチェックアイテムならfeverかどうか
					bool curfever = false;
					// Stays 0 for STATUE_01, and becomes 1 for STAMINA_02 only when the fever
					// state did not change between open and confirm.
					int checkfaver = 0;
					if (itemId == (int)ItemCode.STAMINA_02)
					{
						curfever = (DataManager.cover != null) && (DataManager.cover.feverMode != FeverType.None);
						if (fever == curfever)
						{
							checkfaver = 1;	// ここでチェック
						}
					}

					// Trace: STAMINA_02 opened during Fever (fever true) and confirmed after it
					// ended (curfever false) is a mismatch, so the else branch shows the
					// end-of-fever message. Opened and confirmed outside fever, both values are
					// false, so UseItem gets a parameter of 1.
					if (bItemUsable && itemId == (int)ItemCode.STATUE_01)
					{
						UseItem(itemId, checkfaver);
					}
					else if (fever == curfever && itemId == (int)ItemCode.STAMINA_02)
					{
						UseItem(itemId, checkfaver);
					}
					else
					{
						// No request will run on this path, so the dialog must be dismissed here
						// instead of in a request callback.
						_commonDialog.Dismiss(true);
						_commonDialog = null;
						// 使用できません
						useMsg = Localization.instance.Get("ID_MSG_CANT_USE_ITEM_2");
						if (itemId == (int)ItemCode.STAMINA_02 && curfever == false)
						{
							useMsg = Localization.instance.Get("ID_MSG_END_OF_FEVER_TIME");
						}
						SequenceManager.SetErrorWindow((isOK) =>
						{
							DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
							if (this == null) return;
							
							item.EnableButton(true);
							return;
						},
						useMsg,
						Localization.instance.Get("ID_UI_OK"),
						null);
					}
				}
				// かんたん勇気の水笛
				else if (itemId == (int)ItemCode.PIPE_01)
				{
					// The simple pipe restores points through recoverCP.
					UseConquestItem(itemId);
				}
				// 勇気の水笛はコスト中だったら使用不可な使用
				else if (itemId == (int)ItemCode.PIPE_02)
				{
					// The water pipe starts bravery time instead of restoring points.
					EntryBraveryTime();
				}
			}
			else
			{
				// Cancelling closes the dialog and re-enables the row, with no request sent.
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				_commonDialog.Dismiss(true);
				_commonDialog = null;

				item.EnableButton(true);
			}
			return;
		},
		PanelCommonDialog.TitleType.None,
		string.Empty,
		useMsg,
		true,
		true);

		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_USE"));
		_commonDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_QUIT"));
	}

	void CreateCommonDialog()
	{
		// ダイアロッグ作成
		if (_commonDialog == null)
		{
			// Created as a sibling of this panel, under its parent, with its local z set to -10.
			// An existing dialog is reused untouched.
			GameObject dialogObj = NGUITools.AddChild(transform.parent.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			dialogObj.name = "Panel_Common";
			Vector3 localPos = dialogObj.transform.localPosition;
			localPos.z = -10;
			dialogObj.transform.localPosition = localPos;
			_commonDialog = dialogObj.GetComponent<PanelCommonDialog>();
		}
	}

	void CreateWebDialog()
	{
		// ダイアロッグ作成
		if (_webDialog == null)
		{
			// Unlike the common dialog, this is instantiated at the scene root rather than under
			// the NGUI parent.
			GameObject Web_object = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
			Web_object.name = "Panel_Web";
			_webDialog = Web_object.GetComponent<PanelWebDialog>();
		}
	}

	// AP回復アイテムを使う
	void RecoverAP(int useItemID)
	{
		// プログレスアイコン貼る
		SequenceManager.ShowProgressIcon(true);
		
		// The progress icon is hidden first in the callback, before the destroyed check, so it is
		// cleared even if the panel is gone. The callback then closes the confirm dialog left open
		// by UseRecoverItem. Success rebuilds the list; an error shows a message and rebuilds
		// after OK.
		DataManager.accessor.recoverAP((res) =>
		{
			// プログレスアイコンけす
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null) return;
			
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// OK
			if (res == DP_RESULT.DPE_NOERROR)
			{
				// アイテムのリストを再描画
				InitItemList();
			}
			// Error
			else
			{
				string resultMessage = Localization.instance.Get("ID_MSG_CANT_AP_RECOVER_BY_ITEM");
				// Both the full-stamina and too-many-items results share the AP-max message; any
				// other error keeps the generic one.
				if (res == DP_RESULT.ERR_USER_FULL_STAMINA ||
					res == DP_RESULT.ERR_TOO_MANY_RECOVER_ITEM)
				{
					resultMessage = Localization.instance.Get("ID_MSG_AP_MAX");
				}
				SequenceManager.SetErrorWindow((isOK) =>
				{
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if (this == null) return;
					
					// アイテムのリストを再描画
					InitItemList();
					return;
				},
				resultMessage,
				Localization.instance.Get("ID_UI_OK"),
				null);
			}

		}, ITEMUSE_TYPE.USE_ITEM, useItemID, 1);
	}

	// Soul回復アイテムを使う
	void RecoverSoul(int itemId)
	{
		// プログレスアイコン貼る
		SequenceManager.ShowProgressIcon(true);
		
		// Same flow as RecoverAP, but the request is called without the trailing 1 argument.
		DataManager.accessor.recoverBP((res) =>
		{
			// プログレスアイコンけす
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null) return;
			
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// OK
			if (res == DP_RESULT.DPE_NOERROR)
			{
				// アイテムのリストを再描画
				InitItemList();
			}
			// Error
			else
			{
				string resultMessage = Localization.instance.Get("ID_MSG_CANT_AP_RECOVER_BY_ITEM");
				// Only the full-power result gets the soul-max message.
				if (res == DP_RESULT.ERR_USER_FULL_POWER)
				{
					resultMessage = Localization.instance.Get("ID_MSG_SOUL_MAX");
				}
				SequenceManager.SetErrorWindow((isOK) =>
				{
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if (this == null) return;
					
					// アイテムのリストを再描画
					InitItemList();
					return;
				},
				resultMessage,
				Localization.instance.Get("ID_UI_OK"),
				null);
			}

		}, ITEMUSE_TYPE.USE_ITEM, itemId);
	}

	// アイテムを使用する
	void UseItem(int itemCode, int feverParam)
	{
		DataManager.accessor.useItem((res) =>
		{
			// プログレスアイコンけす
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null) return;
			
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// OK
			if (res == DP_RESULT.DPE_NOERROR)
			{
				// アイテムのリストを再描画
				InitItemList();
			}
			// Error
			else
			{
				string resultMessage = Localization.instance.Get("ID_MSG_ONE_MORE_SELECT");
				// A finished fever gets its own message; every other error asks the player to
				// select again.
				if (res == DP_RESULT.ERR_ITEM_FEVER_FINISHED)
				{
					resultMessage = Localization.instance.Get("ID_MSG_END_OF_FEVER_TIME");
				}
				SequenceManager.SetErrorWindow((isOK) =>
				{
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if (this == null) return;
					
					// アイテムのリストを再描画
					InitItemList();
					return;
				},
				resultMessage,
				Localization.instance.Get("ID_UI_OK"),
				null);
			}

		}, itemCode, feverParam);
	}

	// 勇気の水笛（簡易版）を使用する
	void UseConquestItem(int itemId)
	{
		SequenceManager.ShowProgressIcon(true);
		// Full points and other errors both show a message, then rebuild the list after OK.
		DataManager.accessor.recoverCP((res) =>
		{
			// プログレスアイコンけす
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) return;
			
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			
			if (res == DP_RESULT.DPE_NOERROR)
			{
				// アイテムのリストを再描画
				InitItemList();
			}
			else if (res == DP_RESULT.ERR_SUBJUGATION_FULL_CP)
			{
				SequenceManager.SetErrorWindow((isOK) =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) return;
					
					// アイテムのリストを再描画
					InitItemList();
					return;
				},
				"勇气点已经完全恢复，\n无法使用道具。",
				"OK",
				null);
			}
			else
			{
				SequenceManager.SetErrorWindow((isOK) =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) return;
					
					// アイテムのリストを再描画
					InitItemList();
					return;
				},
				"道具无法使用，\n勇气点没有恢复。\n请重新选择一次",
				"OK",
				null);
			}
		}, ITEMUSE_TYPE.USE_ITEM, itemId, 1);
	}

	// 勇気の水時を使用する
	void EntryBraveryTime()
	{
		SequenceManager.ShowProgressIcon(true);
		// On success the dialog shows the remaining bravery time. An unfinished entry quest shows
		// an info dialog without rebuilding the list. Other errors rebuild after OK.
		DataManager.accessor.entryBraveryTime((res) =>
		{
			// プログレスアイコンけす
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if (this == null) return;
			
			_commonDialog.Dismiss(true);
			_commonDialog = null;

			if (res == DP_RESULT.DPE_NOERROR)
			{
				int restTime = DataManager.conquest.braveryTime;
				int min = restTime / 60;
				int sec = restTime % 60;
				// For example, 125 seconds gives min 2 and sec 5, which formats as " 2：05":
				// minutes right-aligned to width 2, seconds zero-padded.
				string timestr = string.Format("{0,2}：{1:D2}", min, sec);

				SoundManager.GetSePlayer().PlaySE("SE_EVENT_OPEN");
				string text = "ＢＲＡVＥＬY　TＩＭＥ启动！\n";
				text += "趁现在不断开始讨伐战吧！\n\n";
				text = text + "剩余ＢＲＡVＥＬY　TＩＭＥ　" + timestr;
				// A new dialog is needed because the confirm dialog was dismissed just above.
				CreateCommonDialog();
				_commonDialog.SetCommonDialog((result) =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) return;
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					_commonDialog.Dismiss(true);
					_commonDialog = null;

					// アイテムのリストを再描画
					if (result)
					{
						// The list is rebuilt only when the dialog reports a true result.
						InitItemList();
					}
					return;
				}, PanelCommonDialog.TitleType.CommonBase, "ＢＲＡVＥＬY　TＩＭＥ开始！", text, true, false);

				_commonDialog.SetOKButtonTxt("OK");
			}
			else if (res == DP_RESULT.ERR_SUBJUGATION_BORDER_QUEST_NOT_FINISHED)
			{
				CreateCommonDialog();

				_commonDialog.SetCommonDialog((ok) =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) return;
					
					SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
					_commonDialog.Dismiss(true);
					_commonDialog = null;

					return;
				}
				,PanelCommonDialog.TitleType.None
				,string.Empty
				,"没有满足参加讨伐战活动的参加条件。\n请完成指定的任务\n达成讨伐战的参加条件。"
				,true
				,false);

				_commonDialog.SetOKButtonTxt("OK");
			}
			else
			{
				SequenceManager.SetErrorWindow((isOK) =>
				{
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if (this == null) return;
					
					// アイテムのリストを再描画
					InitItemList();
					return;
				},
				Localization.instance.Get("ID_MSG_ONE_MORE_SELECT"),
				"OK",
				null);
			}
		});
	}
}
