/// <summary>
/// A soul-stone pack as the server lists it for purchase.
/// </summary>
public class shopStoneInfo
{
	public string id;			// product id of the store
	public string order_id;
	public string name;
	public int price;
	public int cnt;				// stones it gives
	public string bonus;
	public string sale;			// sale text, empty when not on sale
	public int end;				// sale end
	public int fox;
	public int product_type;
	public string alert_message = string.Empty;
}
