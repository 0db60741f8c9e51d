/*
 * Runs the option screen: a menu whose buttons open sub-panels, each shown inside a holder object
 * in _nullPanels indexed by the OptionType value. Initialize resets to the top view; SelectMenu
 * reads the pressed button's number and routes it through ChangeMenu. ChangeMenu first calls
 * RemovePrevPanel, then a Set* method that lazily creates a panel from a prefab under its holder,
 * and finally records _curType and redraws the selection frames. Leaving a running download or ID
 * issue first goes through a confirm dialog. Name changes are checked locally, sent to the server,
 * and reported in common dialogs created under _nullCommonDialog.
 */
using UnityEngine;
using System.Collections;

public class PanelOption : MonoBehaviour {

	// -------------------------------------------------------------
	// Member Valiables
	// -------------------------------------------------------------

	// nullオブジェクト
	public GameObject[] _nullPanels;
	

	// 選択しているメニューフレーム
	public UISprite[] _menuFrame;

	// 名前の入力テキスト
	public UIInput _inputUserName;
	public UIInput _inputHeroName;
	// 名前変更ボタン
	public UIButton _btnChangeName;

	// メニューリスト
	public UIGrid _menuListGrid;
	public GameObject[] _objMenus;

	public GameObject _topTxt;

	public GameObject _nullLeftPages;

	public GameObject _nullCommonDialog;

	// -------------------------------------------------------------
	// Private, Protected Valiables
	// -------------------------------------------------------------

	public static PanelOption.OptionType  _initialPage = PanelOption.OptionType.Max; 

	// -------------------------------------------------------------
	// staticMethod
	// -------------------------------------------------------------


	// -------------------------------------------------------------
	// MonoBehaviour functions
	// -------------------------------------------------------------

	void Awake()
	{
		_parentObj = null;
		_panelItemList = null;
		_panelSoundSetting = null;
		_panelDownload = null;
		_panelIssueID = null;
		_panelScenarioMenu = null;
		_panelWebLink = null;
		_isScenarioReady = false;

		_curType = PanelOption.OptionType.Top;

		// Hides the eleventh menu entry; the grid is repositioned right after so the remaining
		// entries close the gap.
		_objMenus[10].SetActive( false );

		_menuListGrid.Reposition();
	}

	void Start()
	{
		// Fills both fields from player data and seeds the _tmp copies that
		// OnSubmitUser/OnSubmitHero fall back to when a submitted field is empty.
		_inputHeroName.text = DataManager.user.player.heroName;
		_inputUserName.text = DataManager.user.player.name;
		_tmpUserName = _inputUserName.text;
		_tmpHeroName = _inputHeroName.text;
	}

	void Update () 
	{
	
	}

	// -------------------------------------------------------------
	// Public Methods
	// -------------------------------------------------------------
	public void Initialize( GameObject parentObj )
	{
		_parentObj = parentObj;
		gameObject.SetActive( true );

		// Kept so that a panel last left on Scenario reopens straight into the scenario menu
		// instead of the top view.
		PanelOption.OptionType oldType = _curType;
		_curType = PanelOption.OptionType.Top;
		// Only the Top holder (index 12) is switched on; every other holder is hidden.
		for( int i=0; i<_nullPanels.Length; i++ )
		{
			if( i == (int)_curType )
			{
				_nullPanels[i].SetActive( true );
				_topTxt.SetActive( true );
			}else{
				_nullPanels[i].SetActive( false );
			}
		}

		// A pending _initialPage wins over restoring Scenario, and is cleared so later openings
		// start normally.
		if( _initialPage != PanelOption.OptionType.Max )
		{
			ChangeMenu( _initialPage );
			_initialPage = PanelOption.OptionType.Max;
		}
		else if( oldType == PanelOption.OptionType.Scenario )
		{
			_topTxt.SetActive( false );
			SetScenarioMenu();
			_curType = PanelOption.OptionType.Scenario;
		}

		SetSelectBase();	
	}

	public void HideLeftPages( bool hide )
	{
		_nullLeftPages.SetActive( !hide );
	}


	// シナリオプログレスが届いているか
	public void SetScenarioReady()
	{
		_isScenarioReady = true;
	}

	public bool IsScenarioReady()
	{
		return _isScenarioReady;
	}

