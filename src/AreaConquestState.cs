using UnityEngine;

/// <summary>
/// Conquest event panel of the conquest town: the event's name and the first-clear reward of the
/// next expedition to reach (its row hidden when there is none).
/// </summary>
public class AreaConquestState : MonoBehaviour
{
	public UILabel _eventName;
	public GameObject _btnInfo;
	public GameObject _nullReward;
	public UILabel _txtReward;

	public void Initialize(string title, FirstClearReward reward)
	{
		_eventName.text = title;
		string text = string.Empty;
		if (reward != null && reward.reward != null) {
			for (int i = 0; i < reward.reward.Length; i++) {
				string iconName;
				string itemName;
				ItemTreasureBox.GetIconName(reward.reward[i], out iconName, out itemName);
				text += ((text.Length > 0) ? "\n" : string.Empty) + itemName + " x " + reward.reward[i].val;
			}
		}
		_nullReward.SetActive(text.Length > 0);
		_txtReward.text = text;
	}

	public void HideInfoButton(bool hide)
	{
		_btnInfo.SetActive(!hide);
	}
}
