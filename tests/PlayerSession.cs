using System;
using System.IO;
using UnityEngine;
using Xunit;

// A new player (a device of its own) logged in to the server stand-in (started in-process) with the
// master data read, past the tutorial, for tests that drive screens against it.
public class PlayerSession : IDisposable
{
	public PlayerSession() : this(null) { }

	// prefsName: prefs of the test's own (the tips shown once, the expedition last browsed), and the
	// map opening where a player comes in anew, whatever an earlier test left.
	public PlayerSession(string prefsName)
	{
		if (prefsName != null) {
			string dir = Path.Combine(Path.GetTempPath(), prefsName + "-" + Guid.NewGuid().ToString("N"));
			Engine.DataPath = dir;
			Engine.PlayerPrefsPath = Path.Combine(dir, "prefs.txt");
		}
		Connect();
		Request(done => DataManager.accessor.startLogin(done));
		var settings = new SettingFiles(false);
		RunUntil(() => settings.Update() == SettingFiles.State.Done);
		Request(done => DataManager.accessor.proceedTutorial(done, (int)TutorialManager.TutorialStep.Max));
		SeqReward.ClearNewCardList();
		SeqReward._isLottery = false;
		if (prefsName != null)
			SeqMap.ClearMapStaticValues();
	}

	// The server stand-in started, a clean scene, and a device and platform account never seen before
	// (a login sends the signed-in account before the device): the next login is a new player.
	public static void Connect()
	{
		GameServer.Server.Start(0);
		Engine.Reset();
		DataManager.CreateInstance();
		DataManager.accessor.provider.ServerHost = GameServer.Server.BaseUrl;
		PlayerPrefs.DeleteKey("UUID");
		GHome.UserID = Guid.NewGuid().ToString("N");
		TalrorixPlugin.Login((code, msg) => { });
	}

	public void Dispose()
	{
		GameServer.Server.Stop();
		Engine.Reset();
		Engine.DataPath = null;
		Engine.PlayerPrefsPath = null;
	}

	// Frames run as fast as they can; answers take real time.
	public static void RunUntil(Func<bool> done)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < 30)
			Engine.Step();
		Assert.True(done());
	}

	public static void Request(Action<Action<DP_RESULT>> send)
	{
		DP_RESULT? res = null;
		send(r => res = r);
		RunUntil(() => res != null);
		Assert.Equal(DP_RESULT.OK, res);
	}

	// A touch as the host delivers a line, and the screen once the game is idle.
	public static string Tap(string line)
	{
		Assert.Null(HostProgram.Touch(line));
		return HostProgram.RunUntilIdle();
	}

	public static string Label(string path)
	{
		GameObject go = HostProgram.Find(path);
		return (go == null) ? null : go.GetComponent<UILabel>().text;
	}

	// A touch on the screen where no button is.
	public static void TouchScreen()
	{
		UICamera.lastHit = new RaycastHit();
		FingerGestures.Tap(Vector2.zero);
	}
}
