/*
 * Stores a fighter gauge's HP, gem, silence and mana-cycle values as callers set them, but draws
 * only the result label. A result text stays up for a given time, which Update counts down and
 * then clears. Initialize scales through the transform cached in Awake, so it must run after
 * Awake.
 */
using UnityEngine;

/// <summary>
/// The gauge over a fighter: HP, the skill gem, the silence mark, the mana-cycle counter and a
/// short result text ("Chain!!", buffs, experience).
/// </summary>
public class StatusGage : MonoBehaviour
{
	public UILabel _resultLabel;

	private Transform _myTransform;
	private int _hpPercent;
	private eCharaType _type;
	private ELEMENT_TYPE _jemType;
	private bool _jemOn;
	private bool _silent;
	private int _manaCycleCount;
	private int _manaCycleMax;
	private float _resultTime;

	public Transform cachedTransform { get { return _myTransform; } }

	void Awake()
	{
		_myTransform = transform;
	}

	public void Initialize( int hpPercent, Vector3 offset, Vector3 offsetBack, float scale, eCharaType type, bool isHelper, bool isFriend, bool isSPHelper )
	{
		_hpPercent = hpPercent;
		_type = type;
		_myTransform.localScale = Vector3.one * scale;
		_resultLabel.text = string.Empty;
	}

	public void SetHP( int hpPercent )
	{
		_hpPercent = hpPercent;
	}

	public void SetSPJem( ELEMENT_TYPE type, bool enough, float chainTime )
	{
		_jemType = type;
		_jemOn = enough;
	}

	public void SetSilent2D( bool silent )
	{
		_silent = silent;
	}

	/// <summary>
	/// Shows text for time seconds.
	/// </summary>
	public void SetResultText( string text, Color col, float time, TxtDamage.eMoveType move, TxtDamage.eIconType icon )
	{
		_resultLabel.text = text;
		_resultLabel.color = col;
		// A new text replaces the old one and restarts the timer. A time of zero or less leaves
		// the text up until the next call, because Update only counts down positive times.
		_resultTime = time;
	}

	public void SetResultStatus( StatusMessage.eStatusType type, bool longTime )
	{
		SetResultText( type.ToString(), Color.white, longTime ? 2.0f : 1.0f, TxtDamage.eMoveType.Up, TxtDamage.eIconType.None );
	}

	public void startManaCycle( int enemyMax )
	{
		_manaCycleCount = 0;
		_manaCycleMax = enemyMax;
	}

	public void changeNumManaCycle( int count, int max )
	{
		_manaCycleCount = count;
		_manaCycleMax = max;
	}

	public void blinkManaCycle( int speed )
	{
	}

	public void endManaCycle()
	{
		_manaCycleCount = 0;
		_manaCycleMax = 0;
	}

	void Update()
	{
		if( _resultTime > 0f )
		{
			// With 1.0 s left and 0.4 s frames, the text clears on the third frame, when the timer
			// reaches -0.2 s.
			_resultTime -= Time.deltaTime;
			if( _resultTime <= 0f )
				_resultLabel.text = string.Empty;
		}
	}
}
