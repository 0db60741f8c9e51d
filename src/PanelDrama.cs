using UnityEngine;

/// <summary>
/// Plays a drama over the screen: its script (Data/Drama/main{chapter}-Av{dramaID:D2}) is read with
/// EventParser and its part "1" (before the battle) or "2" (after it, where a new member joins) is
/// typed out page by page. A tap shows the whole page, the next tap turns it; after the last page
/// the drama is done. A quest's drama (PlayQuestDrama) is titled with the quest's name.
/// </summary>
public class PanelDrama : MonoBehaviour
{
	public UILabel	_txtTitle;
	public UILabel	_txtDialog;
	public GameObject	_nextIcon;

	private bool	_isPlaying = false;
	private bool	_isDone = true;
	private EventParser.QuestData	_part;
	private int		_page;
	private string	_text;
	private int		_offset;
	private float	_counter;

	public void PlayQuestDrama(int questID, bool isNewComer) {
		QuestDigest quest = DataManager.quest.findDigest(questID);
		PlayDrama((quest == null) ? null : quest.drama, isNewComer);
		string name = (quest == null) ? questID.ToString() : quest.name;
		_txtTitle.text = (isNewComer ? "邂逅：" : string.Empty) + name;
	}

	/// <summary>
	/// Plays the part after the battle (after) or before it. A drama with no script or no lines in
	/// that part is done at once. The screen behind is ready then, so a transition waiting for it
	/// (FadeWait) goes on.
	/// </summary>
	public void PlayDrama(daDrama drama, bool after) {
		gameObject.SetActive(true);
		_txtTitle.text = string.Empty;
		_part = null;
		TextAsset script = (drama == null) ? null : Resources.Load("Data/Drama/main" + drama.chapter + "-Av" + drama.dramaID.ToString("D2")) as TextAsset;
		if (script != null) {
			_part = new EventParser(script.text).GetQuestData(after ? "2" : "1");
		}
		_page = 0;
		_isPlaying = true;
		_isDone = false;
		SetPage();
		SequenceManager.FinishTransition();
	}

	public bool IsDramaDone() {
		return _isDone;
	}

	public void ExitEvent() {
		_isPlaying = false;
		_isDone = true;
	}

	private void SetPage() {
		if (_part == null || _page >= _part._eventList.Count) {
			ExitEvent();
			return;
		}
		string hero = (DataManager.user.player == null) ? string.Empty : DataManager.user.player.heroName;
		_text = _part._eventList[_page]._dialog.Replace("※※※※※※", hero);
		_offset = 0;
		_counter = 0.0f;
		_txtDialog.text = string.Empty;
		_nextIcon.SetActive(false);
	}

	private void Update() {
		if (!_isPlaying || _offset >= _text.Length) {
			return;
		}
		_counter -= Time.deltaTime;
		if (_counter <= 0.0f) {
			_counter = EventPlayer._msgWaitTimeFast;
			TypeOn();
		}
	}

	private void TypeOn() {
		_txtDialog.text = EventPlayer.TypeOn(ref _text, ref _offset);
		_nextIcon.SetActive(_offset >= _text.Length);
	}

	private void OnClick() {
		if (!_isPlaying) {
			return;
		}
		if (_offset < _text.Length) {
			while (_offset < _text.Length) {
				TypeOn();
			}
			return;
		}
		SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		_page++;
		SetPage();
	}
}
