/*
 * Static wrappers around the GHome platform SDK singleton and the glupgrade updater. Most calls
 * forward to GHome and reduce its (code, message, data) callback to the caller's simpler Action,
 * which gets code and message or just the code. Session state lives in static fields. A successful
 * Login stores the user ID and ticket, and GetTicket refreshes the ticket. The public area ID is
 * passed on by Pay, GetTicket, LoginArea and SubmitExtendData. RunUpdate chains a network check,
 * upgrade initialization and, for results 1 or 2, starting the upgrade.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;

using MiniJSON;
using Ionic.Zip;

// プラットフォームSDKプラグイン
public class TalrorixPlugin : MonoBehaviour
{
	/// <summary>
	/// Chooses between the two world-info URLs; changed through InReview or ADStatus.
	/// </summary>
	static bool _inReview = false;
	
	public static string _selravikGameID = "YOUR_GAME_ID";
	public static string _channelID = "GG100";
	
	public static string _areaID = "0";
	public static string _areaName = string.Empty;
	
	public static string _extendInfo = string.Empty;
	
	/// <summary>
	/// Both stay at their initial values until a successful Login, and GetTicket can later replace
	/// the ticket.
	/// </summary>
	private static string _userID = string.Empty;
	private static string _ticket = "unity_editor_ticket";
	public static string UserID{ get{ return _userID; } }
	/// <summary>
	/// Query fragment that carries the user ID, e.g. user "42" gives "&amp;mid=42"; only
	/// "&amp;mid=" before login.
	/// </summary>
	public static string MID{ get{ return "&mid=" + _userID; } }
	public static string Ticket{ get{ return _ticket; } }
	/// <summary>
	/// Key that joins the user and area, e.g. user "42" in area "0" gives "42_0".
	/// </summary>
	public static string PlayerPref{get{ return _userID + "_" + _areaID; } }

	public static bool InReview{ get{ return _inReview; } set{ _inReview = value; } }
	
	// 世界サーバーのURLは開発向けと審査向けで異なるため分けて対応
	public static string _worldInfoURL = "http://gsk.platform.example/merchant/queryAreaInfo?appId=";
	private static string _worldInfoURL_review = "http://gsk.platform.example/merchant/queryAreaInfo?area_code=999&appId=";
	private static string _serviceInfoURL = "http://gsk.platform.example/merchant/queryServiceInfo?appId=";

	public static string WorldInfoURL{ get{ return _inReview ? _worldInfoURL_review : _worldInfoURL; } }
	
	private static string _purchaseMessage = string.Empty;
	public static string PurchaseMessage{ get{ return _purchaseMessage; } set{ _purchaseMessage = value; } }

	/// <summary>
	/// Forwards the SDK's code and message to resultCB and drops the data collection.
	/// </summary>
	public static void Initialize( Action<int, string> resultCB )
	{
		GHome.GetInstance().Initialize(_selravikGameID,
			delegate(int code, string msg, NameValueCollection data){
				resultCB.Invoke(code, msg);
			});
	}

	public static void Destroy()
	{
		GHome.GetInstance().Destroy();
	}

	/// <summary>
	/// On code 0 the user ID and ticket are copied from the data and the float icon is shown.
	/// resultCB is invoked in every case, after that update.
	/// </summary>
	public static void Login( Action<int, string> resultCB )
	{
		GHome.GetInstance().Login(
			delegate(int code, string msg, NameValueCollection data){
				if( code == 0 )
				{
					_userID = data.Get("userid");
					_ticket = data.Get("ticket");

					GHome.GetInstance().ShowFloatIcon(true, 0);
				}
					
				resultCB.Invoke(code, msg);
			});
	}

	public static void Logout( Action<int, string> resultCB )
	{
		// The float icon is hidden whatever code the SDK returns.
		GHome.GetInstance().Logout(
			delegate(int code, string msg, NameValueCollection data){
				GHome.GetInstance().ShowFloatIcon(false, 0);
				resultCB.Invoke(code, msg);
			});
	}
	
	public static void Pay( string orderid, string productID, string extend, Action<int, string> resultCB )
	{
		// The purchase is tied to the current _areaID.
		GHome.GetInstance().Pay(orderid, _areaID, productID, extend,
			delegate(int code, string msg, NameValueCollection data){
				resultCB.Invoke(code, msg);
			});
	}

	public static void GetAreaConfig( Action<int, string> resultCB )
	{
		GHome.GetInstance().GetAreaConfig(
			delegate(int code, string msg, NameValueCollection data){

    			// Parses the JSON held under the "data" entry and returns early if it is not an
    			// object. A missing key then throws from the dictionary indexer.
    			Dictionary<String, System.Object> info = Json.Deserialize(data.Get("data")) as Dictionary<String, System.Object>;
    			if( info == null ) return;
    			string code_cfg = info["area_code"].ToString();
    			string area_cfg = info["name"].ToString();
    	});
	}

	public static void GetProductConfig()
	{
		GHome.GetInstance().GetProductConfig(
			delegate(int code, string msg, NameValueCollection data){

    			Dictionary<String, System.Object> info = Json.Deserialize(data.Get("data")) as Dictionary<String, System.Object>;
    			if( info == null ) return;
    			string productCode = info["product_code"].ToString();
    			string name = info["item_name"].ToString();
    			string money = info["money"].ToString();
    			string type = info["type"].ToString();
    	});
	}
	
	public static void GetTicket( Action<int, string> resultCB )
	{
		// On code 0 only the ticket is replaced; the user ID is unchanged.
		GHome.GetInstance().GetTicket(_selravikGameID, _areaID, 
			delegate(int code, string msg, NameValueCollection data){
				
				if( code == 0 )
				{
					_ticket = data.Get("ticket");
				}
				
				resultCB.Invoke(code, msg);
			});
	}

	public static void MarketExitPage( Action<int> resultCB )
	{
		// Sends extension command 1005 and passes back only the result code.
		GHome.GetInstance().DoExtend(1005, null,
			delegate(int code, string msg, NameValueCollection data){
				resultCB.Invoke(code);
			});
	}
	
	public static void Pause( Action<int> resultCB )
	{
		GHome.GetInstance().DoExtend(1004, null,
			delegate(int code, string msg, NameValueCollection data){
				
				resultCB.Invoke(code);
			});
	}
	
	
	public static void Resume( Action<int> resultCB )
	{
		GHome.GetInstance().DoExtend(1004, null,
			delegate(int code, string msg, NameValueCollection data){
				
				resultCB.Invoke(code);
			});
	}

	public static void SubmitExtendData( int command )
	{
		// Reads DataManager.user.player, so a player must be loaded first. The role fields are
		// serialized to JSON, wrapped under "data" with a ucAction entry, and the SDK's reply is
		// ignored.
		Hashtable ht = new Hashtable();
		ht.Add("roleId", DataManager.user.player.open_id);
		ht.Add("roleName", DataManager.user.player.name);
		ht.Add("roleLevel", DataManager.user.player.lv.ToString());
		ht.Add("zoneId", _areaID);
		ht.Add("zoneName", _areaName);
		
		string roleStr = Json.Serialize(ht);
		
		NameValueCollection roleNvc = new NameValueCollection();
		roleNvc.Add("ucAction", "loginGameRole");
		roleNvc.Add("data", roleStr);
		
		GHome.GetInstance().DoExtend(command, roleNvc,
			(int exCode, string exMsg, NameValueCollection exData) => {});
	}
	
	public static void LoginArea()
	{
		GHome.GetInstance().LoginArea(_areaID);
	}
	
	public static void GetChannelCode()
	{
		GHome.GetInstance().GetChannelCode();
	}
	
	public static void Pause()
	{
		GHome.GetInstance().Pause();
	}
	
	public static void Resume()
	{
		GHome.GetInstance().Resume();
	}

	public static void ShowFloatIcon(bool show)
	{
		GHome.GetInstance().ShowFloatIcon(show, 2);
	}
		
	public static void DoExtend(int command, string uid, string playerName)
	{
		// Same envelope as SubmitExtendData, but carrying only an ID and a name.
		Hashtable ht = new Hashtable();
		ht.Add("roldID", uid);
		ht.Add("roleName", playerName);
		
		string roleStr = Json.Serialize(ht);
		
		NameValueCollection roleNvc = new NameValueCollection();
		roleNvc.Add("ucAction", "loginGameRole");
		roleNvc.Add("data", roleStr);
		
		GHome.GetInstance().DoExtend(command, roleNvc,
			(int exCode, string exMsg, NameValueCollection exData) => {} );
	}

	public static void ADStatus( int res )
	{
		// Any nonzero value turns review mode on; only 0 turns it off.
		_inReview = (res == 0) ? false : true;
	}

	////////////////////
	// アップグレード //
	////////////////////
	public static void RunUpdate( Action<int, string> resultCB )
	{
		// Without a network the caller gets code -103001 at once and no upgrade step runs.
		if(CheckNetworkStatus() == false)
		{
			// ネットワーク不可線
			resultCB.Invoke(-103001, "没有可用网络");
			return;
		}

		// InitUpgrade calls back synchronously, so resultCB runs before RunUpdate returns.
		InitUpgrade( (int ret) => {
			string msg = string.Empty;
			switch(ret)
			{
			case 0: //0:成功
				msg = string.Empty;
				
				// 情報取得に成功
				break;
				
			// Results 1 and 2 start the upgrade and report an empty message.
			case 1: // 1:既存版本
			case 2: // 2:更新版本
				msg = string.Empty;
				StartUpgrade();
				break;
				
			case 3: // 3:SD卡不存在
			case 4: // 4:配置ファイル获取网络错误
			case 5: // 5:服务器响应错误
			case 6: // 6:配置文件错误
			case 7: // 7:配置文件下载错误
				// Results 3 to 7 produce a retry message that embeds the code, e.g. 5 ends in
				// "(5)". Any value outside 0 to 7 leaves msg empty.
				msg = "[D61900]通信失败[-]\n请在信号良好的地方\n重新尝试(" + ret.ToString() + ")";

				break;
			}
			
			resultCB.Invoke(ret, msg);
		});
	}
	
	public static bool CheckNetworkStatus()
	{
		int res = glupgrade.checkNetworkStatus();
		// Only 0 counts as no network; every other value means a network is available.
		return (res == 0) ? false : true;
	}
	
	public static void InitUpgrade( Action<int> resultCB )
	{
		int res = glupgrade.InitUpgrade();
		resultCB.Invoke(res);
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
