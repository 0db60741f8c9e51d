using UnityEngine;

// サウンド管理: the BGM and SE players live on objects kept across sequences; the user volumes are
// kept in PlayerPrefs ("BGMVol", "SEVol", "VoiceVol", as the sound settings write them).
public class SoundManager
{
	private const float DefaultVolume = 0.8f;

	private static BgmPlayer	_bgmPlayer = null;
	private static SePlayer		_sePlayer = null;

	public static BgmPlayer GetBgmPlayer()
	{
		if (_bgmPlayer == null) {
			GameObject obj = new GameObject("BgmPlayer");
			Object.DontDestroyOnLoad(obj);
			_bgmPlayer = obj.AddComponent<BgmPlayer>();
		}
		return _bgmPlayer;
	}

	public static SePlayer GetSePlayer()
	{
		if (_sePlayer == null) {
			GameObject obj = new GameObject("SePlayer");
			Object.DontDestroyOnLoad(obj);
			_sePlayer = obj.AddComponent<SePlayer>();
		}
		return _sePlayer;
	}

	// 保存済みの音量を反映(なければ初期値)
	public static void SetSavedVolume()
	{
		if (!PlayerPrefs.HasKey("BGMVol")) {
			SetDefaultVolume();
			return;
		}
		ApplyVolume(PlayerPrefs.GetFloat("BGMVol"), PlayerPrefs.GetFloat("SEVol"), PlayerPrefs.GetFloat("VoiceVol"));
	}

	// 初期音量に戻す
	public static void SetDefaultVolume()
	{
		PlayerPrefs.SetFloat("BGMVol", DefaultVolume);
		PlayerPrefs.SetFloat("SEVol", DefaultVolume);
		PlayerPrefs.SetFloat("VoiceVol", DefaultVolume);
		PlayerPrefs.Save();
		ApplyVolume(DefaultVolume, DefaultVolume, DefaultVolume);
	}

	private static void ApplyVolume(float bgm, float se, float voice)
	{
		GetBgmPlayer().SetUserBGMVolume(bgm);
		GetSePlayer().SetUserSEVolume(se);
		GetSePlayer().SetUserVoiceVolume(voice);
	}
}
