using UnityEngine;

/// <summary>
/// A story list of the option's scenario page.
/// </summary>
public class PanelScenario : MonoBehaviour
{
	/// <summary>Kinds of story the scenario page lists.</summary>
	public enum ScenarioType
	{
		Character,
	}
}
