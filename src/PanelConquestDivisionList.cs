using UnityEngine;

/// <summary>
/// The expeditions of the conquest's current event, one page each, on the expedition window. A
/// flick moves to the next or previous expedition (negative forward, positive back).
/// </summary>
public class PanelConquestDivisionList : MonoBehaviour
{
	public UILabel _txtExpedition;

	private ConquestExpenditionData _data = null;
	private int _current = 1;
	private bool _isChange = false;
	private bool _clearEffect = false;
	private bool _playOpen = false;

	public void Initialize(ConquestExpenditionData data, int currentStage)
	{
		_data = data;
		_current = Mathf.Max(currentStage, 1);
		_isChange = false;
		ShowCurrent();
	}

	public void FlickList(int direction, bool isPlaySE)
	{
		int next = (direction < 0) ? _current + 1 : _current - 1;
		int last = (_data != null) ? _data.last_expedition_cnt : _current;
		if (next < 1 || next > last) {
			return;
		}
		if (isPlaySE) {
			SoundManager.GetSePlayer().PlaySE("SE_TOUCH");
		}
		_current = next;
		_isChange = true;
		ShowCurrent();
	}

	private void ShowCurrent()
	{
		_txtExpedition.text = _current.ToString();
	}

	/// <summary>The pages do not move on their own, so the list always stands on a page.</summary>
	public bool IsFixed()
	{
		return true;
	}

	public int getCurrentExpenditionCount()
	{
		return _current;
	}

	public bool isChange()
	{
		return _isChange;
	}

	public void setChangeFlag(bool flag)
	{
		_isChange = flag;
	}

	public void setClearEffect(bool flag)
	{
		_clearEffect = flag;
	}

	public void setPlayOpen(bool flag)
	{
		_playOpen = flag;
	}
}
