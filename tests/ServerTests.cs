/*
 * Sends DataManager.accessor requests to a GameServer. The constructor connects PlayerSession and
 * clears AppInit.serverErrorMsg, and Dispose removes the log callback and stops the server, so
 * each fact starts fresh. Login runs startLogin through Request, which waits for the callback.
 */
using System;
using UnityEngine;
using Xunit;
using static PlayerSession;

// Requests through DataManager.accessor and the first commit's WebClient and SettingFiles, against the
// game server stand-in started in the test.
public class ServerTests : IDisposable
{
	public ServerTests()
	{
		PlayerSession.Connect();
		// The message is cleared so the StartsWith check in the fatal test sees only that test's
		// message.
		AppInit.serverErrorMsg = string.Empty;
	}

	public void Dispose()
	{
		// The log handler is removed so that one test's handler cannot catch the next test's logs.
		Application.RegisterLogCallback(null);
		GameServer.Server.Stop();
	}

	static void Login()
	{
		Request(done => DataManager.accessor.startLogin(done));
	}

	[Fact]
	public void Login_and_master_download_fill_DataManager()
	{
		Login();
		Assert.NotEqual("INVALID", DataManager.session.getSID());
		Assert.True(DataManager.session.uid > 0);
		Assert.Equal(20, DataManager.user.player.staminaMax);

		var settings = new SettingFiles(false);
		// Update is polled until Done, and stepNow equal to stepMax shows that every download step
		// ran.
		RunUntil(() => settings.Update() == SettingFiles.State.Done);
		Assert.Equal(settings.stepMax, settings.stepNow);
		Assert.Equal("菲娜", DataManager.chara.get(7017).name);
		Assert.Equal("火球", DataManager.skill.get(3).name);
		Assert.Equal("短弓", DataManager.weapon.get(201).name);
		Assert.Equal(4, DataManager.map.getAreas().Length);
		Assert.Equal(300, DataManager.config.stamina_recover);
		Assert.Equal(2, DataManager.environment.limit_request_fail);
	}

	[Fact]
	public void Request_carries_the_signature_fields_WebClient_builds()
	{
		// A new player, at the tutorial's start: finishing step 3 takes it to 4.
		Login();
		DP_RESULT? res = null;
		DataManager.accessor.proceedTutorial(r => res = r, 3);
		RunUntil(() => res != null);
		Assert.Equal(DP_RESULT.OK, res);
		GameServer.Request sent = GameServer.Server.LastRequest;
		// nature: the arguments sorted, the timestamp left out; nat: HMAC-SHA1 of all of them and nature.
		Assert.Matches("^cnt=[0-9a-f]+&tid=3$", sent.Nature);
		// Nat is the HMAC of SignedWithTime followed by a trailing "&".
		Assert.Equal(NativePlugin.HMACSHA1("YOUR_HMAC_SECRET_KEY", sent.SignedWithTime + "&"), sent.Nat);
		Assert.Contains("timestamp=", sent.SignedWithTime);
		Assert.Equal(4, DataManager.user.player.tutorial);
	}

	[Fact]
	public void Fatal_answer_returns_to_title_without_calling_back()
	{
		Login();
		string logged = null;
		// Only exceptions are captured, because the fatal answer surfaces as a logged
		// ReturnToTitle exception.
		Application.RegisterLogCallback((text, stack, type) => { if (type == LogType.Exception) logged = text; });
		bool called = false;
		DataManager.accessor.questEntry(r => called = true, QuestType.Main, 999999);
		RunUntil(() => logged != null);
		Assert.Equal("Exception: ReturnToTitle", logged);
		Assert.StartsWith(Localization.instance.Get("ID_MSG_FATA_ERROR"), AppInit.serverErrorMsg);
		// Five more frames show that the callback never fires later.
		Engine.Run(5);
		Assert.False(called);
	}

	[Fact]
	public void Error_answer_is_retried_then_given_up_through_the_error_window()
	{
		Login();
		// A failure limit of 2 makes the retries end quickly, so the error window with its
		// CancelButton appears while res is still null.
		DataManager.environment.limit_request_fail = 2;
		DP_RESULT? res = null;
		DataManager.accessor.getIncentive(r => res = r, "unknown");
		GameObject giveUp = null;
		RunUntil(() => (giveUp = GameObject.Find("CancelButton")) != null);
		Assert.Null(res);
		UICamera.Tap(giveUp);
		RunUntil(() => res != null);
		// Giving up passes the server's error code to the callback.
		Assert.Equal(DP_RESULT.ERR_ARG_MISMATCH, res);
	}

	[Fact]
	public void Received_present_moves_to_the_player()
	{
		Login();
		// This requires the new player to hold a stone present; otherwise stones is null and the
		// test throws.
		PresentInfo stones = Array.Find(DataManager.user.player.presentList, p => p.data.type == TreasureKind.stone);
		int before = DataManager.user.player.soulStone, presents = DataManager.user.player.presentList.Length;
		DP_RESULT? res = null;
		DataManager.accessor.receivePresent(r => res = r, new long[] { stones.idx });
		RunUntil(() => res != null);
		Assert.Equal(DP_RESULT.OK, res);
		// The soulStone count grows by the present's value, and the present list shrinks by one.
		Assert.Equal(before + stones.data.val, DataManager.user.player.soulStone);
		Assert.Equal(presents - 1, DataManager.user.player.presentList.Length);
	}
}
