/*
 * Checks that AotSafe.ForEach casts each element to the given type and treats a null list as no
 * elements. An element of another type makes it throw InvalidCastException.
 */
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Xunit;

public class AotSafeTests
{
	[Fact]
	public void ForEachCastsEachElementAndSkipsNull()
	{
		var seen = new List<long>();
		AotSafe.ForEach<long>(new ArrayList { 1L, 2L }, seen.Add);
		AotSafe.ForEach<long>(null, seen.Add);
		Assert.Equal(new long[] { 1, 2 }, seen);
		Assert.Throws<System.InvalidCastException>(() => AotSafe.ForEach<long>(new ArrayList { "x" }, seen.Add));
	}
}
