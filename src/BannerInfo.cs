/// <summary>
/// A banner of the world map's top list: what it leads to, its picture and its period (0: no
/// limit on that side).
/// </summary>
public class BannerInfo
{
	public BannerType type;
	public BannerTarget target;		// platforms it shows on, 0: all
	public string name;				// picture
	public string url;
	public int start;
	public int end;
	public int area_id;
	public int place_id;
	public int quest_id;
}
