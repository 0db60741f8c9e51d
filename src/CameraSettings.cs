/*
 * Places and aims the attached camera once at startup from a static mode number, then shifts it on
 * x and z by half the ground's extent, taken from GroundManager's box and ground sizes.
 */
using UnityEngine;

public class CameraSettings : MonoBehaviour
{
	public static int cameraMode;
	// Use this for initialization
	void Awake ()
	{
		//デフォルトカメラの設定
		cameraMode = 3;
		// Awake sets the mode to 3 before applying it, so the narrow eight-degree preset is the
		// one used at startup.
		ChangeCameraMode();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	void ChangeCameraMode(){
		// カメラモードに応じってカメラの設定を行う
		Camera c = this.GetComponent<Camera>();
		// A mode outside 0 to 3 matches no case and keeps the camera's current angle and position,
		// but the ground offset is still added.
		switch(cameraMode){
		case 0:
			// 俯瞰視点（結構遠い）
			c.fieldOfView = 10f;
			c.transform.position = new Vector3(0, 24f, -29.5f);
			c.transform.eulerAngles = new Vector3(40, 0, 0);
			break;
		case 1:
			// 視点から見た景色（高い位置から地面を臨む現実に近い景色）
			c.fieldOfView = 30f;
			c.transform.position = new Vector3(0, 11f, -7.5f);
			c.transform.eulerAngles = new Vector3(60, 0, 0);
			break;
		case 2:
			// 少し右から見た、景色
			c.fieldOfView = 30f;
			c.transform.position = new Vector3(4f, 9.5f, -10);
			c.transform.eulerAngles = new Vector3(45f, -21f, 0);
			break;
		case 3:
			// 修羅場（8度程度の画角のtele視）
			c.fieldOfView = 8f;
			c.transform.position = new Vector3(0, 34.4f, -29.5f);
			c.transform.eulerAngles = new Vector3(50f, 0, 0);
			break;
		}
		
		//オフセットの設定
		camera.transform.position += new Vector3(GroundManager.boxWidth * GroundManager.groundWidth/2f, 0, GroundManager.boxDepth * GroundManager.groundDepth/2f);
	}
}
