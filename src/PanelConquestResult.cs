using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rewards of a finished conquest expedition. A tap closes it; the window that opened it then
/// takes the first reward to show.
/// </summary>
public class PanelConquestResult : MonoBehaviour
{
	public UILabel _txtReward;

	private List<ItemDetail> _rewards = null;
	private bool _isDone = false;

	public void SetReward(List<ItemDetail> rewards)
	{
		_rewards = rewards;
		_isDone = false;
		string text = string.Empty;
		for (int i = 0; i < rewards.Count; i++) {
			string iconName;
			string itemName;
			ItemTreasureBox.GetIconName(rewards[i], out iconName, out itemName);
			text += itemName + " x " + rewards[i].val + "\n";
		}
		_txtReward.text = text.TrimEnd('\n');
	}

	public bool IsDone()
	{
		return _isDone;
	}

	public ItemDetail getFirstRewardItem()
	{
		return (_rewards != null && _rewards.Count > 0) ? _rewards[0] : null;
	}

	private void Tap()
	{
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_isDone = true;
	}
}
