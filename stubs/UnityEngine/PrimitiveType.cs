// Stand-in for the Unity engine's PrimitiveType: written from the game's calls, not from the
// engine's source. The shape that GameObject.CreatePrimitive is asked for.
namespace UnityEngine
{
	public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }
}
