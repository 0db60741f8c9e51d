/// <summary>
/// The shops: goods for soul stones, and the soul-stone packs on sale (null until listed).
/// </summary>
public class daShop
{
	public ShopItemDesc[] list = new ShopItemDesc[0];
	public ShopPurchase purchase;
}
