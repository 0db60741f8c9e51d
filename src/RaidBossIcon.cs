using UnityEngine;

/// <summary>
/// Raid boss button of the map: shown while a raid is open, greyed while the player has no boss
/// to fight, with the soul power a fight takes. A tap sends the player to the raid town.
/// </summary>
public class RaidBossIcon : MonoBehaviour
{
	public GameObject _nullButton;
	public UIButton _button;
	public GameObject _nullInactive;
	public UILabel _soulInfo;

	private GameObject _parentObj;

	public void Initialize(GameObject parent)
	{
		_parentObj = parent;
		ShowButton(false);
		SetInactiveMode(false);
	}

	public void ShowButton(bool show)
	{
		_nullButton.SetActive(show);
	}

	public void SetButtonActive(bool active)
	{
		_button.isEnabled = active;
	}

	/// <summary>Greyed: the raid is open but holds no boss for the player.</summary>
	public void SetInactiveMode(bool inactive)
	{
		_nullInactive.SetActive(inactive);
	}

	public void UpdateRaidSoulInfo()
	{
		_soulInfo.text = DataManager.user.player.powerNow + "/" + DataManager.user.player.powerMax;
	}

	private void Tap()
	{
		if (!_button.isEnabled) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_parentObj.SendMessage("SelectRaidBoss");
	}
}
