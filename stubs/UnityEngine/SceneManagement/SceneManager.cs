// Stand-in for the Unity engine's scene management: written from the game's calls, not from the
// engine's source. There is one scene, the start scene; it holds every root object that is not kept
// across loads (DontDestroyOnLoad).
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public GameObject[] GetRootGameObjects()
		{
			return Player.AllObjects().FindAll(g => g.transform.parent == null && !g._dontDestroyOnLoad).ToArray();
		}
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(); }
	}
}
