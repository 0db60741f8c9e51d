/// <summary>
/// The battle fields.
/// </summary>
public class daBattleInfo
{
	public BattleBgInfo[] bg = new BattleBgInfo[0];

	BattleBgInfo Find(int id)
	{
		foreach( BattleBgInfo info in bg )
		{
			if( info.id == id )
			{
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// The field's name, empty for an unknown one.
	/// </summary>
	public string GetBgName(int id)
	{
		BattleBgInfo info = Find(id);
		return (info == null) ? string.Empty : info.name;
	}

	public int GetBgFlag(int id)
	{
		BattleBgInfo info = Find(id);
		return (info == null) ? 0 : info.flag;
	}
}
