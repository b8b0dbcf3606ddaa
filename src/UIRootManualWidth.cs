using UnityEngine;

/// <summary>
/// Keeps the UI root at a fixed pixel size and, on screens taller than the accepted ratio, raises
/// its height so the width still fits.
/// </summary>
[RequireComponent(typeof (UIRoot))]
public class UIRootManualWidth : MonoBehaviour
{
    public int manualWidth;
    private Rect _lastPixelRect; //this keeps track of if the size is different
    private Camera _cam;
    private UIRoot _uiRoot;
    public float maxAcceptAspectRatio = 1.67f;

    /// <summary>
    /// Called by Unity when the component is first spawned and enabled.
    /// </summary>
    private void OnEnable()
    {
        UpdateHeight();
    }

    /// <summary>
    /// Camera cached by this component.
    /// </summary>
    private Camera cam
    {
        get
        {
            if (_cam == null)
            {
                _cam = GetComponentInChildren<Camera>();
            }
            return _cam;
        }
    }

    private UIRoot uiRoot
    {
        get
        {
            if (_uiRoot == null)
            {
                _uiRoot = GetComponentInChildren<UIRoot>();
            }
            return _uiRoot;
        }
    }

    /// <summary>
    /// Updtes the height of the UIRoot based on an aspect ratio at which
    /// devices are actually out of scale. This reduces things on the x-axis
    /// and increases on the y-axis so that we can treat the bottom of the 
    /// screen as a hard stop and the top of the window as something that can be
    /// occluded while still looking normal.
    /// 
    /// This fixes horizontal clipping and elongated vertical stretch on taller peoples
    /// phones.
    /// </summary>
    private void UpdateHeight()
    {
        // Skips all work while the camera rect is unchanged, so repeated calls cost nothing until
        // the screen size changes.
        if (cam.pixelRect == _lastPixelRect)
        {
            return;
        }
        _lastPixelRect = cam.pixelRect;

        // Manual height only takes effect under fixed-size scaling, so the style is forced first.
        if (uiRoot.scalingStyle != UIRoot.Scaling.FixedSize)
        {
            uiRoot.scalingStyle = UIRoot.Scaling.FixedSize;
        }

        // Height over width, so a portrait 1080x2160 screen gives 2.0.
        float aspectRatio = cam.pixelHeight / (float) cam.pixelWidth;

        // At or below the limit the existing manual height is left as it is.
        if (aspectRatio > maxAcceptAspectRatio)
        {
            //this modifier is all that is required to get the ratio back onscreen
            var additionalHeight = (int) (manualWidth*aspectRatio);
            if (uiRoot.manualHeight != additionalHeight)
            {
                uiRoot.manualHeight = additionalHeight;
            }
        }
    }
}
