using UnityEngine;

/// <summary>
/// The player's pointer on the field: it selects a party member (its floor marker blinks) and
/// reads face flicks, which open the character picker.
/// </summary>
public class DragMarker : MonoBehaviour
{
	public enum eFaceFlickCommand
	{
		kUp,
		kDown,
		kLeft,
		kRight,
		kDoubleClick,
	}

	private CharaBehavior _selected;
	private int _tapCount;

	internal CharaBehavior selected { get { return _selected; } }

	public void SelectPlayerCharacter( CharaBehavior chara )
	{
		if( _selected != null && _selected != chara )
			SetBlink( _selected, false );
		_selected = chara;
		if( _selected != null )
			SetBlink( _selected, true );
	}

	public void ResetDoubleTap()
	{
		_tapCount = 0;
	}

	private static void SetBlink( CharaBehavior chara, bool on )
	{
		CharaMarker marker = chara.GetComponent<CharaMarker>();
		if( marker != null )
			marker.SetBlink( on );
	}
}