	// --------------------------------------------------
	// 選択フレームのセット
	// --------------------------------------------------
	private void SetSelectBase()
	{
		for( int i=0; i<_menuFrame.Length; i++ )
		{
			if( i == (int)_curType )
			{
				_menuFrame[i].spriteName = _selFrame;
			}else{
				_menuFrame[i].spriteName = _normalFrame;
			}
			_menuFrame[i].MakePixelPerfect();
		}
	}

	// 名前に使用できない文字が入っていたらはじく
	private bool isValidName( string name )
	{
		string checkName = name.Replace( " ", string.Empty );
		checkName = checkName.Replace( "　", string.Empty );

		if( checkName.Contains( "&" ) || checkName.Contains( "?" ) || checkName.Contains( "@" ) )
		{
			return false;
		}

		return ( checkName.Length <= 0 ) ? false : ( name.Length <= 6 ); 
	}

	// 名前変更リクエスト
	public void ReqNameChange()
	{
		// Nothing changed: return without sound or request, and the button stays enabled.
		if( DataManager.user.player.heroName == _inputHeroName.text
		   && DataManager.user.player.name == _inputUserName.text )
		{
			return;
		}

		SoundManager.GetSePlayer().PlaySE( "SE_FIX" );

		// Disabled until the request finishes; the success branch or the error dialog's close
		// handler turns it back on.
		_btnChangeName.isEnabled = false;

		if( !isValidName( _inputHeroName.text ) || !isValidName( _inputUserName.text ) )
		{
			SetNameErrorDialog( true );
			return;
		}
		
		SequenceManager.ShowProgressIcon( true );
		DataManager.accessor.playerRename(
			( DP_RESULT result )=>{
			// Unity's overloaded == reports a destroyed object as null, so the callback stops if
			// the panel was destroyed while waiting for the server.
			DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
			if( this == null ) return;
			SequenceManager.ShowProgressIcon( false );
			if( result == DP_RESULT.OK )
			{
				DataManager.user.player.name = _inputUserName.text;
				DataManager.user.player.heroName = _inputHeroName.text;
				string msg = StrFormat.Replace( Localization.instance.Get("ID_MSG_CHANGE_HERO_NAME"), new string[]{ _inputUserName.text, _inputHeroName.text } );
				SetCommonDialog( msg );
				_btnChangeName.isEnabled = true;

				TalrorixPlugin.SubmitExtendData( 1007 );
			}else{
				// On failure both fields go back to the stored names; the dialog shows the
				// invalid-name text only for ERR_USER_INVALID_NAME, otherwise the retry text.
				_inputUserName.text = DataManager.user.player.name;
				_inputHeroName.text = DataManager.user.player.heroName;
				SetNameErrorDialog( ( result == DP_RESULT.ERR_USER_INVALID_NAME ));
			}
		}, _inputUserName.text, _inputHeroName.text );
	}

	private void SetScenarioMenu()
	{
		// The scenario menu prefab is created once under holder 0 and reused on later visits.
		if( _panelScenarioMenu == null )
		{
			GameObject menuObj = NGUITools.AddChild( _nullPanels[0], Resources.Load( "2D/Prefab/Scenario/PanelScenarioTop" ) as GameObject );
			_panelScenarioMenu = menuObj.GetComponent<PanelScenarioTop>();
		}

		// Progress is requested only once; after the reply, or after SetScenarioReady, the menu is
		// shown at once.
		if( !_isScenarioReady )
		{
			SequenceManager.ShowProgressIcon( true );
			DataManager.accessor.getUserPlayedProgress(
			( DP_RESULT res )=>{
				SequenceManager.ShowProgressIcon( false );
				DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
				if( this == null ) return;
				_isScenarioReady = true;
				_nullPanels[0].SetActive( true );
				_panelScenarioMenu.Initialize( _parentObj, _isScenarioReady );
			});
		}else{
			_nullPanels[0].SetActive( true );
			_panelScenarioMenu.Initialize( _parentObj, _isScenarioReady );
		}
	}

