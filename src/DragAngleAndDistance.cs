using UnityEngine;

/// <summary>
/// Tracks the angle and distance of a single-touch drag from the press point. It flags dragging on
/// any frame where that distance changed.
/// </summary>
public class DragAngleAndDistance : MonoBehaviour {

    public UICamera uiCam;

    public bool buttonDown;

    public float holdTime;

	//Is the mouse dragging or slide
    public bool isDragging;

	//Drag threshold
    public float dragThreshold;

	//The angle from the origin touch point
    public float dragAngle;

	//The distance from the origin touch point
    public float dragDistance;
    public float lastDragDistance;

	//The touch point on the button/object
    public Vector3 startTouchPos;

	//Current position of the touch while dragging
    public Vector3 currentDragPos;

    bool gotUICam;

    void SetDragThreshold()
    {
        uiCam.touchDragThreshold = dragThreshold;
        uiCam.mouseDragThreshold = dragThreshold;
    }

    public void Reset()
    {
        isDragging = false;
        holdTime = 0;
        dragAngle = 0;
        dragDistance = 0;
    }

    void OnPress(bool isPressed)
    {
        // The NGUI camera is taken from the first press and gets the drag threshold once.
        if (!gotUICam)
        {
            uiCam = UICamera.current;
            if (uiCam != null)
            {
                gotUICam = true;
                SetDragThreshold();
            }
            else
            {
                Dbg.LogError("UICAMERA IS NULL!");
            }
        }
        // Save the touch position when the mouse is pressed
        startTouchPos = UICamera.currentTouch.pos;
        buttonDown = isPressed;
    }

    private void OnDragStart()
    {
    }

    private void OnDrag(Vector2 delta)
    {

        // Multi-touch is ignored, so the values keep their last single-touch reading.
        if (UICamera.touchCount == 1) {

            currentDragPos = UICamera.currentTouch.pos;
            dragAngle = GetAngle(startTouchPos, currentDragPos);
            dragDistance = GetDistance(startTouchPos, currentDragPos);
        }
    }

    private void OnDragEnd()
    {
		isDragging = false;
        holdTime = 0;
    }

    public float GetDistance(Vector3 p1, Vector3 p2)
    {
        float dist = Vector3.Distance(p1, p2);
        return dist;
    }

    public float GetAngle(Vector3 p1, Vector3 p2)
    {
        float dX = p2.x - p1.x;
        float dY = p2.y - p1.y;
        // Angle in degrees from +X, mapped to 0 to 360. A drag straight down gives -90, which
        // becomes 270.
        float angle = Mathf.Atan2(dY, dX) * Mathf.Rad2Deg;
        if (angle < 0)
        {
            angle += 360;
        }
        return angle;
    }

    // Update is called once per frame
    void Update()
    {
        if (buttonDown)
        {
            // True whenever the distance differs from the previous frame, so holding still while
            // pressed reads as not dragging.
            if (dragDistance > lastDragDistance || dragDistance < lastDragDistance)
            {
                isDragging = true;
            }
            else
            {
                isDragging = false;
            }
        }
        else
        {
            isDragging = false;
        }

        lastDragDistance = dragDistance;
    }
}
