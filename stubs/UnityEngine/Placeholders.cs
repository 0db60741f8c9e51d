// Stands in for Unity's engine: the serialized references a scene or prefab would have filled.
// When a game script (a component type outside the stand-in assemblies UnityEngine, NGUI, Plugins) is
// added, each of its public or [SerializeField] fields still null gets:
// - GameObject or component type: an object below this one named after the field (case and a leading
//   "_" or "m_" ignored) carrying it; else (component types other than Transform) that component on this
//   object or a parent; else a new blank child named after the field, carrying a new component of that
//   type (placeholders within placeholders go two levels deep at most; abstract types stay null);
// - an array or List: an empty one; a string: "" (as Unity's serializer leaves them).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Placeholders
	{
		static int _depth;

		internal static bool IsStandIn(Type t)
		{
			string n = t.Assembly.GetName().Name;
			return n == "UnityEngine" || n == "NGUI" || n == "Plugins";
		}

		internal static void Fill(Component c)
		{
			if (_depth >= 3) return;
			_depth++;
			try
			{
				for (Type t = c.GetType(); t != null && !IsStandIn(t); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!Cloner.IsSerialized(f) || f.GetValue(c) != null) continue;
						Type ft = f.FieldType;
						if (ft == typeof(string)) f.SetValue(c, "");
						else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
						else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
						else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) f.SetValue(c, Find(c, f.Name, ft));
					}
			}
			finally { _depth--; }
		}

		static string Key(string name)
		{
			name = name.ToLowerInvariant();
			return name.StartsWith("m_") ? name.Substring(2) : name.TrimStart('_');
		}

		static Transform Named(Transform t, string key)
		{
			foreach (Transform child in t._children)
			{
				if (Key(child.gameObject.name) == key) return child;
				Transform found = Named(child, key);
				if (found != null) return found;
			}
			return null;
		}

		static object Find(Component c, string field, Type type)
		{
			Transform named = Named(c.transform, Key(field));
			if (named != null)
			{
				if (type == typeof(GameObject)) return named.gameObject;
				Component nc = named.GetComponent(type);
				if (nc != null) return nc;
			}
			if (type != typeof(GameObject) && type != typeof(Transform))
				for (Transform t = c.transform; t != null; t = t.parent)
				{
					Component pc = t.GetComponent(type);
					if (pc != null) return pc;
				}
			if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour) || _depth >= 3) return null;
			var child = new GameObject(field);
			child.transform.SetParent(c.transform, false);
			return type == typeof(GameObject) ? (object)child : child.AddComponent(type);
		}
	}
}
