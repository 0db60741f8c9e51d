/// <summary>
/// A good of the soul-stone shop: what it is, its price in stones, how many the player may buy
/// (limit, -1: any) and has bought, and its end (unix seconds, -1: none).
/// </summary>
public class ShopItemDesc
{
	public int goods_id;
	public string title;
	public string text;
	public string img;
	public int price;
	public int limit = -1;
	public int bought;
	public int end = -1;
	public bool enable;		// on sale
}
