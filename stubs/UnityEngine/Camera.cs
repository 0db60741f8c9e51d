// Stands in for Unity's engine: UnityEngine.Camera (nothing is drawn; a plain perspective projection
// over the Screen's size).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;

		// The first enabled camera tagged "MainCamera".
		public static Camera main { get { foreach (Camera c in allCameras) if (c.tag == "MainCamera") return c; return null; } }
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera))) if (((Camera)o).enabled) list.Add((Camera)o);
				return list.ToArray();
			}
		}

		// Screen pixels per world unit at a depth.
		float Scale(float depth) { return Screen.height / (2f * depth * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad)); }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float s = Scale(p.z);
			return new Vector3(Screen.width / 2f + p.x * s, Screen.height / 2f + p.y * s, p.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float s = Scale(1f);
			var local = new Vector3((position.x - Screen.width / 2f) / s, (position.y - Screen.height / 2f) / s, 1f);
			return new Ray(transform.position, transform.rotation * local);
		}
	}
}
