/*
 * Shows one present as a list row: its icon, title, description and a check mark. Initialize must
 * run before SetPresentItem, which uses the texture manager and placeholder icon it stores.
 * Character and weapon kinds get a texture that starts as the placeholder and is swapped in by
 * Update once the CardResourceManager returns it; other kinds use an atlas sprite. Update also
 * hides _nullItem while the row's world y lies outside ±_limitBorder. Receive clicks and check-box
 * toggles are passed to the parent object by SendMessage.
 */
using UnityEngine;



public class PresentInfoItem : MonoBehaviour
{
	public GameObject	_nullItem;		// スクロール制限用オブジェクト
	public UITexture	_charaIcon;		// キャラアイコン
	public GameObject	_nullItemIcon;	// アイテムアイコンオブジェクト
	public UISprite		_itemIcon;		// アイテムアイコン
	public UILabel		_presentTitle;	// プレゼント名称
	public UILabel		_presentInfo;	// プレゼント説明
	public GameObject	_checkMark;

	private PresentInfo		_info;
	private Transform		_myTrans;
	private GameObject		_myGameObject;
	/// <summary>
	/// Zero turns off the position check in Update; SetListLimitPos sets a positive bound.
	/// </summary>
	private float			_limitBorder;

	private GameObject		_parentObj;
	private CardResourceManager	_texManager;
	private Texture2D		_dummyIcon;
	/// <summary>
	/// Name of the texture still awaited from the manager; null means nothing is pending.
	/// </summary>
	private string			_charaTexName;
	private float			_moveOffsetY;
	/// <summary>
	/// Only SetCheckBoxState reads this flag; SetChecked changes the mark regardless.
	/// </summary>
	private bool			_isCheckBoxEnabled;

	public GameObject cachedGameObject { get { return _myGameObject; } }
	public Transform cachedTransform { get { return _myTrans; } }


	void Awake()
	{
		_myTrans		= transform;
		_myGameObject	= gameObject;
		_limitBorder	= 0;
	}


	void Update()
	{
		if ( _limitBorder > 0 )
		{
			float y			= _myTrans.position.y;

			// With _limitBorder 1.5, a row at y 2 or -2 hides _nullItem and a row at y 0.4 shows
			// it again; the activeSelf checks avoid calling SetActive every frame.
			if ( ( y > _limitBorder ) || ( y < -_limitBorder ) )
			{
				if( _nullItem.activeSelf )
				{
					_nullItem.SetActive( false );
				}
			}
			else
			{
				if( !_nullItem.activeSelf )
				{
					_nullItem.SetActive( true );
				}
			}
		}

		// キャラアイコン差し替え処理
		if( _charaTexName != null )
		{
			// Polls every frame until the texture exists, then clears the name so the swap runs
			// once.
			Texture2D tex = _texManager.GetTexture( _charaTexName );
			if( tex != null )
			{
				_charaIcon.enabled	= false;
				_charaIcon.mainTexture	= tex;
				_charaIcon.enabled	= true;
				_charaTexName		= null;
			}
		}
	}


	/// <summary>
	/// オブジェクト初期化
	/// </summary>
	public void Initialize( GameObject parent, CardResourceManager texManager, Texture2D dummyIcon )
	{
		_parentObj	= parent;
		_texManager	= texManager;
		_dummyIcon	= dummyIcon;

		_nullItem.SetActive( true );
		_checkMark.SetActive( false );
		_isCheckBoxEnabled	= true;
	}


	/// <summary>
	/// スクロール制限設定
	/// </summary>
	public void SetListLimitPos( float posY )
	{
		_nullItem.SetActive( true );
		_limitBorder = posY;
	}


