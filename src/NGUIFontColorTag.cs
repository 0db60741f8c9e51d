// NGUI colour tags to wrap label text in: NGUIFontColorTag.red + text + NGUIFontColorTag.end.
public class NGUIFontColorTag
{
	public const string red		= "[ff0000]";
	public const string green	= "[00ff00]";
	public const string blue	= "[0000ff]";
	public const string end		= "[-]";
}
