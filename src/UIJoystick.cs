using UnityEngine;

/// <summary>
/// An on-screen joystick: dragging moves its thumb up to radius from the centre, and position
/// gives the deflection, each axis from -1 to 1. Letting go recentres it.
/// </summary>
public partial class UIJoystick : MonoBehaviour
{
	public Transform thumb;
	public float radius = 50f;

	public Vector2 position;

	private Vector2 _offset;

	void OnPress(bool inPressed)
	{
		if (!inPressed)
		{
			SetOffset(Vector2.zero);
		}
	}

	void OnDrag(Vector2 inDelta)
	{
		SetOffset(Vector2.ClampMagnitude(_offset + inDelta, radius));
	}

	private void SetOffset(Vector2 inOffset)
	{
		_offset = inOffset;
		position = _offset / radius;
		if (thumb)
		{
			thumb.localPosition = new Vector3(_offset.x, _offset.y, 0f);
		}
	}
}
