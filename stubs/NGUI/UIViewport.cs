// Stands in for the NGUI library: a camera viewport following the interface; it keeps its camera.
using UnityEngine;

public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
}
