/*
 * Static tutorial controller that keeps the current step, the drama chapter and the quest id,
 * mirrors the step the server stores in DataManager.user.player.tutorial, and maps each step to
 * the scene it plays in. StartTutorial places the player for a given step and loads its scene or
 * enters the tutorial quest. NextTutorialSequence advances by calling questEntry or
 * proceedTutorial; in their callbacks it rereads the step from the player and changes scene.
 * Failed requests throw Exception("ReturnToTitle"), which AppInit's log handler turns into the
 * error window and logout. Queries such as IsTutorial, IsTutorialBattle and IsTutorialSequence
 * answer from the server value, the local step or both.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public static class TutorialManager
{
	/*--------------------------------------
		クラス定義
	--------------------------------------*/
    public enum TutorialStep{
        /// <summary>
        /// None is -1 and the real steps run 0 to 20, matching player.tutorial and the indices of
        /// _tutorialSeqName; Max (21) marks no active tutorial and is the initial _tutorialStep.
        /// </summary>
        None = -1,
        IntroDrama,          // 000 イントロドラマ
        UserNameEntry,       // 001 ユーザー名入力
        IntroEnd,            // 002 イントロドラマ終了
        TutorialQuest_1,     // 003 第0章クエスト進行１
        TutorialQuest_2,     // 004 第0章クエスト進行２
        SelectRouteQuest,    // 005 ルート選択クエスト
        RouteBattle_1,       // 006 ルートバトル
        TownEvent_IntroToMainQuest,      // 007 街イベント：本編発生
        MainQuest_1_1,       // 008 本編バトル前半
        TownEvent_ChapterInfo,           // 009 街イベント：章解説
        MainQuest_1_2,       // 010 本編バトル後半
        TownEvent_DirectToBar,           // 011 街イベント：酒場誘導
        FortuneTellerComment,   // 012 占い師：占い解説
        MainQuest_2_1,       // 013 第2章進行１
        TownEvnet_PartyInfo, // 014 パーティー編成解説
        MainQuest_2_2,       // 015 本編バトル後半
        TownEvent_HelperActive,    // 016 ヘルパー解説
        RouteBattle_2,       // 017 ルート２
        RouteBattle_3,       // 018 ルート３
        IntroduceCompose,    // 019 合成解説
        DirectToPresent,     // 020 プレゼント誘導
		Max,
		StartHelperSelect = TownEvent_HelperActive,	// ヘルパー選択が始まる段階
		StartEntry = IntroDrama,		// チュートリアル開始
		StartMap = SelectRouteQuest,	// マップから進める段階
	};

	/*--------------------------------------
		定数
	--------------------------------------*/
	private static readonly string[] _tutorialSeqName = {
		"Intro",				// TutorialStep.IntroDrama : 000 イントロドラマ
		"Intro",				// TutorialStep.UserNameEntry : 001 ユーザー名入力
		"Intro",				// TutorialStep.IntroEnd : 002 イントロドラマ終了
		"Event",				// TutorialStep.TutorialQuest_1 : 003 第0章クエスト進行１
		"Event",				// TutorialStep.TutorialQuest_2 : 004 第0章クエスト進行２
		"Map",					// TutorialStep.SelectRouteQuest : 005 ルート進行
		"Map",					// TutorialStep.RouteBattle_1 : 006 ルートバトル
		"Map",					// TutorialStep.TownEvent_IntroToMainQuest : 007 街イベント：本編発生
		"Map",					// TutorialStep.MainQuest_1_1 : 008 本編バトル前半
		"Map",					// TutorialStep.TownEvent_ChapterInfo : 009 街イベント：章解説
		"Map",					// TutorialStep.MainQuest_1_2 : 010 本編バトル後半
		"Map",					// TutorialStep.TownEvent_DirectToBar : 011 街イベント：酒場誘導
		"Lottery",				// TutorialStep.FortuneTellerComment : 012 占い師のコメント
		"Map",					// TutorialStep.MainQuest_2_1 : 013 第２章クエスト
		"Map",					// TutorialStep.TownEvnet_PartyInfo : 014 機械族加入
		"Map",					// TutorialStep.MainQuest_2_2 : 015 機械族加入後バトル
		"Map",					// TutorialStep.TownEvent_HelperActive : 016 ヘルパー要請
		"Map",					// TutorialStep.RouteBattle_2 : 017 ルート２
		"Map",					// TutorialStep.RouteBattle_3 : 018 ルート3
		"Map",					// TutorialStep.IntroduceCompose : 019 合成解説
		"Map",					// TutorialStep.DirectToPresent : 020 プレゼント誘導
	};

	/// <summary>
	/// StartTutorial sets this from GetDramaChapter with a floor of 1; later step changes overwrite
	/// it only when that lookup is positive, and NextChapter counts it up.
	/// </summary>
	private static int			_tutorialDramaChapter = 1;	// 初期チャプター
	/// <summary>
	/// Quest sent to questEntry: 210001 for steps 0 to 4, and -1 once StartTutorial has placed the
	/// player at any other step.
	/// </summary>
	public static int			_tutorialQuestID = 210001;	// 初期クエスト

	private static TutorialStep _tutorialStep = TutorialStep.Max;

	/*--------------------------------------
		メンバ変数
	--------------------------------------*/

	public static bool _showTutorialEndMsg = false;

	/*--------------------------------------
		メンバ関数
	--------------------------------------*/
	/// <summary>
	/// 1:チュートリアル開始
	/// </summary>
	public static string StartTutorial(bool changeSequence)
	{
		// Resumes from the step the server stored on the player, cast from its int value.
		return StartTutorial((TutorialStep)DataManager.user.player.tutorial, changeSequence);
	}
	/// <summary>
	/// 1:チュートリアル開始
	/// </summary>
	public static string StartTutorial(TutorialStep step, bool changeSequence)
	{
		// Resets per-run state before the step is applied; a step without a chapter gets chapter
		// 1, e.g. step 0 gives -1 from GetDramaChapter and becomes 1.
		_showTutorialEndMsg = false;
		SeqCompose._baseCharaIdx = -1; // リセット

        // チュートリアル開始
		_tutorialStep = step;
		_tutorialDramaChapter = GetDramaChapter(step);
		if(_tutorialDramaChapter <= 0){
			_tutorialDramaChapter = 1;
		}
			
		// The name returned stays Map unless the last branch below recomputes it (changeSequence
		// true and a step other than 3 or 4) or step 5 returns early.
		string seqName = "Map";
    	switch(step){
        	case TutorialStep.IntroDrama: 			// 000 イントロドラマ
			case TutorialStep.UserNameEntry: 		// 001 ユーザー名入力
			case TutorialStep.IntroEnd:				// 002 イントロドラマ終了
				_tutorialQuestID = 210001;
				// 遷移先をマップに指定（本編より古いマップなのでデフォルトのまま）
			 	SeqMap._currentMapType = SeqMap.MapType.Area;
				SeqMap._currentWorldID = 1;
				SeqMap._currentAreaID = 1;
				SeqMap._currentTownID = -1;
				// Only the intro steps reset the saved map, party and gacha preferences.
				InitPlayerPrefs();
				break;
			case TutorialStep.TutorialQuest_1:		// 003 第0章クエスト進行１
			case TutorialStep.TutorialQuest_2:		// 004 第0章クエスト進行２
				_tutorialQuestID = 210001;
				// 遷移先をマップに指定（本編より古いマップなのでデフォルトのまま）
			 	SeqMap._currentMapType = SeqMap.MapType.Area;
				SeqMap._currentWorldID = 1;
				SeqMap._currentAreaID = 1;
				SeqMap._currentTownID = -1;
				break;
			case TutorialStep.SelectRouteQuest:		// 005 ルート選択クエスト
			 	// クエスト進行
			 	_tutorialQuestID = -1;
				// 遷移先をマップに指定（本編より古いマップなのでデフォルトのまま）
			 	SeqMap._currentMapType = SeqMap.MapType.Area;
				SeqMap._currentWorldID = 1;
				SeqMap._currentAreaID = 1;
				SeqMap._currentTownID = -1;
				
			 	// Step 5 hands straight over to NextTutorialSequence(false) with _tutorialStep
			 	// already 5, so the caller gets its name for the following step and this method
			 	// makes no scene change.
			 	if(step == TutorialStep.SelectRouteQuest){
			 		return NextTutorialSequence(false);
			 	}
				break;
			
			case TutorialStep.RouteBattle_1:		// 006 ルートバトル
			case TutorialStep.TownEvent_IntroToMainQuest:	// 007 街イベント：本編発生
			case TutorialStep.RouteBattle_2:		// 017 ルート２
			case TutorialStep.RouteBattle_3:		// 018 ルート３
			case TutorialStep.IntroduceCompose:		// 019 合成解説
			case TutorialStep.DirectToPresent:		// 020 プレゼント誘導

				// クエスト進行
				_tutorialQuestID = -1;
				// 遷移先をマップに指定（本編より古いマップなのでデフォルトのまま）
			 	SeqMap._currentMapType = SeqMap.MapType.Area;
				SeqMap._currentWorldID = 1;
				SeqMap._currentAreaID = 1;
				SeqMap._currentTownID = -1;
				
				break;
			case TutorialStep.FortuneTellerComment:	// 012 占い師のコメント
				_tutorialQuestID = -1;
				
				// 遷移先をマップに指定
			 	SeqMap._currentMapType = SeqMap.MapType.Town;
				SeqMap._currentWorldID = 1;
				SeqMap._currentAreaID = 1;
				SeqMap._currentTownID = 1;
				break;
			// Every step not listed above, including 8 to 11, 13 to 16, None and Max, starts in
			// town 1.
			default:
				_tutorialQuestID = -1;
				
				// 遷移先をマップに指定
			 	SeqMap._currentMapType = SeqMap.MapType.Town;
				SeqMap._currentWorldID = 1;
				SeqMap._currentAreaID = 1;
				SeqMap._currentTownID = 1;
				break;
		}

		if(changeSequence){
			// Steps 3 and 4 enter the tutorial quest instead of loading a scene; the callback
			// reads the new step from the player and opens Event when the entry returned a drama,
			// else SelectBattle.
			if(_tutorialStep == TutorialStep.TutorialQuest_1 
			|| _tutorialStep == TutorialStep.TutorialQuest_2 ){
				DataManager.battle.selectedHelper = null;
				SequenceManager.ShowProgressIcon(true);
				DataManager.accessor.questEntry(
					(DP_RESULT result) => {
						SequenceManager.ShowProgressIcon(false);
		
						if (result != DP_RESULT.OK) {
							// Any failed result becomes the ReturnToTitle exception, which
							// AppInit.HandleLog picks up from the log to show the error window.
							throw new Exception("ReturnToTitle");	
						}

						// 必要演出の場合
						PanelTown._setQuestEffect = true;
						PanelAreaMap._setRouteOpenEffect = true;

						// チュートリアル進行
						_tutorialStep = (TutorialStep)DataManager.user.player.tutorial;

						if (DataManager.battle.hasDrama) {
							SeqEvent.SetDramaInfo(DataManager.battle.drama.dramaID, DataManager.battle.drama.chapter, false, DataManager.battle.drama);
							SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
						}else{
							SequenceManager.ChangeSequence("SelectBattle", TransitionType.FadeWait);
						}					
					},
				
					QuestType.Main, _tutorialQuestID, -1, 0);
			}else{
				// Other steps load the scene listed for them, e.g. 12 loads Lottery and 0 to 2
				// load Intro.
				seqName = GetTutorialSeqName(_tutorialStep);
				SequenceManager.ChangeSequence(seqName);
			}
		}

		return seqName;
	}

	/// <summary>
	/// The keys carry TalrorixPlugin.PlayerPref, so saved values are separate for each account.
	/// </summary>
	public static void InitPlayerPrefs(){

		// World 1 and party slot 0 become the saved defaults, and each area's last route ends are
		// set to -1.
		PlayerPrefs.SetInt("WorldId" + TalrorixPlugin.PlayerPref, 1);
		PlayerPrefs.SetInt("BattlePartyIdx" + TalrorixPlugin.PlayerPref, 0);
		var areaInfos = DataManager.map.getAreas();

		if(areaInfos != null){
			for (int i = 0; i < areaInfos.Length; i++) {	
				// PlayerPrefs lastfrom/lastto
				PlayerPrefs.SetInt("LastFrom" + TalrorixPlugin.PlayerPref + areaInfos[i].areaId, -1);
				PlayerPrefs.SetInt("LastTo" + TalrorixPlugin.PlayerPref + areaInfos[i].areaId, -1);
				var places = areaInfos[i].places;
				
				if( places != null){				
					for (int j = 0 ; j < places.Count ; j++ ) {
		
						// A place with gacha 1 sets the area's first-time flag to 1 and one above
						// 1 sets it to 0; values of 0 or below leave it alone, and with several
						// gacha places the last one decides.
						if(places[j].gacha == 1) {
							// Keyed by the area index i, as the branch below.
							PlayerPrefs.SetInt("FirstTimeGachaFlg_" + TalrorixPlugin.PlayerPref + i, 1);
						}
						else if(places[j].gacha > 1) {
							PlayerPrefs.SetInt("FirstTimeGachaFlg_" + TalrorixPlugin.PlayerPref + i, 0);
						}
					}				
				}
		   	}
		}
	}
	
	/// <summary>
	/// 2:チュートリアル中かどうか
	/// </summary>
	public static bool IsTutorial()
	{
		if(DataManager.user==null || DataManager.user.player==null){
			
			return false;
		}
		
		int tutorial = DataManager.user.player.tutorial;
		
		// Only stored values 0 to 20 count, so -1 or 21 and above give false; this reads the
		// server value, not _tutorialStep.
		if(tutorial < (int)TutorialStep.IntroDrama || tutorial > (int)TutorialStep.DirectToPresent){
			return false;
		}

        return true;
	}


	/// <summary>
	/// チュートリアル中のバトルシーケンスかどうか
	/// </summary>
	public static bool IsTutorialBattle()
	{
		// Reads the local step: before StartTutorial or after ClearTutorialData it is Max and the
		// answer is false.
		if(_tutorialStep == TutorialStep.None || _tutorialStep == TutorialStep.Max){
			return false;
		}

		// For these four battle steps the answer turns false once a scene whose name starts with
		// Battle is loaded; every other step answers true in any scene.
		if(_tutorialStep == TutorialStep.RouteBattle_1
			|| _tutorialStep == TutorialStep.MainQuest_1_1
			|| _tutorialStep == TutorialStep.MainQuest_1_2
			|| _tutorialStep == TutorialStep.RouteBattle_3){
			string nowLevelName = Application.loadedLevelName;
			if(Regex.IsMatch(nowLevelName, @"^Battle.*")){
				return false;
			}
		}
			
		return true;
	}
	

	/// <summary>
	/// 3:チュートリアルを次に進める
	/// </summary>
	public static string NextTutorialSequence(bool changeSequence)
	{
		// The next step is worked out locally, e.g. 11 becomes 12, and the name returned is that
		// step's scene, Lottery, even when the callback loads a different one.
		int iStep = (int)_tutorialStep;
		TutorialStep nextStep = (TutorialStep)(iStep + 1);

		string nextSeq = GetTutorialSeqName(nextStep);
		// The quest entered is _tutorialQuestID, which is 210001 unless StartTutorial last ran for
		// a step outside 0 to 4; here the scene is chosen in the callback, not from nextSeq.
		if(nextStep == TutorialStep.TutorialQuest_1 || nextStep == TutorialStep.TutorialQuest_2) {
			// 次にクエスト進行する場合
			DataManager.battle.selectedHelper = null;
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.questEntry(
				(DP_RESULT result) => {
					SequenceManager.ShowProgressIcon(false);
		
					if (result != DP_RESULT.OK) {
						throw new Exception("ReturnToTitle");	
					}



					// 必要演出の場合
					PanelTown._setQuestEffect = true;
					PanelAreaMap._setRouteOpenEffect = true;
					
					// チュートリアル進行
					_tutorialStep = (TutorialStep)DataManager.user.player.tutorial;
					// A step without a chapter leaves the previous chapter number in place.
					int dramaChapter = GetDramaChapter(_tutorialStep);
					if(dramaChapter > 0){
						_tutorialDramaChapter = dramaChapter;
					}

					if (DataManager.battle.hasDrama) {
						SeqEvent.SetDramaInfo(DataManager.battle.drama.dramaID, DataManager.battle.drama.chapter, false, DataManager.battle.drama);
						SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
					}else{
						SequenceManager.ChangeSequence("SelectBattle", TransitionType.FadeWait);
					}					
				},
				
				QuestType.Main, _tutorialQuestID, -1, 0);
		}
		else {
			// When step 6 is next but the Event scene is still loaded, no server call is made: the
			// step already recorded on the player is taken and its scene is used.
			if(nextStep==TutorialStep.RouteBattle_1 && Application.loadedLevelName == "Event") {
				// バトル直前のイベントスキップ対応
				_tutorialStep = (TutorialStep)DataManager.user.player.tutorial;
				nextSeq = GetTutorialSeqName(_tutorialStep);
			
				int dramaChapter = GetDramaChapter(_tutorialStep);
				if(dramaChapter > 0){
					_tutorialDramaChapter = dramaChapter;
				}
				
				// アニメ無し時は遷移する
				if(changeSequence){
					// The scene only changes when the target differs from the loaded one, so an
					// already loaded Map is not reloaded.
					string nowLevelName = Application.loadedLevelName;
					if(nowLevelName != nextSeq){
						SequenceManager.ChangeSequence(nextSeq);
					}
				}
				return nextSeq;
			}

			// Otherwise the server is asked to advance from the current step value; its callback
			// resyncs _tutorialStep from the player and loads nextSeq if it is not already loaded.
			SequenceManager.ShowProgressIcon(true);
			// 次のチュートリアルに進める
			DataManager.accessor.proceedTutorial(
				(DP_RESULT ret) => {
					SequenceManager.ShowProgressIcon(false);

					if (ret != DP_RESULT.OK) {
						throw new Exception("ReturnToTitle");
					}

					// チュートリアル進行
					_tutorialStep = (TutorialStep)DataManager.user.player.tutorial;
					int dramaChapter = GetDramaChapter(_tutorialStep);
					if(dramaChapter > 0){
						_tutorialDramaChapter = dramaChapter;
					}

					if(changeSequence){
						string nowLevelName = Application.loadedLevelName;
						if(nowLevelName != nextSeq){
							SequenceManager.ChangeSequence(nextSeq);
						}
					}
				},
				(int)_tutorialStep
			);
		}
		return nextSeq;
	}

	public static void UpdateTutorialStep()
	{
		_tutorialStep = (TutorialStep)DataManager.user.player.tutorial;
	}
	
	public static TutorialStep GetCurrentTutorialStep()
	{
		return _tutorialStep;
	}

	public static string GetNextTutorialSequence()
	{
		// Looks up the next step's scene without advancing, e.g. step 4 gives Map for step 5.
		int iStep = (int)_tutorialStep + 1;
		return GetTutorialSeqName((TutorialStep)iStep);
	}

	public static string GetTutorialSeqName(TutorialStep step)
	{
		// Out-of-range steps are clamped: Max or above maps to the last entry (step 20, Map), and
		// None maps to step 0's Intro.
		if((int)step >= (int)TutorialStep.Max){
			return _tutorialSeqName[(int)TutorialStep.Max-1];
		}else if(step == TutorialStep.None){
			return _tutorialSeqName[(int)TutorialStep.IntroDrama];
		}else{
			return _tutorialSeqName[(int)step];
		}
	}
	
	/// <summary>
	/// チュートリアル用のシーケンスかどうか
	/// </summary>
	public static bool IsTutorialSequence()
	{
        // Reports whether the current scene is one the tutorial itself drives, for each step. For
        // example, step 3 or 4 in the scene after a "Battle*" one (the reward) gives true.
        if(!IsTutorial()){
			return false;
		}
		
		string sceneName = Application.loadedLevelName;
		string fromSceneName = SequenceManager.GetLastSequenceName();
		TutorialStep current = GetCurrentTutorialStep();
        // Steps 7, 9 and 20 count in any scene, and the listed battle and town steps never do.
        switch(current){
			case TutorialStep.TutorialQuest_1:			// 003 第0章クエスト進行１
			case TutorialStep.TutorialQuest_2:			// 004 第0章クエスト進行２
				if(Regex.IsMatch(fromSceneName, @"^Battle.*")){
					return true;
				}
				return false;
			case TutorialStep.SelectRouteQuest:			// 005 ルート進行
				if(sceneName == "Reward"){
					return true;
				}
				return false;
			case TutorialStep.FortuneTellerComment:		// 012 占い師のコメント
				if(sceneName == "Lottery"){
					return true;
				}
				return false;
			case TutorialStep.TownEvent_HelperActive:	// 016ヘルパー要請イベント
				if(sceneName == "Map"){
					return true;
				}
				return false;
			
			case TutorialStep.RouteBattle_1:			// 006 ルートバトル
			case TutorialStep.MainQuest_1_1:			// 008 本編バトル前半
			case TutorialStep.MainQuest_1_2:			// 010 本編バトル後半
			case TutorialStep.TownEvent_DirectToBar:	// 011 街イベント：酒場誘導
			case TutorialStep.MainQuest_2_1:			// 013 本編クエスト２
			case TutorialStep.TownEvnet_PartyInfo:		// 014 パーティー誘導
			case TutorialStep.MainQuest_2_2:			// 015 本編バトル後半
			case TutorialStep.RouteBattle_2:			// 017 ルート２
			case TutorialStep.RouteBattle_3:			// 018 ルート３
			case TutorialStep.IntroduceCompose:			// 019 合成解説
				return false;
			
			case TutorialStep.TownEvent_IntroToMainQuest:	// 007 街イベント：本編発生
			case TutorialStep.TownEvent_ChapterInfo:		// 009 街イベント：章解説
			case TutorialStep.DirectToPresent: 				// 020 プレゼント誘導
				return true;
			
			default:
				return false;
		}
	}
	
	/// <summary>
	///  BI用パートネームを取得
	/// </summary>
	public static string GetPartName(TutorialStep step)
	{
		// Comparisons use the underlying numbers: None to 2 give A, 3 and 4 give B, 5 to 12 give
		// C, and 13 up to Max give D.
		if(step <= TutorialStep.IntroEnd){
			return "A";
		}else if(step <= TutorialStep.TutorialQuest_2){
			return "B";
		}else if(step <= TutorialStep.FortuneTellerComment){
			return "C";
		}else{
			return "D";
		}

	}

	public static string GetCurrentPartName()
	{
		TutorialStep step = GetCurrentTutorialStep();
		return GetPartName(step);
	}
	
	/// <summary>
	/// ドラマチャプター番号
	/// </summary>
	public static int GetCurrentChapterNo()
	{
		return _tutorialDramaChapter;
	}


	/// <summary>
	/// There is no upper bound: each call adds one until StartTutorial, a later step change or
	/// ClearTutorialData sets it again.
	/// </summary>
	public static void NextChapter()
	{
		_tutorialDramaChapter++;
	}

	
	public static void FinishTutorial(){
	}
	
	/// <summary>
	/// Restores every static to its initial value, so IsTutorialBattle reports false until
	/// StartTutorial runs again.
	/// </summary>
	public static void ClearTutorialData()
	{
		_tutorialDramaChapter = 1;
		_tutorialQuestID   = 210001;
        _tutorialStep = TutorialStep.Max; 
        _showTutorialEndMsg = false;
    }
    
    /// <summary>
    /// IntroDrama, the two quest steps, None, Max and any unlisted value give -1, which callers
    /// read as no chapter.
    /// </summary>
    private static int GetDramaChapter(TutorialStep step)
    {
		switch(step){
        	case TutorialStep.UserNameEntry: 		// 001 ユーザー名入力
			case TutorialStep.SelectRouteQuest:		// 005 ルート選択クエスト
			case TutorialStep.RouteBattle_1:		// 006 ルートバトル
			case TutorialStep.MainQuest_2_1:		// 013 第２章進行１
				return 1;
			
			case TutorialStep.IntroEnd:				// 002 イントロドラマ終了
			case TutorialStep.TownEvent_IntroToMainQuest:	// 007 街イベント：本編発生
			case TutorialStep.TownEvnet_PartyInfo:		// 014 機械族加入
				return 2;
			
			case TutorialStep.MainQuest_1_1:		// 008 本編バトル前半
				return 3;

			case TutorialStep.TownEvent_ChapterInfo:// 009 街イベント：章解説
			case TutorialStep.MainQuest_2_2:		// 015 機械族加入後バトル
				return 4;
			
			case TutorialStep.MainQuest_1_2:		// 010 本編バトル後半
			case TutorialStep.TownEvent_HelperActive:return 5;	// 016 ヘルパー解説
			
			case TutorialStep.TownEvent_DirectToBar:// 011 街イベント：酒場誘導
			case TutorialStep.RouteBattle_2:		// 017 ルート２
				return 6;
			
			case TutorialStep.RouteBattle_3:		// 018 ルート３
				return 7;
			
			case TutorialStep.FortuneTellerComment:	// 012 占い師：占い解説
			case TutorialStep.IntroduceCompose:		// 019 合成解説
				return 8;

			case TutorialStep.DirectToPresent:		// 020 プレゼント誘導
				return 11;

			default:
				break;
		}
		return -1;	
    }
}
