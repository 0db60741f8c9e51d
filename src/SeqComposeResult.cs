/*
 * Runs the result screen after a compose. Start reads the player's compose info, decides which
 * effects to show and requests the card texture, plus the whole-body texture and weapon models
 * when any effect needs them. Update waits for the load coroutines, then steps a state machine
 * through the card effect, the result display, and the chara level-up, weapon upgrade, failure
 * dialog or smelt effects. Taps skip running effects or, in Wait, call GoNextEffect, which picks
 * the next pending effect by its flag. When no effect remains, ExitSequence switches to the
 * Compose sequence.
 */
using UnityEngine;
using System.Collections;

public class SeqComposeResult : MonoBehaviour 
{
	private enum SeqState
	{
		WaitLoad = 0,
		CardEffect,
		ComposeResult,
		Wait,
		CharaLvUp,
		WeaponLvUp,
		WeaopnLvUpFailed,
		WeaponSmelt,
		Done,

		Max,
	};

	// system
	//********************************************************
	public Camera _cam2d = null;							// used to generate GUI camera

	private PanelLvUpChara _panelCharaLvUp				= null;
	private PanelWeaponEffect _panelWeaponEffect		= null;

	public PanelComposeEffect _composeEffect			= null;
	public GameObject _nullCharaLvUp					= null;
	public GameObject _nullWeaponUp						= null;

	private PanelCommonDialog _commonDialog				= null;

	private SeqState _state								= SeqState.WaitLoad;

	private bool _isCardTexReady						= false;
	private bool _isCharaWholeReady						= false;
	/// <summary>
	/// Minimum seconds in a state before a tap is accepted. Each state change resets _counter to 0,
	/// so a tap within 0.5 s of a switch is ignored.
	/// </summary>
	private readonly float _effectWaitTime				= 0.5f;
	private float _counter								= 0f;

	private CharaResultInfo _charaResult				= null;

	/// <summary>
	/// Pending-effect flags set by CheckLvUp. Each Start method clears its own flag so that
	/// GoNextEffect moves on to the next effect.
	/// </summary>
	private bool _isCharaLvUp							= false;
	private bool _isWeaponChanged						= false;
	private bool _isWeaponUp							= false;
	private bool _isWeaponUpFailed						= false;
	private bool _isWeaponSmelt							= false;

	/// <summary>
	/// True while the weapon models requested in CheckLvUp are still loading; the weapon and smelt
	/// steps wait for it to clear.
	/// </summary>
	private bool _isModelLoading						= false;

	// set from start scene
	//********************************************************
	//------ compose result -----
	public static int _resourceCharaNum					= 0;
	public static int[] _resourceCharaRarity			= new int[10];


	//********************************************************
	//------------------------ Base Process ------------------
	//********************************************************
	void Awake()
	{
		_panelCharaLvUp = null;
		_panelWeaponEffect = null;
		_charaResult = null;
	}
	
	void Start()
	{
		// init sequence state
		_state = SeqState.WaitLoad;
		// The counter only advances outside WaitLoad and is zeroed when loading finishes, so taps
		// never compare against this value.
		_counter = -1f;

		_isCharaLvUp = false;
		_isWeaponChanged = false;
		_isWeaponUp = false;
		_isWeaponUpFailed = false;
		_isWeaponSmelt = false;
		
		// get texture info
		_charaResult = DataManager.user.player.composeInfo;

		// check where has any lv up
		CheckLvUp();

		_isCardTexReady = false;
		LoadCardTexture();

		// Only the chara and weapon panels use the whole-body texture, so with no such effect this
		// flag starts satisfied.
		_isCharaWholeReady = true;
		if( _isCharaLvUp || _isWeaponUp || _isWeaponChanged || _isWeaponSmelt )
		{
			_isCharaWholeReady = false;
			LoadCharaWholeTexture();
		}
	}

