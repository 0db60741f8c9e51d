using UnityEngine;

/// <summary>
/// Guide of the compose screen during the tutorial: choose the base, choose materials, decide, fuse
/// and confirm. Back from the result it opens the map button so the player can go on.
/// </summary>
public class SeqComposeTutorial : MonoBehaviour
{
	public UILabel		_guide;

	private SeqCompose	_seqCompose;

	private static readonly string[] _guideText = {
		"点击基础卡片的位置",
		"选择基础卡片",
		"点击素材的位置",
		"选择素材卡片",
		"点击决定",
		"点击合成",
		"点击OK进行合成",
		string.Empty,
	};

	private int _step = -1;

	public void StartTutorial() {
		_seqCompose = NGUITools.FindInParents<SeqCompose>(gameObject);
		if (SequenceManager.GetLastSequenceName() == "ComposeResult") {
			// 合成を終えて戻った
			_step = _guideText.Length - 1;
			_guide.text = "点击地图回到地图";
			return;
		}
		_step = 0;
		_guide.text = _guideText[_step];
	}

	// Back from the result: SeqCompose locks the map button after StartTutorial, so it is opened here.
	void Update() {
		if (_step == _guideText.Length - 1 && !_seqCompose._btnMap.isEnabled) {
			_seqCompose._btnMap.isEnabled = true;
			_seqCompose._btnMap.UpdateColor(true, true);
		}
	}

	// 案内したタップがあった
	public void OnTapGUI() {
		if (_step < 0 || _step >= _guideText.Length - 1) {
			return;
		}
		_step++;
		_guide.text = _guideText[_step];
	}
}
