/// <summary>
/// A weapon reinforcement card: the weapon kind it works on (ALL: any) and its chance of success.
/// </summary>
public class weaponReinforce
{
	public int id;
	public string name;
	public int rarity;
	public WeaponKind type;
	public float success_rate;

	public int GetRarityIndex()
	{
		return CardInfo.GetRarityIndex(rarity);
	}
}
