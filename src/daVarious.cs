/// <summary>
/// Various master data: the AP campaigns.
/// </summary>
public class daVarious
{
	public APBonus[] ap_bonus = new APBonus[0];

	/// <summary>
	/// The AP rate for the quest at the server time: the rates of the campaigns running on it
	/// multiplied, 1 when none is.
	/// </summary>
	public float GetAPBonus(int questId)
	{
		float rate = 1f;
		int now = DataManager.getServerTime();
		foreach( APBonus bonus in ap_bonus )
		{
			if( bonus.quest == null || System.Array.IndexOf(bonus.quest, questId) < 0 )
			{
				continue;
			}
			if( (bonus.start <= 0 || bonus.start <= now) && (bonus.end <= 0 || now < bonus.end) )
			{
				rate *= bonus.rate;
			}
		}
		return rate;
	}
}
