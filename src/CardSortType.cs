/// <summary>
/// How the card lists are ordered; Max is the count.
/// </summary>
public enum CardSortType
{
	Default = 0,	// 入手順
	Level,
	Rarity,
	Cost,
	Attack,
	Hp,
	Max
}
