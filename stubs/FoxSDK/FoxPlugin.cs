// Stands in for the ad-conversion tracking SDK (FoxSDK.FoxPlugin): each call is recorded in Sent
// and nothing leaves the machine. addParameter's values go out with the next sendLtv.
using System.Collections.Generic;

namespace FoxSDK
{
	public static class FoxPlugin
	{
		/// <summary>One line per call, e.g. "sendLtv 777 42 Story=3".</summary>
		public static readonly List<string> Sent = new List<string>();

		static readonly List<string> _parameters = new List<string>();

		public static void sendConversion(string url) { Sent.Add("sendConversion " + url); }

		public static void addParameter(string name, string value) { _parameters.Add(name + "=" + value); }

		public static void sendLtv(int cvID, string adID)
		{
			string line = "sendLtv " + cvID + " " + adID;
			if (_parameters.Count > 0)
				line += " " + string.Join("&", _parameters);
			_parameters.Clear();
			Sent.Add(line);
		}

		public static void sendStartSession() { Sent.Add("sendStartSession"); }

		public static void sendEndSession() { Sent.Add("sendEndSession"); }
	}
}

namespace FoxSDK.LtvContainer
{
	// The game imports this namespace but calls nothing in it; the type only makes the namespace exist.
	internal static class NamespaceMarker { }
}

namespace FoxSDK.Analytics2
{
	// The game imports this namespace but calls nothing in it; the type only makes the namespace exist.
	internal static class NamespaceMarker { }
}
