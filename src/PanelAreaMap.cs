using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Area map: a landmark icon for each place and a path for each route between places. A route is
/// fought through its quest from the battle target at the path's open edge; the path fills as the
/// quest's steps are cleared. Treasures won on a route wait on the map to be opened. SeqMap polls
/// GetCurrentState.
/// </summary>
public class PanelAreaMap : MonoBehaviour
{
	public enum AreaMapState
	{
		Update,				// 待機中
		SelectLandmark,		// 拠点を選んだ
		CheckAP,			// 戦闘ターゲットのＡＰ確認
		CardNumOver,		// カード所持数オーバー
		SelectBattleTarget,	// 戦闘ターゲットを決めた
		TreasureGet,		// 宝箱を開ける
		PlayingEffects,		// ルート開放演出中
		Max,				// 準備中、または非表示
	}

	/// <summary>
	/// Set when a quest is entered. The next area map then plays the progress the last route quest
	/// made and shows the treasures it opened.
	/// </summary>
	public static bool _setRouteOpenEffect = false;

	public UITexture _mapTex;
	/// <summary>Whole map, dragged by the landmarks.</summary>
	public Transform _nullMap;
	public GameObject _nullLandmark;
	public GameObject _nullPath;
	public GameObject _nullTarget;
	public GameObject _nullAreaName;
	public UILabel _areaName;
	/// <summary>Information of the chosen battle target, with its go button.</summary>
	public GameObject _nullDigest;
	public UILabel _digestName;
	public UILabel _digestInfo;
	public GameObject _btnTreasure;

	private AreaMapState _state = AreaMapState.Max;
	private int _areaId = -1;
	private AreaMapInfo _mapInfo = new AreaMapInfo();
	/// <summary>Map picture still being loaded; null once shown.</summary>
	private string _mapTexName = null;

	private List<LandmarkIcon> _landmarkList = new List<LandmarkIcon>();
	private List<MapPath> _pathList = new List<MapPath>();
	private List<GameObject> _targetList = new List<GameObject>();
	private List<QuestDigest> _routeQuests = new List<QuestDigest>();
	private MapPath _effectPath = null;

	private int _selectedLandmark = -1;
	private QuestDigest _selectedQuest = null;
	private List<ItemDetail> _earnedItems = new List<ItemDetail>();
	private ItemDetail _earnedItem = null;

	void Update()
	{
		if (_mapTexName != null) {
			Texture2D tex = AssetBundleManager.Get().GetObject(typeof(Texture2D), _mapTexName, null) as Texture2D;
			if (tex != null) {
				_mapTex.mainTexture = tex;
				_mapTex.enabled = true;
				_mapTex.MarkAsChangedLite();
				_mapTexName = null;
				// The map is drawn: a fade waiting for it may end.
				SequenceManager.FinishTransition();
			}
		}

		// The battle targets appear once the path has finished opening, at its new edge.
		if (_state == AreaMapState.PlayingEffects && !_effectPath.IsAnimating()) {
			if (_effectPath.GetOpenPathRatio() >= 1.0f) {
				_effectPath.SetOpenEffect();
			}
			_effectPath = null;
			CreateTargets();
			_state = AreaMapState.Update;
		}
	}

	/// <summary>
	/// Builds the map of the area afresh, so it shows the progress made since the last time.
	/// </summary>
	public void CreateAreaMap(int areaId)
	{
		DestroyMapItems();
		gameObject.SetActive(true);
		_areaId = areaId;
		_selectedLandmark = -1;
		_selectedQuest = null;
		_nullDigest.SetActive(false);
		_state = AreaMapState.Update;

		daAreaInfo area = DataManager.map.getAreaInfo(areaId);
		if (area == null) {
			SequenceManager.FinishTransition();
			return;
		}
		_areaName.text = area.name;

		// 配置情報と地図
		TextAsset layout = Resources.Load(string.Format("Data/AreaMap/AreaMapInfo_{0:D4}", areaId)) as TextAsset;
		if (layout != null) {
			_mapInfo.CreateAreaInfo(areaId, layout.text);
		}
		_mapTexName = _mapInfo.GetMapTextureName();
		if (string.IsNullOrEmpty(_mapTexName)) {
			_mapTexName = string.Format("AreaMAP_{0:D4}", areaId);
		}
		_mapTex.enabled = false;
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/AreaMap", _mapTexName);

		CreateLandmarks(area);
		CreatePaths(area);

		if (_setRouteOpenEffect) {
			_setRouteOpenEffect = false;
			StartRouteEffect();
		}
		if (_state != AreaMapState.PlayingEffects) {
			CreateTargets();
		}
		_btnTreasure.SetActive(_earnedItems.Count > 0);
	}

