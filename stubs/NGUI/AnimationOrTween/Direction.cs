// Stands in for the NGUI library: its AnimationOrTween enums.
namespace AnimationOrTween
{
	/// <summary>
	/// Reverse is -1 and Forward is 1, so values work as signs.
	/// </summary>
	public enum Direction
	{
		Reverse = -1,
		Toggle,
		Forward
	}
}
