/// <summary>
/// The stories told over several quests: campaigns and side stories.
/// </summary>
public class daEpisode
{
	public EpisodeList[] campaign = new EpisodeList[0];
	public EpisodeList[] side_story = new EpisodeList[0];

	public EpisodeList[] getCampaginEpisode()
	{
		return campaign;
	}

	public EpisodeList[] getSideStoryEpisode()
	{
		return side_story;
	}
}
