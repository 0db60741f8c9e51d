/// <summary>
/// A conquest event's expeditions: their blocks, how many there are, the enemy stages of each, and
/// the first-clear rewards.
/// </summary>
public class ConquestExpenditionData
{
	public int subjugation_id;
	public int last_expedition_cnt;
	public ConquestBlockData[] blocks = new ConquestBlockData[0];
	public ConquestStageInfo[] stage_info = new ConquestStageInfo[0];
	public FirstClearReward[] first_clear_reward;
}
