/// <summary>
/// How drama text is typed out (PanelDrama, PanelLotteryEvent): _msgAddNum characters every
/// _msgWaitTimeFast seconds; a tap within _tapWaitTime of a new page only ends the lockout.
/// A reading (ruby) is written "{base|reading}" in a script and shown as "base(reading)".
/// </summary>
public static class EventPlayer
{
	public static int _msgAddNum = 2;
	public static float _msgWaitTimeFast = 0.05f;
	public static float _tapWaitTime = 0.3f;

	/// <summary>
	/// One step of typing a page: offset moves on by _msgAddNum (a reading shown whole); returns the
	/// text now shown.
	/// </summary>
	public static string TypeOn(ref string text, ref int offset)
	{
		offset = System.Math.Min(offset + _msgAddNum, text.Length);
		string shown = text.Substring(0, offset);
		rubiTextUpdate(ref text, ref offset, ref shown);
		return shown;
	}

	/// <summary>
	/// Once the shown text (curStr, the first offset characters of text) reaches a reading's "{",
	/// the reading is written out plainly in text and shown whole.
	/// </summary>
	public static void rubiTextUpdate(ref string text, ref int offset, ref string curStr)
	{
		int start = curStr.LastIndexOf('{');
		int end = (start < 0) ? -1 : text.IndexOf('}', start);
		if (end < 0) {
			return;
		}
		string[] parts = text.Substring(start + 1, end - start - 1).Split('|');
		string plain = (parts.Length > 1) ? parts[0] + "(" + parts[1] + ")" : parts[0];
		text = text.Substring(0, start) + plain + text.Substring(end + 1);
		offset = start + plain.Length;
		curStr = text.Substring(0, offset);
	}
}
