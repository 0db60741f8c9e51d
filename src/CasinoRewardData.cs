/// <summary>
/// A casino battle's reward times: cleared within gold_time gives the gold reward, within
/// silver_time the silver one (seconds).
/// </summary>
public class CasinoRewardData
{
	public int gold_time;
	public int silver_time;
}
