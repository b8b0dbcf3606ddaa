/*
 * Spins a target transform, or this object when target is unset, about its Y or Z axis in response
 * to horizontal pointer drags. A press starts the UpdateDrag coroutine. A release starts
 * UpdateFriction, which slows the spin and can ease it back to zero. Only one coroutine runs at a
 * time because each is started right after StopAllCoroutines, and both share _velocity and
 * _rotation with the rotate helpers.
 */
using UnityEngine;
using System.Collections;

// Add this script to a UI widget (sprite or texture) to spin it in response to mouse drag events.
[AddComponentMenu("NGUI/Examples/Spin With Mouse")]
[ManagedBehaviourManagerAttribute("WindowManager")]
public class UI_SpinWithMouse : ManagedBehaviour
{
	public enum EAxis
	{
		Y,
		Z
	}

			public UnityEngine.Transform target;
	public float speed = 1f;
	public EAxis axis;

	float _velocity = 0f;
    bool _isPressed = false;
    bool _dragging = false;
    bool _draggedThisFrame = false;
    Vector2 _lastTouchPos;
    /// <summary>
    /// Accumulated angle, pulled back by 360 when it passes 360 or -360; returnToZero eases it to
    /// 0.
    /// </summary>
    float _rotation = 0f;

    public bool returnToZero = false;

    public override void MOnDisable()
    {
        base.MOnDisable();

        _velocity = 0;
        _dragging = false;
        StopAllCoroutines();
    }
    void OnPress (bool inPressed)
	{
        if (!enabled)
        {
            return;
        }
		if (target == null)
		{
			return;
		}
		if (inPressed)
		{
            _isPressed = true;
            _lastTouchPos = UICamera.lastTouchPosition;
            StopAllCoroutines();
            StartCoroutine(UpdateDrag());
        }
        if (!inPressed)
        {
            _isPressed = false;
            _dragging = false;
            StopAllCoroutines();
            StartCoroutine(UpdateFriction());
        }
	}

    IEnumerator UpdateDrag()
    {
        while (true)
        {
            if (_isPressed && UICamera.lastTouchPosition != _lastTouchPos)
            {
                _draggedThisFrame = true;
                _dragging = true;
                // Only x movement counts, whatever the axis. A 10 pixel move with speed 1 gives
                // velocity 10, which UpdateRotation turns into a -5 degree turn.
                _velocity = (UICamera.lastTouchPosition.x - _lastTouchPos.x) * speed;
                _lastTouchPos = UICamera.lastTouchPosition;
                _draggedThisFrame = true;
                UpdateRotation();
            }
            // A frame with no movement sets velocity to zero, so holding still while pressed stops
            // the spin.
            if (!_draggedThisFrame)
            {
                _velocity = 0f;
                UpdateRotation();
            }
            else
            {
                _draggedThisFrame = false;
            }

            yield return null;
        }
    }

    void UpdateRotation()
    {
        RotateBy(-0.5f * _velocity);
    }

    void RotateBy(float inRotateBy)
    {
        Transform tempTargetTrans = (target != null ? target : transform);
        Vector3 axisToUse = (axis == EAxis.Y) ? Vector3.up : Vector3.back;
        tempTargetTrans.Rotate(axisToUse, inRotateBy);
        _rotation += inRotateBy;
        if (_rotation > 360)
        {
            _rotation -= 360;
        }
        else if (_rotation < -360)
        {
            _rotation += 360;
        }
    }

    void RotateTo(float inRotateTo)
    {
        Transform tempTargetTrans = (target != null ? target : transform);
        Vector3 axisToUse = (axis == EAxis.Y) ? Vector3.up : Vector3.back;
        // The other euler angles are set to 0. Vector3.back turns a Z-axis angle r into (0, 0,
        // -r).
        tempTargetTrans.localEulerAngles = new Vector3(0, axisToUse.y * inRotateTo, axisToUse.z * inRotateTo);
        _rotation = inRotateTo;
    }

    IEnumerator UpdateFriction()
    {
        while (Mathf.Abs(_velocity) > 0.05f)
        {
            UpdateRotation();
            // Velocity drops by 10% each frame; starting from 10, it falls to 0.05 or below after
            // 51 frames.
            _velocity *= 0.9f;
            yield return null;
        }

        if (returnToZero)
        {
            Transform targetTrans = (target != null ? target : transform);
            while (_rotation != 0)
            {
                var newRotation = Mathf.SmoothDamp(_rotation, 0, ref _velocity, 0.5f);
                RotateTo(newRotation);
                yield return null;
            }

        }
    }
}