	void Update()
	{
		// Both Done and Max (set by ExitSequence) stop all processing.
		if( _state >= SeqState.Done )	return;

		//count time
		if( _state != SeqState.WaitLoad )
		{
			_counter += Time.deltaTime;
		}

		switch(_state)
		{
		case SeqState.WaitLoad:
			if( _isCardTexReady && _isCharaWholeReady )
			{
				_composeEffect.StartEffect();
				_counter = 0f;

				SequenceManager.FinishTransition();
				_state = SeqState.CardEffect;
			}
			break;
		case SeqState.CardEffect:
			if( _composeEffect.IsEffectDone() )
			{
				StartResult();
			}
			break;
		case SeqState.ComposeResult:
			if( _composeEffect.IsResultDone() )
			{
				_state = SeqState.Wait;
				SequenceManager.ShowTouchPlease(true);
			}
			break;
		case SeqState.CharaLvUp:
			// The chara level-up leads straight to the next effect without a touch prompt, unlike
			// the weapon steps.
			if( _panelCharaLvUp.IsDone() )
			{
				GoNextEffect();
			}
			break;
		case SeqState.WeaponLvUp:
			if( _panelWeaponEffect.IsEffectDone() )
			{
				_state = SeqState.Wait;
				SequenceManager.ShowTouchPlease(true);
			}
			break;
		case SeqState.WeaponSmelt:
			// smelt weapon lvup
			if( _panelWeaponEffect.IsEffectDone() )
			{
				_state = SeqState.Wait;
				SequenceManager.ShowTouchPlease(true);
			}
			break;
		}
	}

	
	void OnEnable()
	{
		FingerGestures.OnFingerTap += ComposeResult_OnFingerTap;
	}
	void OnDisable()
	{
		FingerGestures.OnFingerTap -= ComposeResult_OnFingerTap;
	}
	
	//********************************************************
	//------------------------ Personal Function -------------
	//********************************************************
	private void CheckLvUp()
	{
		CharaLvInfo prev = _charaResult.prev;
		CharaLvInfo now = _charaResult.now;

		_isCharaLvUp = false;

		// chara lv up
		if( (now.lv - prev.lv) > 0 || (now.maxlv - prev.maxlv) > 0 )
		{
			_isCharaLvUp = true;
		}

		_isWeaponChanged = false;
		_isWeaponUp = false;
		_isWeaponUpFailed = false;

		// weapon update
		if( prev.weaponid != now.weaponid )
		{
			_isWeaponChanged = true;
		}
		if( prev.attackOpt < now.attackOpt ||
		    prev.criticalOpt < now.criticalOpt ||
		    prev.guardOpt < now.guardOpt )
		{
			_isWeaponUp = true;
		}
		if( SeqCompose._weaponSmelt )
		{
			_isWeaponSmelt = true;
		}
		// A reinforce attempt in which no option rose is reported as a failure.
		if( SeqCompose._weaponReinforce && ! _isWeaponUp )
		{
			_isWeaponUpFailed = true;
		}

		if( _isWeaponChanged || _isWeaponUp || _isWeaponSmelt )
		{
			// load past weapon if it changes weapon
			if( prev.weaponid != now.weaponid )
			{
				// When the weapon changed, the previous weapon is loaded too, so both the old and
				// the new model are requested.
				CharacterFactory.LoadWeapon( prev.weaponid, false, false );
			}

			// load weapon texture and model
			CharacterFactory.LoadWeapon( now.weaponid, false, false );

			// set flag
			_isModelLoading = true;

			// start check
			StartCoroutine("CheckBundleLoadNum");
		}
		else {
			// nothing
			_isModelLoading = false;
		}
	}
	
	private void LoadCardTexture()
	{
		// check asset bundle
		AssetBundleManager abManager = AssetBundleManager.Get();

		// load chara card
		string rootStr = "Bundle/Card_OrgSize";
		// D5 pads the ID to five digits, e.g. charaID 42 gives cha_2d_card_00042. LoadTexture
		// relies on the "card" substring to route the result.
		string texName = string.Format("cha_2d_card_{0:D5}", _charaResult.charaID);

		abManager.LoadRequest( typeof(Texture2D), rootStr, texName );

		// start co routine
		StartCoroutine("LoadTexture", texName);
	}
	
	private void LoadCharaWholeTexture()
	{
		// check asset bundle
		AssetBundleManager abManager = AssetBundleManager.Get();
		
		// load chara whole texture
		string rootStr = "Bundle/Trimmed_Whole";
		string texName = string.Format("cha_2d_whole_{0:D5}", _charaResult.charaID);
		
		abManager.LoadRequest( typeof(Texture2D), rootStr, texName );
		
		// start co routine
		StartCoroutine("LoadTexture", texName);
	}

