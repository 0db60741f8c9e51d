/*
 * Drives the sequence frame through Engine steps. Each test starts from a reset engine, a fresh
 * temporary data path and a loading transition. The game server used for bundles is started only
 * where a test needs it, and Dispose stops it and clears GAME_SERVER. StartServer gets a free
 * loopback port by opening a TcpListener on port 0 and closing it, then publishes the server's
 * base URL in GAME_SERVER.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The frame the sequences run in: sequence changes through the fade, the error window, bundles.
public class FrameTests : IDisposable
{
	public FrameTests()
	{
		Engine.Reset();
		Engine.DataPath = Path.Combine(Path.GetTempPath(), "frame-" + Guid.NewGuid().ToString("N"));
		SequenceManager.CreateLoadingTransition();
	}

	public void Dispose()
	{
		GameServer.Server.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", null);
		Engine.Reset();
	}

	static void StartServer()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		GameServer.Server.Start(port);
		Environment.SetEnvironmentVariable("GAME_SERVER", GameServer.Server.BaseUrl);
	}

	[Fact]
	public void ChangeFadesToTheSequenceAndFadeWaitHoldsUntilFinished()
	{
		SequenceManager.ChangeSequence("First");
		Engine.Step();
		// One step after the change request, the frame already blocks input for the fade.
		Assert.True(SequenceManager.GetBlockFlag());
		Engine.Run(30);
		Assert.Equal("First", Application.loadedLevelName);
		Assert.Equal(LoadingTransition.TransitionState.Max, SequenceManager.GetTransitionState());

		SequenceManager.ChangeSequence("Second", TransitionType.FadeWait);
		Engine.Run(30);
		Assert.Equal("Second", Application.loadedLevelName);
		Assert.Equal("First", SequenceManager.GetLastSequenceName());
		// FadeWait loads the new level but holds in WaitTransition until FinishTransition is
		// called.
		Assert.Equal(LoadingTransition.TransitionState.WaitTransition, SequenceManager.GetTransitionState());
		SequenceManager.FinishTransition();
		Engine.Run(30);
		Assert.Equal(LoadingTransition.TransitionState.Max, SequenceManager.GetTransitionState());
	}

	[Fact]
	public void ErrorWindowAnswersByItsButtonsAndItsCallbackMayOpenTheNext()
	{
		bool? first = null, second = null;
		SequenceManager.SetErrorWindow(r => {
			first = r;
			// Opened from inside the first window's callback, so the window must accept a new
			// request while answering the old one.
			SequenceManager.SetErrorWindow(r2 => second = r2, "again?", "Yes", "No");
		}, "failed", "Retry");
		Engine.Step();
		Assert.Contains("Message: failed", HostProgram.ScreenText());
		Assert.Null(HostProgram.Touch("OKButton"));
		Engine.Step();
		Assert.True(first);
		Assert.Contains("Message: again?", HostProgram.ScreenText());
		// Input stays blocked while the second window is open and is released only after it is
		// answered.
		Assert.True(SequenceManager.GetBlockFlag());
		Assert.Null(HostProgram.Touch("CancelButton"));
		Engine.Step();
		Assert.False(second);
		Assert.False(SequenceManager.GetBlockFlag());
	}

	[Fact]
	public void BundleFetchRetriesAfterAConnectionFailureAndLoadsBlankWhatTheServerLacks()
	{
		StartServer();
		// Started and stopped at once, so GAME_SERVER points at a port where nothing listens and
		// both fetches fail to connect.
		GameServer.Server.Stop();
		AssetBundleManager abm = AssetBundleManager.Get();
		abm.LoadRequest(typeof(TextAsset), "Bundle/Tips", "tips");
		abm.LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", "cha_2d_icon_00001");
		Engine.Run(10);
		// Both requests stay queued after the failure, and the retry prompt is on screen.
		Assert.Equal(2, abm.GetLoadRequestNum());
		Assert.Contains("ID_UI_RETRY", HostProgram.ScreenText());

		// A fresh start picks a new port and updates GAME_SERVER before the retry is touched.
		StartServer();
		Assert.Null(HostProgram.Touch("OKButton"));
		for (int i = 0; i < 100 && abm.GetLoadRequestNum() > 0; i++) Engine.Step();
		Assert.Contains("\"tips\"", ((TextAsset)abm.GetObject(typeof(TextAsset), "tips")).text);
		// The server has no such icon, yet an object is still expected under the name.
		Assert.NotNull(abm.GetObject(typeof(Texture2D), "cha_2d_icon_00001"));
	}
}
