/*
 * Six values declared inside namespace System, numbered implicitly from EN = 0 to ERR = 5.
 */
namespace System
{
	public enum JosaType
	{
		EN,
		YG,
		ER,
		WG,
		YDD,
		ERR
	}
}
