/// <summary>
/// A weapon a card keeps in reserve: the weapon, its bonuses and its smelted skill (0: the
/// weapon's own).
/// </summary>
public class CardWeapon
{
	public int weaponid;
	public int skillid;
	public int weaponAttack;
	public int weaponCritical;
	public int weaponGuard;

	public CardWeapon Copy()
	{
		return (CardWeapon)MemberwiseClone();
	}
}
