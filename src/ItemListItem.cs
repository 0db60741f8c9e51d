using UnityEngine;

/// <summary>
/// One row of the option menu's item list: the spirit stones or an item, with how many the player
/// holds. A tap disables the row and reports it to the list (OnTapItem), which enables it again once
/// its dialog is closed or refills the list.
/// </summary>
public class ItemListItem : MonoBehaviour
{
	public GameObject _nullItem;
	public UISprite _icon;
	public UILabel _itemName;
	public UILabel _itemNum;
	public UIButton _button;

	private GameObject _parentObj;
	private bool _isSoulStone;
	private int _itemId;
	private float _limitBorder;

	void Update()
	{
		// Rows scrolled past the border are hidden; a border of 0 keeps the row shown.
		if (_limitBorder > 0)
		{
			float y = transform.position.y;
			bool inside = y <= _limitBorder && y >= -_limitBorder;
			if (_nullItem.activeSelf != inside)
			{
				_nullItem.SetActive(inside);
			}
		}
	}

	public void InitSoulStone(GameObject parent, int num)
	{
		Init(parent, TreasureKind.stone, 0, num);
	}

	public void InitItem(GameObject parent, int itemId, int num)
	{
		Init(parent, TreasureKind.item, itemId, num);
	}

	private void Init(GameObject parent, TreasureKind kind, int id, int num)
	{
		_parentObj = parent;
		_isSoulStone = (kind == TreasureKind.stone);
		_itemId = id;

		string iconName;
		string itemName;
		ItemTreasureBox.GetIconName(kind, id, num, out iconName, out itemName);
		_icon.spriteName = iconName;
		_itemName.text = itemName;
		_itemNum.text = num.ToString();
		EnableButton(true);
	}

	public void SetListLimitPos(float posY)
	{
		_nullItem.SetActive(true);
		_limitBorder = posY;
	}

	public bool IsSoulStone()
	{
		return _isSoulStone;
	}

	public int GetItemId()
	{
		return _itemId;
	}

	/// <summary>
	/// Whether using the item now would do something: a recovery item while its gauge is not full,
	/// the courage whistle while no bravery time runs, the statue while its effect is off. Items that
	/// are only shown (tickets, rings...) are not usable here.
	/// </summary>
	public bool IsUseable()
	{
		PlayerInfo player = DataManager.user.player;
		switch ((ItemCode)_itemId)
		{
		case ItemCode.STAMINA_01:
		case ItemCode.STAMINA_02:
		case ItemCode.STAMINA_03:
			return player.staminaNow < player.staminaMax;
		case ItemCode.GUTS_01:
		case ItemCode.GUTS_02:
			return player.powerNow < player.powerMax;
		case ItemCode.PIPE_01:
			return DataManager.conquest.isConquestPlayable() && DataManager.conquest.braveNow < DataManager.conquest.getCurrentCoquestEventData().cmdMax;
		case ItemCode.PIPE_02:
			return DataManager.conquest.isConquestPlayable() && !DataManager.conquest.isbraveryTime;
		case ItemCode.STATUE_01:
			return !player.onStatueAffect;
		}
		return false;
	}

	public void EnableButton(bool enable)
	{
		_button.isEnabled = enable;
	}

	private void OnTap()
	{
		if (!_button.isEnabled)
		{
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		EnableButton(false);
		_parentObj.SendMessage("OnTapItem", this);
	}
}
