// Stands in for the NGUI library: springs a panel to target (its clip rectangle stays in place),
// closing part of the gap each frame; on arrival it disables itself and calls onFinished.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished ();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	void Update ()
	{
		Vector3 before = transform.localPosition;
		Vector3 after = Vector3.Lerp(before, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
		bool done = (target - after).magnitude < 0.01f;
		if (done) after = target;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.MoveBy(after - before);
		else transform.localPosition = after;
		if (!done) return;
		enabled = false;
		if (onFinished != null) onFinished();
	}

	public static SpringPanel Begin (GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
