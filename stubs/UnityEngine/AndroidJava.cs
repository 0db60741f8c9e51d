// Stands in for Unity's engine: the Java bridge of Android builds (inert: calls do nothing and return
// the default value; an object asked for is a blank AndroidJavaObject of the same class). Static calls
// are kept in Calls, in order, for the host and the tests to read (e.g. the reminders AppInit schedules).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public static readonly List<(string className, string method, object[] args)> Calls = new List<(string, string, object[])>();

		readonly string _className;

		public AndroidJavaObject(string className, params object[] args) { _className = className; }
		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return Blank<T>(); }
		public void CallStatic(string methodName, params object[] args) { Calls.Add((_className, methodName, args)); }
		public T CallStatic<T>(string methodName, params object[] args) { Calls.Add((_className, methodName, args)); return Blank<T>(); }
		public T Get<T>(string fieldName) { return Blank<T>(); }
		public T GetStatic<T>(string fieldName) { return Blank<T>(); }
		public void Set<T>(string fieldName, T val) { }
		public void SetStatic<T>(string fieldName, T val) { }
		public void Dispose() { }

		T Blank<T>()
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(_className);
			if (typeof(T) == typeof(string)) return (T)(object)"";
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
