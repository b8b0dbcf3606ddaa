using System;
using UnityEngine;

/// <summary>
/// What the touch input is on: nothing, a Touchable under a touch, or a selected Touchable.
/// </summary>
public enum TouchSelectionState
{
	None,
	Hovering,
	Selected
}

/// <summary>
/// The touch input of the world: the first touch (or the mouse) and a second touch for pinching.
/// A touch on a Touchable goes to it and walks the local player toward it. Elsewhere a tap walks
/// the player to the tapped point, and a drag or hold steers the player toward the finger (in the
/// pan-zoom camera mode, a drag pans the camera instead). Two fingers zoom the camera and turn the
/// selected Touchable. Touches that start on the UI are left to the UI.
/// </summary>
public class TouchManager : SingletonManagerBase<TouchManager>
{
	/// <summary>
	/// The named sets of touchable layers; only the Touchables on a layer of the active mode
	/// answer. With no mode of the active name, every Touchable answers.
	/// </summary>
	public TouchableLayerModeList layerModes = new TouchableLayerModeList();

	/// <summary>
	/// Pixels a touch moves before it is a drag.
	/// </summary>
	public float dragThreshold = 10f;

	/// <summary>
	/// Seconds a still touch lasts before it is a hold rather than a tap.
	/// </summary>
	public float holdTime = 0.5f;

	/// <summary>
	/// Zoom per pixel the two fingers move apart.
	/// </summary>
	public float pinchZoomPerPixel = 0.01f;

	/// <summary>
	/// A tap that hit no Touchable.
	/// </summary>
	public event Action OnTapNothing;

	/// <summary>
	/// The touches down this frame (the mouse counts as one while its button is held).
	/// </summary>
	public static int TouchCount { get; private set; }

	public TouchSelectionState CurrentSelectionState { get; private set; }

	/// <summary>
	/// The Touchable under the current touch, or null.
	/// </summary>
	public Touchable ActiveTouchable { get; private set; }

	public Vector2 CurrentTouchPos { get; private set; }
	public Vector2 PreviousTouchPos { get; private set; }

	private string _activeLayerModeName = "Default";
	private Touchable _selectedTouchable;
	private bool _touching;
	private bool _dragging;
	private bool _draggingTouchable;
	private bool _panning;
	private bool _holdSent;
	private float _touchTime;
	private Vector2 _touchStartPos;
	private bool _twoFingers;
	private bool _rotating;
	private float _lastPinchDistance;
	private float _lastPinchAngle;

	private static bool CameraIsPanZoom
	{
		get { return PlayerCamera.instance != null && PlayerCamera.instance.Mode == PlayerCameraMode.PanZoom; }
	}

	public void SetActiveTouchableLayerModeWithName(string inModeName)
	{
		_activeLayerModeName = inModeName;
	}

	/// <summary>
	/// Makes inTouchable the selected one (null for none), telling the old one it is deselected.
	/// </summary>
	public void SelectTouchable(Touchable inTouchable)
	{
		if (inTouchable == _selectedTouchable)
		{
			return;
		}
		Touchable previous = _selectedTouchable;
		_selectedTouchable = inTouchable;
		if (previous != null)
		{
			previous.TouchDeselect();
		}
		if (inTouchable != null)
		{
			inTouchable.TouchSelect();
		}
		if (!_touching)
		{
			CurrentSelectionState = _selectedTouchable != null ? TouchSelectionState.Selected : TouchSelectionState.None;
		}
	}

	/// <summary>
	/// Hands the current touch (which began on the UI, dragging an item out of a list) to
	/// inTouchable as a drag.
	/// </summary>
	public void SetupDenItemDragOut(Touchable inTouchable)
	{
		_touching = true;
		_dragging = true;
		_draggingTouchable = true;
		_panning = false;
		_holdSent = true;
		ActiveTouchable = inTouchable;
		inTouchable.currentTouchPos = CurrentTouchPos;
		CurrentSelectionState = TouchSelectionState.Hovering;
	}

