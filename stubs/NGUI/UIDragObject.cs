// Stands in for the NGUI library: moves its target by a drag (OnDrag from UICamera.Notify).
using UnityEngine;

public class UIDragObject : MonoBehaviour
{
	public Transform target;
	public Vector3 scale = Vector3.one;

	void OnDrag (Vector2 delta)
	{
		if (enabled && target != null) target.localPosition += Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale);
	}
}
