/*
 * Fills a grid with CardListItem objects built from the player's cards, reusing existing items and
 * destroying the surplus, then sets each item's select state from PartyManager. Items report taps
 * back as OnSelectItem, OnInfoItem and OnLockItem messages, handled by the list type set in
 * CreateCardList. Party and compose changes go to PartyManager, and notices go to the sequence
 * object by SendMessage. InitCardList must run before CreateCardList, since it supplies the party
 * manager and texture manager. A TweenPosition slides the panel, and _isIn blocks taps while it is
 * out.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The card list of the party and compose screens. What a tap on a card does follows the list type:
/// put it into or out of the party (Party_Other), into the slot chosen in the party list
/// (Party_Select), make it the compose base, pick it as a material, pick it for sale. It slides in and
/// out, and tells the receiver set by SetTweenEventReceiver when a slide ends.
/// </summary>
public class PanelCardList : MonoBehaviour
{
	public GameObject		_nullPanel;			// 表示物(隠すとき消す)
	public UIGrid			_grid;
	public UILabel			_txtTitle;
	public UILabel			_txtCost;
	public UILabel			_txtCardNum;
	public GameObject		_nullSortPanel;
	public UILabel			_txtSort;
	public TweenPosition	_tween;

	/// <summary>
	/// OnSelectSort uses the same parsed digit as the CardSortType value and as the index here, so
	/// this order must follow CardSortType.
	/// </summary>
	private static readonly string[] _sortName = { "入手顺", "等级", "稀有度", "COST", "攻击", "HP" };
	/// <summary>
	/// Indexed by (int)ListType in CreateCardList, so this order must follow ListType.
	/// </summary>
	private static readonly string[] _titleName = { "选择替换的卡片", "队伍编成", "选择基础卡片", "选择素材卡片", "选择出售的卡片" };

	private GameObject				_seqObj = null;
	private CardResourceManager		_texManager = null;
	private PartyManager			_partyManager = null;
	private PartyManager.ListType	_listType = PartyManager.ListType.Max;
	private bool					_isConquest = false;
	private int						_partyIdx = 0;
	private List<CardListItem>		_items = new List<CardListItem>();
	private GameObject				_tweenReceiver = null;
	private string					_tweenFunc = string.Empty;
	private bool					_isIn = false;
	private bool					_isHidden = false;
	/// <summary>
	/// While false, item taps (select, info, lock) are ignored.
	/// </summary>
	private bool					_isUpdate = true;

	private void Awake() {
		_nullSortPanel.SetActive(false);
		_tween.eventReceiver = gameObject;
		_tween.callWhenFinished = "OnTweenFinished";
		_tween.enabled = false;
	}

	public void InitCardList(GameObject seqObj, PartyManager partyManager, PartyManager.ListType type, bool isConquest) {
		_seqObj = seqObj;
		_texManager = NGUITools.FindInParents<CardResourceManager>(gameObject);
		_partyManager = partyManager;
		_listType = type;
		_isConquest = isConquest;
	}

	public void SetTweenEventReceiver(GameObject receiver, string funcName) {
		_tweenReceiver = receiver;
		_tweenFunc = funcName;
	}

	public PartyManager.ListType GetCurrentListType() {
		return _listType;
	}

	/// <summary>
	/// Builds the list of the type for the party: the character cards for the party lists, every card
	/// but the base for the compose and sale lists, ordered by the sort chosen.
	/// </summary>
	public void CreateCardList(PartyManager.ListType type, int partyIdx) {
		_listType = type;
		_partyIdx = partyIdx;
		_txtTitle.text = _titleName[(int)type];

		List<CardInfo> cards = new List<CardInfo>();
		if (DataManager.user.player.card != null) {
			foreach (CardInfo card in DataManager.user.player.card) {
				// Party and base lists hold only character cards; material and sale lists hold
				// every card except the current compose base.
				if (IsPartyList() || type == PartyManager.ListType.Compose_Base) {
					if (card.type != CardType.Chara) {
						continue;
					}
				} else if (_partyManager.GetComposeType(card) == PartyManager.ComposeType.Base) {
					continue;
				}
				cards.Add(card);
			}
		}
		SortCards(cards, PartyManager.GetSortType(_isConquest));

		// Items are reused by position, and Initialize overwrites whatever each one showed before.
		for (int i = 0; i < cards.Count; i++) {
			CardListItem item;
			if (i < _items.Count) {
				item = _items[i];
			} else {
				GameObject obj = NGUITools.AddChild(_grid.gameObject, Resources.Load("2D/Prefab/Party/CardListItem") as GameObject);
				item = obj.GetComponent<CardListItem>();
				_items.Add(item);
			}
			item.gameObject.name = string.Format("Card_{0:D4}", cards[i].idx);
			item.gameObject.SetActive(true);
			// Party lists build member data against the shown party; other lists use the main
			// party, so their tags show where each card stands in it.
			int mainIdx = IsPartyList() ? partyIdx : _partyManager.MainPartyIdx;
			PartyManager.MemberData memData = _partyManager.GetMemberDataFromIndex(cards[i].idx, mainIdx);
			item.Initialize(_texManager, _seqObj, memData);
			item.SetReceiver(gameObject);
			item.SetPartyTag(memData._type, memData._posIdx, false);
			item.EnableLockButton(IsPartyList());
		}
		// Surplus items are removed from the end, so the indices still to be visited stay valid.
		for (int i = _items.Count - 1; i >= cards.Count; i--) {
			NGUITools.Destroy(_items[i].gameObject);
			_items.RemoveAt(i);
		}
		_grid.Reposition();
		// Select states are set after layout, from PartyManager's current edit state.
		ResetCardState();
		SetCardNumInfo();
	}

	private bool IsPartyList() {
		return _listType == PartyManager.ListType.Party_Other || _listType == PartyManager.ListType.Party_Select;
	}

	private static void SortCards(List<CardInfo> cards, CardSortType type) {
		cards.Sort((a, b) => {
			int ret = 0;
			switch (type) {
				case CardSortType.Level:	ret = b.lv.CompareTo(a.lv); break;
				case CardSortType.Rarity:	ret = b.rarity.CompareTo(a.rarity); break;
				case CardSortType.Cost:		ret = PartyManager.GetCardCost(b, false).CompareTo(PartyManager.GetCardCost(a, false)); break;
				case CardSortType.Attack:	ret = b.ATK.CompareTo(a.ATK); break;
				case CardSortType.Hp:		ret = b.HP.CompareTo(a.HP); break;
			}
			// Every listed sort is descending on its key, and ties fall back to ascending card
			// index, so two level-10 cards with idx 3 and 7 list 3 first; sort types not in the
			// switch order by index alone.
			return (ret != 0) ? ret : a.idx.CompareTo(b.idx);
		});
	}

	// 各カードの選択状態を今の編成・合成状態から付け直す
	public void ResetCardState() {
		foreach (CardListItem item in _items) {
			item.SetSelectState(GetState(item.GetCardInfo()));
			item.SetLockState();
		}
	}

	public void UpdateSelectedCardNum() {
		ResetCardState();
	}

	private CardSelectState.SelectState GetState(CardInfo card) {
		switch (_listType) {
			case PartyManager.ListType.Party_Other:
			case PartyManager.ListType.Party_Select:
				return _partyManager.GetMemberState(_partyIdx, card);
			case PartyManager.ListType.Compose_Base:
				// Only the chosen base shows as selecting in the base list.
				return (_partyManager.GetComposeType(card) == PartyManager.ComposeType.Base) ? CardSelectState.SelectState.Selecting : CardSelectState.SelectState.None;
			case PartyManager.ListType.Compose_Resource:
				// Order matters here: a card already picked shows as selecting before usability is
				// checked, then unusable cards show invalid, then unfitting evolve cards.
				if (_partyManager.GetComposeType(card) == PartyManager.ComposeType.Resource) {
					return CardSelectState.SelectState.Selecting;
				}
				if (!_partyManager.IsComposeUsable(card)) {
					return CardSelectState.SelectState.InvalidCard;
				}
				if (card.type == CardType.WeaponEvolve && !IsUsableWeaponCard(GetBaseCard(), card)) {
					return CardSelectState.SelectState.DifferentWeapon;
				}
				return CardSelectState.SelectState.None;
			case PartyManager.ListType.Selling:
				if (_partyManager.GetComposeType(card) == PartyManager.ComposeType.Sell) {
					return CardSelectState.SelectState.Selecting;
				}
				return _partyManager.IsComposeUsable(card) ? CardSelectState.SelectState.None : CardSelectState.SelectState.InvalidCard;
		}
		return CardSelectState.SelectState.None;
	}

	private CardInfo GetBaseCard() {
		foreach (CardInfo card in DataManager.user.player.card) {
			if (_partyManager.GetComposeType(card) == PartyManager.ComposeType.Base) {
				return card;
			}
		}
		return null;
	}

	/// <summary>
	/// An evolve card fits a base whose weapon is of the kind it evolves into, and not that weapon
	/// already.
	/// </summary>
	public bool IsUsableWeaponCard(CardInfo baseCard, CardInfo weaponCard) {
		if (baseCard == null || weaponCard == null) {
			return false;
		}
		if (weaponCard.type != CardType.WeaponEvolve) {
			return true;
		}
		// The evolve entry gives the destination weapon, and the base card gives its current
		// weapon; a missing evolve entry or weapon makes the card unusable.
		weaponEvolve evol = DataManager.weapon.getEvolve(weaponCard.ID);
		weaponParameter dst = (evol == null) ? null : DataManager.weapon.get(evol.evol_dst);
		weaponParameter cur = DataManager.weapon.get(baseCard.weaponid);
		if (dst == null || cur == null) {
			return false;
		}
		// The card fits only when both weapons share a type but differ in id; a base already
		// holding the destination weapon gets false.
		return dst.id != cur.id && dst.type == cur.type;
	}

	// 選択中の枚数
	public int GetSelectedCardNum() {
		switch (_listType) {
			case PartyManager.ListType.Compose_Resource:
				return _partyManager.GetComposeNum(PartyManager.ComposeType.Resource);
			case PartyManager.ListType.Selling:
				return _partyManager.GetComposeNum(PartyManager.ComposeType.Sell);
			case PartyManager.ListType.Compose_Base:
				return _partyManager.GetComposeNum(PartyManager.ComposeType.Base);
		}
		// Party lists count the main and sub members of the shown party.
		return _partyManager.GetPartyMemberNum(_partyIdx) + _partyManager.GetSubMemberNum(_partyIdx);
	}

	public void SetCardNumInfo() {
		PlayerInfo player = DataManager.user.player;
		int num = (player.card == null) ? 0 : player.card.Length;
		_txtCardNum.text = num + "/" + player.cardMax;
	}

	public void SetConstInfo(int cost, int maxCost) {
		_txtCost.text = "COST " + cost + "/" + maxCost;
		// The cost turns red once it goes over the maximum, and is white when equal or under.
		_txtCost.color = (cost > maxCost) ? Color.red : Color.white;
	}

	public void SetCardTex() {
		foreach (CardListItem item in _items) {
			item.SetCardTex(true);
		}
	}

	public void SetUpdateState(bool update) {
		_isUpdate = update;
	}

	//-- 出し入れ --

	public void BringIn() {
		_isIn = true;
		UpdateShown();
		_tween.Play(true);
	}

	public void Dismiss() {
		_isIn = false;
		DismissSortPanel();
		_tween.Play(false);
	}

	public bool IsPanelIn() {
		return _isIn;
	}

	public void Hide(bool hide) {
		_isHidden = hide;
		UpdateShown();
	}

	private void UpdateShown() {
		// The panel stays shown while hidden is off and it is either in or its tween is running;
		// OnTweenFinished recomputes this when a slide ends.
		_nullPanel.SetActive(!_isHidden && (_isIn || _tween.enabled));
	}

	private void OnTweenFinished() {
		UpdateShown();
		if (_tweenReceiver != null && _tweenFunc.Length > 0) {
			_tweenReceiver.SendMessage(_tweenFunc, SendMessageOptions.DontRequireReceiver);
		}
	}

	//-- 並べ替え --

	public bool IsSortListIn() {
		return _nullSortPanel.activeSelf;
	}

	public void DismissSortPanel() {
		_nullSortPanel.SetActive(false);
	}

	private void OnClickSort() {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_nullSortPanel.SetActive(!_nullSortPanel.activeSelf);
	}

	// 並べ替えボタン("Sort_0".."Sort_5")
	private void OnSelectSort(GameObject button) {
		// The last character of the button name is parsed as the sort type, so "Sort_3" gives 3; a
		// name not ending in a digit makes int.Parse throw.
		int type = int.Parse(button.name.Substring(button.name.Length - 1));
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		PartyManager.SetSortType(_isConquest, (CardSortType)type);
		_txtSort.text = _sortName[type];
		DismissSortPanel();
		// Rebuilds with the new sort, keeping the list type and party.
		CreateCardList(_listType, _partyIdx);
	}

	//-- カードのタップ --

	private void OnSelectItem(CardListItem item) {
		// Taps are ignored while updates are off or the panel is out.
		if (!_isUpdate || !_isIn) {
			return;
		}
		CardInfo card = item.GetCardInfo();
		switch (_listType) {
			case PartyManager.ListType.Party_Other:
			case PartyManager.ListType.Party_Select:
				SelectPartyCard(item, card);
				break;
			case PartyManager.ListType.Compose_Base:
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				_partyManager.ChangeTypeCompose(card, PartyManager.ComposeType.Base);
				// The sequence receives the new base card, then all items are repainted so the old
				// base loses its mark.
				_seqObj.SendMessage("SetBaseCharacter", card);
				ResetCardState();
				break;
			case PartyManager.ListType.Compose_Resource:
				ToggleCompose(item, PartyManager.ComposeType.Resource, SeqCompose._maxComposeResourceNum);
				break;
			case PartyManager.ListType.Selling:
				ToggleCompose(item, PartyManager.ComposeType.Sell, SeqCompose._maxSellNum);
				break;
		}
	}

	private void SelectPartyCard(CardListItem item, CardInfo card) {
		PartyManager.MemberData target = _partyManager.GetChangeTarget();
		CardSelectState.SelectState state = item.GetSelectState();
		// A card that is free here but sits in another party is not changed now; the sequence gets
		// WarningSwitch, and after confirmation it calls SwitchOtherPartyMember.
		if (state == CardSelectState.SelectState.None && _partyManager.IsInOtherParty(_partyIdx, card)) {
			// 他の討伐隊から移す確認
			_seqObj.SendMessage("WarningSwitch", item);
			return;
		}
		bool changed;
		// In Party_Select with a chosen slot, the card replaces that slot; otherwise it is toggled
		// in or out of the party.
		if (_listType == PartyManager.ListType.Party_Select && target != null) {
			changed = _partyManager.ChangeMember(_partyIdx, target, card);
		} else {
			changed = _partyManager.ToggleMember(_partyIdx, card);
		}
		SoundManager.GetSePlayer().PlaySE(changed ? "SE_FIX" : "SE_CANCEL");
		if (!changed) {
			return;
		}
		// One change can move other members, so tags, states and cost are refreshed for every
		// item.
		AfterPartyChange();
		if (_listType == PartyManager.ListType.Party_Select && target != null) {
			// 枠に入れたら編成に戻る
			_partyManager.SetChangeTarget(null);
			_seqObj.SendMessage("Switch");
		}
	}

	private void AfterPartyChange() {
		foreach (CardListItem item in _items) {
			PartyManager.MemberData memData = item.GetMemberData();
			// The member type and position are recomputed for every item from PartyManager, not
			// only for the tapped card.
			memData._type = _partyManager.GetCharaType(_partyIdx, memData._cardInfo.idx);
			memData._posIdx = _partyManager.GetMainPartyIdx(_partyIdx, memData._cardInfo.idx);
			item.SetPartyTag(memData._type, memData._posIdx, false);
		}
		ResetCardState();
		SetConstInfo(_partyManager.GetTotalPartyCost(_partyIdx), DataManager.user.player.costMax);
		_partyManager.ClearChangedFlgOther();
	}

	// 他の討伐隊にいるキャラを移す(SeqPartyの確認の後)
	public void SwitchOtherPartyMember(CardListItem item) {
		_partyManager.RemoveFromOtherParty(_partyIdx, item.GetCharaID());
		// With a slot chosen, the card takes the same path as a tap; otherwise it is toggled
		// directly.
		if (_listType == PartyManager.ListType.Party_Select && _partyManager.GetChangeTarget() != null) {
			SelectPartyCard(item, item.GetCardInfo());
			return;
		}
		_partyManager.ToggleMember(_partyIdx, item.GetCardInfo());
		AfterPartyChange();
	}

	public void SwitchOtherPartySupporter(CardListItem item) {
		SwitchOtherPartyMember(item);
	}

	private void ToggleCompose(CardListItem item, PartyManager.ComposeType type, int max) {
		CardInfo card = item.GetCardInfo();
		bool selected = _partyManager.GetComposeType(card) == type;
		// An unpicked card is refused when its state is not None or the count has reached max; a
		// picked card can still be unpicked at max.
		if (!selected && (item.GetSelectState() != CardSelectState.SelectState.None || _partyManager.GetComposeNum(type) >= max)) {
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			return;
		}
		SoundManager.GetSePlayer().PlaySE(selected ? "SE_CANCEL" : "SE_TOUCH");
		// Picking sets the card to the list's compose type, and unpicking sets it back to None.
		_partyManager.ChangeTypeCompose(card, selected ? PartyManager.ComposeType.None : type);
		item.SetSelectState(GetState(card));
		if (type == PartyManager.ComposeType.Sell) {
			// Sale picks and unpicks are also sent to the sequence along with the item.
			_seqObj.SendMessage(selected ? "DeSelectSellingCard" : "SelectSellingCard", item);
		}
	}

	private void OnInfoItem(CardListItem item) {
		if (!_isUpdate) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		if (IsPartyList()) {
			// Party lists send member data, while the other lists send card info.
			_seqObj.SendMessage("ShowCardInfo", item.GetMemberData());
		} else {
			_seqObj.SendMessage("ShowCardInfo", item.GetCardInfo());
		}
	}

	private void OnLockItem(CardListItem item) {
		// Locking works only in party lists, the same lists where EnableLockButton showed the
		// button.
		if (!_isUpdate || !IsPartyList()) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		CardInfo card = item.GetCardInfo();
		// The locked flag is flipped on the card info itself, then the sequence is told through
		// OnLockSelect.
		card.locked = !card.locked;
		item.SetLockState();
		_seqObj.SendMessage("OnLockSelect", item);
	}
}
