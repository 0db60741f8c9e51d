/// <summary>
/// A character that is another version of the character src_cid.
/// </summary>
public class sameCharacter
{
	public int cid;
	public int src_cid;
}
