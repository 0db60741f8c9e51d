/*
 * Runs the main map screen as a per-frame state machine. Update switches on _state, and CreateMap,
 * the Exec* requests, the effect handlers and the dialog callbacks set that state. Together they
 * move the player through the world map, area map, town, helper selection, treasure and reward
 * effects, and the AP drain shown before the battle or event sequence. Static fields such as
 * _currentMapType, _currentAreaID, _currentTownID and _selectedQuestId survive sequence reloads,
 * so Start can rebuild the last screen or jump straight into helper selection. A separate step
 * chain (CheckNotification and NextNotifyMode) shows queued notices one at a time through the
 * shared _commonDialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// メインマップ画面
/// </summary>
public class SeqMap : MonoBehaviour
{
	/// <summary>マップ画面の状態</summary>
	public enum MapSeqState
	{
		/// <summary>
		/// Update has a case for most of these values, but none for GetMapInfo, FadeWait or
		/// InfoWait. While _state holds one of those three, the switch does nothing, and a
		/// transition or dialog callback has to set the next state. Max makes Update return before
		/// any work at all, including the back key handling and the status refresh.
		/// </summary>
		GetMapInfo,		// 初期化
		WorldMap,		// ワールドMAP状態
		AreaMap,		// エリアMAP状態
		SelectQuest,	// クエスト選択状態
		SelectHelper,	// ヘルパー選択
		TreasureOpen,	// 宝箱を開けて中身を見せる
		ItemGetEffect,	// クエストクリア報酬を見せる
		RaidBossEffect,	// 現在生存しているレイドボス
		CoverFeverEffect,   // 趣向イベント/フィーバータイム開始
		ConquestResultEffect, // 討伐結果表示
		FadeWait,		// 画面遷移待ち
		TownAnimWait,	// 町の演出待ち
		InfoWait,		// イベント説明ダイアログ待ち
		DecAP,			// AP減少アニメーション
		ForceBattle,	// 入場料が足りないので強制戦闘
		Max,
	}

	/// <summary>現在表示しているマップのタイプ</summary>
	public enum MapType
	{
		/// <summary>
		/// _currentMapType picks the panel that CreateMap builds. Town also covers the raid, casino
		/// and conquest towns, which are told apart only by _currentTownID and _currentAreaID.
		/// </summary>
		World,	// ワールドマップ
		Area,	// エリアマップ
		Town,	// 町
		Max
	}

	/// <summary>AP回復手段</summary>
	public enum RecoverApItem
	{
		/// <summary>
		/// RecoverAP turns each value into the item type, item id and count that it sends to
		/// DataManager.accessor.recoverAP.
		/// </summary>
		Use_Stone,	// 精霊石
		Use_Stamina_01,	// スタ実
		Use_Stamina_03,	// カットスタ実
		Max,
	}

	/// <summary>BP回復手段</summary>
	public enum RecoverSoulItem
	{
		/// <summary>
		/// RecoverSoul turns each value into an item type and id for recoverBP. The stone sends
		/// USE_STONE with id 0, and the two fruits send the SOUL or SCROLL item.
		/// </summary>
		Use_Stone,	// 精霊石
		Use_Guts_01,	// 気合果実
		Use_Guts_02,	// 超気合果実
		Max,
	}

	/// <summary>夜明け手段</summary>
	public enum DawnItem
	{
		/// <summary>
		/// RecoverBrave and ConquestDawn both switch on this value. Use_Pipe_02 is the only choice
		/// that goes to entryBraveryTime instead of a point recovery.
		/// </summary>
		Use_Stone,	// 精霊石
		Use_Pipe_01,	// 目覚めの笛
		Use_Pipe_02,    // 目覚めの黄金笛
		Max,
	}

	/// <summary>コインショップの種類</summary>
	private enum CoinShopMode
	{
		/// <summary>
		/// CoinShop stores this value in _modeCoinShop so that OnCoinShopClose knows which check to
		/// retry. MODE_CARD_EXPAND instead routes the shop's close to ExpandCardMaxNum.
		/// </summary>
		MODE_STAMINA,
		MODE_SOUL,
		MODE_BRAVE,
        MODE_CARD_EXPAND,
		MAX
	};

	/// <summary>通知の段階</summary>
	public enum NotifyMode
	{
		/// <summary>
		/// NextNotifyMode moves through these steps by incrementing the enum, so the declaration
		/// order is the order in which notices run. Each check step sits directly before its Show
		/// step. Inserting or reordering members changes which step follows a closed dialog.
		/// </summary>
		CheckEntry = 0,
		/// <summary>
		/// TutorialMsg is an alias of CheckEntry (both 0). The tutorial-end notice therefore runs
		/// in the CheckEntry step, and its Show step is TutorialMsgShow (1).
		/// </summary>
		TutorialMsg = CheckEntry,
		TutorialMsgShow,
		PurchaseCheck,
		PurchaseCheckShow,
		PurchaseCheckShow2,
		ApplicationUpdate,
		ApplicationUpdateShow,
		MasterDataUpdate,
		MasterDataUpdateShow,
		APRecover,				// ＡＰ回復
		APRecoverShow,			// ＡＰ回復
		RandomDropItem,			// ランダムドロップアイテム処理
		RandomDropItemShow,		// ランダムドロップアイテム表示
		LoginNews,				// ログインニュース通知
		LoginNewsShow,			// ログインニュース通知
		LoginBonus,				// ログインボーナス通知
		LoginBonusShow,			// ログインボーナス通知
		MissionInfo,			// ミッション情報
		MissionInfoShow,		// ミッション情報
		HelpBonus,				// ヘルプボーナス通知
		HelpBonusShow,			// ヘルプボーナス通知
		MainStoryCapCheck,		// メインクエスト新解放通知
		MainStoryCapCheckShow,	// メインクエスト新解放通知
		SupporterOpenInfo,      // サポーターエリアオープン通知
		SupporterOpenInfoShow,  // サポーターエリアオープン通知
		NewMissionInfo,
		NewMissionInfoShow,
		CampaignClearPresent,		// キャンペーンクリア報酬通知
		CampaignClearPresentShow,	// キャンペーンクリア報酬通知
		NewCampaignInfo,
		/// <summary>
		/// NewCampaignInfo reaches this step through NextNotifyMode. Each campaign dialog's OK
		/// callback sets it again explicitly, so the loop repeats until _newCampaignQuestList is
		/// empty.
		/// </summary>
		NewCampaignInfoLoop,
		NewCampaginInfoShow,
		FirstCampaginInfo,
		FirstCampaginInfoShow,
		CoverPtPresent,				// 趣向クエストポイント達成報酬説明
		CoverPtPresentShow,			// 趣向クエストポイント達成報酬説明
		ConquestPtPresent,				// 討伐クエストポイント達成報酬説明
		ConquestPtPresentShow,			// 討伐クエストポイント達成報酬説明
		/// <summary>
		/// CheckNotification only forwards this step to CoverPtPresent. After
		/// FirstCampaginInfoShow, NextNotifyMode also lands on CoverPtPresent.
		/// </summary>
		ReviewRequestInfo,
		ReviewRequestInfoShow,
		CheckFileDownload,		// ダウンロードがおススメされるか
		CheckFileDownloadShow,	// ダウンロードの表示
		/// <summary>
		/// This is the terminal step. CheckNotification has no case for it, so notices stop until
		/// CreateMap or OnApplicationPause resets the chain to CheckEntry, or a caller assigns a
		/// step directly.
		/// </summary>
		None
	}

	/// <summary>酒場、レイドボス、賭博場など、通常の町でないところに行くモード</summary>
	private enum TownExecMode
	{
		/// <summary>
		/// The value is kept in the static _execMode. After the helper is decided, the SelectHelper
		/// case in Update reads it to choose between ExecQuest, ExecRaid, ExecCasino and
		/// ExecConquest.
		/// </summary>
		Quest,		// 町/ダンジョン
		Raid,		// レイドボス
		Casino,		// 賭博場
		Conquest,	// 討伐戦
	}

	/// <summary>現在のワールドID</summary>
	public static int _currentWorldID = 1;
	/// <summary>現在のエリアID</summary>
	public static int _currentAreaID = -1;
	/// <summary>現在の拠点ID</summary>
	public static int _currentTownID = -1;
	/// <summary>マップ画面の状態</summary>
	private MapSeqState _state = MapSeqState.Max;
	/// <summary>ワールドマップ</summary>
	private PanelHome _panelWorldMap = null;
	/// <summary>エリアマップ</summary>
	private PanelAreaMap _panelAreaMap = null;
	/// <summary>拠点画面</summary>
	private PanelTown _panelTown = null;
	/// <summary>ヘルパー選択画面</summary>
	private PanelHelperSelect _panelHelperSelect = null;
	/// <summary>報酬表示パネル</summary>
	private PanelGetItem _panelGetItem = null;
	/// <summary>宝箱表示同パネル</summary>
	private ItemTreasureBox _treasureBox = null;

	/// <summary>選ばれているクエスト</summary>
	private QuestDigest _selectedQuest = null;
	/// <summary>選ばれているレイドボス情報</summary>
	private RaidInfo _selectedRaidInfo = null;
	/// <summary>選ばれている討伐戦</summary>
	private ConquestParam _selectedConquest = null;
	/// <summary>選ばれているクエストのＩＤ</summary>
	public static int _selectedQuestId = -1;
	/// <summary>選ばれている討伐戦のＩＤ</summary>
	public static int _selectedConquestId;
	/// <summary>FingerGesturesカメラ</summary>
	public Camera _camera = null;
	/// <summary>メインメニューパネル</summary>
	public PanelMainMenu _mainMenu = null;
	/// <summary>ゲーム共通情報パネル</summary>
	public PanelGameInfo _gameInfo = null;
	/// <summary>クィック情報パネル</summary>
	public PanelQuickInfo _quickInfo = null;
	/// <summary>マップのチュートリアル</summary>
	public SeqMapTutorial _mapTutorial = null;
	/// <summary>ワールドマップ配置先</summary>
	public GameObject _nullWorldMap = null;
	/// <summary>エリアマップ配置先</summary>
	public GameObject _nullAreaMap = null;
	/// <summary>町配置先</summary>
	public GameObject _nullTown = null;
	/// <summary>ヘルパー選択画面配置先</summary>
	public GameObject _nullHelperSelect = null;
	/// <summary>アイテム取得演出配置先</summary>
	public GameObject _nullItemGetEffect = null;
	/// <summary>共通ダイアログ配置先</summary>
	public GameObject _nullCommonDialog = null;
	/// <summary>戻るボタン</summary>
	public UIButton _btnExit = null;
	/// <summary>戻るボタンの画像</summary>
	public UISprite _exitBtnSprite = null;
	/// <summary>レイドボスアイコン配置先</summary>
	public GameObject _nullRaidBossItem = null;
	/// <summary>共通確認ダイアログ</summary>
	private PanelCommonDialog _commonDialog = null;
	/// <summary>回復アイテム選択ダイアログ</summary>
	private PanelRecoverSelect _panelRecoverSelect = null;
	/// <summary>レイドボス選択アイコン</summary>
	private RaidBossIcon _raidBossIcon = null;
	/// <summary>レイドボス出現演出</summary>
	private PanelRaidBossEffect _raidBossEffect = null;
	/// <summary>趣向イベント状況表示パネル</summary>
	public GameObject _nullAreaCompItem = null;
	/// <summary>趣向イベント状況表示</summary>
	private AreaCompState _areaCompState = null;
	/// <summary>趣向イベント/フィーバータイム演出を表示する</summary>
	private bool _showCoverFeverEffect = false;
	/// <summary>討伐戦アイコン配置先</summary>
	public GameObject _nullConquestItem = null;
	/// <summary>討伐戦情報配置先</summary>
	public GameObject _nullConquestInfo = null;
	/// <summary>討伐クエスト状況表示</summary>
	private AreaConquestState _areaConquestState = null;
	/// <summary>カジノクエスト状況表示</summary>
	public GameObject _nullCasinoItem = null;
	/// <summary>カジノ状況表示</summary>
	private CasinoState _casinoState = null;
	/// <summary>カジノ状況表示パネル</summary>
	public GameObject _nullCasinoInfo = null;
	/// <summary>カジノ状況表示</summary>
	private CasinoInfo _casinoInfo = null;
	/// <summary>討伐結果ダイアログ</summary>
	private PanelConquestResult _conquestResult = null;
	/// <summary>討伐戦情報アイコン</summary>
	private ConquestIcon _conquestIcon = null;
	/// <summary>イベント演出パネル</summary>
	public GameObject _nullEventEffect = null;
	/// <summary>入力イベントを止める</summary>
	public Collider _touchBlock = null;

	/// <summary>サイドボタン透過画像</summary>
	public GameObject[] _sideCover = null;

	/// <summary>レイドボス出現演出を表示する</summary>
	private bool _showRaidBossEffect = false;
	/// <summary>討伐戦演出を表示する</summary>
	private bool _showConquestEffect = false;
	/// <summary>討伐戦終了</summary>
	private int _showConquestBattleEnd = -1;



	// 討伐戦実行中
	private bool _isSelectConquest = false;
	// 拠点に入るモード
	private static TownExecMode _execMode = TownExecMode.Quest;
    // コインショップ
    private PanelCoinShop _panelCoinShop = null;
    /// <summary>
    /// Each cancel handler checks this flag. Once a recovery succeeded and UseAP or UseSoul already
    /// re-ran the target, a later cancel must not clear the panel selection. Every check and
    /// recover method resets it to false first.
    /// </summary>
    private bool _shopPurchased = false;				// 回復を実行した
	private float _counter = 0f;	// ＡＰ減少アニメ用
	/// <summary>
	/// Holds AP just before an entry request. It is the start value of the DecAP drain animation,
	/// and it is compared with the post-entry AP to decide whether to animate at all.
	/// </summary>
	private int _staminaPre = 0;
    /// <summary>
    /// The value is -1 whenever no drain animation is running. Only the DecAP case writes anything
    /// else, interpolating between _staminaPre and the current AP. Update passes it to
    /// _gameInfo.UpdateMapDispStatus every frame.
    /// </summary>
    private int _staminaDisp = -1;		// 表示上のstamina

	/// <summary>このシーケンスを開いたときはストーリー上の次のメインクエストの情報を表示する</summary>
	public static bool _showNextMainInfo = false;
	/// <summary>このシーケンスを開いたときはストーリー上の次の連鎖ストーリーの情報を表示する</summary>
	public static bool _showNextChainInfo = false;
	/// <summary>このシーケンスを開いたときはストーリー上の次の趣向クエストの情報を表示する</summary>
	public static bool _showNextCoverInfo = false;
	/// <summary>このシーケンスを開いたときは次のルートの情報を表示する(自分のいる拠点にルートが開いている場合のみ)</summary>
	public static bool _showNextRouteInfoForSelfTown = false;
	/// <summary>このシーケンスを開いたときはストーリー上の次のサイドストーリーの情報を表示する</summary>
	public static bool _showNextSideInfo = false;
    /// <summary>再ログイン後の処理をしているか</summary>
    public static bool _checkReloginAfter = false;

	/// <summary>キャンペーンクエスト新規開放の、直前に受信したクエストリスト</summary>
	private List<int> _newCampaignQuestList = null;

	/// <summary>次に一時データを取得する時刻</summary>
	private static int _nextTmpUpdateTime;

	/// <summary>
	/// Holds the current notification step. Show steps have no case in CheckNotification, so the
	/// chain idles on them until the open dialog's callback calls NextNotifyMode or assigns a step.
	/// </summary>
	private NotifyMode _notifyMode = NotifyMode.CheckEntry;

	/// <summary>Webページ通知ダイアログ</summary>
	private PanelWebDialog _webDialog = null;
	/// <summary>ログインボーナス通知表示の直後か</summary>
	private bool _bAfterLoginBonus = false;

	/// <summary>コインショップの表示モード</summary>
	private CoinShopMode _modeCoinShop;
	/// <summary>回復選択ダイアログの形式</summary>
	private PanelRecoverSelect.ItemUseType _ListType;

	/// <summary>現在の表示タイプ</summary>
	public static MapType	_currentMapType = MapType.World;
	/// <summary>二つ目のマップが何を表示しているか</summary>
	public static bool _isArea;

	//**************************
	// 対象エリアごとの処理
	//**************************
	/// <summary>現在いる街がレイドの城下町か</summary>
	public static bool isRaidTown
	{
		get {
			return _currentTownID == _raidBossTownID;
		}
	}
	/// <summary>
	/// This town id is compared with _currentTownID by isRaidTown, UpdateAreaMap, TownAnimWait and
	/// SelectRaidBoss. SelectRaidBoss assigns it when entering the raid town, and UpdateAreaMap
	/// never saves it as an area's last visited town.
	/// </summary>
	public static readonly int _raidBossTownID = 999;

	/// <summary>現在いる街がカジノか(通常版)</summary>
	public static bool isNormalCasinoTown
	{
		get {
			// Both ids must match, because the prison casino below shares town id 11 and differs
			// only in its area id.
			return _currentTownID == _casinoTownID && _currentAreaID == _casinoAreaID;
		}
	}
	public static readonly int _casinoTownID = 11;
	public static readonly int _casinoAreaID = 1;

	/// <summary>現在いる街がカジノか(監獄島版)</summary>
	public static bool isPresonCasinoTown
	{
		get {
			return _currentTownID == _prisonCasinoTownID && _currentAreaID == _prisonCasinoAreaID;
		}
	}
	/// <summary>
	/// The town id is the same as _casinoTownID. Only the area ids, 12 here and 1 for the normal
	/// casino, tell the two casinos apart in isNormalCasinoTown and isPresonCasinoTown.
	/// </summary>
	public static readonly int _prisonCasinoTownID = 11;
	public static readonly int _prisonCasinoAreaID = 12;

	/// <summary>現在いる町がカジノか</summary>
	public static bool isCasinoTown
	{
		get {
			return isNormalCasinoTown || isPresonCasinoTown;
		}
	}

	/// <summary>現在いる街が討伐戦の街か</summary>
	public static bool isConquestTown
	{
		get {
			return _currentTownID == _conquestTownID;
		}
	}
	/// <summary>
	/// isConquestTown compares _currentTownID against this id. SelectConquest and
	/// SelectConquestTown assign it when the player enters the conquest town.
	/// </summary>
	public static readonly int _conquestTownID = 998;
	public static readonly int _conquestTownBG = 4000;
	public static readonly int _conquestNightBG = 4001;

	/// <summary>現在いる街がレイドでもカジノでもない普通の街か</summary>
	public static bool isNormalTown
	{
		get {
			// Only the raid, casino and conquest towns are excluded. A town inside a cover-event
			// area (id 1000 or more) still counts as normal here.
			return _currentTownID != _raidBossTownID && !isCasinoTown && !isConquestTown;
		}
	}

	/// <summary>現在いるのがイベントエリアか?</summary>
	public static bool isCoverEventArea
	{
		get {
			// The bound is inclusive: area 1000 is an event area and 999 is not.
			return _currentAreaID >= 1000; // 1000以上のエリアはイベント用
		}
	}

	/// <summary>現在いるエリアがエリア951か</summary>
	public static bool isCreateItSelfTown
	{
		get {
			return _currentAreaID == 951;
		}
	}

	/// <summary>プレゼント箱がこの値を超えているとレビュー報酬の受け取り前に警告する</summary>
	public static int presentBoxWarningNum = 190;

	//************************************
	// 初期化
	//************************************
	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		// 必要なオブジェクトの初期化
		_panelWorldMap = null;
		// Every panel reference starts out null. Each Create* or Init* method builds its panel
		// lazily when the field is null, and it reuses an existing panel otherwise.
		_panelAreaMap = null;
		_panelTown = null;
		_panelHelperSelect = null;
		_panelGetItem = null;
		_panelCoinShop = null;
		_treasureBox = null;
		_selectedQuest = null;
		_selectedRaidInfo = null;
		_selectedConquest = null;
		_commonDialog = null;
		_panelRecoverSelect = null;
		_raidBossIcon = null;
		_conquestIcon = null;
		_raidBossEffect = null;
		_areaCompState = null;
		_areaConquestState = null;
		_casinoState = null;
		_casinoInfo = null;

		// 入力を停止しておく
		_touchBlock.enabled = false;
		// The notification chain starts from its first step. StartMap switches it to None during
		// the tutorial.
		_notifyMode = NotifyMode.CheckEntry;

        // No drain animation is running when the map starts.
        _staminaDisp = -1;
	}

	//***********************************
	// マップ部分
	//***********************************
	/// <summary>
	/// マップ処理開始
	/// </summary>
	private void StartMap()
	{
		// StartMap runs once Start has finished any day-change check. It loads the party,
		// refreshes map data and builds the screen for the static _currentMapType, and it reopens
		// helper selection if a quest id survived from the last visit. Because the AsyncReceiver
		// coroutine is started only at the end of this method, it does not run while Start waits
		// for the server.
		CharacterFactory.LoadParty();

		// マップ情報の更新
		UpdateMapInfo();

		// メインメニュー
		bool isTutorial = SequenceManager.IsTutorial();
		// The main menu is not brought in on the world map, during the tutorial or in the conquest
		// town.
		if( _currentMapType != MapType.World && !isTutorial && !isConquestTown )
			_mainMenu.BringIn();

		// チュートリアル中はExitボタンを押させない
		if( isTutorial )
		{
			// Setting None stops the notification chain for the tutorial. CreateMap resets it to
			// CheckEntry only outside the tutorial, so it stays None here.
			_mapTutorial.StartTutorial();
			_notifyMode = NotifyMode.None;

			// Exitボタンを止める
			_btnExit.isEnabled = false;
			_btnExit.UpdateColor(false, true);
		}
		else {
			_btnExit.isEnabled = true;
		}

		// 初期表示のタイプ取得
		CreateMap(_currentMapType);

		// クエスト情報があれば、すぐにヘルパー選択画面を表示する
		if (_selectedQuestId > 0) {
			// A positive _selectedQuestId means a helper selection was open when the sequence was
			// left; ExecQuest, CloseHelperSelect and the other Exec methods reset it to -1. The
			// fade is finished, and every map panel and info overlay is hidden, before the helper
			// panel opens over the screen.
			SequenceManager.FinishTransition ();
			_touchBlock.enabled = false;

			_mainMenu.Dismiss ();

			if (_panelAreaMap != null)
				_panelAreaMap.Dismiss();

			if (_panelTown != null)
				_panelTown.Dismiss(false);

			if (_areaCompState != null)
				_areaCompState.gameObject.SetActive(false);

			if (_casinoState != null)
				_casinoState.gameObject.SetActive(false);

			if (_casinoInfo != null)
				_casinoInfo.gameObject.SetActive(false);

			if (_conquestIcon != null)
				_conquestIcon.ShowInfomation(false);

			if (_areaConquestState != null)
				_areaConquestState.gameObject.SetActive(false);

			// The id is read according to the current town. In the raid town it is a boss id, in
			// the conquest town a conquest base id, and elsewhere a quest id, matching what
			// UpdateTown and UpdateAreaMap stored.
			if (isRaidTown)
				_selectedRaidInfo = DataManager.raid.findRaidInfo(_selectedQuestId);
			else if (isConquestTown)
				_selectedConquest = DataManager.conquest.findConquestParam(_selectedQuestId);
			else
				_selectedQuest = DataManager.quest.getDigestProgress (_selectedQuestId);

			// CreateHelperSelect chooses its initializer from the first non-null of
			// _selectedRaidInfo, _selectedConquest and _selectedQuest, checked in that order.
			CreateHelperSelect ();
		}

		// The coroutine is started by name so that OnDestroy can stop it with the string overload
		// of StopCoroutine.
		StartCoroutine ("AsyncReceiver");
	}

	/// <summary>
	/// 開始
	/// </summary>
	void Start()
	{
		// Music starts from the static map type left over from the last visit, before any server
		// call is made.
		PlayBGM();

		// _state stays Max, which makes Update return at once, until CreateMap sets a real state.
		// Meanwhile the enabled touch block keeps input off.
		_state = MapSeqState.Max;
		_touchBlock.enabled = true;
		SetSideCover(false);

		// 最後に見ていたワールドＩＤを拾う
		_currentWorldID = PlayerPrefs.GetInt("WorldId" + TalrorixPlugin.PlayerPref, 1);
		// A stored world id of 0 or below, including the default case, falls back to world 1.
		if( _currentWorldID <= 0 )
			_currentWorldID = 1;

		// isNext decides whether the day-change check runs before StartMap. If _checkReloginAfter
		// was already set on entry, isNext stays true and the check runs now. Otherwise, when a
		// relogin is needed, the check is deferred by setting _checkReloginAfter if a helper
		// selection is pending or if NeedCheckReloginAfter finds an effect to replay. When no
		// relogin is needed, isNext becomes false and StartMap runs at once without the check.
		bool isNext = true;
		if( !_checkReloginAfter ) {
			isNext = DataManager.accessor.isNeedRelogin();
			if( isNext ) {
				if (_selectedQuestId > 0) {
					// クエスト情報がある場合は、マップ情報更新あとでやらせる
					_checkReloginAfter = true;
					isNext = false;
				}
				else {
					_checkReloginAfter = NeedCheckReloginAfter();
					isNext = !_checkReloginAfter;
				}
			}
		}

        if (isNext)
        {
            // The deferred relogin work counts as done once the day check runs, so the flag is
            // cleared before the request.
            _checkReloginAfter = false;
            SequenceManager.ShowProgressIcon(true);
            DataManager.accessor.checkDayProceed((DP_RESULT result) =>
            {
                SequenceManager.ShowProgressIcon(false);

                // On a master data mismatch, StartMap is skipped, and with it the AsyncReceiver
                // coroutine. The map is still built so the screen is not empty behind the dialog.
                if (result == DP_RESULT.ERR_MASTER_NEEDUPDATE)
                {
                    // マスターデータが更新されているので、ローカルデータを作り直してタイトルから
                    SequenceManager.FinishTransition();
                    _gameInfo.UpdatePlayerInfo();
                    CreateMap(_currentMapType);
					// The step is assigned after CreateMap because CreateMap resets _notifyMode to
					// CheckEntry outside the tutorial. The dialog's own NextNotifyMode then moves
					// the step to MasterDataUpdateShow.
					_notifyMode = NotifyMode.MasterDataUpdate;
					showUpdateMasterData(false);
                    return;
                }
                else
                {
                    StartMap();
                }
            });
        }
        else
        {
            StartMap();
        }
    }

	/// <summary>
	/// 終了
	/// </summary>
	void OnDestroy()
	{
		// This stops the coroutine that StartMap started by name. The string form only stops
		// coroutines that were started with a string.
		StopCoroutine ("AsyncReceiver");
	}

	/// <summary>
	/// 再ログイン後の処理をしなければならないか
	/// </summary>
	/// <returns><c>true</c>, if check relogin after was needed, <c>false</c> otherwise.</returns>
	bool NeedCheckReloginAfter()
	{
		// Returns true when the map has an effect to play for the quest just finished, and Start
		// then defers the day-change check. In the raid town, that means returning from a raid
		// (lastMode AfterRaid) while the raid is open and a boss is still selected. The raid town
		// never falls through to the checks below.
		if (isRaidTown) {
			if (PanelTown.lastMode == PanelTown.LastMode.AfterRaid && DataManager.gameinfo.raid.isOpen) {
				RaidBossParam raidParam = PanelTown.GetSelectedRaidBossInfo ();
				if (raidParam != null) {
					return true;
				}
			}
			return false;
		}

		// The tutorial and maps without an area (negative id) never have a pending effect.
		if ( SequenceManager.IsTutorial() || _currentAreaID < 0) {
			return false;
		}

		// A cover-event area whose event is no longer playable is treated as having nothing to
		// replay.
		if( isCoverEventArea && !DataManager.gameinfo.cover.isPlayable )
			return false;

		// 現在のマップと最後にプレイのマップをチェック
		daAreaInfo area = DataManager.map.getAreaInfo (_currentAreaID);
		// lastPlayedQuest is a record of the quest as it was last played. It is compared below
		// with the current progress digest of the same quest id to see what the last run changed.
		QuestDigest qdt = DataManager.quest.lastPlayedQuest;
		if (area == null || qdt == null) {
			return false;
		}

		if (_currentTownID >= 0) {

			// クエストの演出処理がある場合
			if( !PanelTown._setQuestEffect )
				return false;

			// qd is looked up without a null check and is used by both branches below, so the last
			// played quest id must exist in the progress data.
			QuestDigest qd = DataManager.quest.getDigestProgress (qdt.quest_id);

			// 宝箱イベントが発生している場合
			if (qdt.eneset_treasure != null) {
				// Both treasure arrays are indexed with the same ii, so the progress digest needs
				// at least as many entries as the last-played one. An entry that was closed in the
				// last-played record but is no longer closed in progress counts as a pending
				// effect. The main-step comparison runs only when there is no treasure array.
				for (int ii = 0; ii < qdt.eneset_treasure.Length; ii++) {
					if (qdt.eneset_treasure [ii].isClosed && !qd.eneset_treasure [ii].isClosed) {
						return true;
					}
				}
			}
			// mainクエストが進行する場合
			else if (qd.stepCurrent > qdt.stepCurrent) {
				return true;
			}
		} else {
			// 移動演出処理がある場合
			if( PanelAreaMap._setRouteOpenEffect && DataManager.quest.isRouteOpenQuest ) {
				daRouteInfo route = null;
				// Outside a town, a route-open effect is pending only when both static flags allow
				// it and an event-free route (events == 0) in this area matches the last quest's
				// area id and from/to pair exactly.
				for( int ii=0 ; ii<area.routes.Count ; ii++ ) {
					route = area.routes[ii];
					if( route.events == 0 && route.areaId == qdt.area_id ) {
						if( route.from == qdt.from && route.to == qdt.to ) {
							return true;
						}
					}
				}
			}
		}

		return false;
	}

	/// <summary>
	/// 趣向イベントが終了した
	/// </summary>
	private void ShowCoverEventIsOver()
	{
		// Shows an OK-only notice that the event has ended. It leaves _state and the notification
		// step untouched.
		CreateCommonDialog();
		_commonDialog.SetCommonDialog(delegate(bool result) {
			// Unity's overloaded == makes this null inside the callback if the component was
			// destroyed while the dialog was open. The guard keeps the callback from touching
			// destroyed panels; every dialog and server callback in this class repeats it.
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}

			DismissCommonDialog("SE_TOUCH");
		}, PanelCommonDialog.TitleType.None, string.Empty, Localization.instance.Get("ID_MSG_END_CHRONICLE"), true, false);
        _commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
    }

	/// <summary>
	/// マップ情報取得
	/// </summary>
	private void	UpdateMapInfo()
	{
		// Refreshes quest and map data and the player info. It then works out which one-shot
		// effects Update should play once the panel is idle: the fever effect, a conquest
		// expedition result, or a conquest battle end.
		DataManager.quest.updateMap();
		_gameInfo.UpdatePlayerInfo();

		_showCoverFeverEffect = false;
		if( DataManager.cover.isPlayable ) {
			// The fever flag is only set while the cover event is playable.
			_showCoverFeverEffect = DataManager.cover.hasFeverEffect();
		}

		// The two conquest fields exclude each other. An expedition result wins and discards the
		// stored battle base id; otherwise that id, if positive, is queued for
		// ConquestBattleFinish.
		_showConquestEffect   = false;
		_showConquestBattleEnd= -1;
		if( DataManager.gameinfo.subjugation != null ) {
			if( DataManager.conquest.getCurrentCoquestEventData() != null && DataManager.conquest.getCurrentCoquestEventData().isPlayable ) {
				_showConquestEffect = DataManager.conquest.isExpedition();
				if( !_showConquestEffect ) {
					_showConquestBattleEnd = DataManager.conquest.getPreBattleBaseId();
				}
				else {
					DataManager.conquest.setPreBattleBaseId(-1);
				}
			}
			else {
				// With no playable conquest event, the stored expedition count and battle id are
				// reset, so neither can be replayed later.
				DataManager.conquest.setPreExpeditionCnt();
				DataManager.conquest.setPreBattleBaseId(-1);
			}
		}

        // 新しくクエストでプレイアブルになったキャラクター情報クリア
        PanelLvUpChara._newQuestCharaList.Clear();
    }

	/// <summary>
	/// オブジェクト始動
	/// </summary>
	private void OnEnable()
	{
		// The handler is subscribed only while the component is enabled. OnDisable removes it, so
		// a disabled or destroyed map gets no touch callbacks.
		FingerGestures.OnFingerDown += SeqMap_OnFingerDown;
	}

	/// <summary>
	/// オブジェクト停止
	/// </summary>
	private void OnDisable()
	{
		FingerGestures.OnFingerDown -= SeqMap_OnFingerDown;
	}

	/// <summary>
	/// BGM再生
	/// </summary>
	private void PlayBGM()
	{
		// The world map always plays the menu track. Every other map type picks a field track by
		// world, or the conquest track.
		if( _currentMapType == MapType.World ) {
			SoundManager.GetBgmPlayer().Play("BGM_MENU");
		}
		else {
			// ワールドＭＡＰは全体で１曲流す
			int worldID = -1;
			// The area's world id is read first, but a positive _currentWorldID overrides it. The
			// raid town fallback to world 1 applies only when _currentWorldID is not positive,
			// which Start prevents by clamping it to at least 1.
			daAreaInfo area = DataManager.map.getAreaInfo(_currentAreaID);
			if( area != null ) {
				worldID = area.worldId;
			}
			if( _currentWorldID > 0 ) {
				worldID = _currentWorldID;
			}
			else if( isRaidTown ) {
				worldID = 1;
			}

			// The conquest town track takes precedence over any world track.
			if( isConquestTown ) {
				// 討伐戦のBGM
				SoundManager.GetBgmPlayer().Play("BGM_FIELD_TOUBATU_01");
			}
			else
			if( worldID == 1 ) {
				// ワールド１のBGM
				if( SoundManager.GetBgmPlayer().IsPlaying("BGM_FIELD_01_LOOP") ) {
					// If the world 1 loop is already playing, it is only faded back in, so
					// returning from a town does not restart the intro.
					SoundManager.GetBgmPlayer().FadeIn(0.3f);
				}
				else {
					SoundManager.GetBgmPlayer().PlayIntroLoop("BGM_FIELD_01_INTRO", "BGM_FIELD_01_LOOP");
				}
			}
			else {
				SoundManager.GetBgmPlayer().Play("BGM_FIELD_02");
			}
		}
	}

	/// <summary>
	/// レイドアイコン作成
	/// </summary>
	private void CreateRaidBossIcon()
	{
		// The icon is created once under _nullRaidBossItem and reused until another method
		// destroys it and nulls the field.
		if( _raidBossIcon != null ) {
			return;
		}

		// アイコン配置
		GameObject item = NGUITools.AddChild(_nullRaidBossItem, UnityEngine.Resources.Load("2D/Prefab/NetEvent/Button_BossIcon") as GameObject);
		item.name = "Button_BossIcon";
		_raidBossIcon = item.GetComponent<RaidBossIcon>();
		_raidBossIcon.Initialize(this.gameObject);
	}

	/// <summary>
	/// レイドボス演出開始
	/// </summary>
	private void ShowRaidBossEffect()
	{
		// The effect panel must already exist, built by CreateRaidEventItem. Without it the call
		// does nothing and _showRaidBossEffect stays set, so Update tries again on the next idle
		// frame.
		if( _raidBossEffect == null ) {
			return;
		}

		// ＢＧＭとＳＥを鳴らして演出開始
		SoundManager.GetBgmPlayer().FadeOut(0.2f, 0.3f);
		SoundManager.GetSePlayer().PlaySE("SE_EVENT_OPEN");

		// Input is blocked and _state is set to RaidBossEffect, whose Update case is empty, until
		// the panel calls EndRaidEffect.
		_touchBlock.enabled = true;
		_raidBossEffect.StartEffect();
		_showRaidBossEffect = false;
		_state = MapSeqState.RaidBossEffect;
	}

	/// <summary>
	/// ボス出現演出終了
	/// </summary>
	private void EndRaidEffect()
	{
		// 演出を破棄
		_raidBossEffect.gameObject.SetActive(false);
		// CreateRaidEventItem passes the name "EndRaidEffect" as a string to the effect panel, so
		// renaming this method breaks the callback. The method destroys the panel, clears both
		// pending-effect flags, shows the icon and returns to the state that matches the map type.
		NGUITools.Destroy(_raidBossEffect.gameObject);
		_raidBossEffect = null;

		// 演出状態解除
		_showRaidBossEffect = false;
		// Clearing the new-boss flag on the data side stops UpdateMapDispStatus from scheduling
		// the same effect again.
		DataManager.raid.clearNewOwnedBossEffect();

		// 入力を戻す
		_touchBlock.enabled = false;

		// アイコン更新
		CreateRaidBossIcon();
		_raidBossIcon.ShowButton(true);
		_raidBossIcon.SetInactiveMode(false);

		// 演出が終了したときの状態に戻す
		if( _currentMapType == MapType.Area ) {	// エリアマップに表示しているなら
			// Only the area map and the town screen can start this effect, so those two states are
			// the only ones to return to.
			_state = MapSeqState.AreaMap;
		}
		else {
			_state = MapSeqState.SelectQuest;
		}

		SoundManager.GetBgmPlayer().FadeIn(0.2f);
	}

	/// <summary>
	/// フィーバータイム演出
	/// </summary>
	private void ShowCoverFeverEffect()
	{
		// ＢＧＭとＳＥを鳴らして演出開始
		SoundManager.GetBgmPlayer().FadeOut(0.2f, 0.3f);
		SoundManager.GetSePlayer().PlaySE("SE_EVENT_OPEN");

		// The effect panel gets this object and the string "EndFeverEffect" as its end callback.
		// The panel is not stored in a field; it is left to end and clean itself up.
		GameObject obj = NGUITools.AddChild(_nullEventEffect, UnityEngine.Resources.Load("2D/Prefab/NetEvent/Panel_Travel_Fever") as GameObject);
		PanelFeverEffect fevelEff = obj.GetComponent<PanelFeverEffect>();
		fevelEff.Initialize(DataManager.cover.fever.type, DataManager.cover.feverText, this.gameObject, "EndFeverEffect");

		_touchBlock.enabled = true;
		// CoverFeverEffect has an empty Update case, so the map waits here until EndFeverEffect
		// runs.
		_state = MapSeqState.CoverFeverEffect;
	}

	/// <summary>
	/// フィーバータイム演出終了
	/// </summary>
	private void EndFeverEffect()
	{
		// The fever effect panel calls this by the name passed in ShowCoverFeverEffect.
		_showCoverFeverEffect = false;
		// The data-side flag is cleared so that UpdateMapInfo does not set _showCoverFeverEffect
		// again on the next map load.
		DataManager.cover.clearFeverModeEffect();

		// 入力を戻す
		_touchBlock.enabled = false;

		// 演出が終了したときの状態に戻す
		if( _currentMapType == MapType.Area ) {	// エリアマップに表示しているなら
			_state = MapSeqState.AreaMap;
		}
		else {
			_state = MapSeqState.SelectQuest;
		}

		SoundManager.GetBgmPlayer().FadeIn(0.2f);
	}

	/// <summary>
	/// 討伐戦演出
	/// </summary>
	private void ShowNextConquestEffect()
	{
		// Reward points decide the path. With points, the stage-clear result window opens in the
		// ConquestResultEffect state, and the reward data is cleared right away so it is shown
		// only once. Without points, the effect ends at once.
		DataManager.conquest.setPreExpeditionCnt();
		// 報酬ポイントがあるかどうかでリザルトを表示するか選択する
		if( DataManager.conquest.getRewardPoint() > 0 ) {
			_panelTown.CreateConquestStageSelect(PanelConquestStageSelect.eWindowType.StageClear, DataManager.conquest.data.expedition_cnt);
			// _showConquestEffect stays true on this path. After the result window closes, the
			// next idle Update calls this method again, finds the reward points now 0, and
			// EndNextConquestEffect clears the flag.
			_state = MapSeqState.ConquestResultEffect;
			// Clearing the expedition flag stops UpdateMapDispStatus from queuing the effect again
			// in the conquest town.
			DataManager.conquest.setExpedition(false);
			DataManager.conquest.setRewardPoint(0, 0);
			DataManager.conquest.resetRewardItem();
		}else {
			EndNextConquestEffect();
			DataManager.conquest.setExpedition(false);
		}
	}

	/// <summary>
	/// 討伐戦演出終了
	/// </summary>
	private void EndNextConquestEffect()
	{
		// Clears the pending conquest effect, gives input back, returns to the state that matches
		// the map type, and fades the music in over 2 seconds.
		_showConquestEffect = false;
		// 入力を戻す
		_touchBlock.enabled = false;

		// 演出が終了したときの状態に戻す
		if( _currentMapType == MapType.Area ) {	// エリアマップに表示しているなら
			_state = MapSeqState.AreaMap;
		}
		else {
			_state = MapSeqState.SelectQuest;
		}

		SoundManager.GetBgmPlayer().FadeIn(2f);
	}

	/// <summary>
	/// 討伐戦アイコン作成
	/// </summary>
	private void CreateConquestIcon()
	{
		// The icon is created once under _nullConquestItem and reused until another method
		// destroys it and nulls the field.
		if( _conquestIcon != null ) {
			return;
		}

		// アイコン配置
		GameObject item = NGUITools.AddChild(_nullConquestItem, UnityEngine.Resources.Load("2D/Prefab/NetEvent/Button_ConquestIcon2") as GameObject);
		item.name = "Button_ConquestIcon";
		_conquestIcon = item.GetComponent<ConquestIcon>();
		_conquestIcon.Initialize(this.gameObject);
	}

	/// <summary>
	/// アプリの復帰処理
	/// </summary>
	void OnApplicationPause(bool pause) {
		// On resume, the notification chain restarts from CheckEntry. This is skipped in the
		// tutorial and during PurchaseCheckShow, so a pending purchase commit wait is not
		// abandoned.
		if( !pause ) {
			if( !SequenceManager.IsTutorial() && _notifyMode != NotifyMode.PurchaseCheckShow ) {
				_notifyMode = NotifyMode.CheckEntry;
			}
			// With resume_update set, checkRefreshTmpData may pull the next temporary data refresh
			// forward to now.
			if( DataManager.config.resume_update ) {
				checkRefreshTmpData();
			}
		}
	}

	//*******************************
	// MAIN
	//*******************************
	/// <summary>
	/// アップデート
	/// </summary>
	void	Update()
	{
		// Max means no screen is active: CreateMap has not run yet, or an entry request or
		// sequence change is in flight. Skipping here stops the back key, the status refresh and
		// the state switch alike.
		if( _state == MapSeqState.Max ) {
			return;
		}

		// The back key only acts when nothing is blocking input and no overlay is open. Overlays
		// are found by GameObject name, so those panels must keep the names Panel_Web,
		// Panel_Common and Panel_MissionInfo for this check to see them.
		if (SequenceManager.IsAndroidBack ()) {
			GameObject objWebDialog = GameObject.Find ("Panel_Web");
			GameObject objDialog = GameObject.Find ("Panel_Common");
			GameObject objMissionInfo = GameObject.Find ("Panel_MissionInfo");
			// 通常のタップ入力の扱いとは違うが、一応条件をあわせる
			if (!SequenceManager.GetBlockFlag () &&
			    SequenceManager.GetTransitionState () == LoadingTransition.TransitionState.Max &&
			    (!PanelQuickInfo.onShow) && // クィック情報表示中
			    objDialog == null && objWebDialog == null && objMissionInfo == null) {
				// 更に終了イベント
				if (_state == MapSeqState.WorldMap) {
					// On the world map the back key first closes the home selection if it is open;
					// only otherwise does it leave for the title.
					if (_panelWorldMap.IsHomeSelectIn ()) {
						// home選び画面だけ出ていれば、ホーム選びクローズ
						_panelWorldMap.DismissHomeSelect ();
					} else if (!PanelQuickInfo.onShow) {
						// クィック情報表示していなければ
						if (!SequenceManager.IsTutorial ()) {
							// Leaving for the title clears the static map position and pending
							// guides, except in the tutorial.
							ClearMapStaticValues ();
						}
						SequenceManager.ChangeSequence ("TitleTop");
						return;
					}
				}
				else if (_state == MapSeqState.AreaMap || _state == MapSeqState.SelectQuest) {
					// On the area map an open digest panel is closed first; only otherwise does
					// the back key act as the exit button.
					if (_state == MapSeqState.AreaMap && _panelAreaMap != null && _panelAreaMap.IsDigestPanelIn ()) {
						// Areaマップで、ミッションボタンが押されていれば
						SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
						_panelAreaMap.DismissDigestPanel ();
						return;
					} else if (_btnExit.gameObject.activeSelf && _btnExit.isEnabled) { // Exitボタンが表示されて、有効にされている
						// ワールドマップ階層へ戻る
						Vector3 futterStarScreenPos = _camera.WorldToScreenPoint (_btnExit.transform.position);
						Ray ray = _camera.ScreenPointToRay (futterStarScreenPos);
						RaycastHit hit;
						if (Physics.Raycast (ray, out hit) && hit.collider != null) {
							if (hit.collider.name == "Button_Exit") {
								SoundManager.GetSePlayer().PlaySE("SE_FIX");
								Exit ();
								return;
							}
						}
					}
				}
			}
		}

		// 表示状態更新
		UpdateMapDispStatus();

		// In each map state, the touch block stays on until the fade has finished and the panel
		// reports a usable state. The case then reads the panel's state and acts on it.
		switch( _state ) {
		case MapSeqState.WorldMap:
			if( _panelWorldMap == null ) {
				break;
			}

			// Until the FadeWait transition finishes, input stays blocked and the world map panel
			// is not polled.
			if( !SequenceManager.IsFinishTransition(TransitionType.FadeWait) ) {
				_touchBlock.enabled = true;
			}
			else {
				_touchBlock.enabled = false;
				PanelHome.HomeState result = _panelWorldMap.GetCurrentState();
				// Notifications advance only while the panel is idle in its Update state, and
				// CheckNotification handles one step per call, so at most one step runs per frame.
				if (result == PanelHome.HomeState.Update) {
					CheckNotification();
				}
				UpdateWorldMap(result);
			}
			break;

		case MapSeqState.AreaMap:
			if( _panelAreaMap == null ) {
				break;
			}

			PanelAreaMap.AreaMapState result1 = _panelAreaMap.GetCurrentState();

			// Input stays blocked while the area map loads textures or reports Max, and no
			// selection is processed until loading ends.
			if( !SequenceManager.IsFinishTransition(TransitionType.FadeWait) || _panelAreaMap.IsLoadingTexture() || result1 == PanelAreaMap.AreaMapState.Max ) {
				_touchBlock.enabled = true;
			}
			else {
				_touchBlock.enabled = false;
				// At most one pending item runs per frame, in this priority: raid boss effect,
				// fever effect, conquest result, conquest battle end, then notifications. The
				// three effects break out before UpdateAreaMap, so a selection made that frame is
				// handled on a later frame.
				if (result1 == PanelAreaMap.AreaMapState.Update) {
					if( _showRaidBossEffect ) {
						ShowRaidBossEffect();
						break;
					}
					else if( _showCoverFeverEffect ) {
						// フィーバーが終わっていれば演出はせずに解除する
						if( DataManager.cover.feverMode != FeverType.None ) {
							ShowCoverFeverEffect();
						}
						else {
							_showCoverFeverEffect = false;
							DataManager.cover.clearFeverModeEffect();
							CheckNotification();
						}
						break;
					}
					else if (_showConquestEffect) {
						// 討伐戦
						ShowNextConquestEffect();
						break;
					}
					else if (_showConquestBattleEnd > 0) {
						ConquestParam param = DataManager.conquest.findConquestParam(_showConquestBattleEnd);
						_panelTown.ConquestBattleFinish(param);
						_showConquestBattleEnd = -1;
					}
					else {
						CheckNotification();
					}
				}
				UpdateAreaMap(result1);
			}
			break;

		case MapSeqState.SelectQuest:
			if( _panelTown == null ) {
				break;
			}

			PanelTown.LandmarkState result2 = _panelTown.GetCurrentState();

			if( !SequenceManager.IsFinishTransition(TransitionType.FadeWait) || result2 == PanelTown.LandmarkState.Max ) {
				_touchBlock.enabled = true;
			}
			else {
				_touchBlock.enabled = false;
				// The exit button is hidden during town changes and helper selection; it reappears
				// here once the town is idle.
				if( !_btnExit.gameObject.activeSelf ) {	// 表示してなかったら、表示
					_btnExit.gameObject.SetActive(true);
				}
                // In the raid town the cover panel's info button stays hidden while the cover
                // event is playable, matching InitCoverInfo.
                if (isRaidTown && DataManager.gameinfo.cover != null && DataManager.gameinfo.cover.isPlayable && _areaCompState != null)
                {
                    _areaCompState.HideInfoButton(true);
                }
				// The order is the same as on the area map, followed by the one-shot "next quest"
				// guides that other sequences set in the static fields. InformNextCoverEvent
				// breaks out before UpdateTown; the other guides fall through to it.
				if( result2 == PanelTown.LandmarkState.Update ) {
					if( _showRaidBossEffect ) {
						ShowRaidBossEffect();
						break;
					}
					else if( _showCoverFeverEffect ) {
						ShowCoverFeverEffect();
						break;
					}
					else if (_showConquestEffect) {
						// 討伐戦
						ShowNextConquestEffect();
						break;
					}
					else if (_showConquestBattleEnd > 0) {
						ConquestParam param = DataManager.conquest.findConquestParam(_showConquestBattleEnd);
						_panelTown.ConquestBattleFinish(param);
						_showConquestBattleEnd = -1;
					}
					else if( _showNextMainInfo ) {
						InformNextMain();
					}
					else if( _showNextChainInfo ) {
						InfoNextChain();
					}
					else if( _showNextCoverInfo ) {
						InformNextCoverEvent();
						break;
					}
					else if( _showNextRouteInfoForSelfTown ) {
						InformNextRouteForSelfTown();
					}
					else if( _showNextSideInfo ) {
						InfoNextSide();
					}
					else {
						CheckNotification();
					}

					// ミッションアイコンの更新
					if( _quickInfo._updateMissionIcon ) {
						_panelTown.UpdateMissionIcons();
						_quickInfo._updateMissionIcon = false;
					}
				}
				UpdateTown(result2);
			}
			break;

		case MapSeqState.SelectHelper:
			if( _panelHelperSelect == null ) {
				break;
			}

			PanelHelperSelect.eHelperSelectState result3 = _panelHelperSelect.GetState();
			// On Decide, _execMode selects the entry request and PanelTown.lastMode records what
			// the player will return from. _state then becomes Max so this case does not fire
			// again while the request is pending; the request callbacks later set DecAP.
			if( result3 == PanelHelperSelect.eHelperSelectState.Decide ) {
				if( _execMode == TownExecMode.Raid ) {
					DebugUtils.Assert(_selectedRaidInfo != null, "SeqMap: Raidが選ばれているのにRaidInfoがnullです");
					PanelTown.lastMode = PanelTown.LastMode.AfterRaid;
					ExecRaid();
				}
				else if( _execMode == TownExecMode.Casino ) {
					DebugUtils.Assert(_selectedQuest != null, "SeqMap: Casinoが選ばれているのに、_selectedQuestがnullです");
					PanelTown.lastMode = PanelTown.LastMode.AfterQuest;
					ExecCasino();
				}
				else if( _execMode == TownExecMode.Conquest ) {
					DebugUtils.Assert(_selectedConquest != null, "SeqMap: Conquestが選ばれているのに、_selectedConquestがnullです");
					PanelTown.lastMode = PanelTown.LastMode.AfterConquest;
					ExecConquest();
				}
				else {
					DebugUtils.Assert(_selectedQuest != null, "SeqMap: Questが選ばれているのに、_selectedQuestがnullです");
					PanelTown.lastMode = PanelTown.LastMode.AfterQuest;
					ExecQuest();
				}
				_state = MapSeqState.Max;
			}
			else if( result3 == PanelHelperSelect.eHelperSelectState.Exit || result3 == PanelHelperSelect.eHelperSelectState.Max ) {
				CloseHelperSelect();
			}

			// The side-button cover follows the CheckChara state and is re-evaluated every frame
			// while selecting.
			if( result3 == PanelHelperSelect.eHelperSelectState.CheckChara ) {
				SetSideCover(true);		// サイドボタンを透過画像で覆う
			}
			else {
				SetSideCover(false);	// サイドボタンの透過画像を外す
			}
			break;

		case MapSeqState.TreasureOpen:
			// 開け終わったら、クエストクリア報酬を表示する
			if( _treasureBox.IsAnimationEnd() ) {
				// A card reward is shown by the Reward sequence. Any other item is shown here by
				// the item-get effect, after which the treasure panel is destroyed and the field
				// nulled.
				ItemDetail item = _treasureBox.GetTreasureItem();
				if( item.isCardType == true ) {				// カードの場合は報酬画面へ
					_touchBlock.enabled = false;
					_selectedQuest = null;
					_state = MapSeqState.Max;
					// _state is set to Max first so no further map work runs while the sequence
					// changes.
					SequenceManager.ChangeSequence("Reward");
				}
				else {
					CreateItemGetEffect(item);
					_treasureBox.gameObject.SetActive(false);
					NGUITools.Destroy(_treasureBox.gameObject);
					_treasureBox = null;
				}
			}
			break;

		case MapSeqState.ItemGetEffect:
			// When the effect ends, the selection on the panel matching the map type is cleared
			// and the map state resumes.
			if( _panelGetItem.IsEffectEnd() ) {
				_touchBlock.enabled = false;
				_panelGetItem.DestroyEffect();
				_panelGetItem = null;
				if( _currentMapType == MapType.Area ) {
					_panelAreaMap.ClearSelectedState();
					_state = MapSeqState.AreaMap;
				}
				else {
					_panelTown.ClearSelectedState();
					_state = MapSeqState.SelectQuest;
				}
				_selectedQuest = null;
			}
			break;

		// Nothing runs here: the effect panel's call to EndRaidEffect leaves this state.
		case MapSeqState.RaidBossEffect:
			break;

		// Nothing runs here: the fever panel's call to EndFeverEffect leaves this state.
		case MapSeqState.CoverFeverEffect:
			break;

		// The map state returns once the result window closes. _showConquestEffect is left for
		// ShowNextConquestEffect to clear on its next call.
		case MapSeqState.ConquestResultEffect:
			// 演出でend処理
			if (_panelTown.isConquestResultEnd()) {
				if( _currentMapType == MapType.Area ) {	// エリアマップに表示しているなら
					_state = MapSeqState.AreaMap;
				}
				else {
					_state = MapSeqState.SelectQuest;
				}
			}
			break;

		// Waits for the town panel's exit animation, started by Exit, SelectRaidBoss,
		// SelectConquest or SelectConquestTown. While it animates, the panel reports
		// LandmarkState.Max.
		case MapSeqState.TownAnimWait:
			if( _panelTown == null ) {
				break;
			}

			// 入力止めておく
			_touchBlock.enabled = true;
			PanelTown.LandmarkState result4 = _panelTown.GetCurrentState();
			if( result4 != PanelTown.LandmarkState.Max ) {
				_touchBlock.enabled = false;
				// If the town id is already the raid or conquest town here, the player was leaving
				// another town for it. The map type is set back to Area so that SelectRaidBoss or
				// SelectConquestTown takes its Area branch and builds the new town.
				if (_currentTownID == _raidBossTownID) {
					_currentMapType = MapType.Area;
					SelectRaidBoss();
				}
				else if (_currentTownID == _conquestTownID) {
					_currentMapType = MapType.Area;
					SelectConquestTown();
				}
				else if( _currentMapType == MapType.Area ) {	// エリアマップに戻る
					if (_raidBossIcon != null) {
						bool listEnable = DataManager.raid.listEnable;
						_raidBossIcon.SetButtonActive(listEnable);
						_raidBossIcon.SetInactiveMode(!listEnable);
					}
					if (_conquestIcon != null) {
						bool listEnable = DataManager.conquest.isConquestPlayable();
						_conquestIcon.SetButtonActive(listEnable);
						_conquestIcon.SetInactiveMode(!listEnable);
					}
					CreateMap(MapType.Town);
				}
			}
			break;

		case MapSeqState.DecAP:
			// _counter counts down from 1.5 s. param maps the span from 1.0 s down to 0.5 s
			// linearly onto 1 to 0, so the shown AP holds the old value for 0.5 s, drains over 0.5
			// s, then holds the new value. Example: old 30, new 20, _counter 0.75 gives param 0.5
			// and shows 25. With _counter 0 (AP did not drop), the else branch runs on the first
			// frame.
			_counter -= Time.deltaTime;
			if( _counter > 0.0f ) {
				float param = Mathf.Clamp((_counter-0.5f)/0.5f, 0.0f, 1.0f);
				_staminaDisp = DataManager.user.player.staminaNow + (int)((_staminaPre-DataManager.user.player.staminaNow) * param);
			}
			else {
                // The animation ends, and _state goes to Max so the sequence change happens only
                // once.
                _staminaDisp = -1;
                _state = MapSeqState.Max;
                // A drama attached to the entered battle plays first through the Event sequence.
                // Conquest dramas are keyed by the current base id, all others by drama id and
                // chapter.
                bool hasDrama = DataManager.battle.hasDrama;
				if( hasDrama ) {
					// ドラマがあればイベントへ
					if (_selectedConquest != null) {
						SeqEvent.SetDramaInfo(DataManager.conquest.execCurrent.base_id, DataManager.battle.drama, null);
					}
					else {
						SeqEvent.SetDramaInfo(DataManager.battle.drama.dramaID, DataManager.battle.drama.chapter, false, DataManager.battle.drama, null);
					}
					SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
				}
				else {
					SequenceManager.ChangeSequence("SelectBattle", TransitionType.FadeWait);
				}
			}
			break;

		case MapSeqState.ForceBattle:
			SequenceManager.ChangeSequence("SelectBattle", TransitionType.FadeWait);
			break;
		}
	}

	/// <summary>
	/// ワールドマップ処理
	/// </summary>
	private void UpdateWorldMap(PanelHome.HomeState state)
	{
		switch( state ) {
		// 1:地図の拠点を選んだ
		case PanelHome.HomeState.SelectArea:
			// FadeWait keeps Update's switch idle until the transition callback has built the next
			// map.
			_state = MapSeqState.FadeWait;

			checkRefreshTmpData();

			SequenceManager.StartTransition(TransitionType.FadeWait, delegate() {
				// The selected area id is read inside the callback, before the world panel is
				// destroyed.
				_currentAreaID = _panelWorldMap.GetSelectedArea();
				_panelWorldMap.DestroyWorldMap();
				_panelWorldMap = null;
				if( !isConquestTown ) {
					_mainMenu.BringIn();
				}

				// エリアマップに切り替え
				_currentMapType = MapType.Area;
				// Passing World as the last type makes CreateMap replay the field music for the
				// new area.
				CreateMap(MapType.World);
			});
			break;

		// 2:バナーを選んだ
		case PanelHome.HomeState.SelectBanner:
			_state = MapSeqState.FadeWait;
			SequenceManager.StartTransition(TransitionType.FadeWait, delegate() {
				_panelWorldMap.DestroyWorldMap();
				_panelWorldMap = null;
				if( !isConquestTown ) {
					_mainMenu.BringIn();
				}
				// For a banner, the static _isArea decides whether the banner opens an area map or
				// goes straight to a town.
				_currentMapType = (_isArea ? MapType.Area : MapType.Town);
				CreateMap(MapType.World);
			});
			break;

		// 3:プレゼントボックスを開く
		case PanelHome.HomeState.SelectPresent:
			// In the tutorial, opening the present box also advances the tutorial step.
			if( SequenceManager.IsTutorial() ) {
				_mapTutorial.OnTapGUI();
			}
			_state = MapSeqState.Max;
			SequenceManager.ChangeSequence("Present");
			break;

		// 4:趣向クエストのドラマを再生
		case PanelHome.HomeState.CoverOpeningDrama:
			// The opening drama's data must already be prepared for the Event sequence; this case
			// only switches to it.
			_state = MapSeqState.Max;
			SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
			break;
		}
	}
	
	/// <summary>
	/// エリアマップ処理
	/// </summary>
	private void UpdateAreaMap(PanelAreaMap.AreaMapState state)
	{
		switch (state) {
		// 1:地図の拠点を選んだ
		case PanelAreaMap.AreaMapState.SelectLandmark:
			// Selecting a landmark may pull the temporary data refresh forward (see
			// checkRefreshTmpData).
			checkRefreshTmpData();
			if ( SequenceManager.IsTutorial() ) {
				_mapTutorial.OnTapGUI();
			}

			// 町画面に切り替え
			// 	それぞれの町とクエストへの入り口処理は町側で担当する
			// 今回選んだ拠点を覚えておく
			_currentTownID = _panelAreaMap.GetSelectedLandmark();
			// The last visited town is remembered per area and per player in PlayerPrefs. The raid
			// town is never saved there.
			if (_currentTownID != _raidBossTownID) {
				PlayerPrefs.SetInt ("LastFrom" + TalrorixPlugin.PlayerPref + _currentAreaID.ToString (), _currentTownID);
			}

			// 戻るボタンを非表示
			_btnExit.gameObject.SetActive(false);

			// The town is built at once with Area passed as the last type, so CreateMap asks
			// PanelTown for its entry (asset-loading) animation and restarts the music.
			_currentMapType = MapType.Town;
			CreateMap(MapType.Area);
			break;

			// 所持上限をオーバーしているかを確認
		case PanelAreaMap.AreaMapState.CardNumOver:
			// The selection is cleared before the warning, so the player must pick again after
			// dealing with the card limit.
			_panelAreaMap.ClearSelectedState();
			SetCardNumOverWarning();
			break;

		// スタミナチェック
		case PanelAreaMap.AreaMapState.CheckAP:
			_selectedQuest = _panelAreaMap.GetSelectedQuest();
			_selectedRaidInfo = null;
			_selectedConquest = null;

			{
				// Needed AP is the quest's stamina times the AP bonus rate, truncated toward zero:
				// stamina 15 at rate 0.5 gives 7. When AP is short, CheckAP shows the recovery
				// flow itself, and SelectItem puts the area map back into selecting.
				float bonusRate = DataManager.various.GetAPBonus(_selectedQuest.quest_id);
				int needAP = (int)((float)_selectedQuest.stamina * bonusRate);
				bool isDispHelper = CheckAP(needAP);
				if( isDispHelper )
				{
					_panelAreaMap.ExecTarget();
				}
				else
				{
					// ＡＰが足りなければ、選択状態に戻す
					_panelAreaMap.SelectItem();
				}
				if (SequenceManager.IsTutorial())
					_mapTutorial.OnTapGUI();
			}
			break;

		// 戦闘ターゲットが選ばれた
		case PanelAreaMap.AreaMapState.SelectBattleTarget:
			_selectedQuest = _panelAreaMap.GetSelectedQuest();
			_selectedRaidInfo = null;
			_selectedConquest = null;
			if( _selectedQuest == null ) {
				break;
			}

			// 拠点に入る
			_execMode = TownExecMode.Quest;

			//ヘルパーを選択させるかどうか
			bool isShowHelperSelect = true;
			// In the tutorial, helper selection is skipped for steps strictly before
			// StartHelperSelect, and the quest then runs with no helper.
			if( SequenceManager.IsTutorial() ) {
				TutorialManager.TutorialStep step = TutorialManager.GetCurrentTutorialStep();
				if( step < TutorialManager.TutorialStep.StartHelperSelect ) {
					isShowHelperSelect = false;
				}
			}

			if (_areaCompState != null)
            {
                _areaCompState.gameObject.SetActive(false);
            }
			if (_casinoState != null)
            {
                _casinoState.gameObject.SetActive(false);
            }
			if (_casinoInfo != null)
            {
                _casinoInfo.gameObject.SetActive(false);
            }
			if (_areaConquestState != null)
            {
                _areaConquestState.gameObject.SetActive(false);
            }
			if( _conquestIcon != null ) {
				_conquestIcon.ShowInfomation(false);	// 討伐戦ポイントとＡＰを隠す
			}

			// _selectedQuestId is saved before the fade so that, if the sequence restarts,
			// StartMap reopens helper selection for this quest.
			if (isShowHelperSelect)
            {
                _selectedQuestId = _selectedQuest.quest_id;
                _mainMenu.Dismiss();
				_state = MapSeqState.FadeWait;
				SequenceManager.StartTransition(TransitionType.Fade, delegate () {
					SequenceManager.FinishTransition();
					_panelAreaMap.Dismiss();
					CreateHelperSelect();
				});
			}
			else
            {
				DebugUtils.Assert(_selectedQuest != null, "SeqMap: Questが選ばれているのに、_selectedQuestがnullです");
				PanelTown.lastMode = PanelTown.LastMode.AfterQuest;
                // Clearing selectedHelper makes ExecQuest send -1 as the helper uid.
                DataManager.battle.selectedHelper = null;
                ExecQuest();
			}
			break;

		// 報酬ボックス取得が押された
		case PanelAreaMap.AreaMapState.TreasureGet:
			// The earned item is shown through the treasure box animation, then the item-get
			// effect.
			ItemDetail item = _panelAreaMap.GetEarnedItem();
			OpenTreasureBox(item);
			break;
		}
	}

	/// <summary>
	/// 街マップ処理
	/// </summary>
	private void UpdateTown(PanelTown.LandmarkState state)
	{
		switch (state) {
			// 所持上限をオーバーしているかを確認
			case PanelTown.LandmarkState.CardNumOver:
				// The selection is cleared before the card limit warning, as on the area map.
				_panelTown.ClearSelectedState();
				SetCardNumOverWarning ();
				break;

			// スタミナチェック
			case PanelTown.LandmarkState.CheckAP:
				{
					// Needed AP is computed as in UpdateAreaMap, and the town panel either
					// executes the quest or goes back to selecting.
					_selectedQuest = _panelTown.GetSelectedQuestDigest();
					_selectedRaidInfo = null;
					_selectedConquest = null;
					float bonusRate = DataManager.various.GetAPBonus(_selectedQuest.quest_id);
					int needAP = (int)((float)_selectedQuest.stamina * bonusRate);
					bool isDispHelper = CheckAP(needAP);
					if (isDispHelper) {
						_panelTown.ExecQuest();
					} else {
						// ＡＰが足りなければ、選択状態に戻す
						_panelTown.SelectItem();
					}
					if (SequenceManager.IsTutorial())
						_mapTutorial.OnTapGUI();
				}
				break;

				// クエストが選ばれた
			case PanelTown.LandmarkState.SelectQuest: {
					_selectedQuest = _panelTown.GetSelectedQuestDigest ();
					_selectedRaidInfo = null;
					_selectedConquest = null;
					if (_selectedQuest == null) {
						break;
					}
					// 拠点に入る
					_execMode = TownExecMode.Quest;

					//ヘルパーを選択させるかどうか
					bool isShowHelperSelect = true;
					// Here the tutorial also skips helper selection at StartHelperSelect itself,
					// using <= rather than the area map's <.
					if (SequenceManager.IsTutorial ()) {
						TutorialManager.TutorialStep step = TutorialManager.GetCurrentTutorialStep ();
						if (step <= TutorialManager.TutorialStep.StartHelperSelect) {
							isShowHelperSelect = false;
						}
					}
					if (_areaCompState != null) {
						_areaCompState.gameObject.SetActive (false);
					}
					if (_casinoState != null) {
						_casinoState.gameObject.SetActive (false);
					}
					if (_casinoInfo != null) {
						_casinoInfo.gameObject.SetActive (false);
					}
					if (_areaConquestState != null) {
						_areaConquestState.gameObject.SetActive (false);
					}
					if (_conquestIcon != null) {
						_conquestIcon.ShowInfomation (false);	// 討伐戦ポイントとＡＰを隠す
					}

					if (isShowHelperSelect) {
						_selectedQuestId = _selectedQuest.quest_id;
						_mainMenu.Dismiss ();
						_state = MapSeqState.FadeWait;
						SequenceManager.StartTransition (TransitionType.Fade, delegate () {
							SequenceManager.FinishTransition ();
							_panelAreaMap.Dismiss ();
							_panelTown.Dismiss (false);
							CreateHelperSelect ();
						});
					} else {
						DebugUtils.Assert (_selectedQuest != null, "SeqMap: Questが選ばれているのに、_selectedQuestがnullです");
						PanelTown.lastMode = PanelTown.LastMode.AfterQuest;
						DataManager.battle.selectedHelper = null;
						ExecQuest ();
					}
				}
				break;

				// 魂力チェック
			case PanelTown.LandmarkState.CheckSoul:
				// The raid soul check opens the recovery or purchase dialogs. SelectItem then puts
				// the town back into selecting whatever the check shows.
				_selectedRaidInfo = PanelTown.GetSelectedRaidBossInfo();
				_selectedQuest = null;
				_selectedConquest = null;
				if( _selectedRaidInfo != null ) {
					CheckSoul();
					_panelTown.SelectItem();
				}
				break;

			// Raid entry stores the boss id in _selectedQuestId. The exec mode is set inside the
			// fade callback, before CreateHelperSelect runs.
			case PanelTown.LandmarkState.SelectRaid:
				_selectedRaidInfo = PanelTown.GetSelectedRaidBossInfo();
				_selectedQuest = null;
				if( _selectedRaidInfo == null ) {
					break;
				}
				_selectedQuestId = _selectedRaidInfo.boss_id;
				_mainMenu.Dismiss();
				_state = MapSeqState.FadeWait;
				SequenceManager.StartTransition(TransitionType.Fade, delegate() {
					SequenceManager.FinishTransition();
					// 拠点に入る
					_execMode = TownExecMode.Raid;
					_panelTown.Dismiss(false);

					if( _panelAreaMap != null ) {
						_panelAreaMap.Dismiss();
					}
					if( _areaCompState != null ) {
						_areaCompState.gameObject.SetActive(false);
					}
					if( _casinoState != null ) {
						_casinoState.gameObject.SetActive(false);
					}
					if( _casinoInfo != null ) {
						_casinoInfo.gameObject.SetActive(false);
					}
					if( _areaConquestState != null ) {
						_areaConquestState.gameObject.SetActive(false);	// 討伐戦ポイントとＡＰを隠す
					}
					if( _conquestIcon != null ) {
						_conquestIcon.ShowInfomation(false);	// 討伐戦ポイントとＡＰを隠す
					}

					CreateHelperSelect();
				});
				break;

			// The exit buttons of the special towns reuse Exit, which returns to the area map or
			// the world map.
			case PanelTown.LandmarkState.ExitRaid:
				Exit();
				break;

				// カジノの選択
			case PanelTown.LandmarkState.SelectCasino:
				_selectedQuest = _panelTown.GetSelectedQuestDigest ();
				_selectedRaidInfo = null;
				_selectedConquest = null;
				if (_selectedQuest == null) {
					break;
				}
				// 拠点に入る
				_execMode = TownExecMode.Casino;
				_selectedQuestId = _selectedQuest.quest_id;
				_mainMenu.Dismiss();
				if (_casinoState != null) {
					_casinoState.gameObject.SetActive (false);
				}
				if (_casinoInfo != null) {
					_casinoInfo.gameObject.SetActive (false);
				}
				_state = MapSeqState.FadeWait;
				SequenceManager.StartTransition (TransitionType.Fade, delegate () {
					SequenceManager.FinishTransition ();
					_panelAreaMap.Dismiss ();
					_panelTown.Dismiss (false);
					CreateHelperSelect ();
				});
				break;

			case PanelTown.LandmarkState.ExitCasino:
				Exit();
				break;

				// ブレイブのチェック
			case PanelTown.LandmarkState.CheckBrave:
				_selectedQuest = null;
				_selectedRaidInfo = null;
				_selectedConquest = null;
				CheckBrave();
				_panelTown.SelectItem();
				break;

			// Conquest ids come from DataManager.conquest.execCurrent rather than from the
			// selected param, and both static ids are set to the same base id.
			case PanelTown.LandmarkState.SelectConquest:
				_selectedQuest = null;
				_selectedRaidInfo = null;
				_selectedConquest = PanelTown.GetSelectedConquestParam ();
				// 拠点に入る
				_execMode = TownExecMode.Conquest;
				_selectedConquestId = DataManager.conquest.execCurrent.base_id;
				_selectedQuestId = DataManager.conquest.execCurrent.base_id;
				_mainMenu.Dismiss ();
				_state = MapSeqState.FadeWait;
				SequenceManager.StartTransition (TransitionType.Fade, delegate () {
					SequenceManager.FinishTransition ();
					if (_panelAreaMap != null) {
						_panelAreaMap.Dismiss ();
					}
					if (_panelTown != null) {
						_panelTown.Dismiss (false);
					}
					CreateHelperSelect ();
				});
				break;

			case PanelTown.LandmarkState.ExitConquest:
				Exit();
				break;

			// クエストクリアBOXが選ばれた
			case PanelTown.LandmarkState.QuestClear:
				// The quest-clear box opens the last played quest's reward. With no reward, the
				// selection is just cleared.
				QuestDigest qd = DataManager.quest.lastPlayedQuest;
				if( qd == null || qd.reward == null ) {
					_panelTown.ClearSelectedState();
					_state = MapSeqState.SelectQuest;
				}
				else if( qd.reward != null ) {
					OpenTreasureBox(qd.reward);
				}
				break;
		}
	}

	/// <summary>
	/// クエスト実行
	/// </summary>
	private void ExecQuest()
	{
		// _state becomes Max at once so Update stops acting while questEntry is in flight.
		_state = MapSeqState.Max;
        SequenceManager.ShowProgressIcon(true);

		// -1 is sent as the helper uid when no helper was chosen.
		int hid = -1;
		if( DataManager.battle.selectedHelper != null ) {
			hid = DataManager.battle.selectedHelper.uid;
		}
		// Clearing the pending id keeps StartMap from reopening helper selection after the battle.
		_selectedQuestId = -1;

		// AP before entry is saved so the DecAP animation can start from it after the server
		// deducts the cost.
		_staminaPre = DataManager.user.player.staminaNow;

		ExecQuest_sub(_selectedQuest.type, _selectedQuest.quest_id, hid, DataManager.battle.partyIdx, MapSeqState.DecAP);
	}
    /// <summary>
    /// ExecQuest and ExecCasino share this helper. It sends questEntry; on success it marks the
    /// quest entered, arms the town and route effects for the return to the map, and moves to
    /// next_state. On failure it shows an error and then either reloads the map (event over) or
    /// closes helper selection.
    /// </summary>
    private void ExecQuest_sub(QuestType qtype, int qid, int hid, int pindex, MapSeqState next_state)
    {
        DataManager.accessor.questEntry((DP_RESULT result) => {
            SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
            
            // A result of 0 is success.
            if (result == 0)
            {
				DataManager.quest.enterQuest(qid);
				// NeedCheckReloginAfter and the map panels read these static flags after the
				// battle to decide whether to play the quest and route effects.
				PanelTown._setQuestEffect = true;
				PanelAreaMap._setRouteOpenEffect = true;
				SoundManager.GetBgmPlayer().FadeOut(0.3f);

				_state = next_state;
				_counter = 0.0f;
				// _counter is set to 1.5 to start the drain animation only when AP actually went
				// down. Otherwise DecAP changes sequence on the next frame.
				if( DataManager.user.player.staminaNow < _staminaPre ) {
					_gameInfo.ShowInfoPanelOnly();
					_counter = 1.5f;
				}
            }
            else
            {
				if( SequenceManager.IsTutorial() ) {
					// In the tutorial, any entry failure throws an exception with the message
					// ReturnToTitle instead of showing a dialog.
					throw new System.Exception("ReturnToTitle");
				}

				string msg = "";
				// The error text is chosen by result code, and unknown codes include the numeric
				// code in the message.
				if (result == DP_RESULT.ERR_COVER_FINISHED) {
                    msg = Localization.instance.Get("ID_MSG_CHRONICLE_EVENT_ENDED_GO_HOME");
                }
				else if( result == DP_RESULT.ERR_USER_NOT_ENOUGH_STAMINA ) {
					msg = Localization.instance.Get("ID_MSG_LACK_OF_AP");
				}
				else if( result == DP_RESULT.ERR_QUEST_NOT_ENOUGH_CASINO_COIN ) {
                    msg = "任务所需要的游乐场币不足。\n请重新选择。";
                }
				else {
					int errNo = (int)result;
					msg = "[D61900]网络发生错误[-]\n任务失败。\n请重新选择一次。\n(Err:" + errNo + ")";
				}
				SequenceManager.SetErrorWindow(delegate(bool res) {
					DebugUtils.Assert (this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
					if( this == null ) {
						return;
					}
				    // An ended event leaves the event area: the static position is reset to the
				    // world map and the Map sequence is reloaded.
				    if (result == DP_RESULT.ERR_COVER_FINISHED)
				    {
				        _currentAreaID = -1;
				        _currentTownID = -1;
				        _currentMapType = MapType.World;
				        SequenceManager.ChangeSequence("Map");
				    }
				    else
				    {
				        CloseHelperSelect();
				    }

				}, msg, Localization.instance.Get("ID_UI_OK"), null);
            }
        }, qtype, qid, hid, pindex);
    }

	/// <summary>
	/// レイド処理
	/// </summary>
	private void ExecRaid()
	{
		// The pending id is cleared before the open check, so neither path reopens helper
		// selection on a reload.
		_selectedQuestId = -1;

		// 終了してたら処理しない
		if( !DataManager.gameinfo.raid.isOpen )
		{
            // A raid that closed while the helper panel was open is reported and its icon
            // destroyed. The player then returns to the area map if an area is set, otherwise
            // leaves the town through Exit.
            CreateCommonDialog();
			_commonDialog.SetCommonDialog(delegate(bool result) {
				DebugUtils.Assert (this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
				if( this == null ) {
					return;
				}
			
				DismissCommonDialog("SE_TOUCH");
			    if (_raidBossIcon != null)
			    {
			        _raidBossIcon.ShowButton(false);
					NGUITools.Destroy(_raidBossIcon.gameObject);
					_raidBossIcon = null;
			    }
			    // lastMode, set to AfterRaid by Update, is changed to FromMap because no raid was
			    // entered.
			    PanelTown.lastMode = PanelTown.LastMode.FromMap;

			    if (_currentAreaID > 0)
			    {
			        _currentMapType = MapType.Area;
					CloseHelperSelect();
			    }
			    else
			    {
			        if (_panelHelperSelect != null)
			        {
			            _panelHelperSelect.DismissPartyCheck();
			        }
			        _gameInfo.SetActive(true);
					Exit();
			    }
			}, PanelCommonDialog.TitleType.None, string.Empty, Localization.instance.Get("ID_MSG_CLOSE_RAID"), true, false);
            _commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
            return;
        }

		// サーバに問い合わせてレイドに入る
        SequenceManager.ShowProgressIcon(true);
	
		// 今のＡＰを保存しておく
		_staminaPre = DataManager.user.player.staminaNow;

		// As in ExecQuest, -1 stands for no helper.
		int hid = -1;
		if( DataManager.battle.selectedHelper != null ) {
			hid = DataManager.battle.selectedHelper.uid;
		}
		// raidEntry sends the boss id, DataManager.raid.usingSoul, the helper uid and the party
		// index. Success leads to DecAP, as for a quest.
		DataManager.accessor.raidEntry(delegate(DP_RESULT result) {
            SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
            if (result == 0)
            {
                PanelTown._setQuestEffect = true;
                PanelAreaMap._setRouteOpenEffect = true;
				SoundManager.GetBgmPlayer().FadeOut(0.3f);

				// Unlike ExecQuest_sub, the whole info panel is reactivated here instead of being
				// switched to info-only.
				_state = MapSeqState.DecAP;
				_counter = 0.0f;
				if( DataManager.user.player.staminaNow < _staminaPre ) {
					_gameInfo.SetActive(true);
					_counter = 1.5f;
				}
            }
            else
            {
                string msg;
                // Both raid-finished codes share one message. A timeout or lack of soul has its
                // own message, and anything else shows a network error.
                if (result == DP_RESULT.ERR_RAID_FINISHED || result == DP_RESULT.ERR_RAID_EVENT_FINISHED)
                {
                    msg = Localization.instance.Get("ID_MSG_ALREAY_DEFEATED_RAID_BOSS");
                }
                // サーバー遅延によりレイドパネルからボス部屋へ移動する際に時間上オーバーしてしまった場合
                else if (result == DP_RESULT.ERR_RAID_TIMEOUT)
                {
                    msg = Localization.instance.Get("ID_MSG_TIME_OUT_RAID");
                }
                else if (result == DP_RESULT.ERR_USER_NOT_ENOUGH_POWER)
                {
                    msg = Localization.instance.Get("ID_MSG_LACK_OF_SOUL_DESC");
                }
                else
                {
                    msg = Localization.instance.Get("ID_MSG_NETWORK_ERROR") + Localization.instance.Get("ID_MSG_DEFEAT_BOSS_FAIL") + Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC3");
                }
                SequenceManager.SetErrorWindow(delegate(bool res) {
					DebugUtils.Assert (this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
					if( this == null ) {
						return;
					}
				
					CloseHelperSelect();

                }, msg, Localization.instance.Get("ID_UI_OK"), null);
            }
        }, DataManager.raid.execCurrent.boss_id, DataManager.raid.usingSoul, hid, DataManager.battle.partyIdx);
	}

	/// <summary>
	/// カジノ処理
	/// </summary>
	private void	ExecCasino()
	{
		// This follows the same flow as ExecQuest, through ExecQuest_sub, with the casino quest as
		// the target.
		_state = MapSeqState.Max;
        SequenceManager.ShowProgressIcon(true);

		int hid = -1;
		if( DataManager.battle.selectedHelper != null ) {
			hid = DataManager.battle.selectedHelper.uid;
		}
		_selectedQuestId = -1;

		_staminaPre = DataManager.user.player.staminaNow;

		ExecQuest_sub(_selectedQuest.type, _selectedQuest.quest_id, hid, DataManager.battle.partyIdx, MapSeqState.DecAP);
	}

	/// <summary>
	/// 討伐戦処理
	/// </summary>
	private void	ExecConquest()
	{
		// This works like ExecQuest, but conquestEntry takes the subjugation id, base id, party,
		// helper, and the fullAttack and bravery settings from DataManager.conquest.
		_state = MapSeqState.Max;
        SequenceManager.ShowProgressIcon(true);

		int hid = -1;
		if( DataManager.battle.selectedHelper != null ) {
			hid = DataManager.battle.selectedHelper.uid;
		}
		_selectedQuestId = -1;

		_staminaPre = DataManager.user.player.staminaNow;

        DataManager.accessor.conquestEntry((DP_RESULT result) => {
            SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if( this == null ) {
				return;
			}

            if (result == 0) {
                PanelTown._setQuestEffect = true;
                PanelAreaMap._setRouteOpenEffect = true;
                SoundManager.GetBgmPlayer().FadeOut(0.3f);

                _state = MapSeqState.DecAP;
                _counter = 0.0f;
                if (DataManager.user.player.staminaNow < _staminaPre) {
                    _gameInfo.SetActive(true);
                    _counter = 1.5f;
                }
            }
            else {
				if( SequenceManager.IsTutorial() ) {
					throw new System.Exception("ReturnToTitle");
				}

				string msg;
                // Each known conquest refusal has its own message; unknown codes include the
                // numeric code.
                if (result == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED) {
                    msg = "讨伐战活动已经结束。\n返回到主菜单。";
                }
                else if (result == DP_RESULT.ERR_SUBJUGATION_INVALID_ASSIGNMENT) {
                    msg = "这个队伍无法在这个战斗中战斗。\n请重新选择一次。";
                }
                else if (result == DP_RESULT.ERR_SUBJUGATION_INVALID_DECK_ID) {
                    msg = "讨伐战队伍因为选择了没有设定的队伍。\n请重新选择一次。";
                }
                else if (result == DP_RESULT.ERR_SUBJUGATION_BRAVELY_TIME_EXPIRED) {
                    msg = "ＢＲＡVＥＬY\u3000TＩＭＥ结束。\n返回地图画面。";
                }
				else {
					int errNo = (int)result;
					msg = "[D61900]网络发生错误[-]\n任务失败。\n请重新选择一次。\n(Err:" + errNo + ")";
				}
                SequenceManager.SetErrorWindow(delegate (bool res) {
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if( this == null ) {
						return;
					}

                    // When the event is over, the position is reset to the world map. When bravely
                    // time has expired, the Map sequence reloads at the current position. Other
                    // errors close helper selection.
                    if (result == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED) {
                        _currentAreaID = -1;
                        _currentTownID = -1;
                        _currentMapType = MapType.World;
                        SequenceManager.ChangeSequence("Map");
                    }
                    else if (result == DP_RESULT.ERR_SUBJUGATION_BRAVELY_TIME_EXPIRED) {
                        SequenceManager.ChangeSequence("Map");
                    }
					else {
						CloseHelperSelect();
					}

                }, msg, "OK", null);
            }

        }, DataManager.conquest.data.subjugation_id, DataManager.conquest.execCurrent.base_id, DataManager.battle.partyIdx, hid, DataManager.conquest.fullAttack, DataManager.conquest.bravery);
    }

	/// <summary>
	/// ステータス表示更新処理
	/// </summary>
	private void UpdateMapDispStatus()
	{
		// GameInfo側(スタミナ反映
		_gameInfo.UpdateMapDispStatus(_staminaDisp);

		// ワールドマップ以外なら、以下の表示更新
		// レイドボスアイコン表示
		if( _currentMapType != MapType.World ) {

			// チュートリアルでなく、レイドが開いているなら表示する
			if (!TutorialManager.IsTutorial() && DataManager.gameinfo.raid.isOpen)
			{
				// This method runs every frame from Update. Outside the world map it creates,
				// shows or destroys the raid and conquest icons from server time and event data,
				// refreshes the cover panel, and in the conquest town polls for expedition
				// results. closed is true once server time reaches the raid's close time.
				bool closed = (DataManager.getServerTime() >= DataManager.gameinfo.raid.close);
				// リストフラグが立っている場合、もしくは、自分が城下町にいる場合
				if ((DataManager.raid.listEnable) || isRaidTown)
				{
					// The icon is built when the raid list is enabled or the player is standing in
					// the raid town.
					CreateRaidBossIcon();

					// 新しいボスがいる場合か、レイドがアクティブでなく演出も予定されていない場合
					if ( DataManager.raid.hasNewOwnedBoss() || (!DataManager.raid.active && !_showRaidBossEffect) ) {
						// 新しいボスがいて、レイド閉鎖時間を過ぎていないなら演出する
						if( DataManager.raid.hasNewOwnedBoss() && !closed ) {
							// A new boss schedules the effect only while the raid is still open by
							// time. CreateRaidEventItem then builds the effect panel, or just
							// shows the icon if no effect is pending, and Update plays the effect
							// when the panel is idle.
							_showRaidBossEffect = true;
						}
						// その上でレイド関係のアイテムを出現
						CreateRaidEventItem();
					}
					else {
						// While the player has a raid running, only the button is shown and kept
						// active.
						if( DataManager.raid.active ) {
							// 自分がレイドに挑戦しているなら
							// ボタンだけ表示
							_raidBossIcon.ShowButton(true);
							_raidBossIcon.SetInactiveMode(false);
						}
					}

					// 現在いる場所がレイドの城下町ならボタンは押せないようにする
					_raidBossIcon.SetButtonActive(!isRaidTown);
				}
				else if (!closed)
				{
					// レイド閉鎖時間を過ぎていないなら、非アクティブで表示
					CreateRaidBossIcon();
					// The raid is open by flag but the list is not enabled, so the icon shows as
					// inactive until close time and is destroyed after it.
					_raidBossIcon.ShowButton(true);
					_raidBossIcon.SetInactiveMode(true);
				}
				else if (_raidBossIcon != null )
				{
					// レイド閉鎖時間を過ぎているならアイコンを消す
					_raidBossIcon.ShowButton(false);
					NGUITools.Destroy(_raidBossIcon.gameObject);
					_raidBossIcon = null;
				}
				// 表示情報の更新
				if (_raidBossIcon != null)
					_raidBossIcon.UpdateRaidSoulInfo();
			}
			else if( _raidBossIcon != null ) {
				// チュートリアル中ならボタンを消しておく
				_raidBossIcon.ShowButton(false);
				// During the tutorial, or once the raid is no longer open, the icon is destroyed
				// every frame it exists.
				NGUITools.Destroy(_raidBossIcon.gameObject);
				_raidBossIcon = null;
			}


			// 討伐戦処理
			// 討伐戦アイコン表示
			if (!TutorialManager.IsTutorial() && DataManager.conquest.isConquestPlayable()) {
				// close defaults to one second after now, so closed is false when there is no
				// event data: for now = 1000, close is 1001 and 1000 >= 1001 fails.
				int close = DataManager.getServerTime() + 1;
				if( DataManager.conquest.getCurrentCoquestEventData() != null ) {
					close = DataManager.conquest.getCurrentCoquestEventData().close;
				}
				bool closed = (DataManager.getServerTime() >= close);
				// 自分が城下町にいるなら
				if (isConquestTown) {
					// 討伐戦アイコン表示
					CreateConquestIcon();

					_conquestIcon.ShowButton(true);
					_conquestIcon.SetInactiveMode(false);
					// 現在いる場所が討伐戦の城下町ならボタンは押せないようにする
					_conquestIcon.SetButtonActive(!isConquestTown);
					// 朝、夜？
					if( !DataManager.conquest.isDusk() && _panelTown != null && !_showConquestEffect && !_isSelectConquest ) {
					}
					else if( DataManager.conquest.isDusk() && SoundManager.GetBgmPlayer().IsPlaying("BGM_FIELD_TOUBATU_01") && SoundManager.GetBgmPlayer().GetCurrentVolume() > 0.6 ) {
						// At dusk this fade is requested every frame while the conquest track
						// plays at a volume above 0.6.
						SoundManager.GetBgmPlayer().FadeOut(1.0f, 0.3f);
					}
				}
				else if (!closed) {
					// 期間中アイコン表示
					CreateConquestIcon();
					// Outside the conquest town the icon is shown inactive until the event's close
					// time.
					_conquestIcon.ShowButton(true);
					_conquestIcon.SetInactiveMode(true);
				}
				else if( _conquestIcon != null && !isConquestTown ) {
					// 討伐戦情報アイコン
					_conquestIcon.ShowButton(false);
					NGUITools.Destroy(_conquestIcon.gameObject);
					_conquestIcon = null;
				}

			}
			else {
				// 表示しなくていいアイコン
				int close = DataManager.getServerTime() + 1;
				if( DataManager.conquest.getCurrentCoquestEventData() != null ) {
					close = DataManager.conquest.getCurrentCoquestEventData().close;
				}
				bool closed = (DataManager.getServerTime() >= close);
				// 期間が終わっていたら
				if( closed && _conquestIcon != null && !isConquestTown ) {
					// 討伐戦情報アイコン
					_conquestIcon.ShowButton(false);
					NGUITools.Destroy(_conquestIcon.gameObject);
					_conquestIcon = null;
				}
			}

			// 趣向イベント
			if( _areaCompState != null && _areaCompState.gameObject.activeSelf ) {
				// 受付開始していれば、表示とフィーバー状況更新
				if( DataManager.gameinfo.cover != null && DataManager.gameinfo.cover.isOpen ) {
					// The cover panel is updated only while it is active; once the event stops
					// accepting, the panel is hidden.
					ShowCoverStatus();
				}
				else {
					_areaCompState.gameObject.SetActive(false);
				}
			}

			// 討伐クエスト
			if (isConquestTown) {
				if ( DataManager.conquest.isConquestPlayable()) {
					// 遠征結果があれば演出する
					if( !_showConquestEffect ) {
						// In the conquest town, expedition results are polled every frame while
						// conquest is playable. The same exclusive rule as in UpdateMapInfo
						// applies, and _showConquestEffect is not overwritten while an effect is
						// still pending.
						_showConquestEffect = DataManager.conquest.isExpedition();
						if( !_showConquestEffect ) {
							_showConquestBattleEnd = DataManager.conquest.getPreBattleBaseId();
						}
						else {
							DataManager.conquest.setPreBattleBaseId(-1);
						}
					}
				}
				else {
					// 終了すると消す
					if( _areaConquestState != null && !isConquestTown ) {
						_areaConquestState.gameObject.SetActive(false);
					}
				}
			}
		}
	}

	/// <summary>
	/// 趣向イベント状況表示パネル
	/// </summary>
	private void InitCoverInfo()
	{
		// The cover panel is created once and shown again on later calls. Fever info starts
		// hidden, and ShowCoverStatus fills it in later.
		if( _areaCompState == null ) {
			// 趣向イベント状況表示パネルを出現
			GameObject itemCompany = NGUITools.AddChild(_nullAreaCompItem, UnityEngine.Resources.Load("2D/Prefab/NetEvent/Panel_Travel_Window") as GameObject);
			_areaCompState = itemCompany.GetComponent<AreaCompState>();

			_areaCompState.HideFeverInfo();
		}
		else {
			_areaCompState.gameObject.SetActive(true);
		}

		// 趣向イベント名
		_areaCompState.Initialize(DataManager.gameinfo.cover.name);

		// 趣向イベントポイント
		_areaCompState.SetVictoryPoint(DataManager.cover.point, DataManager.cover.next);

        // The info button is hidden in the raid town and shown everywhere else.
        if (isRaidTown)
        {
            _areaCompState.HideInfoButton(true);
        }
        else
        {
            _areaCompState.HideInfoButton(false);
        }
	}

	/// <summary>
	/// 趣向イベントデータ更新
	/// </summary>
	private void ShowCoverStatus()
	{
		// Called every frame by UpdateMapDispStatus while the panel is active, so it refreshes
		// points and fever time continuously.
		if( _areaCompState == null ) {
			return;
		}

		// 趣向イベントポイント
		_areaCompState.SetVictoryPoint(DataManager.cover.point, DataManager.cover.next);

		// 趣向クエスト中であれば
		if( DataManager.gameinfo.cover.isPlayable ) {
			FeverType feverType = DataManager.cover.feverMode;

			// Fever info stays hidden while the fever effect is still pending, so the timer
			// appears only after the effect has played.
			if( _showCoverFeverEffect || feverType == FeverType.None ) {
				_areaCompState.HideFeverInfo();
			}
			else {
				// 趣向イベントフィーバータイム
				_areaCompState.SetFeverInfo(DataManager.cover.fever.type, DataManager.cover.timeLeft);
			}
		}
		else {
			_areaCompState.HideFeverInfo();
		}
	}

	/// <summary>
	/// カジノ情報表示
	/// </summary>
	private void InitCasinoInfo()
	{
		// A casino town whose place has no quest list shows no panel at all.
		if( isNormalCasinoTown ) {
			if( DataManager.map.getAreaInfo(_casinoAreaID).getPlace(_casinoTownID).getQuests() == null ) {
				// カジノクエスト情報がないときは、何も表示しない
				return;
			}
		}
		else if( isPresonCasinoTown ) {
			if( DataManager.map.getAreaInfo(_prisonCasinoAreaID).getPlace(_prisonCasinoTownID).getQuests() == null ) {
				// カジノクエスト情報がないときは、何も表示しない
				return;
			}
		}

		if( _casinoInfo == null ) {
			// カジノ情報表示パネルを出現
			GameObject itemCompany = NGUITools.AddChild(_nullCasinoInfo, UnityEngine.Resources.Load("2D/Prefab/NetEvent/Panel_Casino") as GameObject);
			_casinoInfo = itemCompany.GetComponent<CasinoInfo>();
		}

		int[] item = DataManager.user.player.item;
		// The panel's ticket count is read from slot 15 of the player's item array.
		const int itemId = 15;

		_casinoInfo.gameObject.SetActive(true);
		if (isNormalCasinoTown) {
			_casinoInfo.Initialize(DataManager.map.getAreaInfo(_casinoAreaID).getPlace(_casinoTownID).getQuests());
		}
		else if (isPresonCasinoTown) {
			_casinoInfo.Initialize(DataManager.map.getAreaInfo(_prisonCasinoAreaID).getPlace(_prisonCasinoTownID).getQuests());
		}
		_casinoInfo.SetTicketNum(item[itemId]);
		_casinoInfo.HideInfoButton(false);
	}

	/// <summary>
	/// 討伐表示情報表示パネル
	/// </summary>
	private void InitConquestInfo()
	{

		// In the conquest town, the panel is not created (or is hidden if it exists) when there is
		// no current event or the event is not playable. Outside the conquest town, the panel is
		// built regardless.
		if (_areaConquestState == null) {
			if ((DataManager.conquest.getCurrentCoquestEventData() != null && !DataManager.conquest.getCurrentCoquestEventData().isPlayable) ||
				DataManager.conquest.getCurrentCoquestEventData() == null) {
				if (isConquestTown) {
					// 公開ＯＦＦ
					return;
				}
			}
		}

		if (_areaConquestState != null) {
			if ((DataManager.conquest.getCurrentCoquestEventData() != null && !DataManager.conquest.getCurrentCoquestEventData().isPlayable) ||
				DataManager.conquest.getCurrentCoquestEventData() == null) {
				if (isConquestTown) {
					// 公開ＯＦＦ
					_areaConquestState.gameObject.SetActive(false);
					return;
				}
			}
		}

		if (_areaConquestState == null) {
			// 討伐戦中情報表示パネルを出現
			GameObject itemCompany = NGUITools.AddChild(_nullConquestInfo, UnityEngine.Resources.Load("2D/Prefab/NetEvent/Panel_ConquestInfo") as GameObject);
			_areaConquestState = itemCompany.GetComponent<AreaConquestState>();
		}
		else {
			_areaConquestState.gameObject.SetActive(true);
		}
		// The title stays empty when there is no event data.
		string title = string.Empty;
		if (DataManager.conquest.getCurrentCoquestEventData() != null) {
			title = DataManager.conquest.getCurrentCoquestEventData().name;
		}
		FirstClearReward reward = DataManager.conquest.getCurrentFirstClearReward();
		_areaConquestState.Initialize(title, reward);

        if (isRaidTown)
        {
            _areaConquestState.HideInfoButton(true);
        }
        else
        {
            _areaConquestState.HideInfoButton(false);
        }
	}

	/// <summary>
	/// 非同期実行関数
	/// </summary>
	private IEnumerator AsyncReceiver()
	{
		// 非同期タスク用のフラグ
		bool isExec = true;
		// トップデータ取得インターバル(s)
		int interval = DataManager.gameinfo.TmpDataRefreshInterval;

		// 次に取得する日時
		_nextTmpUpdateTime = DataManager.getServerTime() + interval;

		// Every second, if the scheduled time has passed, polling pauses (isExec false) until
		// refreshTmpData answers. The next time is then set interval seconds after that answer,
		// whatever the result. While polling is paused, the loop only yields once per frame.
		while (true) {

			if( isExec ) {
				yield return new WaitForSeconds(1f);

				// 取得時刻を過ぎていれば、一時データを更新する
				if (_nextTmpUpdateTime < DataManager.getServerTime ()) {
					isExec = false;
					// The callback captures the local isExec, so setting it back to true here
					// resumes polling in the loop.
					DataManager.accessor.refreshTmpData ((DP_RESULT result) => {
						isExec = true;
						_nextTmpUpdateTime = DataManager.getServerTime () + interval;
					});
				}
			}

			yield return null;
		}
	}
	/// <summary>
	/// Pulls the next refresh forward to now once more than 30% of the interval has elapsed, that
	/// is, once less than 70% of it remains. With interval 300, interval/10*7 is 210 by integer
	/// division. If the last refresh was at 1000, the next is due at 1300 and the limit is 1090, so
	/// at server time 1100 the refresh is brought forward.
	/// </summary>
	private void checkRefreshTmpData()
	{
		// インターバルの７割を過ぎていれば更新させる
		int limitTmp = _nextTmpUpdateTime - (DataManager.gameinfo.TmpDataRefreshInterval/10*7);
		if (limitTmp < DataManager.getServerTime()) {
			// 0 is below any server time, so AsyncReceiver's next one-second check starts a
			// refresh.
			_nextTmpUpdateTime = 0;
		}
	}

	/// <summary>
	/// マップ作成
	/// </summary>
	/// <param name="lastMapType">直前のマップのタイプ</param>
	private void	CreateMap(MapType lastMapType)
	{
		// Builds or reuses the panel for _currentMapType, sets up the exit button and overlays,
		// and sets the matching _state. lastMapType only chooses the town entry animation and
		// whether to restart the music. Callers pass the type being left, or the same type to
		// suppress both.
		switch (_currentMapType)
		{
		// ワールドマップ画面
		case MapType.World:
			// ワールドマップオブジェクト生成
			if( _panelWorldMap == null ) {
				GameObject mapItem = NGUITools.AddChild(_nullWorldMap, UnityEngine.Resources.Load("2D/Prefab/Map/Panel_Home") as GameObject);
				mapItem.name = "Panel_Home";
				_panelWorldMap = mapItem.GetComponent<PanelHome>();
			}
			// 画面初期化処理
			_panelWorldMap.Initialize();
			_mainMenu.StandBy();

			// 「前へ戻る」ボタンは表示しない
			_btnExit.gameObject.SetActive(false);
			_nullRaidBossItem.SetActive(false);
			_nullConquestItem.SetActive(false);

			// 使わないときは消しておいて、次に必要になったら作る
			if( _areaCompState != null ) {
				// Info panels are destroyed on the world map, and the Init*Info methods create
				// them again when needed.
				_areaCompState.gameObject.SetActive(false);
				NGUITools.Destroy(_areaCompState.gameObject);
				_areaCompState = null;
			}
			if( _casinoState != null ) {
				_casinoState.gameObject.SetActive(false);
				NGUITools.Destroy(_casinoState.gameObject);
				_casinoState = null;
			}
			if( _casinoInfo != null ) {
				_casinoInfo.gameObject.SetActive(false);
				NGUITools.Destroy(_casinoInfo.gameObject);
				_casinoInfo = null;
			}
			if( _areaConquestState != null ) {
				_areaConquestState.gameObject.SetActive(false);	// 討伐戦ポイントとＡＰを隠す
				NGUITools.Destroy(_areaConquestState.gameObject);
				_areaConquestState = null;
			}
			if( _conquestIcon != null ) {
				_conquestIcon.ShowInfomation(false);	// 討伐戦ポイントとＡＰを隠す
			}

			// ワールドマップ状態
			_state = MapSeqState.WorldMap;
			break;

		// エリアマップ画面
		case MapType.Area:
			// エリアマップオブジェクト生成
			if( _panelAreaMap == null ) {
				GameObject mapItem = NGUITools.AddChild(_nullAreaMap, UnityEngine.Resources.Load("2D/Prefab/Map/Panel_AreaMap") as GameObject);
				mapItem.name = "Panel_AreaMap";
				_panelAreaMap = mapItem.GetComponent<PanelAreaMap>();
			}
			// The area map panel is reused across areas and rebuilt for the current area id on
			// every call.
			_panelAreaMap.CreateAreaMap(_currentAreaID);

			// 「前へ戻る」ボタンを表示
			_btnExit.gameObject.SetActive(true);
			// main_gui_logo_Tophe_01 is used whenever Exit leads back to the world map, and
			// main_gui_logo_Maphe_01 whenever it leads back to an area map.
			_exitBtnSprite.spriteName = "main_gui_logo_Tophe_01";
			_exitBtnSprite.MakePixelPerfect();
			_nullRaidBossItem.SetActive(true);
			_nullConquestItem.SetActive(true);
			_nullConquestInfo.SetActive(true);
			// レイドボスアイコンの更新
			if( _raidBossIcon != null ) {
				bool listEnable = DataManager.raid.listEnable;
				_raidBossIcon.SetButtonActive(listEnable);
				_raidBossIcon.SetInactiveMode(!listEnable);
			}

			// 趣向イベントエリアなら状況を表示する
			if( isCoverEventArea ) {
				InitCoverInfo();
				_panelAreaMap.HideAreaName(true);		// 趣向イベント中はエリア名を隠す
			}
			else {
				_panelAreaMap.HideAreaName(false);		// エリア名を表示する
				if( _areaCompState != null ) {
					_areaCompState.gameObject.SetActive(false);
				}
			}


			// エリアマップ状態
			_state = MapSeqState.AreaMap;
			break;

		// 街用画面
		case MapType.Town:
			// エリアマップオブジェクト生成
			if( _currentAreaID >= 0 ) {
				// The area map is built only when an area is set. With a negative area id,
				// _panelAreaMap may still be null in the rest of this case.
				if( _panelAreaMap == null ) {
					GameObject mapItem = NGUITools.AddChild(_nullAreaMap, UnityEngine.Resources.Load("2D/Prefab/Map/Panel_AreaMap") as GameObject);
					mapItem.name = "Panel_AreaMap";
					_panelAreaMap = mapItem.GetComponent<PanelAreaMap>();
				}
				_panelAreaMap.CreateAreaMap(_currentAreaID);
			}

			// 町パネル用のオブジェクト生成
			if( _panelTown == null ) {
				GameObject townItem = NGUITools.AddChild(_nullTown, UnityEngine.Resources.Load("2D/Prefab/Map/Panel_Town") as GameObject);
				townItem.name = "Panel_Town";
				_panelTown = townItem.GetComponent<PanelTown>();
			}
			_panelTown.Initialize (_currentAreaID, _currentTownID);

			// Returning from a raid skips the entry animation and the quest list, so the raid town
			// appears at once with the menu ready.
			if( PanelTown.lastMode == PanelTown.LastMode.AfterRaid ) {
				// クエストリストはすぐに消して、メインメニューはすぐ出せるようにする
				_panelTown.BringIn(false);
				_panelTown.DismissList();
				_mainMenu.StandBy();
			}
			else {
				// The entry effect with asset loading runs only when arriving from another map
				// type. Rebuilding a town from itself, as StartMap and CloseHelperSelect do, skips
				// it.
				bool isAssetLoad = false;
				// クエストから戻ったりしていない場合は、演出してもらう
				if (lastMapType != MapType.Town) {
					isAssetLoad = true;
				}
				_panelTown.BringIn(isAssetLoad);
			}

			// Exitボタンの状態を変更
			if( _currentAreaID < 0 ) {
				_exitBtnSprite.spriteName = "main_gui_logo_Tophe_01";
				SequenceManager.FinishTransition();
			}
			else {
				_exitBtnSprite.spriteName = "main_gui_logo_Maphe_01";
			}
			_exitBtnSprite.MakePixelPerfect();
			_nullRaidBossItem.SetActive(true);
			_nullConquestItem.SetActive(true);
			_nullConquestInfo.SetActive(true);
			// レイドボスアイコンの更新
			if( _raidBossIcon != null ) {
				// 自分がすでにレイドの町にいる場合は、押せないようにする
				bool listEnable = DataManager.raid.listEnable && !isRaidTown;
				_raidBossIcon.SetButtonActive(listEnable);
				_raidBossIcon.SetInactiveMode(!DataManager.raid.listEnable);
			}


			// The town branches exclude each other and are tested in this order: cover event area,
			// raid town, conquest town, casino, then normal town. Each one sets which names and
			// logos are hidden and which info panel is initialized.
			if( isCoverEventArea ) {
				// 趣向イベントパネルの表示
				InitCoverInfo();
				if( _panelAreaMap != null ) {
					_panelAreaMap.HideAreaName(true);		// エリアマップの表示エリア名を消す
				}
				_panelTown.HidePlaceName(true);
				_panelTown.HideQuestLogo(false);
			}
			else if (isRaidTown) {
				// レイド用の町
				_panelTown.HidePlaceName(true);
				_panelTown.HideQuestLogo(false);
				// 趣向イベントパネルの表示
				if( DataManager.gameinfo.cover != null && DataManager.gameinfo.cover.isPlayable ) {
					InitCoverInfo();
				}
			}
			else if( isConquestTown ) {
				// 討伐戦用の町
				InitConquestInfo();
				if (_conquestIcon != null) {
					_conquestIcon.ShowInfomation(false);	// 討伐戦ポイントとＡＰを隠す
				}
				if( _panelAreaMap != null ) {
					_panelAreaMap.HideAreaName(true);		// エリアマップの表示エリア名を消す
				}
				_panelTown.HidePlaceName(true);
				_panelTown.HidePlaceName(true);
				_panelTown.HideQuestLogo(true);
			}
			else if (isCasinoTown) {
				// 賭博場表示パネルの表示
				InitCasinoInfo();
				_panelTown.HidePlaceName(true);
				// Casino towns have area ids 1 or 12, so the area map was built above and
				// _panelAreaMap is set here.
				_panelAreaMap.HideAreaName(true);
				_panelTown.HideQuestLogo(false);
			}
			else {
				if( _panelAreaMap != null ) {
					_panelAreaMap.HideAreaName(false);		// エリアマップの表示エリア名を出す
				}
				_panelTown.HidePlaceName(false);
				_panelTown.HideQuestLogo(false);
			}
			
			// 使わない表示は隠しておく
			if( _areaCompState != null && !isCoverEventArea ) {
				_areaCompState.gameObject.SetActive(false);
			}
			if (_areaConquestState != null && !isConquestTown) {
				_areaConquestState.gameObject.SetActive(false);	// 討伐戦ポイントとＡＰを隠す
			}
			if (_casinoState != null && !isCasinoTown) {
				_casinoState.gameObject.SetActive(false);
			}
			if( _conquestIcon != null && !isConquestTown ) {
				_conquestIcon.ShowInfomation(false);	// 討伐戦ポイントとＡＰを隠す
			}

			// クエスト選択画面状態
			_state = MapSeqState.SelectQuest;
			break;
		}

		// Music is restarted when entering or leaving the world map, whenever the new type is
		// Town, and when leaving the conquest town's town view. Leaving any other town restarts it
		// only if the conquest track is still playing. Rebuilding the same type never touches the
		// music.
		if( lastMapType != _currentMapType ) {
			if( lastMapType == MapType.World || _currentMapType == MapType.World ) {
				PlayBGM();
			}
			else if( (isConquestTown == true && lastMapType == MapType.Town) || _currentMapType == MapType.Town ) {
				PlayBGM();
			}
			else if( (isConquestTown == false && lastMapType == MapType.Town) || _currentMapType == MapType.Town ) {
				// 討伐戦トップから戻ってきたら、戻してやる
				if( SoundManager.GetBgmPlayer().IsPlaying("BGM_FIELD_TOUBATU_01") ) {
                    PlayBGM();
				}
			}
		}
		// ここに帰ってきたら、チュートリアル以外なら、通知を再開
		if( !SequenceManager.IsTutorial() ) {
			// Every rebuild outside the tutorial restarts the notification chain from the first
			// step, so notices are checked again after each screen change.
			_notifyMode = NotifyMode.CheckEntry;
		}
	}

	/// <summary>
	/// レイドボスイベント開始、終了処理
	/// </summary>
	private void	CreateRaidEventItem()
	{
		// 演出が必要
		if( _showRaidBossEffect ) {
			// With an effect pending, the icon is hidden and the effect panel is built once, with
			// "EndRaidEffect" as its end callback, to be played later by ShowRaidBossEffect.
			// Otherwise the icon is shown, and it can be pressed outside the raid town.
			if( _raidBossIcon != null ) {
				_raidBossIcon.ShowButton(false);
			}

			if( _raidBossEffect == null ) {
				// 演出エフェクト
				GameObject itemEffect = NGUITools.AddChild(_nullEventEffect, UnityEngine.Resources.Load("2D/Prefab/NetEvent/Panel_RaidBoss_start") as GameObject);
				_raidBossEffect = itemEffect.GetComponent<PanelRaidBossEffect>();
				_raidBossEffect.Initialize(DataManager.raid.ownedBossID, DataManager.raid.ownedBossLV, this.gameObject, "EndRaidEffect");
			}
		}
		else {
			CreateRaidBossIcon();
			_raidBossIcon.ShowButton(true);
			_raidBossIcon.SetButtonActive(!isRaidTown);
			_raidBossIcon.SetInactiveMode(false);
		}
	}

	/// <summary>
	/// キャラクター選択画面生成
	/// </summary>
	private void	CreateHelperSelect()
	{
		// The helper panel is created once under _nullHelperSelect and reused for later
		// selections.
		if( _panelHelperSelect == null ) {
			GameObject prefab = UnityEngine.Resources.Load ("2D/Prefab/Map/Panel_HelperSelect") as GameObject;
			GameObject item = NGUITools.AddChild (_nullHelperSelect, prefab);
			item.name = "Panel_HelperSelect";
			_panelHelperSelect = item.GetComponent<PanelHelperSelect>();
		}

		// 画面を表示してキャラクター選択を開始
		_panelHelperSelect.BringIn();

		// The first non-null of raid info, conquest and quest decides the initializer, so callers
		// null the others before calling.
		if( _selectedRaidInfo != null ) {
			_panelHelperSelect.Initialize(_selectedRaidInfo.boss_param);
		}
		else if (_selectedConquest != null) {
			_panelHelperSelect.Initialize(_selectedConquest);
		}
		else {
			_panelHelperSelect.Initialize(_selectedQuest);
		}

		// Game info, the exit button and the raid and conquest containers are hidden during
		// selection; CreateMap turns them back on when the map is rebuilt.
		_gameInfo.SetActive(false);
		_btnExit.gameObject.SetActive(false);		// キャラ選択画面にいったら、いったん戻れなくする
		_nullRaidBossItem.SetActive(false);			// キャラ選択中はレイド選択も出せない
		_nullConquestItem.SetActive(false);
		_nullConquestInfo.SetActive(false);

		_state = MapSeqState.SelectHelper;
	}

	/// <summary>
	/// キャラクター選択画面クローズ
	/// </summary>
	private void CloseHelperSelect()
	{
		// Cancels helper selection. It clears the pending quest id so StartMap will not reopen the
		// panel, then during the fade clears the panel selection and rebuilds the current map.
		if( _panelHelperSelect != null ) {
			_panelHelperSelect.DismissPartyCheck();
		}
		_selectedQuestId = -1;
		_state = MapSeqState.FadeWait;
		// クエスト受注をキャンセル
		SequenceManager.StartTransition(TransitionType.Fade, delegate() {
			SequenceManager.FinishTransition();
			if (_currentMapType == MapType.Area) {
				_panelAreaMap.ClearSelectedState();
			}
			else {
				_panelTown.ClearSelectedState();
			}
			_selectedQuest = null;

			// 再ログイン後の処理をしている場合はメインメニューは押させない
			if (!_checkReloginAfter) {
				// During relogin-after processing the map is not rebuilt, and _state stays
				// FadeWait.
				_mainMenu.StandBy();
				_gameInfo.SetActive(true);
				CreateMap(_currentMapType);
			}
		});
	}

	/// <summary>
	/// マップ終了ボタン処理
	/// </summary>
	private void OnTapExit()
	{
		// Plays the confirm sound, then runs the same Exit that the back key and the special-town
		// exits use.
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		Exit();
	}

	/// <summary>
	/// マップ終了
	/// </summary>
	private void Exit()
	{
		// 案内表示中は押しても無視させる
		if( _state == MapSeqState.InfoWait ) {
			// InfoWait means a guide dialog is open. Exit is ignored until that dialog's callback
			// restores SelectQuest.
			return;
		}

		switch( _currentMapType ) {
			case MapType.Area:
				// ワールドマップに戻る
				_state = MapSeqState.FadeWait;

				SequenceManager.StartTransition(TransitionType.FadeWait, delegate(){
					// From an area map, the fade callback destroys the map items, clears the
					// position, and calls CreateMap with Area as the last type, which builds the
					// world map and restarts the music.
					_panelAreaMap.DestroyMapItems();

					_currentAreaID = -1;
					_currentTownID = -1;
					_mainMenu.StandBy();

					// ワールドマップに切り替え
					_currentMapType = MapType.World;
					CreateMap(MapType.Area);

				});
				break;
			case MapType.Town:
				// エリアマップに戻る
				_currentTownID = -1;
				// 「前へ戻る」ボタンを非表示
				_btnExit.gameObject.SetActive(false);

				// A town without an area returns straight to the world map behind a plain fade.
				if (_currentAreaID < 0) {
					_state = MapSeqState.FadeWait;
					SequenceManager.StartTransition (TransitionType.Fade, delegate() {
						SequenceManager.FinishTransition ();

						if (_panelTown != null) {
							_panelTown.Dismiss (false);
						}
						_mainMenu.StandBy ();

						// ワールドマップに切り替え
						_currentMapType = MapType.World;
						CreateMap (MapType.Area);
					});
				} else {
					// A town inside an area plays its exit animation, and TownAnimWait in Update
					// builds the area map once PanelTown stops reporting Max. _currentMapType is
					// set to Area first so that case takes its area branch.
					_panelAreaMap.ClearSelectedState();
					// エリアマップに切り替え
					_currentMapType = MapType.Area;

					// 再ログイン後の処理をしている場合はここまで
					if (!_checkReloginAfter) {
						// During relogin-after processing only the ids and the map type change.
						// The town panel stays, and _state is left as it was.
						if (_panelTown != null) {
							_panelTown.Dismiss(true);
						}
						if (_areaCompState != null) {
							_areaCompState.gameObject.SetActive(false);
						}
						if (_areaConquestState != null) {
							_areaConquestState.gameObject.SetActive(false);
						}
						if (_casinoState != null) {
							_casinoState.gameObject.SetActive(false);
						}
						if (_casinoInfo != null)
                        {
                            _casinoInfo.gameObject.SetActive(false);
                        }
						if (_conquestIcon != null) {
							_conquestIcon.ShowInfomation(false);	// 討伐戦ポイントとＡＰを隠す
						}

						_state = MapSeqState.TownAnimWait;

						//演出待ちになる、入力はアニメーション終了をまつ
						_currentMapType = MapType.Area;
					}
				}
				break;
		}

		// In the tutorial the exit button is disabled again after every exit.
		if (SequenceManager.IsTutorial()) {
			_mapTutorial.OnTapGUI();

			// Exitボタンを止める
			_btnExit.isEnabled = false;
			_btnExit.UpdateColor(false, true);
		}
	}

	/// <summary>
	/// レイドボスの町へ移動する
	/// </summary>
	private void	SelectRaidBoss()
	{
		// レイドが開いていなかったら、お知らせするだけで終わる
		if (!DataManager.gameinfo.raid.isOpen)
		{
			// If the raid has closed, only a notice is shown and the icon destroyed; the map does
			// not change.
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(delegate(bool result) {
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if( this == null ) {
					return;
				}
			
				DismissCommonDialog("SE_TOUCH");
                if (_raidBossIcon != null)
                {
                    _raidBossIcon.ShowButton(false);
					NGUITools.Destroy(_raidBossIcon.gameObject);
					_raidBossIcon = null;
                }
            }, PanelCommonDialog.TitleType.None, string.Empty, Localization.instance.Get("ID_MSG_CLOSE_RAID"), true, false);
            _commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
            return;
        }

		// From the area map, the raid town is built at once. From another town, the current town
		// animates out, and TownAnimWait calls this method again with the map type set to Area.
		switch( _currentMapType ) {
		case MapType.Area:
			_currentTownID = _raidBossTownID;
			if( _raidBossIcon != null ) {
				_raidBossIcon.SetButtonActive(false);
			}
			// 「前へ戻る」ボタンを非表示
			_btnExit.gameObject.SetActive(false);

			_currentMapType = MapType.Town;
			CreateMap(MapType.Area);
			break;
		case MapType.Town:
				// すでにいるなら何もしない
				if (_currentTownID == _raidBossTownID)
					break;

				// The area map selection is cleared before the town switch, so it is clean when
				// the player later returns to the area.
				_panelAreaMap.ClearSelectedState();

				_currentTownID = _raidBossTownID;

				// 再ログイン後の処理をしている場合はここまで
				if (!_checkReloginAfter) {
					_panelTown.Dismiss(true);

					_state = MapSeqState.TownAnimWait;
				}
			break;
		}


		// Event overlays are hidden on both paths.
		if( _areaCompState != null ) {
			_areaCompState.gameObject.SetActive(false);
		}
		if( _casinoState != null ) {
			_casinoState.gameObject.SetActive(false);
		}
		if( _casinoInfo != null ) {
			_casinoInfo.gameObject.SetActive(false);
		}
		if( _areaConquestState != null ) {
			_areaConquestState.gameObject.SetActive(false);	// 討伐戦ポイントとＡＰを隠す
		}
		if( _conquestIcon != null ) {
			_conquestIcon.ShowInfomation(false);	// 討伐戦ポイントとＡＰを隠す
		}

	}

    /// <summary>
    /// 討伐戦
    /// </summary>
    private void SelectConquest() {
		// 選択中
		_isSelectConquest = true;
        // 討伐戦が遊べなかったら、お知らせするだけで終わる
        if (!DataManager.conquest.isConquestPlayable()) {
            // _isSelectConquest marks a conquest selection in progress, and UpdateMapDispStatus
            // reads it. It is reset when the closed notice is dismissed, after the Area branch
            // builds the town, and when the server refuses; the Town branch leaves it set until
            // TownAnimWait's call to SelectConquestTown finishes.
            CreateCommonDialog();
            _commonDialog.SetCommonDialog((bool result) => {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null) {
                    return;
                }

                DismissCommonDialog("SE_TOUCH");
                if (_conquestIcon != null) {
                    _conquestIcon.ShowButton(false);
                    NGUITools.Destroy(_conquestIcon.gameObject);
                    _conquestIcon = null;
                }
				_isSelectConquest = false;
            }, PanelCommonDialog.TitleType.None, string.Empty, "讨伐战结束了", true, false);
            _commonDialog.SetOKButtonTxt("OK");
            return;
        }

		// 参加チェック
		DataManager.accessor.conquestCheck((DP_RESULT res) => {
            // Unlike SelectConquestTown, this path first asks the server whether the player may
            // take part, and the town switch runs only on SUCCESS.
            SequenceManager.ShowProgressIcon(false);
			if (res == DP_RESULT.SUCCESS) {
				switch (_currentMapType) {
					case MapType.Area:
						_currentTownID = _conquestTownID;
						if (_conquestIcon != null) {
							_conquestIcon.SetButtonActive(false);
						}
						// 「前へ戻る」ボタンを非表示
						_btnExit.gameObject.SetActive(false);

						_currentMapType = MapType.Town;
						CreateMap(MapType.Area);
						_isSelectConquest = false;
						break;
					case MapType.Town:
						// すでにいるなら何もしない
						if (_currentTownID == _conquestTownID)
							break;

						_panelAreaMap.ClearSelectedState();

						_currentTownID = _conquestTownID;

						_panelTown.Dismiss(true);

						_state = MapSeqState.TownAnimWait;
						break;
				}


				if (_areaCompState != null) {
					_areaCompState.gameObject.SetActive(false);
				}
				if (_casinoState != null) {
					_casinoState.gameObject.SetActive(false);
				}
				if (_casinoInfo != null) {
					_casinoInfo.gameObject.SetActive(false);
				}
			}
			else {
				// 参加できない
				if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED) {
                    // Only two refusal codes show a notice. Any other failure just resets the
                    // selection flag.
                    CreateCommonDialog();
					_commonDialog.SetCommonDialog((bool result) => {
                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if (this == null) {
                            return;
                        }

                        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						_commonDialog.Dismiss(true);
						_commonDialog = null;
                    }, PanelCommonDialog.TitleType.None, string.Empty, "现在，讨伐战活动还没有开始。", true, false);
					_commonDialog.SetOKButtonTxt("OK");
				}
				else if (res == DP_RESULT.ERR_SUBJUGATION_BORDER_QUEST_NOT_FINISHED) {
                    CreateCommonDialog();
					_commonDialog.SetCommonDialog((bool result) => {
                        DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                        if (this == null) {
                            return;
                        }

                        SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						_commonDialog.Dismiss(true);
						_commonDialog = null;
                    }, PanelCommonDialog.TitleType.None, string.Empty, "没有满足参加讨伐战活动的参加条件。\n请完成指定的任务\n达成讨伐战的参加条件。", true, false);
					_commonDialog.SetOKButtonTxt("OK");
                }
				_isSelectConquest = false;
            }
            SequenceManager.ShowProgressIcon(false);
        });

        // The progress icon is switched on after the request is issued, and the callback switches
        // it off.
        SequenceManager.ShowProgressIcon(true);
    }

    /// <summary>
    /// 討伐戦の町へ移動する
    /// </summary>
    private void SelectConquestTown() {
		// 選択中
		_isSelectConquest = true;
        // 討伐戦が遊べなかったら、お知らせするだけで終わる
        if (!DataManager.conquest.isConquestPlayable()) {
            // This does the same town switch as SelectConquest but without the server check.
            // TownAnimWait calls this method for the second pass.
            CreateCommonDialog();
            _commonDialog.SetCommonDialog((bool result) => {
                DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                if (this == null) {
                    return;
                }

                DismissCommonDialog("SE_TOUCH");
                if (_conquestIcon != null) {
                    _conquestIcon.ShowButton(false);
                    NGUITools.Destroy(_conquestIcon.gameObject);
                    _conquestIcon = null;
                }
				_isSelectConquest = false;
            }, PanelCommonDialog.TitleType.None, string.Empty, "讨伐战结束了", true, false);
            _commonDialog.SetOKButtonTxt("OK");
            return;
        }

		switch (_currentMapType) {
            case MapType.Area:
                _currentTownID = _conquestTownID;
                if (_conquestIcon != null) {
                    _conquestIcon.SetButtonActive(false);
                }
                // 「前へ戻る」ボタンを非表示
                _btnExit.gameObject.SetActive(false);

                _currentMapType = MapType.Town;
                CreateMap(MapType.Area);
				_isSelectConquest = false;
                break;
            case MapType.Town:
                // すでにいるなら何もしない
                if (_currentTownID == _conquestTownID)
                    break;

                _panelAreaMap.ClearSelectedState();

                _currentTownID = _conquestTownID;

                _panelTown.Dismiss(true);

                _state = MapSeqState.TownAnimWait;
                break;
        }


        if (_areaCompState != null) {
            _areaCompState.gameObject.SetActive(false);
        }
        if (_casinoState != null) {
            _casinoState.gameObject.SetActive(false);
        }
        if (_casinoInfo != null) {
            _casinoInfo.gameObject.SetActive(false);
        }
    }

    //*******************************
    // ダイアログ関連
    //*******************************
	/// <summary>
	/// 宝箱取得処理
	/// </summary>
	private void OpenTreasureBox(ItemDetail item)
	{
		// The treasure panel is reused. The TreasureOpen case in Update waits for its animation
		// and then hands the item to the Reward sequence or to CreateItemGetEffect.
		if( _treasureBox == null ) {
			GameObject itemTreasure = NGUITools.AddChild(_nullItemGetEffect, UnityEngine.Resources.Load("2D/Prefab/Common/Panel_TreasureBox") as GameObject);
			itemTreasure.name = "Panel_TreasureBox";
			_treasureBox = itemTreasure.GetComponent<ItemTreasureBox>();
		}
		_treasureBox.Initialize(item, true);
		_treasureBox.StartAnimation(0.0f, true);

		_state = MapSeqState.TreasureOpen;

		// 入力を止める
		_touchBlock.enabled = true;
		// The menu is put on standby and input blocked until the item-get effect ends and Update
		// restores the map state.
		_mainMenu.StandBy();	// 取得演出が終わるまでは、メインメニューを押させない
	}

	/// <summary>
	/// アイテム取得演出作成
	/// </summary>
	private void	CreateItemGetEffect(ItemDetail item)
	{
		if( this._panelGetItem == null ) {
			GameObject itemGetEffect = NGUITools.AddChild(_nullItemGetEffect, UnityEngine.Resources.Load("2D/Prefab/Map/Panel_GetItem") as GameObject);
			itemGetEffect.name = "Panel_GetItem";
			_panelGetItem = itemGetEffect.GetComponent<PanelGetItem>();
		}

		// アイテムイメージを表示する
		string description = string.Empty;
		// On the area map the item is described as found treasure; in a town it is described as
		// the quest-clear reward.
		if( _currentMapType == MapType.Area ) {
			description = Localization.instance.Get("ID_MSG_GET_TREASURE");
		}
		else {
			description = Localization.instance.Get("ID_MSG_GET_QUEST_CLEAR_REWARD");
		}
		this._panelGetItem.InitEffect(item, description);

		// 取得エフェクト開始
		this._panelGetItem.SetEffect();

		_state = MapSeqState.ItemGetEffect;
	}

	/// <summary>
	/// ＡＰ回復キャンセル
	/// </summary>
	private void RecoverAPCancel()
	{
		// Closes the dialog with the cancel sound. If no recovery succeeded, the selection
		// matching _state is cleared so the player can pick again. After a successful recovery,
		// UseAP has already run the quest, so the selection is left alone.
		DismissCommonDialog("SE_CANCEL");
		if( !_shopPurchased ) {
			if( _state == MapSeqState.AreaMap ) {
				_panelAreaMap.ClearSelectedState();
			}
			else if( _state == MapSeqState.SelectQuest ) {
				_panelTown.ClearSelectedState();
			}
			// チュートリアルの場合
			if (SequenceManager.IsTutorial())
			{
				// In the tutorial, the collider the player must tap is enabled again.
				_mapTutorial.EnableCurrentCollider(true);
			}
		}
	}

	/// <summary>
	/// クエスト実行
	/// </summary>
	private void	UseAP()
	{
		// Re-runs the selected target after AP has been recovered, choosing the panel that holds
		// the selection from _state.
		DismissCommonDialog();
		if( _state == MapSeqState.AreaMap ) {
			_panelAreaMap.ExecTarget();
		}
		else if( _state == MapSeqState.SelectQuest ) {
			_panelTown.ExecQuest();
		}
	}

	/// <summary>
	/// レイド実行
	/// </summary>
	private void	UseSoul()
	{
		// Runs the selected raid on the town panel after soul has been recovered.
		DismissCommonDialog();
		_panelTown.ExecRaid();
	}

	/// <summary>
	/// レイド実行キャンセル
	/// </summary>
	private void	UseSoulCancel()
	{
		_panelTown.BringBackRaidWindow();
	}

	/// <summary>
	/// 魂力回復キャンセル
	/// </summary>
	private void RecoverSoulCancel()
	{
		// The selection is kept if a recovery already succeeded and UseSoul ran.
		DismissCommonDialog();
		if( !_shopPurchased ) {
			_panelTown.ClearSelectedState();
		}
	}

	/// <summary>
	/// 選択完了
	/// </summary>
	private void SelectConquestStage()
	{
		// Tells the town panel the conquest point recovery is finished so it can continue to stage
		// selection.
		DismissCommonDialog();
		_panelTown.RecoverCPEnd();
	}

	/// <summary>
	/// 討伐戦勇気値回復キャンセル
	/// </summary>
	private void RecoverBraveCancel()
	{
		// Conquest cancels clear the conquest state rather than the general selection.
		DismissCommonDialog();
		if (!_shopPurchased) {
			_panelTown.ClearConquestState();
		}
	}

	/// <summary>
	/// 討伐戦夜明け実行しない
	/// </summary>
	private void RecoverDawnCancel()
	{
		// A dawn cancel clears the selection only when nothing was recovered.
		DismissCommonDialog();
		if (!_shopPurchased) {
			_panelTown.ClearSelectedState();
		}
	}

	/// <summary>
	/// 共通ダイアログ作成
	/// </summary>
	private void CreateCommonDialog()
	{
		// Only one common dialog exists at a time; if one is open, it is reused and the caller's
		// SetCommonDialog replaces its content. CheckNotification treats a non-null _commonDialog
		// as busy, so every path that closes the dialog must also null the field.
		if( _commonDialog == null ) {
			GameObject itemCommonDialog = NGUITools.AddChild(_nullCommonDialog, UnityEngine.Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
			itemCommonDialog.name = "Panel_Common";
			_commonDialog = itemCommonDialog.GetComponent<PanelCommonDialog>();
		}
	}

	/// <summary>
	/// 共通ダイアログ破棄
	/// </summary>
	private void	DismissCommonDialog()
	{
		// This overload plays no sound.
		DismissCommonDialog("");
	}
	
	/// <summary>
	/// 共通ダイアログ破棄
	/// </summary>
	/// <param name="seName">破棄時に鳴らすボタン音</param>
	private void	DismissCommonDialog(string seName)
	{
		// A sound plays only for a non-empty name, and a missing dialog is ignored.
		if( seName.Length > 0 ) {
			SoundManager.GetSePlayer().PlaySE(seName);
		}
		if( _commonDialog != null ) {
			_commonDialog.Dismiss(true);
			_commonDialog = null;
		}
	}
		

	//*******************************
	// サイドボタン制御
	//*******************************
	/// <summary>
	/// サイドボタンの透過画像の切り替え
	/// </summary>
	private void SetSideCover(bool set)
	{
		// Only element 0's state is checked, and elements 0 and 1 are switched together, so the
		// array needs at least two entries that stay in step.
		if( _sideCover[0].activeSelf != set ) {
			_sideCover[0].SetActive(set);
			_sideCover[1].SetActive(set);
		}
	}

	//*******************************
	// マップ制御
	//*******************************
	/// <summary>
	/// クエストリストを表示する
	/// </summary>
	public void BringQuestListIn()
	{
		// The list is reset before it is brought in, so it reflects the current quest data.
		_panelTown.ResetQuestList();
		_panelTown.BringInList();
	}
	
	public void BringMainMenuIn()
	{
		_mainMenu.BringIn();
	}
		

	/// <summary>
	/// 現在の状態取得
	/// </summary>
	/// <returns>The map seq state.</returns>
	public MapSeqState GetMapSeqState()
	{
		return _state;
	}

	/// <summary>
	/// ワールドマップの状態取得
	/// </summary>
	/// <returns>The world map state.</returns>
	public PanelHome.HomeState GetWorldMapState()
	{
		// Max stands for "no world map panel".
		if( _panelWorldMap == null ) {
			return PanelHome.HomeState.Max;
		}
		else {
			return _panelWorldMap.GetCurrentState();
		}
	}

	/// <summary>
	/// エリアマップの状態取得
	/// </summary>
	/// <returns>The area map state.</returns>
	public PanelAreaMap.AreaMapState GetAreaMapState()
	{
		if( _panelAreaMap == null ) {
			return PanelAreaMap.AreaMapState.Max;
		}
		else {
			// While textures load, PlayingEffects is reported instead of the panel's own state, so
			// callers wait for loading to finish.
			PanelAreaMap.AreaMapState state = _panelAreaMap.GetCurrentState();
			if( _panelAreaMap.IsLoadingTexture() ) {
				state = PanelAreaMap.AreaMapState.PlayingEffects;
			}
			return state;
		}
	}

	/// <summary>
	/// 町の状態取得
	/// </summary>
	/// <returns>The town state.</returns>
	public PanelTown.LandmarkState GetTownState()
	{
		if( _panelTown == null ) {
			return PanelTown.LandmarkState.Max;
		}
		else {
			// While the background loads, PlayingEffects is reported instead of the town's own
			// state.
			PanelTown.LandmarkState state = _panelTown.GetCurrentState();
			if( _panelTown.IsLoadingBG() ) {
				state = PanelTown.LandmarkState.PlayingEffects;
			}
			return state;
		}
	}

	public GameObject GetCurrentTargetIcon()
	{
		if( _panelAreaMap != null ) {
			return _panelAreaMap.GetActiveTargetIcon();
		}
		return null;
	}

	public GameObject GetLandmarkIcon(int placeID)
	{
		if( _panelAreaMap != null ) {
			LandmarkIcon icon = _panelAreaMap.GetLandmarkIcon(placeID);
			if( icon != null ) {
				return icon.gameObject;
			}
		}
		return null;
	}
	
	public GameObject GetMainQuestItem()
	{
		if( _panelTown != null ) {
			return _panelTown.GetMainQuestItem();
		}
		return null;
	}

	public GameObject GetBarButton()
	{
		if( _panelTown != null ) {
			return _panelTown.GetBarButton();
		}
		return null;
	}

	public GameObject GetExitButton()
	{
		return _btnExit.gameObject;
	}

	public Vector3 GetMenuBtnPos(PanelMainMenu.MainMenuType type)
	{
		return _mainMenu.GetMenuPos(type);
	}
	public GameObject GetMenuBtnObj(PanelMainMenu.MainMenuType type)
	{
		return _mainMenu.GetMenuBtnObj(type);
	}
	
	public GameObject GetPresentIcon()
	{
		if( _gameInfo != null ) {
			return _gameInfo.GetPresentIcon();
		}
		return null;
	}

	//------------------------
	// 通知関連
	//------------------------
	/// <summary>
	/// チュートリアル終了
	/// </summary>
	public void EndTutorial ()
	{
		// Gets a ticket and then logs in. On success it moves the tutorial on and jumps the
		// notification chain straight to LoginBonus. A nonzero ticket code shows the returned
		// message in an OK dialog.
		SequenceManager.ShowProgressIcon(true);
		TalrorixPlugin.GetTicket (delegate(int code, string msg) {
			SequenceManager.ShowProgressIcon(false);
			
			// 結果に応じてログインするかを選ぶ
			if (code == 0) {
				DataManager.accessor.startLogin (delegate(DP_RESULT res) {
					SequenceManager.ShowProgressIcon (false);
					DebugUtils.Assert (this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
					if (this == null) {
						return;
					}
                    // 成功時は次のチュートリアルへ
                    TutorialManager.NextTutorialSequence(false);
					// The login bonus follows the tutorial directly, skipping the earlier
					// notification steps.
					_notifyMode = NotifyMode.LoginBonus;
					CheckNotification();
                }, true);
            } else {
                CreateCommonDialog();
                _commonDialog.SetCommonDialog((bool result) => {
                    DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
                    if (this == null) {
                        return;
                    }

                    DismissCommonDialog("SE_TOUCH");
                }, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
                _commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
            }
        });
	}

	//**********************************************
	// 通知系
	//**********************************************
	private void showTutorialEndMsg()
	{
		// As in the other show methods, the step is advanced twice: once right after the dialog
		// opens, into a Show step that CheckNotification has no case for, and once in the OK
		// callback. In the tutorial, NextNotifyMode returns None instead.
		string text = Localization.instance.Get("ID_MSG_TUTORIAL_CLEAR");
        CreateCommonDialog();
		_commonDialog.SetCommonDialog(delegate(bool ret) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// Marks the chain as running after a login bonus, which lets the MissionInfo and
			// CheckFileDownload steps run.
			_bAfterLoginBonus = true;
			_notifyMode = NextNotifyMode();
		}, PanelCommonDialog.TitleType.None, string.Empty, text, true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		_notifyMode = NextNotifyMode();
	}

	void showPurchaseCheck()
	{
		// Commits pending store transactions, then leaves a button-less waiting dialog.
		// CheckNotification keeps calling waitPurchaseCheck while the step is PurchaseCheckShow.
		PurchaseDelegate.ExecTransactionCommit ();

		CreateCommonDialog();
		_commonDialog.SetCommonDialog(delegate(bool sel) {
		}, PanelCommonDialog.TitleType.None, string.Empty, Localization.instance.Get("ID_MSG_REEXECUTE_PURCHASE") + Localization.instance.Get("ID_MSG_WAIT_FOR_MINUTE"), false, false);
		_notifyMode = NextNotifyMode();
	}

	void waitPurchaseCheck ()
	{
		// Polls on every CheckNotification call. The wait ends on a plugin error, when no commits
		// remain, or on ERR_OTHER. Each of these replaces the waiting dialog with an OK dialog and
		// advances twice, to PurchaseCheckShow2 and then, on OK, to ApplicationUpdate. Otherwise
		// the wait continues.
		if( PurchasePlugin.isIAPError() ) {
			string msg = PurchasePlugin.getIAPErrorMessage();
			int errorCode = PurchasePlugin.getIAPErrorCode();
			int serverErrorCode = PurchasePlugin.getIAPErrorCodeResponse();
			int errorTotal = PurchasePlugin.getIAPErrorTotal();
			// The error is cleared so that the next poll does not report it again.
			PurchasePlugin.clearIAPError();
			_notifyMode = NextNotifyMode();
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(delegate(bool sel) {
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if( this == null ) {
					return;
				}
				
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				_notifyMode = NextNotifyMode();

				SoundManager.GetSePlayer().PlaySE("SE_FIX");
			}, PanelCommonDialog.TitleType.None, string.Empty, Localization.instance.Get("ID_MSG_CLOSE_PURCHASE"), true, false);
			_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		}
		else if( PurchaseDelegate.GetCommitingNum() <= 0 ) {
			_notifyMode = NextNotifyMode();
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(delegate(bool sel) {
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if( this == null ) {
					return;
				}
				
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				_notifyMode = NextNotifyMode();

				SoundManager.GetSePlayer().PlaySE("SE_FIX");
			}, PanelCommonDialog.TitleType.None, string.Empty, Localization.instance.Get("ID_MSG_PURCHASE_ERROR"), true, false);
			_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		}
		else {
			if( PurchaseDelegate.GetPurchaseStatus() == PurchaseDelegate.ePurchaseStatus.ERR_OTHER ) {
				_notifyMode = NextNotifyMode();
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				
				CreateCommonDialog();
				_commonDialog.SetCommonDialog(delegate(bool sel) {
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if( this == null ) {
						return;
					}
					
					_commonDialog.Dismiss(true);
					_commonDialog = null;
					_notifyMode = NextNotifyMode();

					SoundManager.GetSePlayer().PlaySE("SE_FIX");
				}, PanelCommonDialog.TitleType.None, string.Empty, Localization.instance.Get("ID_MSG_PURCHASE_ERROR"), true, false);
				_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
			}
		}
	}

	/// <summary>
	/// アプリ更新通知
	/// </summary>
	void showNeedAppUpdate()
	{
		CreateCommonDialog();
		string str = StrFormat.Replace(Localization.instance.Get("ID_MSG_NEED_APP_UPDATE"), new string[] { DataManager.environment.market_name });
		// A server-supplied message replaces the default text when it is present.
		if( AppInit.serverErrorMsg != string.Empty ) {
			str = AppInit.serverErrorMsg;
		}
		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			// The OK callback opens market_url but neither dismisses the dialog nor advances the
			// step, so the chain stays at ApplicationUpdateShow with a busy dialog.
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			Application.OpenURL(DataManager.environment.market_url);
		}, PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution", str, true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_UPDATE"));
		_notifyMode = NextNotifyMode();
	}
	/// <summary>
	/// マスターデータ更新通知
	/// </summary>
	void showUpdateMasterData(bool cancelEnable)
	{
		CreateCommonDialog();
		string str = Localization.instance.Get("ID_MSG_APP_UPDATE");
		// cancelEnable is overwritten with false, so the dialog offers only OK whatever value the
		// caller passes.
		cancelEnable = false;
		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// OK clears the static map state (outside the tutorial) and logs out; only a zero
			// logout code returns to TitleTop. The dialog has already been dismissed and the step
			// is not advanced on that path.
			if( sel ) {
				SoundManager.GetSePlayer().PlaySE("SE_FIX");

				// タイトルに飛ばすことになったので、フラグは解除しておく
				if( !SequenceManager.IsTutorial() ) {
					ClearMapStaticValues();
				}

				TalrorixPlugin.Logout(delegate(int code, string msg2) {
					if( code == 0 ) {
						TalrorixPlugin.Destroy();
						SequenceManager.ChangeSequence("TitleTop");
					}
				});
			}
			else {
				_notifyMode = NextNotifyMode();
			}
			}, PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Caution", str , true, cancelEnable);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// AP回復スキル
	/// </summary>
	void showRecoverAPSkill()
	{
		CreateCommonDialog();
		// The message embeds recoverAP before the callback zeroes it, so the notice appears once
		// per recovery.
		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;

			// リセット
			DataManager.battle.earning.recoverAP = 0;
			_notifyMode = NextNotifyMode();
			}, PanelCommonDialog.TitleType.None, string.Empty, StrFormat.Replace(Localization.instance.Get("ID_MSG_AP_RECOVER_BY_ABILITY"), new string[] { DataManager.battle.earning.recoverAP.ToString() }), true, false);
		_commonDialog.SetOKButtonTxt("OK");
		_notifyMode = NextNotifyMode();
	}
	
	/// <summary>
	/// ランダムドロップアイテム獲得
	/// </summary>
	void showRandomDropItem()
	{
		// text
		TreasureKind type = DataManager.battle.earning.randomDropItem.type;
		int id = DataManager.battle.earning.randomDropItem.id;
		int val = DataManager.battle.earning.randomDropItem.val;
		string iconName = string.Empty;
		string itemName = string.Empty;
		string title = string.Empty;
		string suffix = "个"; // 数に対しての接尾語

        PanelCommonDialog.TitleType titleType = PanelCommonDialog.TitleType.None;
		// A non-empty drop text becomes a CommonBase title above the message.
		if( DataManager.battle.earning.randomDropItem.text != null && DataManager.battle.earning.randomDropItem.text.Length > 0) {
            titleType = PanelCommonDialog.TitleType.CommonBase;
			title = DataManager.battle.earning.randomDropItem.text;
		}
		ItemTreasureBox.GetIconName (type, id, val, out iconName, out itemName);
		string msgName = itemName;
		// The count suffix depends on the drop. COIN_01 items get one suffix. COIN_02 to COIN_04
		// items, and any drop whose id is a ticket id or at least SP_TICKET_01 whatever its type,
		// get another. HORNOR_01 items get pts. Reinforcement charas instead append their job name
		// to the item name.
		if( type == TreasureKind.item && id == (int)ItemCode.COIN_01 ) {
			suffix = "Ｇ";
		}
		else if( ( type == TreasureKind.item && (id == (int)ItemCode.COIN_02 || id == (int)ItemCode.COIN_03 || id == (int)ItemCode.COIN_04)) || (id == (int)ItemCode.TICKET_01 || id == (int)ItemCode.TICKET_02 || id == (int)ItemCode.TICKET_03 || id >= (int)ItemCode.SP_TICKET_01) ) {
			suffix = "枚";
		}
		else if( type == TreasureKind.item && id == (int)ItemCode.HORNOR_01 ) {
			suffix = "pts";
		}
		else if( type == TreasureKind.chara_rf ) {
			charaReinParam reinData = DataManager.chara.getReinforce(id);
			if( reinData != null ) {
				msgName = itemName + "・" + ItemTreasureBox._jobTypeName[reinData.jobtype];
			}
		}
		CreateCommonDialog();
		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			
			// リセット
			DataManager.battle.earning.randomDropItem.id = 0;
			// id and val are zeroed on OK so the RandomDropItem step, which needs val > 0, does
			// not show the drop again.
			DataManager.battle.earning.randomDropItem.val = 0;
			
            _notifyMode = NextNotifyMode();
            }, titleType, title, "获得了" + msgName + "\n" + DataManager.battle.earning.randomDropItem.val + suffix + "。", true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// ログインニュース表示
	/// </summary>
	void showLoginNews()
	{
		// The web dialog is instantiated at the scene root rather than under _nullCommonDialog,
		// and is tracked in _webDialog. CheckNotification's busy check does not see it; the
		// LoginNewsShow step, which has no case, is what holds the chain.
		GameObject item = UnityEngine.Object.Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
		item.name = "Panel_Web";
		if( _webDialog != null ) {
			_webDialog.Dismiss(true);
		}
		_webDialog = item.GetComponent<PanelWebDialog>();
		_webDialog.SetWebViewDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			_webDialog.Dismiss(true);
			_webDialog = null;
			_notifyMode = NextNotifyMode();
			}, Localization.instance.Get("ID_UI_NOTICE"),DataManager.accessor.getWebURL("web/info"));
		// News is marked as shown when the dialog opens, not when it closes.
		DataManager.session.setNewsShown();
		
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// ログインボーナス表示
	/// </summary>
	void showLoginBonus()
	{
		CreateCommonDialog();
		PanelCommonDialog.BannerItem banner;
		banner = new PanelCommonDialog.BannerItem();
		banner._pos = PanelCommonDialog.BannerPosition.Bottom;
		banner._size = new Vector2(540,128);
		// Without day_to_bonus text the banner fields are left empty.
		if (DataManager.session.day_to_bonus == null) {
			banner._path = string.Empty;
			banner._fileName = string.Empty;
			banner._text = string.Empty;
		}
		else {
			banner._path = "Bundle/Banner";
			banner._fileName = "banner_LoginBonus01";
			banner._text = DataManager.session.day_to_bonus;
		}
		_commonDialog.SetCommonDialogWithBanner(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			DataManager.session.setLoginBonusShown();
			_notifyMode = NextNotifyMode();
			}, PanelCommonDialog.TitleType.Texture,"com_gui_Caption_Login", DataManager.session.login_bonus, banner, true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		_notifyMode = NextNotifyMode();
	}

	void showMissionInfo()
	{
		// Advances to MissionInfoShow first, then counts the repeat missions that are currently
		// active. With none, or if the panel lacks PanelMissionInfo, it advances again to
		// HelpBonus; otherwise the panel's close callback advances.
		_notifyMode = NextNotifyMode();

		_quickInfo.UpdateMission();

		// 実行できるミッション情報
		List<RepeatMissionDigest> list = DataManager.missionlist.GetRepeatMissionList(true);
		int activeNum = 0;
		int nowTime = DataManager.getServerTime();
		for (int ii = 0; ii < list.Count; ++ii) {
			// The start is inclusive and the end exclusive: a mission running from 100 to 200
			// counts at server time 150 and at 100, but not at 200.
			if (list [ii].start_time <= nowTime && list [ii].end_time > nowTime) {
				activeNum++;
			}
		}
		
		if (activeNum > 0) {
			GameObject item = NGUITools.AddChild (_nullCommonDialog, UnityEngine.Resources.Load ("2D/Prefab/Map/Panel_MissionInfo") as GameObject);
			item.name = "Panel_MissionInfo";
			PanelMissionInfo mInfo = item.GetComponent<PanelMissionInfo> ();
			if (mInfo == null) {
				_notifyMode = NextNotifyMode ();
			} else {
				mInfo.Initialize (list);
				mInfo.BringIn (delegate (bool ret) {
					DebugUtils.Assert (this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
					if( this == null ) {
						return;
					}
					mInfo.Dismiss (true);
					_notifyMode = NextNotifyMode ();
				});
			}
		} else {
			_notifyMode = NextNotifyMode ();
		}
	}

	/// <summary>
	/// ヘルプボーナス通知
	/// </summary>
	void showHelpBonus()
	{
		CreateCommonDialog();
		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			DataManager.session.setHelpBonusShown();
			_notifyMode = NextNotifyMode();
			}, PanelCommonDialog.TitleType.Texture,"com_gui_Caption_Friend", DataManager.session.help_bonus, true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// メインクエスト新規開放
	/// </summary>
	/// <returns><c>true</c>, if capped quest opened was isd, <c>false</c> otherwise.</returns>
	private bool isCappedQuestOpened()
	{
		// Detects the moment when the next main quest's area stops being capped. The first time a
		// capped area is seen, its id is stored and false is returned. When that same area is no
		// longer capped, the stored id is reset to -1 and true is returned, so the notice shows
		// once. Example: area 5 capped stores 5; later, area 5 uncapped returns true.
		QuestDigest qd = DataManager.quest.nextMainQuest;
		if (qd == null)
			return false;
		daAreaInfo area = DataManager.map.getAreaInfo(qd.area_id);
		if (area == null) {
			return false;
		}
		int lastCapped = -1;
		// PlayerPrefs keys carry TalrorixPlugin.PlayerPref as a suffix, so each player stored on
		// the device has a separate value.
		if (PlayerPrefs.HasKey("CappedArea" + TalrorixPlugin.PlayerPref)) {
			lastCapped = PlayerPrefs.GetInt("CappedArea" + TalrorixPlugin.PlayerPref);
		}
		// A missing area or no next main quest returns false before the stored value is read.
		if (area.isCapped) {
			if (lastCapped != area.areaId) {
				// キャップされたエリアを記録しておく
				PlayerPrefs.SetInt ("CappedArea" + TalrorixPlugin.PlayerPref, area.areaId);
				return false; // キャップされた時点ではまだ次章へ進めないため
			}
		}
		else if (lastCapped >= 0 && lastCapped == area.areaId) {
			PlayerPrefs.SetInt("CappedArea" + TalrorixPlugin.PlayerPref, -1);
			return true;
		}
		return false;
	}

	void showReviewRequestInfo()
	{
		CreateCommonDialog();
		string msg = Localization.instance.Get("ID_MSG_REQ_REVIEW");
		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			if( sel ) {
				// プレゼント箱の枠不足を警告する
				if( !DataManager.user.player.CheckClientFlag(USER_FLAGS.GET_REVIEW_PRESENT) && DataManager.user.player.presentCnt > presentBoxWarningNum ) {
					checkPresentBoxRecommend();
				}
				else {
					Application.OpenURL(DataManager.environment.market_url);
					// プレゼント未取得ならプレゼント取得
 					if( !DataManager.user.player.CheckClientFlag(USER_FLAGS.GET_REVIEW_PRESENT) ) {
						SequenceManager.ShowProgressIconNonBlock(true);
						DataManager.accessor.getIncentive(delegate(DP_RESULT res) {
							SequenceManager.ShowProgressIconNonBlock(false);
							if( res == DP_RESULT.SUCCESS ) {
								DataManager.accessor.updateUserFlag(delegate (DP_RESULT r){}, USER_FLAGS.GET_REVIEW_PRESENT);
							}
				        }, "review");
					}
				}
			}
			// The step advances on either button.
			_notifyMode = NextNotifyMode();
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, true);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_WRITE_REVIEW"));
		_commonDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_WRITE_NOTHANX"));
		_notifyMode = NextNotifyMode();
	}

	void showFileDownloadRecommend()
	{
		CreateCommonDialog();
		string msg = Localization.instance.Get("ID_DESC_DOWNLOAD_TITLE");
		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// Accepting opens the Option sequence on its download page and stops notifications.
			// Declining advances from CheckFileDownloadShow, which also lands on None.
			if( sel ) {
				PanelOption._initialPage = PanelOption.OptionType.Download;
				SequenceManager.ChangeSequence("Option");
				_notifyMode = NotifyMode.None;
			}
			else {
				_notifyMode = NextNotifyMode();
			}
			}, PanelCommonDialog.TitleType.TextOnly, msg, Localization.instance.Get("ID_DESC_DOWNLOAD_DESC2"), true, true);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_DOWNLOAD"));
		_commonDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_NOT_NOW"));
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// 新規キャンペーン通知
	/// </summary>
	void showNewCampaignShow()
	{
		// Pops the first queued quest id, so the list must be non-empty; NewCampaignInfoLoop
		// checks this before calling.
		int qid = _newCampaignQuestList [0];
		_newCampaignQuestList.RemoveAt (0);

		QuestDigest qd = DataManager.quest.findDigest(qid);
		daAreaInfo area = qd != null ? DataManager.map.getAreaInfo(qd.area_id) : null;
		daPlaceInfo place = area != null ? area.getPlace(qd.place_id) : null;
		// If the quest, area or place data is missing, the id is logged and skipped by returning
		// straight to the loop step.
		if (qd == null || area == null || place == null) {
			DebugUtils.LogError("キャンペーンクエストの情報が取得できません qid:" + qid);
			_notifyMode = NotifyMode.NewCampaignInfoLoop;
			return;
		}

		string msg = StrFormat.Replace (Localization.instance.Get ("ID_MSG_NEW_QUEST_PLACE"), new string[] { area.name, place.name });
		string msg2 = StrFormat.Replace (Localization.instance.Get ("ID_MSG_NEW_CHAIN_STORY"), new string[] { msg });
		CreateCommonDialog();
		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// OK sets the loop step explicitly instead of advancing, so the next queued id is
			// shown.
			_notifyMode = NotifyMode.NewCampaignInfoLoop;
			}, PanelCommonDialog.TitleType.Texture,"com_gui_Caption_Quest", msg2, true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		// The step moves to NewCampaginInfoShow while the dialog is open.
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// キャンペーンクリア報酬通知
	/// </summary>
	void showCampaignClearPresent()
	{
		CreateCommonDialog();
		string msg = Localization.instance.Get("ID_MSG_CHAIN_STORY_CLEAR_REWARD");
		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			_notifyMode = NextNotifyMode();
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// 趣向クエストポイント達成報酬
	/// </summary>
	void showCoverPtPresent()
	{
		CreateCommonDialog();

		// 改行コードを変換する
		string msg = DataManager.cover.text;
		// The server text carries a literal backslash-n sequence, which is turned into a real line
		// break.
		msg = msg.Replace("\\n", "\n");
		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// Clearing the text stops the CoverPtPresent step from showing it again.
			DataManager.cover.text = string.Empty;
			_notifyMode = NextNotifyMode();
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// 討伐クエストポイント達成報酬
	/// </summary>
	void showConquestPtPresent()
	{
		CreateCommonDialog();

		// 改行コードを変換する
		string msg = DataManager.conquest.total_point_reward_text;
		// As with the cover text, literal backslash-n sequences become line breaks.
		msg = msg.Replace("\\n", "\n");
		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// Clearing the text stops the ConquestPtPresent step from showing it again.
			DataManager.conquest.total_point_reward_text = string.Empty;
			_notifyMode = NextNotifyMode();
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
		_commonDialog.SetOKButtonTxt("OK");
		_notifyMode = NextNotifyMode();
	}

	void showFirstCampaignInfo()
	{
		// キャンペーン情報初登場通知
		CreateCommonDialog();
		SequenceManager.ShowProgressIcon(true);
		// The READ_CHAIN_QUEST flag is sent to the server as the dialog opens. NewCampaignInfoLoop
		// checks that flag to decide whether to come here.
		DataManager.accessor.updateUserFlag(delegate (DP_RESULT res){
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
		}, USER_FLAGS.READ_CHAIN_QUEST);

		// The title and message are taken from entry 3 of FirstDesc._itemList.
		_commonDialog.SetCommonDialog(delegate(bool ret) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// From FirstCampaginInfoShow the next step is CoverPtPresent.
			_notifyMode = NextNotifyMode();
		}, PanelCommonDialog.TitleType.TextOnly, FirstDesc._itemList[3].title , FirstDesc._itemList[3].message, true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		_notifyMode = NextNotifyMode();
	}

	void showCappedQuestOpened()
	{
		CreateCommonDialog();
		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// If the world map is showing, its area icons are rebuilt so the opened area appears.
			if (_state == MapSeqState.WorldMap && _panelWorldMap != null) {
				_panelWorldMap.InitAreaIcons();
			}
			_notifyMode = NextNotifyMode();
			}, PanelCommonDialog.TitleType.Texture,"com_gui_Caption_Quest", Localization.instance.Get("ID_MSG_NEW_AREA_OPEN"), true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// サポーターオープン通知
	/// </summary>
	void showSupporterOpenInfo()
	{
		CreateCommonDialog();

		// The message is built from fixed lines with color tags, and the [-] tag closes each
		// colored span.
		string msg = string.Empty;
		msg += "今后到达等级４０的角色，\n";
		msg += "可以通过协助伙伴提高能力。\n";
		msg += "\n";
		msg += NGUIFontColorTag.green + "基础效果：[-]提供攻击力和ＨＰ。\n";
		msg += NGUIFontColorTag.green + "相同职业效果：[-]只要相同职业的伙伴协助时\n";
		msg += "才会追加新的效果。\n";
		msg += "\n";
		msg += NGUIFontColorTag.red + "羁绊能力可以在队伍画面内设定。[-]\n";
		msg += "详细请确认菜单内的帮助。\n";

		_commonDialog.SetCommonDialog(delegate(bool ret) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}

			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// The flag is stored under a key without the per-player suffix used by the other keys
			// in this class, so it is shared by every player on the device.
			PlayerPrefs.SetInt("SupporterOpen", 1);
			_notifyMode = NextNotifyMode();
		}, PanelCommonDialog.TitleType.CommonBase, "羁绊能力功能解放", msg, true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		_notifyMode = NextNotifyMode();
	}

	void showNewMissionAdded(bool existNewNormal, bool existNewEvent)
	{
		CreateCommonDialog();
		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			// Both new-mission lists are cleared on OK, so the NewMissionInfo step finds nothing
			// next time.
			DataManager.missionlist.ClearNewMissionList(MissionType.NormalMission);
			DataManager.missionlist.ClearNewMissionList(MissionType.EventMission);
			_notifyMode = NextNotifyMode();
			}, PanelCommonDialog.TitleType.CommonBase, "New Mission!!", Localization.instance.Get("ID_MSG_NEW_MISSION"), true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		_notifyMode = NextNotifyMode();
	}

	/// <summary>
	/// 通知関連の処理を走らせる
	/// </summary>
	void CheckNotification()
	{
		// すでに表示中なら、何もしない
		if( _commonDialog != null || PanelQuickInfo.onShow ) {
			// Runs one notification step per call. While a common dialog or the quick info panel
			// is up, it only polls the purchase wait. Each check step either opens its dialog,
			// whose show method moves to the matching Show step, or jumps to the next step to
			// check. Show steps have no case, so the chain waits until the dialog's callback
			// advances it.
			if( _notifyMode == NotifyMode.PurchaseCheckShow ) {
				waitPurchaseCheck ();
			}
			return;
		}

		// ログインボーナス表示フラグを初期化
		if (_notifyMode == NotifyMode.CheckEntry) {
			// _bAfterLoginBonus is reset at the start of each pass and set when a login bonus or
			// tutorial-end notice is shown. It gates the MissionInfo and CheckFileDownload steps.
			_bAfterLoginBonus = false;
		}

		// 以下起動処理
		switch( _notifyMode ) {
		case NotifyMode.CheckEntry:
			// The tutorial-end notice runs in the CheckEntry step. Its callback continues from
			// TutorialMsgShow to PurchaseCheck.
			if( TutorialManager._showTutorialEndMsg ) {
				TutorialManager._showTutorialEndMsg = false;
				showTutorialEndMsg();
			}
			else {
				_notifyMode = NotifyMode.PurchaseCheck;
			}
			break;

		case NotifyMode.PurchaseCheck:
			// アイテム購入したら
			if( PurchasePlugin.GetPurchaseItemNum() > 0) {
				showPurchaseCheck();
			}
			else {
				_notifyMode = NotifyMode.ApplicationUpdate;
			}
			break;

		// アプリケーション更新のお知らせ
		case NotifyMode.ApplicationUpdate:
			if( AppInit.needSoftUpdate ) {
				showNeedAppUpdate();
			}
			else {
				_notifyMode = NotifyMode.MasterDataUpdate;
			}
			break;

		case NotifyMode.MasterDataUpdate:
			if( DataManager.MasterDataVersionValid == false ) {
				showUpdateMasterData(true);
			}
			else {
				_notifyMode = NotifyMode.APRecover;
			}
			break;

		// AP回復
		case NotifyMode.APRecover:
			// AP回復スキル
			if( DataManager.battle.earning != null && DataManager.battle.earning.recoverAP > 0 ) {
				showRecoverAPSkill();
			}
			else {
				_notifyMode = NotifyMode.RandomDropItem;
			}
			break;

		case NotifyMode.RandomDropItem:
			// ランダムドロップした
			if(DataManager.battle.earning != null && DataManager.battle.earning.randomDropItem != null
				&& DataManager.battle.earning.randomDropItem.val > 0 ) {
				showRandomDropItem();
			}
			else {
				_notifyMode = NotifyMode.LoginNews;
			}
			break;
	
		// ログイン通知処理に入る

		case NotifyMode.LoginNews:
			// ログインお知らせ通知
			if( DataManager.session.news != null ) {
				showLoginNews();
			}
			else {
				_notifyMode = NotifyMode.LoginBonus;
			}
			break;
		
		// ログインボーナス通知
		case NotifyMode.LoginBonus:
			// When a login bonus exists, its callback advances from LoginBonusShow into
			// MissionInfo. Without one, the chain skips MissionInfo and goes straight to
			// HelpBonus.
			if( DataManager.session.login_bonus != null ) {
				showLoginBonus();
				_bAfterLoginBonus = true;
			}
			else {
				_notifyMode = NotifyMode.HelpBonus;
			}
			break;

		case NotifyMode.MissionInfo:
			if( _bAfterLoginBonus ) {
				showMissionInfo();
			}
			else {
				_notifyMode = NotifyMode.HelpBonus;
			}
			break;

		// ヘルプボーナス通知
		case NotifyMode.HelpBonus:
			if( DataManager.session.help_bonus != null ) {
				showHelpBonus();
			}
			else {
				_notifyMode = NotifyMode.MainStoryCapCheck;
			}
			break;
	
		// メインクエスト新規解放
		case NotifyMode.MainStoryCapCheck:
			if( isCappedQuestOpened() == true ) {
				showCappedQuestOpened();
			}
			else {
				_notifyMode = NotifyMode.SupporterOpenInfo;
			}
			break;

		case NotifyMode.SupporterOpenInfo:
			// サポーターパネルオープン初回通知
			int supporterState = PlayerPrefs.GetInt("SupporterOpen");
			if( supporterState == 0 && PartyManager.IsSupporterSkillOpen() ) {
				showSupporterOpenInfo();
			}
			else {
				_notifyMode = NotifyMode.NewMissionInfo;
			}
			break;
			
		// ミッション追加通知
		case NotifyMode.NewMissionInfo:
			bool existNewNormal = DataManager.missionlist.IsExistNewMission(MissionType.NormalMission);
			bool existNewEvent = DataManager.missionlist.IsExistNewMission(MissionType.EventMission);
			if (existNewNormal || existNewEvent) {
				showNewMissionAdded(existNewNormal, existNewEvent);
			}
			else {
				_notifyMode = NotifyMode.CampaignClearPresent;
			}
			break;

		// キャンペーンクリア報酬
		case NotifyMode.CampaignClearPresent:
			// hasCampaignPresent is cleared before the dialog is shown, so the notice is not
			// repeated.
			if( DataManager.quest.hasCampaignPresent ) {
				DataManager.quest.hasCampaignPresent = false;
				showCampaignClearPresent();
			}
			else {
				_notifyMode = NotifyMode.NewCampaignInfo;
			}
			break;

		// 新しいキャンペーン通知
		case NotifyMode.NewCampaignInfo:
			// The list is copied so that removals in showNewCampaignShow do not change
			// DataManager's list. An empty list skips to ReviewRequestInfo; otherwise
			// NextNotifyMode moves to NewCampaignInfoLoop.
			_newCampaignQuestList = new List<int>(DataManager.quest.getNewCampaignQuestList());
			if( _newCampaignQuestList == null || _newCampaignQuestList.Count == 0 ) {
				_notifyMode = NotifyMode.ReviewRequestInfo;
			}
			else {
				_notifyMode = NextNotifyMode();
			}
			break;

		// 新しいキャンペーン表示ループ
		case NotifyMode.NewCampaignInfoLoop:
			// Once all ids are shown, the data-side list is cleared. FirstCampaginInfo runs only
			// while READ_CHAIN_QUEST is not set.
			if( _newCampaignQuestList.Count == 0 ) {
				DataManager.quest.clearNewChampaignQuestList();
				if( !DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_CHAIN_QUEST) ) {
					_notifyMode = NotifyMode.FirstCampaginInfo;
				}
				else {
					_notifyMode = NotifyMode.ReviewRequestInfo;
				}
			}
			else {
				showNewCampaignShow();
			}
			break;

		// キャンペーンのお知らせ初登場
		case NotifyMode.FirstCampaginInfo:
			showFirstCampaignInfo();
			break;

		// レビュー依頼
		case NotifyMode.ReviewRequestInfo:
			// This step only forwards to the cover point step.
			_notifyMode = NotifyMode.CoverPtPresent;
			break;
	
		// 趣向クエスト累積ポイント
		case NotifyMode.CoverPtPresent:
			if( DataManager.cover != null && DataManager.cover.text != null && DataManager.cover.text.Length > 0 ) {
				showCoverPtPresent();
			}
			else {
				_notifyMode = NotifyMode.ConquestPtPresent;
			}
			break;

		case NotifyMode.ConquestPtPresent:
			if (DataManager.conquest != null && DataManager.conquest.total_point_reward_text != null && DataManager.conquest.total_point_reward_text.Length > 0) {
				showConquestPtPresent();
			}
			else {
				_notifyMode = NotifyMode.CheckFileDownload;
			}
			break;

		// 事前ダウンロードファイルが多いようならお知らせする
		case NotifyMode.CheckFileDownload:
			// Only after a login bonus, the weapon files missing locally are counted. More than 30
			// triggers the download recommendation; otherwise notifications end.
			if( _bAfterLoginBonus ) {
				List<string> list = new List<string>();
				// 武器だけチェック
				list = new List<string>();
				list.Add ("Weapon");
				List<string> exclude = DataManager.file.getNonExistFileList (null, list, null, false);
				if (exclude.Count > 30) {
					showFileDownloadRecommend ();
					break;
				}
			}
			_notifyMode = NotifyMode.None;
			break;
		}
	}

	NotifyMode NextNotifyMode()
	{
		// Moves through NotifyMode by enum order, so the enum order is the notification order. In
		// the tutorial it returns None and leaves _notifyMode unchanged, which is why callers
		// assign the result.
		if( SequenceManager.IsTutorial() ) {
			return NotifyMode.None;
		}
		
		// The pre-increment changes the field and returns the new value. Callers assign it back,
		// so the net effect is one step: from LoginBonus the first call gives LoginBonusShow, and
		// the callback's call gives MissionInfo.
		return ++_notifyMode;
	}

	//--------------------
	// メインクエスト、確認
	//--------------------
	void InformNextMain()
	{
		// The flag is cleared first, so the guide is shown at most once per request.
		_showNextMainInfo = false;
		// チュートリアルの時は何もしない
		if( SequenceManager.IsTutorial() ) {
			_state = MapSeqState.SelectQuest;
			return;
		}

		QuestDigest last = DataManager.quest.lastPlayedQuest;
		QuestDigest next = DataManager.quest.nextMainQuest;

		// 一つ前のクエストがない、もしくは、メインクエストではないなら処理しない
		if( last == null || last.type != QuestType.Main ) {
			_state = MapSeqState.SelectQuest;
			return;
		}

		// The message is chosen as follows. No next quest, or a next area that is not open yet
		// (open < 0 or in the future), gives the all-clear text. An area rank above the player's
		// level gives the level message. The same area gives the other-town message unless the
		// last quest was a route quest, or the next quest is in the same place and is not a route.
		// A different area gives the other-area message.
		string msg = string.Empty;
		if( next == null ) {
			msg = Localization.instance.Get("ID_MSG_ALL_CLEAR");
		}
		else {
			int open = 0;
			int lv = 0;
			daAreaInfo nextArea = DataManager.map.getAreaInfo(next.area_id);
			if( nextArea != null ) {
				open = nextArea.open;
				lv = nextArea.rank;
			}
			if( open < 0 || open > DataManager.getServerTime() ) {
				msg = Localization.instance.Get("ID_MSG_ALL_CLEAR");
			}
			else if( lv > DataManager.user.player.lv ) {
				msg = StrFormat.Replace(Localization.instance.Get("ID_DESC_SELECT_AREA"), new string[] { lv.ToString() });
			}
			else if( last.area_id == next.area_id ) {
				if( !last.isRouteQuest && (last.place_id != next.place_id || next.isRouteQuest) ) {
					msg = Localization.instance.Get("ID_MSG_NEW_QUEST_OTHER_TOWN");
				}
				else {
					_state = MapSeqState.SelectQuest;
				}
			}
			else {
				msg = Localization.instance.Get("ID_MSG_NEW_QUEST_OTHER_AREA");
			}
		}
		// A message puts _state in InfoWait, which Update's switch ignores and Exit refuses, until
		// OK restores SelectQuest.
		if( msg.Length > 0 ) {
			_state = MapSeqState.InfoWait;
	        CreateCommonDialog();
			_commonDialog.SetCommonDialog(delegate(bool ret) {
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if( this == null ) {
					return;
				}
				
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				_state = MapSeqState.SelectQuest;
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
			_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
			
		}
		else {
	        // 条件を満たさなかったので、クエストリスト画面へ
	        _state = MapSeqState.SelectQuest;
		}
	}
		
	// サイドストーリー
	void InfoNextSide()
	{
		// The guide is consumed at once so it runs once, even if it finds nothing to show.
		_showNextSideInfo = false;
		// チュートリアルの時は何もしない
		if( SequenceManager.IsTutorial() ) {
			_state = MapSeqState.SelectQuest;
			return;
		}

		QuestDigest last = DataManager.quest.lastPlayedQuest;
		
		// 一つ前のクエストがない、もしくは、サイドクエストではないなら処理しない
		if( last == null || last.type != QuestType.Side ) {
			_state = MapSeqState.SelectQuest;
			return;
		}
		int nextQid = -1;
		// テーブルから次のクエストを探す
		EpisodeList[] table = DataManager.episode.getSideStoryEpisode();
		// Searches each episode's quest list for the last quest id and takes the entry after it.
		// Example: list {101, 102, 103} with last 102 gives 103. If the last quest is 103, the end
		// of its list, nothing is shown. nextQid > 0 doubles as the "found" flag for leaving the
		// outer loops.
		for( int ii=0 ; ii<table.Length ; ii++ ) {
			EpisodeInfo[] story = table[ii].episode;
			for( int jj=0 ; jj<story.Length ; jj++ ) {
				int[] qs = story[jj].quest;
				for( int kk=0 ; kk<qs.Length ; kk++ ) {
					if( qs[kk] == last.quest_id ) {
						int next = kk + 1;
						// もし次のクエストがなかったら、処理しない
						if( next >= qs.Length ) {
							_state = MapSeqState.SelectQuest;
							return;
						}
						nextQid = qs[next];
						break;
					}
				}
				if( nextQid > 0 ) {
					break;
				}
			}
			if( nextQid > 0 ) {
				break;
			}
		}
		QuestDigest next2 = null;
		if( nextQid > 0 ) {
			next2 = DataManager.quest.findDigest(nextQid);
		}
		if( next2 == null ) {
			_state = MapSeqState.SelectQuest;
			return;
		}


		// area is used without a null check, so the next quest's area must exist in the map data.
		daAreaInfo area = DataManager.map.getAreaInfo(next2.area_id);
		daPlaceInfo place = area.getPlace (next2.place_id);
		string msg = string.Empty;
		if( last.area_id == next2.area_id ) {
			if( !last.isRouteQuest && (last.place_id != next2.place_id || next2.isRouteQuest) ) {
				string str = NGUIFontColorTag.red + place.name + "[-]";
				msg = StrFormat.Replace(Localization.instance.Get("ID_MSG_NEW_SIDE_STORY"), new string[] { str });
			}
			else {
				_state = MapSeqState.SelectQuest;
			}
		}
		else {
			string pmsg = StrFormat.Replace (Localization.instance.Get ("ID_MSG_NEW_QUEST_PLACE"), new string[] { area.name, place.name });
			msg = StrFormat.Replace (Localization.instance.Get ("ID_MSG_NEW_SIDE_STORY2"), new string[] { pmsg });
		}
		if( msg.Length > 0 ) {
			_state = MapSeqState.InfoWait;
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(delegate(bool ret) {
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if( this == null ) {
					return;
				}
				
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				_state = MapSeqState.SelectQuest;
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
			_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		}
		else {
			// 条件を満たさなかったので、クエストリスト画面へ
			_state = MapSeqState.SelectQuest;
		}
	}

	/// <summary>
	/// 連鎖クエストのチェック
	/// </summary>
	void InfoNextChain()
	{
		// Uses the same search and message rules as InfoNextSide, but over the campaign episode
		// table and for campaign quests.
		_showNextChainInfo = false;
		// チュートリアルの時は何もしない
		if( SequenceManager.IsTutorial() ) {
			_state = MapSeqState.SelectQuest;
			return;
		}

		QuestDigest last = DataManager.quest.lastPlayedQuest;
		
		// 一つ前のクエストがない、もしくは、キャンペーンクエストではないなら処理しない
		if( last == null || last.type != QuestType.Campaign ) {
			_state = MapSeqState.SelectQuest;
			return;
		}

		// テーブルから次のクエストを探す
		int nextQid = -1;
		EpisodeList[] table = DataManager.episode.getCampaginEpisode();
		for( int ii=0 ; ii<table.Length ; ii++ ) {
			EpisodeInfo[] story = table[ii].episode;
			for( int jj=0 ; jj<story.Length ; jj++ ) {
				int[] qs = story[jj].quest;
				for( int kk=0 ; kk<qs.Length ; kk++ ) {
					if( qs[kk] == last.quest_id ) {
						int next = kk + 1;
						// もし次のクエストがなかったら、処理しない
						if( next >= qs.Length ) {
							_state = MapSeqState.SelectQuest;
							return;
						}
						nextQid = qs[next];
						break;
					}
				}
				if( nextQid > 0 ) {
					break;
				}
			}
			if( nextQid > 0 ) {
				break;
			}
		}
		QuestDigest next2 = null;
		if( nextQid > 0 ) {
			next2 = DataManager.quest.findDigest(nextQid);
		}
		if( next2 == null ) {
			_state = MapSeqState.SelectQuest;
			return;
		}


		// 次のクエストが、同じエリアか別のエリアかを判定する
		daAreaInfo area = DataManager.map.getAreaInfo(next2.area_id);
		daPlaceInfo place = area.getPlace (next2.place_id);
		string msg = string.Empty;
		if( last.area_id == next2.area_id ) {
			if( !last.isRouteQuest && (last.place_id != next2.place_id || next2.isRouteQuest) ) {
				string str = NGUIFontColorTag.red + place.name + "[-]";
				msg = StrFormat.Replace(Localization.instance.Get("ID_MSG_NEW_CHAIN_STORY3"), new string[] { str });
			}
			else {
				_state = MapSeqState.SelectQuest;
			}
		}
		else {
			string pmsg = StrFormat.Replace (Localization.instance.Get ("ID_MSG_NEW_QUEST_PLACE"), new string[] { area.name, place.name });
			msg = StrFormat.Replace (Localization.instance.Get ("ID_MSG_NEW_CHAIN_STORY2"), new string[] { pmsg });
		}
		if( msg.Length > 0 ) {
			_state = MapSeqState.InfoWait;
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(delegate(bool ret) {
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if( this == null ) {
					return;
				}
				
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				_state = MapSeqState.SelectQuest;
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
			_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
		}
		else {
	        // 条件を満たさなかったので、クエストリスト画面へ
	        _state = MapSeqState.SelectQuest;
		}
	}

	/// <summary>
	/// 趣向クエストのチェック
	/// </summary>
	void InformNextCoverEvent()
	{
		_showNextCoverInfo = false;

		// 一つ前のクエストがない、もしくは、イベントクエストではないなら処理しない
		_state = MapSeqState.InfoWait;
		// Only event quests without a treasure set are considered. InfoWait is set before the
		// checks, so every early return must restore SelectQuest.
		QuestDigest last = DataManager.quest.lastPlayedQuest;
		if( last == null || last.type != QuestType.Event || last.eneset_treasure != null ) {
			_state = MapSeqState.SelectQuest;
			return;
		}

		QuestCurrent[] quests = DataManager.quest.getAllQuest(QuestType.Event);
		QuestDigest qd = null;
		bool        show = false;
		if( quests != null ) {
			// The first event quest in the same area that has no treasure set and is not a route
			// decides the result. If it is in the same place as the last quest, nothing is shown;
			// a different place shows the new-quest notice.
			for( int ii=0 ; ii<quests.Length ; ii++ ) {
				qd = DataManager.quest.findDigest(quests[ii].id);
				if( qd != null && last.area_id == qd.area_id ) {
					if( qd.eneset_treasure == null && qd.kind != QuestKind.Route ) {
						if( last.place_id == qd.place_id ) {
							_state = MapSeqState.SelectQuest;
							return;
						}
						else {
							show = true;
							break;
						}
					}
				}
			}
		}
		// 条件を満たさなかったので、クエストリスト画面へ
		if( !show ) {
			_state = MapSeqState.SelectQuest;
			return;
		}

		string msg = Localization.instance.Get("ID_MSG_NEW_QUEST");
        CreateCommonDialog();
		_commonDialog.SetCommonDialog(delegate(bool ret) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			_state = MapSeqState.SelectQuest;
		}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
	}

	/// <summary>
	/// プレゼント箱が一定数以上なら、整理を勧める
	/// </summary>
	void checkPresentBoxRecommend()
	{
		// Asks whether to write the review despite a full present box. Yes does what the review OK
		// path does, and No only plays a sound. _notifyMode is not touched here, because the
		// review dialog's callback has already advanced it.
		CreateCommonDialog();
		string msg = NGUIFontColorTag.red + "礼盒已满！[-]\n";
		msg += "\n";
		msg += "填写评论获得精灵石后\n";
		msg += "有可能会失去旧的道具。\n";
		msg += "\n";
		msg += "确定不整理礼盒\n";
		msg += "就填写评论吗？";

		_commonDialog.SetCommonDialog(delegate(bool sel) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			_commonDialog.Dismiss(true);
			_commonDialog = null;
			if( sel ) {
				SoundManager.GetSePlayer().PlaySE("SE_FIX");
				Application.OpenURL(DataManager.environment.market_url);
                // プレゼント未取得ならプレゼント取得
                if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.GET_REVIEW_PRESENT))
                {
                    SequenceManager.ShowProgressIconNonBlock(true);
                    DataManager.accessor.getIncentive(delegate (DP_RESULT res)
                    {
                        SequenceManager.ShowProgressIconNonBlock(false);
                        if (res == DP_RESULT.SUCCESS)
                        {
                            DataManager.accessor.updateUserFlag(delegate (DP_RESULT r) { }, USER_FLAGS.GET_REVIEW_PRESENT);
                        }
                    }, "review");
                }
			}
			else {
				SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			}
		}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, true);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_YES"));
		_commonDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_NO"));
	}

	// 次のルートクエストの案内
	void InformNextRouteForSelfTown()
	{
		// The guide is consumed before the checks, so it is shown at most once.
		_showNextRouteInfoForSelfTown = false;
		QuestDigest last = DataManager.quest.lastPlayedQuest;
		QuestDigest next = DataManager.quest.nextRouteQuest;

		// 次のルートクエストがないなら処理しない
		if( next == null ) {
			_state = MapSeqState.SelectQuest;
			return;
		}

		int open = 0;
		int lv = 0;
		daAreaInfo nextArea = DataManager.map.getAreaInfo(next.area_id);
		if( nextArea != null ) {
			open = nextArea.open;
			lv = nextArea.rank;
		}
		string msg = string.Empty;
		// Applies the same open-time and level checks as InformNextMain, and otherwise points to
		// another town. Every branch sets a message.
		if( open < 0 || open > DataManager.getServerTime() ) {
			msg = Localization.instance.Get("ID_MSG_ALL_CLEAR");
		}
		else if( lv > DataManager.user.player.lv ) {
			msg = StrFormat.Replace(Localization.instance.Get("ID_DESC_SELECT_AREA"), new string[] { lv.ToString() });
		}
		else {
			msg = Localization.instance.Get("ID_MSG_NEW_QUEST_OTHER_TOWN");
		}
		if( msg.Length > 0 ) {
			_state = MapSeqState.InfoWait;
			CreateCommonDialog();
			_commonDialog.SetCommonDialog(delegate(bool ret) {
				DebugUtils.Assert(this != null, "Lambda중에 오브젝트가 무효화 된 모양");
				if( this == null ) {
					return;
				}
				
				SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
				_commonDialog.Dismiss(true);
				_commonDialog = null;
				_state = MapSeqState.SelectQuest;
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
			_commonDialog.SetOKButtonTxt("OK");
		}
		else {
			// 条件を満たさなかったので、クエストリスト画面へ
			_state = MapSeqState.SelectQuest;
		}
	}

	/// <summary>
	/// ＡＰが足りているかチェックする
	/// </summary>
	/// <param name="useVal">Use value.</param>
	public bool CheckAP(int useVal)
	{
		// Returns true only when useVal <= 0 or current AP covers the cost; otherwise it starts
		// the recovery flow and returns false so the caller reselects. Example: 10 AP against a
		// cost of 12 is short. If the cost exceeds staminaMax, no recovery can help, and only an
		// OK notice is shown.
		if (useVal > 0 && (DataManager.user.player.staminaNow - useVal) < 0) {
			// ＡＰ不足
			string msg = string.Empty;
			string okBtn = string.Empty;
			string cancelBtn = string.Empty;
			// Reset so the cancel handlers know that nothing has been recovered yet.
			_shopPurchased = false;

			// 最大値を超えているなら、回復不可能
			if( useVal > DataManager.user.player.staminaMax ) {
				msg = Localization.instance.Get("ID_MSG_LACK_OF_MAX_AP");
				okBtn = Localization.instance.Get("ID_UI_OK");
			}
			else {
				// STAMINA2 items count only while the cover event is open.
				int itemNum = DataManager.user.player.item[(int)Item.STAMINA] + DataManager.user.player.item[(int)Item.STAMINA3];
				int soulNum = DataManager.user.player.soulStone;
				int itemNum2 = 0;
				if (DataManager.cover != null && DataManager.cover.isOpen)
				{
					itemNum2 = DataManager.user.player.item[(int)Item.STAMINA2];
				}
				// Any means of recovery opens the item picker. With none, a purchase prompt
				// appears if purchases are enabled, and a plain OK notice otherwise.
				if( itemNum2 > 0 || itemNum > 0 || soulNum > 0 ) {
					// 回復アイテム選択画面を表示
					CreateRecoverSelect(PanelRecoverSelect.ItemUseType.Normal);
					_panelRecoverSelect.Initialize(this.gameObject, PanelRecoverSelect.ItemUseType.Normal, useVal);
					_panelRecoverSelect.BringIn();
				}
				else {
					msg = NGUIFontColorTag.red + "ＡＰ不足！[-]\n\n";
					if( DataManager.gameinfo.settings.purchase ) {
						msg += "购买恢复道具吗？";
						okBtn = "购买";
						cancelBtn = "放弃";
					}
					else {
						okBtn = Localization.instance.Get("ID_UI_OK");
					}
				}
			}
			if (msg.Length > 0) {
				CreateCommonDialog ();
				_commonDialog.SetCommonDialog (delegate (bool sel) {
					DebugUtils.Assert (this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
					if (this == null) {
						return;
					}
				
					// The shop opens only when the dialog has a cancel button, which is the
					// purchase variant. The OK-only variants fall through to RecoverAPCancel.
					if (sel && cancelBtn.Length > 0) {
						// ショップ作成
						CoinShop (CoinShopMode.MODE_STAMINA);
					} else {
						SoundManager.GetSePlayer ().PlaySE ("SE_CANCEL");
						RecoverAPCancel ();
					}
				}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, cancelBtn != string.Empty);
				_commonDialog.SetOKButtonTxt (okBtn);
				_commonDialog.SetCancelButtonTxt (cancelBtn);
			}
			return false;
		}
		return true;
	}

	// 魂力のチェック
	private void	CheckSoul()
	{
		string msg = string.Empty;				// 警告メッセージ
		string okBtn = string.Empty;			// OKボタン名
		string cancelBtn = string.Empty;		// キャンセルボタン名

		// 回復手段を持っていれば選択画面を出す
		int guts = DataManager.user.player.item[(int)Item.SOUL];
		// Any soul item, scroll or stone opens the raid item picker. With none, the purchase
		// prompt works as in CheckAP, and its OK opens the shop in soul mode.
		int scrollNum = DataManager.user.player.item[(int)Item.SCROLL];
		int soulNum = DataManager.user.player.soulStone;
		_shopPurchased = false;
		if (guts > 0 || scrollNum > 0 || soulNum > 0 ) {
			// 回復アイテム選択画面を表示
			CreateRecoverSelect(PanelRecoverSelect.ItemUseType.Raid);
			_panelRecoverSelect.Initialize(this.gameObject, PanelRecoverSelect.ItemUseType.Raid);
			_panelRecoverSelect.BringIn();
		}
		else {
			msg = NGUIFontColorTag.red + "魂力不足！[-]\n\n";
			if( DataManager.gameinfo.settings.purchase ) {
				msg += "需要恢复魂力\n而购买精灵石吗？";
				okBtn = "买入";
				cancelBtn = "放弃";
			}
			else {
				okBtn = Localization.instance.Get("ID_UI_OK");
			}
		}

		if (msg.Length > 0) {
			CreateCommonDialog ();
			_commonDialog.SetCommonDialog (delegate (bool sel) {
				DebugUtils.Assert (this != null, Localization.instance.Get ("ID_DEBUG_LABMDA"));
				if (this == null) {
					return;
				}
				
				if (sel && cancelBtn.Length > 0) {
					// ショップ作成
					CoinShop (CoinShopMode.MODE_SOUL);
				} else {
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					RecoverSoulCancel ();
				}
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, cancelBtn != string.Empty);
			_commonDialog.SetOKButtonTxt (okBtn);
			_commonDialog.SetCancelButtonTxt (cancelBtn);
		}
	}

	// ブレイブのチェック
	private void CheckBrave()
	{
		string msg = string.Empty;				// 警告メッセージ
		string okBtn = string.Empty;			// OKボタン名
		string cancelBtn = string.Empty;		// キャンセルボタン名

		// 必要数の回復手段を持っていれば選択画面を出す
		int hitNum = DataManager.user.player.item[(int)Item.SOUL2];
		int hitNum2 = DataManager.user.player.item [(int)Item.SCROLL2];
		int soulNum = DataManager.user.player.soulStone;
		_shopPurchased = false;

		// The items needed are the brave shortfall divided by 3, rounded up: needing 10 with 3
		// held gives 7, and 7 / 3 is 2 remainder 1, so 3 items. Enough SOUL2 items or stones, or
		// any SCROLL2, opens the dawn item picker.
		int execNum = DataManager.conquest.useBraveNum - DataManager.conquest.braveNow;
		int useNum = execNum / 3;
		if (( execNum % 3) > 0 ) {
			useNum++;
		}
		if ( hitNum >= useNum || hitNum2 > 0 || soulNum >= useNum ) {
			// 回復アイテム選択画面を表示
			SelectDawnItem();
		}
		else {
			msg = NGUIFontColorTag.red + "勇气点不足！[-]\n\n";
			if( DataManager.gameinfo.settings.purchase ) {
				msg += "需要恢复勇气点\n而购买精灵石吗？";
				okBtn = "买入";
				cancelBtn = "放弃";
			}
			else {
				okBtn = "OK";
			}
		}

		if (msg.Length > 0) {
			CreateCommonDialog ();
			_commonDialog.SetCommonDialog (delegate (bool sel) {
				DebugUtils.Assert (this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				
				if (sel && cancelBtn.Length > 0) {
					// ショップ作成
					CoinShop (CoinShopMode.MODE_BRAVE);
				} else {
					SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					RecoverBraveCancel ();
				}
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, cancelBtn != string.Empty);
			_commonDialog.SetOKButtonTxt (okBtn);
			_commonDialog.SetCancelButtonTxt (cancelBtn);
		}
	}

	/// <summary>
	/// カード所持数が上限に達した
	/// </summary>
	void SetCardNumOverWarning()
	{
		// カード所持数、またはストレージ数がオーバーしているか判定してメッセージ表示
		CreateCommonDialog();

		// If the slot count has reached the configured limit, only organizing is offered.
		// Otherwise the player may extend slots through ExpandCardMaxNum or organize in Compose.
		int cardHasMax = DataManager.user.player.cardMax;
		int cardStorageMax = DataManager.config.card_limit;
		string msg = string.Empty;
        // 保管数の上限まで拡張済み
		if( cardHasMax >= cardStorageMax ) {
			msg = Localization.instance.Get("ID_MSG_EXCEED_ARCANA_LIMIT");
			_commonDialog.SetCommonDialog(delegate(bool ret) {
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if( this == null ) {
					return;
				}
				
				DismissCommonDialog("SE_FIX");
				SequenceManager.ChangeSequence("Compose");
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
			_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_COMPOSE"));
		}
		else {
			msg = Localization.instance.Get("ID_MSG_REDUCE_ARCANA_SLOT");
			_commonDialog.SetCommonDialog(delegate(bool sel) {
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if( this == null ) {
					return;
				}
				
				DismissCommonDialog("SE_FIX");
				if( sel ) {
					// カード所持枠を広げる
					ExpandCardMaxNum();
				}
				else {
					// カード整理画面へ
					SequenceManager.ChangeSequence("Compose");
				}
			}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, true);
			_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_EXTEND"));
			_commonDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_COMPOSE"));
		}
	}

	/// <summary>
	/// コインショップ表示
	/// </summary>
	private void	CoinShop(CoinShopMode mode)
	{
		DismissCommonDialog();

		// The shop panel is reused. Its close callback is named by string, so OnCoinShopClose and
		// ExpandCardMaxNum must keep these names.
		if (_panelCoinShop == null) {
			GameObject item = NGUITools.AddChild (_nullCommonDialog, UnityEngine.Resources.Load ("2D/Prefab/Shop/Null_CoinShop") as GameObject);
			_panelCoinShop = item.GetComponent<PanelCoinShop> ();
		}

		if (mode == CoinShopMode.MODE_CARD_EXPAND) {
			_panelCoinShop.setCloseCallback(this.gameObject, "ExpandCardMaxNum");
		}
		else {
			_panelCoinShop.setCloseCallback (this.gameObject, "OnCoinShopClose");
		}
		_panelCoinShop.BringIn ();

		// _modeCoinShop is set after BringIn, and OnCoinShopClose reads it when the shop closes.
		_modeCoinShop = mode;
	}

	/// <summary>
	/// ショップを抜けたとき
	/// </summary>
	void OnCoinShopClose()
	{
		//ソウルストーンを持っていれば、回復をリトライ
		int num = DataManager.user.player.soulStone;
		// If the player holds any stones after the shop closes, the check for the current mode
		// runs again; with none, the matching cancel runs. The last branch handles MODE_SOUL.
		if( _modeCoinShop == CoinShopMode.MODE_STAMINA ) {
			if( num > 0 ) {
				// _selectedQuest must still hold the quest chosen at the AP check.
				float bonusRate = DataManager.various.GetAPBonus(_selectedQuest.quest_id);
				int needAP = (int)((float)_selectedQuest.stamina * bonusRate);
				CheckAP(needAP);
			}
			else {
				RecoverAPCancel();
			}
		}
		else if( _modeCoinShop == CoinShopMode.MODE_BRAVE ) {
			if( num > 0 ) {
				CheckBrave();
			}
			else {
				RecoverBraveCancel();
			}
		}
		else {
			if( num > 0 ) {
				CheckSoul();
			}
			else {
				RecoverSoulCancel();
			}
		}
	}

    /// <summary>
    /// カード所持枠拡張
    /// </summary>
    private void ExpandCardMaxNum()
    {
        CreateCommonDialog();
        
		int num = DataManager.user.player.soulStone;
        // Without stones, the extension is replaced by a purchase prompt, or by a shortage notice
        // when purchases are off. The shop opened from here calls this method again when it
        // closes.
        if(num <= 0) {
			if( DataManager.gameinfo.settings.purchase ) {
				_commonDialog.SetCommonDialog(delegate(bool ret) {
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if( this == null ) {
						return;
					}
				
					DismissCommonDialog();
					if( ret ) {
					    SoundManager.GetSePlayer().PlaySE("SE_FIX");
						// ストーンを買うためにショップを開く
						CoinShop(CoinShopMode.MODE_CARD_EXPAND);
					}
					else {
						SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
					}
				}, PanelCommonDialog.TitleType.None, string.Empty, Localization.instance.Get("ID_MSG_LACK_OF_SOULSTONE"), true, true);
				_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_YES"));
				_commonDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_NO"));
			}
			else {
				ErrorStoneShortage();
			}
        }
        else {
			int nowCnt = DataManager.user.player.cardMax;
			// The message shows the current count, that count plus 5 (for example 100 to 105) and
			// the stones held. The server performs the extension, and the success notice shows the
			// resulting cardMax.
			int nextCnt = nowCnt+5;
			string msg = StrFormat.Replace(Localization.instance.Get("ID_MSG_EXTEND_SLOT"),
                new string[] { nowCnt.ToString(), nextCnt.ToString(), num.ToString() });
            
	        _commonDialog.SetCommonDialog(delegate(bool sel) {
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				if( this == null ) {
					return;
				}
				
	            DismissCommonDialog();
	            if (sel) {
	                SoundManager.GetSePlayer().PlaySE("SE_FIX");

	                // 拡張
	                SequenceManager.ShowProgressIcon(true);
					DataManager.accessor.extendCardBox(delegate(DP_RESULT res) {
	                    SequenceManager.ShowProgressIcon(false);
						DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
						if( this == null ) {
							return;
						}
					
	                    if (res == DP_RESULT.SUCCESS) {
	                        // 拡張完了表示
	                        CreateCommonDialog();
							_commonDialog.SetCommonDialog(delegate(bool r) {
								DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
								if( this == null ) {
									return;
								}
								
	                            DismissCommonDialog();
	                        }, PanelCommonDialog.TitleType.None, string.Empty, StrFormat.Replace(Localization.instance.Get("ID_MSG_CARD_EXTEND"), new string[] { DataManager.user.player.cardMax.ToString() }), true, false);
	                        _commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
	                    }
	                    else if (res == DP_RESULT.ERR_USER_OVER_CARD_MAX_LIMIT) {
	                        msg = Localization.instance.Get("ID_MSG_EXCEED_ARCANA_LIMIT");
	                        CreateCommonDialog();
	                        _commonDialog.SetCommonDialog(delegate(bool r) {
								DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
								if( this == null ) {
									return;
								}
								
	                            DismissCommonDialog();
	                            SequenceManager.ChangeSequence("Compose");
	                        }, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
	                        _commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_COMPOSE"));
	                    }
						else {
							ErrorStoneShortage();
						}
	                });
	            }
	            else {
	                SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
	            }
	        }, PanelCommonDialog.TitleType.None, string.Empty, msg, true, true);
	        _commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_EXTEND"));
	        _commonDialog.SetCancelButtonTxt(Localization.instance.Get("ID_UI_QUIT"));
        }
    }

		
	/// <summary>
	/// スタ実、カットスタ実を使った
	/// </summary>
	void UseItem(RecoverItem item)
	{
		// Reset so that a failed use leaves the selection to be cleared by the cancel paths.
		_shopPurchased = false;

		// ＡＰ更新待ち
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.useItem(delegate(DP_RESULT res) {
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}

			DismissCommonDialog();

			// 使用成功
			if( res == DP_RESULT.SUCCESS ) {
                // On success, UseAP re-executes the selected quest, and _shopPurchased is then set
                // so any later cancel keeps the selection.
                UseAP();
				_shopPurchased = true;
			}
			// ＡＰが満タンなら警告してそのまま実行
			else if( res == DP_RESULT.ERR_USER_FULL_STAMINA ) {
				// Full AP does not stop the flow: after the notice, the quest runs anyway.
				string itemName = item.GetItemName();
				if( itemName.Length == 0 ) {
					itemName = "道具";
				}
				SequenceManager.SetErrorWindow(delegate(bool isOK) {
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if( this == null ) {
						return;
					}
					
					UseAP();
				}, "由于ＡＰ已经全部恢复，\n" + itemName + "无法使用。", Localization.instance.Get("ID_UI_OK"), null);
			}
			// 使用失敗
			else {
				// Any other failure reopens the AP check for the selected quest once the error is
				// closed.
				string msg = "发生错误。\n请重新选择\n(Err:"+(int)res+")";
				if (res == DP_RESULT.ERR_ITEM_FEVER_FINISHED) {
					msg = "FEVER TIME已经结束，\n超耐力果实无法使用。";
				}
				else if (res == DP_RESULT.ERR_ITEM_LACK) {
					string itemName = item.GetItemName ();
					if (itemName.Length == 0) {
						itemName = "道具";
					}
					msg = itemName + "无法使用。\n请重新选择";
				}
				SequenceManager.SetErrorWindow(delegate(bool isOK) {
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if( this == null ) {
						return;
					}
					
					// ＡＰ選択開始
					float bonusRate = DataManager.various.GetAPBonus(_selectedQuest.quest_id);
					int needAP = (int)((float)_selectedQuest.stamina * bonusRate);
					CheckAP(needAP);
				}, msg, Localization.instance.Get("ID_UI_OK"), null);
			}
		}, item.GetItemId(), item.FeverParam());
	}

	/// <summary>
	/// スタミナ回復処理
	/// </summary>
	private void	RecoverAP(RecoverApItem recoverItem)
	{
		// The stone is the default, and useId 1 with count 1 is sent unless the choice is
		// Use_Stamina_03, which sends STAMINA3 with the count chosen on the picker. Use_Stamina_01
		// changes only the item type and the name.
		_shopPurchased = false;
		string itemName = "精灵石";
		ITEMUSE_TYPE itemType = ITEMUSE_TYPE.USE_STONE;
		int useId = 1;
		int num = 1;

		if( recoverItem == RecoverApItem.Use_Stamina_01 ) {
			itemName = "耐力果实";
			itemType = ITEMUSE_TYPE.USE_ITEM;
		}
		else if( recoverItem == RecoverApItem.Use_Stamina_03 ) {
			itemName = "カットスタ実";
			itemType = ITEMUSE_TYPE.USE_ITEM;
			useId = (int)Item.STAMINA3;
			num = _panelRecoverSelect.GetItemUseNum();
		}
		
		// ＡＰ更新待ち
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.recoverAP(delegate(DP_RESULT res) {
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			DismissCommonDialog();
			
			// ＡＰ回復成功
			if( res == DP_RESULT.SUCCESS ) {
                UseAP();
				_shopPurchased = true;
			}
			// ＡＰが満タンなら警告してそのまま実行
			else if( res == DP_RESULT.ERR_USER_FULL_STAMINA ) {
				SequenceManager.SetErrorWindow(delegate(bool isOK) {
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if( this == null ) {
						return;
					}
					
					UseAP();
				}, "由于ＡＰ已经全部恢复，\n" + itemName + "无法使用。", Localization.instance.Get("ID_UI_OK"), null);
			}
			// 使う数が変わっていたら使えない
			else if( res == DP_RESULT.ERR_TOO_MANY_RECOVER_ITEM ) {
				// The server rejects a count that no longer matches the required one, so the
				// player must choose again.
				SequenceManager.SetErrorWindow(delegate(bool isOK) {
					DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
					if( this == null ) {
						return;
					}
					
					RecoverAPCancel();
				}, "ＡＰ恢复，需要消耗的数量改变，\n请重新选择一次。", "OK", null);
			}
			// 回復失敗
			else {
				SequenceManager.SetErrorWindow(delegate(bool isOK) {
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if( this == null ) {
						return;
					}
					
					RecoverAPCancel();
				}, itemName + "无法使用，\nＡＰ没有恢复。\n请重新选择", Localization.instance.Get("ID_UI_OK"), null);
			}
		}, itemType, useId, num);
	}

	/// <summary>
	/// 魂力回復処理
	/// </summary>
	private void	RecoverSoul(RecoverSoulItem item)
	{
		// Starts from the item type with id 0, and only the stone changes the type. The name is
		// used in the error texts.
		_shopPurchased = false;
		ITEMUSE_TYPE itemType = ITEMUSE_TYPE.USE_ITEM;
		int useId = 0;
		string itemName = string.Empty;
		if( item == RecoverSoulItem.Use_Stone ) {
			itemType = ITEMUSE_TYPE.USE_STONE;
			itemName = "精灵石";
		}
		else if( item == RecoverSoulItem.Use_Guts_01 ) {
			useId = (int)Item.SOUL;
			itemName = "气合果实";
		}
		else {
			useId = (int)Item.SCROLL;
			itemName = "超气合果实";
		}
		
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.recoverBP((DP_RESULT res) => {
			SequenceManager.ShowProgressIcon(false);
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}

            if (res == DP_RESULT.SUCCESS)
            {
				UseSoul();
				_shopPurchased = true;
            }
			// 魂力が満タンなら警告してそのまま実行
			else if( res == DP_RESULT.ERR_USER_FULL_POWER ) {
				// Full soul still proceeds to the raid after the notice.
				SequenceManager.SetErrorWindow(delegate(bool isOK) {
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if( this == null ) {
						return;
					}
					
					UseSoul();
				}, "由于魂力已经全部恢复，\n" + itemName + "无法使用。", Localization.instance.Get("ID_UI_OK"), null);
			}
			// 回復失敗
			else {
				SequenceManager.SetErrorWindow(delegate(bool isOK) {
					DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
					if( this == null ) {
						return;
					}
					
					RecoverSoulCancel();
				}, itemName + "无法使用，\n魂力没有恢复。\n请重新选择", Localization.instance.Get("ID_UI_OK"), null);
			}
		}, itemType, useId);
	}

	/// <summary>
	/// ブレイブ回復処理
	/// </summary>
	private void	RecoverBrave(DawnItem item)
	{
		// Maps the dawn choice to a request. The stone and SOUL2 use the count chosen on the
		// picker; Use_Pipe_02 uses SCROLL2 and goes through entryBraveryTime.
		_shopPurchased = false;
		int num = 1;
		ITEMUSE_TYPE itemType = ITEMUSE_TYPE.USE_ITEM;
		int useId = 0;
		string itemName = string.Empty;
		if( item == DawnItem.Use_Stone ) {
			itemType = ITEMUSE_TYPE.USE_STONE;
			itemName = "精霊石";
			num = _panelRecoverSelect.GetItemUseNum();
		}
		else if( item == DawnItem.Use_Pipe_01 ) {
			useId = (int)Item.SOUL2;
			itemName = "目覚めの笛";
			num = _panelRecoverSelect.GetItemUseNum();
		}
		else {
			useId = (int)Item.SCROLL2;
			itemName = "目覚めの黄金笛";
		}
		
		SequenceManager.ShowProgressIcon(true);
		// SCROLL2 starts bravely time instead of recovering points. Every other choice calls
		// recoverCP.
		if (useId == (int)Item.SCROLL2 ) {
			DataManager.accessor.entryBraveryTime ((DP_RESULT res) => {
				SequenceManager.ShowProgressIcon (false);
				DebugUtils.Assert (this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				
				if (res == DP_RESULT.SUCCESS) {

					SoundManager.GetSePlayer ().PlaySE ("SE_EVENT_OPEN");
					// The remaining time is shown as minutes and zero-padded seconds. For t = 125,
					// minute is 2 and second is 5, giving {0,2} as " 2" and {1:D2} as "05".
					int t = DataManager.conquest.braveryTime;
					int minute = t / 60;
					int second = t % 60;
					string time = string.Format ("{0,2}：{1:D2}", minute, second);
					string msg = "ＢＲＡVＥＬY\u3000TＩＭＥ启动！\n";
					msg += "趁现在不断开始讨伐战吧！\n\n";
					msg += "剩余ＢＲＡVＥＬY\u3000TＩＭＥ\u3000" + time;
					CreateCommonDialog ();
					_commonDialog.SetCommonDialog ((bool ok) => {
						DebugUtils.Assert (this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}
						
						if (ok) {
							_commonDialog.Dismiss (true);
							_commonDialog = null;
							SoundManager.GetSePlayer ().PlaySE ("SE_TOUCH");
							SelectConquestStage ();
							_shopPurchased = true;
						}
					}, PanelCommonDialog.TitleType.CommonBase, "ＢＲＡVＥＬY\u3000TＩＭＥ开始！", msg, true, false);
					_commonDialog.SetOKButtonTxt ("OK");

				} 
				else if (res == DP_RESULT.ERR_SUBJUGATION_BORDER_QUEST_NOT_FINISHED) {
					// On this and the next code, the conquest state is reset before the notice.
					// Any other failure shows no dialog; the progress icon was already hidden.
					RecoverBraveCancel();
					CreateCommonDialog();
					_commonDialog.SetCommonDialog((bool ok) => {
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}
						
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						_commonDialog.Dismiss(true);
						_commonDialog = null;
					}, PanelCommonDialog.TitleType.None, string.Empty, "没有满足参加讨伐战活动的参加条件。\n请完成指定的任务\n达成讨伐战的参加条件。", true, false);
					_commonDialog.SetOKButtonTxt("OK");
				}
				else if (res == DP_RESULT.ERR_SUBJUGATION_CP_OVER_FLOW) {
					// The server rejects a consumption count that no longer matches.
					RecoverBraveCancel();
					CreateCommonDialog();
					_commonDialog.SetCommonDialog((bool ok) => {
						DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}
						
						SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
						_commonDialog.Dismiss(true);
						_commonDialog = null;
					}, PanelCommonDialog.TitleType.None, string.Empty, "由于勇气点恢复，所需的消耗数改变\n请重新选择一次。", true, false);
					_commonDialog.SetOKButtonTxt("OK");
				}
			});
		}
		else {
			DataManager.accessor.recoverCP ((DP_RESULT res) => {
				SequenceManager.ShowProgressIcon (false);
				DebugUtils.Assert (this != null, "Lambda中にオブジェクトが無効になった模様");
				if (this == null) {
					return;
				}
				
				if (res == DP_RESULT.SUCCESS) {
					SelectConquestStage ();
					_shopPurchased = true;
				}
				// ブレイブが満タンなら警告して終了
				else if (res == DP_RESULT.ERR_SUBJUGATION_FULL_CP) {
					SequenceManager.SetErrorWindow (delegate (bool isOK) {
						DebugUtils.Assert (this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}
						
						RecoverBraveCancel ();
					}, "勇气点已经完全恢复，无法使用\n" + itemName + "。", "OK", null);
				}
				// 回復失敗
				else {
					SequenceManager.SetErrorWindow (delegate (bool isOK) {
						DebugUtils.Assert (this != null, "Lambda中にオブジェクトが無効になった模様");
						if (this == null) {
							return;
						}
						
						RecoverBraveCancel ();
					}, itemName + "使用失败，\n没有恢复勇气点。\n请重新选择一次", "OK", null);
				}
			}, itemType, useId, num);
		}
	}

	/// <summary>
	/// ストーン不足時の警告
	/// </summary>
	private void ErrorStoneShortage()
	{
		CreateCommonDialog();
		string msg = Localization.instance.Get("ID_MSG_NEED_SOULSTONE");
		if( DataManager.gameinfo.settings.purchase ) {
			msg += Localization.instance.Get("ID_MSG_YOU_CAN_BUY_AT_THE_SHOP");
		}
		_commonDialog.SetCommonDialog(delegate(bool res) {
			DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
			if( this == null ) {
				return;
			}
			
			DismissCommonDialog("SE_TOUCH");
		}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, false);
		_commonDialog.SetOKButtonTxt(Localization.instance.Get("ID_UI_OK"));
	}

	/// <summary>
	/// 回復アイテム選択画面生成
	/// </summary>
	private void	CreateRecoverSelect(PanelRecoverSelect.ItemUseType type)
	{
		// The picker is kept only while the requested type matches _ListType. A different type
		// destroys and recreates it, so the AP, raid and conquest pickers never share an instance.
		if( _panelRecoverSelect != null && _ListType != type ) {
			_panelRecoverSelect.gameObject.SetActive(false);
			NGUITools.Destroy(_panelRecoverSelect.gameObject);
			_panelRecoverSelect = null;
		}
		if( _panelRecoverSelect == null ) {
			_ListType = type; //ダイアログ形式変わるよ

			// アイテム選択画面生成
			GameObject item = NGUITools.AddChild(_nullCommonDialog, UnityEngine.Resources.Load("2D/Prefab/Map/Panel_RecoverSelect") as GameObject);
			_panelRecoverSelect = item.GetComponent<PanelRecoverSelect>();
		}
	}

	/// <summary>
	/// ブレイブ回復アイテム選択
	/// </summary>
	private void	SelectDawnItem()
	{
		// アイテム選択画面生成
		CreateRecoverSelect(PanelRecoverSelect.ItemUseType.Conquest);
		// The picker receives the total brave needed, useBraveNum, rather than the shortfall.
		_panelRecoverSelect.Initialize(this.gameObject, PanelRecoverSelect.ItemUseType.Conquest, DataManager.conquest.useBraveNum);
		_panelRecoverSelect.BringIn();
	}


	/// <summary>
	/// 討伐戦夜明け処理
	/// </summary>
	private void	ConquestDawn(DawnItem item)
	{
		// Use_Stone sends stones and Use_Pipe_01 sends SOUL2 items. Any other value keeps the
		// initial stone type with id 0.
		ITEMUSE_TYPE itemType = ITEMUSE_TYPE.USE_STONE;
		int useId = 0;
		if (item == DawnItem.Use_Stone) {
			itemType = ITEMUSE_TYPE.USE_STONE;
		}
		else if (item == DawnItem.Use_Pipe_01){
			itemType = ITEMUSE_TYPE.USE_ITEM;
			useId = (int)Item.SOUL2;
		}
		
		SequenceManager.ShowProgressIcon(true);
        DataManager.accessor.conquestDawn((DP_RESULT res) => {
            SequenceManager.ShowProgressIcon(false);
			// The quest list is brought back whatever the result.
			_panelTown.BringInList();

            if (res == DP_RESULT.SUCCESS) {
            }
            else {
				// An unmatched error code leaves msg empty for the error window.
				string msg = string.Empty;
				if (itemType == ITEMUSE_TYPE.USE_STONE && res == DP_RESULT.ERR_PURCHASE_LACK) {
					msg = "精灵石不足。\n请重新选择一次。";
                }
				else if (itemType == ITEMUSE_TYPE.USE_ITEM && res == DP_RESULT.ERR_ITEM_LACK) {
					msg = "觉醒的黄金笛不足。\n请重新选择一次。";
                }
                else if (res == DP_RESULT.ERR_SUBJUGATION_ALREADY_DAYTIME)
                {
                    msg = "已经是早上\n无法使用道具。";
                }
				else if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED || res == DP_RESULT.ERR_SUBJUGATION_NON_EXIST_STATUS) {
					msg = "现在的讨伐战活动已经结束。\n返回到主菜单。";
                }
                SequenceManager.SetErrorWindow((bool callback) => {
                    DebugUtils.Assert(this != null, "Lambda中にオブジェクトが無効になった模様");
                    if (this == null) {
                        return;
                    }
						
					// Only EVENT_FINISHED reloads the map at world level. NON_EXIST_STATUS shares
					// its text, but it only cancels.
					if (res == DP_RESULT.ERR_SUBJUGATION_EVENT_FINISHED) {
                        _currentAreaID = -1;
                        _currentTownID = -1;
                        _currentMapType = MapType.World;
                        SequenceManager.ChangeSequence("Map");
                    } else {
                        RecoverDawnCancel();
                    }
                }, msg, "OK", null);
            }

        }, itemType, useId);
	}
	
	/// <summary>画面内タッチイベント</summary>
	private void SeqMap_OnFingerDown (int fingerIndex, Vector2 fingerPos) {
		// メニュー外をタップしたらメニューを閉じる
		if( _mainMenu.IsMenuIn() && !_touchBlock.enabled ) {
			// A tap outside any collider tagged MapButton closes the open main menu. This does not
			// happen while input is blocked or during the tutorial.
			if( !SequenceManager.IsTutorial() ) {
				// メニューボタンをタップしたか
				Ray ray = _camera.ScreenPointToRay(fingerPos);
				RaycastHit hit;
				if (Physics.Raycast(ray, out hit) && hit.collider.tag == "MapButton" ) {
					// 入力済み
				}
				else {
					_mainMenu.StandBy();
				}
			}
		}
	}

	/// <summary>
	/// 次の遊びのために、静的な状態を消す処理
	/// </summary>
	public static void ClearMapStaticValues()
	{
		// Resets the statics that carry the position and pending guides between loads of the Map
		// sequence. _currentWorldID is not reset here; Start reads it again from PlayerPrefs.
		_currentMapType = MapType.World;
		_currentAreaID = -1;
		_currentTownID = -1;
		_isArea = false;
		_selectedQuestId = -1;
		_selectedConquestId = 0;
		_execMode = TownExecMode.Quest;
		_showNextMainInfo = false;
		_showNextChainInfo = false;
		_showNextCoverInfo = false;
		_showNextRouteInfoForSelfTown = false;
		_showNextSideInfo = false;
		_checkReloginAfter = false;
		PanelQuickInfo.onShow = false;
		PanelAreaMap._setRouteOpenEffect = false;

        // 静的メンバ変数の初期化
        PanelTown.ClearStaticValues();
    }
}
