/*
 * Shows one card in the detail panel and lets the player edit the card's lock and weapon slot.
 * Those edits change the CardInfo in place and are compared with the values recorded when Show
 * ran. Initialize sets the camera, the screen object and a default side-menu type. Every Show
 * overload funnels into Show(card, type, supCard), which records the originals, fills the labels
 * through ResetStaticData and starts the character's voice. Edits are reported to the screen
 * through SendMessage. On closing, ChangeWeaponAndLock checks the recorded originals to decide
 * whether anything must be sent.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// The card detail panel: the card's name and rarity, the character's figures, skill, supporter and weapon
/// (WeaponInfo, with the weapon slots when the card is the player's; a material card has none), its lock, and the side buttons of the screen that
/// opened it. Its back button hides it and sends OnClickExit to that screen; where the screen does
/// not save (compose, reward) a changed weapon slot or lock is saved first (ChangeWeaponAndLock).
/// </summary>
public class CharaInfo : MonoBehaviour
{
	public enum SideMenuType {
		Party = 0,		// パーティ編成
		Compose,		// 合成のカード一覧
		ComposeBase,	// 合成のベース
		Helper,			// ヘルパー・フレンド
		Reward,			// 入手
		Ability,		// サポーター選択
	}

	// 武器ランク(0:D ～ 4:S)の色と名前
	public static readonly string[] _rankColor = { "[c0c0c0]", "[ffffff]", "[4fc1ff]", "[ffd700]", "[ff6060]" };
	public static readonly string[] _weaponRankName = { "D", "C", "B", "A", "S" };
	// WeaponKind 順
	public static readonly string[] _weaponTypeName = { "剑", "斧", "锤", "弓", "魔", "圣", "其他", "全部", "拳", "枪", "铳", "盾" };

	public GameObject	_nullPanel;
	public UITexture	_charaTex;
	public UILabel		_txtName;
	public UILabel		_txtRarity;
	public UILabel		_txtLv;
	public UILabel		_txtAtk;
	public UILabel		_txtHp;
	public UILabel		_txtCost;
	public UILabel		_txtSkill;
	public UILabel		_txtSupporter;
	public UILabel		_txtWeapon;
	public UILabel		_txtAbility;
	public GameObject	_btnLock;
	public UILabel		_txtLock;
	public GameObject	_btnDrama;
	public GameObject	_btnWeapon;
	public WeaponInfo	_weaponInfo;

	private Camera			_camera = null;
	private GameObject		_seqObj = null;
	private SideMenuType	_type = SideMenuType.Party;
	private CardInfo		_card = null;
	private CardInfo		_supCard = null;
	/// <summary>
	/// Lock state and weapon slot as they stood when Show ran, or at the last successful save.
	/// ChangeWeaponAndLock compares the card against these values.
	/// </summary>
	private bool			_orgLocked = false;
	private int				_orgWeapon = 0;
	private SePlayer.SEPoolCtrl	_voice = null;

	public void Initialize(Camera cam, GameObject seqObj, SideMenuType type) {
		_camera = cam;
		_seqObj = seqObj;
		_type = type;
	}

	public void Show(CardInfo card) {
		Show(card, _type, null);
	}

	public void Show(CardInfo card, Texture tex) {
		_charaTex.mainTexture = tex;
		Show(card, _type, null);
	}

	public void Show(CardInfo card, SideMenuType type) {
		Show(card, type, null);
	}

	/// <summary>
	/// The originals must be taken here, before anything can edit the card, because every later
	/// change is measured against them.
	/// </summary>
	public void Show(CardInfo card, SideMenuType type, CardInfo supCard) {
		_card = card;
		_type = type;
		_supCard = supCard;
		_orgLocked = card.locked;
		_orgWeapon = card.currentWeapon;
		_nullPanel.SetActive(true);
		ResetStaticData();

		bool own = IsOwnCard();
		_btnLock.SetActive(own);
		charaParameter chara = DataManager.chara.get(card.ID);
		// The story button appears only on the party screen, and only when the character's master
		// record has a positive first_quest. OnClickDrama sends that value.
		_btnDrama.SetActive(type == SideMenuType.Party && chara != null && chara.first_quest > 0);
		// Slot switching is offered only for an owned, non-helper card that holds at least two
		// reserved weapons. Otherwise WeaponInfo shows figures only.
		bool change = own && type != SideMenuType.Helper && card.weaponReserve != null && card.weaponReserve.Length > 1;
		// 武器を持つのはキャラと武器進化のカードだけ
		bool weapon = card.type == CardType.Chara || card.type == CardType.WeaponEvolve;
		_btnWeapon.SetActive(weapon);
		_weaponInfo.gameObject.SetActive(weapon);
		if (weapon) {
			_weaponInfo.Initialize(gameObject, card, change ? WeaponInfo.DispType.EnableChange : WeaponInfo.DispType.ParamOnly);
		}

		// Any voice still playing from an earlier Show is stopped first, so only one plays at a
		// time.
		StopVoice();
		if (chara != null && chara.FirstVoice != null) {
			_voice = SoundManager.GetSePlayer().PlayVoice(chara.FirstVoice, Vector3.zero, 1.0f);
		}
	}

	private bool IsOwnCard() {
		// A card counts as owned only if it isn't shown as a helper, isn't flagged notOwnedCard,
		// and its index is still in the player's card list.
		return _type != SideMenuType.Helper && !_card.notOwnedCard && DataManager.user.player.GetCardInfoByIndex(_card.idx) != null;
	}

	// 表示をカードの今の値で付け直す
	public void ResetStaticData() {
		if (_card == null) {
			return;
		}
		_txtName.text = PartyManager.GetCardName(_card);
		_txtRarity.text = new string('★', PartyManager.GetCardRarity(_card));
		// 素材のカードにはレベルも能力値も無い
		bool chara = _card.type == CardType.Chara;
		_txtLv.text = chara ? "Lv." + _card.lv + "/" + _card.maxlv_now : string.Empty;
		_txtAtk.text = chara ? "ATK " + _card.ATK : string.Empty;
		_txtHp.text = chara ? "HP " + _card.HP : string.Empty;
		_txtCost.text = chara ? "COST " + PartyManager.GetCardCost(_card, false) : string.Empty;
		skillParameter skill = (_card.skillid != null && _card.skillid.Length > 0) ? DataManager.skill.get(_card.skillid[0]) : null;
		_txtSkill.text = (skill == null) ? string.Empty : skill.name;
		_txtSupporter.text = (_supCard == null) ? string.Empty : "羁绊：" + PartyManager.GetCardName(_supCard) + " Lv." + _supCard.lv;
		weaponParameter weapon = DataManager.weapon.get(_card.weaponid);
		// The slot number shown is one-based, so currentWeapon 0 reads as the first weapon.
		// weapon.rank indexes both rank arrays, so it must lie in 0 to 4. The trailing [-] closes
		// the NGUI colour tag.
		_txtWeapon.text = (weapon == null) ? string.Empty : "第" + (_card.currentWeapon + 1) + "武器：" + weapon.name
			+ " " + _rankColor[weapon.rank] + _weaponRankName[weapon.rank] + "[-]";
		_txtAbility.text = string.Empty;
		_txtLock.text = _card.locked ? "解锁" : "锁定";
	}

	public void Hide() {
		Hide(true);
	}

	public void Hide(bool hide) {
		_nullPanel.SetActive(!hide);
		if (hide) {
			StopVoice();
		}
	}

	public void Destroy() {
		StopVoice();
		UnityEngine.Object.Destroy(gameObject);
	}

	public void StopVoice() {
		if (_voice != null) {
			_voice.Stop();
			_voice = null;
		}
	}

	/// <summary>
	/// Saves the weapon slot and lock changed here (the party screen saves its own): the callback hears
	/// true once saved, or at once when nothing changed or wait is false; false when the save failed.
	/// </summary>
	public void ChangeWeaponAndLock(Action<bool> callback, bool wait) {
		bool lockChanged = _card != null && _card.locked != _orgLocked;
		bool weaponChanged = _card != null && _card.currentWeapon != _orgWeapon;
		// The party and supporter screens save weapon slots themselves, and a helper card is not
		// the player's. For those types, and when nothing changed, the callback hears true and
		// nothing is sent.
		if ((!lockChanged && !weaponChanged) || _type == SideMenuType.Party || _type == SideMenuType.Ability || _type == SideMenuType.Helper) {
			callback(true);
			return;
		}
		string idx = _card.idx.ToString();
		string weapon = null;
		if (weaponChanged) {
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic[idx] = _card.currentWeapon;
			weapon = Json.Serialize(dic);
		}
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.setParties((res) => {
			SequenceManager.ShowProgressIcon(false);
			// Unity's overloaded equality makes a destroyed panel compare equal to null, so a
			// reply that arrives after Destroy stops here.
			if (this == null) {
				return;
			}
			if (res == DP_RESULT.OK) {
				// Taking the saved values as the new originals stops a second call from sending
				// the same change again.
				_orgLocked = _card.locked;
				_orgWeapon = _card.currentWeapon;
				if (wait) {
					callback(true);
				}
			} else if (wait) {
				SequenceManager.SetErrorWindow((r) => {
					callback(false);
				}, "[D61900]网络发生错误[-]\n卡片设定失败。\n(Err: " + (int)res + ")", "OK");
			}
		}, DataManager.user.player.nowFormIdx, null,
			(lockChanged && _card.locked) ? idx : null,
			(lockChanged && !_card.locked) ? idx : null,
			weapon, false);
		// Without wait, the callback hears true right away, before the reply arrives, and is not
		// called again whatever the result.
		if (!wait) {
			callback(true);
		}
	}

	//-- ボタン --

	private void OnClickBack() {
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		// The panel closes and the screen hears OnClickExit only after a successful save. After a
		// failed save, the error window's callback passes false and the panel stays open.
		ChangeWeaponAndLock((ret) => {
			if (ret) {
				Hide(true);
				_seqObj.SendMessage("OnClickExit");
			}
		}, true);
	}

	private void OnClickLock() {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// Only the in-memory card is toggled here. On compose and reward screens,
		// ChangeWeaponAndLock sends the change when the panel closes.
		_card.locked = !_card.locked;
		_txtLock.text = _card.locked ? "解锁" : "锁定";
		if (_type == SideMenuType.Compose || _type == SideMenuType.ComposeBase) {
			_seqObj.SendMessage("LockChanged", _card);
		}
	}

	private void OnClickWeapon() {
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_weaponInfo.Toggle();
	}

	private void OnClickDrama() {
		charaParameter chara = DataManager.chara.get(_card.ID);
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_seqObj.SendMessage("PlayQuestDrama", chara.first_quest);
	}

	// WeaponInfo の武器枠切り替え
	private void OnClickTabWeapon(int weaponId) {
		// The slot is read from WeaponInfo's current tab. The reserved weapon's id and figures are
		// copied onto the card, so ResetStaticData and the screen see the new weapon.
		int slot = _weaponInfo.GetCurrentWeaponIdx();
		CardWeapon weapon = _card.weaponReserve[slot];
		_card.currentWeapon = slot;
		_card.weaponid = weapon.weaponid;
		_card.weaponAttack = weapon.weaponAttack;
		_card.weaponCritical = weapon.weaponCritical;
		_card.weaponGuard = weapon.weaponGuard;
		ResetStaticData();
		if (_type == SideMenuType.Party || _type == SideMenuType.Ability) {
			_seqObj.SendMessage("SaveWeaponChange", _card);
		} else if (_type == SideMenuType.Compose || _type == SideMenuType.ComposeBase) {
			_seqObj.SendMessage("WeaponChanged");
		}
	}

	// WeaponInfo の特殊能力ボタン("3_Ability_0012_T")
	private void SelectAbility(GameObject button) {
		// The skill id is the third underscore-separated part of the button name: 3_Ability_0012_T
		// gives 0012, which parses as 12.
		int skillId = int.Parse(button.name.Split('_')[2]);
		skillParameter skill = DataManager.skill.get(skillId);
		_txtAbility.text = (skill == null) ? string.Empty : skill.text;
	}
}
