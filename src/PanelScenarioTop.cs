using UnityEngine;

/// <summary>
/// The scenario page of the option menu: one button a kind of story (named "Scenario_&lt;n&gt;", n a
/// PanelScenario.ScenarioType). A tap asks the option sequence to open that list ("SelectScenario").
/// The buttons wait until the played progress has arrived.
/// </summary>
public class PanelScenarioTop : MonoBehaviour
{
	public UIButton[] _btnScenario;

	private GameObject _parentObj;

	public void Initialize(GameObject parentObj, bool isReady)
	{
		_parentObj = parentObj;
		gameObject.SetActive(true);
		foreach (UIButton btn in _btnScenario)
		{
			btn.isEnabled = isReady;
		}
	}

	private void OnSelectScenario(GameObject obj)
	{
		int type = 0;
		int.TryParse(obj.name.Substring(obj.name.LastIndexOf('_') + 1), out type);
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_parentObj.SendMessage("SelectScenario", (PanelScenario.ScenarioType)type);
	}
}
