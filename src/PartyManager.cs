/*
 * Edits the party forms held by DataManager in place. At construction it copies the forms, the
 * main party index, the set of locked cards and each card's weapon slot, so later comparisons
 * (IsFormationChanged, setLocked/setUnlocked, makeChangeWeaponForm) can tell what to send. Each
 * form is a set of parallel arrays of card indexes, where -1 marks an empty slot: mainForm and
 * subForm hold members, and supMainForm and supSubForm hold the supporter of the member at the
 * same position. Edits check GetMemberState or GetSupporterState before writing a slot, call
 * CompactMain to keep the main row packed, and raise change flags that the screens read and clear.
 * The support target is static, so the supporter panel can read it without a reference to this
 * object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// The player's parties as the party and compose screens edit them: members (main and sub rows),
/// supporters, locks, weapon slots and the compose state of each card. It works on the forms
/// DataManager holds (the player's, or the conquest ones), kept against a copy taken when it was made
/// so that what changed can be told and sent.
/// </summary>
public class PartyManager
{
	/// <summary>
	/// How many parties a player keeps.
	/// </summary>
	public static readonly int _maxPartySetNum = 10;

	// サポーター能力が働くレベル
	private static readonly int _supporterOpenLv = 40;

	public enum ListType {
		Party_Select = 0,		// 編成中の枠に入れるカード
		Party_Other,			// パーティに出し入れするカード
		Compose_Base,			// 合成ベース
		Compose_Resource,		// 合成素材
		Selling,				// 売却
		Max
	}

	public enum PartyType {
		Normal = 0,
		Conquest,
	}

	public enum ComposeType {
		None = 0,
		Base,
		Resource,
		Sell,
	}

	public enum CharacterType {
		None = 0,
		Base,			// メイン
		Sub,			// サブ
	}

	/// <summary>
	/// A card as a list shows it: where it stands in the party looked at (_type, _posIdx) and its
	/// supporter's card index (-1: none).
	/// </summary>
	public class MemberData {
		public CardInfo			_cardInfo;
		public string			_cardName;
		public long				_supporterCardIdx;
		public CharacterType	_type;
		public int				_posIdx = -1;		// 枠番号(_type の列の中)

		public MemberData(CardInfo card, CharacterType type, long supporterCardIdx) {
			_cardInfo = card;
			_type = type;
			_supporterCardIdx = supporterCardIdx;
			_cardName = GetCardName(card);
		}

		public int GetRarity() {
			return GetCardRarity(_cardInfo);
		}
	}

	/// <summary>
	/// The constructor and ResetSupporterMember both clear this, so the supporter panel finds no
	/// target until SetSupportTarget runs.
	/// </summary>
	private	static MemberData		_supportTarget = null;		// サポーターを選ぶ相手
	/// <summary>
	/// Sort choice per kind of screen: index 0 for normal parties, 1 for conquest. Because it is
	/// static, it outlives each PartyManager.
	/// </summary>
	private	static CardSortType[]	_sortType = { CardSortType.Default, CardSortType.Default };

	private	bool					_isConquest;
	private	int						_mainPartyIdx;
	private	int						_orgMainPartyIdx;
	private	PartyForm[]				_orgForms;
	/// <summary>
	/// Indexes of the cards that were locked at the last snapshot, taken at construction or by
	/// GetCurLockedCards. setLocked and setUnlocked are computed against it.
	/// </summary>
	private	List<long>				_lockedCards = new List<long>();
	/// <summary>
	/// _weaponChange holds the latest slot chosen for each card index. _orgWeapon holds the slot
	/// each owned card had at construction, so only real differences are sent.
	/// </summary>
	private	Dictionary<long, int>	_weaponChange = new Dictionary<long, int>();
	private	Dictionary<long, int>	_orgWeapon = new Dictionary<long, int>();
	private	Dictionary<long, ComposeType> _composeState = new Dictionary<long, ComposeType>();
	private	MemberData				_changeTarget = null;
	private	bool					_partyChanged = false;		// パーティリストの作り直しが要る
	private	bool					_otherChanged = false;		// カードリストの作り直しが要る
	private	bool					_supporterChanged = false;

	public PartyManager(bool isConquest) {
		_isConquest = isConquest;
		if (isConquest) {
			_mainPartyIdx = DataManager.conquest.nowFormIdx;
		} else {
			_mainPartyIdx = DataManager.user.player.nowFormIdx;
			DataManager.user.player.GetPartyForm(0);	// 旧形式の編成を取り込む
		}
		// An out-of-range index, such as -1 or 10, falls back to party 0.
		if (_mainPartyIdx < 0 || _mainPartyIdx >= _maxPartySetNum) {
			_mainPartyIdx = 0;
		}
		_orgMainPartyIdx = _mainPartyIdx;
		_orgForms = new PartyForm[FormNum()];
		for (int i = 0; i < _orgForms.Length; i++) {
			// These copies are what IsFormationChanged compares the live forms against.
			_orgForms[i] = GetForm(i).DeepCopy();
		}
		GetCurLockedCards();
		if (DataManager.user.player.card != null) {
			foreach (CardInfo card in DataManager.user.player.card) {
				_orgWeapon[card.idx] = card.currentWeapon;
			}
		}
		_supportTarget = null;
	}

	public int MainPartyIdx {
		get { return _mainPartyIdx; }
		set {
			if (value != _mainPartyIdx) {
				_mainPartyIdx = value;
				_partyChanged = true;
			}
		}
	}

	public bool IsConquest {
		get { return _isConquest; }
	}

	//-- 共通 --

	public static string GetPartyName(PartyType type, int index) {
		// Names are stored per index in PlayerPrefs; for example, normal party index 3 uses the
		// key PartyName3. An empty stored name counts as unset, and a numbered default based on
		// index + 1 is returned instead.
		string key = ((type == PartyType.Conquest) ? "ConquestPartyName" : "PartyName") + index;
		if (PlayerPrefs.HasKey(key)) {
			string name = PlayerPrefs.GetString(key);
			if (name.Length > 0) {
				return name;
			}
		}
		return (type == PartyType.Conquest) ? "讨伐队" + (index + 1) : "第" + (index + 1) + "部队";
	}

	public static void SetPartyName(PartyType type, int index, string name) {
		string key = ((type == PartyType.Conquest) ? "ConquestPartyName" : "PartyName") + index;
		PlayerPrefs.SetString(key, name);
		PlayerPrefs.Save();
	}

	public static string GetCardName(CardInfo card) {
		string name;
		int rarity;
		GetCardMaster(card, out name, out rarity);
		return name;
	}

	// レアリティ(カードに無ければマスターから)
	public static int GetCardRarity(CardInfo card) {
		// The card's own rarity is used only when it is positive. A rarity of 0 falls through to
		// the master lookup by card type.
		if (card != null && card.rarity > 0) {
			return card.rarity;
		}
		string name;
		int rarity;
		GetCardMaster(card, out name, out rarity);
		return rarity;
	}

	// カードの種類ごとのマスターの名前とレアリティ(無ければ空と0)
	private static void GetCardMaster(CardInfo card, out string name, out int rarity) {
		name = string.Empty;
		rarity = 0;
		if (card == null) {
			return;
		}
		// A card type not listed here keeps the empty name and rarity 0.
		switch (card.type) {
			case CardType.Chara:
				charaParameter chara = DataManager.chara.get(card.ID);
				if (chara != null) { name = chara.name; rarity = chara.rarity; }
				break;
			case CardType.WeaponEvolve:
				weaponEvolve evo = DataManager.weapon.getEvolve(card.ID);
				if (evo != null) { name = evo.name; rarity = evo.rarity; }
				break;
			case CardType.WeaponReinforce:
				weaponReinforce rein = DataManager.weapon.getReinforce(card.ID);
				if (rein != null) { name = rein.name; rarity = rein.rarity; }
				break;
			case CardType.WeaponSmelt:
				weaponSmelt smelt = DataManager.weapon.getSmelt(card.ID);
				if (smelt != null) { name = smelt.name; rarity = smelt.rarity; }
				break;
			case CardType.CharaReinforce:
				charaReinParam crein = DataManager.chara.getReinforce(card.ID);
				if (crein != null) { name = crein.name; rarity = crein.rarity; }
				break;
			case CardType.CharaLimitBreak:
				charaLimitBreakParam lb = DataManager.chara.getLimitBreak(card.ID);
				if (lb != null) { name = lb.name; rarity = lb.rarity; }
				break;
		}
	}

	// value を小数点以下 digits 桁で切り捨てる
	public static float ToRoundDown(float value, int digits) {
		double pow = Math.Pow(10, digits);
		// Rounding to 4 places first absorbs float error. For 1.2345 with digits 2: 123.45 floors
		// to 123, giving 1.23. A product that lands at 28.99999 instead of 29 is rounded to 29, so
		// it is not floored down to 28.
		return (float)(Math.Floor(Math.Round(value * pow, 4)) / pow);
	}

	/// <summary>
	/// The percent rates by which a supporter raises its member's attack and HP: its SupParamUp
	/// abilities, from param0/param2 at level 40 to param1/param3 at its level cap (max level plus 5 a
	/// limit break), times param4 when both come from the same home. Below level 40 nothing.
	/// </summary>
	public static void GetSupParaUpRate(CardInfo supporter, bool isSameHome, out float atkRate, out float hpRate) {
		atkRate = 0f;
		hpRate = 0f;
		charaParameter chara = (supporter == null) ? null : DataManager.chara.get(supporter.ID);
		if (chara == null) {
			return;
		}
		int lv = supporter.lv;
		// The level cap adds 5 per limit break: maxlv 50 with limit_break 2 gives 60.
		int maxLv = chara.maxlv + chara.limit_break * 5;
		// A supporter below level 40, or one whose cap is itself under 40, contributes nothing.
		if (lv < _supporterOpenLv || maxLv < _supporterOpenLv) {
			return;
		}
		foreach (int abilityId in new int[] { chara.sup1, chara.sup2 }) {
			supAbilityParameter param = DataManager.superterAbility.get(abilityId);
			if (param == null || param.ability != SUP_ABILITY_TYPE.SupParamUp) {
				continue;
			}
			float atk = param.param0;
			float hp = param.param2;
			// At level 40, or when the cap is exactly 40, the rate is param0/param2 alone; this
			// also keeps the divisor below from being zero. Example with maxLv 60, lv 50, param0
			// 10 and param1 30: atk = 10 + 20 / 20 * 10 = 20.
			if (maxLv > _supporterOpenLv && lv != _supporterOpenLv) {
				atk += (param.param1 - param.param0) / (maxLv - _supporterOpenLv) * (lv - _supporterOpenLv);
				hp += (param.param3 - param.param2) / (maxLv - _supporterOpenLv) * (lv - _supporterOpenLv);
			}
			// The same-home multiplier applies to each ability after interpolation.
			if (isSameHome) {
				atk *= param.param4;
				hp *= param.param4;
			}
			// Both support abilities add up. An ability that is missing or isn't SupParamUp is
			// skipped.
			atkRate += atk;
			hpRate += hp;
		}
	}

	// サポーター機能が開いているか(レベル40に達したキャラがいる)
	public static bool IsSupporterSkillOpen() {
		if (DataManager.user == null || DataManager.user.player == null || DataManager.user.player.card == null) {
			return false;
		}
		foreach (CardInfo card in DataManager.user.player.card) {
			if (card.type == CardType.Chara && card.lv >= _supporterOpenLv) {
				return true;
			}
		}
		return false;
	}

	public static void SetSupportTarget(MemberData memData) {
		_supportTarget = memData;
	}

	public static MemberData GetSupportTarget() {
		return _supportTarget;
	}

	// カードの並び順を既定に戻す(タイトルで)
	public static void InitSortType() {
		for (int i = 0; i < _sortType.Length; i++) {
			_sortType[i] = CardSortType.Default;
		}
	}

	public static CardSortType GetSortType(bool isConquest) {
		return _sortType[isConquest ? 1 : 0];
	}

	public static void SetSortType(bool isConquest, CardSortType type) {
		_sortType[isConquest ? 1 : 0] = type;
	}

	//-- 編成 --

	private int FormNum() {
		// In conquest mode the form count comes from DataManager.conquest, otherwise from the
		// player. Every loop over parties uses this count.
		return _isConquest ? DataManager.conquest.forms.Length : DataManager.user.player.forms.Length;
	}

	private PartyForm GetForm(int partyIdx) {
		if (_isConquest) {
			return DataManager.conquest.GetPartyForm(partyIdx);
		}
		PartyForm[] forms = DataManager.user.player.forms;
		// Outside the player's form range the result is null. Most callers use the form at once,
		// so they need partyIdx to be in range.
		return (partyIdx < 0 || partyIdx >= forms.Length) ? null : forms[partyIdx];
	}

	private static CardInfo FindCard(long idx) {
		// Indexes of 0 or less, including the -1 of an empty slot, match nothing, so looking up an
		// empty slot gives null.
		if (idx <= 0 || DataManager.user.player.card == null) {
			return null;
		}
		foreach (CardInfo card in DataManager.user.player.card) {
			if (card.idx == idx) {
				return card;
			}
		}
		return null;
	}

	private static int Count(long[] slots) {
		int num = 0;
		foreach (long idx in slots) {
			if (idx != -1) {
				num++;
			}
		}
		return num;
	}

	public int GetPartyMemberNum(int partyIdx) {
		PartyForm form = GetForm(partyIdx);
		return (form == null) ? 0 : Count(form.mainForm);
	}

	public int GetSubMemberNum(int partyIdx) {
		PartyForm form = GetForm(partyIdx);
		return (form == null) ? 0 : Count(form.subForm);
	}

	// メンバーのコストとサポーターのコストの合計
	public int GetTotalPartyCost(int partyIdx) {
		PartyForm form = GetForm(partyIdx);
		if (form == null) {
			return 0;
		}
		int cost = 0;
		// Members count at their normal cost and supporters at sup_cost. Empty or unknown slots
		// add 0 through GetCardCost.
		foreach (long idx in MemberSlots(form)) {
			cost += GetCardCost(FindCard(idx), false);
		}
		foreach (long idx in SupporterSlots(form)) {
			cost += GetCardCost(FindCard(idx), true);
		}
		return cost;
	}

	public static int GetCardCost(CardInfo card, bool asSupporter) {
		if (card == null) {
			return 0;
		}
		charaParameter chara = DataManager.chara.get(card.ID);
		if (chara == null) {
			return 0;
		}
		return asSupporter ? chara.sup_cost : chara.cost;
	}

	private static IEnumerable<long> MemberSlots(PartyForm form) {
		foreach (long idx in form.mainForm) {
			yield return idx;
		}
		foreach (long idx in form.subForm) {
			yield return idx;
		}
	}

	private static IEnumerable<long> SupporterSlots(PartyForm form) {
		foreach (long idx in form.supMainForm) {
			yield return idx;
		}
		foreach (long idx in form.supSubForm) {
			yield return idx;
		}
	}

	public long[] GetMainMemberArray(int partyIdx) {
		// A clone is returned, so writing into it does not change the live form.
		return (long[])GetForm(partyIdx).mainForm.Clone();
	}

	public long[] GetSubMemberArray(int partyIdx) {
		return (long[])GetForm(partyIdx).subForm.Clone();
	}

	public long[] GetSupMainMemberArray(int partyIdx) {
		return (long[])GetForm(partyIdx).supMainForm.Clone();
	}

	public long[] GetSupSubMemberArray(int partyIdx) {
		return (long[])GetForm(partyIdx).supSubForm.Clone();
	}

	// カードが編成のどこにいるか
	public CharacterType GetCharaType(int partyIdx, long cardIdx) {
		PartyForm form = GetForm(partyIdx);
		if (form == null || cardIdx <= 0) {
			return CharacterType.None;
		}
		if (Array.IndexOf(form.mainForm, cardIdx) >= 0) {
			return CharacterType.Base;
		}
		if (Array.IndexOf(form.subForm, cardIdx) >= 0) {
			return CharacterType.Sub;
		}
		return CharacterType.None;
	}

	// カードの枠番号(その列の中)、いなければ -1
	public int GetMainPartyIdx(int partyIdx, long cardIdx) {
		PartyForm form = GetForm(partyIdx);
		if (form == null || cardIdx <= 0) {
			return -1;
		}
		int pos = Array.IndexOf(form.mainForm, cardIdx);
		// The position counts within the card's own row, so the second sub slot gives 1, the same
		// as the second main slot. Pair it with GetCharaType to know which row.
		return (pos >= 0) ? pos : Array.IndexOf(form.subForm, cardIdx);
	}

	public MemberData GetMemberDataFromIndex(long cardIdx, int partyIdx) {
		CardInfo card = FindCard(cardIdx);
		if (card == null) {
			return null;
		}
		CharacterType type = GetCharaType(partyIdx, cardIdx);
		MemberData memData = new MemberData(card, type, -1);
		memData._posIdx = GetMainPartyIdx(partyIdx, cardIdx);
		if (type != CharacterType.None) {
			PartyForm form = GetForm(partyIdx);
			// The supporter sits at the same position in the parallel supporter row.
			memData._supporterCardIdx = (type == CharacterType.Base) ? form.supMainForm[memData._posIdx] : form.supSubForm[memData._posIdx];
		}
		return memData;
	}

	// 枠ごとのメンバー(空き枠は _cardInfo が null)。メイン4枠、サブ2枠の順
	public MemberData[] GetPartyMembers(int partyIdx) {
		PartyForm form = GetForm(partyIdx);
		// Main slots come first, then sub slots. An empty slot still gets an entry, with a null
		// card and that slot's supporter index.
		MemberData[] members = new MemberData[form.mainForm.Length + form.subForm.Length];
		for (int i = 0; i < members.Length; i++) {
			bool isMain = i < form.mainForm.Length;
			int pos = isMain ? i : i - form.mainForm.Length;
			long idx = isMain ? form.mainForm[pos] : form.subForm[pos];
			long sup = isMain ? form.supMainForm[pos] : form.supSubForm[pos];
			members[i] = new MemberData(FindCard(idx), isMain ? CharacterType.Base : CharacterType.Sub, sup);
			members[i]._posIdx = pos;
		}
		return members;
	}

	private static int SrcCharaId(int cid) {
		int src = DataManager.chara.getSrcCharaId(cid);
		// A character that has a source id is compared through it, so variants of one character
		// count as the same. Otherwise the character's own id is used.
		return (src > 0) ? src : cid;
	}

	// キャラ(同一キャラ含む)が入っているパーティと枠 {パーティ, 枠}、いなければ {-1, -1}
	public int[] getInPartyIdx(int charaID) {
		return FindChara(charaID, false, -1);
	}

	public int[] getInPartySupporterIdx(int charaID) {
		return FindChara(charaID, true, -1);
	}

	private int[] FindChara(int charaID, bool supporter, int exceptParty) {
		int src = SrcCharaId(charaID);
		for (int p = 0; p < FormNum(); p++) {
			if (p == exceptParty) {
				continue;
			}
			PartyForm form = GetForm(p);
			int pos = 0;
			// pos runs over both rows as one sequence: with a main row of 4 slots, the second sub
			// slot gives pos 5.
			foreach (long idx in supporter ? SupporterSlots(form) : MemberSlots(form)) {
				CardInfo card = FindCard(idx);
				if (card != null && SrcCharaId(card.ID) == src) {
					return new int[] { p, pos };
				}
				pos++;
			}
		}
		return new int[] { -1, -1 };
	}

	// 他のパーティでこのキャラをサポーターにしているメンバー
	public MemberData GetOtherPartySupporterBase(int curPartyIdx, int charaID) {
		int[] found = FindChara(charaID, true, curPartyIdx);
		if (found[0] < 0) {
			return null;
		}
		PartyForm form = GetForm(found[0]);
		int mainNum = form.supMainForm.Length;
		// pos is mapped back to a row and a position, taking the supporter and member rows as
		// equal in length. For example, pos 5 with 4 main supporter slots means sub member 1.
		long baseIdx = (found[1] < mainNum) ? form.mainForm[found[1]] : form.subForm[found[1] - mainNum];
		return GetMemberDataFromIndex(baseIdx, found[0]);
	}

	/// <summary>
	/// What a card may do in a party list: Selecting (a member), IsSupporter, SameCharacter (the
	/// character is a member already), CostOver, InOtherParty / InOtherPartySupporter (conquest: in a
	/// party out on an expedition), InExpeditionrParty (this party is out), InvalidCard (not a
	/// character), else None.
	/// </summary>
	public CardSelectState.SelectState GetMemberState(int partyIdx, CardInfo card) {
		// The checks run in this order and the first match wins, so a card that is both the same
		// character and over cost reports SameCharacter.
		PartyForm form = GetForm(partyIdx);
		if (card.type != CardType.Chara) {
			return CardSelectState.SelectState.InvalidCard;
		}
		if (Array.IndexOf(form.mainForm, card.idx) >= 0 || Array.IndexOf(form.subForm, card.idx) >= 0) {
			return CardSelectState.SelectState.Selecting;
		}
		if (Array.IndexOf(form.supMainForm, card.idx) >= 0 || Array.IndexOf(form.supSubForm, card.idx) >= 0) {
			return CardSelectState.SelectState.IsSupporter;
		}
		// In conquest, a card cannot join while this party is out on an expedition, or while the
		// other party holding the character is out.
		if (_isConquest) {
			if (IsExpedition(partyIdx)) {
				return CardSelectState.SelectState.InExpeditionrParty;
			}
			int[] other = FindChara(card.ID, false, partyIdx);
			if (other[0] >= 0 && DataManager.conquest.isExpeditionParty(other[0])) {
				return CardSelectState.SelectState.InOtherParty;
			}
			other = FindChara(card.ID, true, partyIdx);
			if (other[0] >= 0 && DataManager.conquest.isExpeditionParty(other[0])) {
				return CardSelectState.SelectState.InOtherPartySupporter;
			}
		}
		int src = SrcCharaId(card.ID);
		foreach (long idx in MemberSlots(form)) {
			CardInfo member = FindCard(idx);
			if (member != null && SrcCharaId(member.ID) == src) {
				return CardSelectState.SelectState.SameCharacter;
			}
		}
		// The party's current total plus this card's normal cost is checked against the player's
		// costMax: a total of 80 plus a cost of 25 against a cap of 100 gives CostOver.
		if (GetTotalPartyCost(partyIdx) + GetCardCost(card, false) > DataManager.user.player.costMax) {
			return CardSelectState.SelectState.CostOver;
		}
		return CardSelectState.SelectState.None;
	}

	// 出撃中の討伐隊は編成を変えられない
	private bool IsExpedition(int partyIdx) {
		return _isConquest && DataManager.conquest.isExpeditionParty(partyIdx);
	}

	// 他のパーティ(討伐隊)に入っているので移す確認が要るか
	public bool IsInOtherParty(int partyIdx, CardInfo card) {
		return _isConquest && (FindChara(card.ID, false, partyIdx)[0] >= 0 || FindChara(card.ID, true, partyIdx)[0] >= 0);
	}

	/// <summary>
	/// Puts the card into the first free slot of the party (main row first), or takes it out when it
	/// is a member. Returns false when nothing changed: the state forbids it, the party is full, or
	/// the card is the last main member of the main party.
	/// </summary>
	public bool ToggleMember(int partyIdx, CardInfo card) {
		if (IsExpedition(partyIdx)) {
			return false;
		}
		CardSelectState.SelectState state = GetMemberState(partyIdx, card);
		if (state == CardSelectState.SelectState.Selecting) {
			return RemoveMember(partyIdx, card.idx);
		}
		if (state != CardSelectState.SelectState.None) {
			return false;
		}
		PartyForm form = GetForm(partyIdx);
		// The first -1 of the main row takes the card. Only a full main row sends it to the sub
		// row, and a full sub row returns false.
		int pos = Array.IndexOf(form.mainForm, -1L);
		if (pos >= 0) {
			form.mainForm[pos] = card.idx;
		} else {
			pos = Array.IndexOf(form.subForm, -1L);
			if (pos < 0) {
				return false;
			}
			form.subForm[pos] = card.idx;
		}
		SetChanged();
		return true;
	}

	/// <summary>
	/// Puts the card into the slot of target (a member or an empty slot of partyIdx); a card that is a
	/// member already swaps places with it.
	/// </summary>
	public bool ChangeMember(int partyIdx, MemberData target, CardInfo card) {
		if (IsExpedition(partyIdx)) {
			return false;
		}
		PartyForm form = GetForm(partyIdx);
		long[] row = (target._type == CharacterType.Sub) ? form.subForm : form.mainForm;
		long[] supRow = (target._type == CharacterType.Sub) ? form.supSubForm : form.supMainForm;
		int pos = target._posIdx;
		// old is the card being replaced at the target slot, or -1 when the slot was empty.
		long old = row[pos];
		if (old == card.idx) {
			return false;
		}
		CharacterType curType = GetCharaType(partyIdx, card.idx);
		// A card that is already a member trades places with old, and each card takes its own
		// supporter along.
		if (curType != CharacterType.None) {
			long[] curRow = (curType == CharacterType.Sub) ? form.subForm : form.mainForm;
			long[] curSupRow = (curType == CharacterType.Sub) ? form.supSubForm : form.supMainForm;
			int curPos = Array.IndexOf(curRow, card.idx);
			long sup = curSupRow[curPos];
			curRow[curPos] = old;
			curSupRow[curPos] = supRow[pos];
			row[pos] = card.idx;
			supRow[pos] = sup;
		} else {
			// 入れ替わる相手を外した上で入れられるか
			row[pos] = -1;
			CardSelectState.SelectState state = GetMemberState(partyIdx, card);
			if (state != CardSelectState.SelectState.None) {
				row[pos] = old;
				return false;
			}
			row[pos] = card.idx;
			// Filling an empty slot clears any leftover supporter there. Replacing a member keeps
			// that slot's supporter for the newcomer.
			if (old == -1) {
				supRow[pos] = -1;
			}
		}
		// Compacting afterwards can move the card forward if earlier main slots are empty.
		CompactMain(form);
		SetChanged();
		return true;
	}

	// メンバーを外す(サポーターも外れる)。メインパーティ最後のメインメンバーは外せない
	public bool RemoveMember(int partyIdx, long cardIdx) {
		PartyForm form = GetForm(partyIdx);
		// Outside conquest, the main party must keep at least one main member, so removing its
		// only main member fails.
		if (!_isConquest && partyIdx == _mainPartyIdx && Array.IndexOf(form.mainForm, cardIdx) >= 0 && Count(form.mainForm) <= 1) {
			return false;
		}
		if (!ClearMember(form, cardIdx)) {
			return false;
		}
		SetChanged();
		return true;
	}

	// 枠からカードを外して(サポーター枠ならそこだけ)メインを詰める
	private static bool ClearMember(PartyForm form, long cardIdx) {
		bool found = false;
		long[][] rows = { form.mainForm, form.subForm };
		long[][] supRows = { form.supMainForm, form.supSubForm };
		for (int r = 0; r < rows.Length; r++) {
			for (int i = 0; i < rows[r].Length; i++) {
				// found tells whether any slot held the card; RemoveMember and RemoveComposedCards
				// use it to decide whether to raise change flags.
				if (rows[r][i] == cardIdx) {
					rows[r][i] = -1;
					supRows[r][i] = -1;
					found = true;
				}
				if (supRows[r][i] == cardIdx) {
					supRows[r][i] = -1;
					found = true;
				}
			}
		}
		CompactMain(form);
		return found;
	}

	/// <summary>
	/// Clears the party; the leader of the main party stays (then false is returned).
	/// </summary>
	public bool RemoveAllMember(int partyIdx) {
		PartyForm form = GetForm(partyIdx);
		// keepLeader holds only for the non-conquest main party when its first main slot is
		// filled. That slot and its supporter are left as they are.
		bool keepLeader = !_isConquest && partyIdx == _mainPartyIdx && form.mainForm[0] != -1;
		for (int i = keepLeader ? 1 : 0; i < form.mainForm.Length; i++) {
			form.mainForm[i] = -1;
			form.supMainForm[i] = -1;
		}
		for (int i = 0; i < form.subForm.Length; i++) {
			form.subForm[i] = -1;
			form.supSubForm[i] = -1;
		}
		SetChanged();
		return !keepLeader;
	}

	// メインの列を前に詰める(先頭がリーダー)
	private static void CompactMain(PartyForm form) {
		// Members move forward together with their supporters, keeping their order: main [-1, 5,
		// -1, 7] becomes [5, 7, -1, -1]. Clearing the source before writing keeps this correct
		// when dst equals i.
		int dst = 0;
		for (int i = 0; i < form.mainForm.Length; i++) {
			if (form.mainForm[i] == -1) {
				continue;
			}
			long idx = form.mainForm[i];
			long sup = form.supMainForm[i];
			form.mainForm[i] = -1;
			form.supMainForm[i] = -1;
			form.mainForm[dst] = idx;
			form.supMainForm[dst] = sup;
			dst++;
		}
	}

	// 他のパーティからキャラ(メンバーもサポーターも)を外す
	public void RemoveFromOtherParty(int partyIdx, int charaID) {
		int src = SrcCharaId(charaID);
		for (int p = 0; p < FormNum(); p++) {
			PartyForm form = GetForm(p);
			if (p == partyIdx) {
				continue;
			}
			foreach (long[] slots in new long[][] { form.mainForm, form.subForm, form.supMainForm, form.supSubForm }) {
				// A clone of the row is walked because ClearMember rewrites the row and
				// CompactMain reorders the main row during the loop.
				foreach (long idx in (long[])slots.Clone()) {
					CardInfo card = FindCard(idx);
					if (card != null && SrcCharaId(card.ID) == src) {
						ClearMember(form, idx);
						// The supporter flag is raised for any removal, whether the card was a
						// member or a supporter.
						_supporterChanged = true;
					}
				}
			}
		}
		SetChanged();
	}

	private void SetChanged() {
		_partyChanged = true;
		// Any membership change raises both flags, so the screen rebuilds both the party list and
		// the card list.
		_otherChanged = true;
	}

	public void SetChangeTarget(MemberData memData) {
		_changeTarget = memData;
	}

	public MemberData GetChangeTarget() {
		return _changeTarget;
	}

	//-- サポーター --

	/// <summary>
	/// Whether the card may support the support target in the party: a character that is not a member
	/// of the party, not the target's own character, not another member's supporter (in conquest, in
	/// no other party). Its current supporter gives Selecting. (Its figures count only from level 40,
	/// GetSupParaUpRate; its abilities at any level.)
	/// </summary>
	public CardSelectState.SelectState GetSupporterState(int partyIdx, CardInfo card) {
		MemberData target = _supportTarget;
		PartyForm form = GetForm(partyIdx);
		if (target == null || target._cardInfo == null || card.type != CardType.Chara) {
			return CardSelectState.SelectState.InvalidCard;
		}
		// The current supporter is reported before the member and duplicate checks, so it stays
		// selectable and can be cleared.
		if (card.idx == target._supporterCardIdx) {
			return CardSelectState.SelectState.Selecting;
		}
		if (GetCharaType(partyIdx, card.idx) != CharacterType.None) {
			return CardSelectState.SelectState.InvalidCard;
		}
		// A card that already supports another member of this party is IsSupporter, so a card
		// supports at most one member per party.
		if (Array.IndexOf(form.supMainForm, card.idx) >= 0 || Array.IndexOf(form.supSubForm, card.idx) >= 0) {
			return CardSelectState.SelectState.IsSupporter;
		}
		if (SrcCharaId(card.ID) == SrcCharaId(target._cardInfo.ID)) {
			return CardSelectState.SelectState.SameCharacter;
		}
		// In conquest, a character that is a member or a supporter in any other party cannot be
		// chosen here.
		if (_isConquest) {
			int[] other = FindChara(card.ID, false, partyIdx);
			if (other[0] < 0) {
				other = FindChara(card.ID, true, partyIdx);
			}
			if (other[0] >= 0) {
				return CardSelectState.SelectState.InOtherPartySupporter;
			}
		}
		return CardSelectState.SelectState.None;
	}

	/// <summary>
	/// Makes the card the support target's supporter (null or its current one: none).
	/// </summary>
	public bool SetSupporter(int partyIdx, CardInfo card) {
		MemberData target = _supportTarget;
		if (target == null || target._cardInfo == null) {
			return false;
		}
		PartyForm form = GetForm(partyIdx);
		long[] supRow = (target._type == CharacterType.Sub) ? form.supSubForm : form.supMainForm;
		long[] row = (target._type == CharacterType.Sub) ? form.subForm : form.mainForm;
		// The target is found again by its card index rather than by a stored position. A target
		// that is no longer in its row gives false.
		int pos = Array.IndexOf(row, target._cardInfo.idx);
		if (pos < 0) {
			return false;
		}
		// Passing null or the current supporter clears the slot. This is how a tap on the current
		// supporter unsets it.
		if (card == null || card.idx == supRow[pos]) {
			supRow[pos] = -1;
		} else {
			if (GetSupporterState(partyIdx, card) != CardSelectState.SelectState.None) {
				return false;
			}
			supRow[pos] = card.idx;
		}
		// The target's own copy is updated too, so GetSupporterState sees the new current
		// supporter straight away.
		target._supporterCardIdx = supRow[pos];
		_supporterChanged = true;
		SetChanged();
		return true;
	}

	/// <summary>
	/// Drops the supporters that no longer fit: of an empty slot, gone, a member of the party or a
	/// supporter twice. Returns whether any was dropped.
	/// </summary>
	public bool ResetSupporterMember() {
		_supportTarget = null;
		bool changed = false;
		for (int p = 0; p < FormNum(); p++) {
			PartyForm form = GetForm(p);
			// seen is shared by the main and sub rows of one form. A card supporting twice keeps
			// only its first place, main row first.
			List<long> seen = new List<long>();
			changed |= ResetSupporterRow(form, form.mainForm, form.supMainForm, seen);
			changed |= ResetSupporterRow(form, form.subForm, form.supSubForm, seen);
		}
		if (changed) {
			SetChanged();
		}
		return changed;
	}

	private static bool ResetSupporterRow(PartyForm form, long[] row, long[] supRow, List<long> seen) {
		bool changed = false;
		for (int i = 0; i < supRow.Length; i++) {
			long sup = supRow[i];
			if (sup == -1) {
				continue;
			}
			// A supporter is dropped when its member slot is empty, when the card is no longer
			// owned, when it repeats, or when the card is itself a member of this form.
			if (row[i] == -1 || FindCard(sup) == null || seen.Contains(sup)
				|| Array.IndexOf(form.mainForm, sup) >= 0 || Array.IndexOf(form.subForm, sup) >= 0
			) {
				supRow[i] = -1;
				changed = true;
			} else {
				seen.Add(sup);
			}
		}
		return changed;
	}

	//-- 変更フラグ --

	public bool IsPartyMemberChanged() {
		return _partyChanged;
	}

	public void ClearChangedFlgParty() {
		_partyChanged = false;
	}

	public bool IsOtherMemberChanged() {
		return _otherChanged;
	}

	public void ClearChangedFlgOther() {
		_otherChanged = false;
	}

	public bool IsSupporterChanged() {
		return _supporterChanged;
	}

	public void ClearChangedFlgSupporter() {
		_supporterChanged = false;
	}

	// 編成(メンバー、サポーター、メインパーティ)が最初から変わったか
	public bool IsFormationChanged() {
		// Compares the live forms with the copies made at construction, so a change that was
		// undone by hand reads as unchanged.
		if (_mainPartyIdx != _orgMainPartyIdx) {
			return true;
		}
		for (int p = 0; p < _orgForms.Length; p++) {
			PartyForm form = GetForm(p);
			PartyForm org = _orgForms[p];
			if (!SameSlots(form.mainForm, org.mainForm) || !SameSlots(form.subForm, org.subForm)
				|| !SameSlots(form.supMainForm, org.supMainForm) || !SameSlots(form.supSubForm, org.supSubForm)
			) {
				return true;
			}
		}
		return false;
	}

	private static bool SameSlots(long[] a, long[] b) {
		if (a.Length != b.Length) {
			return false;
		}
		for (int i = 0; i < a.Length; i++) {
			if (a[i] != b[i]) {
				return false;
			}
		}
		return true;
	}

	// setParties に渡す全パーティの編成(JSON)
	public string setForm {
		get {
			List<object> list = new List<object>();
			for (int p = 0; p < FormNum(); p++) {
				PartyForm form = GetForm(p);
				Dictionary<string, object> dic = new Dictionary<string, object>();
				// Each form is written as its four slot arrays, one object per party, in party
				// order.
				dic["mainForm"] = form.mainForm;
				dic["subForm"] = form.subForm;
				dic["supMainForm"] = form.supMainForm;
				dic["supSubForm"] = form.supSubForm;
				list.Add(dic);
			}
			return Json.Serialize(list);
		}
	}

	//-- ロック --

	// 保存済みのロック状態
	public bool IsLockedCard(long cardIdx) {
		return _lockedCards.Contains(cardIdx);
	}

	// 今のロック状態を保存済みとして取り直す
	public long[] GetCurLockedCards() {
		// Call this after a save so that setLocked and setUnlocked start from empty again.
		_lockedCards.Clear();
		if (DataManager.user.player.card != null) {
			foreach (CardInfo card in DataManager.user.player.card) {
				if (card.locked) {
					_lockedCards.Add(card.idx);
				}
			}
		}
		return _lockedCards.ToArray();
	}

	public bool IsLockMemberChanged() {
		return setLocked.Length > 0 || setUnlocked.Length > 0;
	}

	// 新たにロックしたカード("1,2,3")
	public string setLocked {
		get { return LockDiff(true); }
	}

	// ロックを外したカード
	public string setUnlocked {
		get { return LockDiff(false); }
	}

	private string LockDiff(bool locked) {
		List<string> list = new List<string>();
		if (DataManager.user.player.card != null) {
			foreach (CardInfo card in DataManager.user.player.card) {
				// A card is listed when its current lock state equals locked but the snapshot
				// differs. For example, cards 3 and 8, locked now but not in the snapshot, give
				// 3,8 for setLocked.
				if (card.locked == locked && IsLockedCard(card.idx) != locked) {
					list.Add(card.idx.ToString());
				}
			}
		}
		return string.Join(",", list.ToArray());
	}

	//-- 武器 --

	// カードの武器枠の変更を覚える(最初の枠に戻したら送らない)
	public void AddWeaponChangeList(long cardIdx, int weaponIdx) {
		// Only the latest slot per card is kept; repeated changes overwrite it.
		_weaponChange[cardIdx] = weaponIdx;
	}

	// 変わった武器枠(JSON {"カード": 枠})、無ければ空
	public string makeChangeWeaponForm() {
		Dictionary<string, object> dic = new Dictionary<string, object>();
		foreach (KeyValuePair<long, int> pair in _weaponChange) {
			int org;
			// A card back on its construction-time slot is left out: card 12 that started on slot
			// 0, was switched to 1 and then back to 0 sends nothing.
			if (!_orgWeapon.TryGetValue(pair.Key, out org) || org != pair.Value) {
				dic[pair.Key.ToString()] = pair.Value;
			}
		}
		return (dic.Count == 0) ? string.Empty : Json.Serialize(dic);
	}

	//-- 合成 --

	public void ChangeTypeCompose(CardInfo card, ComposeType type) {
		if (card == null) {
			return;
		}
		// None removes the entry, so only cards with a compose role are stored and counted by
		// GetComposeNum.
		if (type == ComposeType.None) {
			_composeState.Remove(card.idx);
		} else {
			_composeState[card.idx] = type;
		}
	}

	public ComposeType GetComposeType(CardInfo card) {
		ComposeType type;
		return _composeState.TryGetValue(card.idx, out type) ? type : ComposeType.None;
	}

	public int GetComposeNum(ComposeType type) {
		int num = 0;
		foreach (ComposeType t in _composeState.Values) {
			if (t == type) {
				num++;
			}
		}
		return num;
	}

	// 素材カード(選んだ順)、無ければ null
	public MemberData[] GetComposeResources() {
		return GetComposeCards(ComposeType.Resource);
	}

	public MemberData[] GetSellingCards() {
		return GetComposeCards(ComposeType.Sell);
	}

	private MemberData[] GetComposeCards(ComposeType type) {
		List<MemberData> list = new List<MemberData>();
		foreach (KeyValuePair<long, ComposeType> pair in _composeState) {
			CardInfo card = FindCard(pair.Key);
			if (pair.Value == type && card != null) {
				// The member type is taken from the main party only.
				list.Add(new MemberData(card, GetCharaType(_mainPartyIdx, card.idx), -1));
			}
		}
		// An empty result is null, not an empty array.
		return (list.Count == 0) ? null : list.ToArray();
	}

	public void ResetResourceList() {
		RemoveComposeState(ComposeType.Resource);
	}

	public void ResetComposeState() {
		_composeState.Clear();
	}

	private void RemoveComposeState(ComposeType type) {
		// The keys are copied first, because removing from a Dictionary while enumerating it
		// throws.
		foreach (long idx in new List<long>(_composeState.Keys)) {
			if (_composeState[idx] == type) {
				_composeState.Remove(idx);
			}
		}
	}

	/// <summary>
	/// Whether the card may be fed or sold: not locked, not the base, in no party (member or
	/// supporter).
	/// </summary>
	public bool IsComposeUsable(CardInfo card) {
		// Locked cards and the chosen base are never usable. Beyond that, every slot of every
		// party, supporter rows included, is searched.
		if (card.locked || GetComposeType(card) == ComposeType.Base) {
			return false;
		}
		for (int p = 0; p < FormNum(); p++) {
			PartyForm form = GetForm(p);
			foreach (long[] slots in new long[][] { form.mainForm, form.subForm, form.supMainForm, form.supSubForm }) {
				if (Array.IndexOf(slots, card.idx) >= 0) {
					return false;
				}
			}
		}
		return true;
	}

	// 合成・売却で無くなったカードを所持とパーティから消す
	public void RemoveComposedCards(ComposeType type) {
		List<long> removed = new List<long>();
		// The indexes are gathered first, because the loop below removes them from _composeState.
		foreach (KeyValuePair<long, ComposeType> pair in _composeState) {
			if (pair.Value == type) {
				removed.Add(pair.Key);
			}
		}
		PlayerInfo player = DataManager.user.player;
		foreach (long idx in removed) {
			_composeState.Remove(idx);
			if (FindCard(idx) != null) {
				// Each removed card is dropped from the player's list if it is still there, and
				// from every party slot. Change flags rise only where a slot held it.
				player.RemoveCard(idx);
			}
			for (int p = 0; p < FormNum(); p++) {
				if (ClearMember(GetForm(p), idx)) {
					SetChanged();
				}
			}
		}
	}
}
