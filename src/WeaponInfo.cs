/*
 * Shows a card's weapon as three gauges (attack, critical, guard) plus an ability button, inside a
 * panel opened and closed by a tween. Initialize stores the card and the tab from currentWeapon,
 * lays out the panel for the DispType and fills it through SetWeaponData. SetWeaponData resolves a
 * weapon id from evolution data, a reserve slot or the card itself, falling back to character
 * master data. In EnableChange mode the tab buttons for other slots are clickable. A tab click
 * reloads the data and sends the new weapon id to the parent; the ability button sends
 * "SelectAbility".
 */
using UnityEngine;

public class WeaponInfo : MonoBehaviour
{
	public enum DispType
	{
		EnableChange = 0,
		ParamOnly,
		Max
	};

	/// <summary>
	/// Indexed by the type_atk, type_cri and type_grd values of the weapon master; Set* methods map
	/// ids outside the array to entry 0.
	/// </summary>
	public static readonly string[] _paraNameList =
	{
		"无",
		"攻击加成",
		"暴击率",
		"抵挡率",
		"攻击加成＋",
		"暴击率＋",
		"抵挡率＋",
		"恢复量上升",
		"恢复范围扩大",
		"体力増強",
		"速射",
		"技能加成",
		"轻量化",
		"重量化",
		"对物理防御",
		"对魔法防御",
		"异常状态恢复",
		"防具破坏",
		"祝福",
		"冲刺攻击",
		"刚弓",
		"准备的射击",
		string.Empty,
	};

	public static readonly string[] _paraDetailList =
	{
		"----",
		"使ATK得到提升",
		"提升暴击攻击发生率",
		"减少受到的伤害",
		"使ATK得到巨大提升",
		"巨大提升暴击攻击发生率",
		"巨大减少受到的伤害",
		"通常/技能/能力的恢复量上升",
		"增大通常恢复的恢复范围",
		"提升最大HP",
		"减少远距离攻击的攻击间隔",
		"提升技能威力",
		"提升移动速度",
		"减少受到弹飞攻击时被弹飞的距离",
		"减少受到的物理攻击的伤害",
		"减少受到的魔法攻击的伤害",
		"抵御异常状态的效果",
		"减少攻击中敌人的防御力",
		"减少攻击中敌人的防御力",
		"一定几率让左右的装备进行二连击",
		"增加弓手攻击的威力上升距离",
		"增加远距离攻击时的停步时间",
		string.Empty,
	};

	public UITweener		_tweener		= null;
	public Transform		_nullParam		= null;
	public GameObject		_nullBtns		= null;
	public Transform		_baseSprite		= null;
	public UIButton[]		_btnSelect		= null;
	public Transform[]		_gageAtk		= null;
	public Transform[]		_gageCritical	= null;
	public Transform[]		_gageGuard		= null;
	public UILabel[]		_paraName		= null;
	public UILabel[]		_gageVal		= null;
	public GameObject		_nullNoAbility	= null;
	public GameObject		_btnAbility		= null;
	public UILabel			_ablitiyName	= null;

	private GameObject		_parentObj		= null;
	private CardInfo		_cardInfo		= null;
	/// <summary>
	/// Selected weapon slot; it indexes both weaponReserve and _btnSelect.
	/// </summary>
	private int				_weaponTabIdx	= 0;
	private DispType		_dispType		= DispType.ParamOnly;
	private int				_curWeaponId	= -1;

	private int				_curidx			= 0;

	/// <summary>
	/// Gauge width per stat point.
	/// </summary>
	private readonly int	_gageSize		= 12;
	private readonly float	_txtWidthName	= 130;
	private readonly float	_txtWidthAbility= 190;
	private readonly string	_btnActive		= "com_button_base_03";
	private readonly string	_btnNormal		= "com_button_base_02";


	void Awake()
	{
		_tweener.gameObject.SetActive( false );
		_cardInfo		= null;
		_weaponTabIdx	= 0;
		_dispType		= WeaponInfo.DispType.ParamOnly;
		_curWeaponId	= -1;
	}


