/// <summary>
/// The player's parties.
/// </summary>
public class PartyManager
{
	/// <summary>
	/// How many parties a player keeps.
	/// </summary>
	public static readonly int _maxPartySetNum = 10;
}
