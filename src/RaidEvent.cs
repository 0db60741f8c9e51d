/// <summary>
/// The raid event's period: open from event_start to event_end; raids can be fought until close.
/// </summary>
public class RaidEvent
{
	public int raid_id;
	public int event_start;
	public int event_end;
	public int close;

	public bool isBefore
	{
		get { return DataManager.getServerTime() < event_start; }
	}

	public bool isOpen
	{
		get
		{
			int now = DataManager.getServerTime();
			return event_start <= now && now < event_end;
		}
	}
}
