// Stands in for Unity's engine: the player loop (object registry, component life cycle, coroutines,
// Invoke, end-of-frame destruction, level loads). Engine.Step drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	static class PlayerLoop
	{
		internal static readonly List<GameObject> Objects = new List<GameObject>();
		internal static readonly List<WWW> Requests = new List<WWW>();
		internal static readonly List<string> PendingAdditive = new List<string>();
		internal static string PendingLevel;

		class Invocation { public MonoBehaviour Owner; public string Method; public double Due; public float Repeat; }
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<Invocation> _invokes = new List<Invocation>();
		static readonly List<KeyValuePair<Object, double>> _destroyQueue = new List<KeyValuePair<Object, double>>();
		static double _time;

		// ---- callbacks ----
		static object Call(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = Messages.Pick(mb.GetType(), name, arg);
			return m == null ? null : Messages.Call(mb, m, arg);
		}

		static void Activate(MonoBehaviour mb)
		{
			if (!mb._awoken) { mb._awoken = true; Call(mb, "Awake"); }
			if (mb._enabled && !mb._onEnableCalled && !mb._destroyed && mb._gameObject.activeInHierarchy) { mb._onEnableCalled = true; Call(mb, "OnEnable"); }
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (!mb._onEnableCalled) return;
			mb._onEnableCalled = false;
			Call(mb, "OnDisable");
		}

		static void Subtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.transform._children.ToArray()) Subtree(t.gameObject, list);
		}

		internal static void ActivityChanged(GameObject go, bool nowActive)
		{
			var list = new List<GameObject>();
			Subtree(go, list);
			foreach (GameObject g in list)
				foreach (Component c in g._components.ToArray())
				{
					if (!(c is MonoBehaviour mb) || mb._destroyed) continue;
					if (nowActive) { if (g.activeInHierarchy) Activate(mb); }
					else { Deactivate(mb); StopCoroutines(mb, co => true); }
				}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || mb._destroyed || !mb._gameObject.activeInHierarchy) return;
			if (mb._enabled) Activate(mb); else Deactivate(mb);
		}

		internal static Component AddComponent(GameObject go, Type type, bool placeholders)
		{
			if (type == typeof(Transform)) return go.transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (need != null && go.GetComponent(need) == null) AddComponent(go, need, placeholders);
			var c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = go;
			go._components.Add(c);
			if (placeholders && !Placeholders.IsStandIn(type)) Placeholders.Fill(c);
			if (c is MonoBehaviour mb && go.activeInHierarchy) Activate(mb);
			return c;
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object obj, double delay)
		{
			if (obj._destroyQueued && delay <= 0) return;
			obj._destroyQueued = true;
			_destroyQueue.Add(new KeyValuePair<Object, double>(obj, _time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed) return;
			if (obj is GameObject go)
			{
				var list = new List<GameObject>();
				Subtree(go, list);
				foreach (GameObject g in list)
					foreach (Component c in g._components.ToArray())
						if (c is MonoBehaviour mb) { Deactivate(mb); StopCoroutines(mb, co => true); }
				foreach (GameObject g in list)
					foreach (Component c in g._components.ToArray())
						if (c is MonoBehaviour mb && mb._awoken && !mb._destroyed) Call(mb, "OnDestroy");
				if (go.transform.parent != null) go.transform.parent._children.Remove(go.transform);
				foreach (GameObject g in list)
				{
					foreach (Component c in g._components) Forget(c);
					g._destroyed = true;
					Objects.Remove(g);
				}
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Deactivate(mb);
					if (mb._awoken) Call(mb, "OnDestroy");
				}
				c._gameObject._components.Remove(c);
				Forget(c);
			}
			else obj._destroyed = true;
		}

		static void Forget(Component c)
		{
			c._destroyed = true;
			if (!(c is MonoBehaviour mb)) return;
			StopCoroutines(mb, co => true);
			_invokes.RemoveAll(i => i.Owner == mb);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (!owner._gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { Owner = owner, Routine = routine, MethodName = methodName };
			co.Stack.Push(routine);
			_coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.Done)
			{
				IEnumerator top = co.Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.Done = true; break; }
				if (!more)
				{
					co.Stack.Pop();
					if (co.Stack.Count == 0) co.Done = true;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { co.Stack.Push(nested); continue; }
				co.Wait = y;
				co.YieldFrame = Time.frameCount;
				if (y is WaitForSeconds w) co.ResumeAt = (float)(_time + w.Seconds);
				return;
			}
			_coroutines.Remove(co);
		}

		static bool Ready(Coroutine co)
		{
			object w = co.Wait;
			if (w is WaitForEndOfFrame) return false;
			if (w is WaitForSeconds) return _time >= co.ResumeAt - 1e-6;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation op) return op.isDone;
			if (w is Coroutine other) return other.Done;
			return co.YieldFrame < Time.frameCount;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in _coroutines.ToArray())
				if (co.Owner == owner && which(co)) { co.Done = true; _coroutines.Remove(co); }
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			_invokes.Add(new Invocation { Owner = owner, Method = method, Due = _time + time, Repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method) { _invokes.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method)); }
		internal static bool IsInvoking(MonoBehaviour owner, string method) { return _invokes.Exists(i => i.Owner == owner && (method == null || i.Method == method)); }

		// ---- the frame ----
		internal static void Step()
		{
			Task[] pending;
			lock (Requests) pending = Requests.ConvertAll(r => r._task).ToArray();
			// Blocks the calling thread for up to Time.Step seconds while a web request is
			// pending, so results can land between frames; Unity's loop never waits on requests.
			if (pending.Length > 0) Task.WaitAny(pending, TimeSpan.FromSeconds(Time.Step));

			Input._down.Clear();
			Input._down.UnionWith(Input._next);
			Input._next.Clear();
			Time.frameCount++;
			_time += Time.deltaTime;
			Time.time = (float)_time;
			// Real time advances by the fixed Time.Step each frame here, unlike Unity, where
			// realtimeSinceStartup follows the wall clock.
			Time.realtimeSinceStartup += Time.Step;

			var scripts = new List<MonoBehaviour>();
			foreach (GameObject go in Objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go._components) if (c is MonoBehaviour mb) scripts.Add(mb);

			foreach (MonoBehaviour mb in scripts)
				if (!mb._started && mb.isActiveAndEnabled && !mb._destroyed)
				{
					mb._started = true;
					if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine, "Start");
				}
			foreach (MonoBehaviour mb in scripts)
				if (mb._started && mb.isActiveAndEnabled && !mb._destroyed) Call(mb, "Update");

			foreach (Invocation inv in _invokes.ToArray())
			{
				if (_time < inv.Due - 1e-6 || !_invokes.Contains(inv)) continue;
				if (inv.Repeat >= 0) inv.Due += Math.Max(inv.Repeat, Time.Step); else _invokes.Remove(inv);
				if (inv.Owner._destroyed) { _invokes.Remove(inv); continue; }
				Call(inv.Owner, inv.Method);
			}

			foreach (Coroutine co in _coroutines.ToArray())
				if (!co.Done && Ready(co)) Advance(co);

			Animation.Advance(Time.deltaTime);
			foreach (MonoBehaviour mb in scripts)
				if (mb._started && mb.isActiveAndEnabled && !mb._destroyed) Call(mb, "LateUpdate");
			GUI.BeginPass();
			foreach (MonoBehaviour mb in scripts)
				if (mb._started && mb.isActiveAndEnabled && !mb._destroyed) Call(mb, "OnGUI");
			GUI.EndPass();

			foreach (Coroutine co in _coroutines.ToArray())
				if (!co.Done && co.Wait is WaitForEndOfFrame) Advance(co);

			foreach (KeyValuePair<Object, double> d in _destroyQueue.ToArray())
				if (_time >= d.Value - 1e-6) { _destroyQueue.Remove(d); if (!d.Key._destroyed) DestroyNow(d.Key); }

			if (PendingLevel != null)
			{
				string level = PendingLevel;
				PendingLevel = null;
				foreach (GameObject go in Objects.ToArray())
					if (!go._destroyed && go.transform.parent == null && !go._persistent && !go._asset) DestroyNow(go);
				Application.loadedLevelName = level;
				// A level load only calls Engine.OnLoadLevel with the name and reads no scene
				// data, unlike Unity, so that handler has to build the level's objects itself.
				LoadLevel(level);
			}
			foreach (string level in PendingAdditive.ToArray()) { PendingAdditive.Remove(level); LoadLevel(level); }
			// Clearing here leaves no key down between Steps, so each key taken from _next counts
			// as down for one frame only, whereas Unity's GetKey stays true while a key is held.
			Input._down.Clear();
		}

		static void LoadLevel(string level)
		{
			try { Engine.OnLoadLevel?.Invoke(level); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Broadcast(string message, object arg)
		{
			foreach (GameObject go in Objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go._components.ToArray())
						if (c is MonoBehaviour mb && !mb._destroyed) Call(mb, message, arg);
		}

		internal static void Reset()
		{
			// Again for what an OnDisable or OnDestroy made meanwhile (a singleton asked for again).
			for (int pass = 0; pass < 3 && Objects.Count > 0; pass++)
				foreach (GameObject go in Objects.ToArray())
					if (!go._destroyed && go.transform.parent == null) DestroyNow(go);
			Objects.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			_destroyQueue.Clear();
			Animation._running.Clear();
			lock (Requests) Requests.Clear();
			PendingLevel = null;
			PendingAdditive.Clear();
			_time = 0;
			Time.time = Time.realtimeSinceStartup = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Input._down.Clear();
			Input._next.Clear();
			GUI._drawn.Clear();
			Application._logCallback = null;
			Application.loadedLevelName = "";
			Engine.OnLoadLevel = null;
			Resources.Clear();
			PlayerPrefs.Forget();
		}
	}
}
