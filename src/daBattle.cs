/// <summary>
/// The battle being entered or fought: what it is (mode, id), its field, rule and conditions, the
/// helper and party, its drama, the player's play switches, and what it brought (earning).
/// </summary>
public class daBattle
{
	public BattleMode mode;
	public int id;					// quest, raid boss or stronghold id
	public int bg;					// field
	public int partyIdx;
	public FriendInfo selectedHelper;
	public daBattleRule rule;
	public daBattleCondition condition;
	public daDrama drama;
	public daBattleEarning earning;
	public bool autoBattle;
	public bool fastPlay;

	public BattleMode getBattleMode()
	{
		return mode;
	}

	public bool hasDrama
	{
		get { return drama != null && drama.before; }
	}

	public bool hasEndingDrama
	{
		get { return drama != null && drama.after; }
	}
}
