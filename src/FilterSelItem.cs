using UnityEngine;

/// <summary>
/// One entry of a filter menu (the voice filter of the enemy list): its name, whether it is chosen,
/// and a tap that sends the parent's function with the entry.
/// </summary>
public class FilterSelItem : MonoBehaviour
{
	public enum FilterItemType {
		VoiceFilter = 0,
	}

	public UILabel		_txtName;
	public GameObject	_selected;

	private FilterItemType	_type;
	private int				_idx;
	private GameObject		_parentObj;
	private string			_funcName;

	public void Initialize(FilterItemType type, int idx, string name) {
		_type = type;
		_idx = idx;
		_txtName.text = name;
	}

	public int GetIdx() {
		return _idx;
	}

	public void SetParentObj(GameObject parentObj, string funcName) {
		_parentObj = parentObj;
		_funcName = funcName;
	}

	public void SetSelectState(bool select) {
		_selected.SetActive(select);
	}

	// ドラッグで一覧を送れるか、その幅
	public void EnableDrag(bool enable, float size) {
		UIDragPanelContents drag = GetComponent<UIDragPanelContents>();
		if (drag != null) {
			drag.enabled = enable;
		}
		BoxCollider col = GetComponent<BoxCollider>();
		if (col != null) {
			Vector3 colSize = col.size;
			colSize.x = size;
			col.size = colSize;
		}
	}

	private void OnClick() {
		if (_parentObj != null) {
			_parentObj.SendMessage(_funcName, this);
		}
	}
}
