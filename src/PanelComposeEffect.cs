/*
 * Plays the compose animation and then the experience gauge fill for the base card. StartEffect
 * lays out face-down material cards by rarity and starts the mixing animation. Once IsEffectDone
 * reports the animation finished, StartResult takes the level info from before and after. From
 * there, Update runs a small state machine: it waits for the gauge intro, fills the gauge over
 * time, wraps it at each level up and stops at the final rate. StopEffect and StopResult jump
 * either stage straight to its end state.
 */
using UnityEngine;
using MultiLang;

public class PanelComposeEffect : MonoBehaviour
{
	//------------
	// Public
	//------------
	//エフェクト専用オブジェクト(コライダー無効化することで、押せない状態にしている)
	public GameObject _nullCardEffect;			// カード合成エフェクト用オブジェクト
	public UITexture _baseCardTex;				// 合成ベースのカード(エフェクト中は表示しない)
	public UITexture[] _resourceCardTex;		// 合成素材　(エフェクト中は＋そのレアリティのと置き変わってる演出をする
	public GameObject _nullParticle;			// カードマーブル
	public GameObject _nullSuccessEffect;		// カード成功演出
	public GameObject _nullLvUpEffect;			// レベルアップ・MAX
	public GameObject _nullExpGage;				// Expの加算演出
	public UIFilledSprite _expGage;					// 経験値ゲージ
	public UILabel _expRate;						// 経験値％テキスト

	//------------
	// Private
	//------------
	private CharaLvInfo _resultInfo = null;
	private CharaLvInfo _preInfo = null;
	/// <summary>
	/// Gauge fill per second, where 1.0 is one full gauge.
	/// </summary>
	private float _expAddSpeed;             // 秒間に増える割合	
	private float _finalRate;               // 最終的な経験値ゲージ
	/// <summary>
	/// Number of times the gauge still has to reach full; Update counts it down.
	/// </summary>
	private int _gageLoopCnt;               //経験値ゲージ、ループ回数
	/// <summary>
	/// Total gain shown in the percent label, in whole gauges; it climbs toward _totalChangedRate.
	/// </summary>
	private float _curRate;
	private float _totalChangedRate;


	//演出のステップ
	private EffectState _state;             // 現在の状態
	private enum EffectState
	{
		CardMix = 0 ,       //合成
		SetExpGage ,        //経験値ゲージ演出開始
		UpdateGage ,        //経験値ゲージ演出更新
		ResetGage ,         //ゲージMAX状態から、数値演出終了前にゲージを再初期化
		Max
	};

	// 成功パターンの再生するアニメーション名
	private string _successAnimName;

	//---------------------------------------------------------------
	// Method
	//---------------------------------------------------------------

	// 初期化处理
	private void Awake()
	{
		_nullCardEffect.SetActive( false );
		_nullParticle.SetActive( false );
		_nullSuccessEffect.SetActive( false );
		_nullExpGage.SetActive( false );
		// Max means idle or finished: Update does nothing in it and IsResultDone reports true.
		_state = EffectState.Max;
		_resultInfo = null;
		_preInfo = null;
	}

	// エフェクト開始時にメインカードのテクスチャをセットする
	public void SetCardTexture( Texture2D baseCardTex )
	{
		// Kept hidden until StartEffect, which enables it only when a texture was given.
		_baseCardTex.enabled = false;
		_baseCardTex.mainTexture = baseCardTex;
	}
	

