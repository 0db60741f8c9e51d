// Stands in for the older SDK's advertising call (SndPlugin.SNDAD): shows nothing, counts the call.
namespace com.snda.sysdev
{
	public static class SndPlugin
	{
		public static int AdCalls;

		public static void SNDAD() { AdCalls++; }
	}
}
