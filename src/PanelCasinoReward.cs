using UnityEngine;

/// <summary>
/// What the casino's quests can win (each quest with its reward), opened from the casino panel;
/// closing tells the panel.
/// </summary>
public class PanelCasinoReward : MonoBehaviour
{
	public UILabel _txtReward;

	private GameObject _parentObj;

	public void Initialize(MapTextureManager texManager, GameObject parent, QuestDigest[] quests)
	{
		_parentObj = parent;
		string text = string.Empty;
		for (int i = 0; i < quests.Length; i++) {
			if (quests[i] == null) {
				continue;
			}
			text += quests[i].name;
			if (quests[i].reward != null) {
				string iconName;
				string itemName;
				ItemTreasureBox.GetIconName(quests[i].reward, out iconName, out itemName);
				text += "  " + itemName + " x " + quests[i].reward.val;
			}
			text += "\n";
		}
		_txtReward.text = text.TrimEnd('\n');
	}

	public void BringIn()
	{
		gameObject.SetActive(true);
	}

	public void Dismiss()
	{
		gameObject.SetActive(false);
		Destroy(gameObject);
	}

	private void OnTapClose()
	{
		_parentObj.SendMessage("OnClickPartyCancel");
	}
}
