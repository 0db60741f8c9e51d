using UnityEngine;

/// <summary>
/// One entry of a drum roll; a tap picks it.
/// </summary>
public class DrumRollItem : MonoBehaviour
{
	public UILabel _label;

	private DrumRoll	_owner;
	private int			_index;

	public void Initialize(DrumRoll owner, int index, string text) {
		_owner = owner;
		_index = index;
		_label.text = text;
	}

	public int GetIndex() {
		return _index;
	}

	public void SetText(string text) {
		_label.text = text;
	}

	private void OnClick() {
		_owner.Select(this);
	}
}
