using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

// アセットバンドル管理: requests under "Bundle/..." are fetched one at a time, highest priority
// first, from the game server (GAME_SERVER) into the documents folder, then loaded by name. A text
// asset keeps the fetched text; art, sound, motion and models are blank placeholders. A failed
// connection asks for a retry unless errors are ignored; a file the server lacks loads blank.
public class AssetBundleManager : MonoBehaviour
{
	public enum ePriority {
		High,
		Normal,
		Low,
	}

	public enum ErrorHandleMode {
		QueryRetry,				// エラーダイアログでリトライ
		ForceIgnore,			// エラーを無視
		TutorialForceRetry,		// チュートリアル中: リトライのみ
	}

	private class Request {
		public Type			type;
		public string		path;
		public string		name;
		public ePriority	priority;
		public bool			isCacheable;
		public bool			isDownloadOnly;
		public bool			ignoreError;
	}

	private static AssetBundleManager _instance = null;

	private List<Request>	_requests = new List<Request>();
	private Request			_current = null;
	private WWW				_www = null;
	private bool			_waitRetry = false;
	private Dictionary<string, UnityEngine.Object>	_objects = new Dictionary<string, UnityEngine.Object>();
	private HashSet<string>	_cacheable = new HashSet<string>();
	private ErrorHandleMode	_errorHandle = ErrorHandleMode.QueryRetry;

	// 一括ダウンロード中にプログレス表示を続けるか
	public bool KeepShowProgress { get; set; }

	public static AssetBundleManager Get()
	{
		if (_instance == null) {
			GameObject obj = new GameObject("AssetBundleManager");
			DontDestroyOnLoad(obj);
			_instance = obj.AddComponent<AssetBundleManager>();
		}
		return _instance;
	}

	// 読み込み要求(端末になければダウンロードしてから読み込む)
	public void LoadRequest(Type type, string path, string name)
	{
		LoadRequest(type, path, name, ePriority.Normal, false);
	}

	public void LoadRequest(Type type, string path, string name, ePriority priority)
	{
		LoadRequest(type, path, name, priority, false);
	}

	public void LoadRequest(Type type, string path, string name, ePriority priority, bool isCacheable)
	{
		LoadRequest(type, path, name, priority, isCacheable, false);
	}

	// ignoreError: a failed fetch loads blank instead of asking for a retry
	public void LoadRequest(Type type, string path, string name, ePriority priority, bool isCacheable, bool ignoreError)
	{
		if (isCacheable) {
			_cacheable.Add(name);
		}
		AddRequest(type, path, name, priority, isCacheable, false, ignoreError);
	}

	// ダウンロード要求(端末に保存するだけ)
	public void DownloadRequest(Type type, string path, string name, ePriority priority)
	{
		DownloadRequest(type, path, name, priority, false);
	}

	public void DownloadRequest(Type type, string path, string name, ePriority priority, bool isCacheable)
	{
		AddRequest(type, path, name, priority, isCacheable, true, false);
	}

	private void AddRequest(Type type, string path, string name, ePriority priority, bool isCacheable, bool isDownloadOnly, bool ignoreError)
	{
		// Asking again for what is loaded or already asked for adds nothing.
		if (!isDownloadOnly && _objects.ContainsKey(name)) {
			return;
		}
		foreach (Request r in _requests) {
			if (r.name == name && r.path == path && r.isDownloadOnly == isDownloadOnly) {
				return;
			}
		}
		Request req = new Request { type = type, path = path, name = name, priority = priority, isCacheable = isCacheable, isDownloadOnly = isDownloadOnly, ignoreError = ignoreError };
		// Behind every request of the same or a higher priority.
		int idx = _requests.FindIndex(r => r.priority > priority);
		_requests.Insert(idx < 0 ? _requests.Count : idx, req);
	}

	public UnityEngine.Object GetObject(Type type, string name)
	{
		return GetObject(type, name, null);
	}

	public UnityEngine.Object GetObject(Type type, string name, string path)
	{
		UnityEngine.Object obj;
		if (name == null || !_objects.TryGetValue(name, out obj) || obj == null || !type.IsInstanceOfType(obj)) {
			return null;
		}
		return obj;
	}

	// 処理待ち(処理中を含む)の要求数
	public int GetLoadRequestNum()
	{
		return _requests.Count + (_current != null ? 1 : 0);
	}

	// 読み込んだオブジェクトの解放(allでなければキャッシュ指定のものは残す)
	public void ReleaseAll(bool all)
	{
		List<string> names = new List<string>(_objects.Keys);
		foreach (string name in names) {
			if (all || !_cacheable.Contains(name)) {
				_objects.Remove(name);
			}
		}
		if (all) {
			_cacheable.Clear();
		}
	}

	public void CancelRequestAll()
	{
		_requests.Clear();
		_current = null;
		_www = null;
		_waitRetry = false;
	}

	public void SetDownloadErrorHandle(ErrorHandleMode mode)
	{
		_errorHandle = mode;
	}

	private void Update()
	{
		if (_waitRetry) {
			return;
		}
		if (_current == null) {
			if (_requests.Count == 0) {
				return;
			}
			_current = _requests[0];
			_requests.RemoveAt(0);
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (File.Exists(LocalPath(_current)) || string.IsNullOrEmpty(server)) {
				Finish();
				return;
			}
			_www = new WWW(server.TrimEnd('/') + "/" + _current.path + "/" + _current.name);
		}
		if (_www == null || !_www.isDone) {
			return;
		}
		WWW www = _www;
		_www = null;
		if (string.IsNullOrEmpty(www.error)) {
			string file = LocalPath(_current);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.WriteAllBytes(file, www.bytes);
			Finish();
		}
		else if (IsHttpStatus(www.error) || _errorHandle == ErrorHandleMode.ForceIgnore || _current.ignoreError) {
			Finish();
		}
		else {
			// 通信エラー: retry the same request once the player answers
			_waitRetry = true;
			Request retry = _current;
			SequenceManager.SetErrorWindow((bool res) => {
				_waitRetry = false;
				_current = null;
				_requests.Insert(0, retry);
			}, Localization.instance.Get("ID_MSG_NETWORK_ERROR"), Localization.instance.Get("ID_UI_RETRY"));
		}
	}

	// The server answered with a status (e.g. "404 Not Found"): it has no such file.
	private static bool IsHttpStatus(string error)
	{
		return error.Length > 0 && char.IsDigit(error[0]);
	}

	private void Finish()
	{
		Request req = _current;
		_current = null;
		if (req.isDownloadOnly) {
			return;
		}
		string file = LocalPath(req);
		UnityEngine.Object obj;
		if (req.type == typeof(TextAsset)) {
			obj = File.Exists(file) ? new TextAsset(File.ReadAllText(file)) : null;
		}
		else {
			obj = Resources.Load(req.path + "/" + req.name, req.type);
		}
		if (obj != null) {
			obj.name = req.name;
			_objects[req.name] = obj;
		}
	}

	private static string LocalPath(Request req)
	{
		return Path.Combine(FileLoader.GetDocumentsPath(), req.path, req.name);
	}
}
