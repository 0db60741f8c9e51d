using UnityEngine;

/// <summary>
/// One row of the recovery picker: a spirit stone or an item, how many the player holds and how
/// many one use takes. A tap reports the row to the picker, which confirms the choice.
/// </summary>
public class RecoverItem : MonoBehaviour
{
	public UISprite _icon;
	public UILabel _itemName;
	public UILabel _itemNum;
	public UIButton _button;

	private GameObject _parentObj;
	private TreasureKind _kind;
	private int _itemId;
	private string _name;

	public void Initialize(GameObject parent, PanelRecoverSelect.ItemUseType type, TreasureKind kind, int id)
	{
		Initialize(parent, type, kind, id, 1);
	}

	/// <summary>
	/// useNum is how many one use takes; a row the player holds fewer of than that is shown but
	/// cannot be chosen.
	/// </summary>
	public void Initialize(GameObject parent, PanelRecoverSelect.ItemUseType type, TreasureKind kind, int id, int useNum)
	{
		_parentObj = parent;
		_kind = kind;
		_itemId = id;

		string iconName;
		ItemTreasureBox.GetIconName(kind, id, useNum, out iconName, out _name);
		_icon.spriteName = iconName;

		int have = (kind == TreasureKind.stone) ? DataManager.user.player.soulStone : DataManager.user.player.item[id];
		_itemName.text = (useNum > 1) ? _name + " x " + useNum : _name;
		_itemNum.text = have.ToString();

		bool usable = have >= Mathf.Max(useNum, 1);
		_button.isEnabled = usable;
		_button.UpdateColor(usable, true);
	}

	public ItemCode GetItemCode()
	{
		return (_kind == TreasureKind.item) ? (ItemCode)_itemId : ItemCode.UNDEFINED;
	}

	public TreasureKind GetItemType()
	{
		return _kind;
	}

	public int GetItemId()
	{
		return _itemId;
	}

	public string GetItemName()
	{
		return _name;
	}

	/// <summary>
	/// The fever the player saw when choosing the fever fruit, so the server can refuse it once the
	/// fever has ended; 0 for every other item.
	/// </summary>
	public int FeverParam()
	{
		if (GetItemCode() != ItemCode.STAMINA_02) {
			return 0;
		}
		return (int)DataManager.cover.feverMode;
	}

	private void Tap()
	{
		if (!_button.isEnabled) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_parentObj.SendMessage("SelectItem", this);
	}
}
