/// <summary>
/// What the first clear of an expedition gives.
/// </summary>
public class FirstClearReward
{
	public int expedition_cnt;
	public ItemDetail[] reward;
}
