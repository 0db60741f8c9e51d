using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A town (a place of the area map) with its quest list, the bar and the quest clear box; also the
/// raid, casino and conquest towns. SeqMap polls GetCurrentState and answers each selection state
/// (AP check, helper select...) by calling back ExecQuest, SelectItem or ClearSelectedState.
/// </summary>
public class PanelTown : MonoBehaviour
{
	public enum LandmarkState
	{
		Update,			// 待機中
		CheckAP,		// クエストのＡＰ確認
		CardNumOver,	// カード所持数オーバー
		SelectQuest,	// クエストを決めた
		QuestClear,		// クエストクリア報酬を開ける
		CheckSoul,		// レイドの魂力確認
		SelectRaid,		// レイドボスを決めた
		ExitRaid,		// レイドの町から出る
		SelectCasino,	// カジノのクエストを決めた
		ExitCasino,		// カジノから出る
		CheckBrave,		// 討伐戦の勇気点確認
		SelectConquest,	// 討伐戦の拠点を決めた
		ExitConquest,	// 討伐戦の町から出る
		PlayingEffects,	// 演出中
		Max,			// 準備中、または退場中
	}

	/// <summary>What the player did before coming to the town.</summary>
	public enum LastMode
	{
		FromMap,		// マップから来た
		AfterQuest,		// クエストから戻った
		AfterRaid,		// レイドから戻った
		AfterConquest,	// 討伐戦から戻った
	}

	public static LastMode lastMode = LastMode.FromMap;
	/// <summary>Set when a quest is entered; the town then shows what the quest left (clear box).</summary>
	public static bool _setQuestEffect = false;
	private static RaidBossParam _selectedRaidBoss = null;
	private static ConquestParam _selectedConquest = null;

	public UITexture _bgTex;
	public GameObject _nullPlaceName;
	public UILabel _placeName;
	public GameObject _nullQuestLogo;
	public GameObject _nullList;
	public UIGrid _gridQuest;
	public GameObject _btnBar;
	public GameObject _btnQuestClear;
	public GameObject _btnBack;
	public GameObject _nullConquest;
	public MapTextureManager _texManager;

	private readonly float _dismissTime = 0.3f;

	private LandmarkState _state = LandmarkState.Max;
	private int _areaId = -1;
	private int _townId = -1;
	private QuestDigest[] _quests = null;
	private List<GameObject> _questItems = new List<GameObject>();
	private QuestDigest _selectedQuest = null;
	/// <summary>Background still being loaded; null once shown.</summary>
	private string _bgTexName = null;
	/// <summary>Time left of the leaving animation; negative while not leaving.</summary>
	private float _dismissCounter = -1.0f;
	private PanelConquestStageSelect _stageSelect = null;
	/// <summary>The camp (first) and the strongholds of the conquest town.</summary>
	private List<ConquestListItem> _conquestItems = new List<ConquestListItem>();
	private PanelConquestWindow _conquestWindow = null;

	void Update()
	{
		if (_bgTexName != null) {
			Texture2D tex = AssetBundleManager.Get().GetObject(typeof(Texture2D), _bgTexName, null) as Texture2D;
			if (tex != null) {
				_bgTex.mainTexture = tex;
				_bgTex.enabled = true;
				_bgTex.MarkAsChangedLite();
				_bgTexName = null;
				SequenceManager.FinishTransition();
			}
		}

		// Once the town has left, a state other than Max lets SeqMap go on.
		if (_dismissCounter >= 0.0f) {
			_dismissCounter -= Time.deltaTime;
			if (_dismissCounter < 0.0f) {
				_state = LandmarkState.Update;
				gameObject.SetActive(false);
			}
		}
	}

	//-------------------------------------
	// 静的な状態
	//-------------------------------------
	public static RaidBossParam GetSelectedRaidBossInfo()
	{
		return _selectedRaidBoss;
	}

	public static ConquestParam GetSelectedConquestParam()
	{
		return _selectedConquest;
	}

	public static void ClearStaticValues()
	{
		lastMode = LastMode.FromMap;
		_setQuestEffect = false;
		_selectedRaidBoss = null;
		_selectedConquest = null;
	}

