/*
 * Drives the title screen as a per-frame state machine. Update reads _mode, does one step and
 * moves _mode on, while plugin, network and dialog callbacks set _mode when their work ends. The
 * path runs from SDK initialization through the glupgrade update check, SDK login, fetching and
 * choosing a world, a touch to start, game-server login, settings download, user-data refresh and
 * shared asset loading. It ends by changing to the tutorial, a tutorial quest or the map.
 * Asynchronous steps first move _mode to a waiting state that Update leaves idle, so only the
 * callback can advance it.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class SeqTitle : MonoBehaviour
{
	/// <summary>
	/// Steps of the title flow held in _mode. Several waiting states have an empty case or no case
	/// in Update, so frames stay idle until a callback or UI handler assigns the next state.
	/// </summary>
	private enum TitleSeq
	{
		CheckStorage,
		CheckStorageWait,
		StartEntry,
		WaitEntry,
		RemoveDialog,
		CheckAgreement,
		CheckTransAccount,
		OnTransAccount,
		LoginRequest,
		WaitResponse,
		QueryRetry,
		WaitUserData,
		LoginOK,
		SendMessageCounter,
		DataDownload,
		DataDownloadWait,
		DataDownloadOK,
		CheckReward,
		CheckRewardWait,
		CommonDownload,
		WaitCommonDownload,
		StartGame,
		Terminate,
		MarketInit,
		MarketInitWait,
		iOSAd,
		iOSAdWait,
		AndUpdate,
		AndUpdateWait,
		MarketLogin,
		MarketLoginWait,
		WorldListReq,
		WorldListReqWait,
		WorldSelect,
		WorldSelectWait,
	}

	/// <summary>
	/// Which world-select view is showing: the chosen world (_worldView1) or the full list
	/// (_worldView2). UpdateWorldSelect switches on it.
	/// </summary>
	public enum WorldViewState
	{
		view_selected,
		view_list,
	}

	public GameObject _nullTouchScreen;
	public GameObject _nullDebugButtons;
	public GameObject _btnTransfer;
	public GameObject _btnWebTest;
	public GameObject _progressBar;
	public GameObject _worldSelect;
	public GameObject _worldView1;
	public GameObject _worldView2;
	public GameObject _worldGrid;

	/// <summary>
	/// Instance of the selected-world prefab, created on the first SetSelectedWorld call and reused
	/// after that.
	/// </summary>
	GameObject _curSelectedItem = null;
	/// <summary>
	/// One list item per world, built on the first SetWorldList call; item i matches _worldInfo[i]
	/// and is named i.
	/// </summary>
	List<GameObject> _curWorldList = null;
	public UISlider _progressSlider;
	public UILabel _waitMessage;
	public UILabel _txtVersion ;
	public UILabel _txtYourID ;
	public UILabel _txtUUID ;
	public UILabel _sdkMessage;
	public GameObject _nullDialog ;
	public GameObject _loadMessageObject ;
	readonly int NeedStorageSize = 200;

	/// <summary>
	/// World currently chosen. CheckDefaultServer and onChangedWorld replace it, and onWorldSelect
	/// reads it to set the area and the server host.
	/// </summary>
	worldInfo	_curInfo	= new worldInfo();

	/// <summary>
	/// Becomes true once the update check passes, through RunUpdate code 0 or a successful MD5
	/// check. Until then OnApplicationPause stops the upgrade and reruns it on resume.
	/// </summary>
	bool		_checkUpdateDone = false;
	TitleSeq	_mode;
	WorldViewState _worldVeiwState;
	/// <summary>
	/// True when an existing account continues. It makes DataDownloadOK refresh all user data, and
	/// the settings download is built with its negation.
	/// </summary>
	bool		_isContinue;
	bool 		_checkTransAccount ;
	bool 		_isTransAccount ;
	TutorialManager.TutorialStep	_tutorialStep ;
	SettingFiles _settings ;
	/// <summary>
	/// Gate for OnTouchScreen: armed in StartEntry and cleared by the first tap or by the transfer
	/// dialog, so extra taps are ignored.
	/// </summary>
	bool _enableNextSequence ;

	PanelTransAccount _panelTransAcnt ;
	PanelAgreement	_panelAgreement ;
	PanelCommonDialog _panelPurchaseInfo ; 
	TextAsset	_tipsText;

    /// <summary>
    /// Hides every title control except the background, shows the stored ID, and runs CheckVersion
    /// before anything reads cached files. It then starts the title music, resets the account flags
    /// and sets the session ID to INVALID.
    /// </summary>
    void Start()
    {
        _nullTouchScreen.SetActive( false );
		_nullDebugButtons.SetActive( false );

		_btnTransfer.SetActive( false );		//コードは残しておくが、OB中は使用封印
		_btnWebTest.SetActive( false );
		_waitMessage.cachedGameObject.SetActive( false );

		// On the first frame, Update passes from CheckStorage straight to MarketInit.
		_mode = TitleSeq.CheckStorage;
		_worldVeiwState = WorldViewState.view_selected;

		_waitMessage.text = string.Empty;
		_waitMessage.cachedGameObject.SetActive( false );
		_txtVersion.text = "ver " + AppInit.relVersion ;

		string myID = PlayerPrefs.GetString( "YourID" + TalrorixPlugin.PlayerPref , string.Empty );
		_txtYourID.text = myID ;
		CheckVersion() ;

		SoundManager.SetSavedVolume() ;
		SoundManager.GetBgmPlayer().Play ( "BGM_TITLE" ) ;

		_tutorialStep = TutorialManager.TutorialStep.Max ;
		_isContinue	= false ;
		_checkTransAccount = false ;
		_isTransAccount = false ;
		_enableNextSequence = false ;
		_panelTransAcnt = null ;

		DataManager.session.setSID( "INVALID" ) ;

	}

	/// <summary>
	/// Deletes cached data files when the stored version hash differs from the current one. The
	/// hash comes from NativePlugin.HMACSHA1 over a device-model string and the release version, so
	/// a change of either, or a first run with no stored key, triggers deletion. Only top-level
	/// files in the documents folder that match the four patterns are removed.
	/// </summary>
	void CheckVersion()
	{
		bool isClear = false;

		string versionKey = "AppVer" + TalrorixPlugin.PlayerPref;
		// A null deviceModel falls back to a fixed id, so a hash is always built.
		string id = (SystemInfo.deviceModel != null) ? "CC" + SystemInfo.deviceModel + "VC" : "CC___VC";
		string appVer = NativePlugin.HMACSHA1(id, AppInit.relVersion);

		if (!PlayerPrefs.HasKey(versionKey)) {
			isClear = true;
		} else {
			string saveAppVer = PlayerPrefs.GetString(versionKey);
			if (saveAppVer != appVer)
				isClear = true;
		}

		if (isClear) {
			string[] files = System.IO.Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.data2*", System.IO.SearchOption.TopDirectoryOnly);

			foreach (string file in files) {
				System.IO.File.Delete(file);
			}

			files = System.IO.Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.data*", System.IO.SearchOption.TopDirectoryOnly);

			foreach (string file in files) {
				System.IO.File.Delete(file);
			}

			files = System.IO.Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.bin*", System.IO.SearchOption.TopDirectoryOnly);

			foreach (string file in files) {
				System.IO.File.Delete(file);
			}

			files = System.IO.Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.dat*", System.IO.SearchOption.TopDirectoryOnly);

			foreach (string file in files) {
				System.IO.File.Delete(file);
			}

			// The new hash is stored only after the deletions, so deletion happens once per
			// version or device change.
			PlayerPrefs.SetString(versionKey, appVer);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Resets static state kept by other sequences so the next session starts clean; map statics
	/// are kept while in the tutorial.
	/// </summary>
	void InitStaticVariables()
	{
		if (!SequenceManager.IsTutorial()) {
			SeqMap.ClearMapStaticValues ();
		}
		SeqReward.ClearNewCardList() ;
		SeqPresent.ClearPresentCounts() ;
		SeqOption.ClearStaticValues() ;
		SeqCompose.ClearComposeData() ;

		PartyManager.InitSortType() ;
	}

	void OnApplicationPause(bool pause)
	{
		// Pausing only matters until the SDK update check has finished. On resume an update that
		// was running is rerun from AndUpdate, because the upgrade was stopped on pause.
		if (!_checkUpdateDone) {
			if (pause) {
				TalrorixPlugin.StopUpgrade();
			} else if (_mode == TitleSeq.AndUpdateWait) {
				_mode = TitleSeq.AndUpdate;
				_waitMessage.text = string.Empty;
				_waitMessage.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Runs only while the PushRecover key is absent. It sets that key, turns on the full-recover
	/// notification flag and sends it to the server with an empty callback, then deletes top-level
	/// *.dat files. Each delete has its own try/catch, so one failure is logged and the rest still
	/// go. It is called from the updateAllData callback, before the account-transfer branch may
	/// overwrite PushRecover.
	/// </summary>
	private void CheckVersionUpSettings()
	{
		// プッシュ設定の初期化
		if ( PlayerPrefs.HasKey( "PushRecover" + TalrorixPlugin.PlayerPref ) == false )
		{
			PlayerPrefs.SetInt( "PushRecover" + TalrorixPlugin.PlayerPref , 1 ) ;
			DataManager.user.player.SetOptionFlag( OPTION_FLAGS.NOTIFY_FULL_RECOVER , true ) ;
			DataManager.accessor.updateOptionFlag( res => {
			} );


			// バージョンアップ時に絶対残しておいてはいけないバイナリの削除
			string[] files = System.IO.Directory.GetFiles( FileLoader.GetDocumentsPath() , "*.dat" , System.IO.SearchOption.TopDirectoryOnly ) ;
			foreach ( string file in files )
			{
				try
				{
					File.Delete( file );
				}
				catch ( Exception e )
				{
					DebugUtils.LogError( "FileDelete Failed:" + file + "(" + e.ToString() + ")" );
				}
			}
		}
	}


	void Update()
	{
		// str and tick are shared by the two dot-animation cases.
		string str = string.Empty;
		long tick = 0;
		switch ( _mode )
		{
		// No storage check is made here; the flow goes straight to SDK initialization.
		case TitleSeq.CheckStorage:
			_mode = TitleSeq.MarketInit;
			break;

		// Touch-to-start screen, reached after world selection, a login error, a declined
		// agreement or a closed transfer panel. It resets the account flags so a previous attempt
		// leaves nothing behind, and it arms _enableNextSequence for OnTouchScreen.
		case TitleSeq.StartEntry:
			_nullTouchScreen.SetActive( true );
			_waitMessage.cachedGameObject.SetActive( false );

			_isContinue = false ;
			_checkTransAccount = false ;
			_isTransAccount = false ;
			_enableNextSequence = true ;
			_mode = TitleSeq.WaitEntry;
			break;

		case TitleSeq.WaitEntry:
				// The back key, while no block flag is set, asks whether to quit; the native alert
				// replies by sending QuitCallback to this object by name.
				if ( SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() )
				{
					NativePlugin.ShowAlert2( Localization.instance.Get( "ID_UI_CONFIRM" ) , Localization.instance.Get( "ID_UI_EXIT_GAME" ) , Localization.instance.Get( "ID_UI_YES" ) , Localization.instance.Get( "ID_UI_NO" ) , gameObject.name , "QuitCallback" );
				}
			break;

		// Reached from OnTouchScreen; hides the touch layer and chooses between the transfer
		// dialog and a direct login.
		case TitleSeq.RemoveDialog:
			_nullTouchScreen.SetActive( false );
			_nullDebugButtons.SetActive( false );
			_mode = _checkTransAccount ? TitleSeq.CheckTransAccount : TitleSeq.LoginRequest ;
			break;
		case TitleSeq.CheckTransAccount:
			// ここで引継ぎダイアログを出す
			_enableNextSequence = false ;
			// The panel is created only when no reference is held; CloseTransAccountPanel clears
			// the reference, so the next visit builds a fresh one.
			if ( _panelTransAcnt == null )
			{
				UnityEngine.GameObject obj = NGUITools.AddChild( _nullDialog , Resources.Load( "2D/Prefab/Common/Panel_TransAccount" ) as GameObject ) ;
				_panelTransAcnt = obj.GetComponent<PanelTransAccount>() ;
			}
			_panelTransAcnt.Initialize( gameObject ) ;
			_mode = TitleSeq.OnTransAccount ;
			break ;


		// Starts the game-server login; OnLoginResult then chooses between LoginOK and QueryRetry.
		case TitleSeq.LoginRequest:
			_waitMessage.cachedGameObject.SetActive( true );
			SequenceManager.ShowProgressIcon( true ) ;
			DataManager.accessor.startLogin( OnLoginResult ) ;
			_mode = TitleSeq.WaitResponse ;
			break;

		case TitleSeq.WaitResponse:
			{
				str = Localization.instance.Get( "ID_UI_LOGIN" ) ;
				// DateTime ticks are 100 ns, so dividing by 1,000,000 counts tenths of a second,
				// and % 3 cycles 0, 1, 2 every 0.3 s. For tick 1 the loop appends two dots and one
				// full-width space, which keeps the label width fixed.
				tick = ( System.DateTime.Now.Ticks/1000000 ) % 3 ;
				for ( int i = 0; i < 3; ++i )
				{
					if ( i <= tick )
					{
						str += "・" ;
					}
					else
					{
						str += "　" ;
					}
				}
				_waitMessage.text = str ;
			}
			break ;

		case TitleSeq.QueryRetry:
			// エラーボタンが押されるのを待つ
			break;

		// LoginOK, SendMessageCounter and CheckReward only pass through, one frame each.
		case TitleSeq.LoginOK:
			_mode = TitleSeq.SendMessageCounter;
			break;

		case TitleSeq.SendMessageCounter:
			_mode = TitleSeq.DataDownload ;
			break;

		// Shows the progress bar and starts SettingFiles with !_isContinue. AvoidIdleTimer(true)
		// here is paired with AvoidIdleTimer(false) in DataDownloadOK.
		case TitleSeq.DataDownload:
			_waitMessage.cachedGameObject.SetActive( false ) ;
			_progressBar.SetActive( true ) ;
			_progressSlider.sliderValue = 0.0f ;
			_mode = TitleSeq.DataDownloadWait ;
			_settings = new SettingFiles( !_isContinue ) ;
			NativePlugin.AvoidIdleTimer( true ) ;
			break;

		case TitleSeq.DataDownloadWait:
			// Progress is read before this frame's Update, so it lags by one step; for example, 3
			// of 12 steps shows 0.25.
			_progressSlider.sliderValue = (float)_settings.stepNow / (float)_settings.stepMax ;
			if ( _settings.Update() == SettingFiles.State.Done )
			{
				_mode = TitleSeq.DataDownloadOK;
				_progressBar.SetActive( false );
			}
			break ;

		case TitleSeq.DataDownloadOK:
			DataManager.ClearProgress() ;
			NativePlugin.AvoidIdleTimer( false ) ;

			// A continuing player refreshes all user data. _mode sits in WaitUserData, which has
			// no case, until the callback sets CheckReward.
			if ( _isContinue )
			{
				_mode = TitleSeq.WaitUserData;
				DataManager.accessor.updateAllData( ( result ) =>
				{
					// Unity's == reports a destroyed object as null, so the callback returns if
					// the title was torn down before the response arrived.
					DebugUtils.Assert( this != null , Localization.instance.Get( "ID_DEBUG_LABMDA" ) ) ;
					if ( this == null )
					{
						return ;
					}

					CheckVersionUpSettings() ;


					// After an account transfer, the local per-account prefs are cleared and the
					// push settings are copied from the server's option flags.
					if ( _isTransAccount )
					{
						ClearPlayerPref() ;

						// 引継ぎ時はゲーム側の設定を受け継ぎ
						PlayerPrefs.SetInt( "PushEnable" + TalrorixPlugin.PlayerPref , DataManager.user.player.CheckOptionFlag( OPTION_FLAGS.USE_PUSH_NOTIFY  ) ? 1 : 0 ) ;
						PlayerPrefs.SetInt( "PushRaid" + TalrorixPlugin.PlayerPref , DataManager.user.player.CheckOptionFlag( OPTION_FLAGS.NOTIFY_RAID_RESCUE  ) ? 1 : 0 ) ;
						PlayerPrefs.SetInt( "PushRecover" + TalrorixPlugin.PlayerPref , DataManager.user.player.CheckOptionFlag( OPTION_FLAGS.NOTIFY_FULL_RECOVER  ) ? 1 : 0 ) ;
					}

					int open_ID = 0 ;
					// open_id is shown only when it parses as an int. The "#,0" format adds group
					// separators for the current culture, so 1234567 becomes ID:1,234,567. The
					// value is also saved, so Start shows it on the next launch.
					if ( int.TryParse( DataManager.user.player.open_id,out open_ID ) )
					{
						string saveID = "ID:" + open_ID.ToString("#,0") ;
						PlayerPrefs.SetString( "YourID" + TalrorixPlugin.PlayerPref , saveID ) ;
						_txtYourID.text = saveID ;
					}

					// In the tutorial, the server's tutorial value sets _tutorialStep, which
					// StartGame uses to choose where to go.
					if ( SequenceManager.IsTutorial() )
					{
						_tutorialStep = (TutorialManager.TutorialStep)DataManager.user.player.tutorial ;
						TutorialManager.StartTutorial( false ) ;
					}
					_mode = TitleSeq.CheckReward ;
				} );
			}
			else
			{
				_mode = TitleSeq.CheckReward ;
			}
			break;

		case TitleSeq.CheckReward:
			_mode = TitleSeq.CommonDownload ;
			break ;

		// Loads the BGM table; WaitCommonDownload then waits for the asset bundle queue to drain.
		case TitleSeq.CommonDownload:
			SoundManager.GetBgmPlayer().loadBGMTable() ;
			_mode = TitleSeq.WaitCommonDownload ;
			break ;

		case TitleSeq.WaitCommonDownload:
			// Waits while any load request is pending, then warms all shaders once before the
			// scene change.
			if ( AssetBundleManager.Get().GetLoadRequestNum() <= 0 )
			{
				//シェーダーロード
				Shader.WarmupAllShaders();
				_mode = TitleSeq.StartGame ;
			}
			break ;

		// _tutorialStep keeps the Max value from Start unless the tutorial branch above set it.
		// Steps before StartMap resume the tutorial; anything else goes to the map.
		case TitleSeq.StartGame:
			SoundManager.GetBgmPlayer().FadeOut( 0.5f ) ;
			SequenceManager.ShowProgressIcon( false ) ;
			if ( _tutorialStep < TutorialManager.TutorialStep.StartMap )
			{
				// チュートリアルクエストかを判定
				if ( _tutorialStep == TutorialManager.TutorialStep.TutorialQuest_1 || _tutorialStep == TutorialManager.TutorialStep.TutorialQuest_2 )
				{
					StartTutorialQuest() ;
				}
				else
				{
					string seqName = TutorialManager.GetTutorialSeqName( _tutorialStep ) ;
					TransitionType	tt = TransitionType.Fade ;
					// The very first tutorial step also wipes the local prefs, so a new tutorial
					// run inherits no old settings.
					if ( _tutorialStep == TutorialManager.TutorialStep.StartEntry )
					{
						ClearPlayerPref() ;
						tt = TransitionType.FadeWait ;
					}
					else if ( _tutorialStep == TutorialManager.TutorialStep.UserNameEntry || _tutorialStep == TutorialManager.TutorialStep.IntroEnd )
					{
						tt = TransitionType.FadeWait ;
					}
					SequenceManager.ChangeSequence( seqName , tt ) ;
				}
			}
			else
			{
				// _areaID must parse as an int here; onWorldSelect set it from the chosen world's
				// area_code.
				NativePlugin.SetUserInfo( int.Parse( TalrorixPlugin._areaID ) , DataManager.user.player.name , TalrorixPlugin._extendInfo ) ;
				SequenceManager.ChangeSequence( "Map" , TransitionType.FadeWait ) ;
			}
			// Terminate has no case, so Update does nothing more; InitStaticVariables runs after
			// the sequence change is requested.
			_mode = TitleSeq.Terminate ;
			InitStaticVariables() ;
			break ;
			
		case TitleSeq.MarketInit:
			// _mode moves to the waiting state before the call, so a callback that runs inside
			// Initialize is not overwritten by a later assignment.
			_mode = TitleSeq.MarketInitWait;
			_sdkMessage.text = string.Empty;
			// Result 0 goes to the update check, 1 logs out and then logs in again, and 3 skips
			// the update and login and goes to the world list. Any other code destroys the plugin
			// and leaves _mode in MarketInitWait.
			TalrorixPlugin.Initialize(delegate(int ret1, string msg1) {
				switch (ret1)
				{
				case 0:
					_mode = TitleSeq.iOSAd;
					break;
				case 1:
					// A failed logout destroys the plugin; a successful one changes to TitleTop
					// and retries the SDK login.
					TalrorixPlugin.Logout(delegate(int ret2, string msg2) {
						if (ret2 != 0) {
							TalrorixPlugin.Destroy();
						} else {
							SequenceManager.ChangeSequence("TitleTop");
							_mode = TitleSeq.MarketLogin;
						}
					});
					break;
				case 3:
					SequenceManager.ChangeSequence("TitleTop");
					_mode = TitleSeq.WorldListReq;
					break;
				default:
					TalrorixPlugin.Destroy();
					break;
				} 
			});

			break;

		case TitleSeq.MarketInitWait:
			// Same dot animation as WaitResponse, written to the SDK label.
			str = Localization.instance.Get( "ID_UI_MARKET_INITIALIZE" ) ;
			tick = ( System.DateTime.Now.Ticks/1000000 ) % 3 ;
			for ( int i = 0; i < 3; ++i )
			{
				if ( i <= tick )
				{
					str += "・" ;
				}
				else
				{
					str += "　" ;
				}
			}
			_sdkMessage.text = str ;
			break;

		case TitleSeq.iOSAd:

			// Registers the seven glupgrade callbacks before AndUpdate starts the run, so download
			// progress and the MD5 result reach this object.
			glupgrade.gluInit();
			glupgrade.getCallback()._onDownloadStart = onDownloadStart;
			glupgrade.getCallback()._onDownloadChange = onDownloadChange;
			glupgrade.getCallback()._onDownloadFinish = onDownloadFinish;
			glupgrade.getCallback()._onDownloadCancel = onDownloadCancel;
			glupgrade.getCallback()._onMD5CheckStart = onMD5CheckStart;
			glupgrade.getCallback()._onMD5CheckFinish = onMD5CheckFinish;
			glupgrade.getCallback()._onError = onError;

			_mode = TitleSeq.AndUpdate;

			break;
			
		case TitleSeq.iOSAdWait:
			break;

		case TitleSeq.AndUpdate:
			{
				// The waiting state is set first, so a RunUpdate callback's assignment stands.
				// Code 0 ends the check and moves to login; 1 and 2 only hide the message and
				// leave progress to the glupgrade callbacks. Codes 3 to 7 and -103001 show msg and
				// retry AndUpdate when OK is pressed, and any other code changes nothing.
				_mode = TitleSeq.AndUpdateWait;
				TalrorixPlugin.RunUpdate(delegate(int code, string msg) {
					switch (code)
					{
					case 0:
						_checkUpdateDone = true;
						_mode = TitleSeq.MarketLogin;
						break;
						
					case 1:
					case 2:
						_waitMessage.text = string.Empty;
						_waitMessage.gameObject.SetActive(false);
						break;
					case 3:
					case 4:
					case 5:
					case 6:
					case 7:
					case -103001:
						_waitMessage.text = string.Empty;
						_waitMessage.gameObject.SetActive(false);
						SequenceManager.SetErrorWindow (delegate(bool res) {
							// Only a true result retries; otherwise _mode stays in AndUpdateWait.
							if (res) {
								DebugUtils.Assert( this != null , "在Lambda演算中对象无效" ) ;
								if ( this == null )
								{
									return ;
								}

								SoundManager.GetSePlayer().PlaySE("SE_FIX");
								_mode = TitleSeq.AndUpdate;

							}
						}, msg, Localization.instance.Get("ID_UI_OK2"), null);
						break;
					}
				});
				break;
			}
			
		case TitleSeq.AndUpdateWait:
			break;
	
		case TitleSeq.MarketLogin:
			{
				// Code 0 goes on to the world list, and the three listed codes retry login on the
				// next frame. Any other code leaves _mode in MarketLoginWait.
				_mode = TitleSeq.MarketLoginWait;
				_sdkMessage.text = string.Empty;
				TalrorixPlugin.Login(delegate(int ret, string msg) {
					_sdkMessage.text = string.Empty;
					switch (ret)
					{
					case 0:
						_mode = TitleSeq.WorldListReq;
						break;
					case -10862711:
					case -10862708:
					case -100:
						_mode = TitleSeq.MarketLogin;
						break;
					}
				});
				break;
			}
			
		case TitleSeq.MarketLoginWait:
			break;
	
		case TitleSeq.WorldListReq:
			// A non-OK result requests the list again on the next frame, with no delay between
			// attempts.
			_mode = TitleSeq.WorldListReqWait;
			DataManager.accessor.getWorldList(ret => {
				_mode = ret == DP_RESULT.OK ? TitleSeq.WorldSelect : TitleSeq.WorldListReq;
			});
			break;

		case TitleSeq.WorldListReqWait:
			break;

		// Shows the world panel, picks the starting world, fills the current view, and then waits
		// for onWorldSelect.
		case TitleSeq.WorldSelect:
			_worldSelect.SetActive(true);
			CheckDefaultServer();
			UpdateWorldSelect();
			_mode = TitleSeq.WorldSelectWait;

			break;

		case TitleSeq.WorldSelectWait:
			break;

		}
	}


	/// <summary>
	/// Result of the agreement. Accepting stores ReadAgreement=1 and continues as RemoveDialog
	/// does. Declining shows ID_DESC_AGREEMENT in a dialog whose Back button returns to StartEntry.
	/// </summary>
	public void CloseAgreementMessage( bool accept )
	{
		if ( accept )
		{
			_mode = _checkTransAccount ? TitleSeq.CheckTransAccount : TitleSeq.LoginRequest ;
			PlayerPrefs.SetInt( "ReadAgreement" + TalrorixPlugin.PlayerPref , 1 ) ;
		}
		else
		{
			UnityEngine.GameObject obj = NGUITools.AddChild( _nullDialog , Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
			PanelCommonDialog _checkDialog = obj.GetComponent<PanelCommonDialog>();
			string message = Localization.instance.Get( "ID_DESC_AGREEMENT" ) ;

			_checkDialog.SetCommonDialog( (res) => {
				DebugUtils.Assert( this != null , Localization.instance.Get( "ID_DEBUG_LABMDA" ) ) ;
				if ( this == null )
				{
					return ;

				}

				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_checkDialog.Dismiss( true );

				_mode = TitleSeq.StartEntry;

			} , PanelCommonDialog.TitleType.None , string.Empty , message , true , false ) ;
			_checkDialog.SetOKButtonTxt( Localization.instance.Get( "ID_UI_BACK" ) ) ;

		}
	}

	// チュートリアルクエストを開始する
	void StartTutorialQuest() 
	{
		// Enters the main quest TutorialManager._tutorialQuestID with no helper; the progress icon
		// stays up until the response.
		DataManager.battle.selectedHelper = null ;
		SequenceManager.ShowProgressIcon( true ) ;
		DataManager.accessor.questEntry( result => {
			SequenceManager.ShowProgressIcon( false ) ;
			DebugUtils.Assert( this != null , Localization.instance.Get( "ID_DEBUG_LABMDA" ) ) ;
			if ( this == null )
			{
				return ;

			}

			// A failure throws an exception with the message ReturnToTitle instead of changing
			// _mode.
			if ( result != DP_RESULT.OK )
			{
				// エラーは戻る
				throw new Exception( "ReturnToTitle" ) ;
			}
			PanelTown._setQuestEffect = true ;
			PanelAreaMap._setRouteOpenEffect = true ;

			// A quest with a drama plays it through the Event sequence first; otherwise the flow
			// goes straight to SelectBattle.
			if ( DataManager.battle.hasDrama )
			{
				SeqEvent.SetDramaInfo( DataManager.battle.drama.dramaID , DataManager.battle.drama.chapter , false , DataManager.battle.drama ) ;
				SequenceManager.ChangeSequence( "Event" , TransitionType.FadeWait ) ;
			}
			else
			{
				SequenceManager.ChangeSequence( "SelectBattle" , TransitionType.FadeWait ) ;
			}
		}
		, QuestType.Main , TutorialManager._tutorialQuestID );
	}

	/// <summary>
	/// Unloads unused assets and forces a garbage collection when the title object is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	/// <summary>
	/// Login callback. Success needs both OK and no pending soft update. On failure, the message is
	/// ID_MSG_LOGIN_FAIL followed by ID_MSG_NETWORK_ERROR_DESC3 with the numeric result code filled
	/// in.
	/// </summary>
	public void OnLoginResult( DP_RESULT result )
	{
		if ( result == DP_RESULT.OK && !AppInit.needSoftUpdate )
		{
			DataManager.session.news = string.Empty ;
			_mode = TitleSeq.LoginOK ;
		}
		else
		{
			SequenceManager.ShowProgressIcon( false ) ;

			string 	errorMsg = Localization.instance.Get( "ID_MSG_LOGIN_FAIL" ) ;
			errorMsg += StrFormat.Replace( Localization.instance.Get( "ID_MSG_NETWORK_ERROR_DESC3" ) , new string[]{ ((int)result).ToString() } ) ;
			bool	needUpdate = false ;
			// A needed soft update replaces the result with ERR_API_INVALID_VERSION, so this
			// branch runs even when the login itself returned OK.
			if ( AppInit.needSoftUpdate )
			{
				result = DP_RESULT.ERR_API_INVALID_VERSION ;
			}
			// A server error replaces the whole message with the one AppInit stored, which is then
			// cleared so it is not shown twice. Only the invalid-version case turns the button
			// into Update and opens market_url.
			if ( WebClient.isServerError( result ) )
			{
				errorMsg = AppInit.serverErrorMsg ;
				AppInit.serverErrorMsg = string.Empty ;

				if ( result == DP_RESULT.ERR_API_INVALID_VERSION )
				{
					needUpdate = true ;
				}
			}

			SequenceManager.SetErrorWindow( ( res ) =>
			{
				DebugUtils.Assert( this != null , Localization.instance.Get( "ID_DEBUG_LABMDA" ) ) ;
				if ( this == null )
				{
					return ;

				}

				SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" ) ;
				if ( needUpdate )
				{
					Application.OpenURL( DataManager.environment.market_url ) ;
				}
				// Whatever the error, pressing the button returns to the touch screen.
				_mode = TitleSeq.StartEntry;
			},
			errorMsg, needUpdate ? Localization.instance.Get( "ID_UI_UPDATE" ) : Localization.instance.Get( "ID_UI_OK" ), null );


			// QueryRetry does nothing until the error button is pressed.
			_mode = TitleSeq.QueryRetry;
		}
	}

	/// <summary>
	/// Removes local per-account settings. These are the area timer keys for every area in
	/// DataManager.map, the capped-area mark, the conquest stage, and the party names for each of
	/// the _maxPartySetNum slots. The card sort and filter keys also go, each with its _Conquest
	/// variant, and then the default volume is restored. Some keys include
	/// TalrorixPlugin.PlayerPref and some do not.
	/// </summary>
	void ClearPlayerPref()
	{
		// AreaMapの残り時間情報消去
		if ( DataManager.map != null )
		{
			daAreaInfo[] areas = DataManager.map.getAreas() ;
			if ( areas != null )
			{
				foreach ( daAreaInfo area in areas )
				{
					// For area 12 the key is "LastFrom" + PlayerPref + "12"; LastTo and LastRatio
					// follow the same pattern.
					string key = "LastFrom" + TalrorixPlugin.PlayerPref + area.areaId.ToString() ;
					if ( PlayerPrefs.HasKey( key ) )
					{
						PlayerPrefs.DeleteKey( key ) ;
					}

					key = "LastTo" + TalrorixPlugin.PlayerPref + area.areaId.ToString() ;
					if ( PlayerPrefs.HasKey( key ) )
					{
						PlayerPrefs.DeleteKey( key ) ;
					}

					key = "LastRatio" + TalrorixPlugin.PlayerPref + area.areaId.ToString() ;
					if ( PlayerPrefs.HasKey( key ) )
					{
						PlayerPrefs.DeleteKey( key ) ;
					}
				}
			}
		}
		// UnitCap済みマークをクリア
		if ( PlayerPrefs.HasKey( "CappedArea" + TalrorixPlugin.PlayerPref ) )
		{
			PlayerPrefs.DeleteKey( "CappedArea" + TalrorixPlugin.PlayerPref ) ;
		}
		
		// 征服状態クリア
		if ( PlayerPrefs.HasKey( "ConquestStageNum" ) )
		{
			PlayerPrefs.DeleteKey( "ConquestStageNum" ) ;
		}

		// パーティリストの名称クリア
		for ( int i = 0 ; i < PartyManager._maxPartySetNum ; i++ )
		{
			if ( PlayerPrefs.HasKey("PartyName" + i) )
			{
				PlayerPrefs.DeleteKey( "PartyName" + i ) ;
			}
			if ( PlayerPrefs.HasKey("ConquestPartyName"+i) )
			{
				PlayerPrefs.DeleteKey( "ConquestPartyName" + i ) ;
			}
		}

		// カード表示ソートクリア
		string key2 = string.Empty ;
		for ( int i = 0 ; i < (int)CardSortType.Max ; ++i )
		{
			key2 = "CardSortNormal_" + TalrorixPlugin.PlayerPref + i ;
			if ( PlayerPrefs.HasKey( key2 ) )
			{
				PlayerPrefs.DeleteKey( key2 ) ;
			}

			if ( PlayerPrefs.HasKey( key2 + "_Conquest" ) )
			{
				PlayerPrefs.DeleteKey( key2 + "_Conquest" ) ;
			}
		}

		// カードフィルタークリア
		for ( int i = 0 ; i < (int)CharaBoolProperty.Max ; ++i )
		{
			key2 = "CardFilter_" + i ;
			if ( PlayerPrefs.HasKey( key2 ) )
			{
				PlayerPrefs.DeleteKey( key2 ) ;
			}

			if ( PlayerPrefs.HasKey( key2 + "_Conquest" ) )
			{
				PlayerPrefs.DeleteKey( key2 + "_Conquest" ) ;
			}
		}

		// サウンドもとに戻そう
		SoundManager.SetDefaultVolume() ;

	}

	void OnClickNewGame()
	{
	}

	/// <summary>
	/// Removes the Bundle folder recursively, then top-level documents files that match each of the
	/// six extension patterns.
	/// </summary>
	void OnClickBundleClear()
	{
		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" ) ;
		if ( Directory.Exists( FileLoader.GetDocumentsPath() + "/Bundle" ) )
		{
			Directory.Delete( FileLoader.GetDocumentsPath() + "/Bundle" , true ) ;
		}

		string[] files2 = System.IO.Directory.GetFiles( FileLoader.GetDocumentsPath() , "*.dat" , System.IO.SearchOption.TopDirectoryOnly );
		string[] files3 = System.IO.Directory.GetFiles( FileLoader.GetDocumentsPath() , "*.bin" , System.IO.SearchOption.TopDirectoryOnly );
		string[] files4 = System.IO.Directory.GetFiles( FileLoader.GetDocumentsPath() , "*.data" , System.IO.SearchOption.TopDirectoryOnly );
		string[] files5 = System.IO.Directory.GetFiles( FileLoader.GetDocumentsPath() , "*.data2" , System.IO.SearchOption.TopDirectoryOnly );
		string[] files6 = System.IO.Directory.GetFiles( FileLoader.GetDocumentsPath() , "*.data3" , System.IO.SearchOption.TopDirectoryOnly );
		string[] files7 = System.IO.Directory.GetFiles( FileLoader.GetDocumentsPath() , "*.data4" , System.IO.SearchOption.TopDirectoryOnly );
		foreach (string file in files2)
		{
			System.IO.File.Delete(file);
		}
		foreach (string file in files3)
		{
			System.IO.File.Delete(file);
		}
		foreach (string file in files4)
		{
			System.IO.File.Delete(file);
		}
		foreach (string file in files5)
		{
			System.IO.File.Delete(file);
		}
		foreach (string file in files6)
		{
			System.IO.File.Delete(file);
		}
		foreach (string file in files7)
		{
			System.IO.File.Delete(file);
		}
	}

	void OnClickTransfer()
	{
	}

	/// <summary>
	/// Result of the transfer panel. Starting logs in as a continuing, transferred account, which
	/// makes DataDownloadOK copy the push settings; cancelling returns to StartEntry. The reference
	/// is dropped in both cases.
	/// </summary>
	void CloseTransAccountPanel( bool startGame )
	{
		if ( startGame )
		{
			_mode = TitleSeq.LoginRequest ;
			_isContinue = true ;
			_isTransAccount = true ;
		}
		else
		{
			_mode = TitleSeq.StartEntry ;
		}
		_panelTransAcnt = null ;
	}
	
	/// <summary>
	/// Tap on the title screen. _enableNextSequence is cleared first, so a double tap counts once;
	/// the tap then marks the session as continuing and leaves the rest to RemoveDialog.
	/// </summary>
	void OnTouchScreen()
	{
		if ( !_enableNextSequence )
		{
			return ;
		}
		_enableNextSequence = false ;

		SoundManager.GetSePlayer().PlaySE("SE_FIX");

		_mode = TitleSeq.RemoveDialog;
		_isContinue = true;
	}

	/// <summary>
	/// Reply from the quit alert shown in WaitEntry: only Index0 quits, and any other reply keeps
	/// the title running.
	/// </summary>
	void QuitCallback( string param )
	{
		if ( param == "Index0" )
		{
			Application.Quit();
		}
	}

	/// <summary>
	/// Queues the tips asset from Bundle/Tips only while no text is cached.
	/// </summary>
	void requestTips()
	{
		if ( _tipsText == null )
		{
			// Tips読み込み
			AssetBundleManager.Get().LoadRequest( typeof( TextAsset ) , "Bundle/Tips" , "tips" ) ;
		}
	}
	/// <summary>
	/// Advances one step per call. One call fetches the TextAsset, a later call parses it through
	/// DataManager.loadTipsData, and the method returns true only once both exist. The earliest
	/// true therefore comes on the third call after the asset is ready.
	/// </summary>
	bool CreateTips()
	{
		if ( _tipsText != null && DataManager.tips.tipsList != null )
		{
			return true ;
		}

		if ( _tipsText == null )
		{
			_tipsText = AssetBundleManager.Get().GetObject( typeof( TextAsset ) , "tips" ) as TextAsset ;
		}
		else if ( _tipsText != null && DataManager.tips.tipsList == null )
		{
			DataManager.loadTipsData( _tipsText ) ;
		}
		return false ;
	}



	/// <summary>
	/// Picks the starting world: the area saved under Prev_AreaID + UserID if it is still in the
	/// list, otherwise ChooseDefaultWorld.
	/// </summary>
	private void CheckDefaultServer()
	{
		// 入力済みのサーバーディフォルトにあわせる
		if (PlayerPrefs.HasKey("Prev_AreaID" + TalrorixPlugin.UserID))
		{
			string areaID = PlayerPrefs.GetString("Prev_AreaID" + TalrorixPlugin.UserID);
			bool isHit = false;
			// There is no break, so if two entries share the code, the last one wins.
			for (int i = 0; i < DataManager.worldArea._worldInfo.Length; ++i)
			{
				if (DataManager.worldArea._worldInfo[i].area_code.Equals(areaID))
				{
					isHit = true;
					_curInfo = DataManager.worldArea._worldInfo[i];
				}
			}
			if (!isHit)
				ChooseDefaultWorld();
		}
		else
		{
			ChooseDefaultWorld();
		}
	}


	
	/// <summary>
	/// Starts from the first world and takes the first entry whose default_addr is "1"; the list
	/// needs at least one entry, or index 0 throws.
	/// </summary>
	private void ChooseDefaultWorld()
	{
		_curInfo = DataManager.worldArea._worldInfo[0];
		foreach (worldInfo info in DataManager.worldArea._worldInfo)
		{
			if (info.default_addr.Equals("1"))
			{
				_curInfo = info;
				break;
			}
		}
	}
	


	/// <summary>
	/// Shows one of the two views according to _worldVeiwState and fills it.
	/// </summary>
	private void UpdateWorldSelect() {
		switch (_worldVeiwState) {
		case WorldViewState.view_selected:
			_worldView1.SetActive(true);
			_worldView2.SetActive(false);
			SetSelectedWorld();
			break;

		case WorldViewState.view_list:
			_worldView1.SetActive(false);
			_worldView2.SetActive(true);
			SetWorldList();
			break;
		}
	}



	/// <summary>
	/// The status text uses the WorldStatus1 member name for status1 as its localization key.
	/// </summary>
	private void SetSelectedWorld() {
		if (_curSelectedItem == null)
		{
			_curSelectedItem = NGUITools.AddChild(_worldView1, Resources.Load("2D/Prefab/Talrorix/SelectedWorldItem") as GameObject);
			_curSelectedItem.name = "selectedWorld";
		}
		selectedWorldItem item = _curSelectedItem.GetComponent<selectedWorldItem>();
		item.WorldName = _curInfo.name;
		item.WorldStatus = Localization.instance.Get(Enum.GetName(typeof(WorldStatus1), _curInfo.status1));
	}



	/// <summary>
	/// Items are created once, for the count at the first call; later calls index the same list by
	/// the current count, so that count must not grow. Each item is named by its index and sends
	/// its button message to this object, so onChangedWorld can read the index back from
	/// sender.name.
	/// </summary>
	private void SetWorldList()
	{
		if (null == _curWorldList) {
			_curWorldList = new List<GameObject>();
			for (int i = 0; i < DataManager.worldArea._worldInfo.Length; ++i)
			{
				GameObject tmp = NGUITools.AddChild(_worldGrid, Resources.Load("2D/Prefab/Talrorix/WorldListItem") as GameObject);
				_curWorldList.Add(tmp); 
			}
		}

		for (int i = 0; i < DataManager.worldArea._worldInfo.Length; ++i)
		{
			worldInfo info = DataManager.worldArea._worldInfo[i];
			_curWorldList[i].name = i.ToString();
			UIButtonMessage listener = _curWorldList[i].GetComponent<UIButtonMessage>();
			listener.target = gameObject;
			WorldListItem item = _curWorldList[i].GetComponent<WorldListItem>();
			item.WorldName = info.name;
			item.WorldStatus = Localization.instance.Get(Enum.GetName(typeof(WorldStatus1), info.status1));
			item.WorldMenu = Localization.instance.Get(Enum.GetName(typeof(WorldStatus2), info.status2));
		}

		// Lays the table out again after the item texts change.
		_worldGrid.GetComponent<UITable>().Reposition();
	}

	/// <summary>
	/// Confirm button. A status1 of 1 shows ID_MSG_MAINTENANCE and, on OK, fetches the world list
	/// again, which reopens the panel. Otherwise it stores the area code and name in TalrorixPlugin
	/// and points both hosts at server_addr. It then goes to StartEntry and saves the area for
	/// CheckDefaultServer.
	/// </summary>
	public void onWorldSelect()
	{
		_worldSelect.SetActive(false);
		if (_curInfo.status1 == 1)
		{
			SequenceManager.SetErrorWindow(r => {
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_mode = TitleSeq.WorldListReq;
			}, Localization.instance.Get("ID_MSG_MAINTENANCE"), Localization.instance.Get("ID_UI_OK"), null);
		} 
		else
		{
			TalrorixPlugin._areaID = _curInfo.area_code;
			TalrorixPlugin._areaName = _curInfo.name;
			_txtYourID.text = PlayerPrefs.GetString( "YourID" + TalrorixPlugin.PlayerPref , string.Empty );
			TalrorixPlugin.LoginArea();
			DataManager.accessor.provider.ServerHost = _curInfo.server_addr;
			DataManager.accessor.provider.SSLServerHost = _curInfo.server_addr;
			_mode = TitleSeq.StartEntry;
			PlayerPrefs.SetString("Prev_AreaID" + TalrorixPlugin.UserID, TalrorixPlugin._areaID);
			PlayerPrefs.Save();
		}
	}

	public void onChangeWorld()
	{
		// Switches to the list view; onChangedWorld switches back.
		_worldVeiwState = WorldViewState.view_list;
		UpdateWorldSelect();
	}

	public void onChangedWorld(GameObject sender)
	{
		_worldVeiwState = WorldViewState.view_selected;
		// While TalrorixPlugin.InReview is set, the first world is always chosen; otherwise the
		// sender's name, which SetWorldList set to its index, picks the entry.
		int idx = TalrorixPlugin.InReview ? 0 : int.Parse(sender.name);
		_curInfo = DataManager.worldArea._worldInfo[idx];
		UpdateWorldSelect();
	}

	/// <summary>
	/// The glupgrade callbacks receive JSON text, which MiniJSON parses into dictionaries. Download
	/// start resets the bar to zero and shows ID_UI_SDK_UPDATE.
	/// </summary>
	public void onDownloadStart(string json)
	{
		Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object> ;
		_progressSlider.sliderValue = 0.0f ;
		_progressBar.SetActive(true);
		_waitMessage.gameObject.SetActive(true);
		_waitMessage.text = Localization.instance.Get("ID_UI_SDK_UPDATE");

	}

	public void onDownloadChange(string json)
	{
		Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object> ;
		Dictionary<string, object> data = dict["data"] as Dictionary<string, object> ;
		string msg = dict["msg"].ToString();
		// progress and total are parsed from their string form; 512 of 2048 sets the slider to
		// 0.25.
		float progress = float.Parse(data["progress"].ToString());
		float total = float.Parse(data["total"].ToString());
		_progressSlider.sliderValue = progress / total;
	}

	/// <summary>
	/// Finish and cancel both hide the bar and show the msg field.
	/// </summary>
	public void onDownloadFinish(string json)
	{
		Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object> ;
		_progressBar.SetActive(false);
		_waitMessage.gameObject.SetActive(true);
		_waitMessage.text = dict["msg"].ToString();
	}

	public void onDownloadCancel(string json)
	{
		Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object> ;
		_progressBar.SetActive(false);
		_waitMessage.gameObject.SetActive(true);
		_waitMessage.text = dict["msg"].ToString();
	}

	public void onMD5CheckStart(string json)
	{
	}

	/// <summary>
	/// Code 1 ends the update check and moves to MarketLogin; any other code stops and restarts the
	/// upgrade. The label moves to x = -200, keeping its y and z.
	/// </summary>
	public void onMD5CheckFinish(string json)
	{
		Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object> ;
		_waitMessage.gameObject.SetActive(true);
		_waitMessage.text = dict["msg"].ToString();
		_waitMessage.gameObject.transform.localPosition = new Vector3(-200.0f,_waitMessage.gameObject.transform.localPosition.y , _waitMessage.gameObject.transform.localPosition.z);
		if (int.Parse(dict["code"].ToString()) == 1) // 1:succ  0:fail
		{
			_mode = TitleSeq.MarketLogin;
			_checkUpdateDone = true;
		}
		else
		{
			TalrorixPlugin.StopUpgrade();
			TalrorixPlugin.StartUpgrade();
			
		}
	}

	/// <summary>
	/// Shows the SDK error with msg inserted into ID_MSG_SDK_UPDATE; OK only plays a sound and
	/// leaves _mode unchanged.
	/// </summary>
	public void onError(string json)
	{
		Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object> ;
		string msgCode = StrFormat.Replace( Localization.instance.Get("ID_MSG_SDK_UPDATE") , new string[]{ dict["msg"].ToString()} ) ;

		SequenceManager.SetErrorWindow (delegate(bool res) {
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		}, msgCode, Localization.instance.Get("ID_UI_OK"), null);
	}
}
