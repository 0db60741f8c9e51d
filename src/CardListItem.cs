/*
 * Shows one card in a party or card list and forwards taps as SendMessage calls. Initialize stores
 * the texture manager, sequence object and member data, then fills the labels, lock mark and icon;
 * a missing card info gives the empty look. The icon first shows a dummy texture, and a coroutine
 * polls the texture manager each frame until the real one is ready. SetReceiver decides where taps
 * go; without a receiver only the plain card tap reaches the sequence object.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// One card of a list (or a party slot, or the compose base): icon, level, cost, party and lock
/// marks, its supporter and the select state. A tap on the card, its info, lock or supporter button
/// goes to the receiver the list sets (by default the sequence's OnButtonSelect).
/// </summary>
public class CardListItem : MonoBehaviour
{
	public UITexture		_charaTex;
	public UILabel			_txtName;
	public UILabel			_txtLv;
	public UILabel			_txtCost;
	public GameObject		_partyTag;
	public UILabel			_txtPartyTag;
	public GameObject		_btnInfo;
	public GameObject		_btnSupporter;
	public UILabel			_txtSupporter;
	public GameObject		_btnLock;
	public GameObject		_lockIcon;
	public GameObject		_expUpTag;
	public UIFilledSprite	_growthGage;
	public CardSelectState	_selectState;

	private CardResourceManager		_texManager = null;
	private GameObject				_seqObj = null;
	private GameObject				_receiver = null;
	private PartyManager.MemberData	_memData = null;
	/// <summary>
	/// Remembers the last requested icon, so SetCardTex skips a repeat request unless forced;
	/// LoadCardTex reads it to know which texture to wait for.
	/// </summary>
	private string					_iconName = string.Empty;

	// 売値(レアリティ1あたり)
	private static readonly int		_sellPricePerRarity = 100;

	private void Awake() {
		_partyTag.SetActive(false);
		_btnSupporter.SetActive(false);
		_expUpTag.SetActive(false);
	}

	private void OnDisable() {
		// The coroutine was started by name, so it is stopped by name; SetCardTex only starts it
		// while the object is active in the hierarchy.
		StopCoroutine("LoadCardTex");
	}

	public void Initialize(CardResourceManager texManager, GameObject seqObj, PartyManager.MemberData memData) {
		_texManager = texManager;
		_seqObj = seqObj;
		_memData = memData;

		// Both a null member data and member data without card info lead to the empty slot below.
		CardInfo card = GetCardInfo();
		_btnInfo.SetActive(card != null);
		if (card == null) {
			_txtName.text = "空";
			_txtLv.text = string.Empty;
			_txtCost.text = string.Empty;
			_btnLock.SetActive(false);
			_lockIcon.SetActive(false);
			_txtSupporter.text = string.Empty;
			// Without a texture manager the empty slot gets no texture at all.
			_charaTex.mainTexture = (_texManager != null) ? _texManager.GetEmptyIconTex() : null;
			_iconName = string.Empty;
			SetSelectState(CardSelectState.SelectState.None);
			return;
		}
		_txtName.text = memData._cardName;
		// Level and cost are shown only for character cards; other card types leave both labels
		// blank.
		_txtLv.text = (card.type == CardType.Chara) ? "Lv." + card.lv : string.Empty;
		int cost = PartyManager.GetCardCost(card, false);
		_txtCost.text = (card.type == CardType.Chara) ? "COST " + cost : string.Empty;
		// A supporter index of 0 or less means there is no supporter.
		CardInfo sup = (memData._supporterCardIdx > 0) ? DataManager.user.player.GetCardInfoByIndex(memData._supporterCardIdx) : null;
		_txtSupporter.text = (sup == null) ? string.Empty : "羁绊：" + PartyManager.GetCardName(sup);
		SetLockState();
		SetCardTex(false);
	}

	// タップの送り先(リスト)
	public void SetReceiver(GameObject receiver) {
		_receiver = receiver;
	}

	public PartyManager.MemberData GetMemberData() {
		return _memData;
	}

	public CardInfo GetCardInfo() {
		return (_memData == null) ? null : _memData._cardInfo;
	}

	public int GetCharaID() {
		CardInfo card = GetCardInfo();
		return (card == null) ? -1 : card.ID;
	}

	// 経験値アップ期間のキャラか(期間の情報は届いていない)
	public bool IsExpUpChara() {
		return GetExpUpInfo() != null;
	}

	public CharaExpUpInfo GetExpUpInfo() {
		return null;
	}

	public int GetSellPrice() {
		// The price is 100 per rarity with a floor of one: rarity 3 gives 300, while rarity 0 or
		// an empty slot gives 100.
		int rarity = (_memData == null) ? 0 : _memData.GetRarity();
		return _sellPricePerRarity * Mathf.Max(1, rarity);
	}

	// 売ると手に入る天命の輪の数
	public int GetRingEquivarence() {
		CardInfo card = GetCardInfo();
		if (card == null || card.type != CardType.Chara) {
			return 0;
		}
		charaParameter chara = DataManager.chara.get(card.ID);
		// Non-character cards, IDs with no table entry and negative ring counts all give 0.
		return (chara == null) ? 0 : Mathf.Max(0, chara.ring);
	}

	public void SetCardTex(bool force) {
		CardInfo card = GetCardInfo();
		if (card == null || _texManager == null) {
			return;
		}
		// Smelt weapon cards share one icon per rarity and other cards use their own ID, both
		// padded to five digits, so ID 42 gives "cha_2d_icon_00042".
		string name = (card.type == CardType.WeaponSmelt)
			? string.Format("cha_2d_icon_smelt_{0:D5}", card.rarity)
			: string.Format("cha_2d_icon_{0:D5}", card.ID);
		if (!force && name == _iconName) {
			return;
		}
		_iconName = name;
		_texManager.LoadIconTexture(name);
		// The placeholder stays until LoadCardTex swaps in the loaded texture.
		_charaTex.mainTexture = _texManager.GetDummyIconTex();
		if (gameObject.activeInHierarchy) {
			StartCoroutine("LoadCardTex");
		}
	}

	private IEnumerator LoadCardTex() {
		Texture2D tex = null;
		// Polls once per frame until GetTexture returns a texture; if none ever comes, it keeps
		// polling until the object is disabled.
		while (tex == null) {
			tex = _texManager.GetTexture(_iconName);
			yield return null;
		}
		_charaTex.mainTexture = tex;
	}

	public void SetExpUpTag(bool set) {
		// The tag shows only when asked and the card is also in an experience-up period.
		_expUpTag.SetActive(set && IsExpUpChara());
	}

	/// <summary>
	/// The mark of where the card stands: "BASE" for the compose base, else the row and slot number
	/// (main 1-4, sub 1-2); None hides it.
	/// </summary>
	public void SetPartyTag(PartyManager.CharacterType type, int posIdx, bool isBase) {
		if (isBase) {
			_partyTag.SetActive(true);
			_txtPartyTag.text = "BASE";
		} else if (type == PartyManager.CharacterType.None || posIdx < 0) {
			_partyTag.SetActive(false);
		} else {
			_partyTag.SetActive(true);
			// posIdx is zero-based, so position 0 is shown with the number 1.
			_txtPartyTag.text = ((type == PartyManager.CharacterType.Base) ? "主" : "副") + (posIdx + 1);
		}
	}

	public void SetSupporterBtn(bool set) {
		// Empty slots never show the supporter button, whatever is asked.
		_btnSupporter.SetActive(set && GetCardInfo() != null);
	}

	public void setGrowthGageUpdate(float rate) {
		// The rate is clamped into 0..1, so 1.4 fills the gauge fully and -0.2 empties it.
		_growthGage.fillAmount = Mathf.Clamp01(rate);
	}

	public void SetLockState() {
		CardInfo card = GetCardInfo();
		bool locked = (card != null) && card.locked;
		_lockIcon.SetActive(locked);
	}

	public void EnableLockButton(bool enable) {
		// Empty slots never show the lock button, whatever is asked.
		_btnLock.SetActive(enable && GetCardInfo() != null);
	}

	public void SetSelectState(CardSelectState.SelectState state) {
		_selectState.SetState(state, string.Empty, true);
	}

	public CardSelectState.SelectState GetSelectState() {
		return _selectState.GetSelectState();
	}

	//-- ボタン --

	private void OnClick() {
		if (_receiver != null) {
			// Receivers get the item itself, so they can read its card and member data.
			_receiver.SendMessage("OnSelectItem", this, SendMessageOptions.DontRequireReceiver);
		} else if (_seqObj != null) {
			_seqObj.SendMessage("OnButtonSelect", SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnClickInfo() {
		// Info, lock and supporter taps need both a receiver and a card; empty slots stay silent.
		if (_receiver != null && GetCardInfo() != null) {
			_receiver.SendMessage("OnInfoItem", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnClickLock() {
		if (_receiver != null && GetCardInfo() != null) {
			_receiver.SendMessage("OnLockItem", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void OnClickSupporter() {
		if (_receiver != null && GetCardInfo() != null) {
			_receiver.SendMessage("OnSupporterItem", this, SendMessageOptions.DontRequireReceiver);
		}
	}
}
