using System;

/// <summary>
/// A conquest (subjugation) event: its period, the courage points (cmd) it gives, what a full
/// attack adds, and its nightly truce (dusk_start to dusk_end, seconds of the day).
/// </summary>
public class ConquestEventData
{
	public int subjugation_id;
	public string name;
	public int event_start;
	public int event_end;
	public int close;				// battles can be started until this
	public int cmdMax;				// courage points at most
	public int recovery_time;		// seconds a courage point takes to come back
	public bool retry_mana;			// a retry keeps the mana
	public ConquestFullAttackParams full_atk_params = new ConquestFullAttackParams();
	public int dusk_start;
	public int dusk_end;

	public bool isPlayable
	{
		get
		{
			int now = DataManager.getServerTime();
			return event_start <= now && now < close;
		}
	}

	public bool isDusk
	{
		get
		{
			if( dusk_start == dusk_end )
			{
				return false;
			}
			int sec = (int)DataManager.getDateTime(DataManager.getServerTime()).TimeOfDay.TotalSeconds;
			if( dusk_start < dusk_end )
			{
				return dusk_start <= sec && sec < dusk_end;
			}
			return sec >= dusk_start || sec < dusk_end;
		}
	}
}