	//-------------------------------------
	// 表示
	//-------------------------------------
	public void Initialize(int areaId, int townId)
	{
		gameObject.SetActive(true);
		_areaId = areaId;
		_townId = townId;
		_quests = null;
		_selectedQuest = null;
		_dismissCounter = -1.0f;
		_btnBar.SetActive(false);
		_btnQuestClear.SetActive(false);
		_btnBack.SetActive(!SeqMap.isNormalTown);
		_placeName.text = string.Empty;

		daAreaInfo area = DataManager.map.getAreaInfo(areaId);
		daPlaceInfo place = (area != null) ? area.getPlace(townId) : null;
		if (place != null) {
			_placeName.text = place.name;
			_quests = place.getQuests();
			_btnBar.SetActive(place.gacha > 0);
		}
		ResetQuestList();
		ResetConquestField();
		_state = LandmarkState.Max;
	}

	/// <summary>
	/// Shows the town; isAssetLoad loads its background first. Coming back from a play that cleared its
	/// quest puts out the clear box of that quest's reward.
	/// </summary>
	public void BringIn(bool isAssetLoad)
	{
		gameObject.SetActive(true);
		_dismissCounter = -1.0f;
		if (isAssetLoad) {
			_bgTexName = string.Format("TownBG_{0:D4}", SeqMap.isConquestTown ? (DataManager.conquest.isDusk() ? SeqMap._conquestNightBG : SeqMap._conquestTownBG) : _townId);
			_bgTex.enabled = false;
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/TownBG", _bgTexName);
		}
		else {
			SequenceManager.FinishTransition();
		}
		BringInList();

		QuestDigest last = DataManager.quest.lastPlayedQuest;
		if (_setQuestEffect && lastMode == LastMode.AfterQuest && DataManager.quest.getLastClearReward() != null
			&& last.area_id == _areaId && last.place_id == _townId) {
			_btnQuestClear.SetActive(true);
		}
		// What the last play left is shown once: the next town comes as from the map.
		_setQuestEffect = false;
		lastMode = LastMode.FromMap;
		_state = LandmarkState.Update;
	}

	/// <summary>
	/// With anim the town plays its leaving and reports Max until it is gone; without, it hides at
	/// once and keeps its state.
	/// </summary>
	public void Dismiss(bool anim)
	{
		DismissList();
		if (anim && gameObject.activeInHierarchy) {
			_state = LandmarkState.Max;
			_dismissCounter = _dismissTime;
		}
		else {
			gameObject.SetActive(false);
		}
	}

	public void BringInList()
	{
		_nullList.SetActive(true);
		_gridQuest.Reposition();
	}

	public void DismissList()
	{
		_nullList.SetActive(false);
	}

	public void ResetQuestList()
	{
		for (int i = 0; i < _questItems.Count; i++) {
			_questItems[i].SetActive(false);
			NGUITools.Destroy(_questItems[i]);
		}
		_questItems.Clear();
		GameObject prefab = Resources.Load("2D/Prefab/Map/QuestItem") as GameObject;
		if (SeqMap.isRaidTown) {
			ResetRaidList(prefab);
		}
		if (_quests == null) {
			return;
		}

		for (int i = 0; i < _quests.Length; i++) {
			QuestDigest quest = _quests[i];
			// Routes are fought from the area map, and a quest outside its hours is not offered.
			if (quest.isRouteQuest || !quest.isTimeExecutable) {
				continue;
			}
			GameObject obj = NGUITools.AddChild(_gridQuest.gameObject, prefab);
			obj.name = string.Format("QuestItem_{0:D2}", i);
			obj.GetComponent<UIButtonMessage>().target = gameObject;
			int needAP = (int)((float)quest.stamina * DataManager.various.GetAPBonus(quest.quest_id));
			obj.transform.FindChild("Label_Name").GetComponent<UILabel>().text = quest.name;
			obj.transform.FindChild("Label_Info").GetComponent<UILabel>().text = "AP " + needAP + "  Lv." + quest.difficulty;
			_questItems.Add(obj);
		}
		_gridQuest.Reposition();
	}

	/// <summary>Mission marks follow the quests, so the list is made again.</summary>
	public void UpdateMissionIcons()
	{
		ResetQuestList();
	}

	public void HidePlaceName(bool hide)
	{
		_nullPlaceName.SetActive(!hide);
	}

	public void HideQuestLogo(bool hide)
	{
		_nullQuestLogo.SetActive(!hide);
	}

