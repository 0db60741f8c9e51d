/// <summary>
/// An enemy stage of an expedition: its name and its description (lines split by '\n').
/// </summary>
public class ConquestStageInfo
{
	public string name;
	public string info;
}
