/*
 * Checks that DebugUtils error logging reaches the callback set with
 * Application.RegisterLogCallback and drops empty or null messages. LogDelay holds an error until
 * update, which writes it once with its stack appended.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class DebugUtilsTests
{
	static List<string> CatchErrors()
	{
		// The reset first drops callbacks and logs left by an earlier test.
		Engine.Reset();
		var errors = new List<string>();
		Application.RegisterLogCallback((condition, stack, type) => { if (type == LogType.Error) errors.Add(condition); });
		return errors;
	}

	[Fact]
	public void LogErrorReachesTheLogCallbackAndDropsEmptyMessages()
	{
		List<string> errors = CatchErrors();
		DebugUtils.LogError("");
		DebugUtils.LogError(null);
		DebugUtils.LogError("save failed");
		Assert.Equal(new[] { "save failed" }, errors);
	}

	[Fact]
	public void DelayedErrorIsWrittenWithItsStackOnUpdateOnly()
	{
		List<string> errors = CatchErrors();
		DebugUtils.LogDelay.create();
		DebugUtils.LogDelay.LogErrorFunc("lost connection");
		Assert.Empty(errors);
		DebugUtils.LogDelay.update();
		Assert.Single(errors);
		// The stack follows the message directly, with no separator before "stack: ".
		Assert.StartsWith("lost connectionstack: ", errors[0]);
		DebugUtils.LogDelay.update();
		Assert.Single(errors);
		DebugUtils.LogDelay.dest();
	}
}
