/// <summary>
/// The bosses' attack patterns and skills.
/// </summary>
public class daBossParameter
{
	public BattleBossPattern[] pattern = new BattleBossPattern[0];
	public BattleBossSkill[] skill = new BattleBossSkill[0];

	/// <summary>
	/// Returns the first pattern whose patternid matches, scanning in array order, or null when
	/// none does.
	/// </summary>
	public BattleBossPattern getBossPattern(int id)
	{
		foreach( BattleBossPattern p in pattern )
		{
			if( p.patternid == id )
			{
				return p;
			}
		}
		return null;
	}

	/// <summary>
	/// Runs the same linear search over skill by id, so duplicate ids resolve to the first entry.
	/// </summary>
	public BattleBossSkill getBosSkill(int id)
	{
		foreach( BattleBossSkill s in skill )
		{
			if( s.id == id )
			{
				return s;
			}
		}
		return null;
	}
}
