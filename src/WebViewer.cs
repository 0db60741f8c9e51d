/*
 * Keeps at most one native web view panel, on a GameObject named "WebViewObject" that the static
 * methods find by name. A page sends back strings such as "Name?key=value&key=value". Each one is
 * forwarded to the static _parent as the message "WebView"+Name and is then matched to a scene
 * change, a lottery mode, map position writes to PlayerPrefs, a clipboard copy or an error dialog.
 * _parent is shared by all instances and is replaced by each CreateWebViewInstance call and by
 * each FindWebViewInstance call with a parent. The panel is hidden while a fade-in runs and is
 * destroyed on every scene load except Lottery and Reward.
 */
using UnityEngine;

public class WebViewer : MonoBehaviour
{
	/// <summary>
	/// Builds the single page panel: any existing "WebViewObject" is destroyed first, so two panels
	/// never coexist. The rect is in screen pixels, turned into left, top, right and bottom margins
	/// for SetMargins.
	/// </summary>
	public static GameObject CreateWebViewInstance(Rect window ,string url, GameObject parent)
	{
		// visibleOnly is false, so a hidden panel is removed as well. Unity defers Destroy until
		// the end of the frame, so until then GameObject.Find may still return the old object,
		// which has the same name.
		GameObject.Destroy( FindWebViewInstance( null, false ) );

		GameObject web = new GameObject("WebViewObject");
		WebViewer self = web.AddComponent<WebViewer>();
		WebViewObject view = web.AddComponent<WebViewObject>();

		// Binds the page's messages to this new instance's WebViewCallback, so its flags are the
		// ones that get updated.
		view.Init( new System.Action<string>(self.WebViewCallback), AppInit.userAgent );
		// Margins are measured from the screen edges, with window.y taken as the distance from the
		// top. Example: a 1080x1920 screen with x=40, y=100, w=1000, h=1600 gives left 40, top
		// 100, right 40 and bottom 220.
		view.SetMargins ((int)window.x, (int)window.y, (int)(Screen.width-(window.x+window.width)),(int)(Screen.height-(window.y+window.height)));
		
		// The sid cookie is set only when both session and accessor exist; otherwise the page
		// loads without it.
		if(DataManager.session != null && DataManager.accessor != null) {
			view.SetCookie("sid", DataManager.session.sid, "/", DataManager.accessor.provider.ServerDomain);
		}
		view.LoadURL (url);
		view.SetVisibility( true );

		_parent = parent;

		return web;
	}

	public static void DestroyWebViewInstance()
	{
		// If no panel is found, nothing happens.
		GameObject web = GameObject.Find("WebViewObject");
		
		if (web) {
			GameObject.Destroy (web);
		}
	}

	public static GameObject FindWebViewInstance( GameObject parent, bool visibleOnly )
	{
		GameObject web = GameObject.Find("WebViewObject");
		if (web) {
			// This runs before the visibility check, so _parent is replaced even when the method
			// then returns null.
			if( parent != null )
				_parent = parent;
			if( visibleOnly )
			{
				WebViewObject view = web.GetComponent<WebViewObject>();
				if( view == null || view.GetVisibility() == false )
					web = null;
			}
		}

		return web;
	}
	private static GameObject _parent;

	/// <summary>
	/// These flags are set only by WebViewCallback and are never cleared by this class, so other
	/// code polls them.
	/// </summary>
	public bool _closeReq = false;
	public bool _canGoBack = false;
	public bool _finishLoad = false;

	void Update()
	{
		// Checked every frame. Nothing here makes the panel visible again once the fade-in ends.
		if( SequenceManager.GetTransitionState() == LoadingTransition.TransitionState.FadeIn &&
		    GetComponent<WebViewObject>().GetVisibility() == true )
			GetComponent<WebViewObject>().SetVisibility( false );
	}

	void OnLevelWasLoaded(int level)
	{
		string levelName = Application.loadedLevelName;
		// The empty branch keeps the panel alive across these two scenes; any other scene load
		// destroys it.
		if (levelName == "Lottery" || levelName == "Reward")
		{
		}
		else
		{
			Destroy( this.gameObject );
		}
	}

