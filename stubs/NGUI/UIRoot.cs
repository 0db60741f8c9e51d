// Stands in for the NGUI library: the interface root keeping its scaling settings.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling { PixelPerfect, FixedSize, FixedSizeOnMobiles }

	public Scaling scalingStyle = Scaling.FixedSize;
	public int manualHeight = 720;
	public int minimumHeight = 320;
}
