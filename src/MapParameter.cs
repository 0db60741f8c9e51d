using UnityEngine;

/// <summary>
/// One map-point row; _dataType index order must match the casts in SetData.
/// </summary>
public class MapParameter : ScriptableObject, System.ICloneable
{
	public int _id;						// ID
	public string _name;					// 名前
	public int _iconType;					// アイコンのタイプ 0:クエスト 1:ショップ 2:戻る
	public int _nullPos;					// 配置Index 0:大陸全体 1:北大陸 2:東大陸 3:遺跡 4:塔 5:街
	public float _posX;						// UIにおけるX座標
	public float _posY;						// UIにおけるY座標
	public int _activeFlg;					// 有効フラグ 0:無効 1:有効
	public string _enemyTbl;				// 敵キャラテーブルの名前
	public string _detail;					// 詳細

	
	public static readonly int _dataSize = 8;
	/// <summary>
	/// Nine columns; SetData casts data[0] to data[8], and FLOAT columns must come in as float, not
	/// double.
	/// </summary>
	public static readonly string[] _dataType = new string[] { "INT", "STRING", "INT", "INT", "FLOAT", "FLOAT", "INT", "STRING", "STRING" };

	// POD構造体のクローンを作成
	object System.ICloneable.Clone()
	{
		return Clone();
	}

	public MapParameter Clone()
	{
		return (MapParameter)this.MemberwiseClone();
	}

	public void SetData( object[] data )
	{
		_id 				 = (int)data[0];
		_name				= (string)data[1];
		_iconType 	        = (int)data[2];
		_nullPos			= (int)data[3];
		_posX				= (float)data[4];
		_posY				= (float)data[5];
		_activeFlg			= (int)data[6];
		_enemyTbl			= (string)data[7];
		_detail 	        = (string)data[8];
	}
}
