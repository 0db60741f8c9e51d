using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The start of the screen tests: a fresh engine with its own data folder, the server stand-in on a free
// port (GAME_SERVER pointing at it), a player logged in through DataManager.accessor and the master data
// the screens read. Touches go as the host delivers them.
public abstract class LoggedIn : IDisposable
{
	protected LoggedIn()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		GameServer.Server.Start(port);
		Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Server.BaseUrl);
		Engine.Reset();
		Engine.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Engine.PlayerPrefsPath = Path.Combine(Engine.DataPath, "PlayerPrefs.txt");
		DataManager.CreateInstance();
		DataManager.accessor.provider.ServerHost = GameServer.Server.BaseUrl;
		DP_RESULT? res = null;
		DataManager.accessor.startLogin(r => res = r);
		RunUntil(() => res != null);
		Assert.Equal(DP_RESULT.OK, res);
		foreach (Action<Action<DP_RESULT, System.Threading.Thread>> master in new Action<Action<DP_RESULT, System.Threading.Thread>>[] {
				DataManager.accessor.getConstConfig, DataManager.accessor.getMasterItemList, DataManager.accessor.getMasterQuestData,
				DataManager.accessor.getMasterCharaInfo, DataManager.accessor.getMasterWeaponList }) {
			System.Threading.Thread worker = null;
			master((r, t) => worker = t);
			RunUntil(() => worker != null);
			worker.Join();
		}
	}

	public void Dispose()
	{
		GameServer.Server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
	}

	// The player's record on the server stand-in.
	protected static System.Text.Json.Nodes.JsonObject ServerPlayer()
	{
		return GameServer.Data.BySid(DataManager.session.sid);
	}

	protected static void RunUntil(Func<bool> done)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < 30)
			Engine.Step();
		Assert.True(done());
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

	// The active object of that name or path end.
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
