// Replacement for the NGUI library's NGUIMath: written from the game's calls, not from the
// library's source. The bounds of the widgets under a transform, in that transform's space.
using UnityEngine;

public static class NGUIMath
{
	/// <summary>The box around the rects of the active, enabled widgets on and under the transform, relative to it; empty at the origin when there are none.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform trans)
	{
		bool any = false;
		Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
		if (trans == null) return bounds;
		foreach (UIWidget w in trans.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			w.GetLocalCorners(out Vector3 min, out Vector3 max);
			Vector3[] corners = { min, new Vector3(min.x, max.y, 0f), max, new Vector3(max.x, min.y, 0f) };
			foreach (Vector3 c in corners)
			{
				Vector3 p = trans.InverseTransformPoint(w.transform.TransformPoint(c));
				if (!any) { bounds = new Bounds(p, Vector3.zero); any = true; }
				else bounds.Encapsulate(p);
			}
		}
		return bounds;
	}
}
