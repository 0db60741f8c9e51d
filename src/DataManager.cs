using System;
using UnityEngine;
using MiniJSON;

/// <summary>
/// Every screen reads the game's data through here: the master data tables, the player's state,
/// the session and the server clock. CreateInstance makes the holders and the accessor that fills
/// them from the server's answers.
/// </summary>
public static class DataManager
{
	public static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	public static DataAccessor accessor;

	public static daUser user;
	public static daSession session;
	public static daConfig config;
	public static daEnvironment environment;
	public static daGameInfo gameinfo;
	public static daWorldArea worldArea;
	public static daFile file;
	public static daCharacter chara;
	public static daSkill skill;
	public static daSupporterAbility superterAbility;
	public static daWeapon weapon;
	public static daCharaMotion motionlist;
	public static daBossParameter bossparameter;
	public static daBattleInfo battleinfo;
	public static daBattle battle;
	public static daMap map;
	public static daQuest quest;
	public static daEpisode episode;
	public static daHome home;
	public static daItem item;
	public static daVarious various;
	public static daMissionList missionlist;
	public static daRaid raid;
	public static daConquest conquest;
	public static daCover cover;
	public static daShop shop;
	public static daTips tips;

	/// <summary>
	/// False once the server reports master data newer than the loaded tables.
	/// </summary>
	public static bool MasterDataVersionValid = true;

	// server time minus local time, in seconds
	static int _serverTimeOffset;

	public static void CreateInstance()
	{
		if( accessor == null )
		{
			GameObject obj = new GameObject("DataAccessor");
			UnityEngine.Object.DontDestroyOnLoad(obj);
			accessor = obj.AddComponent<DataAccessor>();
		}

		session = new daSession();
		config = new daConfig();
		environment = new daEnvironment();
		worldArea = new daWorldArea();
		file = new daFile();
		chara = new daCharacter();
		skill = new daSkill();
		superterAbility = new daSupporterAbility();
		weapon = new daWeapon();
		motionlist = new daCharaMotion();
		bossparameter = new daBossParameter();
		battleinfo = new daBattleInfo();
		map = new daMap();
		quest = new daQuest();
		episode = new daEpisode();
		home = new daHome();
		item = new daItem();
		various = new daVarious();
		missionlist = new daMissionList();
		conquest = new daConquest();
		tips = new daTips();
		ClearProgress();
	}

	/// <summary>
	/// Drops the player's state (user, events, battle, the quests open and the conquest under way)
	/// and keeps the master data and the session, so the next user-data download starts clean.
	/// </summary>
	public static void ClearProgress()
	{
		user = new daUser();
		gameinfo = new daGameInfo();
		battle = new daBattle();
		raid = new daRaid();
		cover = new daCover();
		shop = new daShop();
		quest = new daQuest { digest = quest.digest };
		conquest = new daConquest { expendition = conquest.expendition };
	}

	/// <summary>
	/// Gives the device an id the first time: kept in PlayerPrefs "UUID" until deleted.
	/// </summary>
	public static void IssueUUID()
	{
		if( !PlayerPrefs.HasKey("UUID") )
		{
			PlayerPrefs.SetString("UUID", Guid.NewGuid().ToString());
			PlayerPrefs.Save();
		}
	}

	public static void loadTipsData(TextAsset text)
	{
		daTips_J data = new daTips_J();
		Json.ToObject(data, Json.Deserialize(text.text) as System.Collections.Generic.Dictionary<string, object>);
		data.ToObject(tips);
	}

	/// <summary>
	/// Local clock in unix seconds.
	/// </summary>
	public static int getUnixTime()
	{
		return (int)((DateTime.UtcNow - unixEpoch).Ticks / TimeSpan.TicksPerSecond);
	}

	/// <summary>
	/// The server's clock in unix seconds: the local clock moved by the offset the last answer gave.
	/// </summary>
	public static int getServerTime()
	{
		return getUnixTime() + _serverTimeOffset;
	}

	public static long getServerTimeMsec()
	{
		return (DateTime.UtcNow - unixEpoch).Ticks / TimeSpan.TicksPerMillisecond + _serverTimeOffset * 1000L;
	}

	public static void setServerTime(int time)
	{
		_serverTimeOffset = time - getUnixTime();
	}

	/// <summary>
	/// Unix seconds as a local date and time.
	/// </summary>
	public static DateTime getDateTime(int time)
	{
		return unixEpoch.AddSeconds(time).ToLocalTime();
	}

	/// <summary>
	/// The span between time and the server time in its largest unit: the time left until time
	/// when remain is true ("2天"), else the time passed since it ("3小时前").
	/// </summary>
	public static string getDiffTime(int time, bool remain)
	{
		int diff = remain ? time - getServerTime() : getServerTime() - time;
		if( diff < 0 )
		{
			diff = 0;
		}
		string str;
		if( diff >= 24 * 60 * 60 )
		{
			str = (diff / (24 * 60 * 60)) + "天";
		}
		else if( diff >= 60 * 60 )
		{
			str = (diff / (60 * 60)) + "小时";
		}
		else
		{
			str = (diff / 60) + "分钟";
		}
		return remain ? str : str + "前";
	}

	/// <summary>
	/// Unix seconds as local "yyyy/MM/dd HH:mm", with ":ss" when seconds is true.
	/// </summary>
	public static string getTimeString(int time, bool seconds)
	{
		return getDateTime(time).ToString(seconds ? "yyyy/MM/dd HH:mm:ss" : "yyyy/MM/dd HH:mm");
	}
}
