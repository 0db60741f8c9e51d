/*
 * Fills text templates by regex substitution and squeezes a UILabel horizontally when its text
 * runs longer than a given length.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

/// <summary>
/// 文字列置換
/// </summary>
public class StrFormat {

	/// <summary>
	/// 文字列置換
	/// </summary>
	/// <param name="str">置換前文字列</param>
	/// <param name="list">置換後文字列</param>
	/// <returns>置換結果</returns>
	static public string Replace( string str, Hashtable list) {
		string result = str;
		foreach (DictionaryEntry rep in list) {
			// Only dollar signs in a key are escaped, so other regex characters in a key still act
			// as pattern syntax.
			string keyWord = Regex.Replace((string)rep.Key, @"\$", @"\$");
			result = Regex.Replace(result, keyWord, (string)rep.Value);
		}
		
		return result;
	}
	

	/// <summary>
	/// 文字列置換
	/// </summary>
	/// <param name="str">置換前文字列</param>
	/// <param name="values">置換後文字列</param>
	/// <returns>置換結果</returns>
	static public string Replace( string str, params string[] values) {
		if (values.Length == 0) {
			// valueが無い場合は何もしない
			return "Err : No Params";
		}

		string result = str;
		
		int i = 0;
		while ( i < values.Length) {
			// Placeholders are $PARAM0, $PARAM1 and so on, replaced one after another in index
			// order.
			string keyWord = Regex.Replace("$PARAM" + i, @"\$", @"\$");
			result = Regex.Replace(result, keyWord, values[i]);
			i++;
		}
		
		return result;
	}
	
	public static void FitScaling(ref UILabel label, int defSize, int fixLength) {
		int fix = defSize;
		if (label.text.Length > fixLength) {
			// Integer math scales the width by fixLength over the text length: defSize 20,
			// fixLength 10 and 25 characters give 20*10/25 = 8.
			fix = defSize * fixLength / label.text.Length;
		}
		Vector3 scale = label.transform.localScale;
		scale.x = fix;
		label.transform.localScale = scale;

	}
}
