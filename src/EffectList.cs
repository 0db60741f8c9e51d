/*
 * One row of the effect table, filled by SetData and copied shallowly by Clone through
 * MemberwiseClone.
 */
using UnityEngine;

public class EffectList : ScriptableObject, System.ICloneable
{
	public int _id;					// キャラクターID
	public string _attack;				// 普通攻撃
	public string _arrow;			// 矢
	public string _magic;				// 魔法
	public int _special;					// 必殺攻撃
	public string _breath;					// ブレス

	public string _bomb;

	
	public static readonly int _dataSize = 2;
	public static readonly string[] _dataType = new string[] { "INT", "STRING", "STRING", "STRING", "INT", "STRING", "STRING" };

	// POD構造体のクローンを作成
	object System.ICloneable.Clone()
	{
		return Clone();
	}

	public EffectList Clone()
	{
		return (EffectList)this.MemberwiseClone();
	}

	public void SetData( object[] data )
	{
		// data needs at least seven entries whose runtime types match _dataType position by
		// position; a mismatched cast throws InvalidCastException.
		_id				 = (int)data[0];
		_attack             = (string)data[1];
		_arrow             = (string)data[2];
		_magic             = (string)data[3];
		_special              = (int)data[4];
		_breath              = (string)data[5];
		_bomb               = (string)data[6];
	}
}
