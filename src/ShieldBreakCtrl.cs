using UnityEngine;

/// <summary>
/// Drives the shattering plane of a "break" field change; nothing is drawn here, so it only
/// counts the break time and then removes itself (or keeps going when looped).
/// </summary>
public class ShieldBreakCtrl : MonoBehaviour
{
	private float _time;
	private float _counter;
	private bool _loop;

	public void InitializeBreakPos( float width, Vector3 center, bool reverse, int pieces, float time, bool loop )
	{
		_time = time;
		_loop = loop;
		_counter = 0.0f;
	}

	void Update()
	{
		_counter += Time.deltaTime;
		if( _counter >= _time && !_loop )
		{
			Destroy( this );
		}
	}
}
