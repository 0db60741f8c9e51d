using UnityEngine;

/// <summary>
/// The helper fairy of boss fights: a hint message, then a visit that lasts HELP_TIME seconds.
/// </summary>
public class PanelPilicaHelp : MonoBehaviour
{
	private const float HELP_TIME = 3.0f;

	public UILabel _message;

	private float _helpCounter;
	private bool _helping;

	public void SetPilicaMsg( string msg )
	{
		_message.text = msg;
	}

	public void SetHelpPilica()
	{
		_helping = true;
		_helpCounter = HELP_TIME;
		_message.text = string.Empty;
	}

	public bool IsPilicaHelpEnd()
	{
		return !_helping;
	}

	public void SetPilicaOut()
	{
		_helping = false;
	}

	public void HidePilica()
	{
		_helping = false;
		_message.text = string.Empty;
	}

	void Update()
	{
		if( _helping )
		{
			_helpCounter -= Time.deltaTime;
			if( _helpCounter <= 0f )
				_helping = false;
		}
	}
}
