/// <summary>
/// The home towns.
/// </summary>
public class daHome
{
	public HomeDesc[] list = new HomeDesc[0];

	public HomeDesc find(int id)
	{
		foreach( HomeDesc desc in list )
		{
			if( desc.id == id )
			{
				return desc;
			}
		}
		return null;
	}
}