	/// <summary>
	/// No panel of its own: once progress is loaded, the parent object is asked by SendMessage to
	/// run "SelectScenario" with the character type.
	/// </summary>
	private void SetCharaMenu()
	{
		if( !_isScenarioReady )
		{
			SequenceManager.ShowProgressIcon( true );
			DataManager.accessor.getUserPlayedProgress(
			( DP_RESULT res )=>{
				SequenceManager.ShowProgressIcon( false );
				DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
				if( this == null ) return;
				_isScenarioReady = true;
				_parentObj.SendMessage( "SelectScenario", PanelScenario.ScenarioType.Character );
			});
		}else{
			_parentObj.SendMessage( "SelectScenario", PanelScenario.ScenarioType.Character );
		}
	}

	private void SetItemList()
	{
		_nullPanels[2].SetActive( true );
		if( _panelItemList == null )
		{
			GameObject itemObj = NGUITools.AddChild( _nullPanels[2], Resources.Load( "2D/Prefab/Option/Panel_ItemList" ) as GameObject );
			_panelItemList = itemObj.GetComponent<PanelItemList>();
		}
		// Unlike the sound panel, the item list is re-initialised on every visit.
		_panelItemList.InitItemList();
	}

	private void SetSoundSetting()
	{
		_nullPanels[3].SetActive( true );
		_curType = PanelOption.OptionType.SoundSetting;
		if( _panelSoundSetting == null )
		{
			GameObject panelObj = NGUITools.AddChild( _nullPanels[3], Resources.Load( "2D/Prefab/Option/PanelSoundSetting" ) as GameObject );
			_panelSoundSetting = panelObj.GetComponent<PanelSoundSetting>();
			// Default voice setup runs only when the panel is first created.
			_panelSoundSetting.SetDefaultVoice();
		}
	}

	private void SetWebLinkList()
	{
		_nullPanels[5].SetActive( true );
		_curType = PanelOption.OptionType.WebLink;
		if( _panelWebLink == null )
		{
			GameObject panelObj = NGUITools.AddChild( _nullPanels[5], Resources.Load( "2D/Prefab/Option/Panel_WebPageList" ) as GameObject );
			_panelWebLink = panelObj.GetComponent<PanelWebLinks>();
		}
		_panelWebLink.Initialize();
	}

