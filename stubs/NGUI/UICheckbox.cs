// Stands in for the NGUI library: a checkbox (a radio button when radioButtonRoot is set). A click
// flips it; a change shows or hides checkSprite, calls onStateChange and sends functionName with
// the state to eventReceiver (itself when unset). Set before Start, it only sets the start state.
using UnityEngine;

public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange (bool state);

	public UISprite checkSprite;
	public bool startsChecked = true;
	public Transform radioButtonRoot;
	public bool optionCanBeNone = false;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public OnStateChange onStateChange;

	bool mChecked = true;
	bool mStarted = false;

	public bool isChecked
	{
		get { return mStarted ? mChecked : startsChecked; }
		set { if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); }
	}

	void Start ()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = startsChecked;
		mStarted = true;
		if (checkSprite != null) checkSprite.alpha = mChecked ? 1f : 0f;
	}

	void OnClick () { if (enabled) isChecked = !isChecked; }

	void Set (bool state)
	{
		if (!mStarted)
		{
			startsChecked = state;
			return;
		}
		if (mChecked == state) return;
		if (state && radioButtonRoot != null)
		{
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
		}
		mChecked = state;
		if (checkSprite != null) checkSprite.alpha = state ? 1f : 0f;
		if (onStateChange != null) onStateChange(state);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
	}
}