	/// <summary>Takes the map down, as when going back to the world.</summary>
	public void DestroyMapItems()
	{
		gameObject.SetActive(false);
		_state = AreaMapState.Max;
		for (int i = 0; i < _landmarkList.Count; i++) {
			_landmarkList[i].DestroyIcon();
			DestroyItem(_landmarkList[i].gameObject);
		}
		for (int i = 0; i < _pathList.Count; i++) {
			DestroyItem(_pathList[i].cachedGameObject);
		}
		for (int i = 0; i < _targetList.Count; i++) {
			DestroyItem(_targetList[i]);
		}
		_landmarkList.Clear();
		_pathList.Clear();
		_targetList.Clear();
		_routeQuests.Clear();
		_effectPath = null;
		_mapInfo.DeleteInfo();
		_mapTexName = null;
	}

	public AreaMapState GetCurrentState()
	{
		return _state;
	}

	public bool IsLoadingTexture()
	{
		return _mapTexName != null;
	}

	public int GetSelectedLandmark()
	{
		return _selectedLandmark;
	}

	public QuestDigest GetSelectedQuest()
	{
		return _selectedQuest;
	}

	public ItemDetail GetEarnedItem()
	{
		return _earnedItem;
	}

	public LandmarkIcon GetLandmarkIcon(int placeId)
	{
		for (int i = 0; i < _landmarkList.Count; i++) {
			if (_landmarkList[i].GetID() == placeId) {
				return _landmarkList[i];
			}
		}
		return null;
	}

	/// <summary>The battle target of the next route quest (the server's next_route) if this map shows it.</summary>
	public GameObject GetActiveTargetIcon()
	{
		for (int i = 0; i < _targetList.Count; i++) {
			if (_targetList[i].activeInHierarchy && _targetList[i].name == "BattleTarget_" + DataManager.quest.next_route) {
				return _targetList[i];
			}
		}
		return null;
	}

	/// <summary>The AP was checked: the chosen battle target is fought.</summary>
	public void ExecTarget()
	{
		_nullDigest.SetActive(false);
		_state = AreaMapState.SelectBattleTarget;
	}

	/// <summary>Back to choosing, with the battle target still chosen.</summary>
	public void SelectItem()
	{
		_state = AreaMapState.Update;
	}

	public void ClearSelectedState()
	{
		_selectedLandmark = -1;
		_selectedQuest = null;
		_earnedItem = null;
		_nullDigest.SetActive(false);
		_btnTreasure.SetActive(_earnedItems.Count > 0);
		_state = AreaMapState.Update;
	}

	public void HideAreaName(bool hide)
	{
		_nullAreaName.SetActive(!hide);
	}

	public void Dismiss()
	{
		_nullDigest.SetActive(false);
		gameObject.SetActive(false);
		_state = AreaMapState.Max;
	}

	public bool IsDigestPanelIn()
	{
		return _nullDigest.activeSelf;
	}

	public void DismissDigestPanel()
	{
		ClearSelectedState();
	}

	//-------------------------------------
	// 地図の作成
	//-------------------------------------
	/// <summary>
	/// Landmarks stand where the area's layout puts them; without a layout they are set in a row.
	/// </summary>
	private Vector3 GetLandmarkPos(int placeId, int index)
	{
		if (_mapInfo.GetLandmarkNum() > 0) {
			return _mapInfo.GetLandmarkPos(placeId);
		}
		return new Vector3(index * 200.0f, 0.0f, 0.0f);
	}

