/*
 * Drives a settings panel with three volume sliders, a default/sub voice choice and three on/off
 * notification button pairs. Awake loads saved slider positions from PlayerPrefs and shows them as
 * 0–10 steps. Start copies the player's option flags into per-player PlayerPrefs keys, lays out
 * the button pairs and preloads the sample voices, and only then sets _bInit so slider callbacks
 * start applying volumes. Slider and button handlers apply changes at once. OnDisable stops any
 * sample voice and calls SaveSetting, which writes PlayerPrefs and asks DataManager.accessor to
 * update the option flags.
 */
using UnityEngine;

public class PanelSoundSetting : MonoBehaviour
{
	public Transform _nullSoundSetting;
	public Transform _nullPushSetting;

	public UISlider _volBGM;
	public UISlider _volSE;
	public UISlider _volVoice;
	public UILabel _volBGMLabel;
	public UILabel _volSELabel;
	public UILabel _volVoiceLabel;

	public Transform _nullPushInfo;
	public Transform _nullPushAp;
	public Transform _nullPushRaid;

	public UICheckbox _checkDefaultVoice;
	public UICheckbox _checkSubVoice;
	/// <summary>
	/// 1 selects the default voice bundle and 0 the sub voice; it is set by the default checkbox
	/// through OnActivateDelegate and by SetDefaultVoice, and written by SaveSetting.
	/// </summary>
	private int _useDefaultVoice;

	public UIButton[] _btnPushInfo;
	public UIButton[] _btnPushAp;
	public UIButton[] _btnPushRaid;

	public UILabel[] _labelPushInfo;
	public UILabel[] _labelPushAp;
	public UILabel[] _labelPushRaid;

	readonly Color _colDisable = new Color(0.19f, 0.07f, 0.0f, 1.0f); //#311200
	readonly Color _colEnable = new Color(0.23f, 0.23f, 0.23f, 1.0f); //#3B3B3B

	/// <summary>
	/// False until Start finishes, so any slider callback that arrives before then is ignored and
	/// neither changes volume nor plays a sound.
	/// </summary>
	private bool _bInit;
	private bool _bFirst;

	/// <summary>
	/// Last applied volumes as 0–10 steps; the slider handlers compare against these so work is
	/// done only when the rounded step changes.
	/// </summary>
	private int _curBGMVol;
	private int _curSEVol;
	private int _curVoiceVol;

	/// <summary>
	/// Sample voice cue numbers, each formatted as VOICE_ plus five digits both for preloading and
	/// for playback.
	/// </summary>
	int[] voiceId = new int[] { 81037, 81039, 81040, 81041, 81042, 81043, 81044 };

	/// <summary>
	/// 現在再生中のボイス
	/// </summary>
	private SePlayer.SEPoolCtrl _currentVoice;

	//=========================================================================
	//
	//	Function
	//
	//=========================================================================
	private void Awake()
	{
		_bInit = false;
		_currentVoice = null;
		_curBGMVol = 10;
		_curSEVol = 10;
		_curVoiceVol = 10;

		// 音量設定
		float valBGM = PlayerPrefs.GetFloat("BGMVol");
		float valSE = PlayerPrefs.GetFloat("SEVol");
		float valVoice = PlayerPrefs.GetFloat("VoiceVol");

		_volBGM.sliderValue = valBGM;
		_volSE.sliderValue = valSE;
		_volVoice.sliderValue = valVoice;

		// A slider value from 0 to 1 becomes a 0–10 step, e.g. 0.46 → Round(4.6) = 5, shown as
		// "5"; with no saved key GetFloat returns 0, so that slider starts at 0.
		_curBGMVol = (int)Mathf.Round(valBGM * 10.0f);
		_curSEVol = (int)Mathf.Round(valSE * 10.0f);
		_curVoiceVol = (int)Mathf.Round(valVoice * 10.0f);

		_volBGMLabel.text = _curBGMVol.ToString();
		_volSELabel.text = _curSEVol.ToString();
		_volVoiceLabel.text = _curVoiceVol.ToString();

		// ボイス選択アクション登録
		UICheckbox soundOnOffCheckBox = _checkDefaultVoice.gameObject.GetComponent<UICheckbox>();
		soundOnOffCheckBox.onStateChange += OnActivateDelegate;
	}

