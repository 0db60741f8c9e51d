using UnityEngine;

/// <summary>
/// Guide of the map during the tutorial: points at the one thing the current step wants tapped
/// (the next route's battle target, the town of the next main quest and that quest, the helper and
/// the party check's start button, the bar, a menu button or the present box) and names it.
/// </summary>
public class SeqMapTutorial : MonoBehaviour
{
	public SeqMap _seqMap;
	public GameObject _finger;
	public UILabel _guide;

	private bool _isRunning = false;
	/// <summary>What the guide points at now.</summary>
	private GameObject _target = null;
	/// <summary>What was tapped last, so a cancelled choice can be tapped again.</summary>
	private GameObject _tappedTarget = null;
	/// <summary>The step the target was found for.</summary>
	private TutorialManager.TutorialStep _targetStep;

	void Awake()
	{
		_finger.SetActive(false);
	}

	public void StartTutorial()
	{
		_isRunning = true;
		_target = null;
		_tappedTarget = null;
		// The step the server holds now (a won battle moves it on); a step the map itself finishes
		// (the route's choice, a town event, back from the party or compose screen) goes on.
		TutorialManager.UpdateTutorialStep();
		TutorialManager.TutorialStep step = TutorialManager.GetCurrentTutorialStep();
		string last = SequenceManager.GetLastSequenceName();
		if (step == TutorialManager.TutorialStep.SelectRouteQuest
			|| (step != TutorialManager.TutorialStep.DirectToPresent && TutorialManager.IsTutorialSequence())
			|| (step == TutorialManager.TutorialStep.TownEvnet_PartyInfo && last == "Party")
			|| (step == TutorialManager.TutorialStep.IntroduceCompose && last == "Compose")) {
			TutorialManager.NextTutorialSequence(false);
		}
	}

	/// <summary>The guided tap was made: its target takes no second tap, and the next one is looked for.</summary>
	public void OnTapGUI()
	{
		_tappedTarget = _target;
		EnableCurrentCollider(false);
		_target = null;
		_finger.SetActive(false);
		_guide.text = string.Empty;
	}

	public void EnableCurrentCollider(bool enable)
	{
		if (_tappedTarget == null) {
			return;
		}
		Collider col = _tappedTarget.GetComponentInChildren<Collider>();
		if (col != null) {
			col.enabled = enable;
		}
	}

	void Update()
	{
		if (!_isRunning) {
			return;
		}
		if (TutorialManager.GetCurrentTutorialStep() == TutorialManager.TutorialStep.DirectToPresent
			&& SequenceManager.GetLastSequenceName() == "Present") {
			// Back from the present box: the last step is done, the tutorial ends.
			_isRunning = false;
			_finger.SetActive(false);
			_guide.text = string.Empty;
			TutorialManager._showTutorialEndMsg = true;
			_seqMap.EndTutorial();
			return;
		}
		// A step that went on since (the server answered) may want another target, as may the helper select once a helper is taken.
		if (_target == null || !_target.activeInHierarchy || _targetStep != TutorialManager.GetCurrentTutorialStep()
			|| _seqMap.GetMapSeqState() == SeqMap.MapSeqState.SelectHelper) {
			_targetStep = TutorialManager.GetCurrentTutorialStep();
			_target = FindTarget();
			_finger.SetActive(_target != null);
			_guide.text = (_target != null) ? _target.name : string.Empty;
		}
		if (_target != null) {
			_finger.transform.position = _target.transform.position;
		}
	}

	private GameObject FindTarget()
	{
		TutorialManager.TutorialStep step = TutorialManager.GetCurrentTutorialStep();
		switch (_seqMap.GetMapSeqState()) {
		case SeqMap.MapSeqState.WorldMap:
			if (step == TutorialManager.TutorialStep.DirectToPresent) {
				PanelWorldMap worldMap = _seqMap.GetComponentInChildren<PanelWorldMap>();
				return (worldMap != null) ? worldMap.GetPresentIcon() : null;
			}
			break;
		case SeqMap.MapSeqState.AreaMap:
			if (_seqMap.GetAreaMapState() == PanelAreaMap.AreaMapState.Update) {
				if (step == TutorialManager.TutorialStep.DirectToPresent) {
					return ExitButton();
				}
				// The next route to fight comes first, else the town of the next main quest, else the first town.
				GameObject target = _seqMap.GetCurrentTargetIcon();
				QuestDigest next = DataManager.quest.nextMainQuest;
				if (target == null && next != null) {
					target = _seqMap.GetLandmarkIcon(next.place_id);
				}
				return (target != null) ? target : _seqMap.GetLandmarkIcon(1);
			}
			break;
		case SeqMap.MapSeqState.SelectQuest:
			if (_seqMap.GetTownState() != PanelTown.LandmarkState.Update) {
				break;
			}
			switch (step) {
			case TutorialManager.TutorialStep.DirectToPresent:
				return ExitButton();
			case TutorialManager.TutorialStep.TownEvent_DirectToBar:
				return _seqMap.GetBarButton();
			case TutorialManager.TutorialStep.TownEvnet_PartyInfo:
				return MenuButton(PanelMainMenu.MainMenuType.Party);
			case TutorialManager.TutorialStep.IntroduceCompose:
				return MenuButton(PanelMainMenu.MainMenuType.Compose);
			}
			GameObject quest = _seqMap.GetMainQuestItem();
			return (quest != null) ? quest : ExitButton();
		case SeqMap.MapSeqState.SelectHelper:
			PanelHelperSelect helperSelect = _seqMap.GetComponentInChildren<PanelHelperSelect>();
			return (helperSelect != null) ? helperSelect.GetGuideTarget() : null;
		}
		return null;
	}

	/// <summary>The main menu's button, locked during the tutorial, opened for the one tap the step wants.</summary>
	private GameObject MenuButton(PanelMainMenu.MainMenuType type)
	{
		_seqMap.BringMainMenuIn();
		GameObject button = _seqMap.GetMenuBtnObj(type);
		button.GetComponent<UIButton>().isEnabled = true;
		return button;
	}

	/// <summary>The exit, locked during the tutorial, opened for the one tap the step wants.</summary>
	private GameObject ExitButton()
	{
		GameObject exit = _seqMap.GetExitButton();
		exit.GetComponent<UIButton>().isEnabled = true;
		return exit;
	}
}
