using System;
using UnityEngine;

/// <summary>
/// One face in the pause-time character picker; a tap hands its character to the callback.
/// </summary>
public class PanelBattleGUI_SelectChara : MonoBehaviour
{
	public UITexture _charaTex;

	internal Action<CharaBehavior> _lamdaCallback;
	internal CharaBehavior _selectChara;
	internal StatusGage _statusGage;

	public void setTexture( Texture2D tex )
	{
		_charaTex.mainTexture = tex;
	}

	void OnClick()
	{
		if( _lamdaCallback != null )
			_lamdaCallback( _selectChara );
	}
}
