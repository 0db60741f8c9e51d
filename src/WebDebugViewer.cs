/*
 * Test screen for web pages: Start fills two inputs with URLs from DataManager.accessor.getWebURL,
 * the Lot button toggles an embedded view inside the rectangle marked by two transforms, and the
 * Full button opens a Panel_Web dialog. Both paths call DestroyWebView first, so opening one
 * closes the other.
 */
using UnityEngine;

public class WebDebugViewer : MonoBehaviour
{
	public Camera _uiCamera;
	public Transform _nullWebTopLeft;
	public Transform _nullWebBottomRight;
	public UIInput _inputLotWeb;
	public UIInput _inputFullWeb;

	//--------------------------------------------------------------
	// 内部パラメーター
	//--------------------------------------------------------------
	GameObject _webViewObject;
	PanelWebDialog _webDialog;

	void Awake()
	{
	}

	void Start()
	{
		_inputLotWeb.text = DataManager.accessor.getWebURL("html/web_test/test/gacha.html");
		_inputFullWeb.text = DataManager.accessor.getWebURL("html/web_test/test/full.html");
	}

	void Update()
	{
	}

	void OnClickBack()
	{
		SequenceManager.ChangeSequence( "TitleTop" );
	}

	void OnClickReload()
	{
		if ( _webViewObject != null )
		{
			// DontRequireReceiver means no error when nothing handles Reload.
			_webViewObject.SendMessage( "Reload", SendMessageOptions.DontRequireReceiver );
		}
	}

	void OnClickLot()
	{
		if ( _webViewObject != null )
		{
			DestroyWebView();
		}
		else
		{
			DestroyWebView();

			Vector3 screenTopLeft = _uiCamera.WorldToScreenPoint( _nullWebTopLeft.position );
			Vector3 screenBottomRight = _uiCamera.WorldToScreenPoint( _nullWebBottomRight.position );
			// Screen y grows upward while the Rect wants a top edge, hence Screen.height minus the
			// top. Example: corners (100, 900) and (500, 300) on a 1000-high screen give Rect(100,
			// 100, 400, 600).
			_webViewObject = WebViewer.CreateWebViewInstance( new Rect(screenTopLeft.x, Screen.height-screenTopLeft.y, screenBottomRight.x-screenTopLeft.x, screenTopLeft.y-screenBottomRight.y), _inputLotWeb.text, gameObject );
		}
	}

	void OnClickFull()
	{
		DestroyWebView();
		GameObject tmpObj = Instantiate( Resources.Load( "2D/Prefab/Common/Panel_Web" ) ) as GameObject;
		_webDialog = tmpObj.GetComponent<PanelWebDialog>();
		_webDialog.SetWebViewDialog( ( bool sel ) => {
												DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
												// this == null uses Unity's destroyed-object
												// comparison, so the callback does nothing once the
												// viewer is gone.
												if( this == null ) return;
												_webDialog.Dismiss(true);
												_webDialog = null;
												return;
												},
												 _inputFullWeb.text, _inputFullWeb.text );

		_webDialog._reloadButton.gameObject.SetActive( true );
	}

	void DestroyWebView()
	{
		if (_webViewObject != null)
		{
			Destroy( _webViewObject );
			_webViewObject = null;
		}
		if ( _webDialog != null )
		{
			_webDialog.Dismiss(true);
			_webDialog = null;
		}
	}
}
