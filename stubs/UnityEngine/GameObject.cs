// Stands in for Unity's engine: UnityEngine.GameObject (components, activity, find, messages).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _persistent;
		internal bool _asset;
		Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			base.name = name;
			PlayerLoop.Objects.Add(this);
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			foreach (Type t in components) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return _transform; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool isStatic { get; set; }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (_asset || _destroyed || !_activeSelf) return false;
				Transform p = _transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool before = activeInHierarchy;
			_activeSelf = value;
			if (before != activeInHierarchy) PlayerLoop.ActivityChanged(this, !before);
		}

		public Component AddComponent(Type type) { return PlayerLoop.AddComponent(this, type, true); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components) if (type.IsInstanceOfType(c) && !c._destroyed) return c;
			return null;
		}
		public T GetComponent<T>() where T : Component { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(string type)
		{
			foreach (Component c in _components) if (c.GetType().Name == type && !c._destroyed) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { return _components.FindAll(c => type.IsInstanceOfType(c) && !c._destroyed).ToArray(); }
		public T[] GetComponents<T>() where T : Component { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c); }

		public Component GetComponentInChildren(Type type)
		{
			if (!activeInHierarchy) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform t in _transform._children.ToArray())
			{
				c = t.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() where T : Component { return GetComponentInChildren(typeof(T)) as T; }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			Collect(type, includeInactive, list);
			return list.ToArray();
		}
		void Collect(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents(type));
			foreach (Transform t in _transform._children.ToArray()) t.gameObject.Collect(type, includeInactive, list);
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c); }

		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		// Messages: every MonoBehaviour of the object with a method of that name (any access) and 0 or 1 parameter.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		bool Broadcast(string methodName, object value)
		{
			bool any = Messages.Send(this, methodName, value);
			foreach (Transform t in _transform._children.ToArray()) any |= t.gameObject.Broadcast(methodName, value);
			return any;
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool any = false;
			for (Transform t = _transform; t != null; t = t.parent) any |= Messages.Send(t.gameObject, methodName, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }

		/// <summary>
		/// Does nothing here; Unity poses the object as the clip stands at that time.
		/// </summary>
		public void SampleAnimation(AnimationClip clip, float time) { }

		// Find: an active object by name, or by path "A/B/C" from a root ("/A/B" likewise).
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in PlayerLoop.Objects.ToArray())
				{
					if (go.transform.parent != null || go.name != parts[0] || !go.activeInHierarchy) continue;
					Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in PlayerLoop.Objects.ToArray())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return PlayerLoop.Objects.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	// Message delivery by reflection, as Unity's SendMessage finds methods by name.
	static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> _cache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo[] Find(Type type, string name)
		{
			lock (_cache)
			{
				if (_cache.TryGetValue((type, name), out MethodInfo[] found)) return found;
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) list.Add(m);
				return _cache[(type, name)] = list.ToArray();
			}
		}

		internal static MethodInfo Pick(Type type, string name, object value)
		{
			MethodInfo zero = null, one = null;
			foreach (MethodInfo m in Find(type, name))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 0) { zero = zero ?? m; continue; }
				Type pt = ps[0].ParameterType;
				if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value)) one = one ?? m;
			}
			return value == null ? zero ?? one : one ?? zero;
		}

		// Calls the method on every MonoBehaviour of an active object; exceptions are logged as Unity does.
		internal static bool Send(GameObject go, string name, object value)
		{
			if (go == null || !go.activeInHierarchy) return false;
			bool any = false;
			foreach (Component c in go._components.ToArray())
			{
				if (!(c is MonoBehaviour) || c._destroyed) continue;
				MethodInfo m = Pick(c.GetType(), name, value);
				if (m == null) continue;
				any = true;
				Call(c, m, value);
			}
			return any;
		}

		internal static object Call(object target, MethodInfo m, object value)
		{
			try { return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}
	}
}
