/*
 * Runs the logo intro on a timer: for 0.8 s the alpha tween plays, then the tween stops, the
 * texture is forced to opaque white and DoneFadeLogo is called on _appInit. SetFinishLogo follows
 * after a further 1 s hold.
 */
using UnityEngine;

public class PanelDorbetorLogo : MonoBehaviour {
	public AppInit _appInit;
	public TweenAlpha _tweenLogo;

	private float _counter;
	private bool _isLogoDone;

	private void Awake()
	{
		_tweenLogo.gameObject.SetActive(false);
		_counter = 0;
		_isLogoDone = false;
	}

	private void Start()
	{
		_tweenLogo.gameObject.SetActive(true);
		_tweenLogo.Play(true);

		_isLogoDone = false;
		_counter = .8f; //로고 점점 커지는 시간
	}

	private void Update()
	{
		if(_counter < 0)
			return;

		_counter -= Time.deltaTime;

		if(_isLogoDone)
		{
			if(_counter <= 0)
				_appInit.SetFinishLogo();
		}
		else
		{
			if(_counter <= 0)
			{
				_tweenLogo.enabled = false;

				UITexture _tex = _tweenLogo.gameObject.GetComponent<UITexture>();
				if(_tex != null)
				{
					_tex.color = Color.white;
				}

				_appInit.DoneFadeLogo();
				_isLogoDone = true;
				_counter = 1f; // 로고 고정 시간
			}
		}
	}

	/// <summary>
	/// If a forward tween finishes before the timer, this ends the fade early and starts the 1 s
	/// hold; the _isLogoDone check keeps DoneFadeLogo from reaching _appInit twice.
	/// </summary>
	private void DoneFadeLogo()
	{
		if(_isLogoDone)
			return;

		if(_tweenLogo.direction == AnimationOrTween.Direction.Forward)
		{
			_appInit.DoneFadeLogo();
			_isLogoDone = true;
			_counter = 1;
		}
	}
}
