// Stands in for the device-information utility (ApolloUtil) whose ids WebClient sends as the
// "Platform" and "Device" headers: the engine's platform name and device id.
using UnityEngine;

public static class ApolloUtil
{
	public static string PlatformID { get { return Application.platform.ToString(); } }

	public static string DeviceID { get { return SystemInfo.deviceUniqueIdentifier; } }
}