	public void Initialize( GameObject parentObj, CardInfo info, DispType dispType )
	{
		_dispType		= dispType;
		_cardInfo		= info;
		_weaponTabIdx	= info.currentWeapon;
		_parentObj		= parentObj;

		ProcWeaponChange();
		int result		= SetWeaponData( _weaponTabIdx, info );

		// The tween object is activated and played only when a weapon id above zero was resolved.
		if( result > 0 )
		{
			_tweener.gameObject.SetActive( true );
			_tweener.Play( false );
		}
	}


	public int SetWeaponData( int idx, CardInfo info )
	{
		int				weaponId	= -1;
		weaponParameter param		= null;
		int				atk			= 0;
		int				cri			= 0;
		int				grd			= 0;
		int				skillId		= 0;

		// Evolve cards show the evolution target's master stats; atk, cri and grd stay 0, so the
		// current gauges have zero width. If no evolve entry is found, param stays null and the
		// method returns -1.
		if( _cardInfo.type == CardType.WeaponEvolve )
		{
			weaponEvolve dat = DataManager.weapon.getEvolve( _cardInfo.ID );
			if( dat != null )
			{
				param		= DataManager.weapon.get( dat.evol_dst );
				skillId		= param.skill;
				weaponId	= dat.evol_dst;
			}
		}
		else
		{
			if ( _dispType != DispType.EnableChange )
			{
				weaponId	= _cardInfo.weaponid;
				// Uses the reserve slot when one exists for idx, otherwise the card's own
				// weaponid.
				weaponId	= ( _cardInfo.weaponReserve == null || idx >= _cardInfo.weaponReserve.Length ) ? _cardInfo.weaponid : _cardInfo.weaponReserve[idx].weaponid;
				if ( weaponId > 0 )
				{
					atk		= _cardInfo.weaponAttack;
					cri		= _cardInfo.weaponCritical;
					grd		= _cardInfo.weaponGuard;
					// The skill is read from the master entry of the card's weaponid.
					skillId = DataManager.weapon.get( _cardInfo.weaponid ).skill;
				}
			}
			else
			{
				if ( _cardInfo.weaponReserve != null && idx < _cardInfo.weaponReserve.Length )
				{
					weaponId= _cardInfo.weaponReserve[idx].weaponid;
					if ( weaponId > 0 )
					{
						atk		= _cardInfo.weaponReserve[idx].weaponAttack;
						cri		= _cardInfo.weaponReserve[idx].weaponCritical;
						grd		= _cardInfo.weaponReserve[idx].weaponGuard;
						// A reserve skillid of 0 means "use the weapon master's skill".
						skillId	= (_cardInfo.weaponReserve[idx].skillid == 0)? DataManager.weapon.get( weaponId ).skill : _cardInfo.weaponReserve[idx].skillid;
					}
				}
				else if ( idx == 0 )
				{	// 通常はここ
					weaponId = _cardInfo.weaponid;
				}
			}

			// An id of 0 or below, e.g. an empty slot or a tab past the reserve other than 0,
			// falls back to the character's default weapon.
			if ( weaponId <= 0 )
			{	// cardInfoから取れなかったらマスターの情報を持ってくる
				charaParameter chara1 = DataManager.chara.get( _cardInfo.ID );
				weaponId = chara1.weaponid;
			}
			param       = DataManager.weapon.get( weaponId );
		}

		if ( param == null )
		{	// カード自体が見つからなかった
			_curWeaponId = -1;
			return -1;
		}

		// Gauges show master maxima against the card's current values.
		SetAtk		( param.type_atk,	param.attackMax,	atk );
		SetCritical	( param.type_cri,	param.criticalMax,	cri );
		SetGuard	( param.type_grd,	param.guardMax,		grd );

		// スキル
		int s = skillId;
		skillParameter param1 = DataManager.skill.get( s );
		// The ability is shown only when the skill id is positive, exists, has an ability type
		// other than NONE and has a non-empty name once literal "\n" pairs are removed.
		if ( s > 0 && param1 != null && param1.ability != ABILITY_TYPE.NONE )
		{	// not none
			string name = param1.name.Replace( "\\n", string.Empty );

			if ( name.Length == 0 )
			{
				_btnAbility.SetActive( false );
				_nullNoAbility.SetActive( true );
			}
			else
			{
				SetSpEffect( name );
				// The button is renamed to carry the skill id, e.g. 37 gives "3_Ability_0037_T";
				// this object is what SelectWeaponAbility sends to the parent.
				string n = string.Format( "3_Ability_{0:D4}_T", s );
				_btnAbility.gameObject.name = n;
			}
		}
		else
		{	// none.
			_btnAbility.SetActive( false );
			_nullNoAbility.SetActive( true );
		}

		_curWeaponId = weaponId;

		return weaponId;
	}


