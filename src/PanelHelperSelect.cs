using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Helper select before a quest, raid or conquest battle: the quest's fixed helper, or one of the
/// player's friends, or none; then the party check, which picks the party. SeqMap polls GetState
/// and enters the battle on Decide.
/// </summary>
public class PanelHelperSelect : MonoBehaviour
{
	public enum eHelperSelectState
	{
		Loading,	// ヘルパー一覧を取得中
		Update,		// ヘルパー選択中
		CheckChara,	// キャラ詳細を表示中
		PartyCheck,	// パーティ確認中
		Decide,		// 出撃決定
		Exit,		// 戻る
		Max,		// 非表示
	}

	/// <summary>The status every helper item shows, switched by a button.</summary>
	public enum eInfoType
	{
		Level,
		Hp,
		Attack,
		Max,
	}

	/// <summary>
	/// A helper was chosen and the party check was left for the party screen; coming back opens the
	/// party check again with the same helper.
	/// </summary>
	public static bool _isHelperSelected = false;

	public UILabel _txtQuestName;
	public UIGrid _gridHelper;
	public UILabel _txtInfoType;
	public GameObject _nullPartyCheck;
	public MapTextureManager _texManager;

	private static readonly string[] _infoTypeName = new string[] { "Lv.", "HP", "Atk" };

	private eHelperSelectState _state = eHelperSelectState.Max;
	private QuestDigest _quest = null;
	private BossParam _raidBoss = null;
	private ConquestParam _conquest = null;
	private List<HelperInfoItem> _items = new List<HelperInfoItem>();
	private eInfoType _infoType = eInfoType.Level;
	private PanelPartyCheck _partyCheck = null;
	private GameObject _charaInfoObj = null;

	public void BringIn()
	{
		gameObject.SetActive(true);
		_state = eHelperSelectState.Loading;
	}

	public void Initialize(QuestDigest quest)
	{
		Setup(quest, null, null, (quest != null) ? quest.name : string.Empty);
	}

	public void Initialize(BossParam raidBoss)
	{
		Setup(null, raidBoss, null, raidBoss.name);
	}

	public void Initialize(ConquestParam conquest)
	{
		Setup(null, null, conquest, conquest.name);
	}

	public eHelperSelectState GetState()
	{
		return _state;
	}

	/// <summary>What the tutorial's guide points at: the first helper, then the party check's start button.</summary>
	public GameObject GetGuideTarget()
	{
		if (_partyCheck != null) {
			return _partyCheck._startButton.gameObject;
		}
		return (_items.Count > 0) ? _items[0].gameObject : null;
	}

	/// <summary>Closes the party check and the helper select with it.</summary>
	public void DismissPartyCheck()
	{
		if (_partyCheck != null) {
			NGUITools.Destroy(_partyCheck.gameObject);
			_partyCheck = null;
		}
		CloseCharaInfo();
		_isHelperSelected = false;
		gameObject.SetActive(false);
		_state = eHelperSelectState.Max;
	}

	/// <summary>
	/// A quest with a fixed helper offers only that one; otherwise the friends are fetched and
	/// listed.
	/// </summary>
	private void Setup(QuestDigest quest, BossParam raidBoss, ConquestParam conquest, string title)
	{
		_quest = quest;
		_raidBoss = raidBoss;
		_conquest = conquest;
		_txtQuestName.text = title;
		_txtInfoType.text = _infoTypeName[(int)_infoType];
		ClearItems();

		if (quest != null && quest.isExistFixedHelper) {
			HelperInfoItem item = AddItem(0);
			item.InitHelperItem(_texManager, gameObject, quest.getFixedHelperData());
			ShowList();
			return;
		}

		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.getFriendList(delegate(DP_RESULT res) {
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if (this == null) {
				return;
			}
			// Without the friends the player can still go without a helper.
			FriendInfo[] friends = DataManager.user.friendList;
			if ((res == DP_RESULT.SUCCESS || res == DP_RESULT.ERR_API_NOT_MODIFIED) && friends != null) {
				List<int> cids = new List<int>(friends.Length);
				for (int i = 0; i < friends.Length; i++) {
					cids.Add(friends[i].card.ID);
				}
				_texManager.CreateIconTextures(cids);
				for (int i = 0; i < friends.Length; i++) {
					HelperInfoItem item = AddItem(i);
					item.InitHelperItem(_texManager, gameObject, friends[i], false);
					item.SetHelperStatus(_infoType);
				}
			}
			ShowList();
		});
	}

