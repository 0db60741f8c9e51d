using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start as a user runs it, from AppInit: logo, title, world, the touch that logs in.
public class StartTests : IDisposable
{
	public StartTests()
	{
		PlayerSession.Connect();
		Engine.DataPath = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Server.BaseUrl);
	}

	public void Dispose()
	{
		GameServer.Server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
		Localization.instance.currentLanguage = null;	// the table Boot loaded goes with its scene
		Engine.Reset();
	}

	// Logo, title, the shown world chosen: the title waits for the touch.
	static string ToTitle()
	{
		HostProgram.Boot();
		Engine.Run(3);
		Assert.NotNull(GameObject.Find("Logo/Logo0"));
		Assert.Equal(string.Empty, Application.loadedLevelName);
		Assert.Contains("TitleTop/TxtVersion: ver " + AppInit.relVersion, HostProgram.RunUntilIdle(HostProgram.BootMilliseconds));
		Assert.Null(HostProgram.Touch("BtnStart"));
		HostProgram.RunUntilIdle();
		return HostProgram.ScreenText();
	}

	[Fact]
	public void TouchOnTheTitleLogsInDownloadsMasterDataAndChangesToTheFirstSequence()
	{
		ToTitle();
		Assert.Null(HostProgram.Touch("NullTouchScreen"));
		HostProgram.RunUntilIdle();

		Assert.Equal("TitleTop", SequenceManager.GetLastSequenceName());
		Assert.NotEqual("TitleTop", Application.loadedLevelName);
		Assert.NotEqual("INVALID", DataManager.session.sid);
		Assert.NotNull(DataManager.user.player);
	}

	// A pause and resume as the title starts the SDK, before the update check, keeps that start:
	// the update library gets its callbacks before the check.
	[Fact]
	public void APauseBeforeTheUpdateCheckKeepsTheSdkStart()
	{
		glupgrade.getCallback()._onError = null;
		HostProgram.Boot();
		PlayerSession.RunUntil(() => UnityEngine.Object.FindObjectOfType<SeqTitle>() != null);
		Engine.Step();
		Engine.Pause(true);
		Engine.Pause(false);

		Assert.Contains("TitleTop/TxtVersion", HostProgram.RunUntilIdle(HostProgram.BootMilliseconds));
		Assert.NotNull(glupgrade.getCallback()._onError);
	}

	[Fact]
	public void WithTheServerStoppedTheTouchShowsTheErrorWindow()
	{
		ToTitle();
		GameServer.Server.Stop();

		Assert.Null(HostProgram.Touch("NullTouchScreen"));
		string screen = HostProgram.RunUntilIdle();

		Assert.Equal("TitleTop", Application.loadedLevelName);
		Assert.Contains("SystemWindow/Panel_Common(Clone)/Message:", screen);
		Assert.True(SequenceManager.GetBlockFlag());
	}
}
