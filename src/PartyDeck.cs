/// <summary>
/// The parties as the server keeps them; mainForm0 is the first party's main members
/// (-1: empty slot).
/// </summary>
public class PartyDeck
{
	public long[] mainForm0;
}
