// Stands in for the NGUI library: springs the local position to target, closing part of the gap
// each frame; on arrival it disables itself, calls onFinished and sends callWhenFinished to
// eventReceiver.
using UnityEngine;

public class SpringPosition : MonoBehaviour
{
	public delegate void OnFinished ();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	void Update ()
	{
		Vector3 pos = Vector3.Lerp(transform.localPosition, target, 1f - Mathf.Exp(-strength * Time.deltaTime));
		if ((target - pos).magnitude >= 0.01f)
		{
			transform.localPosition = pos;
			return;
		}
		transform.localPosition = target;
		enabled = false;
		if (onFinished != null) onFinished();
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	public static SpringPosition Begin (GameObject go, Vector3 pos, float strength)
	{
		SpringPosition sp = go.GetComponent<SpringPosition>();
		if (sp == null) sp = go.AddComponent<SpringPosition>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
