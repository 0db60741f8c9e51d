/*
 * Shows a scrollable menu whose entries open web pages in a shared dialog. OnSelectMenu turns the
 * numeric suffix of the pressed object's name into a WebPageType and passes it to SelectWebPage.
 * SelectWebPage creates the dialog prefab on first use, picks a localized title and URL, and opens
 * it. Closing the dialog dismisses it and clears the reference, so the next selection creates a
 * new one.
 */
using UnityEngine;

public class PanelWebLinks : MonoBehaviour
{
	public UIDraggablePanel	_panelMenu;

	private PanelWebDialog	_webDialog;

	/// <summary>
	/// Values follow declaration order from 0, matching the numeric name suffix read in
	/// OnSelectMenu.
	/// </summary>
	private enum WebPageType
	{
		Information,
		Help,
		Inquiry,
		Agreement,
		Credit,
		license,
		Max
	}

	//=========================================================================
	//
	//	Function
	//
	//=========================================================================
	void Awake()
	{
		_webDialog = null;
	}

	public void Initialize()
	{
		_panelMenu.DisableSpring();
		_panelMenu.ResetPosition();
	}

	// Webページ表示.
	private void SelectWebPage(WebPageType type)
	{	
		if(_webDialog == null)
		{
			GameObject res = Instantiate(Resources.Load("2D/Prefab/Common/Panel_Web")) as GameObject;
			res.name = "Panel_Web";
			_webDialog = res.GetComponent<PanelWebDialog>();
		}

		// Values with no case (e.g. Max or any out-of-range number) keep the notice title and an
		// empty URL.
		string		title	= Localization.instance.Get("ID_UI_NOTICE");
		string		url		= string.Empty;

		switch(type)
		{
		case WebPageType.Information:
			title	= Localization.instance.Get("ID_UI_NOTICE");
			url		= DataManager.accessor.getWebURL("web/info");
			break;
		case WebPageType.Help:
			title	= Localization.instance.Get("ID_UI_HELP");
			url		= DataManager.accessor.getWebURL("web/help");
			break;
		case WebPageType.Inquiry:
			title	= Localization.instance.Get("ID_UI_INQUIRY");
			url		= DataManager.environment.cs_url;
			break;
		case WebPageType.Agreement:
			title	= Localization.instance.Get("ID_UI_AGREEMENT");
			url		= DataManager.accessor.getWebURL("web/support/article");
			break;
		case WebPageType.Credit:
			title	= Localization.instance.Get("ID_UI_CREDIT");
			url		= DataManager.accessor.getWebURL("web/support/credit");
			break;
		case WebPageType.license:
			title	= Localization.instance.Get("ID_UI_LICENSE");
			url		= DataManager.accessor.getWebURL("web/support/license");
			break;
		}
		
		_webDialog.SetWebViewDialog(
			(bool sel) => {
				DebugUtils.Assert(this != null, Localization.instance.Get("ID_DEBUG_LABMDA"));
				// Unity objects compare equal to null after destruction, so the callback does
				// nothing if this panel is gone.
				if(this == null)
				{
					return;
				}

				_webDialog.Dismiss(true);
				_webDialog = null;
			},
			title, url
		);
	}

	// メニューが選択された時のシグナル
	private void OnSelectMenu(GameObject obj)
	{
		string menuName = obj.name;
			string strType = menuName.Substring(menuName.LastIndexOf('_')+1);
			int idType = 0;
			// A failed parse leaves 0, i.e. Information; e.g. "Menu_3" → 3 → Agreement.
			int.TryParse(strType, out idType);
			WebPageType webType = (WebPageType)idType;
		
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		SelectWebPage(webType);
	}
}
