/// <summary>
/// The guest a quest lends in place of a chosen helper.
/// </summary>
public class FixedHelperData
{
	public int cid;
	public int lv;
	public int hp;
	public int atk;
	public bool[] skillflag;		// which of the character's skills the guest has
	public string helper_comment;
}
