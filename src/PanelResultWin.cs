/*
 * Runs the post-battle result screen as a per-frame state machine keyed on _state. SetResult
 * stores the earnings and the time-up flag, then picks the first stage. Update calls the Exec
 * method for the current state, and the Init methods set _state, _counter and the gold and exp
 * values for the next stage. A tap calls the matching Skip method, which finishes an animation or
 * zeroes the shared countdown so that Exec can move on. The stages run from character exp and the
 * win logo through level-up panels, an optional friend request, user exp, bonuses and gold, a user
 * level-up and treasure boxes, and end in Done, which IsDone reports.
 */
using UnityEngine;

public class PanelResultWin : MonoBehaviour
{
	/// <summary>
	/// Earnings passed to SetResult and read by most stages; nothing runs until it is set.
	/// </summary>
	private daBattleEarning _battleEarnings;
	/// <summary>
	/// When true, InitInit jumps straight to the friend-request step and skips character exp, the
	/// win logo and character level-ups.
	/// </summary>
	private bool _isTimeUp;

	public GameObject _nullWinPlate;
	public GameObject _nullHelperPlate;
	public GameObject _nullResultPlate;
	/// <summary>
	/// Index 0 is the user exp and gold panel, and index 1 is the treasure panel; Awake indexes
	/// both, so the array needs at least two entries.
	/// </summary>
	public GameObject[] _nullResultPanel;
	public UILabel _experience;
	public UILabel _expToNext;
	public UILabel _getGold;
	public UILabel _currentGold;
	public UILabel _treasureGold;
	public GameObject _nullExpToNext;
	public UIFilledSprite _gageSprite;
	public Animation _LogoAnimation;
	/// <summary>
	/// The bonus arrays are indexed 0 to 2 in ExecBonusUser, matching the bonus flags t, d and s,
	/// so each needs at least three entries.
	/// </summary>
	public GameObject[] _bonusObjectOn;
	public GameObject[] _bonusObjectOff;
	public UISprite[] _bonusTitle;
	public UITweener[] _bonusTweener;
	public UILabel _bonusUpText;
	public GameObject _bonusUpObject;
	public GameObject _nullHelperItem;
	public GameObject _nullHelperWindow;
	public Transform _helperRing;

	/// <summary>
	/// Max is the idle state set by Awake before SetResult runs, and Done is the end state; Update
	/// has no case for either, so it does nothing in them.
	/// </summary>
	enum ResultDispState
	{
		Init,
		WinLogo,
		ExpChara,
		LvUpChara,
		ReqFriendPre,
		ReqFriend,
		ResultLogo,
		ExpUser,
		BonusUser,
		GoldUser,
		LvUpUser,
		OpenTreasure,
		GoldTreasure,
		Done,
		Max,
	}

	private ResultDispState _state;
	/// <summary>
	/// Countdown in seconds that each stage reuses; the Skip methods mostly set it to zero to force
	/// the move to the next stage.
	/// </summary>
	private float _counter;
	/// <summary>
	/// Sub-step within BonusUser, running from 0 to 6.
	/// </summary>
	private int _step;
	/// <summary>
	/// Exp is held as level plus fraction, for example 12.4 for level 12 at 40 percent; the gauge
	/// shows only the fraction.
	/// </summary>
	private float _curExpRate;
	private float _tgtExpRate;
	private float _expAddSpeed;
	/// <summary>
	/// _curGold is the gold shown in the total label, _tgtGold is where it counts to, and _addGold
	/// is the gained amount shown in the _getGold label.
	/// </summary>
	private int _curGold;
	private int _tgtGold;
	private int _addGold;
	/// <summary>
	/// Number of active bonuses, used for the percent text; only Awake resets it.
	/// </summary>
	private int _bonus_cnt;
	private float _goldAddSpeed;
	/// <summary>
	/// Set by SetResult when exp or non-coin gold was gained; when false, the screen goes from the
	/// friend step straight to the treasure boxes.
	/// </summary>
	private bool _enableResultSeq;
	/// <summary>
	/// Holds ReqFriendPre until SetStartReqFriend clears it.
	/// </summary>
	private bool _pauseReqFriend;
	private int _lvUpCharaCnt;
	private PanelLvUpChara _lvUpChara;
	private PanelCommonDialog _cmnDialog;
	private HelperInfoItem _helperItem;
	private PanelLvUpUser _lvUpUser;
	private ItemTreasureBox[] _treasure;

	/// <summary>
	/// Passed to GroundManager.SetColorMode; _charaColor is used only while the helper is
	/// highlighted for the friend request.
	/// </summary>
	private Color _bgColor = new Color( 0.2f, 0.2f, 0.2f, 1.0f );
	private Color _charaColor = new Color( 0.4f, 0.4f, 0.4f, 1.0f );

	/// <summary>
	/// Hides every plate and parks the machine in Max, so Update stays idle until SetResult starts
	/// it.
	/// </summary>
	void Awake()
	{
		_nullWinPlate.SetActive( false );
		_nullHelperPlate.SetActive( false );
		_nullResultPlate.SetActive( false );
		_nullResultPanel[0].SetActive( false );
		_nullResultPanel[1].SetActive( false );

		_state = ResultDispState.Max;
		_counter = 0;
		_bonus_cnt = 0;
		_pauseReqFriend = false;
	}

