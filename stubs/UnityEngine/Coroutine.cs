// Stands in for Unity's engine: the things a coroutine yields (Coroutine, WaitForSeconds, WaitForEndOfFrame, AsyncOperation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Routine;
		internal string MethodName;
		internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
		internal object Wait;
		internal int YieldFrame;
		internal float ResumeAt;
		internal bool Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// Done after the frame it was made in (a level load or similar background job).
	public class AsyncOperation : YieldInstruction
	{
		internal int DoneFrame = Time.frameCount + 1;
		public bool isDone { get { return Time.frameCount >= DoneFrame; } }
		public float progress { get { return isDone ? 1f : 0f; } }
	}
}