	public bool IsLoadingBG()
	{
		return _bgTexName != null;
	}

	//-------------------------------------
	// 状態
	//-------------------------------------
	public LandmarkState GetCurrentState()
	{
		return _state;
	}

	public QuestDigest GetSelectedQuestDigest()
	{
		return _selectedQuest;
	}

	/// <summary>The AP was checked: the chosen quest is entered.</summary>
	public void ExecQuest()
	{
		_state = (_selectedQuest != null && _selectedQuest.is_casino) ? LandmarkState.SelectCasino : LandmarkState.SelectQuest;
	}

	/// <summary>The soul was checked or recovered: the chosen raid boss is fought.</summary>
	public void ExecRaid()
	{
		_state = LandmarkState.SelectRaid;
	}

	/// <summary>The soul was not recovered: back to the raid boss list.</summary>
	public void BringBackRaidWindow()
	{
		_state = LandmarkState.Update;
	}

	/// <summary>Back to choosing, with the quest still chosen.</summary>
	public void SelectItem()
	{
		_state = LandmarkState.Update;
	}

	public void ClearSelectedState()
	{
		_selectedQuest = null;
		_state = LandmarkState.Update;
	}

	/// <summary>The item of the next main quest (the server's next_main) if this town offers it.</summary>
	public GameObject GetMainQuestItem()
	{
		for (int i = 0; i < _questItems.Count; i++) {
			int index = int.Parse(_questItems[i].name.Substring(_questItems[i].name.LastIndexOf('_') + 1));
			if (_quests[index].quest_id == DataManager.quest.next_main) {
				return _questItems[i];
			}
		}
		return null;
	}

	public GameObject GetBarButton()
	{
		return _btnBar;
	}

	//-------------------------------------
	// レイド
	//-------------------------------------
	/// <summary>The raid town lists the bosses of the raid; a boss is fought with one soul.</summary>
	private void ResetRaidList(GameObject prefab)
	{
		for (int i = 0; i < DataManager.raid.list.Length; i++) {
			RaidBossParam boss = DataManager.raid.list[i];
			GameObject obj = NGUITools.AddChild(_gridQuest.gameObject, prefab);
			obj.name = string.Format("RaidItem_{0:D2}", i);
			UIButtonMessage msg = obj.GetComponent<UIButtonMessage>();
			msg.target = gameObject;
			msg.functionName = "SelectRaid";
			obj.transform.FindChild("Label_Name").GetComponent<UILabel>().text = boss.boss_param.name;
			obj.transform.FindChild("Label_Info").GetComponent<UILabel>().text = "Lv." + boss.boss_param.lv;
			_questItems.Add(obj);
		}
	}

	private void SelectRaid(GameObject obj)
	{
		if (_state != LandmarkState.Update) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		int index = 0;
		int.TryParse(obj.name.Substring(obj.name.LastIndexOf('_') + 1), out index);
		_selectedRaidBoss = DataManager.raid.list[index];
		DataManager.raid.execCurrent = _selectedRaidBoss;
		DataManager.raid.usingSoul = 1;
		// 魂力が足りなければ回復を選ばせる
		_state = (DataManager.user.player.powerNow >= DataManager.raid.usingSoul) ? LandmarkState.SelectRaid : LandmarkState.CheckSoul;
	}

	//-------------------------------------
	// 討伐戦
	//-------------------------------------
	/// <summary>
	/// The conquest town: a camp, which opens the expedition window, and the strongholds of the field.
	/// Coming in while no expedition is under way opens the expedition window at once.
	/// </summary>
	private void ResetConquestField()
	{
		CloseConquestWindow();
		for (int i = 0; i < _conquestItems.Count; i++) {
			_conquestItems[i].DestroyItem();
		}
		_conquestItems.Clear();
		if (!SeqMap.isConquestTown) {
			return;
		}
		GameObject prefab = Resources.Load("2D/Prefab/NetEvent/ConquestListItem") as GameObject;
		AddConquestItem(prefab, new ConquestParam(), true);
		for (int i = 0; i < DataManager.conquest.param.Length; i++) {
			AddConquestItem(prefab, DataManager.conquest.param[i], false);
		}
		if (DataManager.conquest.data != null && !DataManager.conquest.data.trying) {
			CreateConquestStageSelect(PanelConquestStageSelect.eWindowType.StageSelect, PlayerPrefs.GetInt("ConquestStageNum", DataManager.conquest.data.reached_expedition_cnt + 1));
		}
	}

