// Stands in for Unity's engine: UnityEngine.ScriptableObject (a data object; CreateInstance runs its
// Awake and OnEnable as Unity does).
using System;
using System.Reflection;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			foreach (string message in new[] { "Awake", "OnEnable" })
			{
				MethodInfo m = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (m != null) Messages.Call(so, m, null);
			}
			return so;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
