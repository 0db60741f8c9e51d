using UnityEngine;

/// <summary>
/// Owns the battle's 2D interface: the battle GUI panel, the mana gauge, the drag marker, the
/// character pictures, and which inputs are enabled.
/// </summary>
public class InterfaceManager : MonoBehaviour
{
	public PanelBattleGUI _battleGUI;
	public PanelManaGage _manaGage;
	public DragMarker _dragMarker;
	public CharaTexManager _charaTexManager;

	private const int TREASURE_SLOT_NUM = 8;

	static private InterfaceManager _instance = null;

	private bool _enableTouch = true;
	private bool _enableGUI = true;
	private bool _enableSPButton = true;
	private bool _enableFlick = true;

	void Awake()
	{
		_instance = this;
		_battleGUI._panelResultWin = Resources.Load( "2D/Prefab/Battle/Panel_ResultWin" ) as GameObject;
		_battleGUI._panelResultLose = Resources.Load( "2D/Prefab/Battle/Panel_ResultLose" ) as GameObject;
		// Slots the dropped treasure tokens fly to, in a row along the top.
		if( _battleGUI._treasurePos == null || _battleGUI._treasurePos.Length == 0 )
		{
			_battleGUI._treasurePos = new Transform[TREASURE_SLOT_NUM];
			for( int i = 0; i < TREASURE_SLOT_NUM; i++ )
			{
				GameObject slot = new GameObject( "TreasurePos" + i );
				slot.transform.parent = _battleGUI._nullTreasure.transform;
				slot.transform.localPosition = new Vector3( -300f + 60f * i, 280f, 0f );
				_battleGUI._treasurePos[i] = slot.transform;
			}
		}
		// The GUI's buttons send their click to the panel as the prefab's button messages do.
		SetButton( _battleGUI._pauseButton, "OnPauseButton" );
		SetButton( _battleGUI._fastButton, "OnFastPlayButton" );
		SetButton( _battleGUI._autoButton, "OnAutoPlayButton" );
	}

	void OnDestroy()
	{
		if( _instance == this )
			_instance = null;
	}

	static public InterfaceManager Get()
	{
		return _instance;
	}

	private void SetButton( Collider button, string function )
	{
		if( button == null || button.gameObject.GetComponent<UIButtonMessage>() != null )
			return;
		UIButtonMessage msg = button.gameObject.AddComponent<UIButtonMessage>();
		msg.target = _battleGUI.gameObject;
		msg.functionName = function;
	}

	/// <summary>
	/// A new gauge under the GUI.
	/// </summary>
	static public StatusGage CreateStatusGage()
	{
		GameObject obj = new GameObject( "StatusGage" );
		if( _instance != null )
			obj.transform.parent = _instance._battleGUI._battleGuiRoot.transform;
		return obj.AddComponent<StatusGage>();
	}

	public PanelBattleGUI GetBattleGUI()
	{
		return _battleGUI;
	}

	public PanelManaGage GetManaGagePanel()
	{
		return _manaGage;
	}

	public CharaTexManager GetCharaTexManager()
	{
		return _charaTexManager;
	}

	/// <summary>
	/// touch: moving fighters on the field; gui: the GUI buttons; spButton: skill triggers;
	/// flick: the face flicks that open the character picker.
	/// </summary>
	public void EnableInput( bool touch, bool gui, bool spButton, bool flick )
	{
		_enableTouch = touch;
		_enableGUI = gui;
		_enableSPButton = spButton;
		_enableFlick = flick;
	}

	public bool IsEnableInputTouch()
	{
		return _enableTouch;
	}

	public bool IsEnableInputSPButton()
	{
		return _enableSPButton;
	}
}
