/*
 * Shows an on-screen pointer toward a target while that target's box collider is outside the
 * player camera's view. Each MUpdate while tracking tests the collider bounds against the camera
 * frustum. On the frame the target leaves view, the tracker is parented to the right or left
 * holder, tweened in and a sound plays. While the target stays hidden, the pointer is turned
 * toward it each frame. The tween reverses when the target returns to view or tracking stops while
 * it is hidden. With no collider set, the target counts as not visible.
 */
using UnityEngine;
using FENSANOR.NGUI;

public class PeckTracker : ManagedBehaviour {
    public Transform rightHolder;
    public Transform leftHolder;
    public GameObject tracker;
    public Transform pointer;
    [RootSelector("Sound Effect", "AudioChartData", false, false)]
    public string soundID;
    public TweenScale tween;

    private Transform target;
    private BoxCollider targetCollider;

    private Plane[] cameraPlanes;

    public float rotateSpeed = 8.0f;

    /// <summary>
    /// Starts true so that the first tracked frame with the target hidden counts as a change and
    /// reveals the tracker.
    /// </summary>
    private bool visibleLastFrame = true;

    private bool isTracking = false;

    private bool visibleNow;

    public override void MUpdate()
    {
        if (isTracking == true)
        {
            visibleNow = targetIsVisible();
            if (visibleNow == false)
            {
                if (visibleLastFrame == true)
                {
                    revealTracker();
                    rotateToTarget(true);
                }
                else
                {
                    rotateToTarget(true);
                }
            }
            else if (visibleLastFrame == false)
            {
                hideTracker();
            }
            // Updated only while tracking; stopping tracking resets it to the hidden state.
            visibleLastFrame = visibleNow;
        }
    }

    private void rotateToTarget(bool instant)
    {
        if (target != null && Avatar_Local.instance != null)
        {
            // The direction runs from the target to the avatar on the ground plane (x, z); the
            // angle is converted from radians to degrees and applied as a z rotation.
            Vector2 delta = new Vector2(Avatar_Local.instance.transform.position.x - target.position.x, Avatar_Local.instance.transform.position.z - target.position.z);
            float newAngle = (Mathf.Atan2(delta.y, delta.x) * 180 / 3.1415927f);
            Vector3 rotate = new Vector3(0, 0, newAngle);
            if (instant == true)
            {
                pointer.eulerAngles = rotate;
            }
            else
            {
                pointer.eulerAngles = Vector3.Slerp(pointer.eulerAngles, rotate, Time.deltaTime * rotateSpeed);
            }
        }
    }

    private void revealTracker()
    {
        if (target != null)
        {
            // A target to the avatar's right on x docks the tracker in the right holder; equal or
            // smaller x uses the left one.
            if (target.position.x - Avatar_Local.instance.transform.position.x > 0)
            {
                transform.parent = rightHolder;
            }
            else
            {
                transform.parent = leftHolder;
            }
            transform.localPosition = Vector3.zero;
            tween.PlayForward();
            SingletonManagerBase<AudioManager>.instance.PlaySound(soundID);
        }
    }

    private void hideTracker()
    {
        tween.PlayReverse();
        SingletonManagerBase<AudioManager>.instance.PlaySound(soundID);
    }

    private bool targetIsVisible()
    {
        // The frustum planes are recomputed on every call, so camera movement is picked up each
        // frame.
        cameraPlanes = GeometryUtility.CalculateFrustumPlanes(PlayerCamera.instance.cachedCamera);
        if (targetCollider != null)
        {
            if (GeometryUtility.TestPlanesAABB(cameraPlanes, targetCollider.bounds) == true)
            {
                return true;
            }
            return false;
        }
        return false;
    }

    public void setTarget(Transform peck)
    {
        target = peck;
        targetCollider = peck.GetComponent<BoxCollider>();
    }

    public void toggleTracking(bool tracking)
    {
        isTracking = tracking;
        // Only a shown tracker, meaning the last frame was hidden, gets reversed; resetting to
        // true lets the next tracked hidden frame reveal it again.
        if (tracking == false && visibleLastFrame == false)
        {
            hideTracker();
            visibleLastFrame = true;
        }
    }
}
