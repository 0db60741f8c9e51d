// Stands in for the NGUI library: its AnimationOrTween enums.
namespace AnimationOrTween
{
	public enum EnableCondition
	{
		/// <summary>
		/// DoNothing is zero, the default for unset fields.
		/// </summary>
		DoNothing,
		EnableThenPlay
	}
}
