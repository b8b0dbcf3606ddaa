// Stand-in for the Unity engine's UnityEngine.Rendering.ShadowCastingMode: written from the game's
// calls, not from the engine's source. A value a renderer holds; nothing is drawn.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
