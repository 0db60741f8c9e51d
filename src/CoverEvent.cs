/// <summary>
/// The cover (map) event: shown from dist_start to dist_end, played from event_start to
/// event_end in area area_id.
/// </summary>
public class CoverEvent
{
	public string name;
	public int area_id;
	public int event_start;
	public int event_end;
	public int dist_start;
	public int dist_end;
	public float normal_fever;		// fever of an item above this is a great fever

	public bool isOpen
	{
		get
		{
			int now = DataManager.getServerTime();
			return dist_start <= now && now < dist_end;
		}
	}

	public bool isPlayable
	{
		get
		{
			int now = DataManager.getServerTime();
			return event_start <= now && now < event_end;
		}
	}
}
