/*
 * Shows the card placed as the compose base and, beside it, the panel of weapon upgrade options.
 * SetCardInfo rebuilds the display only when a different card index arrives. On first use it
 * creates a CardListItem under _nullBaseCard, and it caches how many limit breaks the card has
 * left. SetLimitBreakNotice and SetWeaponUpNotice then read that cached card to fill the icons,
 * labels and colour states. The two notice methods share the _showLimitBreakMsg and
 * _showWeaponReinOverMsg flags, so the first-time explanations they trigger are shown one after
 * the other.
 */
using UnityEngine;
using MultiLang;


public class ComposeBase : MonoBehaviour
{
	//---------------------------------------------------------------
	// Node
	//---------------------------------------------------------------

	// アタッチされたCardResourceManager
	public CardResourceManager _texManager;

	//フレーム用オブジェクト
	public GameObject _seqObj;
	public GameObject _nullBaseCard;
	public GameObject _limitBreakIcon;
	public UILabel _limitBreakNum;
	public GameObject _weaponEvoIcon;
	public GameObject _weaponReinIcon;
	public GameObject _weaponSmeltIcon;
	public UILabel _reinSuccessRateTitle;
	public UILabel _reinSuccessRate;
	public UILabel _evoName;
	public UILabel _evoRank;
	public UILabel _evoType;
	public UILabel _evoNone;
	public UILabel _reinNone;
	public UILabel _smeltSuccessRateTitle;
	public UILabel _smeltSuccessRate;
	public GameObject _levelMax;
	public GameObject _arrow01;
	public GameObject _arrow02;
	public UISprite _evoBox;
	public UISprite _reinBox;
	public UISprite _smeltBox;
	public EquipWeaponInfoController _equipWeaponInfoCtr;

	public GameObject _emptyBaseFrame;

	//---------------------------------------------------------------
	// Member
	//---------------------------------------------------------------

	// カードアイテム
	private CardListItem _baseItem;

	// カード情報
	private CardInfo _cardInfo;
	/// <summary>
	/// Limit breaks still available for the current card: the master maximum minus the card's own
	/// count, shown on the limit-break icon.
	/// </summary>
	private int _limitBreakNumLeft;

	/// <summary>
	/// Each flag is set while its first-time explanation is pending or on screen. Each
	/// explanation's close callback clears its own flag and starts the other explanation if that
	/// one is still pending, so the two never overlap.
	/// </summary>
	private bool _showLimitBreakMsg;
	private bool _showWeaponReinOverMsg;

	/// <summary>
	/// The widest the evolution name may print, measured as printed size times y scale; longer
	/// names are squeezed horizontally in SetWeaponUpNotice.
	/// </summary>
	private readonly float _maxNameWidth = 240.0f;



	//---------------------------------------------------------------
	// Method
	//---------------------------------------------------------------
	private void Awake()
	{
		// Starts with no card and every notice icon hidden; nothing shows until SetCardInfo and
		// the notice methods are called.
		_baseItem = null;
		_cardInfo = null;
		_limitBreakNumLeft = 0;
		_showLimitBreakMsg = false;
		_showWeaponReinOverMsg = false;
		_nullBaseCard.SetActive(false);
		_levelMax.SetActive(false);
		_limitBreakIcon.SetActive(false);
		_weaponEvoIcon.SetActive(false);
		_weaponReinIcon.SetActive(false);
		_weaponSmeltIcon.SetActive(false);
		_equipWeaponInfoCtr.gameObject.SetActive(false);
	}

