// Stand-in for the Unity engine's Screen, ScreenOrientation and TouchScreenKeyboard: written from
// the game's calls, not from the engine's source. Inert: there is no display. The size, orientation
// and keyboard state hold what the host or a test sets.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1024;
		public static int height { get; set; } = 768;
		public static float dpi { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3, LandscapeRight = 4 }

	public class TouchScreenKeyboard
	{
		/// <summary>Whether the on-screen keyboard shows: set from outside; the stand-in shows none.</summary>
		public static bool visible { get; set; }
	}
}
