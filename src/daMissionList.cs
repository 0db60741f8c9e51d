using System.Collections.Generic;

/// <summary>
/// The player's missions: normal and event missions, the repeat (daily, weekly) ones, and the ids
/// of missions added since the player last saw the list.
/// </summary>
public class daMissionList
{
	public MissionDigest[] normal = new MissionDigest[0];
	public MissionDigest[] events = new MissionDigest[0];
	public RepeatMissionDigest[] repeat = new RepeatMissionDigest[0];
	public List<int> new_normal = new List<int>();
	public List<int> new_event = new List<int>();

	/// <summary>
	/// The repeat missions; with notDone, only those not yet done.
	/// </summary>
	public List<RepeatMissionDigest> GetRepeatMissionList(bool notDone)
	{
		List<RepeatMissionDigest> list = new List<RepeatMissionDigest>();
		foreach( RepeatMissionDigest m in repeat )
		{
			if( !notDone || m.cur_num < m.max_num )
			{
				list.Add(m);
			}
		}
		return list;
	}

	List<int> NewList(MissionType type)
	{
		return (type == MissionType.EventMission) ? new_event : new_normal;
	}

	public bool IsExistNewMission(MissionType type)
	{
		return NewList(type).Count > 0;
	}

	public void ClearNewMissionList(MissionType type)
	{
		NewList(type).Clear();
	}
}
