using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Quick information window of the map, which holds the mission list. onShow tells the map and the
/// mission items whether it is open; the button carries a badge with the missions ready to claim.
/// </summary>
public class PanelQuickInfo : MonoBehaviour
{
	/// <summary>True while the window is open.</summary>
	public static bool onShow = false;

	/// <summary>Set when missions changed; SeqMap then refreshes the town's mission icons.</summary>
	public bool _updateMissionIcon = false;

	public GameObject _nullWindow;
	public GameObject _nullBadge;
	public UILabel _badgeNum;

	void Awake()
	{
		onShow = false;
		_nullWindow.SetActive(false);
	}

	/// <summary>Counts the running missions whose goal is reached.</summary>
	public void UpdateMission()
	{
		List<RepeatMissionDigest> list = DataManager.missionlist.GetRepeatMissionList(true);
		int nowTime = DataManager.getServerTime();
		int num = 0;
		for (int i = 0; i < list.Count; i++) {
			if (list[i].start_time <= nowTime && list[i].end_time > nowTime && list[i].cur_num >= list[i].max_num) {
				num++;
			}
		}
		_nullBadge.SetActive(num > 0);
		_badgeNum.text = num.ToString();
		_updateMissionIcon = true;
	}

	private void OnTapQuickInfo()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		UpdateMission();
		_nullWindow.SetActive(true);
		onShow = true;
	}

	private void OnTapClose()
	{
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_nullWindow.SetActive(false);
		onShow = false;
	}
}
