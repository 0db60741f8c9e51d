using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using com.snda.sysdev;

/// <summary>
/// Static wrapper around the platform SDK calls (GamePlus, glupgrade, ActSDKUnity, push config). It
/// keeps the session's user, ticket and area in static fields that Login, GetTicket and the setters
/// update and that Buy, RunEvent and the URL/key properties read, and it turns each JSON callback
/// into a DP_RESULT for the caller.
/// </summary>
public class PrivoDex_Plugin : MonoBehaviour {

	public PrivoDex_Plugin() {
	}

	/// <summary>
	/// Defaults that stand until SetUserInfo, Login, GetTicket or the AreaID setter overwrites
	/// them.
	/// </summary>
	private static string _sndGameID = "YOUR_GAME_ID";
	private static string _channelID = "GG100";
	private static string _areaID = "0";
	private static string _userID = "10000010";
	private static string _ticket = "10000010";
	private static string _worldInfoURL = "http://platform.example/merchant/queryAreaInfo?appId=";
	private static string _worldInfoURL_review = "http://platform.example/merchant/queryAreaInfo?area_code=999&appId=";
	private static string _serviceInfoURL = "http://platform.example/merchant/queryServiceInfo?appId=";
	private static string _purchaseMessage = string.Empty;
	/// <summary>
	/// Created once, when the type is first used, and reused by every GetPushID call.
	/// </summary>
	static AndroidJavaClass cls_CompassActivity_push = new AndroidJavaClass( "com.sdg.android.gt.sdk.push.GTPushConfig" );
	private static bool _inReview = false;

	public static string GameID {
		get { return _sndGameID; }
	}
	public static string ChannelID {
		get { return _channelID; }
	}
	public static string AreaID {
		get {
			return _areaID;
		}
		set {
			_areaID = value;
		}
	}
	public static string UserID {
		get {
			return _userID;
		}
		set {
			_userID = value;
		}
	}
	public static string Ticket {
		get {
			return _ticket;
		}
		set {
			_ticket = value;
		}
	}
	
	public static string WorldInfoURL {
		get {
			// InReview picks the review URL, which adds an area_code parameter before appId.
			return _inReview ? _worldInfoURL_review : _worldInfoURL;
		}
	}
	public static string ServiceInfoURL {
		get {
			return _serviceInfoURL;
		}
	}
	public static string MID {
		get {
			// Query fragment, for example user "10000010" gives "&mid=10000010".
			return "&mid=" + _userID;
		}
	}
	public static bool InReview {
		get {
			return _inReview;
		}
		set {
			_inReview = value;
		}
	}
	public static string PlayerPref {
		get {
			// Per-user, per-area key, for example user "10000010" in area "0" gives "10000010_0".
			return _userID + "_" + _areaID;
		}
	}
	
	public static void SetUserInfo(string id, string ticket)
	{
		_userID = id;
		_ticket = ticket;
	}

	public static string PurchaseMessage
	{
		get
		{
			return _purchaseMessage;
		}
		set
		{
			_purchaseMessage = value;
		}
	}

	public static void Init()
	{
		GamePlus.Init(_sndGameID);
		glupgrade.gluInit();
		// Init registers the event-close callback after GamePlus and glupgrade are set up.
		ActSDKUnity.InitUpgrade("Snd_Event_Callback", new CloseDelegate(SndDelegate.onEventClose));
	}

	public static void Login(Action<DP_RESULT> resultCB)
	{
		GamePlus.Login(false, false, 
			delegate(string json) 
			{
				Dictionary<string,object> dic = Json.Deserialize(json) as Dictionary<string, object>;
				DP_RESULT result = DP_RESULT.ERR_UNKNOWN;
				// The "code" value is parsed and cast without a range check, so an unlisted number
				// still becomes a DP_RESULT, and a missing "code" key throws.
				result = (DP_RESULT)int.Parse(dic["code"].ToString());
				// UserID and Ticket change only on success, but the callback runs for every code.
				if (result == DP_RESULT.OK)
				{
	    			Dictionary<string,object> data = dic["data"] as Dictionary<string, object>;
					UserID = data["userid"].ToString();
					Ticket = data["ticket"].ToString();      
				}
				
				resultCB(result);
			});		
	}