	// カード情報(実体含む)をセットする
	public void SetCardInfo( CardInfo card , PartyManager.CharacterType charaType , int posIdx )
	{
		// A null card clears the slot. A card with the same idx as the current one matches neither
		// branch and leaves the display unchanged.
		if( card == null )
		{
			DisableItem();
		}
		else if( _cardInfo == null || card.idx != _cardInfo.idx ) // 違う物だったら
		{
			_cardInfo = card;
			int charaId = card.ID;

			// A card ID of zero or less counts as empty: the slot is cleared and _cardInfo is
			// reset to null.
			if( charaId > 0 )
			{
				// _cardInfo is assigned before EnableItem runs, so EnableItem hides the empty
				// frame.
				EnableItem();
				CreateBaseItem();

				PartyManager.MemberData   memData = new PartyManager.MemberData( card , charaType , -1L );
				_baseItem.Initialize( _texManager , _seqObj , memData );

				// 限界突破ボタンの数値計算
				charaParameter charaParam = DataManager.chara.get(charaId);
				// Example: a master limit of 4 and a card that has broken twice leave 2.
				_limitBreakNumLeft = charaParam.limit_break - card.limit_break;

				// ベースに設置している事を明示する
				_baseItem.SetPartyTag( PartyManager.CharacterType.None , posIdx , true );
				// サポーターボタンは消す
				_baseItem.SetSupporterBtn( false );

				// 成長度アップタグ
				_baseItem.SetExpUpTag( true );
				_baseItem.setGrowthGageUpdate( 0.0f ); // 成長度バー
				
			}
			else { DisableItem(); }
		}

	}

	// カードテクスチャをセットする
	public void SetCardTex()
	{
		// Does nothing until SetCardInfo has created the item and set a card.
		if( _baseItem != null && _cardInfo != null )
		{
			_baseItem.SetCardTex( true );
		}
	}

	// アイテムを有効化する
	public void EnableItem()
	{
		_nullBaseCard.SetActive( true );

		// Called with no card set, this leaves the empty frame visible alongside the item holder.
		if( _cardInfo != null )
		{
			_emptyBaseFrame.SetActive( false );
		}
		else
		{
			_emptyBaseFrame.SetActive( true );
		}
	}

	// アイテムを無効化する
	public void DisableItem()
	{
		_nullBaseCard.SetActive( false );

		// Clearing _cardInfo makes the next SetCardInfo call rebuild, even for the card that was
		// shown before.
		_cardInfo = null;

		_emptyBaseFrame.SetActive( true );
	}


	public void setUpdateExpGage( int exp , bool limitbreak )
	{
		if( _cardInfo == null ) return;
	}

	public void SetLimitBreakNotice( bool set )
	{
		_limitBreakIcon.SetActive( set );
		// The count text is refreshed only when the icon is shown. The explanation is triggered
		// only while the READ_LIMIT_BREAK flag is unset, and it waits if the weapon explanation is
		// already pending.
		if( set )
		{
			_limitBreakNum.text = _limitBreakNumLeft.ToString();

			if( !DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_LIMIT_BREAK ) )
			{
				_showLimitBreakMsg = true;
				if( !_showWeaponReinOverMsg )
				{
					SetFirstLimitBreakInfo();
				}
			}
		}