	/// <summary>
	/// Tap handling is subscribed only while the component is enabled.
	/// </summary>
	void OnEnable() { FingerGestures.OnFingerTap += OnFingerTap; }
	void OnDisable() { FingerGestures.OnFingerTap -= OnFingerTap; }

	void OnDestroy() { _battleEarnings = null; }

	void Update()
	{
		switch( _state )
		{
		case ResultDispState.Init:		ExecInit();			break;
		case ResultDispState.WinLogo:	ExecWinLogo();		break;
		case ResultDispState.ExpChara:	ExecExpChara();		break;
		case ResultDispState.LvUpChara:	ExecLvUpChara();	break;
		case ResultDispState.ReqFriend:		ExecReqFriend();		break;
		case ResultDispState.ReqFriendPre:	ExecReqFriendPre();		break;
		case ResultDispState.ResultLogo:	ExecResultLogo();		break;
		case ResultDispState.ExpUser:		ExecExpUser();			break;
		case ResultDispState.BonusUser:		ExecBonusUser();		break;
		case ResultDispState.GoldUser:		ExecGoldUser();			break;
		case ResultDispState.LvUpUser:		ExecLvUpUser();			break;
		case ResultDispState.OpenTreasure:	ExecOpenTreasure();		break;
		case ResultDispState.GoldTreasure:	ExecGoldTreasure();		break;
		}
	}

	/// <summary>
	/// タッチ処理
	/// </summary>
	void OnFingerTap( int fingerIndex, Vector2 fingerPos )
	{
		// ReqFriendPre, ReqFriend and LvUpUser have no case here, so a tap in those states does
		// nothing on this screen.
		switch( _state )
		{
		case ResultDispState.Init:			SkipInit();				break;
		case ResultDispState.WinLogo:		SkipWinLogo();			break;
		case ResultDispState.ExpChara:		SkipExpChara();			break;
		case ResultDispState.LvUpChara:		SkipLvUpChara();		break;
		case ResultDispState.ResultLogo:	SkipResultLogo();		break;
		case ResultDispState.ExpUser:		SkipExpUser();			break;
		case ResultDispState.BonusUser:		SkipBonusUser();		break;
		case ResultDispState.GoldUser:		SkipGoldUser();			break;
		case ResultDispState.OpenTreasure:	SkipOpenTreasure();		break;
		case ResultDispState.GoldTreasure:	SkipGoldTreasure();		break;
		}
	}

