/*
 * Checks that a SndDelegate object survives Application.LoadLevel while the other scene objects
 * are destroyed, and that the load reaches Engine.OnLoadLevel once.
 */
using UnityEngine;
using Xunit;

public class SndDelegateTests
{
	[Fact]
	public void SurvivesLevelLoadsWhileTheSceneIsDestroyed()
	{
		Engine.Reset();
		var loaded = new System.Collections.Generic.List<string>();
		Engine.OnLoadLevel = loaded.Add;
		var snd = new GameObject("SndDelegate").AddComponent<SndDelegate>();
		var scene = new GameObject("Title");

		Application.LoadLevel("Map");
		Engine.Step();

		Assert.True(snd != null);
		// Unity's overloaded == makes a destroyed object equal null.
		Assert.True(scene == null);
		Assert.Equal("Map", Application.loadedLevelName);
		Assert.Equal(new[] { "Map" }, loaded);
	}
}