		// One arrow shows with the limit-break icon and the other without it, never both.
		_arrow01.SetActive( set );
		_arrow02.SetActive( !set );
	}

	public void SetWeaponUpNotice( weaponParameter evoParameter , bool rein , bool smelt , float successRate )
	{
		// A null evoParameter means no evolution. All three weapon icons are shown either way;
		// only their contents and colours change.
		bool evo = ( evoParameter != null );

		_weaponEvoIcon.SetActive( true );
		_weaponReinIcon.SetActive( true );
		_weaponSmeltIcon.SetActive( true );

		// Reads _cardInfo without a null check, so SetCardInfo must have set a card before this
		// runs.
		if( evo || rein )
		{
			_equipWeaponInfoCtr.gameObject.SetActive( true );

			int weaponId = _cardInfo.weaponid;
			_equipWeaponInfoCtr.InitEquipWeaponInfo( weaponId , _cardInfo.currentWeapon );

		}
		else
		{
			_equipWeaponInfoCtr.gameObject.SetActive( false );
		}

		if( rein )
		{
			// Example: a rate of 1.25 floors to 125 and shows "125%". Above 999 the label's x
			// scale drops from 32 to 28.
			int per = Mathf.FloorToInt( successRate * 100 );
			_reinSuccessRate.text = per.ToString() + "%";

			Vector3 labelScale = _reinSuccessRate.cachedTransform.localScale;
			if( per > 999 )
			{
				labelScale.x = 28;
			}
			else
			{
				labelScale.x = 32;
			}
			_reinSuccessRate.cachedTransform.localScale = labelScale;

			// Only a rate above 100 triggers the one-time explanation, and only while
			// READ_WEAPON_REIN_OVER_100 is unset; it waits if the limit-break explanation is
			// pending.
			if( per > 100 && !DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_WEAPON_REIN_OVER_100 ) )
			{
				_showWeaponReinOverMsg = true;
				if( !_showLimitBreakMsg )
				{
					SetFirstWeaponReinOver();
				}
			}

			_reinSuccessRateTitle.cachedGameObject.SetActive( true );
			_reinSuccessRate.cachedGameObject.SetActive( true );
			_reinNone.cachedGameObject.SetActive( false );
			// An available box is tinted white and an unavailable one mid grey; the "none" label
			// keeps the same light grey in both cases.
			_reinNone.color = new Color( 0.75f , 0.75f , 0.75f , 1.0f );
			_reinBox.color = new Color( 1.0f , 1.0f , 1.0f , 1.0f );
		}
		else
		{
			_reinSuccessRateTitle.cachedGameObject.SetActive( false );
			_reinSuccessRate.cachedGameObject.SetActive( false );
			_reinNone.cachedGameObject.SetActive( true );
			_reinNone.color = new Color( 0.75f , 0.75f , 0.75f , 1.0f );
			_reinBox.color = new Color( 0.5f , 0.5f , 0.5f , 1.0f );
		}

		if( evo )
		{
			_evoName.cachedGameObject.SetActive( true );
			_evoName.text = evoParameter.name;

			Vector3 labelScale = _evoName.cachedTransform.localScale;
			// Printed size comes in font units, so multiplying by the y scale gives the displayed
			// width.
			Vector2 size = _evoName.font.CalculatePrintedSize( _evoName.text , true , UIFont.SymbolStyle.None );

			float wid = labelScale.y * size.x;
			// Example: y scale 20 and printed width 15 give 300, which is over 240, so the x scale
			// becomes 20 × 240 / 300 = 16. A name within the limit gets x equal to y, which is
			// uniform scaling.
			if( wid > _maxNameWidth )
			{
				labelScale.x = labelScale.y * ( _maxNameWidth / wid );
			}
			else
			{
				labelScale.x = labelScale.y;
			}

			_evoName.cachedTransform.localScale = labelScale;

			_evoName.cachedTransform.localScale = labelScale;

			_evoRank.cachedGameObject.SetActive( true );
			// Rank and type index lookup tables in CharaInfo. The rank name is wrapped in a colour
			// code closed by [-], which NGUI labels read as the end of that colour.
			_evoRank.text = "Rank " + CharaInfo._rankColor[ evoParameter.rank ] + CharaInfo._weaponRankName[ evoParameter.rank ] + "[-]";

			_evoType.cachedGameObject.SetActive( true );
			_evoType.text = "Type " + CharaInfo._weaponTypeName[ ( int )evoParameter.type ];

			_evoNone.cachedGameObject.SetActive( false );
			_evoNone.color = new Color( 0.75f , 0.75f , 0.75f , 1.0f );
			_evoBox.color = new Color( 1.0f , 1.0f , 1.0f , 1.0f );
		}
		else
		{
			_evoName.cachedGameObject.SetActive( false );
			_evoRank.cachedGameObject.SetActive( false );
			_evoType.cachedGameObject.SetActive( false );
			_evoNone.cachedGameObject.SetActive( true );
			_evoNone.color = new Color( 0.75f , 0.75f , 0.75f , 1.0f );
			_evoBox.color = new Color( 0.5f , 0.5f , 0.5f , 1.0f );
		}

		// Smelting changes only tints; its labels stay visible in both cases.
		if( smelt )
		{
			_smeltSuccessRateTitle.color = new Color( 1.0f , 1.0f , 1.0f , 1.0f );
			_smeltSuccessRate.color = new Color( 1.0f , 1.0f , 1.0f , 1.0f );
			_smeltBox.color = new Color( 1.0f , 1.0f , 1.0f , 1.0f );
		}
		else
		{
			_smeltSuccessRateTitle.color = new Color( 0.75f , 0.75f , 0.75f , 1.0f );
			_smeltSuccessRate.color = new Color( 0.75f , 0.75f , 0.75f , 1.0f );
			_smeltBox.color = new Color( 0.5f , 0.5f , 0.5f , 1.0f );
		}
	}

	public void SetMultiEvoError( bool error )
	{
		// Changes only the evolution "none" label's text and the greyed box; visibility stays as
		// SetWeaponUpNotice left it.
		if( error )
		{
			_evoNone.text = "武器进化卡片\n无法选择多张卡片";
			_evoNone.color = new Color( 0.75f , 0.75f , 0.75f , 1.0f );	// 赤くしたいけど文字量的に見づらかったのでぐれーにしておこう・・・'.'
			_evoBox.color = new Color( 0.5f , 0.5f , 0.5f , 1.0f );
		}
		else
		{
			_evoNone.text = "没有选择\n武器进化卡片";
			_evoNone.color = new Color( 0.75f , 0.75f , 0.75f , 1.0f );
			_evoBox.color = new Color( 0.5f , 0.5f , 0.5f , 1.0f );
		}

	}

	// 現在セットされているキャラ情報を取得
	public int GetCharaID()
	{
		// -1 signals that no card is set.
		if( _cardInfo == null ) return -1;
		return _cardInfo.ID;
	}

	// 現在セットされているカード情報を取得
	public CardInfo GetCardInfo()
	{
		return _cardInfo;
	}

	// 経験値の対象となるキタ―か
	public bool IsExpUpChara()
	{
		// Delegates to the created item, so SetCardInfo must have created it first.
		return _baseItem.IsExpUpChara();
	}

	// 経験値アップ情報を取得
	public CharaExpUpInfo GetExpUpInfo()
	{
		return _baseItem.GetExpUpInfo();
	}

	public void SetExpUpIcon( bool set )
	{
		_baseItem.SetExpUpTag( set );
	}

	public bool IsShowingFirstDesc()
	{
		// True while either first-time explanation is pending or shown.
		return ( _showLimitBreakMsg || _showWeaponReinOverMsg );
	}

	//---------------------------------------------------------------
	// Method
	//---------------------------------------------------------------

	// CardListItem を生成する
	private void CreateBaseItem()
	{
		// Created once and reused for every later card; as a child of _nullBaseCard, its
		// visibility follows that holder.
		if( _baseItem == null )
		{
			GameObject obj = NGUITools.AddChild( _nullBaseCard , Resources.Load("2D/Prefab/Party/CardListItem") as GameObject );
			obj.name = "CompBaseItem";

			_baseItem = obj.GetComponent<CardListItem>();
		}
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
		StopAllCoroutines();
		_cardInfo = null;
	}

	private void SetFirstLimitBreakInfo()
	{
		// The close callback clears this explanation's flag and chains to the weapon explanation
		// if that one was waiting. Both explanations anchor to the limit-break icon's parent.
		FirstDesc.ShowFirstDesc( () =>
		{
			_showLimitBreakMsg = false;
			if( _showWeaponReinOverMsg )
			{
				SetFirstWeaponReinOver();
			}
		} , eFirstDescID.LIMIT_BREAK , _limitBreakIcon.transform.parent.gameObject , true );
	}

	private void SetFirstWeaponReinOver()
	{
		// Mirrors SetFirstLimitBreakInfo: clears this explanation's flag, then shows the
		// limit-break explanation if it is still pending.
		FirstDesc.ShowFirstDesc( () =>
		{
			_showWeaponReinOverMsg = false;
			if( _showLimitBreakMsg )
			{
				SetFirstLimitBreakInfo();
			}
		} , eFirstDescID.WEAPON_REIN_OVER_100 , _limitBreakIcon.transform.parent.gameObject , true );
	}
}