	private void AddConquestItem(GameObject prefab, ConquestParam info, bool isHome)
	{
		GameObject obj = NGUITools.AddChild(_nullConquest, prefab);
		obj.name = isHome ? "ConquestListItem_Camp" : string.Format("ConquestListItem_{0:D2}", info.base_id);
		obj.transform.localPosition = new Vector3(-360.0f + 240.0f * _conquestItems.Count, (_conquestItems.Count % 2 == 0) ? 60.0f : -60.0f, 0.0f);
		ConquestListItem item = obj.GetComponent<ConquestListItem>();
		item.InitConquestItem(_texManager, gameObject, info, isHome);
		item.FinishFadeIn();
		_conquestItems.Add(item);
	}

	private void ShowConquestField(bool show)
	{
		for (int i = 0; i < _conquestItems.Count; i++) {
			if (show) {
				_conquestItems[i].BringIn();
			}
			else {
				_conquestItems[i].Dismiss();
			}
		}
	}

	/// <summary>
	/// Opens the expedition window of the conquest on the given stage; the clear type shows the
	/// rewards of the last expedition first.
	/// </summary>
	public void CreateConquestStageSelect(PanelConquestStageSelect.eWindowType type, int currentStage)
	{
		ShowConquestField(false);
		if (_stageSelect == null) {
			GameObject obj = NGUITools.AddChild(_nullConquest, Resources.Load("2D/Prefab/NetEvent/Panel_ConquestStageSelect") as GameObject);
			obj.name = "Panel_ConquestStageSelect";
			_stageSelect = obj.GetComponent<PanelConquestStageSelect>();
		}
		_stageSelect.InitWindow(gameObject, _texManager, type, "SelectConquestStage", DataManager.conquest.getRewardItem(), currentStage);
	}

	/// <summary>The expedition's result has been shown (the window is back to choosing) or the window is gone.</summary>
	public bool isConquestResultEnd()
	{
		return _stageSelect == null || !_stageSelect.gameObject.activeSelf || _stageSelect.IsDone();
	}

	/// <summary>A conquest battle has ended: the stronghold's window shows how it stands now.</summary>
	public void ConquestBattleFinish(ConquestParam param)
	{
		_selectedConquest = null;
		DataManager.conquest.setPreBattleBaseId(-1);
		if (param == null) {
			return;
		}
		CloseConquestStageSelect();
		// The result window takes its OK itself (selectCommand is the attack window's).
		CreateConquestWindow().InitWindow(gameObject, _texManager, param.status, true, param, (PanelConquestWindow.ConquestWindowSelectType type) => {
			CloseConquestWindow();
			_state = LandmarkState.Update;
		});
	}

	private void CloseConquestStageSelect()
	{
		if (_stageSelect != null) {
			_stageSelect.Dismiss(true);
			_stageSelect = null;
		}
		ShowConquestField(true);
	}

	private PanelConquestWindow CreateConquestWindow()
	{
		CloseConquestWindow();
		GameObject obj = NGUITools.AddChild(_nullConquest, Resources.Load("2D/Prefab/NetEvent/Panel_ConquestWindow") as GameObject);
		obj.name = "Panel_ConquestWindow";
		_conquestWindow = obj.GetComponent<PanelConquestWindow>();
		return _conquestWindow;
	}

	private void CloseConquestWindow()
	{
		if (_conquestWindow != null) {
			_conquestWindow.Dismiss(true);
			_conquestWindow = null;
		}
	}

	public void ClearConquestState()
	{
		_selectedConquest = null;
		_state = LandmarkState.Update;
	}

	/// <summary>The courage was recovered: the chosen stronghold is attacked.</summary>
	public void RecoverCPEnd()
	{
		_state = (_selectedConquest != null) ? LandmarkState.SelectConquest : LandmarkState.Update;
	}

	//-------------------------------------
	// 討伐戦の窓からの通知
	//-------------------------------------
	/// <summary>The expedition window's start: the field of that expedition.</summary>
	private void SelectConquestStage(int stage)
	{
		PlayerPrefs.SetInt("ConquestStageNum", stage);
		CloseConquestStageSelect();
	}

