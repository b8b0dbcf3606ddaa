// Replacement for the NGUI library's UIDragDropItem: written from the game's calls, not from the
// library's source. An item that can be dragged and dropped: the drag-start and drag-end messages
// call OnDragDropStart and OnDragDropRelease (with the object under the touch), which items override.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
	public enum Restriction { None, Horizontal, Vertical, PressAndHold }

	public Restriction restriction = Restriction.None;

	void OnDragStart() { OnDragDropStart(); }
	void OnDragEnd() { OnDragDropRelease(UICamera.hoveredObject); }

	protected virtual void OnDragDropStart() { }

	/// <summary>The item was let go over the surface (null when over nothing).</summary>
	protected virtual void OnDragDropRelease(GameObject surface) { }
}
