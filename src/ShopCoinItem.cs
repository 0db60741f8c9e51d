/*
 * Shows one coin shop entry. Initialize names the object by index and fills the name, price and
 * bonus labels from StoneShopInfo. It also wires the button message to target and funcName and
 * resets to a no-sale layout with base height 107. SetSaleInfo shows the sale widgets, makes the
 * base 40 taller and writes the sale text, adding a countdown when an end time is given. Update
 * then refreshes that countdown each frame until server time passes the end, when the button is
 * disabled and an expired message is shown.
 */
using UnityEngine;

public class ShopCoinItem : MonoBehaviour {
	
	public UILabel		_itemName;
	public UILabel		_extraItem;
	public UILabel		_itemPrice;
	public UILabel		_saleInfo;
	public GameObject	_saleIcon;
	public Transform	_transBase;
	public Transform	_transSaleBase;
	public UISlicedSprite _backGround;

	private UIButton	_btnItem;
	private string		_saleMsg;
	private int			_saleEndTime;

	//--------------------------------------
	// For heavy object
	//--------------------------------------
	private GameObject	_myGameObject;
	private Transform	_myTransform;

	public GameObject cachedGameObject { get { return _myGameObject; } }
	public Transform cachedTransform { get { return _myTransform; } }

	/// <summary>
	/// Base height without a sale row; SetSaleInfo adds 40 on top of it.
	/// </summary>
	private readonly float _defBaseHeight = 107;
	private readonly float _maxCommentWidth = 480;

	//--------------------------------------------------------------------------
	// <summary>
	// Awake this instance.
	// </summary>
	//--------------------------------------------------------------------------
	private void Awake()
	{
		_myTransform = transform;
		_myGameObject = gameObject;
		_btnItem = cachedGameObject.GetComponent<UIButton>();
	}

	public void Initialize(int idx, StoneShopInfo item, GameObject target, string funcName)
	{
		cachedGameObject.name = "ShopItem_" + idx;
		_itemName.text = item.name;
		_itemPrice.text = item.price;
		_extraItem.text = item.bonus;

		// Event Setting
		UIButtonMessage _btnMessage = cachedGameObject.GetComponent<UIButtonMessage>();
		_btnMessage.target = target;
		_btnMessage.functionName = funcName;

		Vector3 _scale = _transBase.localScale;
		_scale.y = _defBaseHeight;
		_transBase.localScale = _scale;

		_saleIcon.SetActive(false);
		_saleInfo.cachedGameObject.SetActive(false);
		_transSaleBase.gameObject.SetActive(false);

		_saleMsg = string.Empty;
		_saleEndTime = 0;
	}

	public void SetSaleInfo(string info, int time)
	{
		_saleIcon.SetActive(true);
		_saleInfo.cachedGameObject.SetActive(true);
		_transSaleBase.gameObject.SetActive(true);

		_saleEndTime = time;
		// Enables the button again, so an expired item becomes clickable until the next Update
		// sees that its time has passed.
		_btnItem.isEnabled = true;

		float _fAddScale = 40;
		_saleMsg = info;

		string _sSaleInfo = info;
		if (time > 0)
		{
			string _sTime = DataManager.getDiffTime(time, true);
			_sSaleInfo = _sSaleInfo + " [FFFF00]" + _sTime + "[-]";
		}

		Vector3 _infoScale = _transBase.localScale;
		// Adds to the current height, so a second SetSaleInfo call without Initialize gives 107 +
		// 40 + 40 = 187.
		_infoScale.y += _fAddScale;
		_transBase.localScale = _infoScale;
		
		_saleInfo.text = _sSaleInfo;

		// Get the printed size of the text within a label
		Vector2 _vSaleSize = _saleInfo.font.CalculatePrintedSize(_sSaleInfo, true, UIFont.SymbolStyle.None);
		Vector3 _vLocalScale = _saleInfo.cachedTransform.localScale;
		// Shrinks the label horizontally to fit. For example, with scale 20 and printed width 30
		// the width is 600, which is over 480, so the x scale becomes 20 * 480 / 600 = 16.
		float _fSaleInfoWidth = _vLocalScale.x * _vSaleSize.x;
		if (_fSaleInfoWidth > _maxCommentWidth)
		{
			_vLocalScale.x *= _maxCommentWidth/ _fSaleInfoWidth;
		}
		_saleInfo.cachedTransform.localScale = _vLocalScale;
	}

	void Update()
	{
		// Runs only while the sale is shown, has an end time and the button is enabled. Once
		// expired, the button is disabled and the label is no longer rewritten; a time of zero or
		// less leaves the text static.
		if (_saleInfo.cachedGameObject.activeSelf && _saleEndTime > 0 && _btnItem.isEnabled)
		{
			string _sTime = string.Empty;
			if (_saleEndTime < DataManager.getServerTime())
			{
				_btnItem.isEnabled = false;
				_sTime = Localization.instance.Get("ID_MSG_EXCEED_TIME");
			}
			else
			{
				_sTime = "[FFFF00]" + DataManager.getDiffTime(_saleEndTime, true) + "[-]";
			}

			string _sMsg = _saleMsg + "  " + _sTime;
			_saleInfo.text = _sMsg;
		}
	}
}
