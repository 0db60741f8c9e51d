/// <summary>
/// Characters the code names: the NPCs of the default parties a battle falls back on when none
/// was set (BattleDataManager). The numbers are their cids in the character master data.
/// </summary>
public enum CharaID
{
	NPC_MAN = 8001,
	NPC_FEMALE = 8002,
	NPC_GUNNER = 8003,
	NPC_ARCHER = 8004,
	NPC_MAGICIAN = 8005,
	NPC_CROWN = 8006,
	NPC_GUARD = 8007,
	NPC_MAN_02 = 8008,
}
