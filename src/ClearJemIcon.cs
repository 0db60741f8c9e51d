/*
 * Drives one jewel icon in a row of left, center and right icons. Initialize must run first: it
 * caches the Animation and hides the fill sprite unless the state is Filled. Only a Target icon
 * responds to SetFillEffect, which shows the fill, plays the animation and activates the effect
 * object. isEffectDone then polls that animation.
 */
using UnityEngine;

public class ClearJemIcon : MonoBehaviour {

	// gui object
	public UISprite _fillIcon			= null;
	public UISprite _iconBase			= null;
	public GameObject _nullEffect		= null;
	private Animation _effectAnim		= null;

	public enum IconState
	{
		Filled = 0,
		Empty,
		Target,
		
		Max
	};
	
	public enum JemPosType
	{
		Left = 0,
		Center,
		Right,
		
		Max
	};
	
	private IconState _state			= IconState.Filled;
	
	// Use this for initialization
	public void Initialize(IconState state, JemPosType posType)
	{
		// get component
		_effectAnim = gameObject.GetComponent<Animation>();
		// Keeping the animation disabled makes isEffectDone return true at once for icons that
		// never get the fill effect.
		_effectAnim.enabled = false;

		_nullEffect.SetActive(false);

		// show/hide filled icon
		if( state != ClearJemIcon.IconState.Filled )	_fillIcon.enabled = false;

		// set depth
		if( posType == JemPosType.Center ) {
			// The center icon gets depths 7 and 8, above the side icons' 5 and 6, so it draws over
			// overlapping neighbours.
			_iconBase.depth = 7;
			_fillIcon.depth = 8;
		}
		else {
			_iconBase.depth = 5;
			_fillIcon.depth = 6;
		}
		
		_state = state;
	}
	
	public void SetFillEffect()
	{
		// only target 
		if( _state != ClearJemIcon.IconState.Target )	return;
		
		_fillIcon.enabled = true;
		_effectAnim.enabled = true;
		_effectAnim.Play();

		_nullEffect.SetActive(true);
	}
	
	public bool isEffectDone()
	{
		// target don't have scaling anim
		if( ! _effectAnim.enabled )	return true;

		return ( _effectAnim.isPlaying == false );
	}
	
	private void PlaySE()
	{
		// play jumping jem sound
		SoundManager.GetSePlayer().PlaySE( "SE_CHARA_QUEST_CLEAR" );
	}
}