	private void SetDownload()
	{
		_nullPanels[8].SetActive( true );
		if( _panelDownload == null )
		{
			GameObject panelObj = NGUITools.AddChild( _nullPanels[8], Resources.Load( "2D/Prefab/Option/PanelDownload") as GameObject );
			_panelDownload = panelObj.GetComponent<PanelDownload>();
		}

		// The first-time explanation is shown until the client flag READ_DATA_DOWNLOAD is set; its
		// close callback does nothing beyond the destroyed-object guard.
		if( !DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_DATA_DOWNLOAD ) )
		{
			FirstDesc.ShowFirstDesc( 
			delegate(){
				DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
				if( this == null ) return;
			}
			, eFirstDescID.DATA_DOWNLOAD
			, _nullCommonDialog, false );
		}
	}

	private void SetIssueID()
	{
		_nullPanels[11].SetActive( true );
		if( _panelIssueID == null )
		{
			GameObject panelObj = NGUITools.AddChild( _nullPanels[11], Resources.Load( "2D/Prefab/Option/PanelIssueID") as GameObject );
			_panelIssueID = panelObj.GetComponent<PanelIssueID>();
		}
		
		_panelIssueID.Initialize();
	}

	/// <summary>
	/// Decides which holders stay visible before the next menu opens. E.g. from Top to SoundSetting
	/// the Top holder is hidden; from Top to Scenario only the top text is hidden and holder 12
	/// stays on, because the scenario menu is shown alongside it.
	/// </summary>
	private void RemovePrevPanel( PanelOption.OptionType type )
	{
		if( _curType == PanelOption.OptionType.Top )
		{
			if( type == PanelOption.OptionType.ItemList 
			   || type == PanelOption.OptionType.SoundSetting
			   || type == PanelOption.OptionType.NameChange
			   || type == PanelOption.OptionType.IssueID
			   || type == PanelOption.OptionType.Download
			   || type == PanelOption.OptionType.WebLink
			   )
			{
				_nullPanels[12].SetActive( false );
			}else{
				_topTxt.SetActive( false );
			}
		}else{
			// Not at Top: the current holder always goes, and holder 12 is re-shown for menus that
			// don't fill the screen themselves.
			_nullPanels[ (int)_curType ].SetActive( false );

			if( type == PanelOption.OptionType.ItemList 
			   || type == PanelOption.OptionType.SoundSetting
			   || type == PanelOption.OptionType.NameChange
			   || type == PanelOption.OptionType.IssueID
			   || type == PanelOption.OptionType.Download
			   || type == PanelOption.OptionType.WebLink
			   )
			{
				_nullPanels[12].SetActive( false );
			}else{
				_nullPanels[12].SetActive( true );
				_topTxt.SetActive( false );
			}
		}
	}

	/// <summary>
	/// _panelDownload is read only when _curType is Download, which is reached only after
	/// SetDownload has created it.
	/// </summary>
	public bool IsOnDownload()
	{
		return( _curType == PanelOption.OptionType.Download && _panelDownload.onDownload );
	}

	public bool IsSettingPassword()
	{
		return( _curType == PanelOption.OptionType.IssueID && _panelIssueID.IsInProgress() );
	}

	/// <summary>
	/// Polls once per frame until the asset bundle loader has no pending requests, then reports
	/// "don't stay" (false) to the caller.
	/// </summary>
	IEnumerator WaitFrame( System.Action<bool> callback )
	{
		while( AssetBundleManager.Get().GetLoadRequestNum() > 0 )
		{
			yield return new WaitForEndOfFrame();
		}

		callback( false );
	}

	public void CheckDownloadCancel( System.Action<bool> callback )
	{
		GameObject dialogObj = NGUITools.AddChild( _nullCommonDialog, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
	    dialogObj.name = "Panel_Common";
		PanelCommonDialog _commonDialog = dialogObj.GetComponent<PanelCommonDialog>();

		string msg = Localization.instance.Get( "ID_DESC_DOWNLOAD_DESC") ;
		// OK ("continue") passes true, so SelectMenu keeps the current menu; cancel calls
		// _panelDownload.Download(), waits for loads to drain in WaitFrame, then passes false so
		// SelectMenu switches.
		_commonDialog.SetCommonDialog(
			delegate(bool ret ){
			DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
			if( this == null ) return;
			SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
			_commonDialog.Dismiss( true );
			_commonDialog = null;

			if( ret )
			{
				callback( true );
			}else{
				_panelDownload.Download();
				StartCoroutine( WaitFrame( callback ) );
			}
		}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, true );
		
		_commonDialog.SetOKButtonTxt( Localization.instance.Get( "ID_UI_CONTINUE" ) );
		_commonDialog.SetCancelButtonTxt( Localization.instance.Get( "ID_UI_QUIT_DOWNLOAD2" ) );
	}

	public void CheckIssueIDCancel( System.Action<bool> callback )
	{
		GameObject dialogObj = NGUITools.AddChild( _nullCommonDialog, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
	    dialogObj.name = "Panel_Common";
		PanelCommonDialog _commonDialog = dialogObj.GetComponent<PanelCommonDialog>();

		string msg = Localization.instance.Get( "ID_MSG_NEED_TO_SET_PASSWORD") ;
		// Here the meaning is inverted from the download dialog: Yes cancels the issue and passes
		// true, which lets SelectMenu switch.
		_commonDialog.SetCommonDialog(
			delegate(bool ret ){
			DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
			if( this == null ) return;
			SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
			_commonDialog.Dismiss( true );
			_commonDialog = null;

			if( ret )
			{
				_panelIssueID.CancelIssue();
			}

			callback( ret );
		}, PanelCommonDialog.TitleType.None, string.Empty, msg, true, true );
		
		_commonDialog.SetOKButtonTxt( Localization.instance.Get( "ID_UI_YES" ) );
		_commonDialog.SetCancelButtonTxt( Localization.instance.Get( "ID_UI_NO" ) );
	}


	// --------------------------------------------------
	// 最初のオプションボタンからのリスト選択
	// --------------------------------------------------
	public void SelectMenu( GameObject obj )
	{
		string objName = obj.name;
		string num = objName.Substring ( objName.LastIndexOf ('_') + 1 );
		int selectNum  = 0;
		int.TryParse( num, out selectNum  );

		PanelOption.OptionType type = (PanelOption.OptionType)selectNum;
		// Re-pressing the open menu does nothing, not even the touch sound.
		if( _curType == type ) return;

		SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
		if( IsOnDownload() )
		{
			CheckDownloadCancel( (bool ret)=> {
				DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
				if( this == null ) return;
				if( !ret ) ChangeMenu( type );
			});
		}else if( IsSettingPassword() ){
			CheckIssueIDCancel( (bool ret)=> {
				DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
				if( this == null ) return;
				if( ret ) ChangeMenu( type );
			});
		}else{
			ChangeMenu( type );
		}
	}

	private void ChangeMenu( OptionType nextMenu )
	{
		// Must run before the switch, since RemovePrevPanel compares against the old _curType.
		RemovePrevPanel( nextMenu );
		switch( nextMenu )
		{
		case PanelOption.OptionType.Scenario:
			SetScenarioMenu ();
				break;
		case PanelOption.OptionType.CharaList:
			SetCharaMenu();
				break;
		case PanelOption.OptionType.ItemList:
			SetItemList();
				break;
		case PanelOption.OptionType.SoundSetting:
			SetSoundSetting();
				break;
		case PanelOption.OptionType.NameChange:
				_nullPanels[ (int)nextMenu ].SetActive( true );
				break;
		case PanelOption.OptionType.WebLink:
			SetWebLinkList();
				break;
		case PanelOption.OptionType.OfficialWeb:
			Application.OpenURL( DataManager.environment.official_web_url );
			_topTxt.SetActive( true );
			_curType = PanelOption.OptionType.Top;
			break;
		case PanelOption.OptionType.CS_Service:
			Application.OpenURL( DataManager.environment.faq_url );
			_topTxt.SetActive( true );
			_curType = PanelOption.OptionType.Top;
			break;
		case PanelOption.OptionType.IssueID:
			SetIssueID();
			break;
		case PanelOption.OptionType.Download:
			SetDownload();
			break;
		case PanelOption.OptionType.ChangeAccount:
			// Confirm dialog; only OK logs out, and only a logout result code of 0 tears the
			// plugin down and returns to the title sequence, while any other code leaves the
			// screen as it is.
			GameObject dialogObj = NGUITools.AddChild( _nullCommonDialog, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
	    			dialogObj.name = "Panel_Common";
			PanelCommonDialog _commonDialog = dialogObj.GetComponent<PanelCommonDialog>();

			_commonDialog.SetCommonDialog( 
		                           delegate(bool ret ){
				DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
				if( this == null ) return;
				SoundManager.GetSePlayer().PlaySE( "SE_FIX" );

				_commonDialog.Dismiss( true );
				_commonDialog = null;
				if( ret )
				{
					TalrorixPlugin.Logout( 
					                   		(int code, string msg )=> {
						if( code == 0 )
						{
							TalrorixPlugin.Destroy();
							SequenceManager.ChangeSequence( "TitleTop" );
						}
					} );
				}
			}, PanelCommonDialog.TitleType.None, string.Empty,  Localization.instance.Get( "ID_MSG_PROCESS_LOGOUT" ) , true ,true );

			_commonDialog.SetOKButtonTxt( Localization.instance.Get( "ID_UI_OK2" ) );
			_commonDialog.SetCancelButtonTxt( Localization.instance.Get( "ID_UI_CANCEL2" ) );

				break;
		case PanelOption.OptionType.Title:
			// BGM fades over 0.5 s while the sequence switches to the title.
			SoundManager.GetBgmPlayer().FadeOut( 0.5f );
			SequenceManager.ChangeSequence( "TitleTop" );
				break;
		}
		// OfficialWeb and CS_Service have already put _curType back to Top in their cases.
		// Assigning it here would undo that.
		if( nextMenu != PanelOption.OptionType.OfficialWeb && nextMenu != PanelOption.OptionType.CS_Service )
		{
			_curType = nextMenu;
		}
		SetSelectBase();
	}

	private void SetNameErrorDialog( bool isInvalidName )
	{
		GameObject dialogObj = NGUITools.AddChild( _nullCommonDialog, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
	    dialogObj.name = "Panel_Common";

		PanelCommonDialog _commonDialog = dialogObj.GetComponent<PanelCommonDialog>();

		string msg;
		if( isInvalidName )
			msg = Localization.instance.Get( "ID_MSG_INVALIDE_NAME") ;
		else
			msg = Localization.instance.Get( "ID_MSG_ERROR_RETRY") ;
		
		_commonDialog.SetCommonDialog( 
		                   delegate(bool ret ){
			DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
			if( this == null ) return;
			SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
			_commonDialog.Dismiss( true );
			_commonDialog = null;

			// Only a field that still fails the check is reset to the stored name, so a valid edit
			// in the other field is kept.
			if( !isValidName( _inputHeroName.text ) ) _inputHeroName.text = DataManager.user.player.heroName;
			if( !isValidName( _inputUserName.text ) ) _inputUserName.text = DataManager.user.player.name;
			_btnChangeName.isEnabled = true;
		} , PanelCommonDialog.TitleType.None, string.Empty, msg, true ,false );
		
		_commonDialog.SetOKButtonTxt( Localization.instance.Get( "ID_UI_OK") );
	}


	/// <summary>
	/// Single-button message dialog; closing it only plays a sound and dismisses it.
	/// </summary>
	private void SetCommonDialog( string msg )
	{
		GameObject dialogObj = NGUITools.AddChild( _nullCommonDialog, Resources.Load( "2D/Prefab/Common/Panel_Common" ) as GameObject );
	    dialogObj.name = "Panel_Common";

		PanelCommonDialog _commonDialog = dialogObj.GetComponent<PanelCommonDialog>();
		_commonDialog.SetCommonDialog( 
		                   delegate(bool ret ){
			DebugUtils.Assert( this != null, Localization.instance.Get( "ID_DEBUG_LABMDA" ) );
			if( this == null ) return;
			SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
			_commonDialog.Dismiss( true );
			_commonDialog = null;
		} , PanelCommonDialog.TitleType.None, string.Empty, msg, true ,false );
		
		_commonDialog.SetOKButtonTxt( Localization.instance.Get( "ID_UI_OK") );
	}

	private void OnSubmitUser( string inputTxt )
	{
		// An empty submission restores the last accepted value, first the name loaded in Start; a
		// non-empty one becomes the new fallback.
		if( string.IsNullOrEmpty( inputTxt ) )
		{
			_inputUserName.text = _tmpUserName;
		}else{
			_inputUserName.text = inputTxt;
			_tmpUserName = inputTxt;
		}
	}

	private void OnSubmitHero( string inputTxt )
	{
		if( string.IsNullOrEmpty( inputTxt ) ) 
		{
			_inputHeroName.text = _tmpHeroName;
		}else{
			_inputHeroName.text = inputTxt;
			_tmpHeroName = inputTxt;
		}
	}

	// -------------------------------------------------------------
	// Private Valiables
	// -------------------------------------------------------------

	GameObject _parentObj;
	// Select
	public enum OptionType
	{
		Scenario,
		CharaList,
		ItemList,
		SoundSetting,
		NameChange,
		WebLink,
		OfficialWeb,
		CS_Service,
		Download,
		ChangeAccount,
		Title,
		IssueID,
		Top,
		Max
	}
	private PanelOption.OptionType _curType;

	private PanelWebDialog _webDialog;

	// すべてアイテムリスト
	private PanelItemList _panelItemList;
	// 音量設定リスト
	private PanelSoundSetting _panelSoundSetting;
	// データダウンロードパネル
	private PanelDownload _panelDownload;	
	// パスワード発行パネル
	private PanelIssueID _panelIssueID;

	// シナリオ選択パネル
	private PanelScenarioTop _panelScenarioMenu;
	// Webリンク一覧パネル
	private PanelWebLinks _panelWebLink;

	// tmp user name
	private string _tmpUserName;
	// tmp hero name
	private string _tmpHeroName;

	/// <summary>
	/// Shared by the scenario and character menus so progress is fetched at most once per panel
	/// instance.
	/// </summary>
	private bool _isScenarioReady;

	/// <summary>
	/// Sprite names for the selected and normal menu frames used by SetSelectBase.
	/// </summary>
	private readonly string _selFrame = "main_gui_sel_box_03";
	private readonly string _normalFrame = "main_gui_sel_box_03a";
}
