using UnityEngine;
using System;
using System.Collections.Generic;

// シーケンス管理: each sequence is loaded as the engine loads a scene; the fade, the progress
// icons, the error window and the back key are kept here across sequences.
public class SequenceManager
{
	// シーケンス名 → シーケンスクラス名
	private static readonly Dictionary<string, string> _sequenceClass = new Dictionary<string, string>() {
		{ "TitleTop",		"SeqTitle" },
		{ "Map",			"SeqMap" },
		{ "Party",			"SeqParty" },
		{ "Compose",		"SeqCompose" },
		{ "ComposeResult",	"SeqComposeResult" },
		{ "Present",		"SeqPresent" },
		{ "Shop",			"SeqShop" },
		{ "Reward",			"SeqReward" },
		{ "Friend",			"SeqFriend" },
		{ "Intro",			"SeqIntro" },
		{ "Option",			"SeqOption" },
		{ "Event",			"SeqEvent" },
		{ "Lottery",		"SeqLottery" },
		{ "SelectBattle",	"BattleManager" },
	};

	private static LoadingTransition	_loadingTransition = null;
	private static GameObject			_systemRoot = null;		// エラーウィンドウの親
	private static string				_lastSequenceName = string.Empty;
	private static bool					_isFinishTransition = true;
	private static bool					_isChanging = false;
	private static bool					_isAndroidBack = false;

	// Loading遷移の生成(AppInit.Start)
	public static void CreateLoadingTransition()
	{
		if (_loadingTransition != null) {
			return;
		}
		GameObject obj = new GameObject("LoadingTransition");
		UnityEngine.Object.DontDestroyOnLoad(obj);
		_loadingTransition = obj.AddComponent<LoadingTransition>();
	}

	// シーケンス切り替え
	public static void ChangeSequence(string name)
	{
		ChangeSequence(name, TransitionType.Fade);
	}

	public static void ChangeSequence(string name, TransitionType type)
	{
		// A change already under way is not restarted by a caller that asks again each frame.
		if (IsChanging()) {
			return;
		}
		_isChanging = true;
		// "SelectBattle" picks the battle scene of the quest step's field ("Battle0306"...).
		if (name == "SelectBattle") {
			name = BattleManager.GetSceneName();
		}
		StartTransition(type, () => {
			_lastSequenceName = Application.loadedLevelName;
			Engine.OnLoadLevel -= OnLoadLevel;
			Engine.OnLoadLevel += OnLoadLevel;
			_isChanging = false;
			Application.LoadLevel(name);
		});
	}

	// Application.LoadLevel: the old sequence's objects are gone, the new one is built here
	private static void OnLoadLevel(string name)
	{
		string className;
		Type type = null;
		if (_sequenceClass.TryGetValue(name.StartsWith("Battle") ? "SelectBattle" : name, out className)) {
			type = typeof(SequenceManager).Assembly.GetType(className);
		}
		else {
			// The debug scenes (DebugAddItems, EnemyChecker, SampleGUIViewer...) are named after their class.
			type = typeof(SequenceManager).Assembly.GetType(name);
			if (type != null && !typeof(MonoBehaviour).IsAssignableFrom(type)) {
				type = null;
			}
		}
		if (type == null) {
			Debug.LogError("SequenceManager: no sequence class for \"" + name + "\"");
			return;
		}
		// A sequence whose scene holds more than its class (panels, buttons) ships it as a view.
		GameObject scene = Resources.Load("Scenes/" + name, typeof(GameObject)) as GameObject;
		if (scene != null && scene.GetComponent(type) != null) {
			UnityEngine.Object.Instantiate(scene).name = name;
			return;
		}
		new GameObject(name).AddComponent(type);
	}

	public static string GetLastSequenceName()
	{
		return _lastSequenceName;
	}

	// 遷移開始: act runs once the screen is dark
	public static void StartTransition(TransitionType type, Action act)
	{
		_isFinishTransition = (type != TransitionType.FadeWait);
		if (_loadingTransition == null) {
			if (act != null) {
				act();
			}
			return;
		}
		_loadingTransition.ShowTransition(type, act);
	}

	// 遷移終了 (FadeWait): the new screen is ready
	public static void FinishTransition()
	{
		_isFinishTransition = true;
	}

	public static bool IsFinishTransition(TransitionType type)
	{
		return type != TransitionType.FadeWait || _isFinishTransition;
	}

	public static LoadingTransition.TransitionState GetTransitionState()
	{
		if (_loadingTransition == null) {
			return LoadingTransition.TransitionState.Max;
		}
		return _loadingTransition.GetTransitionState();
	}

	// 通信中アイコン(タッチブロックあり)
	public static void ShowProgressIcon(bool show)
	{
		ShowConnecting(show, true);
	}

	// 通信中アイコン(タッチブロックなし)
	public static void ShowProgressIconNonBlock(bool show)
	{
		ShowConnecting(show, false);
	}

	// OSのプログレス表示: drawn by the connecting icon here
	public static void ShowOSProgressIcon(bool show)
	{
		ShowConnecting(show, true);
	}

	private static void ShowConnecting(bool show, bool block)
	{
		if (_loadingTransition == null) {
			return;
		}
		_loadingTransition.SetProgressText(LoadingTransition.ProgressTxtType.Connecting);
		_loadingTransition.ShowConnecting(show, block);
	}

	public static void ShowLoadingIcon(bool show)
	{
		if (_loadingTransition != null) {
			_loadingTransition.ShowLoading(show);
		}
	}

	public static void ShowTouchPlease(bool show)
	{
		if (_loadingTransition != null) {
			_loadingTransition.ShowTouchPlease(show);
		}
	}

	// エラーウィンドウ: OK gives true, Cancel false; the window is closed before the callback
	// runs, so the callback may open the next one.
	public static void SetErrorWindow(Action<bool> callback, string msg, string okTxt)
	{
		SetErrorWindow(callback, msg, okTxt, null);
	}

	public static void SetErrorWindow(Action<bool> callback, string msg, string okTxt, string cancelTxt)
	{
		if (_systemRoot == null) {
			_systemRoot = new GameObject("SystemWindow");
			UnityEngine.Object.DontDestroyOnLoad(_systemRoot);
		}
		GameObject obj = NGUITools.AddChild(_systemRoot, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		PanelCommonDialog dialog = obj.GetComponent<PanelCommonDialog>();
		bool hasCancel = !string.IsNullOrEmpty(cancelTxt);
		dialog.SetCommonDialog((bool res) => {
			dialog.Dismiss(true);
			if (callback != null) {
				callback(res);
			}
		}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, hasCancel);
		dialog.SetOKButtonTxt(okTxt);
		if (hasCancel) {
			dialog.SetCancelButtonTxt(cancelTxt);
		}
	}

	// 戻るキー
	public static bool IsAndroidBack()
	{
		return _isAndroidBack;
	}

	public static void SetAndroidBack(bool back)
	{
		_isAndroidBack = back;
	}

	// 戻るキー処理のブロック: while a sequence changes or an error window is open
	public static bool GetBlockFlag()
	{
		return IsChanging() || (_systemRoot != null && _systemRoot.transform.childCount > 0);
	}

	private static bool IsChanging()
	{
		return _isChanging && GetTransitionState() == LoadingTransition.TransitionState.FadeIn;
	}

	public static bool IsTutorial()
	{
		return TutorialManager.IsTutorial();
	}
}
