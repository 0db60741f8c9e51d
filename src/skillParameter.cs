/*
 * Stores skill definitions and looks them up by id. skillParameter keeps each value inside a
 * MemShuffle holder and exposes it through plain properties; skillParameter_J and daSkill_J mirror
 * the JSON layout and copy into it. daSkill keeps the array, sorts it by skillid and finds entries
 * by binary search, so SortList has to run after loading and before get.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class skillParameter
{
	readonly MemShuffle.ParamS_int _skillid = new MemShuffle.ParamS_int( 0 );
	readonly MemShuffle.ParamS_string _name = new MemShuffle.ParamS_string( string.Empty );
	readonly MemShuffle.ParamS_string _text = new MemShuffle.ParamS_string( string.Empty );
	readonly MemShuffle.ParamS_int _ability = new MemShuffle.ParamS_int( 0 );
	readonly MemShuffle.ParamS_float _param0 = new MemShuffle.ParamS_float( 0f );
	readonly MemShuffle.ParamS_float _param1 = new MemShuffle.ParamS_float( 0f );
	readonly MemShuffle.ParamS_float _param2 = new MemShuffle.ParamS_float( 0f );
	readonly MemShuffle.ParamS_float _param3 = new MemShuffle.ParamS_float( 0f );
	readonly MemShuffle.ParamS_float _param4 = new MemShuffle.ParamS_float( 0f );
	readonly MemShuffle.ParamS_float _param5 = new MemShuffle.ParamS_float( 0f );
	readonly MemShuffle.ParamS_float _param6 = new MemShuffle.ParamS_float( 0f );
	readonly MemShuffle.ParamS_int _iParam0 = new MemShuffle.ParamS_int( 0 );
	readonly MemShuffle.ParamS_long _flag = new MemShuffle.ParamS_long( 0 );
	/// <summary>
	/// Stays null unless a non-null sub array is copied in.
	/// </summary>
	MemShuffle.ParamS_int[] _sub;

	public int skillid{ get{ return _skillid.Value; } set{ _skillid.Value = value; } }
	public string name{ get{ return _name.Value; } set{ _name.Value = value; } }
	public string text{ get{ return _text.Value; } set{ _text.Value = value; } }
	/// <summary>
	/// Stored as int and cast back to ABILITY_TYPE on read.
	/// </summary>
	public ABILITY_TYPE ability{ get{ return (ABILITY_TYPE)_ability.Value; } set{ _ability.Value = (int)value; } }
	public float param0{ get{ return _param0.Value; } set{ _param0.Value = value; } }
	public float param1{ get{ return _param1.Value; } set{ _param1.Value = value; } }
	public float param2{ get{ return _param2.Value; } set{ _param2.Value = value; } }
	public float param3{ get{ return _param3.Value; } set{ _param3.Value = value; } }
	public float param4{ get{ return _param4.Value; } set{ _param4.Value = value; } }
	public float param5{ get{ return _param5.Value; } set{ _param5.Value = value; } }
	public float param6{ get{ return _param6.Value; } set{ _param6.Value = value; } }
	public int iParam0{ get{ return _iParam0.Value; } set{ _iParam0.Value = value; } }
	public long flag{ get{ return _flag.Value; } set{ _flag.Value = value; } }
	public MemShuffle.ParamS_int[] sub{ get{ return _sub; } set{ _sub = value; } }
}

public class daSkill : IComparer<skillParameter>
{

	int IComparer<skillParameter>.Compare( skillParameter x, skillParameter y )
	{
		// Ascending by skillid; both SortList and get use this ordering.
		return x.skillid.CompareTo( y.skillid );
	}

	public skillParameter[] skilllist;
	/// <summary>
	/// Reused probe object carrying only the id being searched; the lock keeps concurrent get calls
	/// from overwriting its skillid mid-search.
	/// </summary>
	skillParameter _SearchObject = new skillParameter();


	public void clear()
	{
		skilllist = null;
	}

	public void initSkillParameter()
	{

	}

	public skillParameter get( int id )
	{
		if( skilllist == null )
		{
			return null;
		}
		skillParameter param;
		lock( _SearchObject )
		{
			_SearchObject.skillid = id;
			// Needs skilllist sorted by skillid; with duplicate ids any one of them may come back,
			// and a negative result means not found, giving null.
			int index = System.Array.BinarySearch( skilllist, _SearchObject, this );
			if( index >= 0 )
			{
				param = skilllist[index];
				return param;
			}
		}
		param = null;
		return param;
	}

	public void SortList()
	{
		// skilllist must be non-null; Array.Sort throws on null.
		System.Array.Sort( skilllist, this );
	}
}
public class skillParameter_J
{
	public int skillid;
	public string name;
	public string text;
	public ABILITY_TYPE ability;
	public float param0;
	public float param1;
	public float param2;
	public float param3;
	public float param4;
	public float param5;
	public float param6;
	public int iParam0;
	public long flag;
	public int[] sub;

	public void ToObject( skillParameter obj )
	{
		obj.skillid = skillid;
		obj.name = name;
		obj.text = text;
		obj.ability = ability;
		obj.param0 = param0;
		obj.param1 = param1;
		obj.param2 = param2;
		obj.param3 = param3;
		obj.param4 = param4;
		obj.param5 = param5;
		obj.param6 = param6;
		obj.iParam0 = iParam0;
		obj.flag = flag;
		// A null sub leaves the target's existing sub as it was; otherwise each int gets its own
		// holder.
		if( sub != null )
		{
			List<MemShuffle.ParamS_int> list = new List<MemShuffle.ParamS_int>();
			foreach( int i in sub )
			{
				MemShuffle.ParamS_int ps_i = new MemShuffle.ParamS_int( i );
				list.Add( ps_i );
			}
			obj.sub = list.ToArray();
		}
	}
}

public class daSkill_J
{
	public skillParameter_J[] skilllist;

	public void ToObject( daSkill obj )
	{
		// Builds a new array in JSON order, unsorted; skilllist must be non-null.
		obj.skilllist = new skillParameter[skilllist.Length];
		for( int i = 0; i < skilllist.Length; i++ )
		{
			obj.skilllist[i] = new skillParameter();
			skilllist[i].ToObject( obj.skilllist[i] );
		}
	}
}
