/// <summary>
/// Slots of the player's item array that the map reads when offering recovery (same ids as ItemCode).
/// </summary>
public enum Item
{
	STAMINA = (int)ItemCode.STAMINA_01,		// 耐力果実：ＡＰ回復
	SOUL = (int)ItemCode.GUTS_01,			// 気合果実：魂力回復
	STAMINA2 = (int)ItemCode.STAMINA_02,	// 超耐力果実：ＡＰ回復＋フィーバー延長
	SCROLL = (int)ItemCode.GUTS_02,			// 超気合果実：魂力全回復
	STAMINA3 = (int)ItemCode.STAMINA_03,	// 耐力果実切片：ＡＰを少しずつ回復
	SOUL2 = (int)ItemCode.PIPE_01,			// 目覚めの笛：勇気点回復
	SCROLL2 = (int)ItemCode.PIPE_02,		// 目覚めの黄金笛：BRAVELY TIME
}
