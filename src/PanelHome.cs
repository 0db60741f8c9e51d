using UnityEngine;

/// <summary>
/// The home screen, the world level of the map. Its top part (banners, present box, notices) is
/// the world map panel; the home select window shows the areas of the current world. SeqMap polls
/// GetCurrentState and reads GetSelectedArea once an area is chosen.
/// </summary>
public class PanelHome : MonoBehaviour
{
	public enum HomeState
	{
		Update,				// 待機中
		SelectArea,			// エリアを選んだ
		SelectPresent,		// プレゼントボックスを開く
		SelectBanner,		// バナーを選んだ
		CoverOpeningDrama,	// 趣向クエストのドラマを再生
		Max,				// 準備中、または処理済み
	}

	public PanelWorldMap _worldMap;
	public PanelHomeMap _homeMap;
	/// <summary>Window holding the area map of the current world.</summary>
	public GameObject _nullHomeSelect;

	/// <summary>Area chosen in the home select; -1 while none is.</summary>
	private int _selectedArea = -1;

	void Awake()
	{
		_selectedArea = -1;
		_nullHomeSelect.SetActive(false);
	}

	public void Initialize()
	{
		gameObject.SetActive(true);
		_selectedArea = -1;
		_worldMap.Initialize();
		// The home is ready as soon as it is shown, so a waiting fade may end.
		SequenceManager.FinishTransition();
	}

	public HomeState GetCurrentState()
	{
		if (_selectedArea >= 0) {
			return HomeState.SelectArea;
		}
		switch (_worldMap.GetCurrentState()) {
		case PanelWorldMap.WorldMapState.Update:
			return HomeState.Update;
		case PanelWorldMap.WorldMapState.SelectArea:
			return HomeState.SelectArea;
		case PanelWorldMap.WorldMapState.SelectPresent:
			return HomeState.SelectPresent;
		case PanelWorldMap.WorldMapState.SelectBanner:
			return HomeState.SelectBanner;
		case PanelWorldMap.WorldMapState.CoverOpeningDrama:
			return HomeState.CoverOpeningDrama;
		}
		// Hidden, or waiting for the cover event data: nothing to act on yet.
		return HomeState.Max;
	}

	public int GetSelectedArea()
	{
		if (_selectedArea >= 0) {
			return _selectedArea;
		}
		return _worldMap.GetSelectedArea();
	}

	/// <summary>
	/// An area icon of the home select was tapped. A greyed area (rank above the player's level)
	/// stays tappable but only tells the rank it needs.
	/// </summary>
	public void SelectArea(int areaId)
	{
		daAreaInfo area = DataManager.map.getAreaInfo(areaId);
		if (area == null) {
			return;
		}
		if (area.rank > DataManager.user.player.lv) {
			string msg = StrFormat.Replace(Localization.instance.Get("ID_DESC_SELECT_AREA"), new string[] { area.rank.ToString() });
			SequenceManager.SetErrorWindow(delegate(bool ret) {}, msg, Localization.instance.Get("ID_UI_OK"), null);
			return;
		}
		// The cover event's area goes in as its banner does: its data and opening first.
		if (DataManager.cover.isPlayable && areaId == DataManager.gameinfo.cover.area_id) {
			_worldMap.SendMessage("SelectEventArea");
			return;
		}
		_selectedArea = areaId;
	}

	/// <summary>Refreshes the icons after an area has opened.</summary>
	public void InitAreaIcons()
	{
		_worldMap.InitAreaIcons();
		if (IsHomeSelectIn()) {
			_homeMap.InitAreaIcons();
		}
	}

	public bool IsHomeSelectIn()
	{
		return _nullHomeSelect.activeSelf;
	}

	public void DismissHomeSelect()
	{
		_nullHomeSelect.SetActive(false);
	}

	/// <summary>
	/// The state turns Max at once, so SeqMap stops reading this panel before Destroy takes effect at
	/// the end of the frame.
	/// </summary>
	public void DestroyWorldMap()
	{
		_selectedArea = -1;
		_worldMap.DestroyWorldMap();
		gameObject.SetActive(false);
		Destroy(gameObject);
	}

	private void OnTapHomeSelect()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		// The window is shown before the map is built, so its components are awake.
		_nullHomeSelect.SetActive(true);
		_homeMap.CreateMap(SeqMap._currentWorldID);
	}

	private void OnTapHomeSelectClose()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		DismissHomeSelect();
	}
}
