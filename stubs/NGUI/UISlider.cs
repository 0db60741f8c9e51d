// Stands in for the NGUI library: a slider keeping its value in 0..1 (in numberOfSteps steps when
// set). A change sends functionName with the value to eventReceiver and calls onValueChange.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnValueChange (float val);

	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public OnValueChange onValueChange;
	public int numberOfSteps = 0;

	[SerializeField] float rawValue = 1f;

	public float sliderValue
	{
		get { return numberOfSteps > 1 ? Mathf.Round(rawValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : rawValue; }
		set
		{
			float before = sliderValue;
			rawValue = Mathf.Clamp01(value);
			float after = sliderValue;
			if (before == after) return;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, after, SendMessageOptions.DontRequireReceiver);
			if (onValueChange != null) onValueChange(after);
		}
	}
}
