using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A drum of entries (parties, counts) to pick one from. The entry in front is the snapped one; a tap
/// on an entry snaps to it and sends the target's function with that DrumRollItem.
/// </summary>
public class DrumRoll : MonoBehaviour
{
	public GameObject	_drumRoot;		// 項目の親(ボタンを足す所)
	public UIGrid		_grid;

	private List<DrumRollItem>	_items = new List<DrumRollItem>();
	private GameObject			_target;
	private string				_funcName;
	private int					_snapped;

	public void Initialize(List<string> items, int index, GameObject target, string funcName) {
		_target = target;
		_funcName = funcName;
		for (int i = 0; i < items.Count; i++) {
			GameObject obj = NGUITools.AddChild(_grid.gameObject);
			obj.name = string.Format("DrumRollItem_{0:D2}", i);
			obj.AddComponent<BoxCollider>();
			obj.AddComponent<UILabel>();
			DrumRollItem item = obj.AddComponent<DrumRollItem>();
			item.Initialize(this, i, items[i]);
			_items.Add(item);
		}
		_grid.Reposition();
		_snapped = Mathf.Clamp(index, 0, items.Count - 1);
	}

	public void BringIn() {
		BringIn(_snapped);
	}

	public void BringIn(int index) {
		_snapped = Mathf.Clamp(index, 0, _items.Count - 1);
		gameObject.SetActive(true);
	}

	public void Dismiss(bool destroy) {
		if (destroy) {
			Destroy(gameObject);
		} else {
			gameObject.SetActive(false);
		}
	}

	public int GetSnappedIndex() {
		return _snapped;
	}

	public void SetItemText(int index, string text) {
		if (index >= 0 && index < _items.Count) {
			_items[index].SetText(text);
		}
	}

	public void Select(DrumRollItem item) {
		_snapped = item.GetIndex();
		if (_target != null) {
			_target.SendMessage(_funcName, item);
		}
	}
}
