using System.Collections.Generic;

/// <summary>
/// The quests: every quest's digest, the ones open to the player now (current) with their
/// periods, the quest last entered, and the next story quests the server points to.
/// </summary>
public class daQuest
{
	public QuestDigest[] digest = new QuestDigest[0];
	public QuestCurrent[] current = new QuestCurrent[0];
	public int next_main;		// quest id, 0: none left
	public int next_route;
	public bool isRouteOpenQuest;	// the last clear opened a road
	public bool hasCampaignPresent;
	public List<int> new_campaign = new List<int>();

	/// <summary>
	/// A copy of the quest's digest taken when it was entered, to compare the progress after.
	/// </summary>
	public QuestDigest lastPlayedQuest;

	public QuestDigest nextMainQuest
	{
		get { return findDigest(next_main); }
	}

	public QuestDigest nextRouteQuest
	{
		get { return findDigest(next_route); }
	}

	public QuestDigest findDigest(int questId)
	{
		foreach( QuestDigest d in digest )
		{
			if( d.quest_id == questId )
			{
				return d;
			}
		}
		return null;
	}

	/// <summary>
	/// The digest with the player's latest progress (stage, treasures).
	/// </summary>
	public QuestDigest getDigestProgress(int questId)
	{
		return findDigest(questId);
	}

	/// <summary>
	/// The first-clear reward of the quest entered last when that play cleared it (its progress went
	/// on from where it stood at entry, as the map's effects check), else null.
	/// </summary>
	public ItemDetail getLastClearReward()
	{
		QuestDigest now = (lastPlayedQuest == null) ? null : findDigest(lastPlayedQuest.quest_id);
		return (now != null && now.stepCurrent > lastPlayedQuest.stepCurrent) ? lastPlayedQuest.reward : null;
	}

	QuestCurrent findCurrent(int questId)
	{
		foreach( QuestCurrent c in current )
		{
			if( c.id == questId )
			{
				return c;
			}
		}
		return null;
	}

	/// <summary>
	/// Open to the player and inside both its own period and the quest's at the server time.
	/// </summary>
	public bool isPlayable(int questId)
	{
		QuestDigest d = findDigest(questId);
		QuestCurrent c = findCurrent(questId);
		if( d == null || c == null || !d.isTimeExecutable )
		{
			return false;
		}
		int now = DataManager.getServerTime();
		return (c.start <= 0 || c.start <= now) && (c.end <= 0 || now < c.end);
	}

	/// <summary>
	/// The open quests of that type; empty when there are none.
	/// </summary>
	public QuestCurrent[] getAllQuest(QuestType type)
	{
		List<QuestCurrent> list = new List<QuestCurrent>();
		foreach( QuestCurrent c in current )
		{
			QuestDigest d = findDigest(c.id);
			if( d != null && d.type == type )
			{
				list.Add(c);
			}
		}
		return list.ToArray();
	}

	public void enterQuest(int questId)
	{
		QuestDigest d = findDigest(questId);
		lastPlayedQuest = (d == null) ? null : d.Copy();
	}

	public int[] getNewCampaignQuestList()
	{
		return new_campaign.ToArray();
	}

	public void clearNewChampaignQuestList()
	{
		new_campaign.Clear();
	}

	/// <summary>
	/// Hands each place of the map its playable quests, and each area the count of them.
	/// </summary>
	public void updateMap()
	{
		foreach( daAreaInfo area in DataManager.map.getAreas() )
		{
			area.notifications = 0;
			foreach( daPlaceInfo place in area.places )
			{
				List<QuestDigest> quests = new List<QuestDigest>();
				foreach( QuestDigest d in digest )
				{
					if( d.area_id == area.areaId && d.place_id == place.placeId && isPlayable(d.quest_id) )
					{
						quests.Add(d);
					}
				}
				place.setQuests(quests);
				area.notifications += place.notifications;
			}
		}
	}
}
