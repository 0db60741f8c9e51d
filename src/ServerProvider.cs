using System;
using System.Collections.Generic;

/// <summary>
/// Where the requests go and the login session they carry: the server host AppInit (then the
/// chosen world) sets, the SID a login answer gives, kept in DataManager.session, and whether the
/// server asks for a new login (the reload value of its answers changed since the login, as it
/// does when the day changes).
/// </summary>
public class ServerProvider
{
	/// <summary>
	/// True while a login request is out; WebClient holds an answer of the old session until the
	/// new SID is in.
	/// </summary>
	public static bool onLogin = false;

	public string ServerHost;
	public string SSLServerHost;
	public int APIVer;
	/// <summary>
	/// Version of the master data loaded (getConstConfig), 0 before any.
	/// </summary>
	public int MasterVersion;
	public bool needRelogin;

	private int _loginReload = -1;

	/// <summary>
	/// The host name of ServerHost, for the web view's session cookie.
	/// </summary>
	public string ServerDomain
	{
		get { return new Uri(ServerHost).Host; }
	}

	public void CheckForceRelogin(int reload)
	{
		if (_loginReload < 0)
		{
			_loginReload = reload;
		}
		else if (reload != _loginReload)
		{
			needRelogin = true;
		}
	}

	/// <summary>
	/// Takes the session of a login answer: SID, user id and notices into DataManager.session, and
	/// the reload value the next answers are compared with. False when the answer holds no session.
	/// </summary>
	public bool checkLogin(Dictionary<string, object> result)
	{
		object session;
		if (!result.TryGetValue("session", out session) || !(session is Dictionary<string, object>))
		{
			return false;
		}
		MiniJSON.Json.ToObject(DataManager.session, (Dictionary<string, object>)session);
		needRelogin = false;
		_loginReload = -1;
		object mVer;
		if (result.TryGetValue("mVer", out mVer) && mVer is Dictionary<string, object> && ((Dictionary<string, object>)mVer).ContainsKey("reload"))
		{
			_loginReload = Convert.ToInt32(((Dictionary<string, object>)mVer)["reload"]);
		}
		object version;
		if (MasterVersion != 0 && result.TryGetValue("version", out version) && Convert.ToInt32(version) != MasterVersion)
		{
			DataManager.MasterDataVersionValid = false;
		}
		return true;
	}
}
