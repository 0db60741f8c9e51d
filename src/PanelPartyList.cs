/*
 * Displays one party's members as CardListItem slots, split between the main and sub grids by
 * member type. CreatePartyList builds the slots only when the member count changes, then refills
 * each slot from PartyManager. Slot taps come back as messages; the panel stores the target in
 * PartyManager and forwards the request to the sequence. _isUpdate blocks all taps while false.
 */
using UnityEngine;

/// <summary>
/// The party shown in the party screen: four main slots and two sub slots. A tap on a slot asks the
/// sequence for the card list to fill it (ChangePartyMember), the supporter button for the supporter
/// list (SelectSupporter), the info button for the card's detail (ShowCardInfo).
/// </summary>
public class PanelPartyList : MonoBehaviour
{
	public GameObject		_nullPanel;
	public UIGrid			_gridMain;
	public UIGrid			_gridSub;
	public GameObject		_mainPartyTag;		// メインパーティの印
	public GameObject		_btnSetMain;		// メインパーティにするボタン

	private GameObject		_seqObj = null;
	private CardResourceManager _texManager = null;
	private PartyManager	_partyManager = null;
	private CardListItem[]	_slots = new CardListItem[0];
	private int				_partyIdx = 0;
	private bool			_isUpdate = true;

	public void InitPartyList(GameObject seqObj, PartyManager partyManager) {
		_seqObj = seqObj;
		_texManager = NGUITools.FindInParents<CardResourceManager>(gameObject);
		_partyManager = partyManager;
	}

	public void CreatePartyList(int partyIdx) {
		_partyIdx = partyIdx;
		PartyManager.MemberData[] members = _partyManager.GetPartyMembers(partyIdx);
		// Slots are rebuilt only when the member count differs; otherwise the same objects are
		// refilled in order, so slot i always shows member i.
		if (_slots.Length != members.Length) {
			_slots = new CardListItem[members.Length];
			GameObject prefab = Resources.Load("2D/Prefab/Party/CardListItem") as GameObject;
			for (int i = 0; i < members.Length; i++) {
				bool isMain = members[i]._type == PartyManager.CharacterType.Base;
				GameObject obj = NGUITools.AddChild(isMain ? _gridMain.gameObject : _gridSub.gameObject, prefab);
				// Slot names take the member's position at build time and are not renamed on later
				// refills.
				obj.name = (isMain ? "Main_" : "Sub_") + members[i]._posIdx;
				_slots[i] = obj.GetComponent<CardListItem>();
			}
		}
		bool supOpen = PartyManager.IsSupporterSkillOpen();
		for (int i = 0; i < members.Length; i++) {
			_slots[i].Initialize(_texManager, _seqObj, members[i]);
			_slots[i].SetReceiver(gameObject);
			_slots[i].SetPartyTag(members[i]._type, members[i]._posIdx, false);
			// The supporter button needs the supporter skill to be open and a card in the slot.
			_slots[i].SetSupporterBtn(supOpen);
			// Party slots never show the lock button.
			_slots[i].EnableLockButton(false);
		}
		_gridMain.Reposition();
		_gridSub.Reposition();
		SetMainPartyTagState();
	}

	public void BringIn() {
		_nullPanel.SetActive(true);
	}

	public void Dismiss() {
		_nullPanel.SetActive(false);
	}

	public void Hide(bool hide) {
		_nullPanel.SetActive(!hide);
	}

	public void SetUpdateState(bool update) {
		_isUpdate = update;
	}

	public bool IsPartyMemberExists() {
		return _partyManager.GetPartyMemberNum(_partyIdx) + _partyManager.GetSubMemberNum(_partyIdx) > 0;
	}

	// メインパーティでリーダーしかいない(外せるメンバーがいない)
	public bool IsReaderOnly() {
		// True only for the main party of a normal, non-conquest team that has one main member and
		// no sub members.
		return !_partyManager.IsConquest && _partyIdx == _partyManager.MainPartyIdx
			&& _partyManager.GetPartyMemberNum(_partyIdx) == 1 && _partyManager.GetSubMemberNum(_partyIdx) == 0;
	}

	// 全員外す。リーダーが残ったら false
	public bool RemoveAllPartyMember() {
		bool ret = _partyManager.RemoveAllMember(_partyIdx);
		// The slots are rebuilt after removal, and the changed flag is cleared.
		CreatePartyList(_partyIdx);
		_partyManager.ClearChangedFlgParty();
		return ret;
	}

	public void ResetSupporterBtn() {
		CreatePartyList(_partyIdx);
	}

	// メインパーティの印か、メインにするボタン(通常パーティでリーダーがいれば)
	public void SetMainPartyTagState() {
		bool isMain = !_partyManager.IsConquest && _partyIdx == _partyManager.MainPartyIdx;
		_mainPartyTag.SetActive(isMain);
		// The set-main button shows only for a normal party that is not main and has at least one
		// main member.
		_btnSetMain.SetActive(!_partyManager.IsConquest && !isMain && _partyManager.GetPartyMemberNum(_partyIdx) > 0);
	}

	private void OnClickSetMain() {
		if (!_isUpdate) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_partyManager.MainPartyIdx = _partyIdx;
		SetMainPartyTagState();
	}

	//-- 枠のタップ --

	private void OnSelectItem(CardListItem item) {
		// Taps are ignored during a scene transition; the state Max means none is running.
		if (!_isUpdate || SequenceManager.GetTransitionState() != LoadingTransition.TransitionState.Max) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// The target is stored before the list is asked for, and PanelCardList reads it in
		// Party_Select to fill this slot.
		_partyManager.SetChangeTarget(item.GetMemberData());
		_seqObj.SendMessage("ChangePartyMember");
	}

	private void OnSupporterItem(CardListItem item) {
		if (!_isUpdate) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// The supporter target is kept in PartyManager's static state, not in the panel, before
		// the sequence is asked for the supporter list.
		PartyManager.SetSupportTarget(item.GetMemberData());
		_seqObj.SendMessage("SelectSupporter");
	}

	private void OnInfoItem(CardListItem item) {
		if (!_isUpdate) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_seqObj.SendMessage("ShowCardInfo", item.GetMemberData());
	}
}
