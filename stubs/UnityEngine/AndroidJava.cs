// Stands in for Unity's engine: the Java bridge of Android builds (inert: calls do nothing and return
// the default value; an object asked for is a blank AndroidJavaObject).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Blank<T>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return Blank<T>(); }
		public T Get<T>(string fieldName) { return Blank<T>(); }
		public T GetStatic<T>(string fieldName) { return Blank<T>(); }
		public void Set<T>(string fieldName, T val) { }
		public void SetStatic<T>(string fieldName, T val) { }
		public void Dispose() { }

		static T Blank<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("");
			if (typeof(T) == typeof(string)) return (T)(object)"";
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
