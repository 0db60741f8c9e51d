/// <summary>
/// Six values numbered implicitly from Default = 0 to NORMAL = 5.
/// </summary>
public enum eDebugLogLevel
{
	Default,
	Web,
	Verbose,
	ERROR,
	WARNING,
	NORMAL
}