	private void StartResult()
	{
		_composeEffect.StartResult(_charaResult.prev, _charaResult.now);
		// If the result display finishes at once, the ComposeResult state is skipped and the next
		// effect starts.
		if( _composeEffect.IsResultDone() )
		{
			GoNextEffect();
		}
		else {
			_state = SeqState.ComposeResult;
			_counter = 0f;
		}
	}

	private void StartCharaLvUp()
	{
		_composeEffect.gameObject.SetActive(false);
		
		if( _panelCharaLvUp == null ) {
			GameObject nullCharaLvUp = NGUITools.AddChild(_nullCharaLvUp, Resources.Load("2D/Prefab/Common/Panel_LvUpChara") as GameObject);
			_panelCharaLvUp = nullCharaLvUp.GetComponent<PanelLvUpChara>();
		}
		_panelCharaLvUp.SetLevelUpInfo(_charaResult);

		_state = SeqState.CharaLvUp;
		_counter = 0f;
		_isCharaLvUp = false;
	}

	private void StartWeaponLvUp()
	{
		_composeEffect.gameObject.SetActive(false);

		// Becomes false when the chara panel is created here, meaning no chara level-up panel was
		// shown earlier. Initialize receives this value.
		bool isInstantiated = true;	// already instantiated or not

		// check chara panel
		if( _panelCharaLvUp == null ) {
			GameObject nullCharaLvUp = NGUITools.AddChild(_nullCharaLvUp, Resources.Load("2D/Prefab/Common/Panel_LvUpChara") as GameObject);
			_panelCharaLvUp = nullCharaLvUp.GetComponent<PanelLvUpChara>();
			isInstantiated = false;
		}
		_panelCharaLvUp.HideInfoPanel();
		_panelCharaLvUp.SetCharaTex( _charaResult.charaTex );

		if( _panelWeaponEffect == null ) {
			GameObject nullWeaponUp = NGUITools.AddChild(_nullWeaponUp, Resources.Load("2D/Prefab/Compose/Null_WeaponUp") as GameObject);
			_panelWeaponEffect = nullWeaponUp.GetComponent<PanelWeaponEffect>();
		}
		_panelWeaponEffect.Initialize(_cam2d, _charaResult, isInstantiated);
		
		_state = SeqState.WeaponLvUp;
		_counter = 0f;
		_isWeaponChanged = false;
		_isWeaponUp = false;
	}

	private void StartWeaponFailInfo()
	{
		if( _panelWeaponEffect != null ) {		// hide panel
			_panelWeaponEffect.HideModel(true);
		}

		// dialog
		GameObject titlePanel = NGUITools.AddChild(_nullWeaponUp, Resources.Load("2D/Prefab/Common/Panel_Common") as GameObject);
		_commonDialog = titlePanel.GetComponent<PanelCommonDialog>();
		// The callback runs on a later tap. Unity's overloaded == makes this null once the
		// component is destroyed, so the guard stops the callback from touching a destroyed
		// sequence.
		_commonDialog.SetCommonDialog( (ret) => {
			// assert
			DebugUtils.Assert( this != null, Localization.instance.Get("ID_DEBUG_LABMDA") );
			if( this == null )	return;

			_commonDialog.Dismiss();							// finish dialog
			_commonDialog = null;
			SoundManager.GetSePlayer().PlaySE( "SE_TOUCH" );
			GoNextEffect();
						
		}, PanelCommonDialog.TitleType.Texture, "com_gui_Caption_Fail", Localization.instance.Get("ID_MSG_FAILED_STRENGTH_WEAPON"), true, false );
		_commonDialog.SetOKButtonTxt( Localization.instance.Get("ID_UI_OK") );
		
		// Neither Update nor the tap handler acts in this state; only the dialog callback advances
		// the sequence.
		_state = SeqState.WeaopnLvUpFailed;
		_counter = 0f;
		_isWeaponUpFailed = false;
	}
	
