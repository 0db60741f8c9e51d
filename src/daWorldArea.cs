/// <summary>
/// The list of game worlds to log into.
/// </summary>
public class daWorldArea
{
	public worldInfo[] _worldInfo = new worldInfo[0];
}