	/// <summary>
	/// プレゼント情報の設定
	/// </summary>
	public void SetPresentItem( PresentInfo presentInfo )
	{
		_info					= presentInfo;

		TreasureKind kind		= _info.data.type;

		string txt;				// 名称
		string texname;			// テクスチャ
		
		ItemTreasureBox.GetIconName( _info.data, out texname, out txt );

		// These kinds draw a texture icon; every other kind uses the sprite icon.
		if ( kind == TreasureKind.chara ||
			 kind == TreasureKind.chara_rf ||
			 kind == TreasureKind.weapon_ev ||
			 kind == TreasureKind.weapon_rf ||
			 kind == TreasureKind.chara_lb ||
			 kind == TreasureKind.weapon_sk )
		{
			_nullItemIcon.SetActive( false );
			_charaIcon.cachedGameObject.SetActive( true );
			// The placeholder stays visible until Update finds the real texture.
			_charaIcon.mainTexture		= _dummyIcon;

			// The format pads to five digits, e.g. id 123 gives "cha_2d_icon_00123".
			string name1				= ( kind == TreasureKind.weapon_sk) ? "cha_2d_icon_smelt_{0:D5}" : "cha_2d_icon_{0:D5}";
			if ( kind == TreasureKind.weapon_sk)
			{
				// Smelt entries take their icon from the smelt rarity and their name from the
				// smelt data; if no smelt is found, the name from GetIconName is used.
				weaponSmelt smelt		= DataManager.weapon.getSmelt( _info.data.id );
				if ( smelt != null )
				{
					int rarity			= smelt.rarity;
					_charaTexName		= string.Format( name1, rarity );
					txt					= smelt.name;
				}
				else
				{
					_charaTexName		= texname;
				}
			}
			else
			{
				_charaTexName			= string.Format( name1, _info.data.id );
			}
			

			if ( !_texManager.IsExist( _charaTexName ) )
			{
				_texManager.LoadIconTexture( _charaTexName );
			}
		}
		else
		{
			_charaIcon.cachedGameObject.SetActive( false );
			_nullItemIcon.SetActive( true );
			// Clearing the pending name keeps Update from overwriting the sprite row with a late
			// texture.
			_charaTexName	= null;

			_itemIcon.spriteName = texname;
			_itemIcon.MakePixelPerfect();
		}

		if ( _info.title != null && _info.title.Length > 0  )
		{
			_presentTitle.text = _info.title;
		}
		else
		{
			// Without a title, name and count are joined with grouping, e.g. "Gold x 12,000".
			_presentTitle.text = txt + " x " + _info.data.val.ToString( "#,0" );
		}
		// The resolved name is written back into the stored PresentInfo, which GetPresentInfo
		// hands out.
		_info.name = txt;

		// Turns literal backslash-n pairs from the data into real line breaks.
		string str = _info.text.Replace( "\\n", "\n" );
		_presentInfo.text = str;
	}


	/// <summary>
	/// 現在格納しているプレゼント情報の取得
	/// </summary>
	public PresentInfo GetPresentInfo()
	{
		return _info;
	}


	/// <summary>
	/// プレゼント項目オブジェクトの削除
	/// </summary>
	public void DestroyItem()
	{
		this.cachedGameObject.SetActive( false );
		DestroyImmediate( this.cachedGameObject );
	}


	/// <summary>
	/// チェックボックス状態取得
	/// </summary>
	public bool IsChecked()
	{
		return _checkMark.activeSelf;
	}


	/// <summary>
	/// チェックボックス状態設定
	/// </summary>
	public void SetChecked( bool isChecked )
	{
		_checkMark.SetActive( isChecked );
	}


	/// <summary>
	/// チェックボックス有効無効設定
	/// </summary>
	public void EnableCheckBox( bool enable )
	{
		_isCheckBoxEnabled = enable;
	}



	/// <summary>
	/// 受取ボタン押下
	/// </summary>
	public void OnClickReceive()
	{
		_parentObj.SendMessage( "OnClickReceive", this );
	}


	/// <summary>
	/// チェックボックス押下
	/// </summary>
	private void SetCheckBoxState()
	{
		if( !_isCheckBoxEnabled )
		{
			return;
		}

		// Flips the mark and reports the new state; when the box is disabled, nothing changes and
		// no message is sent.
		bool isChecked	= !_checkMark.activeSelf;
		_checkMark.SetActive( isChecked );

		_parentObj.SendMessage( "OnClickCheckBox", isChecked );
	}

}
