/*
 * Displays one material card on the compose screen, showing its level labels and icon, and
 * forwards select and remove presses to the SeqCompose that owns it. Initialize stores the texture
 * manager and sequence, then SetResourceInfo fills the labels and requests the icon. A dummy
 * texture shows until SetCharaIcon starts the SetCharaIconTex coroutine, which polls the texture
 * manager every frame until the real icon is available.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MultiLang;

public class ItemComposeResource : MonoBehaviour
{
	public UITexture _charaTex;

	public UILabel _txtLv;
	public UILabel _txtLvS;
	public UILabel _txtLvNum;
	public UILabel _txtLvNumS;

	private CardResourceManager		_texManager = null;
	private SeqCompose				_seqCompose;                // シーケンスの実体
	private PartyManager.MemberData _memberData;

	/// <summary>
	/// Name of the icon last requested. It is compared with new names to avoid reloading, and with
	/// the shown texture's name to skip the polling coroutine.
	/// </summary>
	private string					_iconName;

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		_iconName	 = string.Empty;
		_seqCompose	 = null;
		_memberData	 = null;
	}

	private void OnDisable()
	{
		// Stopping by string works because SetCharaIcon starts the coroutine under the same name.
		StopCoroutine( "SetCharaIconTex" );
	}

//---------------------------------------------------------------
// Method
//---------------------------------------------------------------
	
	public void Initialize( CardResourceManager texManager , SeqCompose target , PartyManager.MemberData memData )
	{
		_texManager	 = texManager;
		_seqCompose	 = target;

		SetResourceInfo( memData );
	}

	public void SetCharaIcon()
	{
		// If the displayed texture already is the requested icon, it is just re-enabled; otherwise
		// the coroutine polls for it.
		if( _charaTex.mainTexture != null && _iconName == _charaTex.mainTexture.name )
		{
			_charaTex.enabled = true;
		}
		else
		{
			StartCoroutine( "SetCharaIconTex" );
		}
	}

	// アイテム情報をセットする
	public void SetResourceInfo( PartyManager.MemberData memData )
	{
		_memberData = memData;
		// A null memData hides the item and clears the icon name, so the next card always requests
		// its icon.
		if( memData == null )
		{
			this.gameObject.SetActive( false );
			_iconName		 = string.Empty;
			_charaTex.mainTexture = null;
		}
		else
		{
			CardInfo card				 = memData._cardInfo;
			this.gameObject.SetActive( true );

			// Lvテキスト用の処理
			if( card.type == CardType.CHARA )
			{
				_txtLv.text					 = "Lv.";
				_txtLvS.text				 = "Lv.";

				_txtLvNum.text				 = string.Empty + card.lv;
				_txtLvNumS.text				 = string.Empty + card.lv;

				// Right-aligns "Lv." against the number by moving it left of the number's position
				// by the number's printed width. Example: y scale 20 and printed width 1.5 put it
				// 30 units left.
				Vector3 labelScale			 = _txtLvNum.cachedTransform.localScale;
				Vector2 size				 = _txtLvNum.font.CalculatePrintedSize( _txtLvNum.text , true , UIFont.SymbolStyle.None );
				float	nWid				 = labelScale.y * size.x;

				Vector3 lvPos				 = _txtLv.cachedTransform.localPosition;
				Vector3 lvNumPos			 = _txtLvNum.cachedTransform.localPosition;
				lvPos.x						 = lvNumPos.x - nWid;
				_txtLv.cachedTransform.localPosition = lvPos;

				// The shadow labels reuse nWid measured on _txtLvNum, because they show the same
				// text.
				Vector3 lvPosS				 = _txtLvS.cachedTransform.localPosition;
				Vector3 lvNumPosS			 = _txtLvNumS.cachedTransform.localPosition;
				lvPosS.x					 = lvNumPosS.x - nWid;
				_txtLvS.cachedTransform.localPosition = lvPosS;
			}
			else
			{
				_txtLv.text					 = string.Empty;
				_txtLvS.text				 = string.Empty;
				_txtLvNum.text				 = string.Empty;
				_txtLvNumS.text				 = string.Empty;
			}

			// 素材に使われるカードのアイコン名
			string iconName = ( card.type == CardType.WeaponSmelt ) ? "cha_2d_icon_smelt_{0:D5}" : "cha_2d_icon_{0:D5}";
			// Smelt cards choose their icon by rarity and all others by card ID, padded to five
			// digits. Example: ID 42 gives cha_2d_icon_00042.
			int index		= ( card.type == CardType.WeaponSmelt ) ? card.rarity : card.ID;
			string name		= string.Format( iconName , index );
			// A new name triggers a load request and shows the dummy texture until SetCharaIconTex
			// swaps in the real one.
			if( name != _iconName )
			{
				_texManager.LoadIconTexture( name );
				_iconName			 = name;

				_charaTex.enabled	 = false;
				_charaTex.mainTexture = _texManager.GetDummyIconTex();
				_charaTex.enabled	 = true;
			}
		}
	}

	public CardInfo GetCardInfo()
	{
		return _memberData._cardInfo;
	}

	public string GetCharaIconName()
	{
		return _iconName;
	}

	public int GetRarity()
	{
		return _memberData.GetRarity();
	}

	public bool IsPartyMember()
	{
		// Only the Base and Sub types count as party members.
		if( _memberData._type == PartyManager.CharacterType.Base
		 || _memberData._type == PartyManager.CharacterType.Sub )
		{
			return true;
		}
		return false;
	}

	public CardType GetCardType()
	{
		return _memberData._cardInfo.type;
	}

	public int GetCardID()
	{
		return _memberData._cardInfo.ID;
	}

	public void DisableItem()
	{
		this.gameObject.SetActive( false );
	}

//---------------------------------------------------------------
// Private
//---------------------------------------------------------------

	// カード選択ボタン
	private void Select()
	{
		// Ignored when no card is set; otherwise passes the card's idx to the sequence.
		if( _memberData == null ) return;

		_seqCompose.SelectResourceCard( _memberData._cardInfo.idx );
	}

	// カード消去ボタン
	private void Remove()
	{
		SoundManager.GetSePlayer().PlaySE( "SE_CANCEL" );

		// Assumes a card is set.
		long cardIdx = _memberData._cardInfo.idx;
		_seqCompose.RemoveResourceCard( cardIdx );
		
	}

	//キャラアイコンの差し替え
	private IEnumerator SetCharaIconTex()
	{
		Texture2D tex = null;
		// Checks once per frame until GetTexture returns a texture for _iconName; an icon that
		// never loads keeps the loop running until the object is disabled.
		while( tex == null )
		{
			tex = _texManager.GetTexture( _iconName );
			yield return null;
		}
		
		_charaTex.enabled	 = false;
		_charaTex.mainTexture = tex;
		_charaTex.enabled	 = true;
		yield return null;
	}
}
