/// <summary>
/// One quest as the map and the battle see it: where it is, what it costs, its stages and, from
/// the player's progress, the current stage and the treasures still closed.
/// </summary>
public class QuestDigest
{
	public int quest_id;
	public string name;
	public QuestType type;
	public QuestKind kind;
	public int area_id;
	public int place_id;
	public int from;				// a route quest's two places
	public int to;
	public int stamina;				// AP it takes
	public int difficulty;
	public int[] bg_list;			// background per stage
	public int[] field_type;		// field per stage
	public int[] relation_id;		// characters of the story, stronger in it
	public bool is_casino;
	public int start;				// period in unix seconds (0: no limit on that side)
	public int end;
	public LimitBattleData entry_limited;
	public FixedHelperData fixed_helper;
	public ItemDetail reward;		// given on the first clear
	public ItemDetail[] eneset_treasure;	// treasure per enemy set
	public int stepCurrent;			// stage reached, -1 before the first
	public daDrama drama;			// its story (the party screen replays it)

	public bool isRouteQuest
	{
		get { return kind == QuestKind.Route; }
	}

	/// <summary>
	/// True while the server time is inside the quest's period.
	/// </summary>
	public bool isTimeExecutable
	{
		get
		{
			int now = DataManager.getServerTime();
			return (start <= 0 || start <= now) && (end <= 0 || now < end);
		}
	}

	public bool isExistFixedHelper
	{
		get { return fixed_helper != null; }
	}

	public FixedHelperData getFixedHelperData()
	{
		return fixed_helper;
	}

	/// <summary>
	/// A copy that later progress does not change (the treasures are copied one by one).
	/// </summary>
	public QuestDigest Copy()
	{
		QuestDigest obj = (QuestDigest)MemberwiseClone();
		if( eneset_treasure != null )
		{
			obj.eneset_treasure = new ItemDetail[eneset_treasure.Length];
			for( int i = 0; i < eneset_treasure.Length; i++ )
			{
				ItemDetail src = eneset_treasure[i];
				obj.eneset_treasure[i] = (src == null) ? null : new ItemDetail { treasure = src.treasure, type = src.type, id = src.id, val = src.val, isClosed = src.isClosed, fever = src.fever, bravely = src.bravely };
			}
		}
		return obj;
	}
}
