/// <summary>
/// A character growth card: for which job it is.
/// </summary>
public class charaReinParam
{
	public int id;
	public string name;
	public int rarity;
	public int jobtype;

	public int GetRarityIndex()
	{
		return CardInfo.GetRarityIndex(rarity);
	}
}
