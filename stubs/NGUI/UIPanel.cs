// Stands in for the NGUI library: a panel keeping its clip rectangle (x, y centre; z, w size).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] Vector4 mClipRange = Vector4.zero;

	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }

	/// <summary>Moves the panel while its clip rectangle stays where it was on screen.</summary>
	internal void MoveBy (Vector3 offset)
	{
		transform.localPosition += offset;
		mClipRange.x -= offset.x;
		mClipRange.y -= offset.y;
	}
}