	// 更新処理
	private void Update()
	{
		if( _state == EffectState.Max ) return;

		// CardMix has no case; StartResult moves the state on to SetExpGage or Max.
		switch( _state )
		{
		// 経験値ゲージ演出の終了待ち
		case EffectState.SetExpGage:
			if( ! _nullExpGage.animation.isPlaying )
			{
				_state = EffectState.UpdateGage;

				// 経験値加算SEの再生
				SoundManager.GetSePlayer().PlaySE( "SE_EXP_UP" , 1.0f , true );
			}
			break;

		// 経験値加算演出
		case EffectState.UpdateGage:
		{
			// 時間を使った加算
			float amount = _expGage.fillAmount + ( _expAddSpeed * Time.deltaTime ) ;

			// レベルアップなどゲージがループする場合
			if( _gageLoopCnt > 0 )
			{
				if( amount >= 1.0f )
				{
					amount = 1.0f;
					_gageLoopCnt--;
					if( _gageLoopCnt == 0 && _resultInfo.lv == _resultInfo.maxlv )
					{
						SetLvUpEffect( true );
						_state = EffectState.Max;

						// ゲージ加算終了なので停止
						SoundManager.GetSePlayer().Stop( "SE_EXP_UP" );
					}
					else
					{
						SetLvUpEffect( false );
						_state = EffectState.ResetGage;
					}
				}
			}
			else if( amount > _finalRate )
			{
				// On the last gauge, filling stops exactly at the final rate.
				amount = _finalRate;
				_state = EffectState.Max;

				// ゲージ加算終了なので停止
				SoundManager.GetSePlayer().Stop( "SE_EXP_UP" );
			}

			// The label follows total gain, not the gauge: each frame adds the gauge's rise, and
			// on finish it snaps to _totalChangedRate. The drop to zero in ResetGage is never
			// subtracted.
			float befAmount = _expGage.fillAmount;
			_expGage.fillAmount = amount;

			// 演出が終わったら、最終値以上にどうか防止的な処理
			if( _state == EffectState.Max ){ _curRate = _totalChangedRate; } 
			else							{ _curRate += ( amount - befAmount ); }

			int per = Mathf.FloorToInt( _curRate * 100 );
			_expRate.text = per.ToString() + " %";
		} break;

		// 経験値ゲージリセット
		case EffectState.ResetGage:

			_expGage.fillAmount = 0;
			_state = EffectState.UpdateGage;
			break;
		}
	}
	
	// アニメーションの開始
	public void StartEffect()
	{
		if( _baseCardTex.mainTexture != null )
		{
			_baseCardTex.enabled = true;
		}
		else
		{
			_baseCardTex.enabled = false;
		}

		// リソースカードの色を決める
		Texture2D[]	listTex= new Texture2D[3];
		// One slot per rarity index, so each card-back texture loads once even when several
		// materials share a rarity; GetRarityIndex must return 0 to 2.
		for( int i = 0 ; i < 3 ; ++i ){ listTex[ i ] = null; }

		int nIndex = 0;
		for( int i = 0 ; i < _resourceCardTex.Length ; ++i )
		{
			// カードテクスチャ
			_resourceCardTex[ i ].enabled = false;
			// Slots beyond the material count stay disabled.
			if( i >= SeqComposeResult._resourceCharaNum )
			{
				continue;
			}

			nIndex = CardInfo.GetRarityIndex( SeqComposeResult._resourceCharaRarity[ i ] );

			if( listTex[ nIndex ] == null )
			{
				// Example: rarity index 1 loads card_reverse_v00_01.
				string logoName = string.Format( "2D/Texture/Card/card_reverse_v00_{0:D2}" , nIndex );
				listTex[ nIndex ] = Resources.Load( logoName ) as Texture2D;
			}
			
			_resourceCardTex[ i ].mainTexture = listTex[ nIndex ];

			_resourceCardTex[ i ].enabled = true;
		}

		// 合成SEの開始
		SoundManager.GetSePlayer().PlaySE( "SE_GOUSEI_01" );

		_nullCardEffect.SetActive( true );
		_nullParticle.SetActive( true );
		_state = EffectState.CardMix;
	}

	// アニメーションの停止
	public void StopEffect()
	{
		_nullCardEffect.animation.Stop();
		// Sampling at the clip's length leaves the objects in their final pose.
		_nullCardEffect.SampleAnimation( _nullCardEffect.animation.clip , _nullCardEffect.animation.clip.length );

		// 合成SEの停止
		SoundManager.GetSePlayer().Stop( "SE_GOUSEI_01" );
	}

