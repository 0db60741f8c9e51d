using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The asset bundle files the server lists ("dir/name.ext"), and which of them this device has
/// not downloaded yet (AssetBundleManager keeps them under persistentDataPath as "Bundle/dir/name").
/// </summary>
public class daFile
{
	public string[] files = new string[0];
	/// <summary>
	/// How many files the last counted check looked at.
	/// </summary>
	public int serverBundleFiles;

	/// <summary>
	/// The asset type a bundle folder holds.
	/// </summary>
	public static Type getTypeByPath(string dir)
	{
		if( dir.StartsWith("BGM") || dir.StartsWith("Voice") || dir.StartsWith("SE") )
		{
			return typeof(AudioClip);
		}
		if( dir.StartsWith("Motion") )
		{
			return typeof(AnimationClip);
		}
		if( dir.StartsWith("Weapon") || dir.StartsWith("Character") )
		{
			return typeof(GameObject);
		}
		if( dir.StartsWith("Tips") )
		{
			return typeof(TextAsset);
		}
		return typeof(Texture2D);
	}

	/// <summary>
	/// The files (of list, else of the server's list) in one of the folders include names (any
	/// when null) and none of those exclude names, that are not on the device. With count, the
	/// number of files looked at is kept in serverBundleFiles.
	/// </summary>
	public List<string> getNonExistFileList(List<string> list, List<string> include, List<string> exclude, bool count)
	{
		List<string> result = new List<string>();
		int num = 0;
		foreach( string path in (list != null) ? list.ToArray() : files )
		{
			int pos = path.LastIndexOf('/');
			string dir = (pos < 0) ? string.Empty : path.Substring(0, pos);
			if( (include != null && !include.Contains(dir)) || (exclude != null && exclude.Contains(dir)) )
			{
				continue;
			}
			num++;
			string local = Path.Combine(Application.persistentDataPath, "Bundle", dir, Path.GetFileNameWithoutExtension(path));
			if( !File.Exists(local) )
			{
				result.Add(path);
			}
		}
		if( count )
		{
			serverBundleFiles = num;
		}
		return result;
	}
}
