using UnityEngine;

/// <summary>
/// Conquest button of the map: shown while the conquest event runs, greyed outside its playing
/// hours, with the player's courage. A tap sends the player to the conquest town.
/// </summary>
public class ConquestIcon : MonoBehaviour
{
	public GameObject _nullButton;
	public UIButton _button;
	public GameObject _nullInactive;
	public GameObject _nullInfo;
	public UILabel _braveInfo;

	private GameObject _parentObj;

	public void Initialize(GameObject parent)
	{
		_parentObj = parent;
		ShowButton(false);
		SetInactiveMode(false);
		ShowInfomation(false);
	}

	public void ShowButton(bool show)
	{
		_nullButton.SetActive(show);
	}

	public void SetButtonActive(bool active)
	{
		_button.isEnabled = active;
	}

	public void SetInactiveMode(bool inactive)
	{
		_nullInactive.SetActive(inactive);
	}

	/// <summary>Shows or hides the courage beside the button.</summary>
	public void ShowInfomation(bool show)
	{
		_nullInfo.SetActive(show);
		if (show) {
			_braveInfo.text = DataManager.conquest.braveNow.ToString();
		}
	}

	private void Tap()
	{
		if (!_button.isEnabled) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_parentObj.SendMessage("SelectConquest");
	}
}
