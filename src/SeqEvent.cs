using UnityEngine;

/// <summary>
/// The "Event" sequence that plays a drama. Callers hand it the drama and where to go after it
/// before changing to it.
/// </summary>
public class SeqEvent : MonoBehaviour
{
	private static DramaInfo _dramaInfo;

	/// <summary>
	/// A quest's drama. isBattleAfter is true for the drama that follows the battle; a null next
	/// sequence means the default one after the drama.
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

	/// <summary>A drama that is not tied to a quest, followed by the named sequence.</summary>
	public static void SetDramaInfo(daDrama drama, string nextSequence)
	{
		SetDramaInfo(-1, 0, true, drama, nextSequence);
	}
}
