using System.Collections.Generic;

/// <summary>
/// A town or landmark of an area. enable comes from the player's progress; the quests and the
/// count of them shown on the icon are set by daQuest.updateMap.
/// </summary>
public class daPlaceInfo
{
	public int placeId;
	public int areaId;
	public string name;
	public int icon;
	public int gacha;			// the town's lottery (0: none)
	public bool enable;
	public int notifications;	// playable quests here

	List<QuestDigest> _quests = new List<QuestDigest>();

	/// <summary>
	/// The quests playable here, or null when there are none.
	/// </summary>
	public QuestDigest[] getQuests()
	{
		return (_quests.Count == 0) ? null : _quests.ToArray();
	}

	public void setQuests(List<QuestDigest> quests)
	{
		_quests = quests;
		notifications = quests.Count;
	}
}
