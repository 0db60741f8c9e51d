using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One party on the party check before a battle: its name, members, cost and the helper that
/// goes with it, and whether it meets the quest's entry limit.
/// </summary>
public class PartyCheckItem : MonoBehaviour
{
	public UILabel _txtPartyName;
	public UILabel _txtMembers;
	public UILabel _txtCost;
	public UITexture[] _charaIcons;
	public GameObject _nullHelper;
	public UITexture _helperIcon;

	private MapTextureManager _texManager;
	private int _partyIdx;
	private bool _isLimitEntryOK = true;
	/// <summary>Card id of each slot, main slots first; -1 for an empty slot.</summary>
	private List<int> _cids = new List<int>();
	private int _helperCid = -1;

	public void Initialize(MapTextureManager texManager, int partyIdx, FriendInfo helper, LimitBattleData limitEntry, bool isNoQuest, bool isConquest)
	{
		Setup(texManager, partyIdx, (helper != null) ? helper.card.ID : -1, limitEntry, isNoQuest, isConquest);
	}

	public void Initialize(MapTextureManager texManager, int partyIdx, FixedHelperData helper, LimitBattleData limitEntry, bool isNoQuest, bool isConquest)
	{
		Setup(texManager, partyIdx, (helper != null) ? helper.cid : -1, limitEntry, isNoQuest, isConquest);
	}

	/// <summary>isNoQuest is a battle field the helper does not join, so none is shown.</summary>
	private void Setup(MapTextureManager texManager, int partyIdx, int helperCid, LimitBattleData limitEntry, bool isNoQuest, bool isConquest)
	{
		_texManager = texManager;
		_partyIdx = partyIdx;

		PartyForm form;
		if (isConquest) {
			form = DataManager.conquest.GetPartyForm(partyIdx);
			_txtPartyName.text = PartyManager.GetPartyName(PartyManager.PartyType.Conquest, partyIdx);
		}
		else {
			form = DataManager.user.player.GetPartyForm(partyIdx);
			_txtPartyName.text = PartyManager.GetPartyName(PartyManager.PartyType.Normal, partyIdx);
		}

		List<CardInfo> members = new List<CardInfo>();
		List<long> slots = new List<long>(form.mainForm);
		slots.AddRange(form.subForm);
		_cids.Clear();
		string names = string.Empty;
		int cost = 0;
		for (int i = 0; i < slots.Count; i++) {
			CardInfo card = (slots[i] < 0) ? null : DataManager.user.player.GetCardInfoByIndex(slots[i]);
			if (card == null) {
				_cids.Add(-1);
				continue;
			}
			_cids.Add(card.ID);
			members.Add(card);
			charaParameter param = DataManager.chara.get(card.ID);
			if (param != null) {
				names += param.name + " Lv." + card.lv + "\n";
				cost += param.cost;
			}
		}
		_txtMembers.text = names.TrimEnd('\n');
		_txtCost.text = "COST " + cost + "/" + DataManager.user.player.costMax;

		_helperCid = isNoQuest ? -1 : helperCid;
		_nullHelper.SetActive(_helperCid > 0);

		_isLimitEntryOK = (limitEntry == null) || CheckLimit(limitEntry, members, cost);
	}

	/// <summary>
	/// The quest's entry limit against the party: total cost, or every member's job, rarity, cost
	/// or home. "only" asks for the exact value, "under" for at most, "over" for at least; a rarity
	/// limit that is not "only" is an upper one.
	/// </summary>
	private bool CheckLimit(LimitBattleData limit, List<CardInfo> members, int totalCost)
	{
		if (limit.category == LimitBattleType.cost) {
			return totalCost <= limit.param.border;
		}
		for (int i = 0; i < members.Count; i++) {
			charaParameter param = DataManager.chara.get(members[i].ID);
			if (param == null) {
				continue;
			}
			bool ok = true;
			switch (limit.category) {
			case LimitBattleType.job:
				ok = System.Array.IndexOf(limit.param.enable_jobs, param.jobtype) >= 0;
				break;
			case LimitBattleType.rarity:
				ok = (limit.param.compare == LimitParamType.only) ? members[i].rarity == limit.param.rarity : members[i].rarity <= limit.param.rarity;
				break;
			case LimitBattleType.characost:
				if (limit.param.compare == LimitParamType.only) {
					ok = param.cost == limit.param.border;
				}
				else if (limit.param.compare == LimitParamType.under) {
					ok = param.cost <= limit.param.border;
				}
				else {
					ok = param.cost >= limit.param.border;
				}
				break;
			case LimitBattleType.home:
				ok = System.Array.IndexOf(limit.param.home, param.home) >= 0;
				break;
			}
			if (!ok) {
				return false;
			}
		}
		return true;
	}

	/// <summary>Sets the member and helper icons, once the party check has made their textures.</summary>
	public void SetCharaIcon()
	{
		for (int i = 0; i < _charaIcons.Length && i < _cids.Count; i++) {
			_charaIcons[i].mainTexture = GetIcon(_cids[i]);
		}
		if (_helperCid > 0) {
			_helperIcon.mainTexture = GetIcon(_helperCid);
		}
	}

	private Texture2D GetIcon(int cid)
	{
		if (cid <= 0) {
			return _texManager.GetEmptyIconTex();
		}
		Texture2D tex = _texManager.GetIconTexture(_texManager.GetIconTexName(cid));
		return (tex != null) ? tex : _texManager.GetDummyIconTex();
	}

	public int GetPartyIdx()
	{
		return _partyIdx;
	}

	public bool IsLimitEntryOK()
	{
		return _isLimitEntryOK;
	}
}
