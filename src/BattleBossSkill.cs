/// <summary>
/// A boss skill: its kind (skillid0, a SKILL_TYPE), parameters and motions.
/// </summary>
public class BattleBossSkill
{
	public int id;
	public int skillid0;
	public float skillparam0;
	public float skillparam1;
	public float skillparam2;
	public float skillparam3;
	public float skillparam4;
	public float skillparam5;
	public float skillparam6;
	public string spmotname;
	public string chargemotion;
}
