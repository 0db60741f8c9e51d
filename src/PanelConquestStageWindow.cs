using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Information of an expedition of the conquest, opened from the expedition window: its block and
/// number, and its enemy stages (one ConquestStageItem each, which opens the stage's whole text).
/// Its close button reports to the callback.
/// </summary>
public class PanelConquestStageWindow : MonoBehaviour
{
	public enum SelectType
	{
		Close,
	}

	public UILabel _txtTitle;
	public UILabel _txtStage;
	public UIGrid _gridStage;

	private System.Action<SelectType> _callback;
	private List<ConquestStageItem> _stageItems = new List<ConquestStageItem>();

	public void InitWindow(MapTextureManager texManager, int blockNum, int stageNum, System.Action<SelectType> callback)
	{
		_callback = callback;
		ConquestExpenditionData data = DataManager.conquest.getCurrentExpenditionData();
		_txtTitle.text = (data != null && blockNum < data.blocks.Length) ? data.blocks[blockNum].title : string.Empty;
		_txtStage.text = (blockNum + 1) + "-" + stageNum;

		GameObject prefab = Resources.Load("2D/Prefab/NetEvent/ConquestStageItem") as GameObject;
		List<ConquestStageInfo> stages = DataManager.conquest.getStageInfo(stageNum);
		for (int i = 0; i < stages.Count; i++) {
			GameObject obj = NGUITools.AddChild(_gridStage.gameObject, prefab);
			obj.name = string.Format("ConquestStageItem_{0:D2}", i);
			ConquestStageItem item = obj.GetComponent<ConquestStageItem>();
			item.InitConquestStageItem(gameObject, stages[i], i + 1);
			_stageItems.Add(item);
		}
		_gridStage.Reposition();
	}

	public void Dismiss(bool destroy)
	{
		gameObject.SetActive(false);
		if (destroy) {
			Destroy(gameObject);
		}
	}

	private void OnTapClose()
	{
		// 敵情報の全文を読んでいる間は閉じない
		for (int i = 0; i < _stageItems.Count; i++) {
			if (_stageItems[i].isDispInfo()) {
				return;
			}
		}
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_callback(SelectType.Close);
	}
}
