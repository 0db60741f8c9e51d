/*
 * Plays named sound effects and voice clips through a pool of reusable AudioSource child objects:
 * 24 created in Awake, plus an expansion list that grows when all 24 are busy. Clips are found by
 * name in _seList, which Awake sorts once so GetSE can binary-search it. Play calls take a free
 * slot through searchPoolFreeObj and return either the clip length or a SEPoolCtrl handle. Each
 * Update plays the next queued effect, pauses or resumes looping sources when Time.timeScale
 * crosses zero, advances fades and returns finished slots to the pool. Every loop skips a list
 * whose use counter is zero, so both counters must track the _bUse flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SePlayer : MonoBehaviour, IComparer<AudioClip>
{
	/// <summary>
	/// Sorted by name in Awake, so the order set in the inspector does not matter.
	/// </summary>
	public AudioClip[] _seList;
	/// <summary>
	/// A one-sample clip whose name is overwritten with the wanted name to serve as the
	/// BinarySearch key; if it could not be created, GetSE scans the list linearly instead.
	/// </summary>
	private AudioClip _searchObj;
	private Queue<string> _seQueue;
	private bool _playQueue;
	/// <summary>
	/// Seconds left before the next queued effect may start; set to the length of the clip just
	/// played.
	/// </summary>
	private float _counter;
	private Transform _myTrans;
	/// <summary>
	/// Records that PauseAll has run, so pause and resume fire once per change of Time.timeScale
	/// instead of every frame.
	/// </summary>
	private bool _isPause;
	private float _userSEVolume = 1f;
	private float _userVoiceVolume = 1f;

	/// <summary>
	/// Per-slot state for one pooled AudioSource. _bUse marks the slot as taken, _bReqStop asks
	/// updatePoolObj to release it on its next pass, and _bAutoDestroy lets a stopped non-looping
	/// source be released automatically.
	/// </summary>
	public class SEPoolCtrl
	{
		public bool _bUse;
		public bool _bReqStop;
		public bool _bFade;
		public bool _bFadeDest;  // falseで消して終わり trueならAutoDestroy
		public bool _bAutoDestroy = true;
		public AudioSource _srcAudioSource;
		public GameObject _srcGameObjerct;
		public Transform _srcTransform;
		public float _fFadeStartVol;
		public float _fFadeEndVol;
		public float _fFadeTimeCount;
		public float _fFadeTime;

		/// <summary>
		/// Passing false keeps the slot and its clip after playback ends or Stop is called, so the
		/// handle can be played again; only ReqDestroy then frees it.
		/// </summary>
		public void AutoDestroy(bool flag)
		{
			this._bAutoDestroy = flag;
		}
		public void Stop()
		{
			if (this._bUse == true)
			{
				if (_srcAudioSource != null)
				{
					_srcAudioSource.Stop();
				}
			}
		}
		public void Play()
		{
			if (this._bUse == true)
			{
				if (_srcAudioSource != null)
				{
					_srcAudioSource.Play();
				}
			}
		}
		/// <summary>
		/// Unlike Stop, this also frees the slot on the next updatePoolObj pass, whatever
		/// _bAutoDestroy says.
		/// </summary>
		public void ReqDestroy()
		{
			if (this._bUse == true)
			{
				if (_srcAudioSource != null)
				{
					_bReqStop = true;
					_srcAudioSource.Stop();
				}
			}
		}

		public void Pause()
		{
			if (this._bUse == true)
			{
				if (_srcAudioSource != null)
				{
					_srcAudioSource.Pause();
				}
			}
		}

		public bool isPlay()
		{
			if (this._bUse == true)
			{
				if (_srcAudioSource != null)
				{
					return _srcAudioSource.isPlaying;
				}
			}
			return false;
		}

		/// <summary>
		/// Only records the fade; updatePoolObj applies it each frame while the slot is in use.
		/// </summary>
		public void Fade(float start_vol, float end_vol, float time, bool dest)
		{
			_bFade = true;
			_fFadeStartVol = start_vol;
			_fFadeEndVol = end_vol;
			_fFadeTime = time;
			_fFadeTimeCount = 0f;
			_bFadeDest = dest;
		}

		/// <summary>
		/// t is taken before the elapsed time grows, so the first call sets the start volume.
		/// Example: a fade from 1 to 0 over 0.5 s with 0.125 s frames gives volumes 1, 0.75, 0.5,
		/// 0.25, then 0 with the source stopped. A time of zero finishes on the first call.
		/// </summary>
		public void update_fade(float delta_time)
		{
			if (_srcAudioSource == null)
			{
				return;
			}

			float t = 1f;
			if (_fFadeTime > float.Epsilon)
			{
				t = _fFadeTimeCount / _fFadeTime;
			}

			_fFadeTimeCount += delta_time;

			if (t >= 1f)
			{
				//終了時にflagを下す
				_bFade = false;
				_srcAudioSource.Stop();
				// With dest set and auto-destroy on, the slot is freed in the same updatePoolObj
				// pass, which checks _bReqStop right after the fade.
				if (_bFadeDest == true)
				{
					if (_bAutoDestroy == true)
					{
						_bReqStop = true;
					}
				}
			}

			float vol = _fFadeStartVol + ((_fFadeEndVol - _fFadeStartVol) * t);

			_srcAudioSource.volume = vol;
		}

	}

	/// <summary>
	/// Fixed pool, filled in Awake and never resized.
	/// </summary>
	private SEPoolCtrl[] _AudioSourceList0 = new SEPoolCtrl[24];
	/// <summary>
	/// Expansion slots, added by searchPoolFreeObj only when all fixed slots are busy, and emptied
	/// only by ClearExSEPoolObj.
	/// </summary>
	private List<SEPoolCtrl> _AudioSourceList1 = new List<SEPoolCtrl>();

	/// <summary>
	/// Number of slots in each list with _bUse set; every change of _bUse must adjust the matching
	/// counter.
	/// </summary>
	private int _AudioSourceList0UseNum = 0;
	private int _AudioSourceList1UseNum = 0;

	/// <summary>
	/// Orders clips by name for both Array.Sort and Array.BinarySearch, so the search sees the same
	/// order the sort produced.
	/// </summary>
	int IComparer<AudioClip>.Compare(AudioClip x, AudioClip y)
	{
		return x.name.CompareTo(y.name);
	}

	/// <summary>
	/// Each new slot starts free, with no clip, no looping and playOnAwake off, placed at this
	/// object's local origin; _bAutoDestroy keeps its field default of true.
	/// </summary>
	private SEPoolCtrl makeSEPoolObj()
	{
		GameObject go;
		go = new GameObject("-SEPool");
		go.transform.parent = _myTrans;
		go.transform.localPosition = Vector3.zero;
		AudioSource src = go.AddComponent<AudioSource>();
		src.clip = null;
		src.volume = 1f;
		src.loop = false;
		src.rolloffMode = AudioRolloffMode.Linear;
		src.minDistance = 10000f;
		src.maxDistance = 100000f;
		src.pitch = 1f;
		src.playOnAwake = false;

		SEPoolCtrl coff = new SEPoolCtrl();
		coff._bUse = false;
		coff._srcAudioSource = src;
		coff._srcGameObjerct = go;
		coff._srcTransform = go.transform;
		coff._bFade = false;
		coff._bFadeDest = false;
		coff._fFadeStartVol = 0f;
		coff._fFadeEndVol = 0f;
		coff._fFadeTimeCount = 0f;
		coff._fFadeTime = 0f;

		return coff;
	}
	/// <summary>
	/// Destroys every expansion slot and resets that counter; the 24 fixed slots are left as they
	/// are.
	/// </summary>
	public void ClearExSEPoolObj()
	{
		_AudioSourceList1UseNum = 0;
		for (int i = 0; i < _AudioSourceList1.Count; i++)
		{
			SEPoolCtrl coff = _AudioSourceList1[i];
			if (coff._srcGameObjerct != null)
			{
				Destroy(coff._srcGameObjerct);
			}
		}

		_AudioSourceList1.Clear();
	}

	public void SetUserSEVolume(float vol)
	{
		this._userSEVolume = vol;
	}

	public void SetUserVoiceVolume(float vol)
	{
		this._userVoiceVolume = vol;
	}

	public float GetUserSEVolume()
	{
		return this._userSEVolume;
	}

	public float GetUserVoiceVolume()
	{
		return this._userVoiceVolume;
	}

	/// <summary>
	/// Existing children are collected and destroyed before the pool is built, so only objects that
	/// were already there are removed, never the new pool slots.
	/// </summary>
	void Awake()
	{
		System.Array.Sort(_seList, this);
		_searchObj = AudioClip.Create(string.Empty, 1, 1, 1, false, false);
		if (_searchObj != null)
		{
			_searchObj.name = string.Empty;
		}
		_seQueue = new Queue<string>();
		_playQueue = false;
		_counter = 0f;
		_myTrans = transform;
		_isPause = false;
		_userSEVolume = 1f;
		_userVoiceVolume = 1f;

		ClearExSEPoolObj();

		//子オブジェクトで指定シーンでのみ必要なものがあったら廃棄する。
		int childSize = _myTrans.childCount;
		Transform child = null;
		for (int i = (childSize - 1); i >= 0; i--)
		{
			child = _myTrans.GetChild(i);
			if (child != null)
			{
				Destroy(child.gameObject);
			}
		}

		//リストのオブジェクトをプールしておく
		_AudioSourceList0UseNum = 0;
		for (int i = 0; i < _AudioSourceList0.Length; i++)
		{
			SEPoolCtrl coff = makeSEPoolObj();
			_AudioSourceList0[i] = coff;
		}

	}

	void Update()
	{
		if (_playQueue)
		{
			// One queued name is handled each time the counter runs out. A name not found in
			// _seList is dropped without waiting, so the next entry starts on the following frame.
			// Example: with a queue of a (1.2 s) then b, a plays, the counter runs down over about
			// 1.2 s, then b plays and the queue stops.
			if (_counter <= 0f)
			{
				string se_name = _seQueue.Dequeue();
				AudioClip se_source = GetSE(se_name);
				if (se_source == null)
				{
				}
				else
				{
					// Queued effects play at the user SE volume, with no per-call volume applied.
					PlayAudioClip(se_source, Vector3.zero, _userSEVolume, false);
					_counter = se_source.length;
				}
				if (_seQueue.Count == 0)
				{
					_playQueue = false;
				}
			}
			else
			{
				_counter -= Time.deltaTime;
			}
		}

		//PauseがかかってたらPause処理
		float ts = Time.timeScale;
		// Only looping sources are paused: a paused one-shot would report isPlaying false, and
		// updatePoolObj would free its slot.
		if (ts <= 0f && _isPause == false)
		{
			_isPause = true;
			PauseAll();
		}
		if (ts > 0f && _isPause == true)
		{
			_isPause = false;
			ResumeAll();
		}

		updatePoolObj();
	}

	public float PlaySE(string name)
	{
		return PlaySE(name, Vector3.zero, 1f, false, 1f);
	}

	public float PlaySE(string name, float volume)
	{
		return PlaySE(name, Vector3.zero, volume, false, 1f);
	}

	public float PlaySE(string name, float volume, bool loop)
	{
		return PlaySE(name, Vector3.zero, volume, loop, 1f);
	}

	public float PlaySE(string name, float volume, bool loop, float pitch)
	{
		return PlaySE(name, Vector3.zero, volume, loop, pitch);
	}

	public float PlaySE(string name, Vector3 position, float volume, bool loop)
	{
		return PlaySE(name, position, volume, loop, 1f);
	}

	/// <summary>
	/// Returns the clip length in seconds, or 0 when nothing plays. Example: volume 0.5 with a user
	/// SE volume of 0.8 plays at 0.4; a user volume of 0 skips playback entirely.
	/// </summary>
	public float PlaySE(string name, Vector3 position, float volume, bool loop, float pitch)
	{
		float useVolume = volume * _userSEVolume;
		if (useVolume <= 0f)
		{
			return 0f;
		}

		AudioClip se_source = GetSE(name);
		if (se_source == null)
		{
			return 0f;
		}
		PlayAudioClip(se_source, position, useVolume, loop, pitch);
		return se_source.length;
	}

	/// <summary>
	/// Returns the slot handle so the caller can stop, fade or keep the sound; returns null for
	/// zero volume or a null clip.
	/// </summary>
	public SEPoolCtrl PlaySoundEffect(AudioClip clip, Vector3 position, float volume, bool loop, float pitch)
	{
		float useVolume = volume * _userSEVolume;
		if (useVolume <= 0f)
		{
			return null;
		}

		if (clip == null)
		{
			return null;
		}

		SEPoolCtrl coff = PlayAudioClip(clip, position, useVolume, loop, pitch);

		return coff;
	}

	/// <summary>
	/// Matches on the pooled object's name, which PlayAudioClip sets to the clip name, and returns
	/// the first busy match, checking fixed slots before expansion slots.
	/// </summary>
	public SEPoolCtrl GetSESource(string name)
	{
		if (_AudioSourceList0UseNum > 0)
		{
			for (int i = 0; i < _AudioSourceList0.Length; i++)
			{
				SEPoolCtrl coff = _AudioSourceList0[i];
				if (coff._bUse == true)
				{
					//使用中
					AudioSource res = coff._srcAudioSource;
					if (res != null && res.name == name)
					{
						return coff;
					}
				}
			}
		}
		if (_AudioSourceList1UseNum > 0)
		{
			for (int i = 0; i < _AudioSourceList1.Count; i++)
			{
				SEPoolCtrl coff = _AudioSourceList1[i];
				if (coff._bUse == true)
				{
					//使用中
					AudioSource res = coff._srcAudioSource;
					if (res != null && res.name == name)
					{
						return coff;
					}
				}
			}
		}

		return null;
	}

	public void SetSEVolume(AudioSource src, float volume)
	{
		// Manner mode forces silence whatever volume is requested.
		if (SoundManager.GetBgmPlayer().IsMannerMode())
		{
			volume = 0f;
		}
		src.volume = volume * this._userSEVolume;
	}

	/// <summary>
	/// Adding a name after a queue has started discards the rest of that queue, so later names
	/// begin a fresh sequence; nothing plays until PlaySEQueue is called.
	/// </summary>
	public void AddSEQueue(string name)
	{
		if (_playQueue)
		{
			_seQueue.Clear();
			_playQueue = false;
		}
		_seQueue.Enqueue(name);
	}

	public void PlaySEQueue()
	{
		if (_seQueue.Count > 0)
		{
			_playQueue = true;
			// A counter of zero lets the next Update play the first entry at once.
			_counter = 0f;
		}
	}
	public void PauseAll()
	{
		if (_AudioSourceList0UseNum > 0)
		{
			for (int i = 0; i < _AudioSourceList0.Length; i++)
			{
				SEPoolCtrl coff = _AudioSourceList0[i];
				if (coff._bUse == true)
				{
					//使用中
					AudioSource src = coff._srcAudioSource;
					if (src != null)
					{
						if (src.loop == true)
						{
							src.Pause();
						}
					}
				}
			}
		}

		if (_AudioSourceList1UseNum > 0)
		{
			for (int i = 0; i < _AudioSourceList1.Count; i++)
			{
				SEPoolCtrl coff = _AudioSourceList1[i];
				if (coff._bUse == true)
				{
					//使用中
					AudioSource src = coff._srcAudioSource;
					if (src != null)
					{
						if (src.loop == true)
						{
							src.Pause();
						}
					}
				}
			}
		}
	}

	public void ResumeAll()
	{
		if (_AudioSourceList0UseNum > 0)
		{
			for (int i = 0; i < _AudioSourceList0.Length; i++)
			{
				SEPoolCtrl coff = _AudioSourceList0[i];
				if (coff._bUse == true)
				{
					//使用中
					AudioSource src = coff._srcAudioSource;
					if (src != null)
					{
						if (src.loop == true)
						{
							src.Play();
						}
					}
				}
			}
		}

		if (_AudioSourceList1UseNum > 0)
		{
			for (int i = 0; i < _AudioSourceList1.Count; i++)
			{
				SEPoolCtrl coff = _AudioSourceList1[i];
				if (coff._bUse == true)
				{
					//使用中
					AudioSource src = coff._srcAudioSource;
					if (src != null)
					{
						if (src.loop == true)
						{
							src.Play();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Stops every busy source with a matching name in both lists; only auto-destroy slots are
	/// freed and lose their clip, while the others stay claimed.
	/// </summary>
	public void Stop(string name)
	{
		if (_AudioSourceList0UseNum > 0)
		{
			for (int i = 0; i < _AudioSourceList0.Length; i++)
			{
				SEPoolCtrl coff = _AudioSourceList0[i];
				if (coff._bUse == true)
				{
					//使用中
					AudioSource src = coff._srcAudioSource;
					if (src != null && src.name == name)
					{
						src.Stop();
						// AutoDestroyがtrueの時だけAudio削除
						if (coff._bAutoDestroy == true)
						{
							src.clip = null;
							coff._bUse = false;
							_AudioSourceList0UseNum--;
						}
					}
				}
			}
		}
		if (_AudioSourceList1UseNum > 0)
		{
			for (int i = 0; i < _AudioSourceList1.Count; i++)
			{
				SEPoolCtrl coff = _AudioSourceList1[i];
				if (coff._bUse == true)
				{
					//使用中
					AudioSource src = coff._srcAudioSource;
					if (src != null && src.name == name)
					{
						src.Stop();
						if (coff._bAutoDestroy == true)
						{
							src.clip = null;
							coff._bUse = false;
							_AudioSourceList1UseNum--;
						}
					}
				}
			}
		}

	}

	/// <summary>
	/// Works like Stop for every busy slot; slots with auto-destroy off are stopped but keep their
	/// clip and stay claimed.
	/// </summary>
	public void StopAll()
	{
		if (_AudioSourceList0UseNum > 0)
		{
			for (int i = 0; i < _AudioSourceList0.Length; i++)
			{
				SEPoolCtrl coff = _AudioSourceList0[i];
				if (coff._bUse == true)
				{
					//使用中
					AudioSource src = coff._srcAudioSource;
					if (src != null)
					{
						src.Stop();
						if (coff._bAutoDestroy == true)
						{
							src.clip = null;
						}
					}

					// AutoDestroyがtrueの時だけAudio削除
					if (coff._bAutoDestroy == true)
					{
						coff._bUse = false;
						_AudioSourceList0UseNum--;
					}
				}
			}
		}
		if (_AudioSourceList1UseNum > 0)
		{
			for (int i = 0; i < _AudioSourceList1.Count; i++)
			{
				SEPoolCtrl coff = _AudioSourceList1[i];
				if (coff._bUse == true)
				{
					//使用中
					AudioSource src = coff._srcAudioSource;
					if (src != null)
					{
						src.Stop();
						if (coff._bAutoDestroy == true)
						{
							src.clip = null;
						}
					}

					// AutoDestroyがtrueの時だけAudio削除
					if (coff._bAutoDestroy == true)
					{
						coff._bUse = false;
						_AudioSourceList1UseNum--;
					}
				}
			}
		}

	}

	/// <summary>
	/// Each call renames the shared search clip and then binary-searches the sorted list; returns
	/// null when no clip has that name.
	/// </summary>
	public AudioClip GetSE(string name)
	{
		if (_searchObj == null)
		{
			foreach (AudioClip s in _seList)
			{
				if (s.name == name) return s;
			}
		}
		else
		{
			_searchObj.name = name;
			int n = System.Array.BinarySearch(_seList, _searchObj, this);
			if (n >= 0)
			{
				return _seList[n];
			}
		}

		return null;
	}

	/// <summary>
	/// Voices are loaded from asset bundles by name, scaled by the user voice volume rather than
	/// the SE volume, and never loop.
	/// </summary>
	public SEPoolCtrl PlayVoice(string name, Vector3 position, float volume)
	{
		AudioClip voice = (AudioClip)AssetBundleManager.Get().GetObject(typeof(AudioClip), name, null);
		return this.PlayVoice(voice, position, volume);
	}
	public SEPoolCtrl PlayVoice(string name, Vector3 position, float volume, float pitch)
	{
		AudioClip voice = (AudioClip)AssetBundleManager.Get().GetObject(typeof(AudioClip), name, null);
		return this.PlayVoice(voice, position, volume, pitch);
	}

	public SEPoolCtrl PlayVoice(AudioClip clip, Vector3 position, float volume)
	{
		float useVolume = volume * this._userVoiceVolume;
		if (useVolume <= 0f)
		{
			return null;
		}

		if (clip == null)
		{
			return null;
		}

		SEPoolCtrl ret = PlayAudioClip(clip, position, useVolume, false, 1f);

		return ret;
	}

	public SEPoolCtrl PlayVoice(AudioClip clip, Vector3 position, float volume, float pitch)
	{
		float useVolume = volume * this._userVoiceVolume;
		if (useVolume <= 0f)
		{
			return null;
		}

		if (clip == null)
		{
			return null;
		}

		SEPoolCtrl ret = PlayAudioClip(clip, position, useVolume, false, pitch);

		return ret;
	}

	private SEPoolCtrl PlayAudioClip(AudioClip clip, Vector3 position, float volume, bool loop)
	{
		return PlayAudioClip(clip, position, volume, loop, 1f);
	}

	private SEPoolCtrl PlayAudioClip(AudioClip clip, Vector3 position, float volume, bool loop, float pitch)
	{
		if (clip == null)
		{
			return null;
		}
		// In manner mode the clip still plays, silently, and still takes a pool slot.
		if (SoundManager.GetBgmPlayer().IsMannerMode())
		{
			volume = 0f;
		}

		//プールオブジェクトを検索する
		SEPoolCtrl coff = searchPoolFreeObj();
		if (coff != null && coff._srcAudioSource != null)
		{
			coff._bUse = true;
			//オブジェクトの取り出し
			GameObject go = coff._srcGameObjerct;
			AudioSource s = coff._srcAudioSource;
			//取り出したオブジェクトの初期化
			if (go != null && s != null)
			{
				go.transform.localPosition = position;
				// Stop and GetSESource find this sound by the clip name given to the slot object
				// here.
				go.name = clip.name;
				s.clip = clip;
				s.volume = volume;
				s.loop = loop;
				s.pitch = pitch;
				s.Play();

				return coff;
			}
		}

		return null;
	}

	/// <summary>
	/// Takes a free slot, trying the fixed pool first. Once all 24 are counted busy, it reuses an
	/// idle expansion slot or creates a new one; for example, the 25th concurrent sound creates the
	/// first expansion slot. The use counter is raised here, while the caller sets _bUse.
	/// </summary>
	private SEPoolCtrl searchPoolFreeObj()
	{
		SEPoolCtrl coff = null;
		if (_AudioSourceList0UseNum >= _AudioSourceList0.Length)
		{
			//拡張分から検索してみる
			if (_AudioSourceList1UseNum < _AudioSourceList1.Count)
			{
				for (int i = 0; i < _AudioSourceList1.Count; i++)
				{
					SEPoolCtrl tmp_coff = _AudioSourceList1[i];
					if (tmp_coff._bUse == false)
					{
						coff = tmp_coff;
						_AudioSourceList1UseNum++;
						break;
					}
				}
			}
			//拡張分には無かったので、新規に作る
			if (coff == null)
			{
				SEPoolCtrl tmp_coff = makeSEPoolObj();
				_AudioSourceList1.Add(tmp_coff);
				_AudioSourceList1UseNum++;
				coff = tmp_coff;
			}
		}
		else
		{
			//基本リストから取る
			for (int i = 0; i < _AudioSourceList0.Length; i++)
			{
				SEPoolCtrl tmp_coff = _AudioSourceList0[i];
				if (tmp_coff._bUse == false)
				{
					coff = tmp_coff;
					_AudioSourceList0UseNum++;
					break;
				}
			}
		}

		if (coff != null)
		{
			//一旦再生を停止するフラグを下げる
			coff._bReqStop = false;
			//自動で削除するフラグを立てとく
			coff._bAutoDestroy = true;
			//フェードフラグを下ろしておく
			coff._bFade = false;
		}

		return coff;
	}

	/// <summary>
	/// Runs every frame after queue and pause handling. It advances fades first, then frees a slot
	/// when a stop was requested, or when auto-destroy is on and a non-looping source has finished.
	/// </summary>
	private void updatePoolObj()
	{
		//使われてない場合は、AudioSourceもクリアしておく
		float delta_time = Time.deltaTime;
		if (_AudioSourceList0UseNum > 0)
		{
			for (int i = 0; i < _AudioSourceList0.Length; i++)
			{
				SEPoolCtrl coff = _AudioSourceList0[i];
				if (coff._bUse == true)
				{
					//使用中
					if (coff._bFade == true)
					{
						coff.update_fade(delta_time);
					}
					AudioSource src = coff._srcAudioSource;

					bool bOff = false;

					if (coff._bReqStop == true)
					{
						bOff = true;
					}

					if (bOff == false)
					{
						//再生フラグが終わってたら
						if (coff._bAutoDestroy == true && src.loop == false && src.isPlaying == false)
						{
							bOff = true;
						}
					}

					if (bOff == true)
					{
						coff._bUse = false;
						src.clip = null;
						_AudioSourceList0UseNum--;
					}
				}

			}

		}

		if (_AudioSourceList1UseNum > 0)
		{
			for (int i = 0; i < _AudioSourceList1.Count; i++)
			{
				SEPoolCtrl coff = _AudioSourceList1[i];
				if (coff._bUse == true)
				{
					//使用中
					if (coff._bFade == true)
					{
						coff.update_fade(delta_time);
					}
					AudioSource src = coff._srcAudioSource;

					bool bOff = false;

					if (coff._bReqStop == true)
					{
						bOff = true;
					}

					if (bOff == false)
					{
						//再生フラグが終わってたら
						if (coff._bAutoDestroy == true && src.loop == false && src.isPlaying == false)
						{
							bOff = true;
						}
					}

					if (bOff == true)
					{
						coff._bUse = false;
						src.clip = null;
						_AudioSourceList1UseNum--;
					}
				}

			}

		}

	}
}
