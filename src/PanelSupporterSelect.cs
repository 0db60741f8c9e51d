/*
 * Lists character cards that could support the member stored by PartyManager.SetSupportTarget, and
 * passes taps back to the screen object. Initialize must run first: it hands over the screen
 * object, the shared PartyManager and the texture manager. CreateCardList then rebuilds the grid
 * for one party, and each item reports taps to this object, which is set as its receiver.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The list of characters that may support the member PartyManager.SetSupportTarget named. A tap
/// makes the card its supporter (its current supporter: none) and goes back to the party
/// (OnClickSupporterExit); the info button shows the card (ShowCardInfo).
/// </summary>
public class PanelSupporterSelect : MonoBehaviour
{
	public GameObject		_nullPanel;
	public UIGrid			_grid;
	public UILabel			_txtTarget;

	private GameObject			_seqObj = null;
	private PartyManager		_partyManager = null;
	private CardResourceManager	_texManager = null;
	private List<CardListItem>	_items = new List<CardListItem>();
	private int					_partyIdx = 0;

	public void Initialize(Transform uiRoot, GameObject seqObj, PartyManager partyManager, CardResourceManager texManager) {
		_seqObj = seqObj;
		_partyManager = partyManager;
		_texManager = texManager;
		_nullPanel.SetActive(false);
	}

	/// <summary>
	/// Rebuilds from scratch on every call. Old items are destroyed first, so the grid never holds
	/// duplicates.
	/// </summary>
	public void CreateCardList(int partyIdx) {
		_partyIdx = partyIdx;
		PartyManager.MemberData target = PartyManager.GetSupportTarget();
		_txtTarget.text = (target == null) ? string.Empty : target._cardName;

		foreach (CardListItem item in _items) {
			NGUITools.Destroy(item.gameObject);
		}
		_items.Clear();
		GameObject prefab = Resources.Load("2D/Prefab/Party/CardListItem") as GameObject;
		foreach (CardInfo card in DataManager.user.player.card) {
			// Members of this party, main or sub, are left out, so the list holds only non-member
			// characters.
			if (card.type != CardType.Chara || _partyManager.GetCharaType(partyIdx, card.idx) != PartyManager.CharacterType.None) {
				continue;
			}
			GameObject obj = NGUITools.AddChild(_grid.gameObject, prefab);
			// Card index 12 gives the object name Card_0012.
			obj.name = string.Format("Card_{0:D4}", card.idx);
			CardListItem item = obj.GetComponent<CardListItem>();
			item.Initialize(_texManager, _seqObj, new PartyManager.MemberData(card, PartyManager.CharacterType.None, -1));
			item.SetReceiver(gameObject);
			item.EnableLockButton(false);
			item.SetSelectState(_partyManager.GetSupporterState(partyIdx, card));
			_items.Add(item);
		}
		_grid.Reposition();
	}

	public void Show() {
		_nullPanel.SetActive(true);
	}

	public void Hide() {
		_nullPanel.SetActive(false);
	}

	/// <summary>
	/// When SetSupporter refuses, the panel stays open and a cancel sound plays. A tap on the
	/// current supporter clears it, and the panel still closes.
	/// </summary>
	private void OnSelectItem(CardListItem item) {
		if (!_partyManager.SetSupporter(_partyIdx, item.GetCardInfo())) {
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		Hide();
		_seqObj.SendMessage("OnClickSupporterExit");
	}

	private void OnInfoItem(CardListItem item) {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_seqObj.SendMessage("ShowCardInfo", item.GetMemberData());
	}

	private void OnClickBack() {
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		Hide();
		_seqObj.SendMessage("OnClickSupporterExit");
	}
}
