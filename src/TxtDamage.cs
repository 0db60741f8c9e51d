using UnityEngine;

/// <summary>
/// The floating text above a fighter (damage numbers and result words).
/// </summary>
public class TxtDamage : MonoBehaviour
{
	public enum eMoveType
	{
		NoMove,
		Up,
	}

	public enum eIconType
	{
		None,
	}
}
