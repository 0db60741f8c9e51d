/*
 * One quest row: SetData casts data[0] to data[7] into the eight fields in _dataType order, and
 * Clone makes a shallow MemberwiseClone copy.
 */
using UnityEngine;

public class QuestList : ScriptableObject, System.ICloneable
{
	public int _id;						// ID
	public string _name;					// 名前
	public int _place;						// 街
	public int _stepMax;					// 何ステップクリアで終了か
	public int _stamina;					// クリアにかかるスタミナ
	public int _difficulty;					// 難易度
	public int _type;						// 種類 0:街 1:塔 2:遺跡
	public int _reqChara;					// 遺跡や塔のクリアに必要なキャラID

	
	/// <summary>
	/// QuestManager.CreateQuestList sizes its quest table with this value and stops parsing once
	/// that many quests are built.
	/// </summary>
	public static readonly int _dataSize = 27;
	public static readonly string[] _dataType = new string[] { "INT", "STRING", "INT", "INT", "INT", "INT", "INT", "INT" };

	// POD構造体のクローンを作成
	object System.ICloneable.Clone()
	{
		return Clone();
	}

	public QuestList Clone()
	{
		return (QuestList)this.MemberwiseClone();
	}

	public void SetData( object[] data )
	{
		_id 				 = (int)data[0];
		_name 	            = (string)data[1];
		_place				= (int)data[2];
		_stepMax			= (int)data[3];
		_stamina			= (int)data[4];
		_difficulty			= (int)data[5];
		_type				= (int)data[6];
		_reqChara 			= (int)data[7];
	}
}
