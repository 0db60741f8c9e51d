using UnityEngine;

/// <summary>
/// One row of the motion table: the bone type and the clip name of each motion. ParameterManager
/// parses the rows in the order of _dataType.
/// </summary>
public class CharaMotionList : ScriptableObject
{
	public static int _dataSize = 256;
	public static readonly string[] _dataType = {
		"INT",		// _motionID
		"STRING",	// _boneType
		"STRING", "STRING", "STRING", "STRING",	// _wait, _waitWarn, _walk, _walkWarn
		"STRING", "STRING", "STRING", "STRING",	// _atk, _atk2, _shot, _shot2
		"STRING", "STRING", "STRING",			// _guard, _stun, _collision
		"STRING", "STRING", "STRING", "STRING",	// _dmg_s, _dmg_l, _death, _win
	};

	public int _motionID;
	public string _boneType;
	public string _wait;
	public string _waitWarn;
	public string _walk;
	public string _walkWarn;
	public string _atk;
	public string _atk2;
	public string _shot;
	public string _shot2;
	public string _guard;
	public string _stun;
	public string _collision;
	public string _dmg_s;
	public string _dmg_l;
	public string _death;
	public string _win;

	public void SetData( object[] values )
	{
		int i = 0;
		_motionID	= (int)values[i++];
		_boneType	= (string)values[i++];
		_wait		= (string)values[i++];
		_waitWarn	= (string)values[i++];
		_walk		= (string)values[i++];
		_walkWarn	= (string)values[i++];
		_atk		= (string)values[i++];
		_atk2		= (string)values[i++];
		_shot		= (string)values[i++];
		_shot2		= (string)values[i++];
		_guard		= (string)values[i++];
		_stun		= (string)values[i++];
		_collision	= (string)values[i++];
		_dmg_s		= (string)values[i++];
		_dmg_l		= (string)values[i++];
		_death		= (string)values[i++];
		_win		= (string)values[i++];
	}
}
