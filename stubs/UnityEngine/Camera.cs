// Stands in for Unity's engine: UnityEngine.Camera (nothing is drawn; the projection math is a plain
// perspective, or orthographic, over the Screen's size).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

		// The first enabled camera tagged "MainCamera".
		public static Camera main { get { foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c; return null; } }
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera))) if (((Camera)o).enabled) list.Add((Camera)o);
				return list.ToArray();
			}
		}

		float Scale(float depth) { return orthographic ? Screen.height / (2f * orthographicSize) : Screen.height / (2f * depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad)); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = transform.InverseTransformDirection(position - transform.position);
			float s = Scale(p.z);
			return new Vector3(Screen.width / 2f + p.x * s, Screen.height / 2f + p.y * s, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float s = Scale(position.z);
			var local = new Vector3((position.x - Screen.width / 2f) / s, (position.y - Screen.height / 2f) / s, position.z);
			return transform.position + transform.TransformDirection(local);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			if (orthographic) return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
			Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, 1f));
			return new Ray(transform.position, far - transform.position);
		}
	}
}
