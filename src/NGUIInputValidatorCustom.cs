/*
 * Filters the text of a UIInput when it is submitted, keeping only the characters the selected
 * Validation mode allows, and writes the result back to the input. Chronicle mode keeps only
 * characters that appear in a text asset loaded from Resources in Start, so Start must run before
 * the first submit.
 */
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class NGUIInputValidatorCustom : MonoBehaviour
{
	public enum Validation
	{
		None,       /// No validation
		Numbers,    /// Only the 0-9 characters are allowed
		Alphanumeric,/// Only alphanumeric characters are allowed
		Chronicle,/// Chronicle
	}
	
	public Validation logic = Validation.None;
	
	UIInput mInput;
	char[] _fontCharList;
	
	void Start ()
	{
		mInput = GetComponent<UIInput>();
		mInput.onSubmit = OnSubmit;

        TextAsset fontCsv = Resources.Load("Data/SystemFontTxt") as TextAsset;
        _fontCharList = fontCsv.text.ToCharArray();
	}

	void OnSubmit (string inputString)
    {
        // In None mode, or while this component is disabled, the submitted text is left untouched.
        if (logic == Validation.None || !enabled) return;

        string val = string.Empty;

        if (logic == Validation.Numbers)
        {
            char[] text = inputString.ToCharArray();

            foreach (char ch in text)
            {
                // Only ASCII digits pass; full-width digits are dropped.
                if (ch >= '0' && ch <= '9')
                {
                    val += ch;
                }
            }
        }
        else if (logic == Validation.Alphanumeric)
        {
            char[] text = inputString.ToCharArray();

            foreach (char ch in text)
            {
                if ((ch >= 'A' && ch <= 'Z') ||
                    (ch >= 'a' && ch <= 'z') ||
                    (ch >= '0' && ch <= '9'))
                {
                    val += ch;
                }
            }
        }
        else if (logic == Validation.Chronicle)
        {
            char[] text = inputString.ToCharArray();

            foreach (char ch in text)
            {
                // Each input character is checked by a linear scan of the whole list, so duplicate
                // characters in the asset do no harm.
                foreach (char fontChar in _fontCharList)
                {
                    if (fontChar.Equals(ch))
                    {
                        val += ch;
                        break;
                    }
                }
            }
        }

        // バリデーション適用後、変化があった場合のみ更新
        if (!inputString.Equals(val))
        {
            mInput.text = val;
        }
    }
}
