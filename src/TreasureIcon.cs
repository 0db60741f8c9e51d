/*
 * Flies a treasure icon in a straight line from its current spot to a target over MOVE_TIME
 * seconds, after an optional delay; IsMove stays true until the icon lands.
 */
using UnityEngine;

/// <summary>
/// The treasure token that flies from a dropped box to its slot on the battle GUI.
/// </summary>
public class TreasureIcon : MonoBehaviour
{
	private const float MOVE_TIME = 0.5f;

	public UISprite _icon;

	private Vector3 _from;
	private Vector3 _to;
	private float _wait;
	private float _counter;
	private bool _moving;

	public void SetIcon( Vector3 pos, TreasureType type, bool isRaid )
	{
		transform.localPosition = pos;
		_icon.spriteName = "btl_gui_treasure_" + type.ToString();
	}

	public void MoveTo( Vector3 pos )
	{
		_from = transform.localPosition;
		_to = pos;
		_counter = 0f;
		_moving = true;
	}

	public void SetWaitTime( float time )
	{
		_wait = time;
	}

	public bool IsMove()
	{
		return _moving;
	}

	void Update()
	{
		if( !_moving )
			return;
		// The delay only counts down during a move, and the frame that uses up the delay does not
		// move the icon.
		if( _wait > 0f )
		{
			_wait -= Time.deltaTime;
			return;
		}
		_counter += Time.deltaTime;
		// The clamp makes the icon end exactly on _to.
		float rate = Mathf.Min( _counter / MOVE_TIME, 1.0f );
		transform.localPosition = _from + ( _to - _from ) * rate;
		if( rate >= 1.0f )
			_moving = false;
	}
}
