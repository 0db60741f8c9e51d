/// <summary>
/// A weapon: its kind and rank, its model, its skill, and the bonuses it can reach (the type_*
/// fields say how each bonus grows).
/// </summary>
public class weaponParameter
{
	public int id;
	public string name;
	public WeaponKind type;
	public int rank;
	public string model;
	public int skill;
	public int attackMax;
	public int criticalMax;
	public int guardMax;
	public int type_atk;
	public int type_cri;
	public int type_grd;
}
