using UnityEngine;

using FoxSDK;
using FoxSDK.Analytics2;

/// <summary>
/// Only button sizes are set up here; this panel draws no GUI.
/// </summary>
public class touchPanelAnalytics : MonoBehaviour {

	private GUILayoutOption buttonWidth;
	private GUILayoutOption buttonHeight;

	// Use this for initialization
	void Start () {
		buttonWidth = GUILayout.Width( 300 );
		buttonHeight= GUILayout.Height( 60 );
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
