using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mana gauge: gems of the five elements gathered from the field, at most MANA_MAX; a
/// fighter's skill costs gems of its job's element.
/// </summary>
public class PanelManaGage : MonoBehaviour
{
	public const int MANA_MAX = 8;

	private List<ELEMENT_TYPE> _mana = new List<ELEMENT_TYPE>( MANA_MAX );

	public int GetCurrentManaNum()
	{
		return _mana.Count;
	}

	private int CountMana( ELEMENT_TYPE type )
	{
		int num = 0;
		for( int i = 0; i < _mana.Count; i++ )
		{
			if( _mana[i] == type )
				num++;
		}
		return num;
	}

	/// <summary>
	/// True when every job in jobFlag has at least num gems of its element.
	/// </summary>
	public bool isCurrentManaJob_and( int jobFlag, int num )
	{
		for( int job = 0; job < (int)JOB_TYPE.MAX; job++ )
		{
			if( Constants.GetJobFlag( jobFlag, (JOB_TYPE)job ) && CountMana( Constants.GetJobMana( (JOB_TYPE)job ) ) < num )
				return false;
		}
		return true;
	}

	/// <summary>
	/// True when some job in jobFlag has at least num gems of its element.
	/// </summary>
	public bool isCurrentManaJob_or( int jobFlag, int num )
	{
		for( int job = 0; job < (int)JOB_TYPE.MAX; job++ )
		{
			if( Constants.GetJobFlag( jobFlag, (JOB_TYPE)job ) && CountMana( Constants.GetJobMana( (JOB_TYPE)job ) ) >= num )
				return true;
		}
		return false;
	}

	/// <summary>
	/// Adds one gem of each element in the flag; a full gauge drops the oldest gem.
	/// </summary>
	public void ProduceManaFromField( ELEMENT_TYPE_FLAG flag, Vector3 pos )
	{
		for( int i = 0; i < (int)ELEMENT_TYPE.MAX; i++ )
		{
			if( ( (int)flag & ( 1 << i ) ) == 0 )
				continue;
			if( _mana.Count >= MANA_MAX )
				_mana.RemoveAt( 0 );
			_mana.Add( (ELEMENT_TYPE)i );
		}
	}

	public bool IsExistEnoughMana( CharaBehavior chara )
	{
		return CountMana( Constants.GetJobMana( chara._param.jobType ) ) >= chara._param.skillCost;
	}

	/// <summary>
	/// Takes the fighter's skill cost out of the gauge; false (and nothing taken) when short.
	/// </summary>
	public bool UseMana( CharaBehavior chara )
	{
		if( !IsExistEnoughMana( chara ) )
			return false;
		ELEMENT_TYPE type = Constants.GetJobMana( chara._param.jobType );
		for( int n = 0; n < chara._param.skillCost; n++ )
			_mana.Remove( type );
		return true;
	}
}
