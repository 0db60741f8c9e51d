/// <summary>
/// A raid boss as the helper and party screens show it.
/// </summary>
public class BossParam
{
	public string name;
	public int lv;
}
