/// <summary>
/// What a full attack adds: attack and HP multipliers, and mana held from the start.
/// </summary>
public class ConquestFullAttackParams
{
	public float atk_up = 1f;
	public float hp_up = 1f;
	public bool mana;
}
