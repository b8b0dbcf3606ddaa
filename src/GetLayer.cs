/*
 * Maps the project's named layers to Unity layer indices or one-bit masks. Each public method
 * passes its fixed name to Get, which looks the name up again on every call.
 */
using UnityEngine;

/// <summary>
/// The project's named layers. Each method gives the layer's index, or with inAsMask true its
/// bit in a layer mask (as Physics.Raycast takes).
/// </summary>
public static class GetLayer
{
	/// <summary>
	/// "Default" is Unity's built-in layer 0, so its mask is 1.
	/// </summary>
	public static int DefaultCollision(bool inAsMask) { return Get("Default", inAsMask); }
	public static int WorldCollision(bool inAsMask) { return Get("WorldCollision", inAsMask); }
	public static int TouchCollision(bool inAsMask) { return Get("TouchCollision", inAsMask); }
	public static int TouchCollisionLocal(bool inAsMask) { return Get("TouchCollisionLocal", inAsMask); }
	public static int TouchCollisionPanZoom(bool inAsMask) { return Get("TouchCollisionPanZoom", inAsMask); }
	public static int CameraCollision(bool inAsMask) { return Get("CameraCollision", inAsMask); }
	public static int FadingObject(bool inAsMask) { return Get("FadingObject", inAsMask); }
	public static int DenCollision(bool inAsMask) { return Get("DenCollision", inAsMask); }
	public static int DenItemCollision(bool inAsMask) { return Get("DenItemCollision", inAsMask); }
	public static int PlayerInteract(bool inAsMask) { return Get("PlayerInteract", inAsMask); }
	public static int UI3D(bool inAsMask) { return Get("UI3D", inAsMask); }

	private static int Get(string inLayerName, bool inAsMask)
	{
		int layer = LayerMask.NameToLayer(inLayerName);
		// Layer 8 gives the mask 1 << 8 = 256. An unknown name returns -1 as its index; as a mask,
		// -1 & 31 is 31, giving 1 << 31, the sign bit.
		return inAsMask ? 1 << (layer & 31) : layer;
	}
}