	public int GetCurrentWeaponIdx()
	{
		return _weaponTabIdx;
	}


	/// <summary>
	/// Reads only card data, without the evolve or master fallbacks SetWeaponData applies; it
	/// returns 0 when no card is set.
	/// </summary>
	public int GetCurrentWeaponId()
	{
		if ( _cardInfo == null )
		{
			return 0;
		}

		if ( _cardInfo.weaponReserve != null && _cardInfo.weaponReserve.Length > _weaponTabIdx )
		{
			return _cardInfo.weaponReserve[_weaponTabIdx].weaponid;
		}

		return _cardInfo.weaponid;
	}


	private void SetAtk( int id, int valMax, int curVal )
	{
		if( id < 0 || id >= _paraNameList.Length )
		{
			id = 0;
		}

		_paraName[0].text = _paraNameList[id];
		AdjustTxtWidth( _paraName[0], _paraName[0].text, _txtWidthName );

		Vector3 v = _gageAtk[0].localScale;
		// Index 0 is the maximum bar and index 1 the current bar, e.g. max 5 and current 3 give
		// widths 60 and 36; the label shows the maximum.
		v.x = _gageSize * valMax;
		_gageAtk[0].localScale = v;

		v = _gageAtk[1].localScale;
		v.x = _gageSize * curVal;
		_gageAtk[1].localScale = v;

		_gageVal[0].text = valMax.ToString();
	}


	private void SetCritical( int id, int valMax, int curVal )
	{
		if( id < 0 || id >= _paraNameList.Length )
		{
			id = 0;
		}

		// Same layout as SetAtk, using row 1.
		_paraName[1].text = _paraNameList[id];
		AdjustTxtWidth( _paraName[1], _paraName[1].text, _txtWidthName );

		Vector3 v = _gageCritical[0].localScale;
		v.x = _gageSize * valMax;
		_gageCritical[0].localScale = v;

		v = _gageCritical[1].localScale;
		v.x = _gageSize * curVal;
		_gageCritical[1].localScale = v;

		_gageVal[1].text = valMax.ToString();
	}


	private void SetGuard( int id, int valMax, int curVal )
	{
		if( id < 0 || id >= _paraNameList.Length )
		{
			id = 0;
		}

		// Same layout as SetAtk, using row 2.
		_paraName[2].text = _paraNameList[id];
		AdjustTxtWidth( _paraName[2], _paraName[2].text, _txtWidthName );

		Vector3 v = _gageGuard[0].localScale;
		v.x = _gageSize * valMax;
		_gageGuard[0].localScale = v;

		v = _gageGuard[1].localScale;
		v.x = _gageSize * curVal;
		_gageGuard[1].localScale = v;

		_gageVal[2].text = valMax.ToString();
	}


	private void SetSpEffect( string name )
	{
		_btnAbility.SetActive( true );
		_nullNoAbility.SetActive( false );

		_ablitiyName.text = name;
		AdjustTxtWidth( _ablitiyName, name, _txtWidthAbility );
	}


	public void SetDispType( DispType type )
	{
		// Only the layout changes here; the weapon data is not reloaded.
		if ( _dispType == type )
		{
			return;
		}
		_dispType = type;

		ProcWeaponChange();
	}


	public void Toggle()
	{
		if( !_tweener.gameObject.activeSelf )
		{
			_tweener.gameObject.SetActive( true );
		}
		// The object is activated first so that the toggled tween can run.
		_tweener.Toggle();
		ProcWeaponChange();
	}


