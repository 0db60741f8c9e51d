/// <summary>
/// An item of the item table.
/// </summary>
public class ItemDesc
{
	public int id;
	public string name;
}
