// Stands in for the platform sign-in and payment SDK (GHome) that TalrorixPlugin calls.
// Answers at once, as a signed-in user of the stand-in. Pay answers unpaid (a non-zero code)
// unless a test sets PayAnswersPaid.
using System;
using System.Collections.Specialized;

public class GHome
{
	public const int UnpaidCode = -1;

	/// <summary>The user the stand-in signs in as.</summary>
	public static string UserID = "10000001";

	/// <summary>Only a test sets this; then Pay answers paid (code 0).</summary>
	public static bool PayAnswersPaid = false;

	static GHome _instance;

	public static GHome GetInstance()
	{
		if (_instance == null)
			_instance = new GHome();
		return _instance;
	}

	static string CurrentTicket { get { return "ticket_" + UserID; } }

	static void Answer(Action<int, string, NameValueCollection> cb, int code, string msg, NameValueCollection data)
	{
		if (cb != null)
			cb(code, msg, data ?? new NameValueCollection());
	}

	public void Initialize(string gameID, Action<int, string, NameValueCollection> cb)
	{
		Answer(cb, 0, string.Empty, null);
	}

	public void Destroy() { }

	public void Login(Action<int, string, NameValueCollection> cb)
	{
		var data = new NameValueCollection();
		data.Add("userid", UserID);
		data.Add("ticket", CurrentTicket);
		Answer(cb, 0, string.Empty, data);
	}

	public void Logout(Action<int, string, NameValueCollection> cb)
	{
		Answer(cb, 0, string.Empty, null);
	}

	public void Pay(string orderID, string areaID, string productID, string extend, Action<int, string, NameValueCollection> cb)
	{
		if (PayAnswersPaid)
			Answer(cb, 0, string.Empty, null);
		else
			Answer(cb, UnpaidCode, "Payment is not available (stand-in).", null);
	}

	public void GetAreaConfig(Action<int, string, NameValueCollection> cb)
	{
		Answer(cb, 0, string.Empty, null);
	}

	public void GetProductConfig(Action<int, string, NameValueCollection> cb)
	{
		Answer(cb, 0, string.Empty, null);
	}

	public void GetTicket(string gameID, string areaID, Action<int, string, NameValueCollection> cb)
	{
		var data = new NameValueCollection();
		data.Add("ticket", CurrentTicket);
		Answer(cb, 0, string.Empty, data);
	}

	public void DoExtend(int command, NameValueCollection data, Action<int, string, NameValueCollection> cb)
	{
		Answer(cb, 0, string.Empty, null);
	}

	public void LoginArea(string areaID) { }

	public void GetChannelCode() { }

	public void Pause() { }

	public void Resume() { }

	public void ShowFloatIcon(bool show, int position) { }
}
