// Stands in for the NGUI library: the string table. With no table loaded, Get gives the key back.
using System.Collections.Generic;
using UnityEngine;

public class Localization
{
	static Localization mInst;

	public static Localization instance { get { if (mInst == null) mInst = new Localization(); return mInst; } }

	Dictionary<string, string> mDictionary = new Dictionary<string, string>();
	string mLanguage;

	/// <summary>Setting it loads the text asset of that name: lines of "KEY = value".</summary>
	public string currentLanguage
	{
		get { return mLanguage; }
		set
		{
			mLanguage = value;
			mDictionary.Clear();
			TextAsset asset = string.IsNullOrEmpty(value) ? null : Resources.Load(value, typeof(TextAsset)) as TextAsset;
			if (asset == null) return;
			foreach (string line in asset.text.Split('\n'))
			{
				int eq = line.IndexOf('=');
				if (eq > 0) mDictionary[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			}
		}
	}

	public string Get (string key)
	{
		string val;
		return key != null && mDictionary.TryGetValue(key, out val) ? val : key;
	}
}
