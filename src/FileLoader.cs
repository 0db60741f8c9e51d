using UnityEngine;

// 端末上のファイルの置き場所
public class FileLoader
{
	// ドキュメントフォルダ(キャッシュ、ダウンロードしたバンドル)
	public static string GetDocumentsPath()
	{
		return Application.persistentDataPath;
	}
}
