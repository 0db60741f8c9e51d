// Stands in for the NGUI library: a text label keeping its text, colours and font.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";
	[SerializeField] UIFont mFont;

	public Color effectColor = Color.black;
	public bool password = false;

	/// <summary>Never null: null is kept as the empty string.</summary>
	public string text { get { return mText; } set { mText = value ?? ""; } }

	/// <summary>A label with no font set prints with the blank font.</summary>
	public UIFont font { get { if (mFont == null) mFont = UIFont.blank; return mFont; } set { mFont = value; } }

	public override Vector2 relativeSize { get { return font.CalculatePrintedSize(mText, true, UIFont.SymbolStyle.None); } }
}
