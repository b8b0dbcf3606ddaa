// Replacement for the NGUI library's UIPanel: written from the game's calls, not from the
// library's source. A panel holds the alpha and draw depth of the widgets under it; nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] float _alpha = 1f;
	public int depth;

	public float alpha { get { return _alpha; } set { _alpha = Mathf.Clamp01(value); } }

	/// <summary>A panel here has no rect of its own, so it has no anchors to follow.</summary>
	public void UpdateAnchors() { }
}
