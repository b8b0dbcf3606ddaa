// Replacement for the NGUI library's UIWidget: written from the game's calls, not from the
// library's source. A widget holds its colour, alpha, size, depth and pivot, and follows its edge
// anchors; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	/// <summary>One edge's anchor: the edge sits at the given fraction of the target's rect, plus an offset.</summary>
	public struct AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;
		public AnchorPoint(float relative) { target = null; this.relative = relative; absolute = 0; }
	}

	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;
	public Pivot pivot = Pivot.Center;

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	public float alpha { get { return color.a; } set { color.a = Mathf.Clamp01(value); } }

	/// <summary>The alpha with that of the panels above the widget.</summary>
	public float finalAlpha
	{
		get
		{
			float a = alpha;
			for (Transform t = transform; t != null; t = t.parent)
			{
				UIPanel p = t.GetComponent<UIPanel>();
				if (p != null) a *= p.alpha;
			}
			return a;
		}
	}

	/// <summary>Would be drawn: active, enabled and not fully transparent.</summary>
	public bool isVisible { get { return isActiveAndEnabled && finalAlpha > 0.001f; } }

	public bool isAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	/// <summary>The pivot as a fraction of the size, from the bottom left corner.</summary>
	public Vector2 pivotOffset { get { return PivotOffset(pivot); } }

	internal static Vector2 PivotOffset(Pivot p)
	{
		int i = (int)p;
		return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
	}

	/// <summary>The widget's rect in its own space: bottom left and top right corners.</summary>
	internal void GetLocalCorners(out Vector3 min, out Vector3 max)
	{
		Vector2 po = pivotOffset;
		min = new Vector3(-po.x * width, -po.y * height, 0f);
		max = new Vector3(min.x + width, min.y + height, 0f);
	}

	/// <summary>Stretches the widget over the target: each edge on the target's matching edge.</summary>
	public void SetAnchor(Transform t)
	{
		leftAnchor = new AnchorPoint(0f) { target = t };
		rightAnchor = new AnchorPoint(1f) { target = t };
		bottomAnchor = new AnchorPoint(0f) { target = t };
		topAnchor = new AnchorPoint(1f) { target = t };
		UpdateAnchors();
	}

	public void SetAnchor(GameObject go) { SetAnchor(go != null ? go.transform : null); }

	/// <summary>Moves and sizes the widget from its anchors. A target without a widget has no rect here, so that edge stays.</summary>
	public void UpdateAnchors()
	{
		if (!isAnchored) return;
		Vector2 po = pivotOffset;
		Vector3 p = transform.localPosition;
		float left = p.x - po.x * width, bottom = p.y - po.y * height;
		float right = left + width, top = bottom + height;
		left = AnchorEdge(leftAnchor, true, left);
		right = AnchorEdge(rightAnchor, true, right);
		bottom = AnchorEdge(bottomAnchor, false, bottom);
		top = AnchorEdge(topAnchor, false, top);
		width = Mathf.Max(2, Mathf.RoundToInt(right - left));
		height = Mathf.Max(2, Mathf.RoundToInt(top - bottom));
		transform.localPosition = new Vector3(left + po.x * width, bottom + po.y * height, p.z);
	}

	float AnchorEdge(AnchorPoint a, bool horizontal, float current)
	{
		if (a.target == null) return current;
		UIWidget w = a.target.GetComponent<UIWidget>();
		if (w == null || w == this) return current;
		w.GetLocalCorners(out Vector3 min, out Vector3 max);
		Transform parent = transform.parent;
		Vector3 wmin = a.target.TransformPoint(min), wmax = a.target.TransformPoint(max);
		if (parent != null) { wmin = parent.InverseTransformPoint(wmin); wmax = parent.InverseTransformPoint(wmax); }
		float lo = horizontal ? Mathf.Min(wmin.x, wmax.x) : Mathf.Min(wmin.y, wmax.y);
		float hi = horizontal ? Mathf.Max(wmin.x, wmax.x) : Mathf.Max(wmin.y, wmax.y);
		return Mathf.LerpUnclamped(lo, hi, a.relative) + a.absolute;
	}

	protected virtual void Update() { if (isAnchored) UpdateAnchors(); }

	/// <summary>Sizes the widget to its content; a plain widget has none.</summary>
	public virtual void MakePixelPerfect() { }
}
