// Replacement for the NGUI library's UIWrapContent: written from the game's calls, not from the
// library's source. It keeps a scrolled list's children in order along the scroll and spaced
// itemSize apart; cullContent would hide the ones out of view, which nothing does here.
using System.Collections.Generic;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
	public int itemSize = 100;
	public bool cullContent = true;

	/// <summary>
	/// Orders the active children by where they sit along the scroll (left to right, then top to
	/// bottom; children at the same place keep their order) and spaces them itemSize apart from the
	/// first, along x when they are spread more across than down, else down along y.
	/// </summary>
	public void SortBasedOnScrollMovement()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform child in transform) if (child.gameObject.activeSelf) list.Add(child);
		if (list.Count == 0) return;
		float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
		foreach (Transform t in list)
		{
			Vector3 p = t.localPosition;
			minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
			minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
		}
		bool horizontal = maxX - minX > maxY - minY;
		UIGrid.StableSort(list, (a, b) => horizontal
			? a.localPosition.x.CompareTo(b.localPosition.x)
			: b.localPosition.y.CompareTo(a.localPosition.y));
		Vector3 start = list[0].localPosition;
		for (int i = 0; i < list.Count; i++)
		{
			Transform t = list[i];
			t.SetSiblingIndex(i);
			t.localPosition = horizontal
				? new Vector3(start.x + i * itemSize, start.y, t.localPosition.z)
				: new Vector3(start.x, start.y - i * itemSize, t.localPosition.z);
		}
	}
}
