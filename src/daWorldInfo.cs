/// <summary>
/// A world of the map (a group of areas).
/// </summary>
public class daWorldInfo
{
	public int id;
	public string name;
}
