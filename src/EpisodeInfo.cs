/// <summary>
/// An episode of a story: its quests.
/// </summary>
public class EpisodeInfo
{
	public int[] quest;
}