	private void Start()
	{
		bool pushInfo = DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.USE_PUSH_NOTIFY);
		bool pushAP = DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER);
		bool pushRaid = DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_RAID_RESCUE);

		// The player's option flags are copied into per-player PlayerPrefs keys, so the local
		// copies match the flags each time the panel starts.
		PlayerPrefs.SetInt("PushEnable" + TalrorixPlugin.PlayerPref, pushInfo ? 1 : 0);
		PlayerPrefs.SetInt("PushRecover" + TalrorixPlugin.PlayerPref, pushAP ? 1 : 0);
		PlayerPrefs.SetInt("PushRaid" + TalrorixPlugin.PlayerPref, pushRaid ? 1 : 0);

		//通知
		_nullSoundSetting.localPosition = Vector3.zero;
		_nullPushSetting.localPosition = Vector3.zero;

		_nullPushInfo.gameObject.SetActive(true);
		_nullPushInfo.localPosition = Vector3.zero;
		_nullPushAp.localPosition = Vector3.zero;
		_nullPushRaid.localPosition = Vector3.zero;

		SetPushInfoSetting(pushInfo);
		SetPushRecoverSetting(pushAP);
		SetPushRaidSetting(pushRaid);

		// Each setting has two buttons; UpdateColor is forced after the Set*Setting calls changed
		// isEnabled, so the visuals match at once.
		for (int i = 0; i < 2; ++i)
		{
			_btnPushAp[i].UpdateColor(_btnPushAp[i].isEnabled, true);
			_btnPushRaid[i].UpdateColor(_btnPushRaid[i].isEnabled, true);

			if (_nullPushInfo.gameObject.activeSelf)
			{
				_btnPushInfo[i].UpdateColor(_btnPushInfo[i].isEnabled, true);
			}
		}
		
		// サンプルボイスのリクエスト
		RequestSampleVoice();
		// Set last so the sliders react only after all setup is done.
		_bInit = true;
	}

	void OnDisable()
	{
		// Stops and releases the sample voice kept alive by AutoDestroy(false), then saves, so
		// leaving the panel both silences it and stores the settings.
		if (_currentVoice != null)
		{
			_currentVoice.Stop();
			_currentVoice.ReqDestroy();
			_currentVoice = null;
		}
		
		SaveSetting();
	}

	public void OnBGMSliderChange(float vol)
	{
		// Example: dragging from 0.52 to 0.54 keeps the step at 5, so nothing is applied; at 0.56
		// the step becomes 6, the label shows "6" and the raw float goes to the BGM player.
		int tmpVol = (int)Mathf.Round(vol * 10.0f);

		if(_bInit && _curBGMVol != tmpVol)
		{
			_curBGMVol = (int)Mathf.Round(vol * 10.0f);
			_volBGMLabel.text = _curBGMVol.ToString();
			_volBGM.sliderValue = vol;

			// 音量設定(リアルタイム)
			SoundManager.GetBgmPlayer().SetUserBGMVolume(vol);
		}
	}

	public void OnSESliderChange(float vol)
	{
		int tmpVol = (int)Mathf.Round(vol * 10.0f);

		if(_bInit && _curSEVol != tmpVol)
		{
			// After the SE volume is applied, a touch sound plays so the user hears the new level.
			_curSEVol = tmpVol;
			_volSELabel.text = _curSEVol.ToString();
			_volSE.sliderValue = vol;

			// 音量設定(リアルタイム)
			SoundManager.GetSePlayer().SetUserSEVolume(vol);

			// タッチ音を再生
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH", 1f, false);
		}
	}

	public void OnVoiceSliderChange(float vol)
	{
		int tmpVol = (int)Mathf.Round(vol * 10.0f);

		if (_bInit && _curVoiceVol != tmpVol)
		{
			_curVoiceVol = tmpVol;
			_volVoiceLabel.text = _curVoiceVol.ToString();
			_volVoice.sliderValue = vol;

			// 音量設定(リアルタイム)
			SoundManager.GetSePlayer().SetUserVoiceVolume(vol);

			// ボイスを再生
			string cueName = string.Format("VOICE_{0:D5}", voiceId[UnityEngine.Random.Range(0, voiceId.Length)]);

			// The previous sample is stopped and released first, so only one voice plays at a
			// time.
			if(_currentVoice != null)
			{
				_currentVoice.Stop();
				_currentVoice.ReqDestroy();
				_currentVoice = null;
			}

			_currentVoice = SoundManager.GetSePlayer().PlayVoice(cueName, Vector3.zero, 1f);

			// When a handle comes back, auto-destroy is turned off so it stays valid until the
			// next change or OnDisable releases it.
			if(_currentVoice != null)
			{
				_currentVoice.AutoDestroy(false);
			}
		}
	}

	/// <summary>
	/// 戦闘通知設定
	/// </summary>
	/// <param name="pushInfo"></param>
	private void SetPushInfoSetting(bool pushInfo)
	{
		// The button for the current choice is disabled and tinted _colDisable so it can't be
		// pressed again: true → index 0 (on), false → index 1 (off).
		int SelectBtn = 0;
		if(pushInfo == false)
			SelectBtn = 1;

		for(int i = 0; i < 2; i++)
		{
			if(i == SelectBtn)
			{
				_btnPushInfo[i].isEnabled = false;
				_labelPushInfo[i].color = _colDisable;
			}
			else
			{
				_btnPushInfo[i].isEnabled = true;
				_labelPushInfo[i].color = _colEnable;
			}
		}
	}

	/// <summary>
	/// AP全回復通知設定
	/// </summary>
	/// <param name="pushAp"></param>
	private void SetPushRecoverSetting(bool pushAp)
	{
		// Same layout as SetPushInfoSetting, for the AP recovery pair.
		int SelectBtn = 0;
		if(pushAp == false)
			SelectBtn = 1;

		for(int i = 0; i < 2; i++)
		{
			if(i == SelectBtn)
			{
				_btnPushAp[i].isEnabled = false;
				_labelPushAp[i].color = _colDisable;
			}
			else
			{
				_btnPushAp[i].isEnabled = true;
				_labelPushAp[i].color = _colEnable;
			}
		}
	}

	/// <summary>
	/// 救援依頼通知設定
	/// </summary>
	/// <param name="pushRaid"></param>
	private void SetPushRaidSetting(bool pushRaid)
	{
		// Same layout as SetPushInfoSetting, for the raid rescue pair.
		int SelectBtn = 0;
		if(pushRaid == false)
			SelectBtn = 1;

		for(int i = 0; i < 2; i++)
		{
			if(i == SelectBtn)
			{
				_btnPushRaid[i].isEnabled = false;
				_labelPushRaid[i].color = _colDisable;
			}
			else
			{
				_btnPushRaid[i].isEnabled = true;
				_labelPushRaid[i].color = _colEnable;
			}
		}
	}

	/// <summary>
	/// 戦闘通知変更
	/// </summary>
	/// <param name="obj"></param>
	private void SelectPushInfo(GameObject obj)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		string selectValueName = obj.name;
		// Takes the text after the last '_' of the button name: "X_2" gives "2" → off; any other
		// suffix, or the whole name when there is no '_', means on.
		selectValueName = selectValueName.Substring(selectValueName.LastIndexOf('_') + 1);
		bool pushFlag = true;
		if(selectValueName == "2")
		{
			pushFlag = false;
		}
		SetPushInfoSetting(pushFlag);
		// Only the local option flag and PlayerPrefs change here; updateOptionFlag is called
		// later, in SaveSetting.
		DataManager.user.player.SetOptionFlag(OPTION_FLAGS.USE_PUSH_NOTIFY, pushFlag);
		PlayerPrefs.SetInt("PushEnable" + TalrorixPlugin.PlayerPref, pushFlag ? 1 : 0);
	}

	/// <summary>
	/// AP全回復通知変更
	/// </summary>
	/// <param name="obj"></param>
	private void SelectPushAP(GameObject obj)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		string selectValueName = obj.name;
		// Same suffix rule as SelectPushInfo: "2" means off.
		selectValueName = selectValueName.Substring(selectValueName.LastIndexOf('_') + 1);
		bool pushFlag = true;
		if (selectValueName == "2")
		{
			pushFlag = false;
		}
		SetPushRecoverSetting(pushFlag);
		DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER, pushFlag);
		PlayerPrefs.SetInt("PushRecover" + TalrorixPlugin.PlayerPref, pushFlag ? 1 : 0);
	}

	/// <summary>
	/// 救援依頼通知変更
	/// </summary>
	/// <param name="obj"></param>
	private void SelectPushRaid(GameObject obj)
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");

		string selectValueName = obj.name;
		// Same suffix rule as SelectPushInfo: "2" means off.
		selectValueName = selectValueName.Substring(selectValueName.LastIndexOf('_') + 1);
		bool pushFlag = true;
		if(selectValueName == "2")
		{
			pushFlag = false;
		}
		SetPushRaidSetting(pushFlag);
		DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_RAID_RESCUE, pushFlag);
		PlayerPrefs.SetInt("PushRaid" + TalrorixPlugin.PlayerPref, pushFlag ? 1 : 0);
	}

	/// <summary>
	/// 設定保存
	/// </summary>
	public void SaveSetting()
	{
		// Without an accessor nothing is saved, not even PlayerPrefs.
		if (DataManager.accessor == null)
			return;

		PlayerPrefs.SetFloat("BGMVol", _volBGM.sliderValue);
		PlayerPrefs.SetFloat("SEVol", _volSE.sliderValue);
		PlayerPrefs.SetFloat("VoiceVol", _volVoice.sliderValue);
		// Written under the per-player key that SetDefaultVoice reads.
		PlayerPrefs.SetInt("DefaultVoice" + TalrorixPlugin.PlayerPref, _useDefaultVoice);
		PlayerPrefs.Save();

		// The progress icon stays until the updateOptionFlag callback hides it, whatever the
		// result.
		SequenceManager.ShowProgressIconNonBlock(true);

		// サーバー保存
		DataManager.accessor.updateOptionFlag((DP_RESULT res) =>
		{
			SequenceManager.ShowProgressIconNonBlock(false);
		});
	}

	/// <summary>
	/// デフォルトかサブがどちらのボイスを利用するか
	/// </summary>
	public void SetDefaultVoice()
	{
		// Defaults to 1 (default voice) when no key was saved; both checkboxes are set to match,
		// then the clips for the chosen bundle are requested.
		_useDefaultVoice = UnityEngine.PlayerPrefs.GetInt("DefaultVoice" + TalrorixPlugin.PlayerPref, 1);

		if (_useDefaultVoice == 1)
		{
			_checkDefaultVoice.isChecked = true;
			_checkSubVoice.isChecked = false;
		}
		else
		{
			_checkDefaultVoice.isChecked = false;
			_checkSubVoice.isChecked = true;
		}

		// サンプルボイスのリクエスト
		RequestSampleVoice();
	}

	/// <summary>
	/// サンプルボイスのリクエスト
	/// </summary>
	private void RequestSampleVoice()
	{
		// 1 selects "Bundle/Voice" and any other value "Bundle/Voice1"; every cue in voiceId is
		// requested so that slider playback finds its clip.
		string dirVoice = _useDefaultVoice == 1 ? "Bundle/Voice" : "Bundle/Voice1";
		
		foreach (int vId in voiceId)
		{
			string cueName = string.Format("VOICE_{0:D5}", vId);
			AssetBundleManager.Get().LoadRequest(typeof(AudioClip), dirVoice, cueName);
		}
	}

	/// <summary>
	/// ラジオボタンでの切り替えが行われた時のシグナル
	/// </summary>
	private void OnActivateDelegate(bool isActive)
	{
		// Checked default checkbox → 1, unchecked → 0.
		_useDefaultVoice = isActive ? 1 : 0;
	}
}
