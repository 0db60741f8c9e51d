/*
 * Drives one row of a helper-selection list. An InitHelperItem overload fills the labels, plates
 * and stats from either a FriendInfo or a FixedHelperData, and requests icon textures. Update then
 * polls for those textures each frame and applies them once they load. Lookups go through the
 * MapTextureManager when one is passed, otherwise through AssetBundleManager with a blank
 * placeholder shown meanwhile. For friends with a supporter, CalcStatusParam raises the stored
 * ATK/HP before SetHelperStatus prints them, and clicks are forwarded to the parent object by
 * SendMessage.
 */
using UnityEngine;

public class HelperInfoItem : MonoBehaviour {
	[SerializeField]
	public GameObject _nullItem = null;
	[SerializeField]
	public UITexture _charaIcon = null;
	[SerializeField]
	public UITexture _supporterIcon = null;
	[SerializeField]
	public UILabel _helperName = null;
	[SerializeField]
	public UILabel _helperMessage = null;
	[SerializeField]
	public GameObject _nullMessage = null;
	[SerializeField]
	public UILabel _helperRank = null;
	[SerializeField]
	public UILabel _timeTitle = null;
	[SerializeField]
	public UILabel _lastPlayTime = null;
	[SerializeField]
	public UILabel _statusLabel = null;
	[SerializeField]
	public UILabel _statusValue = null;
	[SerializeField]
	public UILabel _spGuestAtk = null;
	[SerializeField]
	public UILabel _spGuestHp = null;
	[SerializeField]
	public GameObject _nullFriendInfo = null;
	[SerializeField]
	public GameObject _friendPlate = null;
	[SerializeField]
	public GameObject _spGuestPlate = null;
	[SerializeField]
	public GameObject _bonusPlate = null;
	[SerializeField]
	public UILabel _bonusNum = null;
	[SerializeField]
	public UILabel _bonusNum2 = null;
	[SerializeField]
	public UISprite _jobPanel = null;
	[SerializeField]
	public UISprite _jobIcon = null;
	[SerializeField]
	public UISprite _base1 = null;
	[SerializeField]
	public UISprite _base2 = null;
	[SerializeField]
	public GameObject _selectButton = null;
	[SerializeField]
	public BoxCollider _iconCollision = null;

	/// <summary>
	/// Cached in Awake; cachedTransform and cachedGameObject return null until Awake has run.
	/// </summary>
	Transform _myTrans = null;

	/// <summary>
	/// World-space Y half-band set by SetListLimitPos; while it is zero or less, Update skips the
	/// show/hide check.
	/// </summary>
	float _limitBorder = 0.0f;
	/// <summary>
	/// Widest printed status value allowed, measured as y scale times printed width; wider values
	/// are squeezed horizontally in SetHelperStatus.
	/// </summary>
	private readonly float _maxValWidth = 60.0f;

	private MapTextureManager _texManager = null;
	/// <summary>
	/// Character icon name still waiting for its texture; Update keeps polling while this is
	/// non-null and sets it to null once applied.
	/// </summary>
	private string _spriteName = string.Empty;
	/// <summary>
	/// Supporter icon name still waiting for its texture; an empty string means nothing is pending.
	/// </summary>
	private string _supporterTexName = string.Empty;
	/// <summary>
	/// The Init overloads set exactly one of _helper and _fixedHelper and clear the other; the
	/// click handlers branch on which one is set.
	/// </summary>
	private FriendInfo _helper = null;
	private FixedHelperData _fixedHelper = null;
	private int _atkVal = 0;
	private int _hpVal = 0;
	private GameObject _parentObj = null;

	private GameObject _myGameObject = null;
	
	/// <summary>
	/// Indexed by charaParameter.jobtype in SetHelperData, in step with _jobIconTable, so both
	/// tables must keep the same length and order.
	/// </summary>
	private static readonly string[] _jobPanelTable = new string[]{
		"main_gui_HelperJobPlate_Red",
		"main_gui_HelperJobPlate_Yellow",
		"main_gui_HelperJobPlate_Purple",
		"main_gui_HelperJobPlate_Green",
		"main_gui_HelperJobPlate_Blue",
		null,
	};
	
