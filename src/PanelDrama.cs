using UnityEngine;

/// <summary>
/// Plays the story of a quest over the screen (a character's meeting when isNewComer); a tap ends it.
/// </summary>
public class PanelDrama : MonoBehaviour
{
	public UILabel	_txtTitle;

	private bool	_isPlaying = false;
	private bool	_isDone = true;

	public void PlayQuestDrama(int questID, bool isNewComer) {
		gameObject.SetActive(true);
		QuestDigest quest = DataManager.quest.findDigest(questID);
		string name = (quest == null) ? questID.ToString() : quest.name;
		_txtTitle.text = (isNewComer ? "邂逅：" : string.Empty) + name;
		_isPlaying = true;
		_isDone = false;
	}

	public bool IsDramaDone() {
		return _isDone;
	}

	public void ExitEvent() {
		_isPlaying = false;
		_isDone = true;
	}

	private void OnClick() {
		if (_isPlaying) {
			_isPlaying = false;
			_isDone = true;
		}
	}
}
