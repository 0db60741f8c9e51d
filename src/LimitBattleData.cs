/// <summary>
/// A quest's entry condition on the party: which rule (category) and its values (param).
/// </summary>
public class LimitBattleData
{
	public LimitBattleType category;
	public LimitBattleParam param;
}
