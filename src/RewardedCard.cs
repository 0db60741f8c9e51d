using UnityEngine;

/// <summary>
/// One card on the reward screen (SeqReward): its picture (Bundle/Card_OrgSize, asked for when the
/// card is made), name, rarity and the NEW mark. It waits hidden until brought in, slides in to the
/// centre and, dismissed, out to the left. The first weapon card of a kind the player meets opens
/// that kind's help (FirstDesc) before it may be dismissed.
/// </summary>
public class RewardedCard : MonoBehaviour
{
	public GameObject	_nullCard;
	public UITexture	_cardTex;
	public UILabel		_txtName;
	public UILabel		_txtRarity;
	public GameObject	_newIcon;

	private static readonly Vector3	_posStart = new Vector3(800.0f, 0.0f, 0.0f);
	private static readonly Vector3	_posEnd = new Vector3(-800.0f, 0.0f, 0.0f);

	private CardInfo		_info;
	private string			_texName;
	private Texture			_texture;
	private bool			_isPlayingEvent;
	private bool			_isIn;
	private bool			_isOut;
	private bool			_isDescShown;
	private TweenPosition	_tween;

	/// <summary>
	/// isNewMember shows the NEW mark; isPlayingEvent tells that the new member's scene plays once
	/// the card is dismissed (PlayIntroDrama).
	/// </summary>
	public void InitCard(CardInfo info, GameObject rarityEffect, bool isNewMember, bool isPlayingEvent)
	{
		_info = info;
		_isPlayingEvent = isPlayingEvent;
		// 合成用の練成武器はレアリティ別の絵(SeqReward.PreloadCards と同じ名前)
		string fmt = info.type == CardType.WeaponSmelt ? "cha_2d_card_smelt_{0:D5}" : "cha_2d_card_{0:D5}";
		_texName = string.Format(fmt, info.type == CardType.WeaponSmelt ? info.rarity : info.ID);
		AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_OrgSize", _texName);

		_txtName.text = PartyManager.GetCardName(info);
		_txtRarity.text = new string('★', GetRarity());
		_newIcon.SetActive(isNewMember);
		SetCardReady();
	}

	/// <summary>Hidden at the start of its slide until BringCardIn.</summary>
	public void SetCardReady()
	{
		transform.localPosition = _posStart;
		EnableCard(false);
	}

	public bool IsTextureReady()
	{
		if (_texture == null) {
			_texture = AssetBundleManager.Get().GetObject(typeof(Texture2D), _texName) as Texture;
		}
		return _texture != null;
	}

	public void SetCardTexture()
	{
		_cardTex.mainTexture = _texture;
	}

	public Texture GetCardTexture()
	{
		return _texture;
	}

	public void BringCardIn()
	{
		EnableCard(true);
		_isIn = false;
		_isOut = false;
		_tween = TweenPosition.Begin(gameObject, 0.3f, Vector3.zero);
		_tween.onFinished = (t) => { _isIn = true; };
	}

	public bool IsCardIn()
	{
		return _isIn;
	}

	/// <summary>A tap while the card slides in puts it in place at once.</summary>
	public void SkipEffect()
	{
		if (_tween != null && _tween.enabled) {
			_tween.Sample(1.0f, true);
			_tween.enabled = false;
		}
		_isIn = true;
	}

	/// <summary>Slides the card out over move seconds.</summary>
	public void DismissCard(float move)
	{
		_tween = TweenPosition.Begin(gameObject, move, _posEnd);
		_tween.onFinished = (t) => { _isOut = true; };
	}

	public bool IsCardOut()
	{
		return _isOut;
	}

	public void EnableCard(bool enable)
	{
		_nullCard.SetActive(enable);
	}

	public void DestroyCard()
	{
		_cardTex.mainTexture = null;
		_texture = null;
	}

	public bool PlayIntroDrama()
	{
		return _isPlayingEvent;
	}

	public CardInfo GetCardInfo()
	{
		return _info;
	}

	public CardType GetCardType()
	{
		return _info.type;
	}

	public int GetRarity()
	{
		return PartyManager.GetCardRarity(_info);
	}

	public bool isCharacterCard()
	{
		return _info.type == CardType.Character;
	}

	public void SetFirstWeaponEvolveInfo()
	{
		ShowFirstDesc(eFirstDescID.WEAPON_EVOLVE);
	}

	public void SetFirstWeaponReinforceInfo()
	{
		ShowFirstDesc(eFirstDescID.WEAPON_REINFORCE);
	}

	public void SetFirstWeaponSmeltInfo()
	{
		ShowFirstDesc(eFirstDescID.WEAPON_SMELT);
	}

	// The help marks its flag read on the server; until the answer comes it is not opened twice.
	private void ShowFirstDesc(eFirstDescID id)
	{
		if (_isDescShown) {
			return;
		}
		_isDescShown = true;
		FirstDesc.ShowFirstDesc(() => { }, id, gameObject);
	}
}