	public static void Logout(Action<DP_RESULT> resultCB)
	{
		GamePlus.Logout(
			delegate(string json) 
			{
				Dictionary<string,object> dic = Json.Deserialize(json) as Dictionary<string, object>;
				DP_RESULT result = DP_RESULT.ERR_UNKNOWN;
				result = (DP_RESULT)int.Parse(dic["code"].ToString());
				if (result == DP_RESULT.OK)
				{
					resultCB(result);
				}
				else
				{
					// Any non-OK logout shows an error window, and the caller receives ERR_UNKNOWN
					// only once the window's callback fires.
					SequenceManager.SetErrorWindow((bool res2) => resultCB(DP_RESULT.ERR_UNKNOWN), Localization.instance.Get("sndLogoutFail"), "OK", null);
				}
			});		
	}

	public static void GetTicket(Action<DP_RESULT> resultCB, string appID, string areaID)
	{
		GamePlus.GetTicket(appID, areaID, 
			delegate(string ticket) 
			{
				Dictionary<string,object> dic = Json.Deserialize(ticket) as Dictionary<string, object>;
     			// The response code is not read here, so the caller always receives OK once
     			// "data.ticket" parses.
     			Dictionary<string,object> data = dic["data"] as Dictionary<string, object>;
				Ticket = data["ticket"].ToString();      
				
				resultCB(DP_RESULT.OK);
			});
	}
	
	public static void Buy(Action<DP_RESULT> resultCB, string orderid, string productID, string extend)
	{
		// Cleared first so a message left over from an earlier purchase is not read while this
		// payment is pending.
		PurchaseMessage = string.Empty;
		
    		// The order is placed in whatever area _areaID holds at call time.
    		GamePlus.Pay( orderid, _areaID, productID, extend,
			delegate(string json)
			{
				Dictionary<string,object> dic = Json.Deserialize(json) as Dictionary<string, object>;
				DP_RESULT result = DP_RESULT.ERR_UNKNOWN;
				result = (DP_RESULT)int.Parse(dic["code"].ToString());
				PurchaseMessage = dic["message"].ToString();
				
				resultCB(result);
			});	
	}
	
	public static void SetGameArea(string areaID)
	{
		GamePlus.SetGameArea(areaID);
	}

	public static void SndAd()
	{
		SndPlugin.SNDAD ();
	}

	public static void RunEvent(string sessionID)
	{
		// _areaID must be a numeric string here, or int.Parse throws.
		ActSDKUnity.openAct(DataManager.environment.event_sdk_url, _sndGameID, int.Parse(_areaID), sessionID, "{}");
	}

	public static string GetPushID()
	{
		string pushID = string.Empty;

		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// init runs before getPushId on every call, using the current activity.
				cls_CompassActivity_push.CallStatic( "init", jo, _sndGameID );
				pushID = cls_CompassActivity_push.CallStatic<string>( "getPushId", jo );
			}
		}

		return pushID;
	}

	public static void CheckNetworkStatus(Action<bool> resultCB)
	{
		int res1 = glupgrade.checkNetworkStatus();
		// A status of 0 reports no network, and any other value reports connected.
		if (res1 == 0) { resultCB(false); return; }
		resultCB (true);
	}

	public static void InitUpgrade(Action<int> resultCB)
	{
		int res = glupgrade.InitUpgrade ();
		
		// The upgrade init status is passed to the caller unchanged.
		resultCB (res);
	}

	public static void StartUpgrade()
	{
		glupgrade.startUpdate();
	}

	public static void StopUpgrade()
	{
		glupgrade.stopUpdate();
	}
}

/// <summary>
/// Each non-idle value is a separate bit (1, 2, 4), so the values can be combined with OR.
/// </summary>
public enum APIRESPONSE : int {
	API_IDLE = 0,
	API_USE_CRYPTO = 1,
	API_USE_GZIP = 2,
	API_USE_ZLIB = 4,
}
