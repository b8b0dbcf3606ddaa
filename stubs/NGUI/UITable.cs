// Replacement for the NGUI library's UITable: written from the game's calls, not from the
// library's source. Reposition() lays the active children out in rows of columns (0: one row),
// each cell as large as the widest and tallest widgets in its column and row, plus padding, in
// child order or sorted. It repositions at Start and on the Update after repositionNow is set.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public enum Direction { Down, Up }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public int columns;
	public Direction direction = Direction.Down;
	public Sorting sorting = Sorting.None;
	public Vector2 padding = Vector2.zero;
	public bool repositionNow;
	/// <summary>Orders the children when sorting is Custom.</summary>
	public Comparison<Transform> onCustomSort;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	/// <summary>The active children in the order the table places them; its Sorting has the grid's values.</summary>
	public List<Transform> GetChildList() { return UIGrid.SortedActiveChildren(transform, (UIGrid.Sorting)sorting, onCustomSort); }

	public void Reposition()
	{
		List<Transform> list = GetChildList();
		int cols = columns > 0 ? columns : Mathf.Max(1, list.Count);
		int rows = (list.Count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[list.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[Mathf.Max(1, rows)];
		for (int i = 0; i < list.Count; i++)
		{
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
			Vector3 s = Vector3.Scale(bounds[i].size, list[i].localScale);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], s.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], s.y);
		}

		float y = 0f;
		for (int r = 0; r < rows; r++)
		{
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < list.Count; c++)
			{
				int i = r * cols + c;
				Transform t = list[i];
				Vector3 scale = t.localScale;
				Vector3 min = Vector3.Scale(bounds[i].min, scale), max = Vector3.Scale(bounds[i].max, scale);
				// The cell's top left (bottom left going up) corner holds the child's bounds corner.
				float px = x + padding.x - min.x;
				float py = direction == Direction.Down ? -(y + padding.y) - max.y : y + padding.y - min.y;
				t.localPosition = new Vector3(px, py, t.localPosition.z);
				x += colWidth[c] + padding.x * 2f;
			}
			y += rowHeight[r] + padding.y * 2f;
		}
	}
}
