using UnityEngine;

/// <summary>
/// A row of the option's item list: the spirit stones or an item with how many the player holds.
/// A tap reports the row to the list; its button is turned off while the list asks about it.
/// </summary>
public class ItemListItem : MonoBehaviour
{
	public UILabel _itemName;
	public UILabel _itemNum;
	public UIButton _button;

	private GameObject _parentObj;
	private int _itemId = -1;
	private float _limitBorder = 0.0f;

	public void InitSoulStone(GameObject parent, int num)
	{
		_parentObj = parent;
		_itemId = -1;
		_itemName.text = ItemTreasureBox._fairyStoneName;
		_itemNum.text = num.ToString();
		EnableButton(true);
	}

	public void InitItem(GameObject parent, int itemId, int num)
	{
		_parentObj = parent;
		_itemId = itemId;
		_itemName.text = DataManager.item.GetName(itemId);
		_itemNum.text = num.ToString();
		EnableButton(true);
	}

	/// <summary>Zero or less shows the row wherever it is; otherwise it hides outside plus or minus the border.</summary>
	public void SetListLimitPos(float posY)
	{
		_limitBorder = posY;
	}

	void Update()
	{
		if (_limitBorder > 0.0f) {
			float y = transform.position.y;
			_itemName.enabled = _itemNum.enabled = (y <= _limitBorder && y >= -_limitBorder);
		}
	}

	public bool IsSoulStone()
	{
		return _itemId < 0;
	}

	public int GetItemId()
	{
		return _itemId;
	}

	/// <summary>A recovery item is useful only while what it recovers is not full.</summary>
	public bool IsUseable()
	{
		PlayerInfo player = DataManager.user.player;
		switch ((ItemCode)_itemId) {
		case ItemCode.STAMINA_01:
		case ItemCode.STAMINA_02:
		case ItemCode.STAMINA_03:
			return player.staminaNow < player.staminaMax;
		case ItemCode.GUTS_01:
		case ItemCode.GUTS_02:
			return player.powerNow < player.powerMax;
		}
		return false;
	}

	public void EnableButton(bool enable)
	{
		_button.isEnabled = enable;
	}

	private void Tap()
	{
		if (!_button.isEnabled) {
			return;
		}
		EnableButton(false);
		_parentObj.SendMessage("OnTapItem", this);
	}
}
