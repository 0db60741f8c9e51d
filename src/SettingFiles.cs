/*
 * Downloads master data in a fixed sequence that advances through repeated Update calls. Each Get
 * state starts one asynchronous request through DataManager.accessor and jumps straight to the
 * next Get state, so requests overlap. Each request's callback stores its result code and worker
 * thread in arrays indexed by Mode. Those arrays gate everything later: the parallel limit, the
 * quest and book prerequisites, the final error check and the one-off BGM bundle request. Once
 * every slot holds a finished thread with an OK result, character data is validated, a new game
 * waits for asset bundle loads, and Done triggers skill setup.
 */
using UnityEngine;

using System;
using System.Threading;

public class SettingFiles
{
	/// <summary>
	/// Limit on recorded worker threads that may still be alive when a new request starts; with 3
	/// alive, Get states hold and retry on the next call.
	/// </summary>
	private const Int32 MasterParallelReadMax = 3;
	
	/// <summary>
	/// Progress counter pair: stepNow gains one per finished download plus one each in CheckError
	/// and CheckCharaInfo, so a full run reaches stepMax.
	/// </summary>
	public int stepMax = 21;
	public int stepNow = 0;
	
	/// <summary>
	/// Static, so all instances share one sequence position and SequenceText can report it without
	/// an instance; constructing another instance restarts it at GetConfig.
	/// </summary>
	private static State _state;
	private bool _isNewGame = false;
	/// <summary>
	/// Keeps the prologue BGM bundle to a single request per Init.
	/// </summary>
	private bool	_isBundleRequest = false;
	
	/// <summary>
	/// Slot i belongs to Mode i. A slot stays null until that request's callback stores its thread,
	/// which is how later steps tell reported requests from pending ones.
	/// </summary>
	private Thread []worker;
	private DP_RESULT []result;
	
	/// <summary>
	/// Indices into worker and result. MAX (19) sizes both arrays, and CheckError needs every one
	/// of these slots filled before it can move on.
	/// </summary>
	private enum Mode
	{
		Config = 0,
		FileList,
		CharaInfo,
		EpisodeData,
		MotionList,
		WeaponList,
		SkillList,
		ItemList,
		PlaceInfo,
		QuestData,
		MissionData,
		RepMissionData,
		BookData,
		BattleInfo,
		BossInfo,
		Various,
		HomeList,
		SupSkillList,
		SubjExpInfo,
		MAX,
	}
	
	/// <summary>
	/// Each Get state must be followed directly by its Wait state, because SkipWaitState advances by two and
	/// skips the Wait entries; GetSubjExpInfo plus two lands on CheckError.
	/// </summary>
	public enum State {
		Start,
		
		GetConfig,	//マスターデータconfig取得
		GetConfigWait,	//データ取得待ち
		
		GetFileList,	//マスターデータファイルリスト取得
		GetFileListWait,	//データ取得待ち
		
		GetCharaInfo,	//マスターデータキャラ情報取得
		GetCharaInfoWait,	//データ取得待ち
		
		GetEpisodeData,	//マスターデータエピソード情報取得
		GetEpisodeDataWait,	//データ取得待ち
		
		GetMotionList,	//マスターデータモーションリスト取得
		GetMotionListWait,	//データ取得待ち
		
		GetWeaponList,	//マスターデータウエポンリスト取得
		GetWeaponListWait,	//データ取得待ち
		
		GetSkillList,	//マスターデータスキルリスト取得
		GetSkillListWait,	//データ取得待ち
		
		GetItemList,	//マスターデータアイテムリスト取得
		GetItemListWait,	//データ取得待ち
		
		GetPlaceInfo,	//マスターデータ場所リスト取得
		GetPlaceInfoWait,	//データ取得待ち
		
		GetQuestData,	//マスターデータクエストデータ取得
		GetQuestDataWait,	//データ取得待ち
		
		GetMissionData,	//マスターデータミッションデータ取得
		GetMissionDataWait,	//データ取得待ち
		
		GetRepMissionData,	//マスターデータリピートミッションデータ取得
		GetRepMissionDataWait,	//データ取得待ち
		
		GetBookData,	//マスターデータ冊子データ取得
		GetBookDataWait,	//データ取得待ち
		
		GetBattleInfo,	//マスターデータバトルデータ取得
		GetBattleInfoWait,	//データ取得待ち
		
		GetBossInfo,	//マスターデータボスデータ取得
		GetBaossInfoWait,	//データ取得待ち
		
		GetVarious,		//マスターデータ雑多情報取得
		GetVariousWait,	//データ取得待ち

		GetHomeList,	//マスターデータ家具リスト情報取得
		GetHomeListWait,	//データ取得待ち
		GetSupSkillList,	//マスターデータサポーター技リスト情報取得
		GetSupSkillListWait,	//データ取得待ち

		GetSubjExpInfo, //マスターデータ会得情報データ取得
		GetSubjExpInfoWait, //データ取得待ち
		
		CheckError,	//取得結果エラーチェック
		CheckCharaInfo,

