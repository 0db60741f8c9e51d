/// <summary>
/// The player's state in the conquest event: the expedition under way and the furthest reached,
/// when courage is full again, and until when bravery time runs.
/// </summary>
public class ConquestUserData
{
	public int subjugation_id;
	public int expedition_cnt;
	public int reached_expedition_cnt;
	public bool trying;				// an expedition is under way
	public int cmdRefillTime;		// unix time courage is full again
	public int bravery_end;			// unix time bravery time ends
}
