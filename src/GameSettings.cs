/// <summary>
/// Switches the server sets for the whole game.
/// </summary>
public class GameSettings
{
	public bool purchase;		// the stone shop is open
	public bool compose_up;		// compose success is raised
}
