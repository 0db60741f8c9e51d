using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Notice of the missions that can be played now, shown on the map after the login bonus. The OK
/// button reports to the callback given to BringIn.
/// </summary>
public class PanelMissionInfo : MonoBehaviour
{
	public UILabel _txtTitle;
	public UILabel _txtMissions;

	private System.Action<bool> _callback;

	/// <summary>Lists the missions running now, one line each with the progress.</summary>
	public void Initialize(List<RepeatMissionDigest> list)
	{
		_txtTitle.text = "Mission";
		string text = string.Empty;
		int nowTime = DataManager.getServerTime();
		for (int i = 0; i < list.Count; i++) {
			if (list[i].start_time > nowTime || list[i].end_time <= nowTime) {
				continue;
			}
			if (text.Length > 0) {
				text += "\n";
			}
			text += list[i].title + " " + list[i].cur_num + "/" + list[i].max_num;
		}
		_txtMissions.text = text;
	}

	public void BringIn(System.Action<bool> callback)
	{
		_callback = callback;
		gameObject.SetActive(true);
	}

	public void Dismiss(bool destroy)
	{
		gameObject.SetActive(false);
		if (destroy) {
			Destroy(gameObject);
		}
	}

	private void OnTapOK()
	{
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		if (_callback != null) {
			_callback(true);
		}
	}
}
