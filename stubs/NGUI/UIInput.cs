// Stands in for the NGUI library: a text field shown through its label (defaultText while empty and
// not selected). There is no keyboard: OnInput(string) types characters ('\b' erases, '\n' or '\r'
// submits); submitting calls onSubmit and sends functionName with the text to eventReceiver (itself
// when unset), then deselects.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public delegate void OnSubmit (string inputString);
	public delegate char Validator (string currentText, char nextChar);

	public UILabel label;
	public int maxChars = 0;
	public Validator validator;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";
	public OnSubmit onSubmit;

	string mText = "";
	string mDefaultText = "";
	bool mInit = false;

	/// <summary>The label is the one in the children, else a new child; its first text is the default text.</summary>
	void Init ()
	{
		if (mInit) return;
		mInit = true;
		if (label == null) label = GetComponentInChildren<UILabel>();
		if (label == null)
		{
			GameObject go = NGUITools.AddChild(gameObject);
			go.name = "Label";
			label = go.AddComponent<UILabel>();
		}
		mDefaultText = label.text;
	}

	public string text
	{
		get { Init(); return mText; }
		set { Init(); mText = value ?? ""; UpdateLabel(); }
	}

	public string defaultText
	{
		get { Init(); return mDefaultText; }
		set { Init(); if (label.text == mDefaultText) label.text = value; mDefaultText = value ?? ""; }
	}

	public bool selected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value) UICamera.selectedObject = gameObject;
			else if (selected) UICamera.selectedObject = null;
		}
	}

	void Start () { Init(); }

	void UpdateLabel () { label.text = mText.Length == 0 && !selected ? mDefaultText : mText; }

	void OnSelect (bool isSelected) { Init(); UpdateLabel(); }

	void OnInput (string input)
	{
		if (!enabled) return;
		Init();
		foreach (char ch in input)
		{
			if (ch == '\b') { if (mText.Length > 0) mText = mText.Substring(0, mText.Length - 1); }
			else if (ch == '\n' || ch == '\r') { Submit(); return; }
			else
			{
				char c = validator != null ? validator(mText, ch) : ch;
				if (c != 0 && (maxChars <= 0 || mText.Length < maxChars)) mText += c;
			}
		}
		UpdateLabel();
	}

	void Submit ()
	{
		UpdateLabel();
		if (onSubmit != null) onSubmit(mText);
		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName)) receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
		selected = false;
	}
}
