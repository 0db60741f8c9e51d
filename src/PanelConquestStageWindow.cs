using UnityEngine;

/// <summary>
/// Information of an expedition of the conquest, opened from the expedition window; its close
/// button reports to the callback.
/// </summary>
public class PanelConquestStageWindow : MonoBehaviour
{
	public enum SelectType
	{
		Close,
	}

	public UILabel _txtStage;

	private System.Action<SelectType> _callback;

	public void InitWindow(MapTextureManager texManager, int blockNum, int stageNum, System.Action<SelectType> callback)
	{
		_callback = callback;
		_txtStage.text = (blockNum + 1) + "-" + stageNum;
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
		SoundManager.GetSePlayer().PlaySE("SE_CANCEL");
		_callback(SelectType.Close);
	}
}
