/// <summary>
/// A story (campaign or side story) as a list of episodes; hide keeps it off the map.
/// </summary>
public class EpisodeList
{
	public EpisodeInfo[] episode;
	public bool hide;
}
