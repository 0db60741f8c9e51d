/// <summary>
/// The player's side of the raid event: the bosses in the raid list, the boss the player found
/// (owned), the boss being fought and the soul spent on it.
/// </summary>
public class daRaid
{
	public RaidBossParam[] list = new RaidBossParam[0];
	public bool active;				// the player is fighting a raid boss
	public int ownedBossID;			// the boss the player found, 0: none
	public int ownedBossLV;
	public RaidInfo execCurrent;
	public int usingSoul;			// soul spent on the entry (3: all)
	public bool useSuperSoul;

	int _shownBossID;

	public bool listEnable
	{
		get { return list != null && list.Length > 0; }
	}

	public RaidBossParam findRaidInfo(int bossId)
	{
		if( list != null )
		{
			foreach( RaidBossParam info in list )
			{
				if( info.boss_id == bossId )
				{
					return info;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The player found a boss whose appearance effect has not been shown yet.
	/// </summary>
	public bool hasNewOwnedBoss()
	{
		return ownedBossID != 0 && ownedBossID != _shownBossID;
	}

	public void clearNewOwnedBossEffect()
	{
		_shownBossID = ownedBossID;
	}
}
