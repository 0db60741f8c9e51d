/// <summary>
/// A raid boss: its id and its parameters.
/// </summary>
public class RaidInfo
{
	public int boss_id;
	public BossParam boss_param;
}
