/// <summary>
/// The login session: session id, user id, the key for scrambled answers, and the notices the
/// login brought (news, login and help bonus texts) until each has been shown.
/// </summary>
public class daSession
{
	public string sid = "INVALID";
	public int uid;
	public byte[] DecryptData;

	public string news;
	public string login_bonus;
	public string help_bonus;
	public string day_to_bonus;

	public string getSID()
	{
		return sid;
	}

	public void setSID(string id)
	{
		sid = id;
	}

	public void setNewsShown()
	{
		news = null;
	}

	public void setLoginBonusShown()
	{
		login_bonus = null;
		day_to_bonus = null;
	}

	public void setHelpBonusShown()
	{
		help_bonus = null;
	}
}