	void WebViewCallback(string msg)
	{
		string format = string.Empty;
		string param = string.Empty;

		// "GoGacha?area=3&place=1" gives format "GoGacha" and param "area=3&place=1". A message
		// that starts with '?' (index 0) or has no '?' is used whole as the format.
		int firstQ = msg.IndexOf('?');

		if (firstQ > 0)
		{
			format = msg.Substring(0, firstQ);
			param = msg.Substring(msg.IndexOf('?') + 1);
		}
		else
		{
			format = msg;
			param = string.Empty;
		}
		if (_parent != null)
			_parent.SendMessage("WebView" + format, param, SendMessageOptions.DontRequireReceiver);

		switch( format )
		{
		case "GoPresent":
			SequenceManager.ChangeSequence( "Present" );
			break;
		case "GoParty":
			SequenceManager.ChangeSequence( "Party" );
			break;
		case "GoCompose":
			SequenceManager.ChangeSequence( "Compose" );
			break;
		case "GoGacha":
		{
			int area = -1;
			int place = -1;
			// Split always returns at least one element. A pair that does not split into exactly
			// two parts is skipped, and a failed TryParse writes 0, so "area=x" leaves area at 0.
			string[] paramArray = param.Split('&');
			if( paramArray != null ) for( int i=0; i<paramArray.Length; ++i )
			{
				string[] p = paramArray[i].Split('=');
				if( p.Length == 2 )
				{
					if( p[0] == "area" ) int.TryParse( p[1], out area );
					if( p[0] == "place" ) int.TryParse( p[1], out place );
				}
			}
			bool specified = false;
			// Area mode is used only for a positive area and a non-negative place whose area is
			// enabled and not capped and whose place is enabled. Otherwise the global lottery mode
			// is used.
			if( area > 0 && place >= 0 )
			{
				daAreaInfo areaInfo1 = DataManager.map.getAreaInfo( area );
				if( areaInfo1 != null && areaInfo1.enable == true && !areaInfo1.isCapped)
				{
					daPlaceInfo placeInfo = areaInfo1.getPlace( place );
					if( placeInfo != null && placeInfo.enable == true )
					{
						SeqLottery.SetAreaPlaceMode( area, place );
						specified = true;
					}
				}
			}
			
			if( specified == false )
			{
				SeqLottery.SetGlobalMode();
			}
			SequenceManager.ChangeSequence( "Lottery" );
		}
			break;
		case "GoRing":
		{
			int mode = 0;
			string[] paramArray = param.Split('&');
			if( paramArray != null ) for( int i=0; i<paramArray.Length; ++i )
			{
				string[] p = paramArray[i].Split('=');
				if( p.Length == 2 )
				{
					if( p[0] == "type" ) int.TryParse( p[1], out mode );
				}
			}
			// mode stays 0 when there is no type key, and the cast passes any parsed int through
			// unchanged.
			SeqLottery.SetRingMode((SeqLottery.RingMode) mode );
			SequenceManager.ChangeSequence( "Lottery" );
		}
			break;
		case "GoHornorShop":
		{
			SeqLottery.SetConquestShopMode();
			SequenceManager.ChangeSequence( "Lottery" );
		}
			break;
		case "GoFriend":
			SequenceManager.ChangeSequence( "Friend" );
			break;
		case "GoShop":
			SequenceManager.ChangeSequence( "Shop" );
			break;
		case "GoMenu":
			SequenceManager.ChangeSequence( "Option" );
			break;
		case "GoWeb":
			// param is passed to OpenURL unescaped, including any further '?' it contains.
			Application.OpenURL(param);
			break;
		case "GoScenario":
		{
			int quest = -1;
			string[] paramArray = param.Split('&');
			foreach( string p in paramArray )
			{
				string[] keyValue = p.Split('=');
				if( keyValue.Length == 2 )
				{
					if( keyValue[0] == "id" ) int.TryParse( keyValue[1], out quest );
				}
			}
			// quest stays -1 without an id. _closeReq asks the polling code to close the panel,
			// because this case changes no scene.
			SeqOption.ShowSelectedQuest( QuestType.Event, quest );
			_closeReq = true;
		}
			break;
		case "GoSPQuest":
			SeqMap._currentMapType = SeqMap.MapType.Town;
			SeqMap._currentWorldID = 1;
			SeqMap._currentAreaID = 1;
			SeqMap._currentTownID = 0;
			// The keys end with PlayerPref and, for LastFrom and LastTo, the area id "1". This
			// matches the world 1, area 1, town 0 position set just above.
			PlayerPrefs.SetInt( "WorldId" + TalrorixPlugin.PlayerPref, 1 );
			PlayerPrefs.SetInt( "LastFrom" + TalrorixPlugin.PlayerPref + "1", 0 );
			PlayerPrefs.SetInt( "LastTo" + TalrorixPlugin.PlayerPref + "1", -1 );
			SequenceManager.ChangeSequence( "Map" );
			break;
		case "GoCasino":
		{
		// Each check that fails leaves the switch without changing the scene. Missing data raises
		// an assert; a place that is not reached or has no quests shows a dialog.
		daAreaInfo area = DataManager.map.getAreaInfo( SeqMap._casinoAreaID );
		if( area == null )
		{
			DebugUtils.Assert( false, "カジノエリアの情報が取得できません" );
			break;
		}
		daPlaceInfo place = area.getPlace( SeqMap._casinoTownID );
		if( place == null )
		{
			DebugUtils.Assert( false, "カジノタウンの情報が取得できません" );
			break;
		}
		if( place.enable == false )
		{
			SequenceManager.SetErrorWindow( (bool res)=>{}, "还没有到达游乐场\n完成任务向游乐场前进吧！", "OK", null );
			break;
		}
		if( place.getQuests() == null || place.getQuests().Length == 0 )
		{
			SequenceManager.SetErrorWindow( (bool res)=>{}, "游乐场还在准备中\n请等待下回的开张", "OK", null );
			break;
		}
		SeqMap._currentMapType = SeqMap.MapType.Town;
		SeqMap._currentWorldID = 1;
		SeqMap._currentAreaID = SeqMap._casinoAreaID;
		SeqMap._currentTownID = SeqMap._casinoTownID;
		PlayerPrefs.SetInt( "WorldId" + TalrorixPlugin.PlayerPref, 1 );
		// The area id is appended to the key, so area 5 writes "LastFrom"+PlayerPref+"5".
		PlayerPrefs.SetInt( "LastFrom" + TalrorixPlugin.PlayerPref + SeqMap._casinoAreaID, SeqMap._casinoTownID );
		PlayerPrefs.SetInt( "LastTo" + TalrorixPlugin.PlayerPref + SeqMap._casinoAreaID, -1 );
		SequenceManager.ChangeSequence( "Map" );
		}
			break;
		case "GoSpecifiedArea":
			{
				int area = -1;
				int place = -1;
				string[] paramArray = param.Split('&');
				foreach(string p in paramArray)
				{
					string[] keyValue = p.Split('=');
					if( keyValue.Length == 2 )
					{
						// When a key appears twice, the last value wins. A missing area or place
						// stays -1 and is passed to the lookups as it is.
						if( keyValue[0] == "area" ) int.TryParse( keyValue[1], out area );
					}
					if( keyValue.Length == 2 )
					{
						if( keyValue[0] == "place" ) int.TryParse (keyValue[1], out place );
					}
				}
				daAreaInfo areaData = DataManager.map.getAreaInfo( area );
				if( areaData == null )
				{
					DebugUtils.Assert( false ,"エリアの情報が取得できません");
					break;
				}
				daPlaceInfo placeData = areaData.getPlace( place );
				if( placeData == null )
				{
					DebugUtils.Assert( false ,"无法取得街道上的情报");
					break;
				}
				if( placeData.enable == false )
				{
					SequenceManager.SetErrorWindow( (bool res)=>{}, "没有到达指定的地方", "OK", null );
					break;
				}
				SeqMap._currentMapType = SeqMap.MapType.Town;
				SeqMap._currentWorldID = 1;
				SeqMap._currentAreaID = area;
				SeqMap._currentTownID = place;
				PlayerPrefs.SetInt( "WorldId" + TalrorixPlugin.PlayerPref, 1 );
				PlayerPrefs.SetInt( "LastFrom" + TalrorixPlugin.PlayerPref + area, place );
				PlayerPrefs.SetInt( "LastTo" + TalrorixPlugin.PlayerPref + area, -1 );
				SequenceManager.ChangeSequence( "Map" );
			}
			break;
		case "StartLoadWithRequest":
			break;
		case "FinishLoad":
			// Only FinishLoad can set _canGoBack back to false; the CanGoBack message only ever
			// sets it to true.
			_canGoBack = this.GetComponent<WebViewObject>().CanGoBack();
			_finishLoad = true;
			break;
		case "CanGoBack":
			_canGoBack = true;
			break;
		case "LoadError":
			{
				_finishLoad = true;
				// The dialog can close after the object has been destroyed, and Unity's == then
				// treats this as null, so the check prevents a Reload on a dead component.
				// Choosing give up does nothing.
				SequenceManager.SetErrorWindow( (bool res)=>{ 
					DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
					if( this == null ) return;
					if( res )
					{
						GetComponent<WebViewObject>().Reload();
					}
				}, Localization.instance.Get("ID_MSG_SERVER_CONNECT_FAIL") + Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC1") + Localization.instance.Get("ID_MSG_NETWORK_ERROR_DESC2"), Localization.instance.Get("ID_UI_RETRY"), Localization.instance.Get("ID_UI_GIVEUP") );
			}
			break;
		case "CopyClipboard":
			if( param.Length > 0 )
			{
				string copyText = string.Empty;
				bool showDialog = false;
				string[] paramArray = param.Split('&');
				foreach(string p in paramArray)
				{
					string[] keyValue = p.Split('=');
					if( keyValue.Length == 2 )
					{
						// The text is URL-unescaped. Any dialog value other than "0" shows the
						// dialog, and the clipboard is set to an empty string when no text key is
						// given.
						if( keyValue[0] == "text" ) copyText = System.Uri.UnescapeDataString(keyValue[1]);
					}
					if( keyValue.Length == 2 )
					{
						if( keyValue[0] == "dialog" ) showDialog = keyValue[1] != "0";
					}
				}					
				NativePlugin.SetClipBoard( copyText );

				if( showDialog )
				{
					SequenceManager.SetErrorWindow( (bool res)=>{}, Localization.instance.Get("ID_UI_COPIED"), Localization.instance.Get("ID_UI_OK"), null );
				}
			}
			break;
		case "CompMapEvent":
		{
			// Between event_end and dist_end the ended message is shown and the method returns,
			// with no scene change.
			if( DataManager.gameinfo.cover.event_end < DataManager.getServerTime() &&
			   DataManager.gameinfo.cover.dist_end > DataManager.getServerTime() )
			{
				SequenceManager.SetErrorWindow( (bool res)=>{}, Localization.instance.Get("ID_MSG_END_CHRONICLE"), Localization.instance.Get("ID_UI_OK"), null );
				return;
			}
			
			int id = DataManager.gameinfo.cover.area_id;
			if( DataManager.cover.isPlayable )
			{
				// A negative point first refreshes the cover data and then requests the opening
				// drama. The progress icon stays on until the second callback, which reads the id
				// captured before the requests were made.
				if( DataManager.cover.point < 0 )
				{
					SequenceManager.ShowProgressIcon( true );

					DataManager.accessor.updateCoverData((ret) => {
					DataManager.accessor.getCoverOpeninng( (res, dramaData)=>
					{
						SequenceManager.ShowProgressIcon( false );
						
						DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
						if( this == null ) return;
						
						SeqEvent.SetDramaInfo( dramaData, "Map" );
						SeqMap._currentAreaID = id;
						SeqMap._currentMapType = SeqMap.MapType.Area;
						SequenceManager.ChangeSequence( "Event", TransitionType.FadeWait );
					});
					});
				}
				else
				{
					SeqMap._currentAreaID = id;
					SeqMap._currentMapType = SeqMap.MapType.Area;
					SequenceManager.ChangeSequence( "Map" );
				}
			}
		}
			break;
		default:
			break;
		}
	}

	private static System.Collections.Generic.Dictionary<string,int> _url;

	private static System.Action<bool> _notice = null;
	private static System.Action<bool> _guide = null;
	private static System.Action<bool> _privacy = null;
	private static System.Action<bool> _profile = null;
	private static System.Action<bool> _caution = null;
}
