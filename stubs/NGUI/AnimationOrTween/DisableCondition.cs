// Stands in for the NGUI library: its AnimationOrTween enums.
namespace AnimationOrTween
{
	public enum DisableCondition
	{
		/// <summary>
		/// Mirrors Direction: -1 reverse, 0 none, 1 forward, matching its signs.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable,
		DisableAfterForward
	}
}
