using UnityEngine;

// ワールド一覧の項目(2D/Prefab/Talrorix/WorldListItem): name, status and menu of one world.
public class WorldListItem : MonoBehaviour
{
	public UILabel _worldName;
	public UILabel _worldStatus;
	public UILabel _worldMenu;

	public string WorldName {
		set { _worldName.text = value; }
	}

	public string WorldStatus {
		set { _worldStatus.text = value; }
	}

	public string WorldMenu {
		set { _worldMenu.text = value; }
	}
}
