// Stands in for the NGUI library: tweens the alpha of the object's widget (else its first child widget).
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIWidget mWidget;

	public float alpha
	{
		get { return Widget() != null ? mWidget.alpha : 0f; }
		set { if (Widget() != null) mWidget.alpha = value; }
	}

	UIWidget Widget ()
	{
		if (mWidget == null) mWidget = GetComponent<UIWidget>();
		if (mWidget == null) mWidget = GetComponentInChildren<UIWidget>();
		return mWidget;
	}

	protected override void OnUpdate (float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }

	public static TweenAlpha Begin (GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		return comp;
	}
}
