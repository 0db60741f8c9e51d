/*
 * Stores supporter ability definitions and looks them up by id. supAbilityParameter holds each
 * value in a MemShuffle holder behind plain properties, and its four abi slots treat 0 as absent.
 * supAbilityParameter_J and daSupporterAbility_J mirror the JSON layout and copy into it.
 * daSupporterAbility sorts by ability_id and finds entries by binary search, so SortList must run
 * after loading and before get.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class supAbilityParameter {
	readonly MemShuffle.ParamS_int _abilityId	= new MemShuffle.ParamS_int (0);
	readonly MemShuffle.ParamS_int _ability		= new MemShuffle.ParamS_int (0);
	readonly MemShuffle.ParamS_string _name		= new MemShuffle.ParamS_string (string.Empty);
	readonly MemShuffle.ParamS_string _text		= new MemShuffle.ParamS_string (string.Empty);
	readonly MemShuffle.ParamS_int _duplication	= new MemShuffle.ParamS_int (0);
	readonly MemShuffle.ParamS_float _param0	= new MemShuffle.ParamS_float (0f);
	readonly MemShuffle.ParamS_float _param1	= new MemShuffle.ParamS_float (0f);
	readonly MemShuffle.ParamS_float _param2	= new MemShuffle.ParamS_float (0f);
	readonly MemShuffle.ParamS_float _param3	= new MemShuffle.ParamS_float (0f);
	readonly MemShuffle.ParamS_float _param4	= new MemShuffle.ParamS_float (0f);
	readonly MemShuffle.ParamS_float _param5	= new MemShuffle.ParamS_float (0f);
	readonly MemShuffle.ParamS_float _param6	= new MemShuffle.ParamS_float (0f);
	readonly MemShuffle.ParamS_int _iParam0		= new MemShuffle.ParamS_int (0);
	readonly MemShuffle.ParamS_long _flag		= new MemShuffle.ParamS_long (0);
	/// <summary>
	/// abi0 to abi2 start with no holder and abi3 starts holding 0; the getters read both states as
	/// 0.
	/// </summary>
	MemShuffle.ParamS_int _abi0					= null;
	MemShuffle.ParamS_int _abi1					= null;
	MemShuffle.ParamS_int _abi2					= null;
	MemShuffle.ParamS_int _abi3					= new MemShuffle.ParamS_int (0);

	public int ability_id{ get{ return _abilityId.Value; } set{ _abilityId.Value = value; } }
	/// <summary>
	/// Stored as int and cast back to SUP_ABILITY_TYPE on read.
	/// </summary>
	public SUP_ABILITY_TYPE ability{ get{ return (SUP_ABILITY_TYPE)_ability.Value; } set{ _ability.Value = (int)value; } }
	public string name{ get{ return _name.Value; } set{ _name.Value = value; } }
	public string text{ get{ return _text.Value; } set{ _text.Value = value; } }
	public int duplication{ get{ return _duplication.Value; } set{ _duplication.Value = value; } }
	public float param0{ get{ return _param0.Value; } set{ _param0.Value = value; } }
	public float param1{ get{ return _param1.Value; } set{ _param1.Value = value; } }
	public float param2{ get{ return _param2.Value; } set{ _param2.Value = value; } }
	public float param3{ get{ return _param3.Value; } set{ _param3.Value = value; } }
	public float param4{ get{ return _param4.Value; } set{ _param4.Value = value; } }
	public float param5{ get{ return _param5.Value; } set{ _param5.Value = value; } }
	public float param6{ get{ return _param6.Value; } set{ _param6.Value = value; } }
	public int iParam0{ get{ return _iParam0.Value; } set{ _iParam0.Value = value; } }
	public long flag{ get{ return _flag.Value; } set{ _flag.Value = value; } }
	/// <summary>
	/// Setting 0 discards the holder; a nonzero value updates the existing holder or creates one.
	/// Setting 5 then 0 then reading gives 0 with no holder left.
	/// </summary>
	public int abi0 {get { return (_abi0 != null) ? _abi0.Value : 0; } set {
										if (value == 0) {
											_abi0 = null;
										} else if (_abi0 != null) {
											_abi0.Value = value;
										} else if (_abi0 == null) {
											_abi0 = new MemShuffle.ParamS_int(value);
										}
								}}
	/// <summary>
	/// Same 0-as-absent rule as abi0.
	/// </summary>
	public int abi1 { get { return (_abi1 != null) ? _abi1.Value : 0; } set {
										if (value == 0) {
											_abi1 = null;
										} else if (_abi1 != null) {
											_abi1.Value = value;
										} else if (_abi1 == null) {
											_abi1 = new MemShuffle.ParamS_int(value);
										}
								} }
	/// <summary>
	/// Same 0-as-absent rule as abi0.
	/// </summary>
	public int abi2 { get { return (_abi2 != null) ? _abi2.Value : 0; } set {
										if (value == 0) {
											_abi2 = null;
										} else if (_abi2 != null) {
											_abi2.Value = value;
										} else if (_abi2 == null) {
											_abi2 = new MemShuffle.ParamS_int(value);
										}
								} }
	/// <summary>
	/// Same rule as abi0; once set to 0 its initial holder is dropped and it matches the other
	/// slots.
	/// </summary>
	public int abi3 { get { return (_abi3 != null) ? _abi3.Value : 0; } set {
										if (value == 0) {
											_abi3 = null;
										} else if (_abi3 != null) {
											_abi3.Value = value;
										} else if (_abi3 == null) {
											_abi3 = new MemShuffle.ParamS_int(value);
										}
								} }
}

public class daSupporterAbility : IComparer<supAbilityParameter> {

	int IComparer<supAbilityParameter>.Compare( supAbilityParameter x, supAbilityParameter y )
	{
		// Ascending by ability_id; both SortList and get use this ordering.
		return x.ability_id.CompareTo( y.ability_id );
	}

	public supAbilityParameter[] abilityList;
	/// <summary>
	/// Reused probe object holding only the searched ability_id; the lock keeps concurrent get
	/// calls from overwriting it mid-search.
	/// </summary>
	supAbilityParameter _SearchObject = new supAbilityParameter();


	public void clear()
	{
		abilityList = null;
	}

	public supAbilityParameter get( int id )
	{
		if( abilityList == null )
		{
			return null;
		}
		supAbilityParameter param;
		lock( _SearchObject )
		{
			_SearchObject.ability_id = id;
			// Needs abilityList sorted by ability_id; a negative result means not found and gives
			// null, and with duplicate ids any one may be returned.
			int index = System.Array.BinarySearch( abilityList, _SearchObject, this );
			if( index >= 0 )
			{
				param = abilityList[index];
				return param;
			}
		}
		param = null;
		return param;
	}

	public void SortList()
	{
		// abilityList must be non-null; Array.Sort throws on null.
		System.Array.Sort( abilityList, this );
	}
}


public class supAbilityParameter_J
{
	public int ability_id;
	public string name;
	public string text;
	public SUP_ABILITY_TYPE ability;
	public float param0;
	public float param1;
	public float param2;
	public float param3;
	public float param4;
	public float param5;
	public float param6;
	public int iParam0;
	public long flag;
	public int abi0;
	public int abi1;
	public int abi2;
	public int abi3;

	public void ToObject( supAbilityParameter obj )
	{
		obj.ability_id = ability_id;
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
		// A 0 from JSON leaves the slot without a holder, the same as an absent entry.
		obj.abi0 = abi0;
		obj.abi1 = abi1;
		obj.abi2 = abi2;
		obj.abi3 = abi3;
	}
}

public class daSupporterAbility_J
{
	public supAbilityParameter_J[] supporterskill;

	public void ToObject( daSupporterAbility obj )
	{
		// nullならば中止
		if( supporterskill == null )
		{
			return;
		}

		// Replaces the list in JSON order without sorting, so SortList must follow before get.
		obj.abilityList = new supAbilityParameter[supporterskill.Length];
		for( int i = 0; i < supporterskill.Length; i++ )
		{
			obj.abilityList[i] = new supAbilityParameter();
			supporterskill[i].ToObject( obj.abilityList[i] );
		}
	}
}
