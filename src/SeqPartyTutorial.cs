using UnityEngine;

/// <summary>
/// Guide of the party screen during the tutorial: tap a slot, pick the card that goes into it, then
/// leave for the map, whose button it enables at that step.
/// </summary>
public class SeqPartyTutorial : MonoBehaviour
{
	public UILabel	_guide;

	private SeqParty _seqParty;

	private static readonly string[] _guideText = {
		"点击队伍的位置",
		"选择要加入队伍的角色",
		"点击地图回到地图",
	};

	private int _step = -1;

	public void StartTutorial() {
		_seqParty = NGUITools.FindInParents<SeqParty>(gameObject);
		_step = 0;
		_guide.text = _guideText[_step];
	}

	// 案内したタップがあった
	public void OnTapGUI() {
		if (_step < 0 || _step >= _guideText.Length - 1) {
			return;
		}
		_step++;
		_guide.text = _guideText[_step];
		if (_step == _guideText.Length - 1) {
			_seqParty._btnMap.isEnabled = true;
			_seqParty._btnMap.UpdateColor(true);
		}
	}
}
