using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

// The map as a user goes through it, from the login: world, area, town, quest, helper, party and
// into the battle, with the AP spent on the server stand-in.
public class MapTests : IDisposable
{
	readonly string _dir = Path.Combine(Path.GetTempPath(), "map-" + Guid.NewGuid().ToString("N"));

	public MapTests()
	{
		Engine.Reset();
		Engine.DataPath = _dir;
		Engine.PlayerPrefsPath = Path.Combine(_dir, "prefs.txt");
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		GameServer.Server.Start(port);
		Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Server.BaseUrl);
	}

	public void Dispose()
	{
		GameServer.Server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
		SeqMap.ClearMapStaticValues();
		Engine.Reset();
	}

	static string Tap(string line)
	{
		Assert.Null(HostProgram.Touch(line));
		return HostProgram.RunUntilIdle();
	}

	// This test's player on the server stand-in (each test logs in as a new one).
	static JsonNode ServerPlayer()
	{
		return GameServer.Data.BySid(DataManager.session.sid)["user"]["player"];
	}

	// The AP as the server stand-in counts it.
	static int ServerAP()
	{
		JsonNode pl = ServerPlayer();
		int fill = (int)pl["stmRefillTime"] - GameServer.Server.Now;
		int max = (int)pl["staminaMax"];
		return fill <= 0 ? max : max - (fill + 299) / 300;
	}

	static void RunUntil(Func<bool> done)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done() && clock.Elapsed.TotalSeconds < 30)
			Engine.Step();
		Assert.True(done());
	}

	// Logs in and takes the master data as the title does; with the tutorial done, the map opens
	// on the home screen.
	static void ToMap()
	{
		DataManager.CreateInstance();
		DataManager.accessor.provider.ServerHost = GameServer.Server.BaseUrl;
		DP_RESULT? res = null;
		DataManager.accessor.startLogin(r => res = r);
		RunUntil(() => res != null);
		var settings = new SettingFiles(false);
		RunUntil(() => settings.Update() == SettingFiles.State.Done);
		res = null;
		DataManager.accessor.proceedTutorial(r => res = r, 100);
		RunUntil(() => res != null);
		SequenceManager.ChangeSequence("Map");
		HostProgram.RunUntilIdle();
		Assert.Equal("Map", Application.loadedLevelName);
	}

	// Home select, area 1, its first town, the errand quest there (AP 2, no drama).
	static string ToQuest()
	{
		Tap("Button_HomeSelect");
		Tap("AreaIcon_0001");
		Tap("Landmark_1");
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (label.text == "村之委托" && label.gameObject.activeInHierarchy)
				return Tap(label.transform.parent.name);
		throw new Xunit.Sdk.XunitException("no quest 村之委托 in the town");
	}

	// No helper, the first party, start.
	static string ToBattle()
	{
		Tap("BtnNoHelper");
		return Tap("Panel_PartyCheck/StartButton");
	}

	[Fact]
	public void QuestFromTheWorldMapEntersTheBattleWithTheAPSpent()
	{
		ToMap();
		Assert.Equal(20, ServerAP());
		ToQuest();
		ToBattle();
		Assert.Equal("SelectBattle", Application.loadedLevelName);
		Assert.Equal(18, ServerAP());
		Assert.Equal(215000, (int)GameServer.Data.BySid(DataManager.session.sid)["entry"]["id"]);
	}

	[Fact]
	public void ShortOfAPTheFruitRecoversItAndTheQuestGoesOn()
	{
		ToMap();
		// One AP left, on the server and as the client last heard it.
		int refill = GameServer.Server.Now + 19 * 300;
		ServerPlayer()["stmRefillTime"] = refill;
		DataManager.user.player.stmRefillTime = refill;

		string screen = ToQuest();
		Assert.Contains("Panel_RecoverSelect", screen);
		Tap("RecoverItem_1");
		screen = Tap("Panel_Common/OKButton");
		Assert.Equal(2, (int)ServerPlayer()["item"][1]);
		Assert.Equal(20, ServerAP());

		ToBattle();
		Assert.Equal("SelectBattle", Application.loadedLevelName);
		Assert.Equal(18, ServerAP());
	}

	[Fact]
	public void EachMainMenuEntryOpensItsSequence()
	{
		string[] sequences = { "Party", "Compose", "Lottery", "Friend", "Shop", "Option" };
		ToMap();
		for (int i = 0; i < sequences.Length; i++) {
			Tap("MenuButton_" + (i + 1));
			Assert.Equal(sequences[i], Application.loadedLevelName);
			SequenceManager.ChangeSequence("Map");
			HostProgram.RunUntilIdle();
		}
	}
}