		WaitFileDownload,
		
		ShowError,	//エラーウィンドウ表示
		
		Done,
	}
	
	public SettingFiles(bool isNewGame)
	{
		Init(isNewGame);
	}
	
	/// <summary>
	/// Returns the enum name of the shared state, such as "CheckError".
	/// </summary>
	public static string	SequenceText {
		get{
			string retStr = _state.ToString();
			return retStr;
		}
	}

	/// <summary>
	/// Resets the sequence to GetConfig, zeroes stepNow and empties every slot. It is also the
	/// retry action of the error windows, so a retry discards all earlier results and downloads
	/// everything again.
	/// </summary>
	private void Init(bool isNewGame)
	{
		_isNewGame = isNewGame;
		
		_state = State.GetConfig;
		
		_isBundleRequest = false;
		
		stepNow = 0;
		
		worker = new Thread[(int)Mode.MAX];
		result = new DP_RESULT[(int)Mode.MAX];
		for(int i=0; i<worker.Length; i++)
		{
			worker[i] = null;
			// ERR_UNKNOWN is only a placeholder; each callback writes the real code at the same
			// time as the thread.
			result[i] = DP_RESULT.ERR_UNKNOWN;
		}
	}
	
	/// <summary>
	/// Turns a failed result into an error window and parks the machine in ShowError, which Update
	/// leaves unchanged until a window action runs. An invalid-version server error offers the
	/// market URL and no restart. Maintenance and every other failure offer a retry that calls
	/// Init.
	/// </summary>
	private void retryCheckCallBack(DP_RESULT res)
	{
		if(WebClient.isServerError(res))
		{
			if(res == DP_RESULT.ERR_API_INVALID_VERSION)
			{
				SequenceManager.SetErrorWindow(
					(r)=>{ Application.OpenURL(DataManager.environment.market_url); }
					, AppInit.serverErrorMsg, DataManager.environment.market_name);
				_state = State.ShowError;
				return;
			}
			else if(res == DP_RESULT.ERR_API_MAINTENANCE)
			{
				SequenceManager.SetErrorWindow(
					(r)=>{ Init(_isNewGame); }
					, AppInit.serverErrorMsg, Localization.instance.Get("ID_UI_RETRY"));
				_state = State.ShowError;
				return;
			}
		}

		SequenceManager.SetErrorWindow(
			(r)=>{ Init(_isNewGame); }
			, Localization.instance.Get("ID_MSG_DATA_UPDATE_FAIL"), Localization.instance.Get("ID_UI_RETRY"));
		_state = State.ShowError;
	}
	
	/// <summary>
	/// Counts slots whose stored thread is still running. Requests whose callback has not fired yet
	/// have no thread stored, so they are not counted.
	/// </summary>
	private bool isProceedOK()
	{
		int workCount = 0;
		for(int i=0; i<worker.Length; i++)
		{
			if(worker[i] != null && worker[i].IsAlive == true)
			{
				workCount++;
			}
		}
		// Example: two live threads give 2 < 3, so the caller may start another request.
		return (workCount < MasterParallelReadMax);
	}
	