	private static readonly string[] _jobIconTable = new string[]{
		"main_gui_JobIcon00",
		"main_gui_JobIcon01",
		"main_gui_JobIcon02",
		"main_gui_JobIcon03",
		"main_gui_JobIcon04",
		null,
	};

	public GameObject cachedGameObject {
		get {
			return _myGameObject;
		}
	}

	public Transform cachedTransform {
		get {
			return _myTrans;
		}
	}

	void Awake()
	{
		_myTrans = transform;
		_myGameObject = gameObject;
		_texManager = null;
		_spriteName = string.Empty;
		_supporterTexName = string.Empty;
		_helper = null;
		_fixedHelper = null;
		_parentObj = null;
		_atkVal = 0;
		_hpVal = 0;
		_limitBorder = 0.0f;
	}
	
	void Update()
	{
		// Content under _nullItem is hidden while the row's world Y lies outside [-_limitBorder,
		// _limitBorder] and shown again inside it.
		if (_limitBorder > 0.0f) {
			float posy = cachedTransform.position.y;
			if (posy > _limitBorder || posy < -_limitBorder) {
				if (_nullItem.activeSelf) {
					_nullItem.SetActive(false);
				}
			} else {
				if (!_nullItem.activeSelf) {
					_nullItem.SetActive(true);
				}
			}
		}
		
		// Texture loads are asynchronous, so lookup is retried every frame until it returns a
		// texture.
		if (_spriteName != null) {
			Texture2D tex = null;
			if (_texManager == null) {
				tex = AssetBundleManager.Get().GetObject (typeof(Texture2D), _spriteName, null) as Texture2D;
			} else {
				tex = _texManager.GetIconTexture(_spriteName);
			}
			if (tex != null) {
				_charaIcon.enabled = false;
				_charaIcon.mainTexture = tex;
				_charaIcon.enabled = true;
				// Clearing the name stops further polling for this icon.
				_spriteName = null;
			}
		}
		
		if (_supporterTexName.Length > 0) {
			Texture2D tex = null;
			if (_texManager == null) {
				tex = AssetBundleManager.Get().GetObject (typeof(Texture2D), _supporterTexName, null) as Texture2D;
			} else {
				tex = _texManager.GetIconTexture(_supporterTexName);
			}
			if (tex != null) {
				_supporterIcon.enabled = false;
				_supporterIcon.mainTexture = tex;
				_supporterIcon.enabled = true;
				_supporterTexName = string.Empty;
			}
		}
	}

	public void InitHelperItem(GameObject parent, FriendInfo helper, bool isOffer)
	{
		InitHelperItem (null, parent, helper, isOffer);
	}

