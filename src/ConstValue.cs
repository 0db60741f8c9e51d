/// <summary>
/// Constants shared by the debug screens. UI_NAME_BASE is the prefix of the object and sprite names
/// they look up (the checkbox names, the tab sprites); the names carry none.
/// </summary>
public static class ConstValue
{
	public const string UI_NAME_BASE = "";
}
