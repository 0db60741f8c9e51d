// Stands in for the NGUI library: the event system of the interface. There is no screen to touch,
// so the host and tests deliver a touch with Tap, which sends what NGUI sends for a tap.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static List<UICamera> mList = new List<UICamera>();
	static GameObject mSel;

	/// <summary>What the last touch hit.</summary>
	public static RaycastHit lastHit;

	/// <summary>Setting it sends OnSelect(false) to the old object and OnSelect(true) to the new one.</summary>
	public static GameObject selectedObject
	{
		get { return mSel; }
		set
		{
			if (mSel == value) return;
			GameObject old = mSel;
			mSel = value;
			Notify(old, "OnSelect", false);
			Notify(value, "OnSelect", true);
		}
	}

	void Awake () { mList.Add(this); }
	void OnDestroy () { mList.Remove(this); }

	/// <summary>
	/// A tap on the object, as a touch would give it: it selects the object, then sends OnPress(true),
	/// OnPress(false) and OnClick. Nothing is hit (false) when the object is inactive, its collider is
	/// disabled (a disabled UIButton), or every UICamera of the scene is disabled.
	/// </summary>
	public static bool Tap (GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		mList.RemoveAll(c => c == null);
		if (mList.Count > 0 && !mList.Exists(c => c.enabled && c.gameObject.activeInHierarchy)) return false;
		lastHit = new RaycastHit();
		lastHit.collider = col;
		selectedObject = go;
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		return true;
	}

	/// <summary>Sends the message to the object (with the argument unless it is null), if any receives it.</summary>
	public static void Notify (GameObject go, string funcName, object obj)
	{
		if (go == null) return;
		if (obj == null) go.SendMessage(funcName, SendMessageOptions.DontRequireReceiver);
		else go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}
}
