/// <summary>
/// A raid boss of the player's raid list.
/// </summary>
public class RaidBossParam : RaidInfo
{
}
