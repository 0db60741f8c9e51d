// Stands in for the NGUI library: a bitmap font; sizes are measured in lines (a line is 1 high).
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored, Colored }

	/// <summary>
	/// Width and height of the text in units of the font's line height: an ASCII character is half
	/// a line wide, any other one a full line. With encoding, [rrggbb] and [-] colour codes take no
	/// room.
	/// </summary>
	public Vector2 CalculatePrintedSize (string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		float width = 0f, line = 0f;
		int lines = 1;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (c == '\n') { width = Mathf.Max(width, line); line = 0f; ++lines; continue; }
			if (encoding && c == '[')
			{
				if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']') { i += 2; continue; }
				if (i + 7 < text.Length && text[i + 7] == ']' && IsHex(text.Substring(i + 1, 6))) { i += 7; continue; }
			}
			line += c < 128 ? 0.5f : 1f;
		}
		return new Vector2(Mathf.Max(width, line), lines);
	}

	static bool IsHex (string s)
	{
		foreach (char c in s) if (!System.Uri.IsHexDigit(c)) return false;
		return true;
	}

	static UIFont mBlank;

	/// <summary>The font of labels whose font was never set.</summary>
	internal static UIFont blank { get { if (mBlank == null) mBlank = NGUITools.MakeBlank<UIFont>("Blank Font"); return mBlank; } }
}
