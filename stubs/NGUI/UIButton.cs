// Stands in for the NGUI library: a button. It is enabled while its collider is, so a disabled
// button takes no touch (UICamera.Tap skips it).
using UnityEngine;

public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.grey;

	/// <summary>A button always has a collider, as every NGUI button prefab does: one is added if missing.</summary>
	Collider Col ()
	{
		Collider col = GetComponent<Collider>();
		return col != null ? col : gameObject.AddComponent<BoxCollider>();
	}

	public bool isEnabled
	{
		get { return Col().enabled; }
		set
		{
			Col().enabled = value;
			UpdateColor(value, false);
		}
	}

	public void UpdateColor (bool shouldBeEnabled, bool immediate = false) { SetColor(shouldBeEnabled ? defaultColor : disabledColor); }
}
