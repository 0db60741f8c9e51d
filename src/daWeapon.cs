/// <summary>
/// The weapons and the weapon cards (evolution, reinforcement, smelting), by id.
/// </summary>
public class daWeapon
{
	public weaponParameter[] list = new weaponParameter[0];
	public weaponEvolve[] evolve = new weaponEvolve[0];
	public weaponReinforce[] reinforce = new weaponReinforce[0];
	public weaponSmelt[] weaponSk = new weaponSmelt[0];

	/// <summary>
	/// Array.Find gives the first entry with that id in array order, or null when no entry has it.
	/// </summary>
	public weaponParameter get(int id)
	{
		return System.Array.Find(list, w => w.id == id);
	}

	/// <summary>
	/// getEvolve, getReinforce and getSmelt search their own arrays the same way; getSmelt's array
	/// is weaponSk.
	/// </summary>
	public weaponEvolve getEvolve(int id)
	{
		return System.Array.Find(evolve, w => w.id == id);
	}

	public weaponReinforce getReinforce(int id)
	{
		return System.Array.Find(reinforce, w => w.id == id);
	}

	public weaponSmelt getSmelt(int id)
	{
		return System.Array.Find(weaponSk, w => w.id == id);
	}
}
