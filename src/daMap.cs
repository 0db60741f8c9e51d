/// <summary>
/// The map master data: worlds and their areas (with places and roads).
/// </summary>
public class daMap
{
	public daWorldInfo[] worlds = new daWorldInfo[0];
	public daAreaInfo[] areas = new daAreaInfo[0];

	public daWorldInfo[] getWorlds()
	{
		return worlds;
	}

	public daAreaInfo[] getAreas()
	{
		return areas;
	}

	public daAreaInfo getAreaInfo(int areaId)
	{
		foreach( daAreaInfo area in areas )
		{
			if( area.areaId == areaId )
			{
				return area;
			}
		}
		return null;
	}

	/// <summary>
	/// The name of the place with that id, in whichever area it is; empty when there is none.
	/// </summary>
	public string getCharaPlaceName(int placeId)
	{
		foreach( daAreaInfo area in areas )
		{
			daPlaceInfo place = area.getPlace(placeId);
			if( place != null )
			{
				return place.name;
			}
		}
		return string.Empty;
	}
}
