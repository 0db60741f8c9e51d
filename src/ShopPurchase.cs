/// <summary>
/// The soul-stone packs on sale, valid until validtime.
/// </summary>
public class ShopPurchase
{
	public shopStoneInfo[] list = new shopStoneInfo[0];
	public int validtime;

	/// <summary>
	/// The store's product ids of the packs.
	/// </summary>
	public string[] GetItems()
	{
		string[] ids = new string[list.Length];
		for( int i = 0; i < list.Length; i++ )
		{
			ids[i] = list[i].id;
		}
		return ids;
	}
}