	private HelperInfoItem AddItem(int index)
	{
		GameObject obj = NGUITools.AddChild(_gridHelper.gameObject, Resources.Load("2D/Prefab/Map/HelperInfoItem") as GameObject);
		obj.name = string.Format("HelperInfoItem_{0:D2}", index);
		HelperInfoItem item = obj.GetComponent<HelperInfoItem>();
		_items.Add(item);
		return item;
	}

	private void ClearItems()
	{
		for (int i = 0; i < _items.Count; i++) {
			_items[i].DestroyItem();
		}
		_items.Clear();
	}

	private void ShowList()
	{
		_gridHelper.Reposition();
		_state = eHelperSelectState.Update;
		if (_isHelperSelected) {
			OpenPartyCheck();
		}
	}

	private void OpenPartyCheck()
	{
		GameObject obj = NGUITools.AddChild(_nullPartyCheck, Resources.Load("2D/Prefab/Map/Panel_PartyCheck") as GameObject);
		obj.name = "Panel_PartyCheck";
		_partyCheck = obj.GetComponent<PanelPartyCheck>();
		_partyCheck.Initialize(_texManager, gameObject, _quest, _raidBoss, _conquest);
		_partyCheck.BringIn();
		_isHelperSelected = true;
		_state = eHelperSelectState.PartyCheck;
	}

	private void CloseCharaInfo()
	{
		if (_charaInfoObj != null) {
			Destroy(_charaInfoObj);
			_charaInfoObj = null;
		}
	}

	//-------------------------------------
	// ヘルパー項目から
	//-------------------------------------
	private void OnClickHelper(FriendInfo helper)
	{
		if (_state != eHelperSelectState.Update) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		DataManager.battle.selectedHelper = helper;
		OpenPartyCheck();
	}

	/// <summary>The quest's fixed helper joins from the quest data, so no friend is sent.</summary>
	private void OnClickSpGuest()
	{
		if (_state != eHelperSelectState.Update) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		DataManager.battle.selectedHelper = null;
		OpenPartyCheck();
	}

	/// <summary>A friend (FriendInfo) or the fixed helper (CardInfo) is shown in detail.</summary>
	private void OnClickIcon(object target)
	{
		if (_state != eHelperSelectState.Update) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		CardInfo card = target as CardInfo;
		CardInfo supporter = null;
		FriendInfo friend = target as FriendInfo;
		if (friend != null) {
			card = friend.card;
			if (friend.isFriend && friend.sup_cid > 0) {
				supporter = new CardInfo(friend.sup_cid, CardType.Chara);
				supporter.lv = friend.sup_lv;
			}
		}
		_charaInfoObj = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Party/UI_Root_CharaInfo") as GameObject);
		_charaInfoObj.name = "UI_Root_CharaInfo";
		CharaInfo charaInfo = _charaInfoObj.GetComponentInChildren<CharaInfo>();
		charaInfo.Initialize(Camera.main, gameObject, CharaInfo.SideMenuType.Helper);
		charaInfo.Show(card, CharaInfo.SideMenuType.Helper, supporter);
		_state = eHelperSelectState.CheckChara;
	}

	/// <summary>The character detail was closed.</summary>
	private void OnClickExit()
	{
		CloseCharaInfo();
		_state = eHelperSelectState.Update;
	}

	//-------------------------------------
	// パーティ確認から
	//-------------------------------------
	private void OnClickPartyDecide(int partyIdx)
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		DataManager.battle.partyIdx = partyIdx;
		// The choice is used now, so the next helper select starts afresh.
		_isHelperSelected = false;
		_state = eHelperSelectState.Decide;
	}

	private void OnClickPartyCancel()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_partyCheck.Dismiss();
		_partyCheck = null;
		_isHelperSelected = false;
		_state = eHelperSelectState.Update;
	}

	//-------------------------------------
	// ボタン
	//-------------------------------------
	private void OnTapNoHelper()
	{
		OnClickSpGuest();
	}

	private void OnTapInfoType()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_infoType = (eInfoType)(((int)_infoType + 1) % (int)eInfoType.Max);
		_txtInfoType.text = _infoTypeName[(int)_infoType];
		for (int i = 0; i < _items.Count; i++) {
			// The fixed helper shows its own status plate.
			if (_items[i].GetHelperInfo() != null) {
				_items[i].SetHelperStatus(_infoType);
			}
		}
	}

	private void OnTapBack()
	{
		if (_state != eHelperSelectState.Update) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_state = eHelperSelectState.Exit;
	}
}
