using UnityEngine;
using System.IO;

// 端末上のファイルの置き場所
public class FileLoader
{
	// ドキュメントフォルダ(キャッシュ、ダウンロードしたバンドル): there on a device from the install on
	public static string GetDocumentsPath()
	{
		string path = Application.persistentDataPath;
		Directory.CreateDirectory(path);
		return path;
	}
}
