/// <summary>
/// NGUI colour codes for label text: a colour tag starts a coloured run and end ("[-]") closes it.
/// red is the red the game writes inline for errors.
/// </summary>
public class NGUIFontColorTag
{
	public const string red = "[D61900]";
	public const string green = "[00C000]";
	public const string blue = "[0080FF]";
	public const string end = "[-]";
}