	/// <summary>
	/// Only friends contribute a supporter; for non-friends supporterCid stays -1, which hides the
	/// supporter icon and skips the stat bonus.
	/// </summary>
	public void InitHelperItem(MapTextureManager texManager, GameObject parent, FriendInfo helper, bool isOffer)
	{
		_texManager = texManager;

		_parentObj = parent;
		_helper = helper;
		_fixedHelper = null;
		
		int supporterCid = -1;
		int supporterLv = 0;
		if (helper.isFriend) {
			supporterCid = _helper.sup_cid;
			supporterLv = _helper.sup_lv;
		}
		SetHelperData(_helper.card.ID, supporterCid);

		// Order matters: the supporter bonus is computed from the card's base ATK/HP, and
		// weaponAttack is added afterwards so it is not scaled. E.g. ATK 1000 with a 0.1 factor
		// gives 1100, then weaponAttack 2 adds 200 for 1300.
		_atkVal = helper.card.ATK;
		_hpVal = helper.card.HP;
		CalcStatusParam(_helper.card.ID, supporterCid, supporterLv);
		_atkVal += _helper.card.weaponAttack * 100;

		// ステータス表示
		_nullFriendInfo.SetActive(true);
		_helperName.text = _helper.name;
		if (_helper.comment == null) {
			_helperMessage.text = PlayerInfo.INIT_COMMENT;
		} else {
			_helperMessage.text = _helper.comment;
		}
		_helperRank.text = _helper.lv.ToString();
		// The status slot starts on Level; the panel can switch it later through SetHelperStatus.
		SetHelperStatus(PanelHelperSelect.eInfoType.Level);
		_lastPlayTime.text = DataManager.getDiffTime(helper.lasttime, false);

		_spGuestPlate.SetActive(false);
		_friendPlate.SetActive(helper.isFriend);

		HelperType htype = HelperType.NonFriend;
		if (helper.isFriend) {
			htype = HelperType.Friend;
		}

		// The arcana bonus comes from config per helper type and is shown only when positive and
		// the item is not an offer target.
		int bonus = DataManager.config.battleArcanaPoint(htype);
		if (!isOffer && bonus > 0) {
			_bonusPlate.SetActive(true);
			_bonusNum.text = "+" + bonus.ToString();
			_bonusNum2.text = _bonusNum.text;
		} else {
			_bonusPlate.SetActive(false);
		}

		// オファー対象はタップ無効、色味を暗くする
		if (isOffer) {
			_selectButton.SetActive(false);
			_iconCollision.size = Vector3.zero;
			// The shader swap stays on _charaIcon, so the texture that Update applies later is
			// also drawn with it.
			_charaIcon.shader = Shader.Find("Unlit/Transparent Colored");
			_base2.cachedGameObject.SetActive(true);
			_base1.cachedGameObject.SetActive(false);
		}
	}
	
	public void InitHelperItem(GameObject parent, FixedHelperData helper)
	{
		InitHelperItem (null, parent, helper);
	}

