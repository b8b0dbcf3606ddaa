// Replacement for the NGUI library's UICamera: written from the game's calls, not from the
// library's source. It sits on a camera that shows UI, holds the touch thresholds, and keeps the
// shared touch state (current touch, selected and hovered object). Click() is how the host
// delivers a tap: the object is selected and gets the OnClick message.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>A touch or the mouse: where it is and what it is on.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public GameObject current;
	}

	static readonly List<UICamera> _list = new List<UICamera>();
	static GameObject _selectedObject;

	/// <summary>The UI camera sending the current event.</summary>
	public static UICamera current;
	/// <summary>The touch of the current event; null outside events.</summary>
	public static MouseOrTouch currentTouch;
	public static Vector2 lastTouchPosition = Vector2.zero;
	public static GameObject hoveredObject;
	/// <summary>How many touches are down.</summary>
	public static int touchCount;

	public float mouseDragThreshold = 4f;
	public float mouseClickThreshold = 10f;
	public float touchDragThreshold = 40f;
	public float touchClickThreshold = 40f;

	/// <summary>The selected object (an input being typed in); a change sends OnSelect(false) to the old one and OnSelect(true) to the new one.</summary>
	public static GameObject selectedObject
	{
		get { return _selectedObject; }
		set
		{
			if (_selectedObject == value) return;
			GameObject old = _selectedObject;
			_selectedObject = value;
			if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			if (value != null && _selectedObject == value) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	public Camera cachedCamera { get { return GetComponent<Camera>(); } }

	void OnEnable() { if (!_list.Contains(this)) _list.Add(this); }
	void OnDisable() { _list.Remove(this); }

	/// <summary>The enabled UI camera that sees the layer: its camera's culling mask holds it, or, without a camera, it is on that layer.</summary>
	public static UICamera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		_list.RemoveAll(c => c == null);
		foreach (UICamera c in _list)
		{
			if (!c.isActiveAndEnabled) continue;
			Camera cam = c.cachedCamera;
			if (cam != null ? (cam.cullingMask & mask) != 0 : c.gameObject.layer == layer) return c;
		}
		return null;
	}

	/// <summary>
	/// Delivers a tap on the object, as a touch on its collider would: it becomes the selected
	/// object, is the hovered object while it gets OnClick (a UIButton on it runs its onClick). A switched-off button or
	/// an inactive object takes no tap; then false is returned.
	/// </summary>
	public static bool Click(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		foreach (UIButton b in go.GetComponents<UIButton>()) if (!b.isEnabled) return false;
		UICamera previousCamera = current;
		MouseOrTouch previousTouch = currentTouch;
		current = FindCameraForLayer(go.layer) ?? (_list.Count > 0 ? _list[0] : null);
		currentTouch = new MouseOrTouch { pos = lastTouchPosition, current = go };
		hoveredObject = go;
		touchCount = 1;
		try
		{
			selectedObject = go;
			go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			// The finger is lifted: nothing stays under it.
			hoveredObject = null;
			touchCount = 0;
			currentTouch = previousTouch;
			current = previousCamera;
		}
		return true;
	}
}
