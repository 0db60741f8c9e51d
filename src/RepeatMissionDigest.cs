/// <summary>
/// A daily or weekly mission: as a mission, with its period and the time its reward can be
/// taken until.
/// </summary>
public class RepeatMissionDigest
{
	public int id;
	public string sub_id;
	public DataTable.REP_TYPE type;
	public string title;
	public string help;
	public int cur_num;
	public int max_num;
	public ItemDetail reward;
	public int start_time;
	public int end_time;
	public int limit_time;
}
