using System;

/// <summary>
/// Timed states of one fighter (bad states from hits, and the steel guard). A state holds while
/// its timer is above zero.
/// </summary>
public class CharaStatus
{
	internal enum eState
	{
		Stop,
		Poison,
		Slow,
		Bone,
		Blind,
		Silent,
		Curse,
		Crackup,
		Down,
		Minimum,
		Maximum,
		SteelGuard,
		Max,
	}

	private float[] _timer = new float[(int)eState.Max];

	/// <summary>
	/// Sets a state for time seconds; a longer remaining time is kept.
	/// </summary>
	internal void SetState( eState state, float time )
	{
		_timer[(int)state] = Math.Max( _timer[(int)state], time );
	}

	internal void ClearAll()
	{
		Array.Clear( _timer, 0, _timer.Length );
	}

	internal void Update( float deltaTime )
	{
		for( int i = 0; i < _timer.Length; i++ )
		{
			if( _timer[i] > 0f )
				_timer[i] = Math.Max( 0f, _timer[i] - deltaTime );
		}
	}

	private bool Is( eState state ) { return _timer[(int)state] > 0f; }

	public bool isStop()		{ return Is( eState.Stop ); }
	public bool isPoison()		{ return Is( eState.Poison ); }
	public bool isSlow()		{ return Is( eState.Slow ); }
	public bool isBone()		{ return Is( eState.Bone ); }
	public bool isBlind()		{ return Is( eState.Blind ); }
	public bool isSilent()		{ return Is( eState.Silent ); }
	public bool isCurse()		{ return Is( eState.Curse ); }
	public bool isCrackup()		{ return Is( eState.Crackup ); }
	public bool isDown()		{ return Is( eState.Down ); }
	public bool isMinimum()		{ return Is( eState.Minimum ); }
	public bool isMaximum()		{ return Is( eState.Maximum ); }
	public bool isSteelGuard()	{ return Is( eState.SteelGuard ); }

	/// <summary>
	/// True when one of the states named by the ATTACK_FLAG bits in flag is on.
	/// </summary>
	public bool isBadState( long flag )
	{
		for( int i = 0; i < s_flagState.Length; i++ )
		{
			if( Constants.GetAttackFlag( flag, s_flagState[i].Key ) && Is( s_flagState[i].Value ) )
				return true;
		}
		return false;
	}

	/// <summary>
	/// The attack flag that gives each state.
	/// </summary>
	internal static readonly System.Collections.Generic.KeyValuePair<ATTACK_FLAG, eState>[] s_flagState = {
		new System.Collections.Generic.KeyValuePair<ATTACK_FLAG, eState>( ATTACK_FLAG.FREEZE, eState.Stop ),
		new System.Collections.Generic.KeyValuePair<ATTACK_FLAG, eState>( ATTACK_FLAG.POISON, eState.Poison ),
		new System.Collections.Generic.KeyValuePair<ATTACK_FLAG, eState>( ATTACK_FLAG.SLOW, eState.Slow ),
		new System.Collections.Generic.KeyValuePair<ATTACK_FLAG, eState>( ATTACK_FLAG.BONE, eState.Bone ),
		new System.Collections.Generic.KeyValuePair<ATTACK_FLAG, eState>( ATTACK_FLAG.BLIND, eState.Blind ),
		new System.Collections.Generic.KeyValuePair<ATTACK_FLAG, eState>( ATTACK_FLAG.SILENT, eState.Silent ),
		new System.Collections.Generic.KeyValuePair<ATTACK_FLAG, eState>( ATTACK_FLAG.CURSE, eState.Curse ),
		new System.Collections.Generic.KeyValuePair<ATTACK_FLAG, eState>( ATTACK_FLAG.CRACKUP, eState.Crackup ),
		new System.Collections.Generic.KeyValuePair<ATTACK_FLAG, eState>( ATTACK_FLAG.DOWN, eState.Down ),
		new System.Collections.Generic.KeyValuePair<ATTACK_FLAG, eState>( ATTACK_FLAG.MINIMUM, eState.Minimum ),
		new System.Collections.Generic.KeyValuePair<ATTACK_FLAG, eState>( ATTACK_FLAG.MAXIMUM, eState.Maximum ),
	};
}
