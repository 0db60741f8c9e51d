using UnityEngine;

/// <summary>
/// The "Event" sequence that plays a drama. Callers hand it the drama and where to go after it
/// before changing to it: the named sequence if any; else the battle for a drama before one; else,
/// after a battle, the tutorial's current step or the map.
/// </summary>
public class SeqEvent : MonoBehaviour
{
	private static DramaInfo _dramaInfo;

	private PanelDrama _drama;
	private bool _isExit = false;

	/// <summary>
	/// A quest's drama. isBattleAfter is true for the drama that follows the battle (its part "2");
	/// a null next sequence means the default one after the drama.
	/// </summary>
	public static void SetDramaInfo(int questID, int chapter, bool isBattleAfter, daDrama drama, string nextSequence = null)
	{
		_dramaInfo = new DramaInfo();
		_dramaInfo.isTutorial = SequenceManager.IsTutorial();
		_dramaInfo.questID = questID;
		_dramaInfo.chapter = chapter;
		_dramaInfo.isBattleAfter = isBattleAfter;
		_dramaInfo.dramaData = drama;
		_dramaInfo.nextSequence = nextSequence;
		_dramaInfo.conquestID = -1;
	}

	/// <summary>A conquest stronghold's drama before its battle.</summary>
	public static void SetDramaInfo(int conquestID, daDrama drama, string nextSequence)
	{
		SetDramaInfo(-1, 0, false, drama, nextSequence);
		_dramaInfo.conquestID = conquestID;
	}

	/// <summary>A drama that is not tied to a quest (an event's opening), followed by the named sequence.</summary>
	public static void SetDramaInfo(daDrama drama, string nextSequence)
	{
		SetDramaInfo(-1, 0, false, drama, nextSequence);
	}

	private void Start()
	{
		GameObject go = NGUITools.AddChild(gameObject, Resources.Load("2D/Prefab/Scenario/PanelDramaViewer") as GameObject);
		_drama = go.GetComponent<PanelDrama>();
		_drama.PlayDrama(_dramaInfo.dramaData, _dramaInfo.isBattleAfter);
	}

	private void Update()
	{
		if (_isExit || !_drama.IsDramaDone()) {
			return;
		}
		_isExit = true;
		_drama.ExitEvent();
		if (!string.IsNullOrEmpty(_dramaInfo.nextSequence)) {
			SequenceManager.ChangeSequence(_dramaInfo.nextSequence);
		}
		else if (!_dramaInfo.isBattleAfter) {
			SequenceManager.ChangeSequence("SelectBattle", TransitionType.FadeWait);
		}
		else if (_dramaInfo.isTutorial) {
			SequenceManager.ChangeSequence(TutorialManager.GetTutorialSeqName(TutorialManager.GetCurrentTutorialStep()));
		}
		else {
			SequenceManager.ChangeSequence("Map");
		}
	}
}
