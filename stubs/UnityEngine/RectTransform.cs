// Stand-in for the Unity engine's RectTransform: written from the game's calls, not from the
// engine's source. It holds the anchored position set on it.
namespace UnityEngine
{
	public class RectTransform : Transform
	{
		public Vector3 anchoredPosition3D = Vector3.zero;
	}
}
