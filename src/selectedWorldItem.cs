/*
 * Write-only properties that pass a world's name and status straight into two labels' text.
 */
using UnityEngine;

// 選択中のワールド(2D/Prefab/Talrorix/SelectedWorldItem): its name and status.
public class selectedWorldItem : MonoBehaviour
{
	public UILabel _worldName;
	public UILabel _worldStatus;

	public string WorldName {
		set { _worldName.text = value; }
	}

	public string WorldStatus {
		set { _worldStatus.text = value; }
	}
}
