/// <summary>
/// An enemy stage of an expedition (expedition_cnt): its name and its description (lines split by '\n').
/// </summary>
public class ConquestStageInfo
{
	public int expedition_cnt;
	public string name;
	public string info;
}
