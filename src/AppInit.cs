/*
 * Boots the game and then stays alive as a persistent object. Awake caps the frame rate, creates
 * DataManager and reads the revision number. DoneFadeLogo then runs Initialize, which builds the
 * user agent, gets the asset bundle and sound managers, sets up purchasing and moves the state to
 * InitServerList. From there Update's state machine sets the data provider's hosts, waits two
 * seconds and, once SetFinishLogo has been called, opens the TitleTop sequence. The lifecycle
 * callbacks clear the recovery notifications on start and resume and rebuild them from the
 * player's refill times on pause and quit, while a log callback turns the ReturnToTitle exception
 * into an error window, a logout and a return to StartGame.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public class AppInit : MonoBehaviour {

	public	static bool			isDebugMode = false;
	public	static bool			needSoftUpdate = false;
	public  static string		userAgent = "Chronicle";
	public	static string		relVersion = "2.3.5";
	public	static string		appVersion = "2.35";		// マーケットで別途セットする
	public  static string 		logMsg = string.Empty;
	public  static string 		stackMsg = string.Empty;
	public  static string 		serverErrorMsg = string.Empty;
    public  static string       StoreName = string.Empty;
    public  static string       StoreURL = string.Empty;

    public enum serverList
    {
        dev,        // #define DEV USE
        qa,         // #define QA USE
        review      // #define REVIEW USE
    }

    public serverList           _server;
    [SerializeField]
    private MarketInfo          _market;

    /// <summary>
    /// Startup stages driven by Update: Initialize moves WaitInitialize to InitServerList, Update
    /// moves on to WaitServerList, then to StartGame once _timeout passes, then to OnGame when the
    /// logo is done; WaitInitialize and OnGame do nothing in Update.
    /// </summary>
    private enum SeqState
    {
        WaitInitialize,
        InitServerList,
        WaitServerList,
        StartGame,
        OnGame
    };

    private string[]                serverAddr = new string[] {
                                        "http://203.0.113.217",
                                        "http://203.0.113.219:2083",
                                        "http://203.0.113.215:2083"
                                   };
	
	private SeqState            	_state;
	/// <summary>
	/// Deadline in milliseconds, taken from DateTime.Now.Ticks/10000 because a tick is 100
	/// nanoseconds.
	/// </summary>
	private long                	_timeout;
    /// <summary>
    /// Set by SetFinishLogo and cleared only in Awake, so when HandleLog puts the machine back in
    /// StartGame, the next Update opens TitleTop at once.
    /// </summary>
    private bool                    _isLogoFinish;

    private void ClearRecoverNotification()
    {
        AndroidJavaClass _androidJavaClass = new AndroidJavaClass("com.meltelin.chainchronicle.cn.MainActivity");
        AndroidJavaObject _activity = _androidJavaClass.GetStatic<AndroidJavaObject>("instance");

        _activity.CallStatic<int>("cancelLocalPushNotification", (int)RecoverNotify.AP_FULL);
        _activity.CallStatic<int>("cancelLocalPushNotification", (int)RecoverNotify.SOUL_FULL);
        _activity.CallStatic<int>("cancelLocalPushNotification", (int)RecoverNotify.BRAVE_FULL);
    }

    /// <summary>
    /// These values double as the native notification ids 105, 106 and 107, so the schedule and
    /// cancel calls for one kind use the same id.
    /// </summary>
    private enum RecoverNotify {
        AP_FULL = 105,
        SOUL_FULL,
        BRAVE_FULL
    }

    /// <summary>
    /// Schedules one notification whose text depends on mode; the delay counts from the server
    /// clock, e.g. a refill 600 ahead of server time passes 600 * 1000L = 600000, with the
    /// subtraction done in int before widening to long.
    /// </summary>
    private void SetRecoverNotification(int refillTime, RecoverNotify mode)
    {
        string msg = "ＡＰ已经全部恢复了！\n马上重新开始任务吧！";
        
        if (mode == RecoverNotify.SOUL_FULL) {
            msg = "魂力已经全部恢复了！\n 马上开始挑战讨伐魔神吧！";
        } else if (mode == RecoverNotify.BRAVE_FULL) {
            msg = "勇气点已经全部恢复了！\n马上开始挑战讨伐战吧！";
        }

        AndroidJavaClass _androidJavaClass = new AndroidJavaClass("com.meltelin.chainchronicle.cn.MainActivity");
        AndroidJavaObject _activity = _androidJavaClass.GetStatic<AndroidJavaObject>("instance");

        string ticker = "锁链战记";
        string title = msg;
        string body = msg;
        int serverTime = DataManager.getServerTime();
        long upTime = (refillTime - serverTime) * 1000L; 
        _activity.CallStatic<int>("localPushNotification", ticker, title, body, upTime, (int)mode);
    }

    /// <summary>
    /// Clears all three notifications first, so turning the option off leaves none pending, then
    /// schedules each kind whose refill time is still ahead of the device's Unix time; nothing
    /// happens without a loaded user and player.
    /// </summary>
    private void ManageRecoverNotification()
    {
        if(DataManager.user != null && DataManager.user.player != null) {

            ClearRecoverNotification();

            int localTime = DataManager.getUnixTime();

            if (DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER)) {

                int stmRefillTime = DataManager.user.player.stmRefillTime;

                if (stmRefillTime > localTime) {
                    SetRecoverNotification(stmRefillTime, RecoverNotify.AP_FULL);
                }

                // The soul notification needs an active raid and is skipped unless the raid closes
                // after the refill time.
                if (DataManager.gameinfo.raid != null) {

                    int pwrRefillTime = DataManager.user.player.pwrRefillTime;
                    
                    if (pwrRefillTime > localTime && DataManager.gameinfo.raid.close > pwrRefillTime) {
                        SetRecoverNotification(pwrRefillTime, RecoverNotify.SOUL_FULL);
                    }    
                }

                if (DataManager.conquest != null && DataManager.conquest.data != null && DataManager.conquest.isConquestPlayable()) {

                    int cmdRefillTime = DataManager.conquest.data.cmdRefillTime;
                    
                    // Becomes true if any subjugation event ends after the refill time; however
                    // many match, at most one brave notification is scheduled.
                    bool notifyCmd = false;
                    for(int i = 0; i < DataManager.gameinfo.subjugation.Length; i++) {
                        if (cmdRefillTime > localTime && DataManager.gameinfo.subjugation[i].event_end > cmdRefillTime) {
                            notifyCmd = true;
                        }    
                    }
                  
                    if (notifyCmd) {
                        SetRecoverNotification(cmdRefillTime, RecoverNotify.BRAVE_FULL);
                    }
                }
            }
        }
    }

	private void Awake() 
	{
		Application.targetFrameRate = 30;	// 30FPSに制限
		Time.timeScale = 1.0f;

		{
			DataManager.CreateInstance();	
		}
		
		_isLogoFinish = false;
		// Runs before Initialize so the revision is known when the user agent string is built.
		CheckRevision();
		_state = SeqState.WaitInitialize;
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		NativePlugin.InitBreakKey(); // Escキー 
	}

	/// <summary>
	///  svn のリビジョン番号取得
	/// </summary>
	private void CheckRevision()
	{
		// A revision file containing dummy leaves svnRevision as it was; otherwise the first run
		// of digits is taken, e.g. text "rev 4521 built" gives 4521.
		TextAsset textAsset = Resources.Load("Data/revision") as TextAsset;	// .txt拡張子にする
		if(!textAsset.text.Contains("dummy")){
			Regex regex = new Regex(@"(\d+)");
			Match match = regex.Match(textAsset.text);
			if(match.Success) { 
				NativePlugin.svnRevision = match.Groups[1].Value.ToString();
			}
		}
	}
	private void OnApplicationQuit()
	{
		NativePlugin.AvoidIdleTimer(false);
        NativePlugin.TerminateBreakKey();

        ManageRecoverNotification();

		TalrorixPlugin.Destroy();
	}

	private void Start()
	{
		ClearRecoverNotification();
		SequenceManager.CreateLoadingTransition();
	}

	/// <summary>
	/// The second Collect reclaims objects whose finalizers ran during WaitForPendingFinalizers;
	/// UnloadUnusedAssets then frees assets nothing references.
	/// </summary>
	public static void CleanupMemory()
	{
		//被参照数０のオブジェクト削除
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		System.GC.Collect();
		Resources.UnloadUnusedAssets();
	}
	
	private void	OnApplicationPause( bool pause )
	{
		// Pausing rebuilds notifications and frees memory before the plugin pauses; resuming
		// clears the notifications again, since the player is back in the game.
		if (pause) {

            ManageRecoverNotification();

            // 他アプリを起動した場合のメモリ解放
			CleanupMemory();

			TalrorixPlugin.Pause();
			TalrorixPlugin.Pause((int code) => {
					if(code != 0) {
						if(code == -10869613) {
							//Game logic can ignore this.
							//Do nothing.
						}
					}
			});
        } else {
            ClearRecoverNotification();
			TalrorixPlugin.Resume();
			TalrorixPlugin.Resume((int code) => {
					if(code != 0) {
						if(code == -10869613) {
							//Game logic can ignore this.
							//Do nothing.
						}
					}
			});
        }
                
       
	}
	
	private void Initialize()
	{
		DontDestroyOnLoad(gameObject);
		
		// UserAgent
		userAgent = "Chronicle/"+ relVersion;
        // Example: relVersion 2.3.5 with revision 4521 gives name/2.3.5 Rev/4521 followed by the
        // operating system text in brackets; with no revision the Rev part is left out.
        if (NativePlugin.GetSVNResivison() != string.Empty) {
			userAgent += " Rev/"+ NativePlugin.GetSVNResivison();
        }    
		userAgent += " (" + SystemInfo.operatingSystem + ")";
		
		// Initialize
		AssetBundleManager.Get();
		SoundManager.GetBgmPlayer();
		SoundManager.GetSePlayer();
		gameObject.AddComponent<PurchaseDelegate>();
		PurchasePlugin.Install(gameObject.name);
		PurchaseDelegate.SetParent(DataManager.accessor.gameObject);
		_state = SeqState.InitServerList;
		DataManager.battle.autoBattle = false;
        DataManager.battle.fastPlay = false;
	}

	private void Update()
	{
		switch (_state) {
		case SeqState.InitServerList:
			_timeout = DateTime.Now.Ticks/10000 + 30000;	// 30秒
			_state = SeqState.WaitServerList;
            _timeout = DateTime.Now.Ticks/10000 + 2000;

            // The server is the one named by GAME_SERVER; the fixed addresses in serverAddr are not
            // called.
            string host = Environment.GetEnvironmentVariable("GAME_SERVER");

            // If GAME_SERVER is not set, host is null and both hosts receive null.
            DataManager.accessor.provider.ServerHost    = host;
            DataManager.accessor.provider.SSLServerHost = host;
            DataManager.accessor.provider.APIVer        = 2;
            
            break;
		case SeqState.WaitServerList:
			if (_timeout < DateTime.Now.Ticks/10000)
				_state = SeqState.StartGame;
			break;
		case SeqState.StartGame:
			if (_isLogoFinish) {
				SequenceManager.ChangeSequence("TitleTop", TransitionType.Fade);
				_state = SeqState.OnGame;
			}
			break;
		}
	}
	
	private void LateUpdate()
	{
        // The back flag is cleared every frame and set again only on Escape, so a press stays
        // visible for one frame to code that runs before the next LateUpdate.
        SequenceManager.SetAndroidBack(false);
		if(Input.GetKeyDown(KeyCode.Escape)){
			OnAndroidKeyDown(string.Empty);	// バック物理キー　Unityエディタではキーストローク通知でバックキーを送っている
		}
	}

	private void OnDestroy()
	{
	}
	
	/// <summary>
	/// Pushes the WaitServerList deadline 60 seconds ahead; it only matters while Update is in that
	/// state.
	/// </summary>
	private void OnServerList()
	{
		_timeout = DateTime.Now.Ticks/10000 + 60000;
	}
	
    /// <summary>
    /// Pulls the deadline to 500 ms from now, so a waiting Update reaches StartGame quickly.
    /// </summary>
    private void    ChangeServerList()
	{
		_timeout = DateTime.Now.Ticks/10000 + 500;
	}

    private void OnEnable()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Application.RegisterLogCallback(HandleLog);
    }

    private void OnDisable()
    {
        Application.RegisterLogCallback(null);
    }

    private void    HandleLog(string logString, string stackTrace, LogType type)
    {
        // An uncaught Exception with the message ReturnToTitle, as thrown by the TutorialManager
        // callbacks, reaches this handler with this text; other log entries are ignored.
        if (logString == "Exception: ReturnToTitle") {
            string msg = serverErrorMsg != string.Empty ? serverErrorMsg : Localization.instance.Get("ID_MSG_UNKNOWN_FATAL_ERROR");
            SequenceManager.ShowProgressIcon(false);
            SoundManager.GetBgmPlayer().Stop();
            
            // Only a true answer starts the logout; when logout returns code 0 the plugin is
            // destroyed, the message cleared and the state machine restarted at StartGame.
            SequenceManager.SetErrorWindow((bool res) => {
                if (res) {
                    // チュートリアル中でなければ、ログアウト時にクリアする
					if(!SequenceManager.IsTutorial()){
						SeqMap.ClearMapStaticValues();
					}

                    TalrorixPlugin.Logout((int code, string message) => {
                        if (code == 0) {
                            TalrorixPlugin.Destroy();
                            _state = SeqState.StartGame;
							serverErrorMsg=string.Empty;
                        }
                    });
                }
            }, msg, Localization.instance.Get("ID_UI_OK")); // Return Title
            return;
        }
    }
    
    public void DoneFadeLogo()
    {
        Initialize();
    }
    
    public void SetFinishLogo()
    {
        _isLogoFinish = true;
    }

    public void OnAndroidKeyDown(string param)
    {
        if (!SequenceManager.IsTutorial()) {
            SequenceManager.SetAndroidBack(true);
        }
    }
	
	public void SetUserInfoResult(string ret)
	{
		string[] buf = ret.Split (new char[]{','});
		int.Parse (buf [0]);
	}
}
