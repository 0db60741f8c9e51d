/*
 * Checks that a character copied with Object.Instantiate carries the AnimationFileData entries set
 * before the copy. Entries added to the copy afterwards never reach the original, so each instance
 * keeps a table of its own.
 */
using UnityEngine;
using Xunit;

public class AnimationFileDataTests
{
	[Fact]
	public void InstantiatedCharacterKeepsItsOwnCopyOfTheTable()
	{
		Engine.Reset();
		var chara = new GameObject("chara").AddComponent<AnimationFileData>();
		chara.setAnimationData("wait", "Motion/wait", "Motion/", WrapMode.Loop, 1.5f);
		// Registering "wait" a second time is expected to leave the first entry in place: the copy
		// still reports Motion/wait and Loop.
		chara.setAnimationData("wait", "Motion/wait2", "Motion/", WrapMode.Once, 2f);

		var copy = ((GameObject)Object.Instantiate(chara.gameObject)).GetComponent<AnimationFileData>();
		copy.setAnimationData("attack", "Motion/attack", "Motion/", WrapMode.Once, 0.5f);

		Assert.Equal("Motion/wait", copy.getAnimationFilename("wait"));
		Assert.Equal(WrapMode.Loop, copy.getAnimationData("wait")._bDefaultWrap);
		Assert.Equal("Motion/", copy.getAnimationMotionPath("attack"));
		// A name never registered on the original gives null data and an empty filename rather
		// than throwing.
		Assert.Null(chara.getAnimationData("attack"));
		Assert.Equal(string.Empty, chara.getAnimationFilename("attack"));
	}
}
