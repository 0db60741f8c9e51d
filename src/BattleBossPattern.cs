using System.Collections.Generic;

/// <summary>
/// A boss's attack pattern: the HP range it is used in, its skills (0: none), priority and how
/// often it may be used.
/// </summary>
public class BattleBossPattern
{
	public int patternid;
	public int hpstart;
	public int hpend;
	public int skillid0;
	public int skillid1;
	public int skillid2;
	public int skillid3;
	public int skillid4;
	public int skillid5;
	public int skillid6;
	public int priority;
	public int limit;
	public int bgf;
	public int mns;
	public int mne;

	/// <summary>
	/// The pattern's skills in order, leaving out empty slots and unknown ids.
	/// </summary>
	public List<BattleBossSkill> getListBattleBossSkill()
	{
		List<BattleBossSkill> list = new List<BattleBossSkill>();
		foreach( int id in new int[]{ skillid0, skillid1, skillid2, skillid3, skillid4, skillid5, skillid6 } )
		{
			BattleBossSkill skill = (id == 0) ? null : DataManager.bossparameter.getBosSkill(id);
			if( skill != null )
			{
				list.Add(skill);
			}
		}
		return list;
	}
}
