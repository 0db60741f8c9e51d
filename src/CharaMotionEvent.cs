using UnityEngine;

/// <summary>
/// Receives the animation events of a character body; the bone type tells which clip set the
/// body plays.
/// </summary>
public class CharaMotionEvent : MonoBehaviour
{
	private CharaBehavior _behavior;
	private string _boneType;

	public void Initialize( CharaBehavior behavior, string boneType )
	{
		_behavior = behavior;
		_boneType = boneType;
	}
}
