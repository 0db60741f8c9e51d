/*
 * Loads the quest table once from the Data/quest_list text asset and serves lookups from it.
 * CreateInstance hands the file text to CreateQuestList, which parses comma-separated fields into
 * QuestList objects; GetQuest and GetQuestListByTown scan the resulting static array, so
 * CreateInstance must run before them.
 */
using UnityEngine;
using System;
using System.Collections;

public class QuestManager : ScriptableObject
{
	// 静的メンバ変数
	private static bool _isInstanceCreated = false;

	//--------------------------------------
	// 静的メソッド
	//--------------------------------------
	public static void CreateInstance()
	{
		if ( _isInstanceCreated ) return;

		TextAsset file = Resources.Load( "Data/quest_list" ) as TextAsset;
		CreateQuestList(file.text);

		_isInstanceCreated = true;
	}
	
	//--------------------------------------
	// パラメータテーブル
	//--------------------------------------
	private static QuestList[] _questList = null;

	public static QuestList GetQuest( int id )
	{
		if ( _questList == null )
		{
			DebugUtils.Assert( false, "_questList == null" );
			return null;
		}

		for (int i = 0; i < _questList.Length; i++)
		{
			// Slots past the last parsed quest stay null, hence the null check.
			if (_questList[i] != null && _questList[i]._id == id) return _questList[i];
		}

		DebugUtils.Assert( false, "QuestList(placeID = " + id + ") == null" );
		return null;
	}

	public static ArrayList GetQuestListByTown( int id )
	{
		ArrayList tmpList = new ArrayList();
		for (int i = 0; i < _questList.Length; i++)
		{
			if (_questList[i] != null && _questList[i]._place == id) tmpList.Add( _questList[i] );
		}

		return tmpList;
	}


	//--------------------------------------------------------------
	// パラメータファイルから作成
	//--------------------------------------------------------------
	public static void CreateQuestList( string data )
	{
		int paramSize = QuestList._dataSize;
		int dataCnt = QuestList._dataType.Length;

		// Capacity comes from QuestList._dataSize, not from the file; unfilled slots stay null.
		_questList = new QuestList[paramSize];
		
		string[] dat = data.Split(',');
		int cntInOnce = 0;
		int objectCnt = 0;
		object[] tmpData = new object[ dataCnt ];
		// Starts at 1, so the text before the first comma is skipped. Fields then cycle through
		// _dataType: with eight types, tokens 1 to 8 become quest 0 and tokens 9 to 16 quest 1.
		for (int i = 1; i < dat.Length; i++) 
		{
			//データを抽出
			string tmpStr = dat[i];
			int targetLine = tmpStr.IndexOf( '\n' ); 
			// A line break left at the start of a token by the split is removed.
			if( targetLine == 0 ) tmpStr = tmpStr.Substring( 1 );

			if( QuestList._dataType[cntInOnce] == "INT" )
			{
				int tmpInt = 0;
				bool res = int.TryParse( tmpStr, out tmpInt);
				
				DebugUtils.Assert( res, "Failed to Parse = " + tmpStr );
				
				// After a failed parse the assert fires and the field still stores 0.
				tmpData[cntInOnce] = tmpInt;
			}
			else if( QuestList._dataType[cntInOnce] == "FLOAT" )
			{
				float tmpInt = 0.0f;
				bool res = float.TryParse( tmpStr, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out tmpInt);
				DebugUtils.Assert( res, "Failed to Parse = " + tmpStr );
				
				tmpData[cntInOnce] = tmpInt;
			}
			else
			{
				tmpData[cntInOnce] = tmpStr;
			}
			
			//全部抽出したら指定のクラスに格納
			cntInOnce++;
			if( cntInOnce == dataCnt )
			{
				cntInOnce = 0;

				// tmpData is reused for every row; SetData copies its values into the new object's
				// fields before the next row overwrites them.
				_questList[objectCnt] = ScriptableObject.CreateInstance(typeof(QuestList)) as QuestList;
				_questList[objectCnt].SetData( tmpData );
				objectCnt++;
			}
			
			if(objectCnt == paramSize) break;			//作成完了
		}//for
	}//CreateQuestList()
}