	private void CreateLandmarks(daAreaInfo area)
	{
		GameObject prefab = Resources.Load("2D/Prefab/Map/LandmarkIcon") as GameObject;
		QuestDigest next = DataManager.quest.nextMainQuest;
		for (int i = 0; i < area.places.Count; i++) {
			daPlaceInfo place = area.places[i];
			GameObject obj = NGUITools.AddChild(_nullLandmark, prefab);
			obj.name = "Landmark_" + place.placeId;
			obj.transform.localPosition = GetLandmarkPos(place.placeId, i);
			LandmarkIcon icon = obj.GetComponent<LandmarkIcon>();
			icon.Initialize(gameObject, place, _nullMap);
			// 次のメインクエストの拠点に印を付ける
			if (next != null && !next.isRouteQuest && next.area_id == _areaId && next.place_id == place.placeId) {
				icon.SetNextIcon(true, _nullLandmark);
			}
			_landmarkList.Add(icon);

			// A route's quest is offered by the place it starts from.
			QuestDigest[] quests = place.getQuests();
			if (quests == null) {
				continue;
			}
			for (int j = 0; j < quests.Length; j++) {
				if (quests[j].isRouteQuest) {
					_routeQuests.Add(quests[j]);
				}
			}
		}
	}

	private void CreatePaths(daAreaInfo area)
	{
		GameObject prefab = Resources.Load("2D/Prefab/Map/MapPath") as GameObject;
		for (int i = 0; i < area.routes.Count; i++) {
			daRouteInfo route = area.routes[i];
			LandmarkIcon from = GetLandmarkIcon(route.from);
			LandmarkIcon to = GetLandmarkIcon(route.to);
			if (from == null || to == null) {
				continue;
			}
			Vector3 fromPos = from.transform.localPosition;
			Vector3 toPos = to.transform.localPosition;
			float dist;
			float rot;
			_mapInfo.GetPathInfo(route.from, route.to, out dist, out rot);
			if (dist <= 0.0f) {
				dist = (toPos - fromPos).magnitude;
				rot = (float)(System.Math.Atan2(toPos.y - fromPos.y, toPos.x - fromPos.x) * 180.0 / System.Math.PI);
			}
			GameObject obj = NGUITools.AddChild(_nullPath, prefab);
			obj.name = "MapPath_" + route.from + "_" + route.to;
			obj.transform.localPosition = fromPos;
			obj.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, rot);
			MapPath path = obj.GetComponent<MapPath>();
			path.Initialize(route, fromPos, toPos, dist);
			path.SetOpenPathRatio(GetRouteRatio(route, FindRouteQuest(route.from, route.to)), false);
			_pathList.Add(path);
		}
	}

	/// <summary>
	/// How far a route is open: its quest's cleared steps against all of them; a route without a
	/// quest is open when the place it leads to is.
	/// </summary>
	private float GetRouteRatio(daRouteInfo route, QuestDigest quest)
	{
		if (quest == null) {
			daAreaInfo area = DataManager.map.getAreaInfo(route.areaId);
			daPlaceInfo to = (area != null) ? area.getPlace(route.to) : null;
			return (to != null && to.enable) ? 1.0f : 0.0f;
		}
		int steps = (quest.bg_list != null) ? quest.bg_list.Length : 0;
		if (steps <= 0) {
			return 0.0f;
		}
		return Mathf.Clamp((float)quest.stepCurrent / steps, 0.0f, 1.0f);
	}

	private QuestDigest FindRouteQuest(int from, int to)
	{
		for (int i = 0; i < _routeQuests.Count; i++) {
			if (_routeQuests[i].from == from && _routeQuests[i].to == to) {
				return _routeQuests[i];
			}
		}
		return null;
	}

	private MapPath FindPath(int from, int to)
	{
		for (int i = 0; i < _pathList.Count; i++) {
			if (_pathList[i].isMatch(from, to)) {
				return _pathList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The route quest played last fills its path from where it stood before the battle; the
	/// treasures that battle opened are kept to be collected.
	/// </summary>
	private void StartRouteEffect()
	{
		QuestDigest last = DataManager.quest.lastPlayedQuest;
		if (last == null || !last.isRouteQuest || last.area_id != _areaId) {
			return;
		}
		QuestDigest now = DataManager.quest.getDigestProgress(last.quest_id);
		if (now != null && last.eneset_treasure != null && now.eneset_treasure != null) {
			for (int i = 0; i < last.eneset_treasure.Length && i < now.eneset_treasure.Length; i++) {
				if (last.eneset_treasure[i].isClosed && !now.eneset_treasure[i].isClosed) {
					_earnedItems.Add(now.eneset_treasure[i]);
				}
			}
		}

		MapPath path = FindPath(last.from, last.to);
		if (path == null) {
			return;
		}
		float after = path.GetOpenPathRatio();
		float before = GetRouteRatio(path.GetRouteInfo(), last);
		if (after > before) {
			path.SetOpenPathRatio(before, false);
			path.SetOpenPathRatio(after, true);
			_effectPath = path;
			_state = AreaMapState.PlayingEffects;
		}
	}

	/// <summary>A battle target for each route quest that can be played now.</summary>
	private void CreateTargets()
	{
		GameObject prefab = Resources.Load("2D/Prefab/Map/Null_BattleTarget") as GameObject;
		for (int i = 0; i < _routeQuests.Count; i++) {
			QuestDigest quest = _routeQuests[i];
			MapPath path = FindPath(quest.from, quest.to);
			if (path == null || !DataManager.quest.isPlayable(quest.quest_id)) {
				continue;
			}
			GameObject obj = NGUITools.AddChild(_nullTarget, prefab);
			obj.name = "BattleTarget_" + quest.quest_id;
			obj.transform.localPosition = path.GetCurrentEdgePos();
			obj.GetComponent<UIButtonMessage>().target = gameObject;
			_targetList.Add(obj);
		}
	}

	private void DestroyItem(GameObject obj)
	{
		obj.SetActive(false);
		NGUITools.Destroy(obj);
	}

	//-------------------------------------
	// 入力
	//-------------------------------------
	/// <summary>A landmark was tapped; only an open place can be entered.</summary>
	private void SelectTown(LandmarkIcon icon)
	{
		if (_state != AreaMapState.Update || icon.GetState() != LandmarkIcon.OpenState.Open) {
			return;
		}
		_selectedLandmark = icon.GetID();
		_state = AreaMapState.SelectLandmark;
	}

	/// <summary>A battle target was tapped: its quest is shown with the AP it takes.</summary>
	private void SelectTarget(GameObject obj)
	{
		if (_state != AreaMapState.Update) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		int questId = 0;
		int.TryParse(obj.name.Substring(obj.name.LastIndexOf('_') + 1), out questId);
		_selectedQuest = FindQuest(questId);
		if (_selectedQuest == null) {
			return;
		}
		_digestName.text = Localization.instance.Get("ID_UI_ROUTE_BATTLE");
		int needAP = (int)((float)_selectedQuest.stamina * DataManager.various.GetAPBonus(_selectedQuest.quest_id));
		_digestInfo.text = "AP " + needAP;
		_nullDigest.SetActive(true);
	}

	private QuestDigest FindQuest(int questId)
	{
		for (int i = 0; i < _routeQuests.Count; i++) {
			if (_routeQuests[i].quest_id == questId) {
				return _routeQuests[i];
			}
		}
		return null;
	}

	/// <summary>Go on the battle target: the card box must have room, then SeqMap checks the AP.</summary>
	private void OnTapGo()
	{
		if (_state != AreaMapState.Update || _selectedQuest == null) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		if (DataManager.user.player.card.Length >= DataManager.user.player.cardMax) {
			_state = AreaMapState.CardNumOver;
		}
		else {
			_state = AreaMapState.CheckAP;
		}
	}

	private void OnTapDigestClose()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		ClearSelectedState();
	}

	/// <summary>Opens the next treasure won on a route.</summary>
	private void OnTapTreasure()
	{
		if (_state != AreaMapState.Update || _earnedItems.Count == 0) {
			return;
		}
		_earnedItem = _earnedItems[0];
		_earnedItems.RemoveAt(0);
		_btnTreasure.SetActive(false);
		_state = AreaMapState.TreasureGet;
	}
}
