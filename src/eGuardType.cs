/// <summary>
/// kGuard is set to -1, so kCounter follows implicitly as 0.
/// </summary>
public enum eGuardType
{
	kGuard = -1,
	kCounter
}
