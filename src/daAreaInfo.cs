using System.Collections.Generic;

/// <summary>
/// An area of a world: its icon on the world map, the rank and time it opens at, its places and
/// the roads between them.
/// </summary>
public class daAreaInfo
{
	public int areaId;
	public int worldId;
	public string name;
	public int icon;
	public float xpos;
	public float ypos;
	public int rank;			// player rank it needs
	public int open;			// unix time it opens at, negative: not yet decided
	public bool enable;
	public bool isCapped;		// still locked behind its open time and rank
	public int notifications;	// playable quests in the area
	public List<daPlaceInfo> places = new List<daPlaceInfo>();
	public List<daRouteInfo> routes = new List<daRouteInfo>();

	public daPlaceInfo getPlace(int placeId)
	{
		return places.Find(p => p.placeId == placeId);
	}
}
