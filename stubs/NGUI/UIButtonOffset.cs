// Stands in for the NGUI library: shifts the target while the button is pressed (at once, where
// NGUI slides it).
using UnityEngine;

public class UIButtonOffset : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 pressed = new Vector3(2f, -2f, 0f);
	public float duration = 0.2f;

	Vector3 mPos;
	bool mInit = false;

	void OnPress (bool isPressed)
	{
		if (!enabled) return;
		if (!mInit)
		{
			mInit = true;
			if (tweenTarget == null) tweenTarget = transform;
			mPos = tweenTarget.localPosition;
		}
		tweenTarget.localPosition = isPressed ? mPos + pressed : mPos;
	}
}
