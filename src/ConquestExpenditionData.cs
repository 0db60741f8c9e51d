/// <summary>
/// A conquest event's expeditions: their blocks, how many there are, and the first-clear rewards.
/// </summary>
public class ConquestExpenditionData
{
	public int subjugation_id;
	public int last_expedition_cnt;
	public ConquestBlockData[] blocks = new ConquestBlockData[0];
	public FirstClearReward[] first_clear_reward;
}
