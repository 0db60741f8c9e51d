// Stands in for the NGUI library: tints the target widget while the button is pressed. Colours
// change at once (NGUI fades them over duration).
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public Color pressed = Color.grey;
	public float duration = 0.2f;

	bool mInit = false;
	Color mColor = Color.white;

	/// <summary>The target widget's colour when the button was first used.</summary>
	public Color defaultColor { get { Init(); return mColor; } set { Init(); mColor = value; } }

	void Awake () { if (tweenTarget == null) tweenTarget = gameObject; }

	void Init ()
	{
		if (mInit) return;
		mInit = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null) mColor = w.color;
	}

	protected void SetColor (Color c)
	{
		Init();
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null) w.color = c;
	}

	void OnPress (bool isPressed) { if (enabled) SetColor(isPressed ? pressed : defaultColor); }
}
