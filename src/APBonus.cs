/// <summary>
/// A campaign changing the AP the listed quests take (rate 0.5: half) during its period.
/// </summary>
public class APBonus
{
	public int[] quest;
	public float rate = 1f;
	public int start;
	public int end;
}
