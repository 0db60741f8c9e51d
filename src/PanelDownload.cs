/*
 * Runs a user-started download of missing asset bundles as a state machine in _opMode, advanced by
 * Update each frame. The Download button moves Begin to Check, and checkFile then moves to
 * BeginCheck. BeginCheck fetches the master file list and hands the result to updateState.
 * updateState either finishes at Done or queues every missing bundle and enters Download, which
 * draws progress. At each _elapVal step of progress, Download cancels the queue and unloads
 * resources, and Refresh then fetches the list again. DownloadDone retries leftover files up to a
 * fixed count, and disabling the component cancels everything and returns to Begin.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// ダウンロードコンポーネント
/// </summary>
public class PanelDownload : MonoBehaviour {

	/// <summary>
	/// プログレスバー
	/// </summary>
	public UILabel labelProgress;

	/// <summary>
	/// ボタン上テキスト
	/// </summary>
	public UILabel labelButton;

	/// <summary>
	/// プログレスバー
	/// </summary>
	public UISlider slider;

	/// <summary>
	/// ボタン
	/// </summary>
	public GameObject	button;

	/// <summary>
	/// キャラの全ダウンロードボタン
	/// </summary>
	public GameObject				_btnDebugChara;

	/// <summary>
	/// 武器の全ダウンロードボタン
	/// </summary>
	public GameObject				_btnDebugWeapon;

	/// <summary>
	/// モーションの全ダウンロードボタン
	/// </summary>
	public GameObject				_btnDebugMotion;

	/// <summary>
	/// エネミーの全ダウンロードボタン
	/// </summary>
	public GameObject				_btnDebugEnemy;

	/// <summary>
	/// 状態
	/// </summary>
	public enum OperationMode {
		/// <summary>
		/// Begin waits for the button. Check and BeginCheck each last one frame. Checking waits for
		/// the file-list callback, and Stop waits for outstanding loads to drain.
		/// </summary>
		Begin,
		Check,
		BeginCheck,
		Checking,
		Download,
		DownloadDone,
		Stop,
		Refresh,
		Done,
	}

	/// <summary>
	/// 除外するファイルパス
	/// </summary>
	private List<string> _excludePath;

	/// <summary>
	/// リトライカウンタ
	/// </summary>
	private int _nRetryCount;

	/// <summary>
	/// 次リトライまでの時間
	/// </summary>
	private int _waitTime;

	/// <summary>
	/// エレブセット単位の進捗
	/// </summary>
	private float _elapVal = 0.05f;

	/// <summary>
	/// 表示数値
	/// </summary>
	private float _curVal;

	/// <summary>
	/// 状態
	/// </summary>
	private OperationMode _opMode;

	/// <summary>
	/// 初期化
	/// </summary>
	// Use this for initialization
	void Start () {
		// Directory names listed here are skipped by DownloadRequest and passed as the exclusion
		// list to every missing-file query.
		_excludePath = new List<string>();
		_excludePath.Add("Banner");
		_excludePath.Add("RaidBanner");

		// 管理者のみ
		_btnDebugChara.SetActive(false);
		_btnDebugWeapon.SetActive(false);
		_btnDebugMotion.SetActive(false);
		_btnDebugEnemy.SetActive(false);

		InitDownload();
	}

	/// <summary>
	/// ダウンロード中
	/// </summary>
	public bool onDownload
	{
		get
		{
			// BeginCheck and Checking count as downloading, so the list fetch is covered. Refresh,
			// DownloadDone and Stop do not count.
			return _opMode == OperationMode.Download || _opMode == OperationMode.BeginCheck || _opMode == OperationMode.Checking;
		}
	}

	/// <summary>
	/// 終了
	/// </summary>
	void OnDisable () 
	{
		// The cleanup runs only in play mode, not when the component is disabled in the editor.
		if(Application.isPlaying == true)
		{
			AssetBundleManager.Get().KeepShowProgress = false;
			AssetBundleManager.Get().CancelRequestAll();
			NativePlugin.AvoidIdleTimer( false );
			// Restores QueryRetry error handling. updateState switches to ForceIgnore before
			// queuing downloads.
			AssetBundleManager.Get().SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.QueryRetry);

			InitDownload();
		}
	}

	void OnDestroy()
	{
		NativePlugin.AvoidIdleTimer( false );
	}

	/// <summary>
	/// ダウンロードを初期化
	/// </summary>
	private void InitDownload()
	{
		labelProgress.text = "---";
		_opMode = OperationMode.Begin;
		labelButton.text = Localization.instance.Get("ID_UI_START_DOWNLOAD");		//Start download
		slider.sliderValue = 0;
		// Every return to Begin also unloads unused assets and forces a collection. The collect,
		// wait-for-finalizers, collect order also frees objects that were only waiting on
		// finalizers.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
	}

	/// <summary>
	/// ファイル更新チェックを開始
	/// </summary>
	public void checkFile()
	{
		labelProgress.text = Localization.instance.Get("ID_UI_NOW_CHECK");						//checking
		labelButton.text = Localization.instance.Get("ID_UI_NOW_CONFIRM");						//Now confirm ...
		_opMode = OperationMode.BeginCheck;
		NativePlugin.AvoidIdleTimer( true );
		// The retry count restarts only here. Refresh goes to Checking without calling this, so
		// retries add up across refresh cycles.
		_nRetryCount = 0;
	}

	/// <summary>
	/// ダウンロードのリクエスト
	/// </summary>
	/// <param name="files">ファイルパスのリスト</param>
	private void DownloadRequest( List<string> files )
	{
		foreach(string filePath in files)
		{
			// Each path is split into a directory and a file name without its extension. For
			// "Chara/c001.unity3d", pos is 5, dot is 10, dir is "Chara" and file is "c001".
			int pos = filePath.LastIndexOf('/');
			int dot = filePath.LastIndexOf('.');
			string dir = filePath.Substring(0, pos);
			string file = filePath.Substring(pos + 1, dot - (pos + 1));

			// Only an exact match of the whole directory is skipped; for "Banner/x/y.z" the
			// directory is "Banner/x", which is not in the list.
			if(_excludePath.Contains(dir))
			{
				continue;
			}

			// Each request is queued at high priority under a "Bundle/" prefix, with its type
			// worked out from the directory.
			AssetBundleManager.Get().DownloadRequest(daFile.getTypeByPath(dir), "Bundle/" + dir, file, AssetBundleManager.ePriority.High, false);
		}
	}
	
	/// <summary>
	/// ファイルチェックの結果
	/// </summary>
	private void updateState(DP_RESULT res)
	{
		// this == null uses Unity's overloaded comparison, which is true once the component has
		// been destroyed while the request was pending. In that case the callback does nothing.
		DebugUtils.Assert(this != null, "既に別のシーケンスに移っています");
		if(this == null)
		{
			return;
		}
		if (res == DP_RESULT.SUCCESS || res == DP_RESULT.ERR_API_NOT_MODIFIED) {		// ダウンロードをストリーム化したので、APIのステータスが変わることがある
			List<string> infos = DataManager.file.getNonExistFileList(null, null, _excludePath, true);
			if (infos.Count == 0) {
				_opMode = OperationMode.Done;
				labelButton.text = Localization.instance.Get("ID_UI_LATEST_STATUS");			//It latest
				labelProgress.text = "100%";
				slider.sliderValue = 1.0f;
				SetCommonDialog(Localization.instance.Get("ID_MSG_NO_FILE_TO_DOWNLOAD"));		//There is no file now to download.
				return;
			}
			// The error mode stays ForceIgnore until OnDisable restores QueryRetry.
			AssetBundleManager.Get().SetDownloadErrorHandle(AssetBundleManager.ErrorHandleMode.ForceIgnore);
			DownloadRequest(infos);
			_toDown = infos.Count;
			// _curVal starts at the fraction already present. With 200 server files and 50
			// missing, it is 150/200 = 0.75, and this is the baseline for the refresh threshold.
			_curVal = (float)(DataManager.file.serverBundleFiles - infos.Count) / (float)DataManager.file.serverBundleFiles;
			_opMode = OperationMode.Download;
			labelButton.text = Localization.instance.Get("ID_UI_QUIT_DOWNLOAD");
		} else {
			ShowErrorWindow(Localization.instance.Get("ID_MSG_DOWN_FAIL_CAUSE_NETWORK_ERROR"));
		}
	}

	private void ShowErrorWindow(string ErrorMsg)
	{
		// After the UI is reset, Retry in the error dialog restarts at BeginCheck. Cancel leaves
		// the state at Begin.
		SequenceManager.SetErrorWindow(delegate(bool dialog) {
				DebugUtils.Assert(this != null, "既に別のシーケンスに移っています");
				if(this == null)
				{
					return;
				}
				InitDownload();
				if(dialog == true)
				{
					_opMode = OperationMode.BeginCheck;
				}
		}, ErrorMsg + Localization.instance.Get("ID_MSG_STOP_DOWNLOAD"), Localization.instance.Get("ID_UI_RETRY"), Localization.instance.Get("ID_UI_CANCEL2"));
		// Update has no Begin case, so nothing advances while the dialog is open.
		_opMode = OperationMode.Begin;
	}

	private void SetCommonDialog(string msg)
	{
		// The dialog prefab is added under this panel's parent and moved to z -5. Its OK callback
		// only plays a sound and dismisses it.
		GameObject obj = NGUITools.AddChild(this.transform.parent.gameObject, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		obj.name = "Panel_Common";

		Vector3 nextPos = obj.transform.localPosition;
		nextPos.z = -5;
		obj.transform.localPosition = nextPos;
		PanelCommonDialog panel = obj.GetComponent<PanelCommonDialog>();
		panel.SetCommonDialog (delegate(bool ret){
			
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));	// ラムダ式内でMonoBehaviourが消えている可能性があるのでチェック
			if(this == null){
				return;
			}
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");	
			panel.Dismiss(true);
			panel = null;}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
		panel.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
	}

	/// <summary>
	/// Holds the size of the latest queued batch. Together with serverBundleFiles, it turns the
	/// pending-request count into overall progress.
	/// </summary>
	private int _toDown;
	private int _index;
	/// <summary>
	/// 更新処理
	/// </summary>
	void Update () 
	{
		switch(_opMode)
		{
		case OperationMode.Check:
			// Check only calls checkFile, which sets BeginCheck, so the file list is fetched one
			// frame after the button press.
			checkFile();
			break;

		case OperationMode.BeginCheck:
			// Checking is set before the request, so this case runs once. updateState, called back
			// from the request, moves the state on.
			_opMode = OperationMode.Checking;
			
			if(NativePlugin.IsConnectNetwork() == false)
			{
				ShowErrorWindow(Localization.instance.Get("ID_MSG_DOWN_FAIL_CAUSE_NETWORK_ERROR"));
			}
			else
			{
                DataManager.accessor.getMasterFileList(delegate(DP_RESULT res)
			    {
				    updateState(res);
			    }, ErrorRetry.Normal);
            }
			break;
		
		case OperationMode.Download:
			// 全部取得してきたら
			if(AssetBundleManager.Get().GetLoadRequestNum() == 0)
			{
				_opMode = OperationMode.DownloadDone;
				// 次リトライまで１秒以上間を空けたいので設定
				_waitTime = DataManager.getServerTime() + 1;
			}
			else
			{
				// 式をそのまま実行するとfloatである_elapValとの計算で精度が落ちるのでintで計算結果を求める
				int all = DataManager.file.serverBundleFiles;
				// This works out to all minus pending. With all = 200, _toDown = 50 and 20 still
				// pending, complete is 180 and val is 0.9.
				int complete = all - _toDown + (_toDown - AssetBundleManager.Get().GetLoadRequestNum());
				float val = (float)complete / (float)all;
				if(val < 0){ val = 0; }
				if(val > 1.0f){ val = 1.0f; }

				labelProgress.text = (int)(val * 100) + "%";
				slider.sliderValue = val;

				// エレブセット単位でリフレッシュに入る
				if(val > _curVal + _elapVal)
				{
					// 表示数値更新
					_curVal += _elapVal;
					// Progress past _curVal plus _elapVal triggers a refresh. From 0.75 that
					// happens once val exceeds 0.8, and _curVal then rises to 0.8. It rises by a
					// single step even if val jumped further.
					_opMode = OperationMode.Refresh;
					AssetBundleManager.Get().KeepShowProgress = true;
                    // 残りのダウンロードをキャンセル
                    AssetBundleManager.Get().CancelRequestAll();
					// スリープ防止を解除
					NativePlugin.AvoidIdleTimer( false );
					Resources.UnloadUnusedAssets();
					System.GC.Collect();
					System.GC.WaitForPendingFinalizers();
					System.GC.Collect();
					
					// 次リトライまで１秒以上間を空けたいので設定
					_waitTime = DataManager.getServerTime() + 1;
				}

				// ネットワークで接続でなくなったら
				if(NativePlugin.IsConnectNetwork() == false)
				{
                // This check runs after the refresh branch, so on the same frame a lost network
                // overrides Refresh with DownloadDone. _waitTime is set to now, so a retry can
                // follow as soon as server time moves on.
                AssetBundleManager.Get().KeepShowProgress = false;
                // ダウンロードを中止する
                AssetBundleManager.Get().CancelRequestAll();
					
					_opMode = OperationMode.DownloadDone;
					_waitTime = DataManager.getServerTime();
				}
			}
			break;
		
		case OperationMode.DownloadDone:
			// The missing-file list is rebuilt on every frame spent in this state, not cached.
			List<string> infos = DataManager.file.getNonExistFileList(null, null, _excludePath, true);
			if (infos.Count == 0) {
				_opMode = OperationMode.Done;
				labelButton.text = Localization.instance.Get("ID_UI_LATEST_STATUS");
				labelProgress.text = "100%";
				slider.sliderValue = 1.0f;
				SetCommonDialog(Localization.instance.Get("ID_MSG_DOWNLOAD_COMPLETE"));
				NativePlugin.AvoidIdleTimer( false );
				// ダウンロード終わったら念入りにリソース解放
                AssetBundleManager.Get().KeepShowProgress = false;
                AssetBundleManager.Get().CancelRequestAll();
                Resources.UnloadUnusedAssets();
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
				System.GC.Collect();
			}
			// ダウンロード失敗したファイルが残っている場合は設定時間経過後に未ダウンロードリストに追加
			else if(DataManager.getServerTime() > _waitTime)
			{
				// Because of the prefix increment, counts 1 to 4 retry and the fifth pass shows
				// the error, so there are at most four retries. Having no network also goes
				// straight to the error.
				if(++_nRetryCount < 5 && NativePlugin.IsConnectNetwork())
				{
					DownloadRequest(infos);
					_toDown = infos.Count;
					_opMode = OperationMode.Download;
				}
				else
				{
					ShowErrorWindow(Localization.instance.Get("ID_MSG_ERROR_ON_DOWNLOADING"));
					NativePlugin.AvoidIdleTimer( false );
				}
			}
			break;
		
		case OperationMode.Stop:
			// Waits, with no time limit, until the manager reports no pending loads, then resets
			// to Begin.
			NativePlugin.AvoidIdleTimer( false );
			// 最後の一個が終わってから
			if(AssetBundleManager.Get().GetLoadRequestNum() == 0)
			{
				InitDownload();
			}
			break;
		
		case OperationMode.Refresh:
			// リトライの間隔時間が経過したら
			if(DataManager.getServerTime() > _waitTime)
			{
				// 全てのロードが終わっている場合のみ更新
				if(AssetBundleManager.Get().GetLoadRequestNum() == 0)
				{
					NativePlugin.AvoidIdleTimer( true );

					if(NativePlugin.IsConnectNetwork() == true)
					{
						// Goes straight to Checking without calling checkFile, so the labels and
						// retry count are kept.
						_opMode = OperationMode.Checking;
						DataManager.accessor.getMasterFileList(delegate(DP_RESULT res) {
							updateState(res);
						}, ErrorRetry.Normal);
					}
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// ダウンロードボタン
	/// </summary>
	public void Download () {
		// The button acts only in Begin and Download; presses in any other state are ignored.
		switch(_opMode)
		{
			// 更新チェック開始
			case OperationMode.Begin:
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				_opMode = OperationMode.Check;
				break;
				
			// ダウンロード中はキャンセル
			case OperationMode.Download:
				// With nothing pending, the press plays the refusal sound, but the state still
				// switches to Stop.
				if(AssetBundleManager.Get().GetLoadRequestNum() == 0)
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANNOT_TOUCH");
				}
				else
				{
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
				}
				AssetBundleManager.Get().KeepShowProgress = false;
                AssetBundleManager.Get().CancelRequestAll();
				labelButton.text = Localization.instance.Get("ID_UI_NOW_QUIT");
				_opMode = OperationMode.Stop;
				break;
		}
	}
}