	/// <summary>
	/// ヘルパーリング更新
	/// </summary>
	void UpdateHelperRing()
	{
		// Places the ring one unit above the helper's body, converted to GUI coordinates with z
		// cleared; it calls FindHelper on every call.
		Vector3 pos = BattleManager.Get().FindHelper()._bodyTransform.position;
		pos.y += 1.0f;
		Vector3 guipos = CameraManager.Get().GetPositionWorldToGui( pos );
		guipos.z = 0;
		_helperRing.transform.position = guipos;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void InitInit()
	{
		// 背景色変更
		GroundManager.Get().SetColorMode( GroundManager.eBgColorMode.Normal, _bgColor, Color.white, 0f, null );

		// Time-up goes to the friend step, zero character exp goes to the win logo, and otherwise
		// the screen waits in Init before the character exp stage.
		if( _isTimeUp )
		{	// 時間切れの場合、フレンド申請
			InitReqFriendPre();
		}
		else if( _battleEarnings.chara_exp <= 0 )
		{	// キャラ経験値が0の場合、スキップ
			InitWinLogo();
		}
		else
		{	// 初期化
			// One-second wait before InitExpChara.
			_state = ResultDispState.Init;
			_counter = 1.0f;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void ExecInit()
	{
		_counter -= Time.deltaTime;
		if( _counter <= 0.0f )
		{	// カウンタが0になったら、キャラ経験値へ
			InitExpChara();
		}
	}

	/// <summary>
	/// 初期化スキップ
	/// </summary>
	void SkipInit()
	{
		// Zeroing the counter and calling ExecInit at once lets the tap advance in the same frame.
		_counter = 0.0f;
		ExecInit();
	}

	/// <summary>
	/// キャラ経験値
	/// </summary>
	void InitExpChara()
	{
		// キャラ経験値をセット
		PlayerManager.Get().SetExperience( _battleEarnings );

		// 初期化
		_state = ResultDispState.ExpChara;
		// The character exp stage lasts 1.5 seconds before the win logo.
		_counter = 1.5f;

		// SE再生
		SoundManager.GetSePlayer().PlaySE("SE_GROWUP_01");
	}

	/// <summary>
	/// キャラ経験値
	/// </summary>
	void ExecExpChara()
	{
		_counter -= Time.deltaTime;
		if( _counter <= 0.0f )
		{	// カウンタが0になったら、ロゴ表示へ
			// Closes any common dialog still referenced before the win logo.
			if( _cmnDialog != null ) { _cmnDialog.Dismiss(); }
			InitWinLogo();
		}
	}

	/// <summary>
	/// キャラ経験値スキップ
	/// </summary>
	void SkipExpChara()
	{
		_counter = 0;
		ExecExpChara();
	}

	/// <summary>
	/// WIN！ロゴ
	/// </summary>
	void InitWinLogo()
	{
		// ロゴプレート活性化
		_nullWinPlate.SetActive( true );

		// ロゴアニメーション再生
		_LogoAnimation.Play( "Result_LogoWin_In" );

		// 初期化
		_state = ResultDispState.WinLogo;
		// ExecWinLogo advances only when both this 2.5-second wait has run out and the logo
		// animation has stopped.
		_counter = 2.5f;
	}

	/// <summary>
	/// WIN！ロゴ
	/// </summary>
	void ExecWinLogo()
	{
		_counter -= Time.deltaTime;
		if( !_LogoAnimation.isPlaying
		&&	_counter <= 0.0f )
		{	// アニメーションが終了＆カウンタが0になったら、レベルアップ(キャラ)へ
			// Characters gained exp, so each one is checked for a level-up panel; otherwise the
			// screen goes straight to the friend step.
			if( _battleEarnings.chara_exp > 0 )
			{
				InitLvUpChara();
			}
			else
			{
				InitReqFriendPre();
			}
		}
	}

	/// <summary>
	/// WIN！ロゴスキップ
	/// </summary>
	void SkipWinLogo()
	{
		// Sets the clip time to its length and applies that pose with Sample, then runs
		// ExecWinLogo with the counter at zero.
		AnimationState animState = _LogoAnimation["Result_LogoWin_In"];
		animState.time = animState.length;
		_LogoAnimation.Sample();
		_counter = 0;
		ExecWinLogo();
	}

	/// <summary>
	/// レベルアップ(キャラ)
	/// </summary>
	void InitLvUpChara()
	{
		// ロゴプレート活性化
		_nullWinPlate.SetActive( true );

		// ロゴアニメーション再生
		_LogoAnimation.Play( "Result_LogoWin_Out" );

		// 初期化
		_state = ResultDispState.LvUpChara;
		_counter = 2.0f;
		// Index into _battleEarnings.chara for ExecLvUpChara.
		_lvUpCharaCnt = 0;
	}

	/// <summary>
	/// レベルアップ(キャラ)
	/// </summary>
	void ExecLvUpChara()
	{
		// Handles at most one character per frame while no panel is open, and opens a panel only
		// when level or max level changed. It waits for IsDone, destroys the panel and moves on.
		// Example with three characters where only the second leveled: index 0 is passed over,
		// index 1 opens a panel, index 2 is passed over after that panel closes, and index 3
		// equals the length, so InitReqFriendPre runs.
		if( _LogoAnimation.isPlaying )
		{
		}
		else if( _lvUpChara == null )
		{
			if( _battleEarnings.chara != null
			&&	_battleEarnings.chara.Length > _lvUpCharaCnt )
			{
				CharaResultInfo chara = _battleEarnings.chara[_lvUpCharaCnt];
				if( chara != null
				&&	chara.prev != null
				&&	chara.now != null )
				{
					if( chara.prev.lv != chara.now.lv		// レベルか最大レベルが変わっていたら演出する
					||	chara.prev.maxlv != chara.now.maxlv )
					{
						// The panel is loaded from Resources and added as a child of this object.
						GameObject obj = NGUITools.AddChild( gameObject, Resources.Load("2D/Prefab/Common/Panel_LvUpChara") as GameObject );
						_lvUpChara = obj.GetComponent<PanelLvUpChara>();
						_lvUpChara.SetLevelUpInfo( _battleEarnings.chara[_lvUpCharaCnt] );
					}
				}
				_lvUpCharaCnt++;
			}
			else
			{
				InitReqFriendPre();
			}
		}
		else if( _lvUpChara.IsDone() )
		{
			Destroy( _lvUpChara.gameObject );
			_lvUpChara = null;
		}
	}

	/// <summary>
	/// レベルアップ(キャラ)スキップ
	/// </summary>
	void SkipLvUpChara()
	{
		// A tap only finishes the logo-out clip; an open level-up panel is not skipped here.
		if( _LogoAnimation.isPlaying )
		{
			AnimationState animState = _LogoAnimation["Result_LogoWin_Out"];
			animState.time = animState.length;
			_LogoAnimation.Sample();
		}
	}

	/// <summary>
	/// ヘルパーのフレンド申請表示前
	/// </summary>
	void InitReqFriendPre()
	{
		_nullWinPlate.SetActive( false );

		// The request is offered only when a helper was chosen, is not yet a friend, the player's
		// friend count is below the maximum, and the battle is not an NPC battle.
		if( DataManager.battle.selectedHelper != null
		&&	!DataManager.battle.selectedHelper.isFriend
		&&	DataManager.user.player.friendCnt < DataManager.user.player.friendMax
		&&	!BattleManager.Get().isNPCBattle ) // カスタムでヘルパー誘うのは不可
		{	// 申し込む
			_nullHelperPlate.SetActive(true);
			// The helper info item goes under _nullHelperItem, and the ground colour change
			// darkens the scene with _charaColor while passing the helper.
			GameObject obj = NGUITools.AddChild(_nullHelperItem, Resources.Load("2D/Prefab/Map/HelperInfoItem") as GameObject);
			_helperItem = obj.GetComponent<HelperInfoItem>();

			_helperItem.InitHelperItem( gameObject, DataManager.battle.selectedHelper, true );
			GroundManager.Get().SetColorMode( GroundManager.eBgColorMode.Normal, _bgColor, _charaColor, 0f, BattleManager.Get().FindHelper() );

			// If BattleManager reports it is waiting, the dialog stays closed until
			// SetStartReqFriend clears this flag.
			_pauseReqFriend = BattleManager.Get().IsWaitReqFriend();

			_state = ResultDispState.ReqFriendPre;
		}
		else
		{
			// Same branch as the end of OnReqFriend: without a result sequence, go straight to the
			// treasure boxes.
			if( !_enableResultSeq )
			{
				InitOpenTreasure();
			}
			else
			{
				InitResultLogo();
			}
		}
	}

	/// <summary>
	/// ヘルパーのフレンド申請表示前
	/// </summary>
	void ExecReqFriendPre()
	{
		// Opens the dialog on the first frame with no pause, while the ring keeps following the
		// helper.
		if( !_pauseReqFriend )
		{
			InitReqFriend();
		}

		UpdateHelperRing();
	}

	/// <summary>
	/// ヘルパーのフレンド申請
	/// </summary>
	void InitReqFriend()
	{
		// The dialog calls back the method named "OnReqFriend" on this object, passing the text of
		// the pressed button.
		GameObject obj = NGUITools.AddChild( _nullHelperWindow, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject );
		_cmnDialog = obj.GetComponent<PanelCommonDialog>();
		_cmnDialog.SetCommonDialog( gameObject, "OnReqFriend", PanelCommonDialog.TitleType.TextOnly, Localization.instance.Get("ID_DESC_BACKER_ME_FRIENDS"), Localization.instance.Get("ID_DESC_FRIENDS_APPLY_FOR"), true, true );
		_cmnDialog.SetOKButtonTxt( Localization.instance.Get("ID_UI_YES") );
		_cmnDialog.SetCancelButtonTxt( Localization.instance.Get("ID_UI_NO") );
		_cmnDialog.EnableFadeBG( false );

		_state = ResultDispState.ReqFriend;
	}

	/// <summary>
	/// ヘルパーのフレンド申請
	/// </summary>
	void ExecReqFriend()
	{
		UpdateHelperRing();
	}

	/// <summary>
	/// ヘルパーのフレンド申請返答
	/// </summary>
	void OnReqFriend( string msg )
	{
		// The answer is taken as yes only when the returned text equals the localized yes label,
		// which is the text given to the OK button.
		if( msg == Localization.instance.Get("ID_UI_YES") )
		{	// はい
			SequenceManager.ShowProgressIconNonBlock(true);	// プログレス有効化(非ブロック)
		
			// ヘルパー申請通信を飛ばす
			SoundManager.GetSePlayer().PlaySE("SE_FIX");
			// The screen moves on at once; the response callback only hides the progress icon,
			// whatever the result.
			DataManager.accessor.friendOfferAfterBattle
			(
				( DP_RESULT res ) =>
				{
					SequenceManager.ShowProgressIconNonBlock(false);	// プログレス無効化(非ブロック)
				
					if( res == DP_RESULT.COMPLETE )
					{	// 問題なし
						// 特になし
					}
					else if( res == DP_RESULT.ERR_FRIEND_OFFER_TO_FRIEND )	// 既にお友達
					{
						// 特になし
					}
					else if( res == DP_RESULT.ERR_FRIEND_OVER_REQUEST_CNT )	// フレンド申請数オーバー
					{
						// 特になし
					}
					else
					{	// その他エラー(通信タイムアウトとか)
						// 特になし
					}
				},
				DataManager.battle.selectedHelper.uid
			);
		}
		else
		{	// いいえ
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		}

		// Closes the dialog, removes the helper item and restores the white ground colour before
		// going on to the next stage.
		_cmnDialog.Dismiss();

		// 各種オブジェクト破棄
		Destroy( _helperItem.cachedGameObject );
		GroundManager.Get().SetColorMode( GroundManager.eBgColorMode.Normal, _bgColor, Color.white, 0f, BattleManager.Get().FindHelper() );

		// 結果表示
		if( !_enableResultSeq )
		{
			InitOpenTreasure();
		}
		else
		{
			InitResultLogo();
		}
	}

	/// <summary>
	/// RESULTロゴ
	/// </summary>
	void InitResultLogo()
	{
		// 各種プレート操作
		_nullHelperPlate.SetActive(false);
		// ExecResultLogo waits until this plate's animation component stops playing.
		_nullResultPlate.SetActive(true);

		// 初期化
		_state = ResultDispState.ResultLogo;
	}

	/// <summary>
	/// RESULTロゴ
	/// </summary>
	void ExecResultLogo()
	{
		if( !_nullResultPlate.animation.isPlaying )
		{	// アニメーションが終了したら、ユーザ経験値へ
			InitExpUser();
		}
	}

	/// <summary>
	/// RESULTロゴスキップ
	/// </summary>
	void SkipResultLogo()
	{
		// Jumps the "Result_LogoResult00" clip to its end pose and runs ExecResultLogo right away.
		AnimationState animState = _nullResultPlate.animation["Result_LogoResult00"];
		animState.time = animState.length;
		_nullResultPlate.animation.Sample();
		_counter = 0;
		ExecResultLogo();
	}

	/// <summary>
	/// ユーザ経験値
	/// </summary>
	void InitExpUser()
	{
		// 各種デフォルト化
		_nullResultPanel[0].SetActive( true );
		_bonusUpObject.SetActive( false );
		_nullExpToNext.SetActive( false );

		// 初期化
		_state = ResultDispState.ExpUser;
		// If no exp is to be added, this half-second is the whole wait before the bonus stage;
		// otherwise it is reset to one second when the fill ends.
		_counter = 0.5f;

		// 経験値をセット
		_curExpRate = _battleEarnings.prevExpRate + _battleEarnings.prevLv;
		// Example: level 5 at 0.8 becomes level 6 at 0.3, so the rate goes from 5.8 to 6.3 at 0.5
		// per second, and the gauge fills from 0.8, wraps at 1 and ends at 0.3.
		_tgtExpRate = _battleEarnings.nowExpRate + _battleEarnings.nowLv;
		_expAddSpeed = ( _tgtExpRate - _curExpRate ) / 1.0f; // 1秒で動く
		_experience.text = StrFormat.Replace( Localization.instance.Get("ID_UI_ACQUISITION_EXP"), new string[]{ _battleEarnings.exp.ToString() } );

		// ゲージをセット
		_gageSprite.fillAmount = _curExpRate - (int)_curExpRate;

		if( _curExpRate < _tgtExpRate )
		{	// SE再生
			SoundManager.GetSePlayer().PlaySE("SE_EXP_UP", 1.0f, true );
		}

		// 次のレベルまでの経験値
		if( _battleEarnings.expToNext < 0 )
		{
			// A negative exp-to-next is shown as MAX.
			_expToNext.text = "[FFFF00]MAX[-]";
		}
		else
		{
			// {0,5} right-aligns the number in five characters.
			_expToNext.text = Localization.instance.Get("ID_UI_GOINGTO") + string.Format( "{0,5}", _battleEarnings.expToNext );
		}

		// お小遣いをセット
		_curGold = _battleEarnings.prevMoney;
		// The target leaves out the bonus gold, which BonusUser adds later, and every COIN_01
		// treasure value, which the treasure stage counts. Example: previous 1000, now 1500, bonus
		// 100 and one coin worth 50 give a target of 1350 and an added amount of 350.
		_tgtGold = _battleEarnings.nowMoney - _battleEarnings.bonus_gold;
		if( _battleEarnings.treasure != null )
		{
			for( int i=0; i < _battleEarnings.treasure.Length; i++ )
			{
				if( _battleEarnings.treasure[i].type == TreasureKind.item
				&&	_battleEarnings.treasure[i].id == (int)ItemCode.COIN_01 )
				{	// お小遣い除外
					_tgtGold -= _battleEarnings.treasure[i].val;
				}
			}
		}
		_addGold = _tgtGold - _curGold;
		// "#,0" groups thousands with separators.
		_getGold.text = StrFormat.Replace( Localization.instance.Get("ID_UI_ACQUISITION_GOLD"), new string[]{ _addGold.ToString("#,0") } );
		_currentGold.text = _curGold.ToString("#,0") + "G";
	}

	/// <summary>
	/// ユーザ経験値
	/// </summary>
	void ExecExpUser()
	{
		// Advances the exp by speed times frame time until it reaches the target, then pauses one
		// second with exp-to-next shown before going to the bonuses.
		if( _curExpRate < _tgtExpRate )
		{	// 経験値ゲージ演出
			float deltaTime = Time.deltaTime;
			float toNext = _expAddSpeed * deltaTime;
			float p = _curExpRate;
			_curExpRate += toNext;
			// Also ends the fill when a real frame adds nothing, as when the step is below float
			// precision; a zero-length frame does not end it.
			if( _curExpRate >= _tgtExpRate
			||	( Mathf.Abs(deltaTime) > float.Epsilon && ( Mathf.Abs(toNext) < float.Epsilon || p == _curExpRate )) )
			{	// 次のレベルまでの経験値が変化なければ止める
				_curExpRate = _tgtExpRate;

				// 演出完了
				_counter = 1.0f;

				// SE停止
				SoundManager.GetSePlayer().Stop("SE_EXP_UP");
			}

			// ゲージをセット
			_gageSprite.fillAmount = _curExpRate - (int)_curExpRate;
		}
		else
		{	// 次のレベルまでの経験値表示
			_nullExpToNext.SetActive( true );

			// カウンタを減らして、ボーナスへ
			_counter -= Time.deltaTime;
			if( _counter <= 0.0f )
			{
				InitBonusUser();
			}
		}
	}

	/// <summary>
	/// ユーザ経験値スキップ
	/// </summary>
	void SkipExpUser()
	{
		// The first tap completes the gauge and stops the sound, and a later tap ends the
		// one-second wait.
		if( _curExpRate < _tgtExpRate )
		{
			_curExpRate = _tgtExpRate;
			_counter = 1.0f;

			// SE停止
			SoundManager.GetSePlayer().Stop("SE_EXP_UP");

			// ゲージをセット
			_gageSprite.fillAmount = _curExpRate - (int)_curExpRate;
		}
		else
		{
			_counter = 0.0f;
		}
	}

	/// <summary>
	/// ユーザボーナス
	/// </summary>
	void InitBonusUser()
	{
		// Starts at step 0 with no wait.
		_state = ResultDispState.BonusUser;
		_counter = 0;
		_step = 0;
	}

	/// <summary>
	/// ユーザボーナス
	/// </summary>
	void ExecBonusUser()
	{
		// ワンステップごとに時間を止める
		if( _counter > 0.0f )
		{
			// Each step sets a pause that must run out before the next step runs.
			_counter -= Time.deltaTime;
		}
		else
		{
			// Steps 0 to 2 reveal the three bonuses with 0.3, 0.3 and 0.5 second pauses. Step 3
			// adds bonus gold to the target, step 4 starts the looping sound, step 5 counts the
			// gained gold up, and step 6 hands over to GoldUser.
			switch( _step )
			{
				case 0:
					if( _battleEarnings.bonus.t )
					{	// ON
						_bonusObjectOn[0].SetActive( true );
						_bonusObjectOff[0].SetActive( false );
						_bonusTitle[0].color = Color.white;
						_bonusTweener[0].enabled = true;
						SoundManager.GetSePlayer().PlaySE("SE_RESULT_BONUS");
						_bonus_cnt++;
					}
					else
					{	// OFF
						_bonusObjectOn[0].SetActive( false );
						_bonusObjectOff[0].SetActive( true );
						_bonusTitle[0].color = Color.gray;
					}
					_counter = 0.3f;
					_step++;
					break;
				case 1:
					if( _battleEarnings.bonus.d )
					{	// ON
						_bonusObjectOn[1].SetActive( true );
						_bonusObjectOff[1].SetActive( false );
						_bonusTitle[1].color = Color.white;
						_bonusTweener[1].enabled = true;
						SoundManager.GetSePlayer().PlaySE("SE_RESULT_BONUS");
						_bonus_cnt++;
					}
					else
					{	// OFF
						_bonusObjectOn[1].SetActive( false );
						_bonusObjectOff[1].SetActive( true );
						_bonusTitle[1].color = Color.gray;
					}
					_counter = 0.3f;
					_step++;
					break;
				case 2:
					if( _battleEarnings.bonus.s )
					{	// ON
						_bonusObjectOn[2].SetActive( true );
						_bonusObjectOff[2].SetActive( false );
						_bonusTitle[2].color = Color.white;
						_bonusTweener[2].enabled = true;
						SoundManager.GetSePlayer().PlaySE("SE_RESULT_BONUS");
						_bonus_cnt++;
					}
					else
					{	// OFF
						_bonusObjectOn[2].SetActive( false );
						_bonusObjectOff[2].SetActive( true );
						_bonusTitle[2].color = Color.gray;
					}
					_counter = 0.5f;
					_step++;
					break;
				case 3:
					_tgtGold += _battleEarnings.bonus_gold;
					_goldAddSpeed = _battleEarnings.bonus_gold / 1.0f; // 1秒で動く
					// With no bonus gold or no base gain, the percent and count-up steps are
					// passed over and the screen goes to step 6 at once.
					if( _battleEarnings.bonus_gold > 0
					&&	_addGold > 0 )
					{
						// Thirty percent per active bonus, plus ten when all three are on: 30, 60
						// or 100.
						int bonus_per = 30 * _bonus_cnt + ( _bonus_cnt == 3 ? 10 : 0 );
						_bonusUpText.text = bonus_per.ToString() + "%UP!";
						_bonusUpObject.SetActive( true );
						SoundManager.GetSePlayer().PlaySE("SE_RESULT_BONUS_PERCENT");
						_counter = 0.5f;
						_step++;
					}
					else
					{
						_counter = 0.0f;
						_step = 6;
					}
					break;
				case 4:
					SoundManager.GetSePlayer().PlaySE("SE_MONEY_COUNT", 1.0f, true );	// SE再生
					_step++;
					break;
				case 5:
					// Adds at least 1 per frame, so it finishes even at low speed; it counts from
					// the base gain up to the base plus bonus.
					_addGold += Mathf.Max( 1, (int)( _goldAddSpeed * Time.deltaTime ) );
					if( _addGold >= _tgtGold - _curGold )
					{
						_addGold = _tgtGold - _curGold;
						SoundManager.GetSePlayer().Stop("SE_MONEY_COUNT");		// SE停止
						_counter = 1.0f;
						_step++;
					}
					_getGold.text = StrFormat.Replace( Localization.instance.Get("ID_UI_ACQUISITION_GOLD"), new string[]{ _addGold.ToString("#,0") } );
					break;
				case 6:
					// Speed chosen so the total label reaches the target in about one second.
					_goldAddSpeed = ( _tgtGold - _curGold ) / 1.0f; // 1秒で動く
					InitGoldUser();
					break;
			}
		}
	}

	/// <summary>
	/// ユーザボーナススキップ
	/// </summary>
	void SkipBonusUser()
	{
		// In step 5, jumping _addGold to the total lets the next step-5 frame clamp it, stop the
		// sound and move on.
		_counter = 0.0f;
		if( _step == 5
		&&	_addGold < _tgtGold - _curGold )
		{
			_addGold = _tgtGold - _curGold;
		}
	}

	/// <summary>
	/// ゴールド
	/// </summary>
	void InitGoldUser()
	{
		// 初期化
		_state = ResultDispState.GoldUser;
		_counter = 1.0f;

		// The counting sound plays only when there is gold to count.
		if( _curGold < _tgtGold )
		{	// SE再生
			SoundManager.GetSePlayer().PlaySE("SE_MONEY_COUNT", 1.0f, true );
		}
	}

	/// <summary>
	/// ゴールド
	/// </summary>
	void ExecGoldUser()
	{
		if( _curGold < _tgtGold )
		{	// ゴールド演出
			// Steps at least 1 gold per frame and clamps at the target.
			_curGold += Mathf.Max( 1, (int)( _goldAddSpeed * Time.deltaTime ) );
			if( _curGold >= _tgtGold )
			{
				_curGold = _tgtGold;

				// 演出完了
				_counter = 1.0f;

				// SE停止
				SoundManager.GetSePlayer().Stop("SE_MONEY_COUNT");
			}

			// ゴールド
			_currentGold.text = _curGold.ToString("#,0") + "G";
		}
		else
		{
			// カウンタを減らして、レベルアップ(ユーザ)へ
			_counter -= Time.deltaTime;
			if( _counter <= 0.0f )
			{
				InitLvUpUser();
			}
		}
	}

	/// <summary>
	/// ゴールドスキップ
	/// </summary>
	void SkipGoldUser()
	{
		// The first tap shows the final gold, and a later tap ends the one-second wait.
		if( _curGold < _tgtGold )
		{
			_curGold = _tgtGold;
			_counter = 1.0f;

			// SE停止
			SoundManager.GetSePlayer().Stop("SE_MONEY_COUNT");

			// ゴールド
			_currentGold.text = _curGold.ToString("#,0") + "G";
		}
		else
		{
			_counter = 0.0f;
		}
	}

	/// <summary>
	/// レベルアップ(ユーザ)
	/// </summary>
	void InitLvUpUser()
	{
		// レベルが上がったかどうかで分岐
		if( _battleEarnings.prevLv != _battleEarnings.nowLv )
		{
			// 各種作用
			_nullResultPlate.SetActive( false );
			_nullResultPanel[0].SetActive( false );

			// 初期化
			_state = ResultDispState.LvUpUser;

			// レベルアップ(ユーザ)
			GameObject obj = NGUITools.AddChild( gameObject, Resources.Load("2D/Prefab/Common/Panel_LvUpUser") as GameObject );
			// The level-up panel is shown only when the user level changed; ExecLvUpUser waits for
			// it, and taps cannot skip it.
			_lvUpUser = obj.GetComponent<PanelLvUpUser>();
			_lvUpUser.SetLevelUpInfo( _battleEarnings );

			return;
		}

		// No level change, so go on to the treasure stage.
		InitOpenTreasure();
	}

	/// <summary>
	/// レベルアップ(ユーザ)
	/// </summary>
	void ExecLvUpUser()
	{
		// Once the panel reports done, it is destroyed and the treasure stage begins.
		if( _lvUpUser.IsDone() )
		{
			Destroy( _lvUpUser.gameObject );
			_lvUpUser = null;

			InitOpenTreasure();
		}
	}

	/// <summary>
	/// 開宝箱
	/// </summary>
	void InitOpenTreasure()
	{
		// 経験値クリア
		PlayerManager.Get().ClearExperience();
		// Experience is cleared on every entry, even when there are no treasures, in which case
		// the state goes straight to Done.
		if( _battleEarnings.treasure != null
		&&	_battleEarnings.treasure.Length > 0 )
		{
			// 初期化
			_state = ResultDispState.OpenTreasure;

			// 各種作用
			_nullResultPlate.SetActive( false );
			_nullHelperPlate.SetActive( false );
			_nullResultPanel[0].SetActive( false );
			_nullResultPanel[1].SetActive( true );

			// 宝箱生成
			_curGold = _battleEarnings.nowMoney;
			// The label starts at current money minus each coin treasure and counts up to current
			// money. Example: 1500 with one coin worth 50 counts from 1450 to 1500.
			_tgtGold = _curGold;
			int num = _battleEarnings.treasure.Length;
			// Up to three boxes are spaced 280 apart at full scale, and four or more are spaced
			// 250 apart at 0.8 scale, centred on x = 0. Example: three boxes give x = -280, 0,
			// 280, and four give -375, -125, 125, 375.
			float rate = ( num < 4 ) ? 280f : 250f;	// 間隔
			float offset = ( num - 1 ) * 0.5f * rate; // オフセット
			Vector3 tgt_scale = ( num < 4 ) ? Vector3.one : new Vector3( 0.8f, 0.8f, 0.8f ); // 個数で変わる
			_treasure = new ItemTreasureBox[num];
			for( int i=0; i < num; i++ )
			{
				GameObject obj = NGUITools.AddChild( gameObject, Resources.Load("2D/Prefab/Common/Panel_TreasureBox") as GameObject );
				Transform trans = obj.transform;
				trans.localPosition = new Vector3( rate * i - offset, 70, -10 );
				trans.localScale = tgt_scale;

				_treasure[i] = obj.GetComponent<ItemTreasureBox>();
				// Asserts that no treasure entry has the gold kind.
				DebugUtils.Assert( _battleEarnings.treasure[i].type != TreasureKind.gold, Localization.instance.Get("ID_DEBUG_DROP_GOLD_NOT") );
				_treasure[i].Initialize( _battleEarnings.treasure[i] );
				if( _battleEarnings.treasure[i].type == TreasureKind.item
				&&	_battleEarnings.treasure[i].id == (int)ItemCode.COIN_01 )	// お小遣い
				{
					_curGold -= _battleEarnings.treasure[i].val;
				}
				// Each box starts 0.15 seconds after the one before.
				_treasure[i].StartAnimation( 0.15f * i );
			}
			_treasureGold.text = _curGold.ToString("#,0") + "G";
			_goldAddSpeed = ( _tgtGold - _curGold ) / 1.0f; // 1秒で動く
			_counter = 1.0f;
		}
		else
		{
			_state = ResultDispState.Done;
		}
	}

	/// <summary>
	/// 開宝箱
	/// </summary>
	void ExecOpenTreasure()
	{
		// Waits for every box animation to end, then a one-second countdown, then destroys the
		// boxes and starts the gold count.
		bool all_end = true;
		for( int i=0; i < _treasure.Length; i++ )
		{
			if( !_treasure[i].IsAnimationEnd() )
			{
				all_end = false;
			}
		}
		if( all_end )
		{
			_counter -= Time.deltaTime;
			if( _counter <= 0.0f )
			{
				for( int i=0; i < _treasure.Length; i++ )
				{
					Destroy( _treasure[i].gameObject );
					_treasure[i] = null;
				}
				InitGoldTreasure();
			}
		}
	}

	/// <summary>
	/// 開宝箱スキップ
	/// </summary>
	void SkipOpenTreasure()
	{
		// Only finishes the box animations; the one-second countdown still runs afterwards.
		for( int i=0; i < _treasure.Length; i++ )
		{
			if( !_treasure[i].IsAnimationEnd() )
			{
				_treasure[i].SkipAnimation();
			}

		}
	}

	/// <summary>
	/// 獲得ゴールド
	/// </summary>
	void InitGoldTreasure()
	{
		// 初期化
		_state = ResultDispState.GoldTreasure;
		_counter = 1.0f;

		if( _curGold < _tgtGold )
		{	// SE再生
			SoundManager.GetSePlayer().PlaySE("SE_MONEY_COUNT", 1.0f, true );
		}
	}

	/// <summary>
	/// 獲得ゴールド
	/// </summary>
	void ExecGoldTreasure()
	{
		// Counts the coin gold up at least 1 per frame, then waits one second before Done.
		if( _curGold < _tgtGold )
		{	// ゴールド演出
			_curGold += Mathf.Max( 1, (int)( _goldAddSpeed * Time.deltaTime ) );
			if( _curGold >= _tgtGold )
			{
				_curGold = _tgtGold;

				// 演出完了
				_counter = 1.0f;

				// SE停止
				SoundManager.GetSePlayer().Stop("SE_MONEY_COUNT");
			}

			// ゴールド
			_treasureGold.text = _curGold.ToString("#,0") + "G";
		}
		else
		{
			// カウンタを減らして、完了へ
			_counter -= Time.deltaTime;
			if( _counter <= 0.0f )
			{
				// Done is final: Update and taps ignore it, and IsDone reports true.
				_state = ResultDispState.Done;
			}
		}
	}

	/// <summary>
	/// 獲得ゴールドスキップ
	/// </summary>
	void SkipGoldTreasure()
	{
		if( _curGold < _tgtGold )
		{
			_curGold = _tgtGold;
			_counter = 1.0f;

			// SE停止
			SoundManager.GetSePlayer().Stop("SE_MONEY_COUNT");

			// ゴールド
			_treasureGold.text = _curGold.ToString("#,0") + "G";
		}
		else
		{
			_counter = 0.0f;
		}
	}

	/// <summary>
	/// 結果をセット
	/// </summary>
	public void SetResult( daBattleEarning earning, bool timeup )
	{
		// 結果受け取り
		_battleEarnings = earning;

		// タイムアップ状態を保存
		_isTimeUp = timeup;

		// 結果画面シーケンス演出有り無し
		int get_gold_found_others = _battleEarnings.nowMoney - _battleEarnings.prevMoney;
		// Gold gained apart from coin treasures. Example: previous 1000, now 1050 and one coin
		// worth 50 give 0.
		if( _battleEarnings.treasure != null )
		{
			for( int i=0; i < _battleEarnings.treasure.Length; i++ )
			{
				if( _battleEarnings.treasure[i].type == TreasureKind.item
				&&	_battleEarnings.treasure[i].id == (int)ItemCode.COIN_01 )
				{	// お小遣い除外
					get_gold_found_others -= _battleEarnings.treasure[i].val;
				}
			}
		}
		// The result sequence runs if exp or non-coin gold was gained; otherwise only the friend
		// step and the treasure boxes remain.
		if( _battleEarnings.exp > 0
		||	get_gold_found_others > 0 )
		{
			// EXPかゴールド変動があればシーケンス演出有り
			_enableResultSeq = true;
		}

		// 初期化
		InitInit();
	}

	/// <summary>
	/// 完了確認
	/// </summary>
	public bool IsDone()
	{
		// True once the treasure gold stage ends, or at once when there were no treasures.
		return ( _state == ResultDispState.Done );
	}

	/// <summary>
	/// ヘルパー誘い申請開始
	/// </summary>
	public void SetStartReqFriend()
	{
		// Lets ExecReqFriendPre open the friend dialog on its next frame.
		_pauseReqFriend = false;
	}
}
