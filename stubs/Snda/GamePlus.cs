// Stands in for the older platform SDK's sign-in and payment (GamePlus), used by PrivoDex_Plugin.
// Answers at once with JSON: signed in as the stand-in user; Pay answers unpaid.
using System;

namespace com.snda.sysdev
{
	public static class GamePlus
	{
		const string UserID = "10000001";
		const string Ticket = "ticket_" + UserID;

		public static void Init(string gameID) { }

		public static void Login(bool autoLogin, bool guest, Action<string> cb)
		{
			cb("{\"code\":0,\"message\":\"\",\"data\":{\"userid\":\"" + UserID + "\",\"ticket\":\"" + Ticket + "\"}}");
		}

		public static void Logout(Action<string> cb)
		{
			cb("{\"code\":0,\"message\":\"\"}");
		}

		public static void GetTicket(string appID, string areaID, Action<string> cb)
		{
			cb("{\"code\":0,\"message\":\"\",\"data\":{\"ticket\":\"" + Ticket + "\"}}");
		}

		public static void Pay(string orderID, string areaID, string productID, string extend, Action<string> cb)
		{
			cb("{\"code\":-1,\"message\":\"Payment is not available (stand-in).\"}");
		}

		public static void SetGameArea(string areaID) { }
	}
}
