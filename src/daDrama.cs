/// <summary>
/// The story scene of a battle: which drama and chapter, and whether it plays before the battle,
/// after it, or both.
/// </summary>
public class daDrama
{
	public int dramaID;
	public int chapter;
	public bool before;
	public bool after;
}
