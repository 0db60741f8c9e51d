// Stands in for Unity's engine: Object.Instantiate's copy. A GameObject is copied with its children and
// components; fields are copied as Unity serializes them (a game script's public and [SerializeField]
// fields of serializable types; every field of a stand-in component), references into the copied
// hierarchy are pointed at the copies, and the copy wakes (Awake, OnEnable) once whole.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original)
		{
			if (original is Component comp)
			{
				var g = (GameObject)Clone(comp.gameObject);
				return g.GetComponents(comp.GetType())[Array.IndexOf(comp.gameObject.GetComponents(comp.GetType()), comp)];
			}
			if (!(original is GameObject go)) return original.Copy();

			var map = new Dictionary<Object, Object>();
			GameObject root = Build(go, null, map);
			root.name = go.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			root._asset = false;
			if (root.activeInHierarchy) PlayerLoop.ActivityChanged(root, true);
			return root;
		}

		static GameObject Build(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name);
			if (parent == null) dst._asset = true;	// asleep until the whole copy is made
			else dst.transform.SetParent(parent, false);
			dst.tag = src.tag; dst.layer = src.layer; dst.isStatic = src.isStatic;
			dst._activeSelf = src._activeSelf;
			Transform st = src.transform, dt = dst.transform;
			dt.localPosition = st.localPosition; dt.localRotation = st.localRotation; dt.localScale = st.localScale;
			map[src] = dst;
			map[st] = dt;
			foreach (Component c in src._components)
			{
				if (c is Transform || c._destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._gameObject = dst;
				dst._components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in st._children) Build(child.gameObject, dt, map);
			return dst;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour b) ((Behaviour)dst)._enabled = b._enabled;
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
			{
				bool standIn = Placeholders.IsStandIn(t);
				foreach (FieldInfo f in t.GetFields(Fields))
					if (standIn ? !f.IsInitOnly : IsSerialized(f))
						f.SetValue(dst, CopyValue(f.GetValue(src), map));
			}
		}

		// A field Unity would serialize: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializable(f.FieldType);
		}

		static bool IsSerializable(Type t)
		{
			// Nested arrays and lists pass these two checks here, but Unity does not serialize
			// nested collections.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType && !t.IsAbstract;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			// A null stays null here, whereas Unity gives a null serializable class field a new
			// instance.
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
			if (v is Array a)
			{
				var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
				return arr;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(v.GetType());
				foreach (object item in list) l.Add(CopyValue(item, map));
				return l;
			}
			Type vt = v.GetType();
			// A [Serializable] struct comes back unchanged, so Object references inside it still
			// point into the original, where Unity remaps them to the copies.
			if (vt.IsValueType || vt.IsGenericType || vt.Assembly == typeof(object).Assembly || !vt.IsDefined(typeof(SerializableAttribute), false) || v is Delegate) return v;
			// Copies keep the value's runtime type; Unity's serializer would store a derived class
			// held in a base-typed field as the declared type.
			object obj = Activator.CreateInstance(v.GetType(), true);
			for (Type t = v.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (IsSerialized(f)) f.SetValue(obj, CopyValue(f.GetValue(v), map));
			return obj;
		}
	}
}
