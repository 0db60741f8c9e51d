/*
 * Keeps only a sliding window of a grid's children active, so a long scroll list does not draw
 * every entry at once. Initialize collects the children sorted by name and activates them all. The
 * next Update trims the list to the window that starts at _currentIdx. After that, each frame
 * moves the window by at most one entry, toward whichever neighbour CheckClipping finds inside the
 * panel's clip area widened by half a cell and _margin. Reset stops all of this until Initialize
 * runs again.
 */
using System.Collections.Generic;
using UnityEngine;

public class NGUIGridClipping : UIGrid
{
	public float _margin = 100f; // メッシュ表示に必要な補正値
	/// <summary>
	/// The window spans _dispNum + 1 entries, from index _currentIdx through _currentIdx +
	/// _dispNum.
	/// </summary>
	public int _dispNum = 10; // 同時に表示する個数
	private List<Transform> _scrollList = new List<Transform>(); // Gridに登録したオブジェクト
	public UIPanel _targetPanel; // Grid描画先のUIPanel

	private Transform _myTrans;
	private int _currentIdx; // 描画中のインデックス
	private bool _enableCheck = false; // フレーム更新動作がOFFの時はfalse
	private bool _started = false;


	void Awake()
	{
		_myTrans = transform;
		_enableCheck = false;
		_started = false;
	}

	public void Reset()
	{
		_currentIdx = 0;
		_enableCheck = false;
	}

	public void Initialize(bool execReposition)
	{
		// 登録したオブジェクトをリストに格納する
		_scrollList.Clear();
		int childNum = _myTrans.childCount;
		for (int i = 0; i < childNum; i++)
		{
			Transform child = _myTrans.GetChild(i);
			_scrollList.Add(child);
		}
		// Names compare as strings, so "item10" sorts before "item2"; zero-padded names keep
		// numeric order.
		_scrollList.Sort(delegate(Transform tra1, Transform tra2)
		{
			return tra1.name.CompareTo(tra2.name);
		});

		// 一旦すべてのオブジェクトを表示状態に移行する
		int num = _scrollList.Count;
		for (int i = 0; i < num; i++)
		{
			_scrollList[i].gameObject.SetActive(true);
		}
		
		// Without repositioning, _currentIdx is kept, so the next Update rebuilds the window at
		// its previous position.
		if(execReposition)
		{
			Reposition();
			_targetPanel.GetComponent<UIDraggablePanel>().ResetPosition();
			_currentIdx = 0;
		}
		_started = false;
		_enableCheck = true;
	}

	void Update()
	{
		if (!_enableCheck)
		{
			return;
		}

		if (_started == false)
		{
			int childNum = _scrollList.Count;
			// This pass and the window moves below leave the first and last entries active.
			// Example: with 20 entries, _dispNum 10 and _currentIdx 0, entries 1 to 10 stay active
			// and 11 to 18 are hidden.
			for (int i = 1; i < (childNum - 1); i++)
			{
				if (_currentIdx <= i && i <= (_currentIdx + _dispNum))
				{
					_scrollList[i].gameObject.SetActive(true);
				}
				else
				{
					_scrollList[i].gameObject.SetActive(false);
				}
			}

			_started = true;
		}

		int num = _scrollList.Count;
		if(num <= 0)
		{
			return;
		}

		// 上側に映っていなければ、上側を映してみる
		if ((_currentIdx - 1) >= 0)
		{
			if (CheckClipping(_scrollList[_currentIdx - 1]))
			{
				_scrollList[_currentIdx - 1].gameObject.SetActive(true);
				// The bottom entry is hidden only when it is not the last one, index num - 1.
				if ((_currentIdx + _dispNum) <= (num - 2))
				{
					_scrollList[_currentIdx + _dispNum].gameObject.SetActive(false);
				}
				--_currentIdx;
				return;
			}
		}

		// 下側に映っていなければ、下側を映してみる
		if ((_currentIdx + _dispNum + 1) <= (num - 1))
		{
			if (CheckClipping(_scrollList[_currentIdx + _dispNum + 1]))
			{
				_scrollList[_currentIdx + _dispNum + 1].gameObject.SetActive(true);
				// Index 0 is never hidden, which matches the first pass above.
				if (_currentIdx >= 1)
				{
					_scrollList[_currentIdx].gameObject.SetActive(false);
				}
				++_currentIdx;
				return;
			}
		}
	}

	bool CheckClipping(Transform target)
	{
		if (target == null)
		{
			DebugUtils.LogError("NGUIGridClipping::CheckClipping Error!!");
			return false;
		}

		// clipRange is read as centre x, centre y, width and height. Example: (0, 0, 640, 960)
		// with cellHeight 100 and _margin 100 gives limD -630 and limU 630, so a child at y -600
		// counts as visible and one at -700 does not.
		Vector4 panelRect = _targetPanel.clipRange;
		Vector3 targetPos = target.localPosition + _myTrans.localPosition;
		float limL = panelRect.x - panelRect.z / 2 - cellWidth / 2 - _margin;
		float limR = panelRect.x + panelRect.z / 2 + cellWidth / 2 + _margin;
		float limD = panelRect.y - panelRect.w / 2 - cellHeight / 2 - _margin;
		float limU = panelRect.y + panelRect.w / 2 + cellHeight / 2 + _margin;
		if(limL <= targetPos.x && targetPos.x <= limR && limD <= targetPos.y && targetPos.y <= limU)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

}
