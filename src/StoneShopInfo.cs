/// <summary>
/// A soul-stone pack as the coin shop shows it.
/// </summary>
public class StoneShopInfo
{
	public string itemid;
	public string orderId;
	public string name;
	public string price;
	public int itemnum;
	public int addItemCount;
	public string bonus;
	public string sale;
	public int end;
	public int foxid;
	public int product_type;
	public string alert_message;

	public bool isSaleItem
	{
		get { return !string.IsNullOrEmpty(sale); }
	}

	public bool onSaleNow
	{
		get { return end > DataManager.getServerTime(); }
	}
}
