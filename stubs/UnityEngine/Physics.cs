// Stands in for Unity's engine: colliders, rigid bodies, layers and ray casts (nothing is hit).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = default(RaycastHit); return false; }
	}

	// Unity's built-in layers; a project layer gets the next free number from 8 on first use.
	public struct LayerMask
	{
		static readonly List<string> _names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		public static int NameToLayer(string layerName)
		{
			int i = _names.IndexOf(layerName);
			if (i >= 0 || string.IsNullOrEmpty(layerName)) return i;
			if (_names.Count >= 32) return -1;
			_names.Add(layerName);
			return _names.Count - 1;
		}
	}
}
