/// <summary>
/// A road between two places of an area; events is 0 for a plain road.
/// </summary>
public class daRouteInfo
{
	public int areaId;
	public int from;
	public int to;
	public int events;
}
