/// <summary>
/// A battle field: its background's name and its flags (bits skills test).
/// </summary>
public class BattleBgInfo
{
	public int id;
	public string name;
	public int flag;
}
