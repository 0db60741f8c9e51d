/*
 * Fades a UISprite's alpha in or out over a set duration after an optional delay, one step per
 * frame in Update. FadeIn, FadeOut, SetVisible and Hide look up the sprite on first use. Until one
 * of them runs, Update does nothing, because Awake clears the sprite reference.
 */
using UnityEngine;

/// <summary>
/// スプライトのフェードかけるヤツ
/// </summary>
[RequireComponent(typeof(UISprite))]
[AddComponentMenu("NGUI/Custom/SpriteFader")]
public class NGUISpriteFader : MonoBehaviour
{
	UISprite _sprite = null;

	private float _duration;
	private float _delay;
	private float _counter;
	private int _mul;
	private bool _isFading;

	void Awake ()
	{
		_sprite = null;
		_isFading = false;
	}
	void Update ()
	{
		if(_sprite == null || !_isFading)
		{
			return;
		}
		
		if(_delay > 0f)
		{
			_delay -= Time.deltaTime;
			return;
		}
		
		if(_counter >= 0f)
		{
			// Each frame adds deltaTime / duration in the fade direction. With a duration of 0.5
			// and 0.02 s frames, alpha moves 0.04 per frame, about 25 frames in all.
			float dirCounter = _mul * (1f / (_duration / Time.deltaTime));
			_sprite.alpha += dirCounter;
			_counter -= Time.deltaTime;
			// The last frame snaps alpha to exactly 1 or 0, and a finished fade-out also disables
			// the sprite.
			if(_counter <= 0f)
			{
				if(_mul > 0)
				{
					_sprite.alpha = 1.0f;
				}
				else
				{
					_sprite.alpha = 0f;
					_sprite.enabled = false;
				}
				
				_isFading = false;
			}
		}
	}
	
	public void SetVisible()
	{
		if(_sprite == null)
		{
			_sprite = gameObject.GetComponent<UISprite>();
		}
		_sprite.enabled = true;
		_sprite.alpha = 1f;
		_isFading = false;
	}
	public void Hide()
	{
		if(_sprite == null)
		{
			_sprite = gameObject.GetComponent<UISprite>();
		}
		_sprite.enabled = false;
		_isFading = false;
	}

	public void FadeIn(float duration, float delay)
	{
		if(_sprite == null)
		{
			_sprite = gameObject.GetComponent<UISprite>();
		}
		_sprite.enabled = true;
		_sprite.alpha = 0f;

		_duration = duration;
		_delay = delay;
		_counter = duration;
		_mul = 1;
		_isFading = true;
	}
	
	public void FadeOut(float duration, float delay)
	{
		if(_sprite == null)
		{
			_sprite = gameObject.GetComponent<UISprite>();
		}
		
		_sprite.enabled = true;
		_sprite.alpha = 1f;
		_duration = duration;
		_delay = delay;
		_counter = duration;
		_mul = -1;
		_isFading = true;
	}
	public bool IsFading()
	{
		return _isFading;
	}
}
