/*
 * Loads motion records from the text asset Data/motionlist into a static array and looks them up
 * by motion ID. CreateInstance runs only once, guarded by _isInstanceCreated. Parsing splits the
 * whole text on commas, skips field 0, converts each field by the matching entry in
 * CharaMotionList._dataType, and builds one record every typeSize fields until _dataSize records
 * exist. GetCharaMotionList scans the array in order and returns the first non-null record whose
 * _motionID matches, or null.
 */
using System.Globalization;
using UnityEngine;

public class ParameterManager : ScriptableObject {
	private static bool _isInstanceCreated = false;
	//プレイヤーのモーション情報
	private static CharaMotionList[] _charaMotion = null;
	public static void CreateInstance() {
		if (_isInstanceCreated) return;
		
		TextAsset charaMotion = Resources.Load("Data/motionlist") as TextAsset;
		CreateCharaMotionList(charaMotion.text);

		_isInstanceCreated = true;
	}
	
	public static CharaMotionList GetCharaMotionList(int motionID) {
		foreach (CharaMotionList data in _charaMotion) {
			if (data != null && data._motionID == motionID) return data;
		}
		return null;
	}
	
	private static void CreateCharaMotionList(string data) {
		// Example: with typeSize 3, fields 1–3 fill record 0 and fields 4–6 fill record 1.
		int dataSize = CharaMotionList._dataSize;
		int typeSize = CharaMotionList._dataType.Length;
		_charaMotion = new CharaMotionList[dataSize];
        string[] rowDatas = data.Split(new char[] { ',' });
		int count = 0;
		int j = 0;
		object[] values = new object[typeSize];
        for (int i = 1; i < rowDatas.Length; ++i) {//データindexが1から始まるため、i = 1から開始
			string val = rowDatas[i];
			//改行が入ってた際はここで切る
			int kaigyou = val.IndexOf('\n');
			// Strips one newline only when the field starts with it, e.g. "\n12" becomes "12".
			if (kaigyou == 0) val = val.Substring(1);
			
			if (CharaMotionList._dataType[count] == "INT") {
				int newVal = 0;
				// On a failed parse TryParse leaves 0, so a bad INT field trips the assert and is
				// stored as 0.
				bool ret = int.TryParse(val, out newVal);
				DebugUtils.Assert(ret, "Failed to Parse = "+val);
				values[count] = newVal;
			} else if (CharaMotionList._dataType[count] == "FLOAT") {
				float newVal = 0.0f;
				// A FLOAT field is read with the invariant culture, and a bad one trips the
				// assert like an INT field.
				bool ret = float.TryParse(val, NumberStyles.Float, CultureInfo.InvariantCulture, out newVal);
				DebugUtils.Assert(ret, "Failed to Parse = "+val);
				values[count] = newVal;
			} else {
				values[count] = val;
			}
			count++;
			if (count == typeSize) {
				count = 0;
				_charaMotion[j] = ScriptableObject.CreateInstance(typeof(CharaMotionList)) as CharaMotionList;
				_charaMotion[j].SetData(values);
				j++;
			}
			
			// Fields after _dataSize records are ignored. With too few fields, later slots stay
			// null, which GetCharaMotionList skips.
			if (j == dataSize) break;
        }
	}
}
