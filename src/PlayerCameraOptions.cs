using UnityEngine;

public class PlayerCameraOptions : MonoBehaviour 
{
	public string	optionsName;
	
	public float	minZoomLevel;
	public float	maxZoomLevel;
	
	/// <summary>
	/// Both height comments are inherited as written; keyboardHeight is used instead of height
	/// while the chat keyboard is open.
	/// </summary>
	public float	height;					// Height from HipPivot to camera.
	public float	keyboardHeight;			// Height from HipPivot to camera.
	public float	rotation;				// Angle around the Y axis (degrees)
	public float	tilt;					// Downward angle over the ground (degrees)
	public float	distance;				// Distance from HipPivot to camera.

	/// <summary>
	/// Tilt is interpolated from minTilt at minimum zoom to maxTilt at maximum zoom in follow
	/// modes; the plain tilt is used only in pan-zoom.
	/// </summary>
	public float    minTilt;                // Min downward angle over the ground (degrees)
	public float	maxTilt;                // Max downward angle over the ground (degrees)
}
