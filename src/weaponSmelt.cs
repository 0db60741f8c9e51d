/// <summary>
/// A weapon smelting card: it gives the card's weapon a skill.
/// </summary>
public class weaponSmelt
{
	public int id;
	public string name;
	public int rarity;

	public int GetRarityIndex()
	{
		return CardInfo.GetRarityIndex(rarity);
	}
}
