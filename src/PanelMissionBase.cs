using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The mission list of the quick information window: one MissionListItem a mission (normal, event,
/// then the daily and weekly ones). A mission whose goal is reached takes its reward from the server
/// and leaves the list after its clear effect; one that links a playable quest can send the player to
/// the quest's town.
/// </summary>
public class PanelMissionBase : MonoBehaviour
{
	/// <summary>The mission whose quest the player went to.</summary>
	public static int _selectedQuestMission = -1;

	public UITable _table;
	public GameObject _nullHelp;
	public UILabel _txtHelp;
	public GameObject _nullClearEffect;

	private readonly float _clearEffectTime = 1.0f;

	private List<MissionListItem> _items = new List<MissionListItem>();
	/// <summary>The mission whose reward was taken, until its row has left.</summary>
	private MissionListItem _rewardItem = null;
	private bool _receiving = false;

	void OnEnable()
	{
		UpdateMissionList();
	}

	void Update()
	{
		if (_rewardItem != null && _rewardItem.IsEffectEnd()) {
			_rewardItem = null;
			_nullClearEffect.SetActive(false);
			UpdateMissionList();
		}
	}

	/// <summary>Makes the rows again from DataManager.missionlist; missions past their time are left out.</summary>
	public void UpdateMissionList()
	{
		for (int i = 0; i < _items.Count; i++) {
			_items[i].DestroyItem();
		}
		_items.Clear();
		DismissHelp();

		int now = DataManager.getServerTime();
		GameObject prefab = Resources.Load("2D/Prefab/Map/MissionListItem") as GameObject;
		foreach (MissionDigest[] list in new MissionDigest[][]{ DataManager.missionlist.normal, DataManager.missionlist.events }) {
			foreach (MissionDigest m in list) {
				MissionListItem.ClearState state = (m.cur_num >= m.max_num) ? MissionListItem.ClearState.Cleared : MissionListItem.ClearState.Active;
				int end = (state == MissionListItem.ClearState.Cleared) ? m.end_time + DataManager.config.mission_grace_period : m.end_time;
				if (m.end_time > 0 && end < now) {
					continue;
				}
				AddItem(prefab).Initialize(this, _items.Count - 1, m, state);
			}
		}
		foreach (RepeatMissionDigest m in DataManager.missionlist.repeat) {
			MissionListItem.ClearState state = (m.cur_num >= m.max_num) ? MissionListItem.ClearState.Cleared : MissionListItem.ClearState.Active;
			int end = (state == MissionListItem.ClearState.Cleared) ? m.limit_time : m.end_time;
			if (m.start_time > now || end < now) {
				continue;
			}
			AddItem(prefab).InitRepetMission(this, _items.Count - 1, m, state);
		}
		RepositionTable();
	}

	private MissionListItem AddItem(GameObject prefab)
	{
		GameObject obj = NGUITools.AddChild(_table.gameObject, prefab);
		obj.name = string.Format("MissionListItem_{0:D2}", _items.Count);
		MissionListItem item = obj.GetComponent<MissionListItem>();
		_items.Add(item);
		return item;
	}

	public void RepositionTable()
	{
		_table.Reposition();
	}

	/// <summary>Rows further than this from the centre of the screen (world y) are not drawn.</summary>
	public float GetListBorderPosY()
	{
		return Screen.height;
	}

	public void OnTapHelp(string help)
	{
		_nullHelp.SetActive(true);
		_txtHelp.text = help;
	}

	public void DismissHelp()
	{
		_nullHelp.SetActive(false);
	}

	/// <summary>One row's detail is open at a time.</summary>
	public void OnSelectMission(MissionListItem item, bool doOpen)
	{
		if (doOpen) {
			for (int i = 0; i < _items.Count; i++) {
				if (_items[i] != item) {
					_items[i].CloseDetail();
				}
			}
		}
		RepositionTable();
	}

	/// <summary>Plays the clear effect at the row; gives how long it lasts.</summary>
	public float SetClearEffect(Vector3 pos)
	{
		_nullClearEffect.transform.position = pos;
		_nullClearEffect.SetActive(true);
		return _clearEffectTime;
	}

	public void RecieveReward(MissionListItem item)
	{
		if (_receiving || _rewardItem != null) {
			return;
		}
		_receiving = true;
		MissionType type = (Array.IndexOf(DataManager.missionlist.events, item.GetMissionDigest()) >= 0) ? MissionType.EventMission : MissionType.NormalMission;
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.getMissionReward((DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			if (this == null) {
				return;
			}
			_receiving = false;
			if (res == DP_RESULT.SUCCESS) {
				_rewardItem = item;
				item.SetClearEffect();
			}
			else {
				SequenceManager.SetErrorWindow(delegate(bool ok) {
					if (this != null) {
						UpdateMissionList();
					}
				}, Localization.instance.Get("ID_MSG_NETWORK_ERROR") + "(Err:" + (int)res + ")", Localization.instance.Get("ID_UI_OK"));
			}
		}, item.GetMissionId(), item.IsRepeatMission(), type);
	}

	/// <summary>To the town of the mission's quest.</summary>
	public void OnClickGo(int worldId, int areaId, int placeId)
	{
		PlayerPrefs.SetInt("WorldId" + TalrorixPlugin.PlayerPref, worldId);
		SeqMap._currentWorldID = worldId;
		SeqMap._currentAreaID = areaId;
		SeqMap._currentTownID = placeId;
		SeqMap._currentMapType = SeqMap.MapType.Town;
		PanelQuickInfo.onShow = false;
		SequenceManager.ChangeSequence("Map");
	}
}
