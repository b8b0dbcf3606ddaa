// Replacement for the NGUI library's UIGrid: written from the game's calls, not from the
// library's source. Reposition() places the active children in cells of cellWidth by cellHeight,
// maxPerLine to a line (0: one line), in child order or sorted, and aligns the block by its pivot.
// It repositions at Start and on the Update after repositionNow is set.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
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

	/// <summary>The active children in the order the grid places them.</summary>
	public List<Transform> GetChildList() { return SortedActiveChildren(transform, sorting, onCustomSort); }

	/// <summary>The active children of inParent, ordered as the sorting says (UITable shares it).</summary>
	internal static List<Transform> SortedActiveChildren(Transform inParent, Sorting inSorting, Comparison<Transform> inCustom)
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform child in inParent) if (child.gameObject.activeSelf) list.Add(child);
		Comparison<Transform> compare = null;
		switch (inSorting)
		{
			case Sorting.Alphabetic: compare = (a, b) => string.CompareOrdinal(a.name, b.name); break;
			case Sorting.Horizontal: compare = (a, b) => a.localPosition.x.CompareTo(b.localPosition.x); break;
			case Sorting.Vertical: compare = (a, b) => b.localPosition.y.CompareTo(a.localPosition.y); break;
			case Sorting.Custom: compare = inCustom; break;
		}
		if (compare != null) StableSort(list, compare);
		return list;
	}

	/// <summary>Sorts keeping the child order of equal items, as List.Sort does not.</summary>
	internal static void StableSort(List<Transform> list, Comparison<Transform> compare)
	{
		Dictionary<Transform, int> order = new Dictionary<Transform, int>();
		for (int i = 0; i < list.Count; i++) order[list[i]] = i;
		list.Sort((a, b) =>
		{
			if (ReferenceEquals(a, b)) return 0;
			int c = compare(a, b);
			return c != 0 ? c : order[a].CompareTo(order[b]);
		});
	}

	public void Reposition()
	{
		List<Transform> list = GetChildList();
		int lines = 0, perLine = 0;
		for (int i = 0; i < list.Count; i++)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int line = maxPerLine > 0 ? i / maxPerLine : 0;
			int x = arrangement == Arrangement.Horizontal ? along : line;
			int y = arrangement == Arrangement.Horizontal ? line : along;
			Transform t = list[i];
			t.localPosition = new Vector3(x * cellWidth, -y * cellHeight, t.localPosition.z);
			lines = Mathf.Max(lines, line + 1);
			perLine = Mathf.Max(perLine, along + 1);
		}
		if (list.Count == 0 || pivot == UIWidget.Pivot.TopLeft) return;

		// The block spans from the first cell to the last: shift it so the pivot point of that
		// span sits at the grid's origin.
		int columns = arrangement == Arrangement.Horizontal ? perLine : lines;
		int rows = arrangement == Arrangement.Horizontal ? lines : perLine;
		Vector2 po = UIWidget.PivotOffset(pivot);
		float dx = -po.x * (columns - 1) * cellWidth;
		float dy = (1f - po.y) * (rows - 1) * cellHeight;
		foreach (Transform t in list) t.localPosition += new Vector3(dx, dy, 0f);
	}
}
