// Stands in for Unity's engine: UnityEngine.MonoBehaviour (script callbacks, coroutines, Invoke).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started, _onEnableCalled;

		public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = Messages.Pick(GetType(), methodName, value);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return PlayerLoop.StartCoroutine(this, routine, methodName);
		}
		public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutines(this, c => c.MethodName == methodName); }
		public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutines(this, c => c.Routine == routine); }
		public void StopCoroutine(Coroutine routine) { PlayerLoop.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { PlayerLoop.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { PlayerLoop.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { PlayerLoop.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { PlayerLoop.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return PlayerLoop.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return PlayerLoop.IsInvoking(this, methodName); }
	}
}
