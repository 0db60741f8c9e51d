/*
 * An IMGUI test panel for FoxPlugin. One button sends a conversion and three send LTV events,
 * using cvId and adId from two text fields. The last two first add sample parameters and overwrite
 * adId, and the new adId then shows in the field. cvId must hold integer text, since int.Parse
 * throws FormatException otherwise.
 */
using UnityEngine;

using FoxSDK;
using FoxSDK.LtvContainer;

public class touchPanel : MonoBehaviour {

	private GUILayoutOption buttonWidth;
	private GUILayoutOption buttonHeight;
	private int spaceHeight;
	
	private string cvId = "207";
	private string adId = "ad43721890";

	// Use this for initialization
	void Start () {
		// The layout options are built once here and reused by every OnGUI call.
		buttonWidth = GUILayout.Width( 300 );
		buttonHeight= GUILayout.Height( 60 );
		spaceHeight = 10;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnGUI(){
		// All controls are laid out in a 410×450 area at (10, 10).
		GUILayout.BeginArea( new Rect(10, 10, 410, 450) );
		
		if( GUILayout.Button("sendConversion", buttonWidth, buttonHeight) ) {
			Debug.Log( "start sendConversion");
			FoxPlugin.sendConversion("http://www.yahoo.co.jp");
		}
		GUILayout.Space(spaceHeight);
		
		GUILayout.BeginHorizontal();
		cvId = GUILayout.TextField(cvId, GUILayout.Width( 200 ), GUILayout.Height( 30 ));
		adId = GUILayout.TextField(adId, GUILayout.Width( 200 ), GUILayout.Height( 30 ));
		GUILayout.EndHorizontal();
		GUILayout.Space(spaceHeight);
		
		if( GUILayout.Button("sendLtv", buttonWidth, buttonHeight) ) {
			Debug.Log( "start sendLtv");
			FoxPlugin.sendLtv(int.Parse(cvId), adId);
		}
		GUILayout.Space(spaceHeight);
	
		if( GUILayout.Button("sendLtv parm add", buttonWidth, buttonHeight) ) {
			Debug.Log( "start sendLtv parm add");
			FoxPlugin.addParameter("parmsample", "val4317289");
			
			adId = "436278194632718";
			FoxPlugin.sendLtv(int.Parse(cvId), adId);
		}
		GUILayout.Space(spaceHeight);
		// Shares the label of the button above, but logs a different text and adds two parameters.
		if( GUILayout.Button("sendLtv parm add", buttonWidth, buttonHeight) ) {
			Debug.Log( "start sendLtv parm add two");
			FoxPlugin.addParameter("parmsample2", "valtu9rqhtugiqr");
			FoxPlugin.addParameter("parmsample3", "val437151");
			
			adId = "5734829";
			FoxPlugin.sendLtv(int.Parse(cvId), adId);
		}
		GUILayout.EndArea();
	}
}
