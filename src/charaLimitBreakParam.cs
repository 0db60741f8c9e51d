/// <summary>
/// A limit-break (rebirth) card.
/// </summary>
public class charaLimitBreakParam
{
	public int id;
	public string name;
	public int rarity;

	public int GetRarityIndex()
	{
		return CardInfo.GetRarityIndex(rarity);
	}
}
