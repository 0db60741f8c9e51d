using UnityEngine;

/// <summary>
/// A new member's scene on the reward screen (SeqReward): when the card brings a drama, its part
/// after the battle (where the new member joins) plays under the new member's name once the card is
/// dismissed; taps on the screen turn its pages.
/// </summary>
public class PanelNewCommer : MonoBehaviour
{
	public GameObject	_nullPanel;
	public UILabel		_txtName;

	private CardInfo	_info;
	private PanelDrama	_drama;
	private bool		_isPlaying = false;
	private bool		_isDone = false;

	/// <summary>Readies the panel for a new member's card; true when the card brings a drama to play.</summary>
	public bool InitPanel(CardInfo info)
	{
		_info = info;
		_isPlaying = false;
		_isDone = false;
		_nullPanel.SetActive(false);
		return info.drama != null;
	}

	public void BringPanelIn()
	{
		_nullPanel.SetActive(true);
		_txtName.text = "新伙伴：" + PartyManager.GetCardName(_info);
		if (_drama == null) {
			GameObject go = NGUITools.AddChild(_nullPanel, Resources.Load("2D/Prefab/Scenario/PanelDramaViewer") as GameObject);
			_drama = go.GetComponent<PanelDrama>();
		}
		_drama.PlayDrama(_info.drama, true);
		_isPlaying = true;
	}

	public bool IsPlayingEvent()
	{
		if (_isPlaying && _drama.IsDramaDone()) {
			_isPlaying = false;
			_isDone = true;
		}
		return _isPlaying;
	}

	public bool IsDone()
	{
		return _isDone;
	}

	public void OnTapScreen()
	{
		if (_isPlaying) {
			_drama.SendMessage("OnClick");
		}
	}

	public void HideEvent()
	{
		if (_drama != null) {
			_drama.ExitEvent();
		}
		_nullPanel.SetActive(false);
	}
}
