/// <summary>
/// The game's constants as the server gives them (getConstConfig). Times are in seconds.
/// </summary>
public class daConfig
{
	public int stamina_recover;			// seconds a point of AP takes to come back
	public int power_recover;			// the same for soul (raid power)
	public int cut_stamina_recover;		// AP one cut fruit restores
	public int present_recv;			// presents taken at once at most
	public int normalgacha_rate;		// arcana points one normal draw costs
	public int mission_grace_period;	// how long a cleared mission stays after its end
	public int card_limit;				// the card box can be extended up to this
	public int exp_up;					// how long a guard statue's exp bonus lasts
	public bool resume_update;			// refresh the map data on resume
	/// <summary>
	/// Arcana points a battle with a helper brings, by HelperType.
	/// </summary>
	public int[] battle_arcana;

	public int battleArcanaPoint(HelperType type)
	{
		if( battle_arcana == null || (int)type < 0 || (int)type >= battle_arcana.Length )
		{
			return 0;
		}
		return battle_arcana[(int)type];
	}
}