	/// <summary>
	/// Fixed helpers have no supporter, so -1 is passed and ATK/HP come straight from the data
	/// without CalcStatusParam. The status label pair is cleared because the special-guest plate
	/// shows ATK and HP instead.
	/// </summary>
	public void InitHelperItem(MapTextureManager texManager, GameObject parent, FixedHelperData helper)
	{
		_texManager = texManager;

		_parentObj = parent;
		_helper = null;
		_fixedHelper = helper;
		SetHelperData(helper.cid, -1);

		// ステータス表示
		_nullFriendInfo.SetActive(false);
		_friendPlate.SetActive(false);
		_spGuestPlate.SetActive(true);

		charaParameter param = DataManager.chara.get(helper.cid);
		// The localized label is the fallback name when no chara parameter exists for the cid.
		string name = Localization.instance.Get("ID_UI_FIXED_HELPER");
		if (param != null) {
			name = param.name;
		}
		_helperName.text = name;
		if (helper.helper_comment != null && 0 < helper.helper_comment.Length) {
			_helperMessage.text = helper.helper_comment;
		} else {
			// Fixed text used when the helper comment is null or empty.
			_helperMessage.text = "固定帮手";
		}

		_atkVal = helper.atk;
		_hpVal = helper.hp;
		_spGuestAtk.text = _atkVal.ToString();
		_spGuestHp.text = _hpVal.ToString();
		_statusLabel.text = string.Empty;
		_statusValue.text = string.Empty;
		
		int bonus = DataManager.config.battleArcanaPoint(HelperType.SpGuest);
		if (bonus > 0) {
			_bonusPlate.SetActive(true);
			_bonusNum.text = "+" + bonus.ToString();
			_bonusNum2.text = _bonusNum.text;
		} else {
			_bonusPlate.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the content at once; Update then keeps toggling it against the new border.
	/// </summary>
	public void SetListLimitPos(float posY)
	{
		_nullItem.SetActive(true);
		_limitBorder = posY;
	}
	
	/// <summary>
	/// supporterCid below zero hides the supporter icon, zero shows the empty icon, and a positive
	/// cid requests its texture. The character icon always gets a placeholder until Update swaps in
	/// the loaded texture.
	/// </summary>
	void SetHelperData(int cid, int supporterCid)
	{
		_supporterTexName = string.Empty;
		if (supporterCid < 0) {
			_supporterIcon.cachedGameObject.SetActive(false);
		} else {
			_supporterIcon.cachedGameObject.SetActive(true);
		}

		// リソースセット
		if (_texManager == null) {
			// Zero-padded to five digits, e.g. cid 123 gives "cha_2d_icon_00123".
			_spriteName = string.Format("cha_2d_icon_{0:D5}", cid);
            AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", _spriteName);
			Texture2D tex = Resources.Load("2D/Texture/Common/cha_2d_icon_Blank") as Texture2D;
			_charaIcon.mainTexture = tex;
			if (0 < supporterCid) {
				_supporterTexName = string.Format("cha_2d_icon_{0:D5}", supporterCid);
    			AssetBundleManager.Get().LoadRequest(typeof(Texture2D), "Bundle/Card_Icon", _supporterTexName);
				// The supporter shows the same blank placeholder until its own texture arrives.
				_supporterIcon.mainTexture = tex;
			} else if (supporterCid == 0) {
				_supporterIcon.mainTexture = Resources.Load("2D/Texture/Card/cha_2d_icon_empty") as Texture2D;
			}
		} else {
			_spriteName = _texManager.GetIconTexName(cid);
			_charaIcon.mainTexture = _texManager.GetDummyIconTex();
			if (0 < supporterCid) {
				_supporterTexName = _texManager.GetIconTexName(supporterCid);
				_supporterIcon.mainTexture = _texManager.GetDummyIconTex();
			} else if (supporterCid == 0) {
				_supporterIcon.mainTexture = _texManager.GetEmptyIconTex();
			}
		}

		// If no chara parameter is found, the job sprites are left as they were.
		charaParameter param = DataManager.chara.get(cid);
		if (param != null) {
			_jobPanel.spriteName = _jobPanelTable[param.jobtype];
			_jobIcon.spriteName = _jobIconTable[param.jobtype];
			_jobIcon.MakePixelPerfect();
		}
	}

	/// <summary>
	/// Applies only when supporterCid is positive. PartyManager supplies the rates from the
	/// supporter's level and whether both characters share a home. Each rate is divided by 100,
	/// passed through ToRoundDown with 2, and multiplied by the current value, and the cast to int
	/// drops the fraction. E.g. a factor of 0.12 on HP 1005 gives 120.6, so 120 is added.
	/// </summary>
	void CalcStatusParam(int baseCid, int supporterCid, int supporterLv)
	{
		if (0 < supporterCid) {
			CardInfo supporter = new CardInfo(supporterCid, CardType.Chara);
			supporter.lv = supporterLv;

			float supAtkUpRate = 1.0f;
			float supHpUpRate = 1.0f;
			// Stays false when either chara parameter is missing.
			bool isSameHome = false;

			charaParameter baseParam = DataManager.chara.get(baseCid);
			charaParameter supPram = DataManager.chara.get(supporterCid);
			if ( (supPram != null && baseParam != null) &&
				 (supPram.home == baseParam.home)) {
				isSameHome = true;
			}

			PartyManager.GetSupParaUpRate(supporter, isSameHome,
											out supAtkUpRate, out supHpUpRate);
			float atkUp = PartyManager.ToRoundDown(supAtkUpRate / 100.0f, 2) * _atkVal;
			float hpUp = PartyManager.ToRoundDown(supHpUpRate / 100.0f, 2) * _hpVal;
			_atkVal += (int)atkUp;
			_hpVal += (int)hpUp;
		}
	}

	/// <summary>
	/// For friends with a supporter, HP and Atk are wrapped in NGUI's green colour tag and closed
	/// with "[-]". The value is then measured and squeezed to fit the width limit.
	/// </summary>
	public void SetHelperStatus(PanelHelperSelect.eInfoType type)
	{
		switch (type) {
		case PanelHelperSelect.eInfoType.Level:
			_statusLabel.text = "Lv.";
			_statusValue.text = _helper.card.lv.ToString();
			break;
		case PanelHelperSelect.eInfoType.Hp:
			_statusLabel.text = "HP";
			if (_helper != null && _helper.isFriend && _helper.sup_cid > 0) {
				_statusValue.text = NGUIFontColorTag.green + _hpVal.ToString() + "[-]";
			} else {
				_statusValue.text = _hpVal.ToString();
			}
			break;
		case PanelHelperSelect.eInfoType.Attack:
			_statusLabel.text = "Atk";
			if (_helper != null && _helper.isFriend && _helper.sup_cid > 0) {
				_statusValue.text = NGUIFontColorTag.green + _atkVal.ToString() + "[-]";
			} else {
				_statusValue.text = _atkVal.ToString();
			}
			break;
		}

		// 最大値幅チェック
		Vector3 preScale = _statusValue.cachedTransform.localScale;
		Vector2 size = _statusValue.font.CalculatePrintedSize(_statusValue.text, true, UIFont.SymbolStyle.None);
		float dist = preScale.y * size.x;
		if (dist > _maxValWidth) {
			preScale.x = preScale.y * (_maxValWidth / dist);
		} else {
			// Resetting x to y undoes an earlier squeeze when a shorter value replaces a long one.
			preScale.x = preScale.y;
		}
		_statusValue.cachedTransform.localScale = preScale;
	}

	/// <summary>
	/// Returns null for a fixed helper.
	/// </summary>
	public FriendInfo GetHelperInfo()
	{
		return _helper;
	}

	public int GetHelperAtkVal()
	{
		return _atkVal;
	}

	public int GetHelperHpVal()
	{
		return _hpVal;
	}

	/// <summary>
	/// The object is deactivated first, then destroyed immediately rather than at the end of the
	/// frame.
	/// </summary>
	public void DestroyItem()
	{
		cachedGameObject.SetActive(false);
		DestroyImmediate(cachedGameObject);
	}

	/// <summary>
	/// Fixed helpers send OnClickSpGuest with no argument; friends send OnClickHelper with their
	/// FriendInfo.
	/// </summary>
	void OnClickPanel()
	{
		if (_helper == null) {
			_parentObj.SendMessage("OnClickSpGuest");
		} else {
			_parentObj.SendMessage("OnClickHelper", _helper);
		}
	}

	/// <summary>
	/// For a fixed helper, a CardInfo is built on the spot. Each skill slot i takes
	/// param.skillid[i] when skillflag[i] is set and -1 otherwise, e.g. flags [true, false] give
	/// [param.skillid[0], -1].
	/// </summary>
	void OnClickIcon() {

		if (_helper != null) {
			_parentObj.SendMessage("OnClickIcon", _helper);
		} else if (_fixedHelper != null) {
			// 固定ヘルパー
			charaParameter param = DataManager.chara.get(_fixedHelper.cid);
			CardInfo spGuest = new CardInfo(_fixedHelper.cid, CardType.Chara);
			spGuest.lv = _fixedHelper.lv;
			spGuest.HP = _fixedHelper.hp;
			spGuest.ATK = _fixedHelper.atk;
			if (_fixedHelper.skillflag != null) {
				spGuest.skillid = new int[_fixedHelper.skillflag.Length];
				for (int i = 0; i < _fixedHelper.skillflag.Length; i++) {
					if (_fixedHelper.skillflag[i]) {
						spGuest.skillid[i] = param.skillid[i];
					} else {
						spGuest.skillid[i] = -1;
					}
				}
			}

			_parentObj.SendMessage("OnClickIcon", spGuest);
		}
	}
}