	/// <summary>
	/// Moves the sequence at most one step per call and returns the resulting state, so it must be
	/// called repeatedly to progress. States without a case (Start, the Wait entries, ShowError,
	/// Done) are left unchanged by the switch.
	/// </summary>
	public State Update()
	{
		switch(_state)
		{
		// Pattern shared by every Get case: if the parallel limit allows, start the request and
		// skip past its Wait state without waiting. The callback later increments stepNow and
		// fills this Mode's slots. If the limit blocks, the same state is tried again on the next
		// call.
		case State.GetConfig:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getConstConfig((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.Config] = res;
				worker[(int)Mode.Config] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;
			
		case State.GetFileList:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getMasterFileList2((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.FileList] = res;
				worker[(int)Mode.FileList] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;
			
		case State.GetCharaInfo:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getMasterCharaInfo((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.CharaInfo] = res;
				worker[(int)Mode.CharaInfo] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;

		case State.GetEpisodeData:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getMasterEpisodeData((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.EpisodeData] = res;
				worker[(int)Mode.EpisodeData] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;

		case State.GetMotionList:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getMasterMotionList((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.MotionList] = res;
				worker[(int)Mode.MotionList] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;

		case State.GetWeaponList:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getMasterWeaponList((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.WeaponList] = res;
				worker[(int)Mode.WeaponList] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;
			
			
		case State.GetSkillList:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getMasterSkillList((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.SkillList] = res;
				worker[(int)Mode.SkillList] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;
			
		case State.GetItemList:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getMasterItemList((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.ItemList] = res;
				worker[(int)Mode.ItemList] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;
			
		case State.GetPlaceInfo:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getMasterPlaceInfo((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.PlaceInfo] = res;
				worker[(int)Mode.PlaceInfo] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;
			
		case State.GetQuestData:
			if(isProceedOK() == false)	break;
			
			// Quest data is requested only after the character and episode requests have both
			// stored a thread and that thread has ended; until then this state repeats.
			if(worker[(int)Mode.CharaInfo] == null || worker[(int)Mode.CharaInfo].IsAlive)	break;
			if(worker[(int)Mode.EpisodeData] == null || worker[(int)Mode.EpisodeData].IsAlive)	break;
			
			DataManager.accessor.getMasterQuestData((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.QuestData] = res;
				worker[(int)Mode.QuestData] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;
			
			
		case State.GetMissionData:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getMasterMissionData((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.MissionData] = res;
				worker[(int)Mode.MissionData] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;
			
			
		case State.GetRepMissionData:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getMasterRepeatMissionData((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.RepMissionData] = res;
				worker[(int)Mode.RepMissionData] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;
			
		case State.GetBookData:
			if(isProceedOK() == false)	break;
			
			// Book data likewise waits until the quest request's thread has ended, and that
			// request itself waited for character and episode data.
			if(worker[(int)Mode.QuestData] == null || worker[(int)Mode.QuestData].IsAlive)	break;
			
			DataManager.accessor.getMasterBookData((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.BookData] = res;
				worker[(int)Mode.BookData] = wk;
                OnReceived();
						} );
            SkipWaitState();
			break;
		
		case State.GetBattleInfo:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getMasterBattleInfo((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.BattleInfo] = res;
				worker[(int)Mode.BattleInfo] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;
		
		case State.GetBossInfo:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getMasterBossInfo((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.BossInfo] = res;
				worker[(int)Mode.BossInfo] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;
			
		case State.GetVarious:
			if(isProceedOK() == false)	break;
			DataManager.accessor.getMasterVarious((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.Various] = res;
				worker[(int)Mode.Various] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;

		case State.GetHomeList:
			if(isProceedOK() == false)	break;
			DataManager.accessor.getMasterHomeList((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.HomeList] = res;
				worker[(int)Mode.HomeList] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;

		case State.GetSupSkillList:
			if(isProceedOK() == false)	break;
			DataManager.accessor.getMasterSupporterAbility((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				
				result[(int)Mode.SupSkillList] = res;
				worker[(int)Mode.SupSkillList] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;
			
		case State.GetSubjExpInfo:
			if(isProceedOK() == false)	break;
			
			DataManager.accessor.getMasterConquestData((DP_RESULT res, Thread wk)=>
			{
				stepNow++;
				result[(int)Mode.SubjExpInfo] = res;
				worker[(int)Mode.SubjExpInfo] = wk;
                OnReceived();
							} );
            SkipWaitState();
			break;
			
		// Scans the slots in Mode order and stays in CheckError while any slot is null or its
		// thread is alive. A failure in a later slot is seen only once every earlier slot has
		// finished. The first finished non-OK slot decides the error window. Example: Config OK
		// but FileList failed sends FileList's code to retryCheckCallBack.
		case State.CheckError:
			for(int i=0; i<worker.Length; i++)
			{
				if(worker[i] == null)
				{
					return _state;
				}
				
				if(worker[i].IsAlive)
				{
					return _state;
				}
				
				if(result[i] != DP_RESULT.OK)
				{
					retryCheckCallBack(result[i]);
					
					return _state;
				}
			}
			
			stepNow++;
			
			_state = State.CheckCharaInfo;
			break;
			
		case State.CheckCharaInfo:
			stepNow++;
			
			// Validates each character entry only after every download has reported OK.
			foreach(charaParameter parameter in DataManager.chara.charainfo)
			{
				parameter.validate();
			}
			
			// Only a new game waits for pending asset bundle loads; otherwise the sequence ends
			// here.
			_state = _isNewGame? State.WaitFileDownload: State.Done;
			break;
		
		case State.WaitFileDownload:
			// Polled on each call until the asset bundle manager reports zero pending load
			// requests.
			if(AssetBundleManager.Get().GetLoadRequestNum() == 0)
			{
				_state = State.Done;
			}
			break;
		}

        // Runs on every call, whatever the state. As soon as the file list thread has ended, the
        // prologue BGM bundle is requested once.
        if (_isBundleRequest == false)
        {
            if (worker[(int)Mode.FileList] != null)
            {
                if (worker[(int)Mode.FileList].IsAlive == false)
                {
                    AssetBundleManager.Get().DownloadRequest(typeof(AudioClip), "Bundle/BGM", "BGM_PROLOGUE", AssetBundleManager.ePriority.Normal, false);
                    _isBundleRequest = true;
                }
            }
        }
		
		// Skill parameters are initialized on every call that ends in Done, not only the first,
		// and only when DataManager.skill exists.
		if(_state == State.Done)
		{
			if(DataManager.skill != null)
			{
				DataManager.skill.initSkillParameter();
			}
		}
		return _state;
	}

    void OnReceived()
    {

    }

    void SkipWaitState()
    {
        // Steps from one Get state to the next Get state; e.g. GetConfig (1) plus 2 is GetFileList
        // (3).
        _state = (State)((int)_state + 2);
    }
}
