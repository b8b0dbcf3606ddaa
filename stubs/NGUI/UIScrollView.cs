// Replacement for the NGUI library's UIScrollView: written from the game's calls, not from the
// library's source. Nothing is dragged here; the view holds its content pivot and scroll bar, and
// ResetPosition() puts it back at its first position with the scroll bar at the start.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;
	public UIProgressBar horizontalScrollBar;

	bool _hasStartPosition;
	Vector3 _startPosition;

	void Awake() { KeepStartPosition(); }

	void KeepStartPosition()
	{
		if (_hasStartPosition) return;
		_hasStartPosition = true;
		_startPosition = transform.localPosition;
	}

	/// <summary>Scrolls back to the start: the first position and the scroll bar at 0.</summary>
	public void ResetPosition()
	{
		KeepStartPosition();
		transform.localPosition = _startPosition;
		if (horizontalScrollBar != null) horizontalScrollBar.value = 0f;
	}
}
