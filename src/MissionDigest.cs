/// <summary>
/// A mission: what it asks (title, help, the quests it links to), how far it is done, its
/// reward and its end (unix seconds, 0: none).
/// </summary>
public class MissionDigest
{
	public int id;
	public string sub_id;
	public string title;
	public string help;
	public int[] quest_id;
	public int cur_num;
	public int max_num;
	public ItemDetail reward;
	public int end_time;
}
