/*
 * Drives a gacha effect as a small per-frame state machine. A touch animation plays first, then
 * the effect object is shown. Once the effect clip passes its end mark, the state waits for
 * playback to stop and then silences all sound effects. A finger tap during the effect phase jumps
 * the clip straight to that mark. Callers poll IsEffectEnd, which turns true only after the final
 * step.
 */
using UnityEngine;

/// <summary>
/// ガチャエフェクト画面
/// </summary>
public class PanelGachaEffect : MonoBehaviour
{
	//===============================================================
	/// <summary>
	///処理EffectState
	//===============================================================
	private enum EffectState
	{
		TouchEffect = 0,
		GachaEffect,
		Fade,
		Max
	}
	
	public GameObject _nullGachaTouch;
	public GameObject _nullGachaEffect;
	public Animation _animEffect;

	private EffectState _effectState;
	private Animation _animTouch;
	private AnimationState _animState;

	/// <summary>
	/// 初期化処理
	/// </summary>
	void Start()
	{
		_animTouch = _nullGachaTouch.animation;
		// The effect clip's state is cached so that Update can read its playback time and the tap
		// handler can set it.
		_animState = _animEffect["GachaAuthor01"];
		_nullGachaTouch.SetActive(true);
		_nullGachaEffect.SetActive(false);
		_animTouch.Play();
		SoundManager.GetSePlayer().PlaySE("SE_GACHA_01");
		
		_effectState = EffectState.TouchEffect;
	}

	/// <summary>
	/// 毎フレーム毎の処理
	/// </summary>
	void Update()
	{
		switch (_effectState)
		{
		case EffectState.TouchEffect:
			if (!_animTouch.isPlaying)
			{
				_animTouch.Stop();
				_nullGachaTouch.SetActive(false);
				_nullGachaEffect.SetActive(true);
				_effectState = EffectState.GachaEffect;
			}
			break;

		// Moving to Fade at time 3.9, rather than waiting here for playback to stop, lets Fade
		// detect the clip's actual end; the tap handler seeks to the same mark.
		case EffectState.GachaEffect:
			// エフェクトの終了直前なら終了フラグを立てる
			if (_animState.time >= 3.9f)
			{
				_effectState = EffectState.Fade;
			}
			break;

		case EffectState.Fade:
			if (!_animEffect.isPlaying)
			{
				SoundManager.GetSePlayer().StopAll();
				_effectState = EffectState.Max;
			}
			break;
		}
	}
	
	/// <summary>
	/// アクティブ化時に呼ばれる処理
	/// </summary>
	void OnEnable(){
		// The tap handler is subscribed here and removed in OnDisable, so taps are handled only
		// while the panel is enabled.
		FingerGestures .OnFingerTap += GachaEffect_OnFingerTap;
	}
	
	/// <summary>
	/// 非アクティブ化時に呼ばれる処理
	/// </summary>
	void OnDisable(){
		_animEffect.Stop();
		FingerGestures.OnFingerTap -= GachaEffect_OnFingerTap;
	}

	//===============================================================
	/// <summary>
	///処理IsEffectEnd
	///  戻り値:エフェクト再生完了しているか
	//===============================================================
	public bool IsEffectEnd()
	{
		return (_effectState == EffectState.Max);
	}

	/// <summary>
	/// タップでエフェクトスキップ処理
	/// </summary>
	private void GachaEffect_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		switch (_effectState)
		{
		case EffectState.GachaEffect:
			_animState.time = 3.9f;
			_effectState = EffectState.Fade;
			break;
		}
	}
}
