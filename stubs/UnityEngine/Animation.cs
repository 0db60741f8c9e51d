// Stands in for Unity's engine: legacy Animation, AnimationState, AnimationClip and Animator (nothing moves).
// Clips are made blank on demand for any state name. A playing state's time advances with Time; a
// clip of known length (clip.length > 0, not looping) stops at its end; a blank clip (length 0) is done
// at once for isPlaying, while its state's time still counts on until Stop, so code waiting for either
// goes on.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
	public enum AnimationCullingType { AlwaysAnimate, BasedOnRenderers, BasedOnClipBounds, BasedOnUserBounds }

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public class AnimationState
	{
		internal bool _playing;
		public string name { get; set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public bool enabled { get { return _playing; } set { _playing = value; } }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip.length; } }
		internal bool Looping { get { WrapMode w = wrapMode != WrapMode.Default ? wrapMode : clip.wrapMode; return w == WrapMode.Loop || w == WrapMode.PingPong; } }
	}

	public class Animation : Behaviour, IEnumerable
	{
		internal static readonly List<Animation> _running = new List<Animation>();
		readonly List<AnimationState> _states = new List<AnimationState>();
		AnimationClip _clip;

		public AnimationClip clip { get { return _clip ?? (_clip = State("").clip); } set { _clip = value; } }
		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }

		public AnimationState this[string name] { get { return State(name); } }
		public IEnumerator GetEnumerator() { return _states.ToArray().GetEnumerator(); }
		public AnimationClip GetClip(string name) { return State(name).clip; }
		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = _states.Find(x => x.name == newName);
			if (s == null) _states.Add(s = new AnimationState { name = newName });
			s.clip = clip;
		}

		AnimationState State(string name)
		{
			AnimationState s = _states.Find(x => x.name == name);
			if (s == null && _clip != null && _clip.name == name) { AddClip(_clip, name); s = _states[_states.Count - 1]; }
			if (s == null) { AddClip(new AnimationClip { name = name }, name); s = _states[_states.Count - 1]; }
			return s;
		}

		public bool isPlaying { get { return _states.Exists(Playing); } }
		public bool IsPlaying(string name) { AnimationState s = _states.Find(x => x.name == name); return s != null && Playing(s); }
		static bool Playing(AnimationState s) { return s._playing && (s.Looping || s.time < s.length); }

		public bool Play() { return Play(clip.name); }
		public bool Play(string animation)
		{
			AnimationState s = State(animation);
			foreach (AnimationState o in _states) if (o != s) { o._playing = false; o.time = 0f; }
			if (!Playing(s)) s.time = 0f;
			s._playing = true;
			if (!_running.Contains(this)) _running.Add(this);
			return true;
		}
		public void CrossFade(string animation) { Play(animation); }
		public void Stop() { foreach (AnimationState s in _states) { s._playing = false; s.time = 0f; } }
		public void Stop(string name) { AnimationState s = _states.Find(x => x.name == name); if (s != null) { s._playing = false; s.time = 0f; } }
		public void Sample() { }

		// Called by the player loop once a frame.
		internal static void Advance(float dt)
		{
			foreach (Animation a in _running.ToArray())
			{
				if (a._destroyed) { _running.Remove(a); continue; }
				if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
				foreach (AnimationState s in a._states)
				{
					if (!s._playing) continue;
					s.time += dt * s.speed;
					if (!s.Looping && s.length > 0 && s.time >= s.length) { s.time = s.length; s._playing = false; }
				}
			}
		}
	}

	public class Animator : Behaviour { }
}
