// Stands in for the NGUI library: a button. It is enabled while its collider is, so a disabled
// button takes no touch (UICamera.Tap skips it).
using UnityEngine;

public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.grey;

	/// <summary>A button always carries a collider, as every NGUI button prefab does.</summary>
	protected override void Awake ()
	{
		base.Awake();
		if (GetComponent<Collider>() == null) gameObject.AddComponent<BoxCollider>();
	}

	public bool isEnabled
	{
		get { Collider col = GetComponent<Collider>(); return col != null && col.enabled; }
		set
		{
			Collider col = GetComponent<Collider>();
			if (col == null) return;
			col.enabled = value;
			UpdateColor(value, false);
		}
	}

	public void UpdateColor (bool shouldBeEnabled, bool immediate = false) { SetColor(shouldBeEnabled ? defaultColor : disabledColor); }
}
