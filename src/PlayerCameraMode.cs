/// <summary>
/// What the player camera does: follow the local player or a given transform (with or without
/// colliding with the level), pan and zoom freely, ease to a stop where it is, or switch off.
/// </summary>
public enum PlayerCameraMode
{
	TargetLocalPlayer,
	TargetLocalPlayerNoCollide,
	TargetTransform,
	TargetTransformNoCollide,
	PanZoom,
	SmoothStop,
	Off
}
