/// <summary>
/// A term in which a character gains more from composing: id of the campaign, start and end as server
/// times (0: open).
/// </summary>
public class CharaExpUpInfo
{
	public int id;
	public int start;
	public int end;
	public int cid;
}
