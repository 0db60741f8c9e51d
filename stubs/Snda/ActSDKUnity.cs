// Stands in for the older SDK's event-page module (ActSDKUnity) and its close callback type:
// no event page opens, so the close callback is never called.
namespace com.snda.sysdev
{
	public delegate void CloseDelegate();

	public static class ActSDKUnity
	{
		public static void InitUpgrade(string callbackObject, CloseDelegate onClose) { }

		public static void openAct(string url, string gameID, int areaID, string sessionID, string extend) { }
	}
}
