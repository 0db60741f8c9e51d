/*
 * Shows the casino result for a run. SetResult ranks the play time against the reward's gold and
 * silver thresholds, formats the time, and sets the sprites, effect, animation and sound for that
 * rank; it also shows the new-record marker when the time beats the best. Taps are handled only
 * while the component is enabled, and they skip the running animations to their end. Once no rank
 * animation is playing and more than two seconds have passed, a tap sets the flag that IsDone
 * reports, so a caller polling IsDone can move on.
 */
using UnityEngine;

public class PanelResultCasino : MonoBehaviour {

	public UILabel			_timeText;
	public UILabel			_labelText;
	public UISprite			_rankSprite;
	public UISprite			_rankSpriteEff;
	public UISprite			_rouletteSpriteA;
	public UISprite			_rouletteSpriteB;
	public UISprite			_rouletteSpriteC;
	public UISprite			_rouletteSpriteD;
	public GameObject		_rouletteEffectGold;
	public GameObject		_rouletteEffectSilver;

	public Animation		_animNode;
	public Animation		_animNodeResult;
	public GameObject		_newrecText;
	public GameObject		_newrecEffect;
	public GameObject		_touchScreen;

	/// <summary>
	/// Cleared in Awake and set only by OnFingerTap; IsDone exposes it.
	/// </summary>
	private	bool			_bDone;
	private	int				_playTime;
	private	RouletteType	_RouletteType;
	/// <summary>
	/// Grows every frame in Update and is never reset. Both the tap prompt and the finishing
	/// condition in OnFingerTap wait for it to pass 2 seconds.
	/// </summary>
	private	float			_sceneTimer		= 0f;


	/// <summary>
	/// OnDisable removes the same handler, so a disabled panel gets no taps.
	/// </summary>
	void OnEnable () 
	{
		FingerGestures.OnFingerTap	+= OnFingerTap;
	}

	void OnDisable () 
	{
		FingerGestures.OnFingerTap	-= OnFingerTap;
	}

	public void Awake()
	{
		_bDone	= false;
	}

	enum RouletteType
	{
		kGold,
		kSilver,
		kBronze,
	}