	private void StartWeaponSmelt()
	{
		_composeEffect.gameObject.SetActive(false);
		
		bool isInstantiated = true;	// already instantiated or not
		
		// check chara panel
		if( _panelCharaLvUp == null ) {
			GameObject nullCharaLvUp = NGUITools.AddChild(_nullCharaLvUp, Resources.Load("2D/Prefab/Common/Panel_LvUpChara") as GameObject);
			_panelCharaLvUp = nullCharaLvUp.GetComponent<PanelLvUpChara>();
			isInstantiated = false;
		}
		_panelCharaLvUp.HideInfoPanel();
		_panelCharaLvUp.SetCharaTex( _charaResult.charaTex );
		
		if( _panelWeaponEffect == null ) {
			GameObject nullWeaponUp = NGUITools.AddChild(_nullWeaponUp, Resources.Load("2D/Prefab/Compose/Null_WeaponUp") as GameObject);
			_panelWeaponEffect = nullWeaponUp.GetComponent<PanelWeaponEffect>();
		}
		_panelWeaponEffect.InitializeTypeSmelt(_cam2d, _charaResult, isInstantiated);
		
		_state = SeqState.WeaponSmelt;
		_counter = 0f;
		_isWeaponSmelt = false;
	}

	private void GoNextEffect()
	{
		SequenceManager.ShowTouchPlease(false);

		// Effects run in this order: chara level-up, weapon change or upgrade, reinforce failure,
		// then smelt.
		if( _isCharaLvUp )
		{
			StartCharaLvUp();
		}
		else if( _isWeaponChanged || _isWeaponUp )
		{
			// While models load, nothing starts here and the state stays Wait with the touch
			// prompt hidden.
			if( ! _isModelLoading ) {
				StartWeaponLvUp();
			}
		}
		else if( _isWeaponUpFailed )
		{
			StartWeaponFailInfo();
		}
		else if( _isWeaponSmelt )
		{
			// As with the weapon effect, a later tap retries while models are still loading.
			if( ! _isModelLoading ) {
				StartWeaponSmelt();
			}
		}
		else {
			// where is no need to show effects
			ExitSequence();
		}
	}

	private void ExitSequence()
	{
		// Max is past Done, so Update and taps are ignored from here on.
		_state = SeqState.Max;

		if( _panelCharaLvUp != null ) {
			_panelCharaLvUp.enabled = false;
		}
		
		SequenceManager.ChangeSequence("Compose");
	}
	
	//*************************** event *********************************
	private void ComposeResult_OnFingerTap( int fingerIndex, Vector2 fingerPos )
	{
		if( _state == SeqState.WaitLoad || _state >= SeqState.Done )	return;
		if( _counter < _effectWaitTime )	return;
		
		switch( _state )
		{
		case SeqState.CardEffect:
			// A tap during the card effect skips it and shows the result.
			_composeEffect.StopEffect();
			StartResult();
			break;
		case SeqState.ComposeResult:
			_composeEffect.StopResult();
			SequenceManager.ShowTouchPlease(true);
			_state = SeqState.Wait;
			break;
		case SeqState.WeaponLvUp:
			_panelWeaponEffect.StopResult(false);
			SequenceManager.ShowTouchPlease(true);
			_state = SeqState.Wait;
			break;
		case SeqState.WeaponSmelt:
			_panelWeaponEffect.StopResult(true);
			SequenceManager.ShowTouchPlease(true);
			_state = SeqState.Wait;
			break;
		case SeqState.Wait:
			// Any playing sound effects stop before the next effect begins.
			SoundManager.GetSePlayer().StopAll();
			GoNextEffect();
			break;
		}
	}
	
	//************************** CO ROUTINE ************************
	// load target com item texture and change material of target object
	private IEnumerator LoadTexture( string texName)
	{
		// prepare
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		Texture2D tex = null;
		
		// wait loading
		while( tex == null )
		{
			// check texture is loaded or not
			tex = bundleManager.GetObject( typeof(Texture2D), texName, null ) as Texture2D;
			yield return null;
		}
		
		// Only the card texture name contains "card"; the whole-body name goes to the else branch.
		if( texName.Contains("card") ) {
			_composeEffect.SetCardTexture(tex);
			_isCardTexReady = true;
		}
		else {							// load chara whole texture
			_charaResult.charaTex = tex;
			_isCharaWholeReady = true;
		}

		yield return null;
	}
	
	private IEnumerator CheckBundleLoadNum()
	{
		AssetBundleManager bundleManager = AssetBundleManager.Get();
		// Starts at 1 so the loop body queries the manager at least once.
		int loadNum = 1;
		
		while( loadNum > 0 )
		{
			loadNum = bundleManager.GetLoadRequestNum();
			yield return null;
		}
		
		_isModelLoading = false;
		yield return null;
	}
}
