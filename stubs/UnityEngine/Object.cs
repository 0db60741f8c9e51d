// Stands in for Unity's engine: UnityEngine.Object, the base of every engine object
// (name, destroy, instantiate, "== null" once destroyed).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		int _id = ++_nextId;
		string _name = "";
		internal bool _destroyed;
		internal bool _destroyQueued;

		public virtual string name { get { return _name; } set { _name = value; } }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object ob ? this == ob : o == null && _destroyed; }
		public override int GetHashCode() { return _id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		// Destroyed at the end of the frame (or after t seconds), as Unity does.
		public static void Destroy(Object obj, float t = 0f) { if (!IsNull(obj)) PlayerLoop.QueueDestroy(obj, t); }
		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, while Unity refuses to destroy an asset
		/// unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false) { if (!IsNull(obj)) PlayerLoop.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root of the object's hierarchy even when given a child, so the whole tree
			// survives a level load; Unity applies this only to root objects.
			for (Transform t = go?.transform; t != null; t = t.parent) if (t.parent == null) t.gameObject._persistent = true;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Cloner.Clone(original);
			Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return copy;
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject go in PlayerLoop.Objects.ToArray())
			{
				if (go._destroyed || !go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) list.Add(go);
				foreach (Component c in go._components)
					if (type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

		internal Object Copy() { var o = (Object)MemberwiseClone(); o._id = ++_nextId; o._destroyed = o._destroyQueued = false; return o; }
	}
}
