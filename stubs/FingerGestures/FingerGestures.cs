// Stands in for the FingerGestures input library: the static finger events the game subscribes
// to, raised by the stand-in input (Down, Tap, Drag: called by the host or tests), and Instance,
// set while a FingerGestures component is in the scene.
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public delegate void FingerEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerDragEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 other);

	public static FingerGestures Instance { get; private set; }

	public static event FingerEventHandler OnFingerDown;
	public static event FingerEventHandler OnFingerTap;
	/// <summary>other: where the drag started.</summary>
	public static event FingerDragEventHandler OnFingerDragBegin;
	/// <summary>other: the move since the last drag event.</summary>
	public static event FingerDragEventHandler OnFingerDragMove;

	void Awake() { Instance = this; }

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>A finger touches the screen at pos.</summary>
	public static void Down(Vector2 pos)
	{
		if (OnFingerDown != null)
			OnFingerDown(0, pos);
	}

	/// <summary>A finger touches and lifts at pos: OnFingerDown, then OnFingerTap.</summary>
	public static void Tap(Vector2 pos)
	{
		Down(pos);
		if (OnFingerTap != null)
			OnFingerTap(0, pos);
	}

	/// <summary>A finger goes down at from and drags to to: OnFingerDown, OnFingerDragBegin, one OnFingerDragMove.</summary>
	public static void Drag(Vector2 from, Vector2 to)
	{
		Down(from);
		if (OnFingerDragBegin != null)
			OnFingerDragBegin(0, from, from);
		if (OnFingerDragMove != null)
			OnFingerDragMove(0, to, to - from);
	}
}
