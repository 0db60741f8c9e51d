using UnityEngine;

/// <summary>
/// One row of the item list; it keeps the desc so clicks and timer refreshes can reach it later.
/// </summary>
public class ShopListItem : MonoBehaviour
{
	public UISprite	_itemSprite;
	public UILabel	_itemTitle;
	public UILabel	_itemText;
	public UILabel	_itemPeriod;
	public UILabel	_itemRemain;
	public UILabel	_itemPrice;

	private GameObject _parentObject;
	private ShopItemDesc _itemDesc;

	public void Initialize(int idx, ShopItemDesc desc, GameObject parent)
	{
		gameObject.name = string.Format("ShopListItem_{0:D3}", idx);

		_itemSprite.spriteName = desc.img;
		_itemSprite.MakePixelPerfect();
		_itemTitle.text = desc.title;

		// 줄바꿈에 대해서는 \n
		string _str = desc.text.Replace("\\n", "\n");
		_itemText.text = _str;

		// A negative end means no period, a limit of zero or less no limit (as SeqShop reads it), and a
		// price of zero or less is shown as dashes.
		if (desc.end >= 0)
		{
			_itemPeriod.text = DataManager.getDiffTime(desc.end, true);
		}
		else
		{
			_itemPeriod.text = "----";
		}

		if (desc.limit > 0)
		{
			_itemRemain.text = Localization.instance.Get("ID_UI_AFTER") + (desc.limit - desc.bought).ToString() + Localization.instance.Get("ID_UI_COUNT");
		}
		else
		{
			_itemRemain.text = "----";
		}

		if (desc.price > 0)
		{
			_itemPrice.text = Localization.instance.Get("ID_UI_ITEM_SOULSTONE") + desc.price + Localization.instance.Get("ID_UI_COUNT");
		}
		else
		{
			_itemPrice.text = "----";
		}

		_parentObject = parent;
		_itemDesc = desc;
	}

	/// <summary>
	/// Returns false once the end time has passed, and true for items that have no end time.
	/// </summary>
	public bool UpdateTimeLeft()
	{
		if (_itemDesc.end >= 0)
		{
			_itemPeriod.text = DataManager.getDiffTime(_itemDesc.end, true);
			return (_itemDesc.end - DataManager.getServerTime()) > 0;
		}

		return true;
	}

	public void OnClickItem()
	{
		_parentObject.SendMessage("OnSelectItem", _itemDesc);
	}
}