	public bool IsWindowOpen()
	{
		// Open means visible and heading forward; a panel that is closing counts as closed.
		return  _tweener.gameObject.activeSelf && _tweener.direction == AnimationOrTween.Direction.Forward;
	}


	/// <summary>
	/// 武器表示変更
	/// </summary>
	private void ProcWeaponChange()
	{
		Vector3 tmp = Vector3.zero;
		Vector3 v	= _baseSprite.localScale;
		// ParamOnly hides the tab buttons, moves the parameters up to y 72 and shortens the
		// background to 245; the other mode uses y 10 and 307, leaving room for the buttons.
		if ( _dispType == DispType.ParamOnly )
		{
			_nullBtns.SetActive( false );
			tmp.y		= 72f;
			v.y			= 245f;
		}
		else
		{
			_nullBtns.SetActive( true );
			tmp.y		= 10f;
			v.y			= 307f;
			SetButtonState();
		}
		_nullParam.localPosition	= tmp;
		_baseSprite.localScale		= v;
	}


	/// <summary>
	/// 武器ボタンの状態変更
	/// </summary>
	private void SetButtonState()
	{
		UISprite	uiSp	= null;
		bool		isEn	= false;

		for( int i = 0; i < _btnSelect.Length; ++i )
		{
			uiSp		= _btnSelect[i].tweenTarget.GetComponent<UISprite>();
			isEn		= false;
			// The current tab gets the active sprite and is always disabled; other tabs are
			// clickable only in EnableChange mode.
			if( i == _weaponTabIdx )
			{
				uiSp.spriteName = _btnActive;
			}
			else
			{
				uiSp.spriteName = _btnNormal;
				if ( _dispType == DispType.EnableChange )
				{
					isEn		= true;	// 現在装備中ではない
				}
			}
			_btnSelect[i].isEnabled	= isEn;
			_btnSelect[i].UpdateColor( isEn, true );
		}
	}


	/// <summary>
	/// 画面サイズに対する表示テキスト横サイズ調整
	/// </summary>
	private void AdjustTxtWidth( UILabel label, string txt, float maxWidth )
	{
		Vector3 scale	= label.cachedTransform.localScale;
		Vector2 size	= label.font.CalculatePrintedSize( txt, false, UIFont.SymbolStyle.None );
		// Scales the text to fit, keeping the height: with scale.y 1, printed width 260 and max
		// 130, scale.x becomes 0.5; narrower text gets scale.x equal to scale.y.
		float width		= scale.y * size.x;
		
		if( width > maxWidth )
		{
			scale.x = scale.y * ( maxWidth / width );
		}
		else
		{
			scale.x = scale.y;
		}
		label.cachedTransform.localScale = scale;
	}


	/// <summary>
	/// Tween終了
	/// </summary>
	private void TweenEnd()
	{
		// Only the end of a reverse (closing) play hides the panel; a forward end leaves it shown.
		if( _tweener.direction == AnimationOrTween.Direction.Forward )
		{
			return;
		}
		_tweener.gameObject.SetActive( false );
	}


	/// <summary>
	/// スペシャル能力
	/// </summary>
	private void SelectWeaponAbility()
	{
		_parentObj.SendMessage( "SelectAbility", _btnAbility.gameObject );
	}


	private void OnClickTabWeapon( GameObject sender )
	{
		// The tab index is the last character of the sender's name, e.g. "BtnWeapon2" gives 2, so
		// only tabs 0 to 9 can be told apart; int.Parse throws if that character is not a digit.
		string	n	= sender.name.Substring( sender.name.Length - 1 );
		int		idx	= int.Parse( n );

		// Clicking the current tab does nothing, so no sound plays.
		if( idx != _weaponTabIdx )
		{
			SoundManager.GetSePlayer().PlaySE( "SE_FIX" );

			_weaponTabIdx = idx;

			SetButtonState();
			int weaponId = SetWeaponData( idx, _cardInfo );

			// The parent receives the id SetWeaponData returned, which is -1 when no weapon data
			// was found.
			_parentObj.SendMessage( "OnClickTabWeapon", weaponId );
		}
	}

}
