/*
 * Plays background music through one AudioSource, fetching clips by name from AssetBundleManager.
 * When a clip is not loaded yet, it requests the clip and Update retries it every frame until it
 * arrives. PlayIntroLoop starts the intro unlooped, and Update switches to the looping clip once
 * the source stops. Fades are stepped in Update by interpolating a fade volume, which always
 * reaches the source multiplied by the user volume.
 */
using UnityEngine;

// BGM再生: one looping source; clips come from the "Bundle/BGM" asset bundle and start once loaded.
// Fades move the volume over time; PlayIntroLoop plays the intro once, then the loop.
public class BgmPlayer : MonoBehaviour
{
	private const string BUNDLE_PATH = "Bundle/BGM";

	private AudioSource	_source;
	private string		_playName = string.Empty;	// 再生中(ロード待ちを含む)のBGM
	private string		_waitName = null;			// ロード待ちのクリップ
	private string		_loopName = null;			// イントロ後のループ
	private float		_userBGMVolume = 1f;
	private float		_volume = 1f;
	private float		_fadeFrom;
	private float		_fadeTo;
	private float		_fadeTime;
	/// <summary>
	/// A value below zero means no fade is running; StartFade sets it to 0 and Update adds elapsed
	/// seconds until it reaches _fadeTime.
	/// </summary>
	private float		_fadeCount = -1f;
	private bool		_stopAfterFade;

	private void Awake()
	{
		_source = gameObject.AddComponent<AudioSource>();
		_source.playOnAwake = false;
	}

	// BGMテーブルの読み込み要求
	public void loadBGMTable()
	{
		AssetBundleManager.Get().LoadRequest(typeof(TextAsset), BUNDLE_PATH, "BGMTable");
	}

	public void Play(string name)
	{
		PlayIntroLoop(name, null);
	}

	public void PlayIntroLoop(string intro, string loop)
	{
		// When a loop is given, IsPlaying and GetPlayName report the loop name even while the
		// intro plays.
		_playName = loop ?? intro;
		_loopName = loop;
		// Starting a track cancels any running fade and resets the fade volume to full.
		_fadeCount = -1f;
		_volume = 1f;
		StartClip(intro, loop == null);
	}

	private void StartClip(string name, bool loop)
	{
		_source.Stop();
		_source.loop = loop;
		AudioClip clip = AssetBundleManager.Get().GetObject(typeof(AudioClip), name, null) as AudioClip;
		// Clearing the pending name first means a clip found right away cancels any earlier
		// pending request.
		_waitName = null;
		if (clip == null) {
			_waitName = name;
			AssetBundleManager.Get().LoadRequest(typeof(AudioClip), BUNDLE_PATH, name);
			return;
		}
		_source.clip = clip;
		_source.Play();
	}

	public void Stop()
	{
		_source.Stop();
		_playName = string.Empty;
		_waitName = null;
		_loopName = null;
		_fadeCount = -1f;
	}

	public bool IsPlaying(string name)
	{
		return _playName == name;
	}

	public string GetPlayName()
	{
		return _playName;
	}

	public float GetCurrentVolume()
	{
		return _volume;
	}

	// マナーモード: the device's silent switch
	public bool IsMannerMode()
	{
		return false;
	}

	public void SetUserBGMVolume(float vol)
	{
		_userBGMVolume = vol;
		_source.volume = _volume * _userBGMVolume;
	}

	// 0へフェードアウトして停止
	public void FadeOut(float time)
	{
		StartFade(time, _volume, 0f, true);
	}

	// 0へフェードアウト(stopがfalseなら再生は続ける)
	public void FadeOut(float time, bool stop)
	{
		StartFade(time, _volume, 0f, stop);
	}

	// 指定音量へフェードダウン(再生は続ける)
	public void FadeOut(float time, float volume)
	{
		StartFade(time, _volume, volume, false);
	}

	public void FadeIn(float time)
	{
		StartFade(time, 0f, 1f, false);
	}

	public void FadeIn(float time, float from, float to)
	{
		StartFade(time, from, to, false);
	}

	private void StartFade(float time, float from, float to, bool stop)
	{
		_fadeFrom = from;
		_fadeTo = to;
		_fadeTime = time;
		_fadeCount = 0f;
		_stopAfterFade = stop;
		SetVolume(from);
	}

	private void SetVolume(float vol)
	{
		_volume = vol;
		_source.volume = _volume * _userBGMVolume;
	}

	private void Update()
	{
		if (_waitName != null) {
			// Retries the pending clip each frame; it loops when there is no intro pair, or when
			// the pending name is the loop clip itself.
			StartClip(_waitName, _loopName == null || _waitName == _loopName);
		}
		else if (_loopName != null && !_source.isPlaying) {
			// イントロ終了 → ループ
			string loop = _loopName;
			// Cleared before the call so this branch runs once; the loop clip then plays looped
			// and never stops by itself.
			_loopName = null;
			StartClip(loop, true);
		}

		if (_fadeCount >= 0f) {
			_fadeCount += Time.deltaTime;
			// With _fadeTime 2, after 0.5 s the rate is 0.25, so a fade from 1 to 0 sets 0.75; a
			// zero or negative time jumps to the target on the first frame.
			float rate = _fadeTime <= 0f ? 1f : Mathf.Clamp(_fadeCount / _fadeTime, 0f, 1f);
			SetVolume(_fadeFrom + (_fadeTo - _fadeFrom) * rate);
			if (rate >= 1f) {
				_fadeCount = -1f;
				if (_stopAfterFade) {
					// Stop also clears the names, so IsPlaying then matches only the empty string.
					Stop();
				}
			}
		}
	}
}
