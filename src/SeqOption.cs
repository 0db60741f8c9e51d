using UnityEngine;

/// <summary>
/// The "Option" sequence: its scene holds the option menu (PanelOption) and the story list
/// (PanelScenario) that the menu's scenario page opens. Other screens can ask it to open the scenario
/// page on a given quest.
/// </summary>
public class SeqOption : MonoBehaviour
{
	private static QuestType _selectedQuestType = QuestType.None;
	private static int _selectedQuestId = -1;

	public PanelOption _panelOption;
	public PanelScenario _panelScenario;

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

	void Start()
	{
		SoundManager.GetBgmPlayer().Play("BGM_MENU");
		_panelScenario.gameObject.SetActive(false);
		_panelOption.Initialize(gameObject);
	}

	void Update()
	{
		// A quest asked for opens its story list once the played progress has arrived.
		if (_selectedQuestType != QuestType.None && _panelOption.IsScenarioReady())
		{
			SelectScenario(_selectedQuestType == QuestType.Chara ? PanelScenario.ScenarioType.Character
				: (_selectedQuestType == QuestType.Event ? PanelScenario.ScenarioType.Event : PanelScenario.ScenarioType.Main));
		}
	}

	/// <summary>From the scenario page (PanelScenarioTop) and the character menu: the menu gives way to the list.</summary>
	private void SelectScenario(PanelScenario.ScenarioType type)
	{
		_panelOption.gameObject.SetActive(false);
		_panelScenario.Initialize(gameObject, type, _selectedQuestId);
		_selectedQuestType = QuestType.None;
		_selectedQuestId = -1;
	}

	/// <summary>The list's back: the menu comes again on its scenario page.</summary>
	private void CloseScenario()
	{
		_panelOption.Initialize(gameObject);
	}

	/// <summary>Back to the map, once a running download or an unfinished password is given up.</summary>
	private void OnClickBack()
	{
		if (_panelOption.IsOnDownload())
		{
			_panelOption.CheckDownloadCancel((bool stay) => {
				if (!stay) GoMap();
			});
		}
		else if (_panelOption.IsSettingPassword())
		{
			_panelOption.CheckIssueIDCancel((bool quit) => {
				if (quit) GoMap();
			});
		}
		else
		{
			SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
			GoMap();
		}
	}

	private void GoMap()
	{
		SequenceManager.ChangeSequence("Map");
	}
}
