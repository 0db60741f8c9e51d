using UnityEngine;

/// <summary>
/// The "Option" sequence. Other screens can ask it to open the scenario page on a given quest.
/// </summary>
public class SeqOption : MonoBehaviour
{
	private static QuestType _selectedQuestType = QuestType.None;
	private static int _selectedQuestId = -1;

	/// <summary>Opens the scenario page on this quest the next time the options are shown.</summary>
	public static void ShowSelectedQuest(QuestType type, int questId)
	{
		_selectedQuestType = type;
		_selectedQuestId = questId;
		PanelOption._initialPage = PanelOption.OptionType.Scenario;
	}

	public static void ClearStaticValues()
	{
		_selectedQuestType = QuestType.None;
		_selectedQuestId = -1;
		PanelOption._initialPage = PanelOption.OptionType.Max;
	}
}
