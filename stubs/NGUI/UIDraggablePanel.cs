// Stands in for the NGUI library: a panel whose contents are dragged by moving the panel while its
// clip rectangle stays in place. With no widget sizes to bound the contents, the reset position is
// where the panel stood when it was first used.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	/// <summary>How a drag moves the panel: (1, 0, 0) drags only sideways.</summary>
	public Vector3 scale = Vector3.one;

	UIPanel mPanel;
	Vector3 mStartPos;
	bool mInit = false;

	void Start () { Init(); }

	void Init ()
	{
		if (mInit) return;
		mInit = true;
		mPanel = GetComponent<UIPanel>();
		mStartPos = transform.localPosition;
	}

	public void MoveRelative (Vector3 relative)
	{
		Init();
		if (mPanel != null) mPanel.MoveBy(relative);
		else transform.localPosition += relative;
	}

	public void ResetPosition ()
	{
		Init();
		DisableSpring();
		MoveRelative(mStartPos - transform.localPosition);
	}

	public void DisableSpring ()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	public void Drag (Vector2 delta)
	{
		DisableSpring();
		MoveRelative(Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale));
	}
}