	internal void SetResult( CasinoRewardData reward, int playTime, int bestTime )
	{
		// Hidden here; Update shows it again once more than two seconds have passed.
		_touchScreen.SetActive( false );

		_playTime	= playTime;
		// Rank
		_RouletteType	= RouletteType.kBronze;
		if( reward != null )
		{
			if( reward.gold_time >= playTime )
			{
				_RouletteType	= RouletteType.kGold;
			}
			else if( reward.silver_time >= playTime )
			{
				_RouletteType	= RouletteType.kSilver;
			}
			else
			{
				_RouletteType	= RouletteType.kBronze;
			}
		}

		// Clamped only for display, so the whole part never exceeds three digits.
		if( _playTime > 99999 )
		{
			_playTime	= 99999;
		}
		else if( _playTime < 0 )
		{
			_playTime	= 0;
		}

		_newrecText.SetActive( false );
		_newrecEffect.SetActive( false );
		bool beatResult = false;
		// A bestTime of 0 counts as having no previous record. A new record needs a strictly lower
		// time, so equalling the best does not count.
		if( bestTime != 0 && _playTime < bestTime )
		{
			beatResult	= true;
		}

		// The time is held in hundredths. 12345 displays as 123.45, and 5 displays as 0.05 because
		// of the D2 padding.
		int _hour	= _playTime / 100;
		int _second	= _playTime % 100;
		_timeText.text	= string.Format( "通关时间：{0}.{1:D2}", _hour, _second );

		switch( _RouletteType )
		{
		case RouletteType.kGold:
			_labelText.text		= "「金轮盘」挑战！";
			_rankSprite.spriteName		= "TxtGold";
			_rankSpriteEff.spriteName	= "TxtGold";
			_rouletteSpriteA.spriteName	= "ResultIcon1";
			_rouletteSpriteB.spriteName	= "ResultIcon1";
			_rouletteSpriteC.spriteName	= "ResultIcon1";
			_rouletteSpriteD.spriteName	= "ResultIcon1";
			_rouletteEffectGold.SetActive( true );
			if( beatResult )
			{
				_newrecText.SetActive( true );
				_newrecEffect.SetActive( true );
			}
			_animNode.Play("CasinoResultGold");
			SoundManager.GetSePlayer().PlaySE("SE_csn_time_gold");
			break;
		case RouletteType.kSilver:
			_labelText.text		= "挑战「银之轮盘」！";
			_rankSprite.spriteName		= "TxtSilver";
			_rankSpriteEff.spriteName	= "TxtSilver";
			_rouletteSpriteA.spriteName	= "ResultIcon2";
			_rouletteSpriteB.spriteName	= "ResultIcon2";
			_rouletteSpriteC.spriteName	= "ResultIcon2";
			_rouletteSpriteD.spriteName	= "ResultIcon2";
			_rouletteEffectSilver.SetActive( true );
			if( beatResult )
			{
				_newrecText.SetActive( true );
				_newrecEffect.SetActive( true );
			}
			_animNode.Play("CasinoResultSilver");
			SoundManager.GetSePlayer().PlaySE("SE_csn_time_silver");
			break;
		case RouletteType.kBronze:
			_labelText.text		= "挑战「铜之轮盘」！";
			_rankSprite.spriteName		= "TxtBronze";
			_rankSpriteEff.spriteName	= "TxtBronze";
			_rouletteSpriteA.spriteName	= "ResultIcon3";
			_rouletteSpriteB.spriteName	= "ResultIcon3";
			_rouletteSpriteC.spriteName	= "ResultIcon3";
			_rouletteSpriteD.spriteName	= "ResultIcon3";
			if( beatResult )
			{
				_newrecText.SetActive( true );
				_newrecEffect.SetActive( true );
			}
			_animNode.Play("CasinoResultBronze");
			SoundManager.GetSePlayer().PlaySE("SE_csn_time_copper");
			break;
		}
	}

	/// <summary>
	/// A tap first jumps whichever animations are still running to their end. It only finishes the
	/// panel when the rank animation is no longer playing and the two-second delay has passed, so a
	/// tap that skips an animation never also ends the panel.
	/// </summary>
	void OnFingerTap( int fingerIndex, Vector2 fingerPos )
	{
		if( ! _bDone )
		{
			bool result	= false;
			string animName	= string.Empty;
			switch(_RouletteType)
			{
			case RouletteType.kGold:
				animName = "CasinoResultGold";
				break;
			case RouletteType.kSilver:
				animName = "CasinoResultSilver";
				break;
			case RouletteType.kBronze:
				animName = "CasinoResultBronze";
				break;
			}
			if( animName != string.Empty )
			{
				result = _animNode.IsPlaying( animName );
			}

			if( result )
			{
				// Setting the state's time to its length moves playback to the last frame.
				AnimationState animState = _animNode[animName];
				float m_time = animState.length;
				animState.time = m_time;
			}

			bool logo = _animNodeResult.IsPlaying("Result_LogoResult00");
			if( logo ) {
				AnimationState animState = _animNodeResult["Result_LogoResult00"];
				float m_time = animState.length;
				animState.time = m_time;
			}

			if( !result && _sceneTimer > 2.0f )
			{
				_bDone	= true;
			}
		}
	}

	internal bool IsDone()
	{
		return	_bDone;
	}

	public void Update()
	{
		float dt = Time.deltaTime;
		_sceneTimer += dt;
		// The activeSelf check avoids calling SetActive again every frame once the prompt is
		// shown.
		if( _sceneTimer > 2.0f && !_touchScreen.activeSelf ) {
			_touchScreen.SetActive( true );
		}
	}


}
