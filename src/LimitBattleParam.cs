/// <summary>
/// The values of an entry condition; which of them count depends on LimitBattleData.category.
/// </summary>
public class LimitBattleParam
{
	public int border;				// cost limit
	public LimitParamType compare;	// how border or rarity is compared
	public int rarity;
	public int[] enable_jobs;		// jobs allowed
	public int[] home;				// home towns allowed (HomeDesc ids)
}
