// Stand-in for the Unity engine's Handheld and FullScreenMovieControlMode: written from the game's
// calls, not from the engine's source. Inert: no movie plays; the last request is held.
namespace UnityEngine
{
	public static class Handheld
	{
		/// <summary>The last movie asked for, and how (for a test to read).</summary>
		public static string lastMoviePath { get; private set; }
		public static FullScreenMovieControlMode lastMovieControlMode { get; private set; }

		public static void PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			lastMoviePath = path;
			lastMovieControlMode = controlMode;
		}
	}

	public enum FullScreenMovieControlMode { Full, Hidden }
}
