/*
 * Holds one boss pattern's values as public fields and copies them onto a BattleBossPattern
 * through ToObject.
 */
using UnityEngine;

public class BattleBossPattern_J
{
  public int	patternid;
  public int	hpstart;
  public int	hpend;
  public int	skillid0;
  public int	skillid1;
  public int	skillid2;
  public int	skillid3;
  public int	skillid4;
  public int	skillid5;
  public int	skillid6;
  public int	priority;
  public int	limit;
  public int	bgf;
  public int	mns;
  public int	mne;
  public string	name = string.Empty;

	/// <summary>
	/// Overwrites the target's fields with this instance's values, leaving its name unchanged; a
	/// null obj throws NullReferenceException at the first assignment.
	/// </summary>
	public void ToObject( BattleBossPattern obj )
	{
		obj.patternid = patternid;
		obj.hpstart = hpstart;
		obj.hpend = hpend;
		obj.skillid0 = skillid0;
		obj.skillid1 = skillid1;
		obj.skillid2 = skillid2;
		obj.skillid3 = skillid3;
		obj.skillid4 = skillid4;
		obj.skillid5 = skillid5;
		obj.skillid6 = skillid6;
		obj.priority = priority;
		obj.limit = limit;
		obj.bgf = bgf;
		obj.mns = mns;
		obj.mne = mne;
	}
}
