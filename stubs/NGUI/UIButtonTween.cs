// Stands in for the NGUI library: plays the tweens of its group on the target when its trigger happens.
using AnimationOrTween;
using UnityEngine;

public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public Trigger trigger = Trigger.OnClick;
	public Direction playDirection = Direction.Forward;
	public bool resetOnPlay = false;
	public EnableCondition ifDisabledOnPlay = EnableCondition.DoNothing;
	public DisableCondition disableWhenFinished = DisableCondition.DoNotDisable;
	public bool includeChildren = false;

	/// <summary>
	/// Only click and press triggers fire here; NGUI's version also plays on hover, select and
	/// double-click.
	/// </summary>
	void OnClick () { if (enabled && trigger == Trigger.OnClick) Play(true); }

	void OnPress (bool isPressed)
	{
		if (enabled && (trigger == Trigger.OnPress || (trigger == Trigger.OnPressTrue && isPressed) || (trigger == Trigger.OnPressFalse && !isPressed)))
			Play(isPressed);
	}

	/// <summary>Forward plays the tweens in playDirection, otherwise against it; Toggle toggles them.</summary>
	public void Play (bool forward)
	{
		GameObject go = tweenTarget == null ? gameObject : tweenTarget;
		if (!go.activeInHierarchy)
		{
			if (ifDisabledOnPlay != EnableCondition.EnableThenPlay) return;
			go.SetActive(true);
		}
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		foreach (UITweener tw in tweens)
		{
			if (tw.tweenGroup != tweenGroup) continue;
			if (playDirection == Direction.Toggle) tw.Toggle();
			else
			{
				tw.Play((playDirection == Direction.Forward) == forward);
				if (resetOnPlay) tw.Reset();
			}
			if (disableWhenFinished != DisableCondition.DoNotDisable) tw.onFinished = OnFinished;
		}
	}

	void OnFinished (UITweener tw)
	{
		if ((int)tw.direction == (int)disableWhenFinished) tw.gameObject.SetActive(false);
	}
}
