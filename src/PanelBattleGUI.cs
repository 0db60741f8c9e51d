/*
 * Runs the battle screen's 2D overlay. It covers the wave banner, the boss warning, treasure
 * icons, the result panels, and the pause and give-up dialogs with a battle-speed slider. It also
 * holds the auto and fast-forward toggles, a character-select panel opened by a flick command, and
 * a timed Pilica help panel during boss fights. Start caches the battle, enemy, interface and
 * sound managers, and most handlers rely on those references. Update turns back-key or Space
 * presses into OnPauseButton, advances the Pilica state machine, then steps two wall-clock slide
 * animations. PauseGame saves and restores input flags, _mode keeps a second overlay from opening,
 * and DisableGUI shuts the controls once a result or give-up is reached.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PanelBattleGUI : MonoBehaviour
{
	/// <summary>
	/// Standby lets OnPauseButton and StartCharaSelectPanel open an overlay. PauseMenu is set while
	/// the pause dialog or the character-select panel is up.
	/// </summary>
	private enum eMode
	{
		Standby,
		PauseMenu,
		SideMenu,
	}
	
	/// <summary>
	/// Seconds between Pilica appearances. The shorter one is used when
	/// DataManager.raid.useSuperSoul is set or usingSoul equals 3. The write-only pilicaWaitTime
	/// and superPilicaWaitTime properties can override both.
	/// </summary>
	public const float				DEFAULT_pilicaWaitTime			= 22.0f;
	public const float				DEFAULT_superPilicaWaitTime 	= 13.0f;

	public	Camera					_guiCam;
	public	GameObject				_battleGuiRoot;
	
	public	GameObject				_nullTreasure;
	public	Transform[]				_treasurePos;
	public	UILabel					_txtWaveInfo;
	public	GameObject				_nullBossWarning;
	
	public	Collider				_pauseButton;
	public	Collider				_autoButton;
	public	Collider				_fastButton;
	public	UIButton				_rangeButton;
	public	UIButton				_skillButton;
	public	UISprite				_fastSpriteBase;
	public	UISprite				_fastSpriteLabel;
	
	public	UISprite				_autoSpriteBase;
	public	UISprite				_autoSpriteLabel;
	
	public	GameObject				_parentResult;
	public	GameObject				_panelResultWin;
	public	GameObject				_panelResultLose;
	public	GameObject				_panelResultCasino;

	public	GameObject				_nullAnchor;	
	public	GameObject				_ModelTextureNode;
	public	GameObject				_BattlePanel;
		
	/// <summary>
	/// Input state captured by PauseGame(true), so resuming restores touch and SP-button input as
	/// they were instead of forcing them on.
	/// </summary>
	private bool					_preTouchFlag;
	private bool					_preSPButtonFlag;
	/// <summary>
	/// Only the most recently spawned treasure icon is kept, and IsEndTreasureEffect checks just
	/// this one.
	/// </summary>
	private TreasureIcon			_lastTreasureIcon;
	
	private bool					_bFastPlayButton = false;
	
	private eMode					_mode;
	/// <summary>
	/// Starts at 0, so SetWaveNum with 0 never shows the banner and the first positive wave always
	/// counts as a change.
	/// </summary>
	private int						_nNowWave;
		
	/// <summary>
	/// The pause dialog is built once and reused, and while it is non-null Update sends no further
	/// pause requests. The give-up dialog is held separately so the pause dialog can be shown again
	/// after it.
	/// </summary>
	private PanelCommonDialog		_pauseDialog;
	private PanelCommonDialog		_giveUpDialog;
	
	private Transform				_speedSlider		= null;
	private BattleSettingDialog		_BattleSettingDialog = null;
	
	private UILabel					_speedStrVal		= null;
	/// <summary>
	/// One pooled sound reused for every slider tick. It is created with auto-destroy off, which is
	/// why OnDestroy stops and releases it.
	/// </summary>
	private SePlayer.SEPoolCtrl 	_speedSE			= null;
	
	private PanelPilicaHelp			_pilicaHelp;
	private PilicaHelpState			_pilicaState;
	/// <summary>
	/// The message counter runs down separately and shows the message once when it crosses zero.
	/// Only SetPilicaHelp rearms it, so later Wait cycles after a help do not repeat the message.
	/// </summary>
	private float					_pilicaCounter;
	private float					_pilicaMsgCounter;
	private float					_pilicaWaitTime 		= DEFAULT_pilicaWaitTime;
	private float					_superPilicaWaitTime	= DEFAULT_superPilicaWaitTime;

	/// <summary>
	/// State machine stepped in Update. Max is idle, Wait counts _pilicaCounter down to the next
	/// appearance, and Helping waits for the panel to report that the help has ended.
	/// </summary>
	private enum PilicaHelpState
	{
		Wait = 0,
		Helping = 1,
		Max = 2,
	}

	/** キャラ選択画面を表示中? */
	private GameObject			_pauseSelectPlayerCharaPanel = null;
	/// <summary>
	/// Set true while selectPlayerChara closes the panel, so PauseGame(false) passes false as its
	/// last input flag. It is cleared again only when a panel was actually destroyed.
	/// </summary>
	private bool				_bSelectPlayerChara = false;
	
	/** ビジュアル的な遷移が発生しているか? */
	private bool				_bPauseSelect_AnimStart = false;

	/** 遷移開始時間 */
	private DateTime			_PauseSelect_AnimStartTime;
	/// <summary>
	/// Slide durations in milliseconds for the character-select panel and the treasure container.
	/// Both are compared against elapsed DateTime.UtcNow time, not Time.deltaTime.
	/// </summary>
	private long				_PauseSelect_AnimAllTime = 200;

	/** aminスタート位置 */
	private Vector3				_pauseSelect_StartPos;
	
	/** aminエンド位置 */
	private Vector3				_pauseSelect_EndPos;
	
	/** キャラ選択の背景 */
	private Vector3				_pauseSelectBG_GlobalPos;
	
	/** キャラ選択の背景 */
	private Transform			_pauseSelectBG_trans = null;

	/** 宝箱制御が遷移中？ */
	private bool				_bTresureInfoAnimFlag = false;
	
	/** 宝箱制御の開始時間 */
	private DateTime			_TresureInfo_AnimStartTime;
	
	/** 宝箱制御の時間 */
	private long				_TresureInfo_AnimAllTime = 200;
	
	/** 宝箱制御の開始Pos */
	private Vector3				_TresureInfo_StartPos = Vector3.zero;
	
	/** 宝箱制御の終了Pos */
	private Vector3				_TresureInfo_EndPos = Vector3.zero;
	
	
	//-------------
	private	daBattleRule			_battleRule;
	
	private	BattleManager			_battleManager;
	private	EnemyManager			_enemyManager;
	private	InterfaceManager		_interfaceManager;
	private	SePlayer				_sePlayer;	
	
	internal bool						FastPlayButton{ get{return _bFastPlayButton;}}

	/// <summary>
	/// The new interval takes effect the next time SetPilicaHelp or a finished help reloads
	/// _pilicaCounter.
	/// </summary>
	public float						pilicaWaitTime{ set{_pilicaWaitTime = value;}}
	public float						superPilicaWaitTime{ set{_superPilicaWaitTime = value;}}

	/// <summary>
	/// Clears the wave banner, leaves Pilica idle in Max and hides the boss warning before the
	/// first frame. Manager references are not touched here because Start caches them.
	/// </summary>
	public void Awake()
	{
		_txtWaveInfo.text 				= string.Empty;	
		_mode							= eMode.Standby;
		_pilicaHelp						= null;
		_pilicaCounter					= 0f;
		_pilicaMsgCounter				= 0f;
		_pilicaState					= PilicaHelpState.Max;
		
		_nullBossWarning.SetActive( false );
	}

	public void Start()
	{
		// チュートリアルなら強制変更
		if( SequenceManager.IsTutorial() && _autoButton )
		{
			_autoButton.gameObject.SetActive(false);
		}
	
		// Every later handler that uses _battleManager, _enemyManager, _interfaceManager or
		// _sePlayer depends on these assignments having run.
		_battleManager 		= BattleManager.Get();
		_enemyManager 		= EnemyManager.Get();
		_interfaceManager 	= InterfaceManager.Get();
		_sePlayer			= SoundManager.GetSePlayer();

		// auto
		SetAutoBattle();
	}
	
	/// <summary>
	/// Applies the stored auto-battle setting to the shared Constants.WARRIOR_RADIUS (10.8 when on,
	/// 1.8 when off) and to the toggle sprites. The sprite fields are null-checked because the auto
	/// sprites may be unassigned. OnAutoPlayButton repeats this same mapping when it flips the
	/// setting.
	/// </summary>
	public void	SetAutoBattle()
	{
		if( DataManager.battle.autoBattle )
		{
			Constants.WARRIOR_RADIUS = 10.8f;
			if( _autoSpriteBase )
			{
				_autoSpriteBase.spriteName = "main_gui_button_menu_a";
			}	
			if( _autoSpriteLabel )
			{
				_autoSpriteLabel.spriteName = "btl_gui_logo_Auto_B_02";
			}
		}
		else
		{
			Constants.WARRIOR_RADIUS = 1.8f;
			if( _autoSpriteBase )
			{
				_autoSpriteBase.spriteName = "main_gui_button_menu";
			}
			if( _autoSpriteLabel )
			{
				_autoSpriteLabel.spriteName = "btl_gui_logo_Auto_B_01";
			}
		}
	}
	
	/// <summary>
	/// Applies DataManager.battle.fastPlay to the battle speed and the sprites, and mirrors it into
	/// _bFastPlayButton, which OnFastPlayButton reads to decide which way to toggle. It uses
	/// _battleManager, so it can only run after Start.
	/// </summary>
	public void SetFastBattle()
	{
		if( DataManager.battle.fastPlay )
		{
			_battleManager.SetBattleFastSpeed();
			_fastSpriteBase.spriteName 	= "main_gui_button_menu_a";
			_fastSpriteLabel.spriteName = "btl_gui_logo_FF_02";
		}
		else
		{
			_battleManager.SetBattleSpeed(1.0f);
			_fastSpriteBase.spriteName 	= "main_gui_button_menu";
			_fastSpriteLabel.spriteName = "btl_gui_logo_FF_01";
		}
		_bFastPlayButton = DataManager.battle.fastPlay;
	}

	public void Update()
	{
		// Back key and Space open the pause dialog only while none exists. OnPauseButton repeats
		// the sequence, pause and mode checks, so holding Space across frames does not stack
		// dialogs.
		if( SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() )
		{
			if( _pauseDialog == null)
			{
				OnPauseButton();
			}
		}
		
		if( Input.GetKey(KeyCode.Space) && _pauseDialog == null )
		{
			OnPauseButton();
		}
		
		// During battle drama everything below is skipped, which freezes the Pilica timers and
		// both slide animations until the drama ends.
		if( _enemyManager.isBattleDrama )
		{
			return;
		}
		
		switch( _pilicaState )
		{
		case PilicaHelpState.Wait:
			bool bossDead = false;
			// The boss-dead check applies only after SetPilicaHelp(true), since that is the only
			// path that stores _battleRule.
			if( _battleRule != null &&  _battleRule.p_help )
			{
				bossDead = _enemyManager.isBossWave_BossDead();
			}
			if( bossDead || !_enemyManager.IsBossMode() ||
				_battleManager.GetBattleSequence() != BattleManager.eBattleSeq.Battle )
			{
				// Leaving boss mode, killing the boss or leaving the Battle sequence hides Pilica
				// and returns to Max. Nothing restarts it until SetPilicaHelp is called again.
				_pilicaHelp.HidePilica();
				_pilicaState = PilicaHelpState.Max;
			}
			else
			{
				// With the defaults, _pilicaCounter is 22 and _pilicaMsgCounter is 20, so the
				// message appears after 20 s and the help 2 s later. A wait time of 2 s or less
				// leaves the message counter at or below zero, and the message is skipped.
				if( _pilicaMsgCounter > 0.0f )
				{
					_pilicaMsgCounter -= Time.deltaTime;
					if( _pilicaMsgCounter <= 0.0f )
					{
						_pilicaHelp.SetPilicaMsg( Localization.instance.Get( "ID_PILICA_MESSAGE" ) );	
					}
				}
				
				_pilicaCounter -= Time.deltaTime;
				if( _pilicaCounter <= 0.0f )
				{
					_pilicaHelp.SetHelpPilica();
					_pilicaState = PilicaHelpState.Helping;					
				}
			}
			break;
		// When the boss phase ends during a help, the panel is sent out rather than hidden.
		// Otherwise, once the help ends, the interval is reloaded under the same raid rule as
		// SetPilicaHelp and the cycle returns to Wait.
		case PilicaHelpState.Helping:
			if( !_enemyManager.IsBossMode() ||
				_battleManager.GetBattleSequence() != BattleManager.eBattleSeq.Battle )
			{
				_pilicaHelp.SetPilicaOut();
				_pilicaState = PilicaHelpState.Max;
			}
			else if( _pilicaHelp.IsPilicaHelpEnd() )
			{
				if(DataManager.raid.useSuperSoul || DataManager.raid.usingSoul == 3)
				{
					_pilicaCounter = _superPilicaWaitTime;
				}
				else
				{
					_pilicaCounter = _pilicaWaitTime;
				}
				_pilicaState = PilicaHelpState.Wait;
			}
			break;
		}

		// Both slide updates use wall-clock time, so they keep moving while the battle is paused.
		update_CharaSelect(); // キャラ選択の
		update_TresureInfo();// 宝箱の制御
	}

	/// <summary>
	/// Drops cached references, then stops and releases the pooled slider sound, because it was
	/// created with auto-destroy disabled.
	/// </summary>
	public void OnDestroy()
	{
		_lastTreasureIcon 		= null;
		_pauseDialog			= null;
		_giveUpDialog			= null;

		_speedSlider			= null;
		_speedStrVal			= null;
		_pilicaHelp				= null;
		
		_pauseSelectPlayerCharaPanel = null;
		_pauseSelectBG_trans	= null;
		
		//-------------
		_battleManager			= null;
		_enemyManager			= null;
		_interfaceManager		= null;
		_sePlayer				= null;

		if( _speedSE != null )
		{
			_speedSE.Stop();
			_speedSE.ReqDestroy();
		}
		_speedSE = null;
	}

	public void SetHide()
	{
		_battleGuiRoot.SetActive( false );
	}

	/// <summary>
	/// The banner changes only when the number changes. For example, SetWaveNum(3, 5) shows "WAVE
	/// 3/5" and blinks it. Repeating the same number does nothing, and a non-positive number is
	/// stored without changing the text.
	/// </summary>
	public void SetWaveNum( int num, int max )
	{
		if( _nNowWave != num )
		{
			_nNowWave = num;
			if( _nNowWave > 0 )
			{
				_txtWaveInfo.text = "WAVE " + num + "/" + max;
				StartCoroutine( AnimWaveInfo() );
			}
		}
	}

	public void SetBossWarning()
	{
		StartCoroutine( AnimateBossWarning() );
	}

	/// <summary>
	/// Loads the Pilica panel under _nullAnchor on first use, enters Wait and loads the interval
	/// (13 s under the super-soul rule, otherwise 22 s by default). With showPilicaMsg the message
	/// is scheduled 2 s before the help and the current battle rule is kept for the boss-dead
	/// check. Without it, neither happens.
	/// </summary>
	public void SetPilicaHelp( bool showPilicaMsg )
	{
		if( _pilicaHelp == null )
		{
			GameObject obj = NGUITools.AddChild( _nullAnchor, Resources.Load("2D/Prefab/Battle/Panel_PilicaHelp") as GameObject );
			_pilicaHelp = obj.GetComponent<PanelPilicaHelp>();
		}

		_pilicaState = PilicaHelpState.Wait;

		if(DataManager.raid.useSuperSoul || DataManager.raid.usingSoul == 3)
		{
			_pilicaCounter = _superPilicaWaitTime;
		}
		else
		{
			_pilicaCounter = _pilicaWaitTime;
		}
		
		if( showPilicaMsg )
		{
			_pilicaMsgCounter = _pilicaCounter - 2.0f;
			_battleRule = DataManager.battle.rule;
		}
		else
		{
			_pilicaMsgCounter = 0.0f;
			_battleRule = null;
		}
	}

	/// <summary>
	/// All three result builders follow one pattern. Each instantiates its prefab under
	/// _parentResult, passes the data to SetResult, then calls DisableGUI so the pause and fast
	/// buttons stop responding. The component is returned for the caller to drive.
	/// </summary>
	public PanelResultWin SetPanelResultWin( daBattleEarning earning, bool timeup=false )
	{
		GameObject obj = NGUITools.AddChild( _parentResult, _panelResultWin );
		PanelResultWin result = obj.GetComponent< PanelResultWin >();
		result.SetResult( earning, timeup );
		DisableGUI();
		
		return result;
	}

	public PanelResultLose SetPanelResultLose( bool overLine, int numRevival, int numStone, bool bRaidBoss, float addTime, bool CanContinue )
	{
		GameObject obj = NGUITools.AddChild( _parentResult, _panelResultLose );
		PanelResultLose result = obj.GetComponent< PanelResultLose >();
		result.SetResult( overLine, numRevival, numStone, bRaidBoss, addTime, CanContinue );
		DisableGUI();
		
		return result;
	}

	/// カジノ用の結果表示
	public PanelResultCasino SetPanelResultCasino( CasinoRewardData reward, int playTime, int bestTime )
	{
		GameObject obj = NGUITools.AddChild( _parentResult, _panelResultCasino );
		PanelResultCasino result = obj.GetComponent< PanelResultCasino >();
		result.SetResult( reward, playTime, bestTime );
		DisableGUI();
		
		return result;
	}

	/// <summary>
	/// Public entry to DisableGUI for callers outside this class.
	/// </summary>
	public void BatleDisableGUI()
	{
		DisableGUI();
	}

	/// <summary>
	/// Calls that match the current pause state are ignored, so the input flags are captured only
	/// on a real transition into pause. Pausing passes true only as the fourth EnableInput
	/// argument. Resuming restores the saved touch and SP flags, forces the second argument on, and
	/// passes the fourth as true only when no character selection is closing.
	/// </summary>
	public void PauseGame( bool pause )
	{
		if( _battleManager.IsPause() == pause )
		{
			return;
		}
		_battleManager.PauseGame( pause );
		if( pause )
		{
			_preTouchFlag = _interfaceManager.IsEnableInputTouch();
			_preSPButtonFlag = _interfaceManager.IsEnableInputSPButton();
			_interfaceManager.EnableInput( false, false, false, true );
		}
		else
		{
			_interfaceManager.EnableInput( _preTouchFlag, true, _preSPButtonFlag, !_bSelectPlayerChara ); //キャラ選択の時は操作不能にする
		}
	}
	
	/// <summary>
	/// Converts the world position to GUI space, flattens z, spawns the icon under _nullTreasure
	/// and moves it toward _treasurePos[posNo], so posNo must index that array. Raid icons also get
	/// a defeat-bonus gauge 100 units above them and a 2 s wait.
	/// </summary>
	public void ProduceTreasureBox( int posNo, Vector3 pos3d, TreasureType type, bool isRaid )
	{
		Vector3 pos = CameraManager.Get().GetPositionWorldToGui( pos3d );
		pos.z = 0.0f;
		
		GameObject obj = NGUITools.AddChild( _nullTreasure, Resources.Load("2D/Prefab/Battle/TreasureIcon") as GameObject );
		_lastTreasureIcon = obj.GetComponent< TreasureIcon >();
		_lastTreasureIcon.SetIcon( pos, type, isRaid );
		_lastTreasureIcon.MoveTo( _treasurePos[posNo].localPosition );

		if( isRaid )
		{
			GameObject gauge = NGUITools.AddChild( obj, Resources.Load("2D/Prefab/Battle/Panel_DefeatBonus") as GameObject );
			Vector3 gaugePos = gauge.transform.localPosition;
			gaugePos.y += 100.0f;		// トークンの上にあるので100.0f分増やす
			gauge.transform.localPosition = gaugePos;
			
			_lastTreasureIcon.SetWaitTime( 2.0f );
		}	
	}
	
	/// <summary>
	/// True when no icon was ever spawned or the last one has stopped moving. Earlier icons are not
	/// checked.
	/// </summary>
	public bool IsEndTreasureEffect()
	{
		if( _lastTreasureIcon != null )
		{
			if( _lastTreasureIcon.IsMove() )
			{
				return false;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Shuts the battle controls for results or give-up: buttons off, pause lifted through the
	/// battle manager, speed back to 1 and the fast sprites reset. DataManager.battle.fastPlay is
	/// left unchanged; only the button flag is cleared.
	/// </summary>
	private void DisableGUI()
	{
		_pauseButton.enabled = false;
		_fastButton.enabled = false;
		_rangeButton.isEnabled = false;
		_skillButton.isEnabled = false;
		
		_battleManager.PauseGame( false );
		_battleManager.SetBattleSpeed( 1.0f );
		
		_fastSpriteBase.spriteName 	= (_battleManager._kBattleFieldType == BattleManager.eBattleFieldType.kBattle0508C) ? "main_gui_button_menu" : "gui_button02";
		_fastSpriteBase.spriteName 	= "main_gui_button_menu";
		_fastSpriteLabel.spriteName = "btl_gui_logo_FF_01";
		_bFastPlayButton = false;
		
		
		
		if( _pilicaHelp != null )
		{//パピッターヘルプが表示されている状態で、ユーザーが倒されてリザルトの表示になっていたらパってをHideする
			_pilicaHelp.HidePilica();
			_pilicaState = PilicaHelpState.Max;			
		}
	}

	/// <summary>
	/// Blinks the banner red eight times, 0.1 s red then 0.1 s in the original colour, about 1.6 s
	/// in total. WaitForSeconds follows Time.timeScale.
	/// </summary>
	private IEnumerator AnimWaveInfo()
	{
		Color col = _txtWaveInfo.color;
		for( int i=0; i<8; ++i )
		{
			_txtWaveInfo.color = Color.red;
			yield return new WaitForSeconds( 0.1f );
			_txtWaveInfo.color = col;
			yield return new WaitForSeconds( 0.1f );
		}
		
		yield return 0;
	}

	/// <summary>
	/// Shows the warning object for 1.5 s of scaled time, then hides it.
	/// </summary>
	private IEnumerator AnimateBossWarning()
	{
		_nullBossWarning.SetActive( true );
		yield return new WaitForSeconds(1.5f);
		_nullBossWarning.SetActive( false );
		yield return null;
	}
	
	/// <summary>
	/// Opens the pause dialog only in the Battle sequence, when not already paused, while the pause
	/// button is enabled and while _mode is Standby. DisableGUI turns the pause button off.
	/// </summary>
	public void OnPauseButton()  {
		if( _battleManager.GetBattleSequence() != BattleManager.eBattleSeq.Battle ) {
			return;
		}
		if( _battleManager.IsPause() ) {
			return;
		}
		if ( !_pauseButton.enabled ) {
			return;
		}
		
		if ( _mode == eMode.Standby ) {
			_mode = eMode.PauseMenu;
			PauseGame( true );
			CreatePauseDialog();
			_sePlayer.PlaySE("SE_TOUCH");
		}
		else {
			//リザルト画面がでていると
		}
	}
	
	/// <summary>
	/// Uses the same gates as OnPauseButton but shows the character-select panel. com chooses the
	/// slide-in direction.
	/// </summary>
	public void StartCharaSelectPanel( DragMarker.eFaceFlickCommand com )
	{
		if( _battleManager.GetBattleSequence() != BattleManager.eBattleSeq.Battle ) {
			return;
		}
		if( _battleManager.IsPause() ) {
			return;
		}
		if ( !_pauseButton.enabled ) {
			return;
		}
		
		if ( _mode == eMode.Standby ) {
			_mode = eMode.PauseMenu;
			PauseGame( true );
			CreateCharaSelect( com );
			_sePlayer.PlaySE("SE_TOUCH");
		}
	}

	/// <summary>
	/// Toggles fast play and writes the choice back to DataManager.battle.fastPlay, so
	/// SetFastBattle can apply it later. It is ignored once DisableGUI has disabled the button.
	/// </summary>
	private void OnFastPlayButton()
	{
		if( !_fastButton.enabled )
		{
			return;
		}

		if( _bFastPlayButton )
		{
			DataManager.battle.fastPlay = false;
			_battleManager.SetBattleSpeed( 1.0f );
			_sePlayer.PlaySE("SE_CANCEL");
			_fastSpriteBase.spriteName 	= (_battleManager._kBattleFieldType == BattleManager.eBattleFieldType.kBattle0508C) ? "main_gui_button_menu" : "main_gui_button_menu";
			_fastSpriteLabel.spriteName = "btl_gui_logo_FF_01";
			_bFastPlayButton = false;
		}
		else
		{
			DataManager.battle.fastPlay = true;
			_battleManager.SetBattleFastSpeed();
			_sePlayer.PlaySE("SE_TOUCH");
			_fastSpriteBase.spriteName 	= "main_gui_button_menu_a";
			_fastSpriteLabel.spriteName = "btl_gui_logo_FF_02";
			_bFastPlayButton = true;
		}
	}
	
	/// <summary>
	/// Toggles auto battle and Constants.WARRIOR_RADIUS with the same values as SetAutoBattle. It
	/// does nothing when the button reference is missing or its collider is disabled.
	/// </summary>
	private void OnAutoPlayButton() {
		if( !_autoButton )
		{
			return;
		}
		if( !_autoButton.enabled )
		{
			return;
		}

		if( DataManager.battle.autoBattle )
		{
			DataManager.battle.autoBattle	= false;
			
			Constants.WARRIOR_RADIUS = 1.8f;
			_sePlayer.PlaySE("SE_CANCEL");

			if( _autoSpriteBase )
			{
				_autoSpriteBase.spriteName 	= "main_gui_button_menu";
			}
			if( _autoSpriteLabel )
			{
				_autoSpriteLabel.spriteName = "btl_gui_logo_Auto_B_01";
			}
		}
		else
		{
			DataManager.battle.autoBattle	= true;
			Constants.WARRIOR_RADIUS = 10.8f;
			_sePlayer.PlaySE("SE_TOUCH");
			
			if( _autoSpriteBase )
			{
				_autoSpriteBase.spriteName 	= "main_gui_button_menu_a";
			}
			
			if( _autoSpriteLabel )
			{
				_autoSpriteLabel.spriteName = "btl_gui_logo_Auto_B_02";
			}
		}
	}
	
	/// <summary>
	/// Builds the pause dialog once: a common panel at z -600, plus a speed slider under its
	/// PostWindow01 child that sends its events to this object. The slider's setting button is
	/// removed. Later calls reuse the dialog, show the slider again and reapply the texts.
	/// </summary>
	private void CreatePauseDialog()
	{
		if( _pauseDialog == null )
		{
			GameObject obj = NGUITools.AddChild( _battleGuiRoot, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject );
			obj.transform.localPosition = new Vector3(0.0f, 50.0f, -600.0f);
			_pauseDialog = obj.GetComponent< PanelCommonDialog >();

			Transform postPanelWin = obj.transform.FindChild("PostWindow01");
			
			GameObject slider		= NGUITools.AddChild( postPanelWin.gameObject, Resources.Load("2D/Prefab/Battle/TimeScaleSlider") as GameObject );
			_speedSlider			= slider.transform;				
			_speedSlider.localPosition = new Vector3(0.0f, -155.0f, -100.0f);
				
			Transform shp = _speedSlider.FindChild("Slider");
			UISlider hm				= shp.gameObject.GetComponent<UISlider>();
			hm.eventReceiver		= this.gameObject;
			// Inverse of the mapping in OnSpeedSliderChange: speed 1.5 gives 0, 2.25 gives 0.5 and
			// 3.0 gives 1.
			hm.sliderValue			= (_battleManager.GetFastSpeedValue() - 1.5f) / 1.5f;

			Transform	ttr			= _speedSlider.FindChild("strval");
			_speedStrVal			= ttr.GetComponent<UILabel>();

			Transform btnSetting = _speedSlider.FindChild("setting");
			if( btnSetting != null )
			{
				UnityEngine.Object.Destroy( btnSetting.gameObject );
				btnSetting = null;
			}
		}

		
		if( _speedSlider != null )
		{
			_speedSlider.gameObject.SetActive( true );
		}
		
		// The tutorial variant has no cancel button, so give-up is not offered there. Both
		// variants route button presses to PauseCallback by name.
		if( SequenceManager.IsTutorial() )
		{
			_pauseDialog.SetCommonDialog( this.gameObject, "PauseCallback", PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Pause", string.Empty, true, false ); // チュートリアルなら強制変更
			_pauseDialog.SetOKButtonTxt( Localization.instance.Get("ID_UI_DO_CONTINUE") );
		}
		else
		{
			_pauseDialog.SetCommonDialog( this.gameObject, "PauseCallback", PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Pause", string.Empty, true, true );
			_pauseDialog.SetOKButtonTxt( Localization.instance.Get("ID_UI_DO_CONTINUE") );
			_pauseDialog.SetCancelButtonTxt( Localization.instance.Get("ID_UI_GIVEUP"), false );
		}
	}

	/// <summary>
	/// Builds the character-select panel for each opening. It lists party members, places up to
	/// seven face buttons with status gauges, and wires the background and each face to
	/// selectPlayerChara. It sets up a slide-in unless the command was a double click.
	/// </summary>
	private void CreateCharaSelect( DragMarker.eFaceFlickCommand com )
	{
		if( _pauseSelectPlayerCharaPanel == null )
		{
			List<CharaBehavior>	member_list = _battleManager.GetMemberList( eCharaType.PLAYER, true, false, true, false );	// パーティーメンバーリストの取得 ヘルパーは含まない

			//-- キャラ選択パネルの作成 ---------------
			float fclass_item_space		= 170.0f;
			GameObject
				prefab_obj				= Resources.Load("2D/Prefab/Battle/Panel_pauseSelect") as GameObject;
			_pauseSelectPlayerCharaPanel= (GameObject)Instantiate( Resources.Load("2D/Prefab/Battle/Panel_pauseSelectPanel") );

			Transform	PauseSelectParent	= _pauseSelectPlayerCharaPanel.transform;
			PauseSelectParent.parent		= _battleGuiRoot.transform;
			PauseSelectParent.localPosition	= new Vector3 (0.0f, 0.0f, -500f);
			PauseSelectParent.localScale	= Vector3.one;
			PauseSelectParent.localRotation	= Quaternion.identity;

			// 背景登録
			Transform parentTrans 	= PauseSelectParent.FindChild("BG");
			UIButtonMessage msg 	= parentTrans.transform.GetComponent<UIButtonMessage>();
			msg.target = this.gameObject;
			msg.functionName		= "selectPlayerChara_BackPanel";
			_pauseSelectBG_GlobalPos= parentTrans.position;
			_pauseSelectBG_trans	= parentTrans;

			int count_total	= member_list.Count;
			int count 		= 0;			
			int skipindex	= 7 - count_total; // 右下から上詰めでつめるので減らす分だけバグる
			// Seven slots in three rows with a step of 170. Slots 0–1 are at y 110 (x 210, 380),
			// slots 2–4 at y −60 (x 40, 210, 380), and slots 5–6 at y −230 (x 40, 210).
			Vector2[] pos_array =new Vector2[7]{
				new Vector2{ x=(  0.0f) + (380) - (fclass_item_space*(1.0f)), y=    (fclass_item_space*2.0f) + (-230)}, // 最上位 中
				new Vector2{ x=(  0.0f) + (380) - (fclass_item_space*(0.0f)), y=    (fclass_item_space*2.0f) + (-230)}, // 最上位 右
				new Vector2{ x=(  0.0f) + (380) - (fclass_item_space*(2.0f)), y=    (fclass_item_space*1.0f) + (-230)}, // 上位   左
				new Vector2{ x=(  0.0f) + (380) - (fclass_item_space*(1.0f)), y=    (fclass_item_space*1.0f) + (-230)}, // 上位   中
				new Vector2{ x=(  0.0f) + (380) - (fclass_item_space*(0.0f)), y=    (fclass_item_space*1.0f) + (-230)}, // 上位   右
				new Vector2{ x=(  0.0f) + (380) - (fclass_item_space*(2.0f)), y=    (fclass_item_space*0.0f) + (-230)}, // 下位   左
				new Vector2{ x=(  0.0f) + (380) - (fclass_item_space*(1.0f)), y=    (fclass_item_space*0.0f) + (-230)}, // 下位   中
			};
			
			// キャラ情報取得
			CharaTexManager chara_tex_manager = _interfaceManager.GetCharaTexManager();
			PlayerManager playerManager = PlayerManager.Get();
			// count is captured by the delegate and advanced only after a face is built, so
			// members beyond the seventh are skipped.
			member_list.ForEach(delegate(CharaBehavior chara_beh) {
			  	// 7体以上はめんどうなので無視
			 	if( count >= 7 )
				{
			   		return;
				}
			   
			   // ここから作成
				GameObject obj = NGUITools.AddChild( _pauseSelectPlayerCharaPanel, prefab_obj );
				// Members fill the last slots in order. With 3 members skipindex is 4, giving
				// slots 4, 5 and 6. With 8 members skipindex is −1, and the double modulo keeps
				// the index in 0–6, giving slot 6 for the first.
				int index		= ((skipindex+count)%7+7)%7; // 右下から上詰めでつめるので減らす分だけバグる
				obj.transform.localPosition	= new Vector3( pos_array[ index ].x, pos_array[ index ].y, -550.0f);
				PanelBattleGUI_SelectChara	selectchara = obj.GetComponent<PanelBattleGUI_SelectChara>();
				selectchara._lamdaCallback	= selectPlayerChara;
				selectchara._selectChara	= chara_beh;
				
				Texture2D tex				= chara_tex_manager.GetFaceTexture(chara_beh._param.cid);// interface経由でテクスチャを取得
				selectchara.setTexture( tex );
				// ステータス作ります
				BattleParam	param		= chara_beh._param;
				StatusGage	statusgage	= InterfaceManager.CreateStatusGage();
				Vector3 offset			= new Vector3(0, 70, 0);	// アイコンの上部に表示させるためのオフセット
				// HP is shown as a floored percentage; for example, hp 450 with inv_hpMax 1/600
				// gives 75.
				statusgage.Initialize(Mathf.FloorToInt ( 100.0f * (param.hp * param.inv_hpMax) ), Vector3.zero, Vector3.zero, 0.9f, chara_beh._type, param.isHelper, param.isFriend, param.isSPHelper);
				statusgage.cachedTransform.parent = obj.transform;
				statusgage.cachedTransform.localPosition = offset;
				
				// ジェムとSELセットしてみます
				bool etsu_makutsun = false;
				bool ftsu_makutsun = false;
				// etsu_makutsun ends true only for a living member with enough mana that is not
				// silent, not under steel guard, not in the Skill state and not in a skill action.
				// A dead member keeps both flags false.
				if(chara_beh.IsAlive())
				{
					ftsu_makutsun = chara_beh._charaStatus.isSilent();
					etsu_makutsun = _interfaceManager.GetManaGagePanel().IsExistEnoughMana( chara_beh );
					etsu_makutsun = etsu_makutsun && !ftsu_makutsun;
					etsu_makutsun = etsu_makutsun && !chara_beh._charaStatus.isSteelGuard();
					etsu_makutsun = etsu_makutsun && !(chara_beh.GetState() == eCharaState.Skill);
					etsu_makutsun = etsu_makutsun && !chara_beh.isSkillAction;
				}
				
				// The jem and silence marks are set only for player characters that are not
				// helpers, or are friends.
				if( chara_beh._type == eCharaType.PLAYER && (!param.isHelper || param.isFriend) )
				{
					//エメマークツーン するから 内部で profjob 見てから画像設定する
					statusgage.SetSPJem( Constants.GetJobMana(param.jobType), etsu_makutsun, playerManager.GetSkillChainTime(chara_beh) );
					statusgage.SetSilent2D( ftsu_makutsun );
				}
				
				bool chain_makutsun = playerManager.isSkillChained( chara_beh );
				if( chain_makutsun )
				{
					statusgage.SetResultText( "Chain!!", Color.red, 1.0f, TxtDamage.eMoveType.NoMove, TxtDamage.eIconType.None );
				}
				
				selectchara._statusGage	= statusgage;
				
			    count +=1;
			});
			
			
			
			//---------------------------------------
			// 表示演出の作成
			_bSelectPlayerChara = false;
			// A double click opens the panel in place with no slide. Other commands start it a
			// full screen width or height toward the opposite side, so kRight slides in from the
			// left.
			if( com != DragMarker.eFaceFlickCommand.kDoubleClick )
			{
				_bPauseSelect_AnimStart = true;
				_PauseSelect_AnimStartTime = DateTime.UtcNow;
				
				switch( com )
				{
				case DragMarker.eFaceFlickCommand.kRight:	_pauseSelect_StartPos = new Vector3 (-(float)Screen.width, 	0.0f, -500f); break;
				case DragMarker.eFaceFlickCommand.kLeft:	_pauseSelect_StartPos = new Vector3 ( (float)Screen.width, 	0.0f, -500f); break;
				case DragMarker.eFaceFlickCommand.kUp:		_pauseSelect_StartPos = new Vector3 (0.0f, 	 -(float)Screen.height, -500f); break;
				case DragMarker.eFaceFlickCommand.kDown:	_pauseSelect_StartPos = new Vector3 (0.0f,  	(float)Screen.height, -500f); break;
				}
				
				_pauseSelect_EndPos				= new Vector3 (0.0f, 0.0f, -500f);
				
				PauseSelectParent.localPosition	= _pauseSelect_StartPos;
				// The background is pinned to the world position saved before the parent moved.
				// update_CharaSelect re-pins it every frame, so only the faces slide.
				_pauseSelectBG_trans.position 	= _pauseSelectBG_GlobalPos;
			}
		}
	}
	
	/// <summary>
	/// Target of the background UIButtonMessage; closes the panel without selecting anyone.
	/// </summary>
	public void selectPlayerChara_BackPanel( )
	{
		// 引数無しのキャラ選択 =「選択なしで閉じる」の意味
		selectPlayerChara( null );
	}
	/// <summary>
	/// Marks sel with the drag marker when it is non-null and resets double-tap. It then resumes
	/// the battle, returns _mode to Standby, destroys the panel's children and the panel, and stops
	/// any slide in progress.
	/// </summary>
	public void selectPlayerChara( CharaBehavior sel )
	{
		if( sel != null )
		{
			// マーカー表示
			_interfaceManager._dragMarker.SelectPlayerCharacter( sel );
		}

		// ダブルタップのリセット
		_interfaceManager._dragMarker.ResetDoubleTap();
		
		
		// ダイアログを閉じる
		_bSelectPlayerChara	= true;
		
		// _bSelectPlayerChara is true here, so PauseGame(false) passes false for its last input
		// argument.
		PauseGame( false );
		_mode = eMode.Standby;
		
		if( _pauseSelectPlayerCharaPanel != null )
		{
			Transform	PauseSelectParent	= _pauseSelectPlayerCharaPanel.transform;

			// 子に登録されてるパネルを破棄
			int child_count = PauseSelectParent.childCount;
			for( int i = 0; i < child_count; i++ )
			{
				Transform	childobj		= PauseSelectParent.GetChild(i);
				UnityEngine.Object.Destroy(childobj.gameObject);
			}		

			// パネルを破棄
			UnityEngine.Object.Destroy(_pauseSelectPlayerCharaPanel);
			_pauseSelectPlayerCharaPanel = null;
			
			_bSelectPlayerChara	= false;
		}
		
		_bPauseSelect_AnimStart = false;
	}
	
	/// <summary>
	/// At 100 ms of 200, a kRight opening sits at x = −Screen.width/2. On finishing, the panel
	/// snaps to the end position, the background is pinned once more and the background reference
	/// is dropped.
	/// </summary>
	private void update_CharaSelect()
	{
		if( _bPauseSelect_AnimStart == false )
		{
			return;
		}
		
		// 開始時間の計算
		long temp					= (long)(DateTime.UtcNow - _PauseSelect_AnimStartTime).TotalMilliseconds;
		// Progress runs from 0 up through 1 over _PauseSelect_AnimAllTime milliseconds (200). It
		// is measured against the wall clock, so Time.timeScale and the pause do not slow it.
		float nowframe_pos_rate 	= (float)temp / (float)_PauseSelect_AnimAllTime;

		Transform	PauseSelectParent	= _pauseSelectPlayerCharaPanel.transform;

		// 終端なら終端パラメータをセットしてフラグ解除
		if( nowframe_pos_rate >= 1.0f )
		{
			_bPauseSelect_AnimStart		= false;
			PauseSelectParent.localPosition = _pauseSelect_EndPos;
			
			_pauseSelectBG_trans.position = _pauseSelectBG_GlobalPos;
			
			_pauseSelectBG_trans		= null;
		}
		else
		{
			Vector3 temp2				= _pauseSelect_EndPos - _pauseSelect_StartPos;
			Vector3 pos					= _pauseSelect_StartPos + (temp2*nowframe_pos_rate);
			PauseSelectParent.localPosition = pos;
			
			_pauseSelectBG_trans.position = _pauseSelectBG_GlobalPos;
		}
	}

	// 宝箱情報の退場アニメ開始
	internal void startTresureInfoExit()
	{
		// 開始座標とか終了座標の設定
		_bTresureInfoAnimFlag 		= true;
		// The exit slides _nullTreasure from local x 0 to x Screen.width. Calling it mid-slide
		// restarts from the new start position.
		_TresureInfo_AnimStartTime	= DateTime.UtcNow;

		_TresureInfo_StartPos		= Vector3.zero;
		_TresureInfo_EndPos			= Vector3.zero;
		_TresureInfo_EndPos.x		+= Screen.width;	
	}

	// 宝箱情報の入場アニメ開始
	internal void startTresureInfoCome()
	{
		// 開始座標とか終了座標の設定
		_bTresureInfoAnimFlag 		= true;
		// The entry is the reverse, from x Screen.width back to 0.
		_TresureInfo_AnimStartTime	= DateTime.UtcNow;
		
		_TresureInfo_StartPos		= Vector3.zero;
		_TresureInfo_StartPos.x		+= Screen.width;
		_TresureInfo_EndPos			= Vector3.zero;	
	}


	// 宝箱情報の通知
	private void update_TresureInfo()
	{
		// 宝箱演出の場所ではないのなら
		if( _battleManager._kBattleFieldType != BattleManager.eBattleFieldType.kBattle0508C )
		{
			return;	
		}
		// 動いてなければ
		if( _bTresureInfoAnimFlag == false )
		{
			return;
		}
		
		// 動いていたら処理する
		Transform	nullt		= _nullTreasure.transform;
		
		// 開始時間の計算
		long temp					= (long)(DateTime.UtcNow - _TresureInfo_AnimStartTime).TotalMilliseconds;
		// Sliding happens only on the kBattle0508C field; elsewhere the flag stays set and the
		// container does not move. Progress is linear: at 50 ms of 200, an exit sits at x =
		// Screen.width/4.
		float nowframe_pos_rate 	= (float)temp / (float)_TresureInfo_AnimAllTime;
		
		// 終端なら終端パラメータをセットしてフラグ解除
		if( nowframe_pos_rate >= 1.0f )
		{
			_bTresureInfoAnimFlag	= false;
			nullt.localPosition		= _TresureInfo_EndPos;
		}
		else
		{
			Vector3 temp2			= _TresureInfo_EndPos - _TresureInfo_StartPos;
			Vector3 pos				= _TresureInfo_StartPos + (temp2*nowframe_pos_rate);
			nullt.localPosition 	= pos;
		}
	}
	
	
	/// <summary>
	/// Any button other than the localized give-up text counts as continue. Give-up hides the pause
	/// dialog and slider but keeps the dialog for reuse and leaves _mode at PauseMenu. Continue
	/// destroys the dialog, returns to Standby and resumes.
	/// </summary>
	private void PauseCallback( string buttonName )
	{
		if( buttonName == Localization.instance.Get("ID_UI_GIVEUP") )
		{
			if( _pauseDialog != null )
			{
				_pauseDialog.Dismiss();		// PauseDialog
				
				if( _speedSlider != null )
				{
					_speedSlider.gameObject.SetActive( false );
				}
				
				CreateGiveUpDialog();
				_sePlayer.PlaySE("SE_TOUCH");
			}
		}
		else
		{
			if( _pauseDialog != null )
			{
				_pauseDialog.Dismiss( true );
				UnityEngine.Object.Destroy( _pauseDialog.gameObject );
				_pauseDialog = null;
				_mode = eMode.Standby;
				PauseGame( false );
				_sePlayer.PlaySE("SE_CANCEL");
			}
		}
	}
	
	/// <summary>
	/// Reuses the give-up dialog if one exists. Yes and No are routed to GiveUpCallback by their
	/// localized texts.
	/// </summary>
	private void CreateGiveUpDialog()
	{
		if( _giveUpDialog == null )
		{
			GameObject obj = NGUITools.AddChild( _battleGuiRoot, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject );
			obj.transform.localPosition = new Vector3(0.0f, 0.0f, -600.0f);
			_giveUpDialog = obj.GetComponent< PanelCommonDialog >();
		}
		string title = Localization.instance.Get("ID_MSG_BATTLE_QUIT_TITLE");
		string message = Localization.instance.Get("ID_MSG_BATTLE_QUIT");
		_giveUpDialog.SetCommonDialog( this.gameObject, "GiveUpCallback", PanelCommonDialog.TitleType.TextOnly, title, message, true, true );
		_giveUpDialog.SetOKButtonTxt( Localization.instance.Get("ID_UI_YES") );
		_giveUpDialog.SetCancelButtonTxt( Localization.instance.Get("ID_UI_NO") );
	}

	/// <summary>
	/// Yes disables the controls and requests give-up. DisableGUI unpauses through the battle
	/// manager directly, so the saved input flags are not restored here. No drops the give-up
	/// dialog reference and reopens the kept pause dialog with its slider.
	/// </summary>
	private void GiveUpCallback( string buttnName )
	{
		if( buttnName == Localization.instance.Get("ID_UI_YES") )
		{
			DisableGUI();
			_giveUpDialog.Dismiss( true );
			_battleManager.RequestGiveUp();
			_sePlayer.PlaySE("SE_TOUCH");
		}
		else
		{
			_giveUpDialog.Dismiss( true );
			_giveUpDialog = null;
			CreatePauseDialog();
			_sePlayer.PlaySE("SE_CANCEL");
		}
	}

	
	#region スピード変更
	// ------------- スピード変更処理
    private void setSpeedText( int vol ) {

        if( _speedStrVal == null )
        {
            return;
        }

        // vol is the speed in tenths: 22 becomes "2.2倍速" and 30 becomes "3倍速".
        int beforeN = vol / 10;
        int lastNm = ( vol % 10 );

        if( lastNm == 0 )
        {
            string strm = String.Format( "{0}倍速" , beforeN );
            _speedStrVal.text = strm;
        }
        else
        {
            string strm = String.Format( "{0}.{1}倍速" , beforeN , lastNm );
            _speedStrVal.text = strm;
        }
    }
	
	/// <summary>
	/// The first call obtains a pooled sound player and keeps it. Later calls replay that same
	/// player instead of requesting a new sound.
	/// </summary>
	private void SpeedSliderSE( float sp )
	{
		string seid							= "SE_TOUCH";

		Vector3 pos = Vector3.zero;

		if( seid != null )
		{
			if( this._speedSE == null )
			{
				AudioClip se 			= this._sePlayer.GetSE( seid );
				this._speedSE 			= this._sePlayer.PlaySoundEffect( se, pos, 1.0f, false, 1.0f );
				if( _speedSE != null )
				{
					_speedSE.AutoDestroy( false );
				}
			}
			else
			{
				// 同じ音は再リクエストして取得しない
				this._speedSE.Play();
			}
		}	
	}
	
	/// シークバー変更時の処理
	public void OnSpeedSliderChange(float vol)
	{
		// Maps slider 0–1 to speed 1.5–3.0, truncated to tenths: 0.5 gives 2.25, then 22, then
		// about 2.2. The sound plays only when the stored speed changes, and the label shows the
		// truncated value.
		float nowvol 	= ( vol * 1.5f )+ 1.5f;
		int nowvoli 	= (int)( nowvol * 10.0f );
		float volputf 	= ((float)nowvoli) * 0.1f;

        float preVol = _battleManager.GetFastSpeedValue();
		_battleManager.SetFastSpeedValue( volputf );

        //前が２.２で、次が２.１のようなあいまいな場合はスライダを放置していると残骸が残る事があって音がなるので、値が違う場合だけ音をならす
        if( preVol != volputf )
        {
            SpeedSliderSE(volputf);
        }
		setSpeedText( nowvoli );
	}
	/// 設定ボタン
	public void pushBattleSetting()
	{
	}
	
	private void CreateBattleSettingDialog()
	{
	}
	
	private void BattleSettingCallback()
	{
		// Clears the settings dialog reference and reopens the reused pause dialog.
		_BattleSettingDialog		= null;
		CreatePauseDialog();
	}
	#endregion
}
