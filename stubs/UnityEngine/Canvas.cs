// Stand-in for the Unity engine's Canvas: written from the game's calls, not from the engine's
// source. Inert: nothing is drawn; it holds the camera set on it.
namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public Camera worldCamera;
	}
}
