/// <summary>
/// A home town characters come from.
/// </summary>
public class HomeDesc
{
	public int id;
	public string name;
}
