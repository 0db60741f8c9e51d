// Stands in for the NGUI library: lays its children out in a table (columns to a row, 0 for one
// row), each cell as large as the widgets of its child plus padding, on Start and whenever
// repositionNow is set. A widget covers its relativeSize times its scale, placed by its pivot.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public enum Direction { Down, Up }

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;

	void Start () { Reposition(); }

	void Update ()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition ()
	{
		List<Transform> list = UIGrid.LaidOut(transform, hideInactive, sorted);

		int cols = columns > 0 ? columns : Mathf.Max(list.Count, 1);
		int rows = (list.Count + cols - 1) / cols;
		Vector2[] mins = new Vector2[list.Count], maxs = new Vector2[list.Count];
		float[] colW = new float[cols], rowH = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < list.Count; ++i)
		{
			Bounds(list[i], out mins[i], out maxs[i]);
			colW[i % cols] = Mathf.Max(colW[i % cols], maxs[i].x - mins[i].x);
			rowH[i / cols] = Mathf.Max(rowH[i / cols], maxs[i].y - mins[i].y);
		}

		for (int i = 0; i < list.Count; ++i)
		{
			float x = padding.x, y = padding.y;
			for (int c = 0; c < i % cols; ++c) x += colW[c] + padding.x * 2f;
			for (int r = 0; r < i / cols; ++r) y += rowH[r] + padding.y * 2f;
			Vector3 pos = list[i].localPosition;
			pos.x = x - mins[i].x;
			pos.y = direction == Direction.Down ? -y - maxs[i].y : y - mins[i].y;
			list[i].localPosition = pos;
		}
	}

	/// <summary>The rectangle the active widgets under t cover, in t's space.</summary>
	static void Bounds (Transform t, out Vector2 min, out Vector2 max)
	{
		min = max = Vector2.zero;
		bool any = false;
		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
		{
			Vector3 pos = Vector3.zero;
			for (Transform p = w.transform; p != t; p = p.parent) pos += p.localPosition;
			Vector3 s = w.transform.localScale;
			Vector2 size = new Vector2(w.relativeSize.x * s.x, w.relativeSize.y * s.y);
			int px = (int)w.pivot % 3, py = (int)w.pivot / 3;
			Vector2 lo = new Vector2(pos.x - size.x * px * 0.5f, pos.y - size.y * (1f - py * 0.5f));
			Vector2 hi = lo + size;
			if (any)
			{
				min = new Vector2(Mathf.Min(min.x, lo.x), Mathf.Min(min.y, lo.y));
				max = new Vector2(Mathf.Max(max.x, hi.x), Mathf.Max(max.y, hi.y));
			}
			else { min = lo; max = hi; any = true; }
		}
	}
}
