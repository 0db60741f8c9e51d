/*
 * While a UIRoot is present, each frame switches it to fixed-size scaling, with a height derived
 * from the screen's aspect ratio and a width clamped to minimumWidth..maximumWidth, and records
 * the matching width in manualWidth.
 */
using UnityEngine;

/// <summary>
/// NGUIのRootをカスタマイズ
/// </summary>
public class NGUIRootCustom : MonoBehaviour
{
	UIRoot _uiRoot;

	public int minimumWidth = 960;
	public int maximumWidth = 1136;
	public int manualWidth = 960;

	void Awake()
	{
		_uiRoot = GetComponent<UIRoot>();
	}

	void Update()
	{
		CalcUIScale();
	}

	public void CalcUIScale()
	{
		if (_uiRoot)
		{
			int screenHeight = Screen.height;
			int screenWidth = Screen.width;
			int clampedWidth = Mathf.Clamp(screenWidth, minimumWidth, maximumWidth);
			// Example: a 1920x1080 screen clamps the width to 1136 and gives a height of 639,
			// unless the root's minimumHeight is larger.
			_uiRoot.manualHeight = Mathf.Max(((int)(((float)screenHeight / (float)screenWidth) * clampedWidth)), _uiRoot.minimumHeight);

			manualWidth = (int)((float)Screen.width / (float)Screen.height * _uiRoot.manualHeight);
			_uiRoot.scalingStyle = UIRoot.Scaling.FixedSize;
		}
	}

}
