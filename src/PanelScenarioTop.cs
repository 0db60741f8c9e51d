using UnityEngine;

/// <summary>
/// Top page of the option's scenario list; its entries report the chosen kind of story to the
/// option screen as SelectScenario.
/// </summary>
public class PanelScenarioTop : MonoBehaviour
{
	private GameObject _parentObj;
	private bool _isReady;

	public void Initialize(GameObject parent, bool isReady)
	{
		_parentObj = parent;
		_isReady = isReady;
	}

	private void OnTapCharacter()
	{
		if (!_isReady) {
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_FIX");
		_parentObj.SendMessage("SelectScenario", PanelScenario.ScenarioType.Character);
	}
}
