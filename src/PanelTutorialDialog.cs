using UnityEngine;

/// <summary>
/// The tutorial's talk window (SeqIntro). Plays one part of a drama script (EventParser) page by
/// page as PanelLotteryEvent does: a tap on the screen shows the page whole, the next one turns it.
/// A page that is one line "#Command" is not shown but sent to the owner's SequenceCommand;
/// "#Command wait" then holds the play until the owner calls ResumeTutorialEvent.
/// </summary>
public class PanelTutorialDialog : MonoBehaviour
{
	public UILabel _dialogTxt;
	public GameObject _nextIcon;

	private EventParser.QuestData _eventData;
	private GameObject _owner;
	private string _playerName = string.Empty;

	private int _curEventIdx;
	private string _curDialogTxt = string.Empty;
	private int _curOffset;
	private float _counter;

	private bool _isEventDone = true;
	private bool _isWaiting;

	private void OnEnable() {
		FingerGestures.OnFingerTap += TutorialDialog_OnFingerTap;
	}

	private void OnDisable() {
		FingerGestures.OnFingerTap -= TutorialDialog_OnFingerTap;
	}

	/// <summary>Reads the part of the script with that tag; the play starts with StartEvent.</summary>
	public void LoadDramaData(string text, string tag) {
		_eventData = new EventParser(text).GetQuestData(tag);
		SetPlayerName();
	}

	/// <summary>The scripts name no pictures, so the window is ready once its drama is loaded.</summary>
	public bool IsTextureReady() {
		return _eventData != null;
	}

	public void HidePanel() {
		gameObject.SetActive(false);
	}

	public void StartEvent(GameObject owner) {
		_owner = owner;
		_curEventIdx = 0;
		_isEventDone = false;
		SetEvent();
	}

	public bool IsEnd() {
		return _isEventDone;
	}

	/// <summary>The hero's name (※※※※※※ in the script) as the server now holds it.</summary>
	public void SetPlayerName() {
		if (DataManager.user.player != null && DataManager.user.player.heroName != null) {
			_playerName = DataManager.user.player.heroName;
		}
	}

	/// <summary>The owner is done with a waiting command: the play goes on with the next page.</summary>
	public void ResumeTutorialEvent() {
		if (!_isWaiting) {
			return;
		}
		_isWaiting = false;
		_curEventIdx++;
		SetEvent();
	}

	/// <summary>Shows the page at _curEventIdx, running the commands before it; past the last page the play ends.</summary>
	private void SetEvent() {
		while (_curEventIdx < _eventData._eventList.Count) {
			string dialog = _eventData._eventList[_curEventIdx]._dialog;
			if (!dialog.StartsWith("#")) {
				gameObject.SetActive(true);
				_curDialogTxt = dialog.Replace("※※※※※※", _playerName);
				_curOffset = 0;
				_counter = 0f;
				_dialogTxt.text = string.Empty;
				_nextIcon.SetActive(false);
				return;
			}
			string[] cmd = dialog.Substring(1).Split(' ');
			_isWaiting = cmd.Length > 1 && cmd[1] == "wait";
			_owner.SendMessage("SequenceCommand", cmd[0]);
			if (_isWaiting) {
				return;
			}
			_curEventIdx++;
		}
		_isEventDone = true;
		_nextIcon.SetActive(false);
	}

	private void Update() {
		if (_isEventDone || _isWaiting || _curOffset >= _curDialogTxt.Length) {
			return;
		}
		_counter -= Time.deltaTime;
		if (_counter <= 0.0f) {
			_counter = EventPlayer._msgWaitTimeFast;
			TypeOn();
		}
	}

	private void TypeOn() {
		_dialogTxt.text = EventPlayer.TypeOn(ref _curDialogTxt, ref _curOffset);
		_nextIcon.SetActive(_curOffset >= _curDialogTxt.Length);
	}

	private void TutorialDialog_OnFingerTap(int fingerIndex, Vector2 fingerPos) {
		if (_isEventDone || _isWaiting) {
			return;
		}
		if (_curOffset < _curDialogTxt.Length) {
			//文字送り途中だった場合、全文表示
			while (_curOffset < _curDialogTxt.Length) {
				TypeOn();
			}
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_curEventIdx++;
		SetEvent();
	}
}
