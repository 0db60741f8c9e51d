using System;
using System.IO;
using UnityEngine;
using Xunit;

// The screen tests' start: a PlayerSession (a player logged in to the server stand-in, master data read,
// past the tutorial) with a data folder of its own and GAME_SERVER naming the stand-in, as the asset
// downloads read it. Touches go as the host delivers them.
public abstract class LoggedIn : IDisposable
{
	readonly PlayerSession _session;

	protected LoggedIn()
	{
		Engine.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Engine.PlayerPrefsPath = Path.Combine(Engine.DataPath, "PlayerPrefs.txt");
		_session = new PlayerSession();
		Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Server.BaseUrl);
	}

	public void Dispose()
	{
		_session.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
	}

	// The player's record on the server stand-in.
	protected static System.Text.Json.Nodes.JsonObject ServerPlayer()
	{
		return GameServer.Data.BySid(DataManager.session.sid);
	}

	// As the host does after a line: frames until no request is pending for a while.
	protected static void Idle()
	{
		for (int still = 0; still < 30; ) {
			Engine.Step();
			still = Engine.PendingRequests > 0 ? 0 : still + 1;
		}
	}

	protected static void ChangeSequence(string name)
	{
		SequenceManager.ChangeSequence(name);
		Idle();
		Assert.Equal(name, Application.loadedLevelName);
	}

	// The active object of that name or path end, as the host finds it.
	protected static GameObject Find(string path)
	{
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (t.gameObject.activeInHierarchy && ("/" + PathOf(t)).EndsWith("/" + path)) return t.gameObject;
		return null;
	}

	static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	protected static void Tap(string path)
	{
		GameObject go = Find(path);
		Assert.True(go != null, "no active " + path);
		UICamera.Tap(go);
		Idle();
	}

	// Types into a UIInput; a text ending in "\n" submits it.
	protected static void Type(string path, string text)
	{
		GameObject go = Find(path);
		Assert.True(go != null, "no active " + path);
		UICamera.Notify(go, "OnInput", text);
		Idle();
	}

	protected static string Label(string path)
	{
		return Find(path).GetComponent<UILabel>().text;
	}
}
