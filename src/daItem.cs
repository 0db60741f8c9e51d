/// <summary>
/// The item table.
/// </summary>
public class daItem
{
	public ItemDesc[] list = new ItemDesc[0];

	/// <summary>
	/// The item's name, empty for an unknown id.
	/// </summary>
	public string GetName(int id)
	{
		foreach( ItemDesc desc in list )
		{
			if( desc.id == id )
			{
				return desc.name;
			}
		}
		return string.Empty;
	}
}
