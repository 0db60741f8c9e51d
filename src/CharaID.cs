/// <summary>
/// Characters the code names by id: the stand-in party (main NPC_MAN..NPC_ARCHER, sub
/// NPC_MAGICIAN..NPC_MAN_02) a battle uses when the player has none. The first commit does not give
/// their ids; these are characters of the server stand-in's master data (stubs/GameServer/Data).
/// </summary>
public enum CharaID
{
	NPC_MAN = 7015,
	NPC_FEMALE = 7017,
	NPC_GUNNER = 1001,
	NPC_ARCHER = 1002,
	NPC_MAGICIAN = 1003,
	NPC_CROWN = 1004,
	NPC_GUARD = 1004,
	NPC_MAN_02 = 1001,
}