	public override void MUpdate()
	{
		bool down;
		bool up;
		Vector2 pos;
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			pos = touch.position;
			down = touch.phase == TouchPhase.Began;
			up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			TouchCount = Input.touchCount;
		}
		else
		{
			pos = Input.mousePosition;
			down = Input.GetMouseButtonDown(0);
			up = Input.GetMouseButtonUp(0);
			TouchCount = Input.GetMouseButton(0) ? 1 : 0;
		}

		PreviousTouchPos = down ? pos : CurrentTouchPos;
		CurrentTouchPos = pos;

		if (down)
		{
			TouchBegan(pos);
		}
		UpdateTwoFingers();
		if (_touching && !up && !_twoFingers)
		{
			TouchHeld(pos);
		}
		if (up && _touching)
		{
			TouchEnded(pos);
		}
	}

	private void TouchBegan(Vector2 inPos)
	{
		if (UICamera.hoveredObject != null)
		{
			return;
		}
		_touching = true;
		_dragging = false;
		_draggingTouchable = false;
		_panning = false;
		_holdSent = false;
		_touchTime = 0f;
		_touchStartPos = inPos;

		if (!CameraIsPanZoom && Avatar_Local.instance != null)
		{
			Avatar_Local.instance.Mover.BeginNavigationTouch();
		}

		ActiveTouchable = FindTouchable(inPos);
		if (ActiveTouchable != null)
		{
			CurrentSelectionState = TouchSelectionState.Hovering;
			ActiveTouchable.currentTouchPos = inPos;
			if (!CameraIsPanZoom && Avatar_Local.instance != null)
			{
				Avatar_Local.instance.Mover.NavigatePlayerOnWorldTap(inPos);
			}
			ActiveTouchable.TouchStart();
		}
	}

	private void TouchHeld(Vector2 inPos)
	{
		_touchTime += Time.deltaTime;

		if (!_dragging && Vector2.Distance(inPos, _touchStartPos) > dragThreshold)
		{
			_dragging = true;
			if (ActiveTouchable != null && ActiveTouchable == _selectedTouchable && ActiveTouchable.isDraggable && _touchTime >= ActiveTouchable.timeBeforeDrag)
			{
				_draggingTouchable = true;
				ActiveTouchable.TouchDragStart();
			}
			else if (CameraIsPanZoom && TouchesWorld())
			{
				_panning = true;
				PlayerCamera.instance.PanStart();
			}
		}

		if (_draggingTouchable)
		{
			ActiveTouchable.currentTouchPos = inPos;
			ActiveTouchable.TouchDrag();
			if (CameraIsPanZoom)
			{
				PlayerCamera.instance.ProcessBorderDrag(inPos);
			}
			return;
		}
		if (_panning)
		{
			PlayerCamera.instance.Pan(inPos - PreviousTouchPos);
			return;
		}

		// A touch that is not a tap steers the player toward the finger.
		if ((_dragging || _touchTime >= holdTime) && TouchesWorld() && !CameraIsPanZoom && Avatar_Local.instance != null)
		{
			Avatar_Local.instance.Mover.NavigatePlayerOnWorldDrag(inPos);
		}

		if (!_dragging)
		{
			Touchable touchable = FindTouchable(inPos);
			if (touchable != null && touchable != ActiveTouchable)
			{
				ActiveTouchable = touchable;
				CurrentSelectionState = TouchSelectionState.Hovering;
				touchable.currentTouchPos = inPos;
				touchable.TouchHoverStart();
			}
			else if (ActiveTouchable != null && !_holdSent && _touchTime >= holdTime)
			{
				_holdSent = true;
				ActiveTouchable.TouchHold();
			}
		}
	}

	private void TouchEnded(Vector2 inPos)
	{
		bool tap = !_dragging && _touchTime < holdTime;
		if (_draggingTouchable)
		{
			ActiveTouchable.TouchDragRelease();
		}
		else if (_panning)
		{
			PlayerCamera.instance.PanRelease();
		}
		else if (tap && ActiveTouchable != null)
		{
			ActiveTouchable.TouchTap();
			if (ActiveTouchable.isSelectable)
			{
				SelectTouchable(ActiveTouchable);
			}
		}
		else if (tap)
		{
			if (!CameraIsPanZoom && Avatar_Local.instance != null)
			{
				Avatar_Local.instance.Mover.NavigatePlayerOnWorldTap(inPos);
			}
			if (OnTapNothing != null)
			{
				OnTapNothing();
			}
		}
		if (ActiveTouchable != null && !_draggingTouchable)
		{
			ActiveTouchable.TouchRelease();
		}
		if (Avatar_Local.instance != null)
		{
			Avatar_Local.instance.Mover.ReleaseNavigationTouch();
		}

		_touching = false;
		_dragging = false;
		_draggingTouchable = false;
		_panning = false;
		ActiveTouchable = null;
		CurrentSelectionState = _selectedTouchable != null ? TouchSelectionState.Selected : TouchSelectionState.None;
	}

	/// <summary>
	/// Two fingers: their spread zooms the camera (toward their middle in pan-zoom mode) and their
	/// turn rotates the selected Touchable when it can rotate. The single touch stops being a tap.
	/// </summary>
	private void UpdateTwoFingers()
	{
		if (Input.touchCount < 2)
		{
			if (_twoFingers)
			{
				_twoFingers = false;
				if (_rotating)
				{
					_rotating = false;
					if (_selectedTouchable != null)
					{
						_selectedTouchable.TouchRotateRelease();
					}
				}
			}
			return;
		}

		Vector2 a = Input.GetTouch(0).position;
		Vector2 b = Input.GetTouch(1).position;
		float distance = Vector2.Distance(a, b);
		float angle = Mathf.Atan2(b.y - a.y, b.x - a.x) * Mathf.Rad2Deg;
		if (!_twoFingers)
		{
			_twoFingers = true;
			_dragging = true;
			if (_selectedTouchable != null && _selectedTouchable.isRotatable)
			{
				_rotating = true;
				_selectedTouchable.currentRotation = 0f;
				_selectedTouchable.TouchRotateStart();
			}
		}
		else
		{
			float zoom = (distance - _lastPinchDistance) * pinchZoomPerPixel;
			if (zoom != 0f && PlayerCamera.instance != null)
			{
				if (CameraIsPanZoom)
				{
					PlayerCamera.instance.PanZoomToPosition((a + b) * 0.5f, zoom);
				}
				else
				{
					PlayerCamera.instance.Zoom(zoom);
				}
			}
			if (_rotating && _selectedTouchable != null)
			{
				_selectedTouchable.currentRotation += Mathf.DeltaAngle(_lastPinchAngle, angle);
				_selectedTouchable.TouchRotate();
			}
		}
		_lastPinchDistance = distance;
		_lastPinchAngle = angle;
	}

	/// <summary>
	/// True when the touch is on the world rather than held by a Touchable.
	/// </summary>
	private bool TouchesWorld()
	{
		return ActiveTouchable == null || ActiveTouchable.passThroughToWorldOnDrag;
	}

	/// <summary>
	/// The enabled Touchable, on a layer of the active mode, that the camera ray through inPos
	/// hits first.
	/// </summary>
	private Touchable FindTouchable(Vector2 inPos)
	{
		Camera camera = PlayerCamera.instance != null ? PlayerCamera.instance.cachedCamera : Camera.main;
		RaycastHit hit;
		if (camera == null || !Physics.Raycast(camera.ScreenPointToRay(inPos), out hit, float.PositiveInfinity, -1))
		{
			return null;
		}
		Touchable touchable = hit.collider.GetComponentInParent<Touchable>();
		if (touchable == null || !touchable.isActiveAndEnabled)
		{
			return null;
		}
		TouchableLayerMode mode = layerModes.GetItemWithName(_activeLayerModeName);
		if (mode != null && mode.layers != null && mode.layers.GetItemWithName(touchable.usesTouchLayerName) == null)
		{
			return null;
		}
		return touchable;
	}
}
