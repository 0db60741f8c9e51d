/*
 * Shows the home map for one world and places a tappable icon on it for each open area of that
 * world. CreateMap picks the world's map texture, reusing one cached earlier or asking the asset
 * bundle manager for it and polling in the LoadMapTexture coroutine until it arrives; IsMapReady
 * reports when the texture is on screen. InitAreaIcons then rebuilds the icons, and SelectArea
 * turns an icon's object name back into an area id for PanelHome.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PanelHomeMap : MonoBehaviour
{
	public	PanelHome	_panelHome;
	public	UITexture	_mapTex;
	public	GameObject	_nullAreaIcon;

	// ----------------------------------------------.
	int					_curWorldId;
	List<daAreaInfo>	_curAreaList;
	List<AreaIcon>		_areaIconList;

	List<Texture2D>		_mapTexList;
	string				_mapTexName;

	GameObject			_nextIcon;
	int					_nextMainAreaID;
	bool				_isMapReady;


	void Awake()
	{
		_curWorldId = -1;
		_curAreaList = new List<daAreaInfo>();
		_areaIconList = new List<AreaIcon>();
		_mapTexList = new List<Texture2D>();
		_nextIcon = null;
		_nextMainAreaID = -1;
		_isMapReady = false;
	}

	void OnDestroy()
	{
		StopCoroutine("LoadMapTexture");
	}

	/// <summary>
	/// Calling again with the current world does nothing, so the texture and icons are rebuilt only
	/// on a world change. The texture name carries a two-digit world id, e.g. world 3 gives
	/// "HomeMAP_03".
	/// </summary>
	public void	CreateMap(int worldID)
	{
		if (_curWorldId == worldID) {
			return;
		}
		
		_curWorldId = worldID;
		_isMapReady = false;

		_mapTexName = string.Format("HomeMAP_{0:D2}", worldID);
		int idx = GetMapTexIdx(_mapTexName);
		// On a cache miss the map stays hidden and _isMapReady false until the coroutine finishes;
		// it is started by name so OnDestroy can stop it by the same string.
		if (idx < 0) {
			
			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/HomeSelect", _mapTexName);
			_mapTex.enabled = false;
			StartCoroutine("LoadMapTexture");
		} else {
			_mapTex.mainTexture = _mapTexList[idx];
			_mapTex.enabled = true;
			_mapTex.MarkAsChangedLite();
			_isMapReady = true;
		}

		// エリアアイコン
		InitAreaIcons();
	}

	/// <summary>
	/// Keeps only areas of _curWorldId whose open value is not negative, destroys the previous
	/// icons, then makes one icon per kept area, marking the area of the next main quest.
	/// </summary>
	public void InitAreaIcons()
	{
		_curAreaList.Clear();

		daAreaInfo[] areas = DataManager.map.getAreas();

		if (_nextIcon != null) {
			_nextIcon.SetActive(false);
			NGUITools.Destroy(_nextIcon);
			_nextIcon = null;
			_nextMainAreaID = -1;
		}

		for (int i = 0; i < areas.Length; i++) {
			if (areas[i].worldId != _curWorldId) {
				continue;
			}
			if (areas[i].open < 0) {
				continue;
			}
			_curAreaList.Add(areas[i]);
		}

		QuestDigest quest = DataManager.quest.nextMainQuest;
		if (quest != null) {
			_nextMainAreaID = quest.area_id;
		}

		for (int i = 0; i < _areaIconList.Count; i++) {
			_areaIconList[i].Destroy();
		}
		_areaIconList.Clear();

		GameObject iconObj = null;
		AreaIcon iconComp = null;
		GameObject iconPrefab = Resources.Load("2D/Prefab/Map/AreaIcon") as GameObject;

		for (int i = 0; i < _curAreaList.Count; i++) {
			iconObj = NGUITools.AddChild(_nullAreaIcon, iconPrefab);
			// The four-digit id suffix is what SelectArea parses back, e.g. area 12 becomes
			// "AreaIcon_0012".
			iconObj.name = string.Format("AreaIcon_{0:D4}", _curAreaList[i].areaId);
			iconComp = iconObj.GetComponent<AreaIcon>();
			iconComp.Initialize(this.gameObject, _curAreaList[i]);
			_areaIconList.Add(iconComp);
			if (_curAreaList[i].areaId == _nextMainAreaID) {
				iconComp.SetNextIcon();
			}
		}
	}

	public bool IsMapReady()
	{
		return _isMapReady;
	}

	void Update()
	{}

	/// <summary>
	/// Matches on Texture2D.name and returns -1 when nothing in the cache matches.
	/// </summary>
	int GetMapTexIdx(string name)
	{
		for (int i = 0; i < _mapTexList.Count; i++) {
			if (_mapTexList[i].name == name) {
				return i;
			}
		}
		return -1;
	}

	private void SelectArea(GameObject obj)
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		string name = obj.name;
		// Takes the text after the last underscore; a suffix that fails to parse leaves index at
		// 0.
		string indexStr = name.Substring(name.LastIndexOf('_') + 1);
		int index = 0;
		int.TryParse(indexStr, out index);
		_panelHome.SelectArea(index);
	}


	private IEnumerator LoadMapTexture()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		Texture2D tex = null;
		
		// Polls once per frame until the bundle manager returns the texture, so it waits as long
		// as the load takes.
		while (tex == null) {
			tex = bundleManager.GetObject(typeof(Texture2D), _mapTexName, null) as Texture2D;
			yield return null;
		}
		
		_mapTex.mainTexture = tex;
		_mapTex.enabled = true;
		_mapTex.MarkAsChangedLite();
		_isMapReady = true;

		yield return null;

		// The texture joins the cache only after it is shown, so a later CreateMap for this world
		// can skip the bundle load.
		_mapTexList.Add(tex);

		yield return null;
	}
}
