/// <summary>
/// The events and switches of the moment, refreshed with the player's data: raid, cover and
/// conquest (subjugation) events, banners and settings.
/// </summary>
public class daGameInfo
{
	public RaidEvent raid = new RaidEvent();
	public CoverEvent cover = new CoverEvent();
	public ConquestEventData[] subjugation = new ConquestEventData[0];
	public BannerInfo[] banner;
	public GameSettings settings = new GameSettings();
	/// <summary>
	/// Seconds between two refreshes of the map's temporary data.
	/// </summary>
	public int TmpDataRefreshInterval = 300;
}