	// 演出の終了判定
	public bool IsEffectDone()
	{
		return ( _nullCardEffect.animation.isPlaying == false );
	}

	// 演出の開始
	public void StartResult( CharaLvInfo before , CharaLvInfo after )
	{
		_preInfo = before;
		_resultInfo = after;

		_expGage.fillAmount = before.expRate;
		_finalRate = after.expRate;
		_curRate = 0;

		// 最終的な経験値ゲージの値を計算
		int add = after.lv - before.lv;
		float toalRate = (float)add + _finalRate;
		_totalChangedRate = toalRate - before.expRate;

		// 上昇スピードとゲージ上昇回数の計算
		_expAddSpeed = _totalChangedRate / 2.5f;
		// The fill takes 2.5 seconds unless the change exceeds 5 gauges, when the cap makes it
		// take longer.
		if( _expAddSpeed > 2.0f ){ _expAddSpeed = 2.0f; }	// 合成時の経験値ゲージの初期の増加速度
		_gageLoopCnt = (int)toalRate;

		// 上昇値がある場合は、演出開始
		if( _expAddSpeed > 0.0f )
		{
			if( DataManager.user.player.composeInfo.successMode > 0 ) { _successAnimName = "CardMix_Success02"; }
			else { _successAnimName = "CardMix_Success01"; }

			_nullSuccessEffect.SetActive( true );
			_nullSuccessEffect.animation.Play( _successAnimName );

			_nullExpGage.SetActive( true );
			_nullExpGage.animation.Play();

			_state = EffectState.SetExpGage;
		}
		else
		{
			_state = EffectState.Max;
		}
	}

	// 演出の停止
	public void StopResult()
	{
		// SEの停止
		SoundManager.GetSePlayer().StopAll();

		// アニメーションの停止と経験値ゲージをアニメ終了状態にする
		_nullSuccessEffect.animation.Stop();
		AnimationClip clip = _nullSuccessEffect.animation.GetClip( _successAnimName );
		_nullSuccessEffect.SampleAnimation( clip , clip.length );

		_nullExpGage.animation.Stop();
		clip = _nullExpGage.animation.clip;
		_nullExpGage.SampleAnimation( clip , clip.length );

		int per = Mathf.FloorToInt( _totalChangedRate * 100 );
		_expRate.text = per.ToString() + " %";

		// At max level, the gauge shows full and the max logo appears if a loop was still pending.
		// Otherwise the gauge shows the final rate, and a level-up logo appears if levels were
		// gained and loops remained.
		if( _resultInfo.lv == _resultInfo.maxlv )
		{
			if( _gageLoopCnt > 0 )
			{
				SetLvUpEffect( true );
			}
			
			_expGage.fillAmount = 1.0f;
		}
		else
		{
			if( _gageLoopCnt > 0 && _resultInfo.lv > _preInfo.lv )
			{
				SetLvUpEffect( false );
			}
			
			_expGage.fillAmount = _finalRate;
		}

		_state = EffectState.Max;
	}

	// 演出終了判定
	public bool IsResultDone()
	{
		return ( _state == EffectState.Max );
	}

	// レベルアップエフェクトの生成
	private void SetLvUpEffect( bool isLvMax )
	{
		// Each call adds a new logo instance under _nullLvUpEffect and destroys it when its clip
		// ends; only the first UISprite found is swapped.
		GameObject obj = NGUITools.AddChild( _nullLvUpEffect , Resources.Load( "2D/Prefab/Compose/Null_Logo_LvUP" ) as GameObject );
		UISprite[] sprites = obj.GetComponentsInChildren<UISprite>();

		// スプライトを入れ替える
		string sptName;
		if( isLvMax )
		{
			sptName = "CardMix_gui_LvMAX";
		}
		else
		{
			sptName = "CardMix_gui_LvUP";
		}
		sprites[ 0 ].spriteName = sptName;
		sprites[ 0 ].MakePixelPerfect();

		Destroy( obj , obj.animation.clip.length );
	}
}
