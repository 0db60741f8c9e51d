using UnityEngine;

/// <summary>
/// Conquest event panel of the conquest town, with the event's name.
/// </summary>
public class AreaConquestState : MonoBehaviour
{
	public UILabel _eventName;
	public GameObject _btnInfo;

	/// <summary>The first-clear reward is shown by the expedition window, not here.</summary>
	public void Initialize(string title, FirstClearReward reward)
	{
		_eventName.text = title;
	}

	public void HideInfoButton(bool hide)
	{
		_btnInfo.SetActive(!hide);
	}
}