	/// <summary>The expedition window's back: to the field of the expedition under way.</summary>
	private void SelectConquestBack()
	{
		CloseConquestStageSelect();
	}

	/// <summary>The camp of the field opens the expedition window (open), the window's camp button closes it.</summary>
	private void SelectConquestHome(bool open)
	{
		if (!open) {
			CloseConquestStageSelect();
			return;
		}
		if (_state != LandmarkState.Update || _conquestWindow != null) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		int stage = DataManager.conquest.data.trying ? DataManager.conquest.data.expedition_cnt : PlayerPrefs.GetInt("ConquestStageNum", DataManager.conquest.data.reached_expedition_cnt + 1);
		CreateConquestStageSelect(PanelConquestStageSelect.eWindowType.StageSelect, stage);
	}

	/// <summary>The expedition window's home: the conquest town is left.</summary>
	private void GoHome()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		CloseConquestStageSelect();
		_state = LandmarkState.ExitConquest;
	}

	/// <summary>The golden flute of the expedition window starts the bravery time.</summary>
	private void EntryBraveryTime()
	{
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.entryBraveryTime((DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) {
				return;
			}
			if (res == DP_RESULT.SUCCESS) {
				SoundManager.GetSePlayer().PlaySE("SE_EVENT_OPEN");
			}
			else {
				SequenceManager.SetErrorWindow(delegate(bool ok) { }, "觉醒的黄金笛无法使用。\n请重新选择一次。(Err:" + (int)res + ")", "OK");
			}
		});
	}

	/// <summary>A stronghold of the field: its window, to attack it or see how it stands.</summary>
	private void SelectConquestBattle(ConquestParam info)
	{
		if (_state != LandmarkState.Update || _conquestWindow != null || _stageSelect != null) {
			return;
		}
		CreateConquestWindow().InitWindow(gameObject, _texManager, info.status, false, info);
	}

	/// <summary>
	/// The stronghold window's choice (its target is DataManager.conquest.execCurrent): an attack goes
	/// to the battle, through the courage recovery when the attack takes more courage than is left;
	/// the item opens the recovery; anything else closes the window.
	/// </summary>
	private void selectCommand(PanelConquestWindow.ConquestWindowSelectType type)
	{
		CloseConquestWindow();
		switch (type) {
		case PanelConquestWindow.ConquestWindowSelectType.ExecAttack:
		case PanelConquestWindow.ConquestWindowSelectType.FullAttack:
			_selectedConquest = DataManager.conquest.execCurrent;
			_state = (DataManager.conquest.useBraveNum > DataManager.conquest.braveNow) ? LandmarkState.CheckBrave : LandmarkState.SelectConquest;
			break;
		case PanelConquestWindow.ConquestWindowSelectType.UseItem:
			_selectedConquest = null;
			_state = LandmarkState.CheckBrave;
			break;
		default:
			_state = LandmarkState.Update;
			break;
		}
	}

	//-------------------------------------
	// 入力
	//-------------------------------------
	private void SelectQuest(GameObject obj)
	{
		if (_state != LandmarkState.Update) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		int index = 0;
		int.TryParse(obj.name.Substring(obj.name.LastIndexOf('_') + 1), out index);
		_selectedQuest = _quests[index];
		// 所持カードに空きがなければ報酬を受け取れない
		if (DataManager.user.player.card.Length >= DataManager.user.player.cardMax) {
			_state = LandmarkState.CardNumOver;
		}
		else {
			_state = LandmarkState.CheckAP;
		}
	}

	private void OnTapQuestClear()
	{
		if (_state != LandmarkState.Update) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_btnQuestClear.SetActive(false);
		_state = LandmarkState.QuestClear;
	}

	private void OnTapBar()
	{
		if (_state != LandmarkState.Update) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_state = LandmarkState.Max;
		SeqLottery.SetAreaPlaceMode(_areaId, _townId);
		SequenceManager.ChangeSequence("Lottery");
	}

	/// <summary>The raid, casino and conquest towns are left through their own back button.</summary>
	private void OnTapBack()
	{
		if (_state != LandmarkState.Update) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		if (SeqMap.isRaidTown) {
			_state = LandmarkState.ExitRaid;
		}
		else if (SeqMap.isConquestTown) {
			_state = LandmarkState.ExitConquest;
		}
		else {
			_state = LandmarkState.ExitCasino;
		}
	}
}
