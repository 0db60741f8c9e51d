/*
 * One row of the character design table: SetData casts data[0] to data[2] into the three fields in
 * the order _dataType gives, and Clone returns a shallow MemberwiseClone copy.
 */
using UnityEngine;

public class CharaDesignData : ScriptableObject, System.ICloneable
{
	//	データテーブルから引き継ぐパラメーター
	public int    _cid;
	public string _modelFile;  //PCのデータを読み込む場合は変更してください
	public int    _spriteID;

	public static readonly int _dataSize = 60;
	public static readonly string[] _dataType = new string[] { "INT", "STRING", "INT" };

	// POD構造体のクローンを作成
	object System.ICloneable.Clone()
	{
		return Clone();
	}

	public CharaDesignData Clone()
	{
		return (CharaDesignData)this.MemberwiseClone();
	}

	public void SetData( object[] data )
	{
		_cid				= (int)data[0];
		_modelFile			= (string)data[1];
		_spriteID			= (int)data[2];
	}
}
