/// <summary>
/// A weapon evolution card: the weapon it turns the card's weapon into (evol_dst).
/// </summary>
public class weaponEvolve
{
	public int id;
	public string name;
	public int rarity;
	public int evol_dst;

	public int GetRarityIndex()
	{
		return CardInfo.GetRarityIndex(rarity);
	}
}
