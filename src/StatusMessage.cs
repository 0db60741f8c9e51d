using UnityEngine;

/// <summary>
/// The buff message shown above a fighter's gauge.
/// </summary>
public class StatusMessage : MonoBehaviour
{
	public enum eStatusType
	{
		AttackUp,
		GuardUp,
		StrengthHunt,
		StrongHunt,
	}
}
