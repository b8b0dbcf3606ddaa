// Stand-in for the Unity engine's UnityEngine.UI.RawImage: written from the game's calls, not from
// the engine's source. Inert: nothing is drawn; it holds the texture set on it.
namespace UnityEngine.UI
{
	public class RawImage : Behaviour
	{
		public Texture texture;
	}
}
