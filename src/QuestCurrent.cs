/// <summary>
/// A quest open to the player now, with its period in unix seconds (0: no limit on that side).
/// </summary>
public class QuestCurrent
{
	public int id;
	public int start;
	public int end;
}
