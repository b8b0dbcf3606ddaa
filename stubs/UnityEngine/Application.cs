// Stand-in for the Unity engine's Application and its enums: written from the game's calls, not
// from the engine's source. persistentDataPath is a folder that the start or a test sets.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");

		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(_persistentDataPath); return _persistentDataPath; }
			// Unity's persistentDataPath has no setter; here the start or a test picks the folder.
			set { _persistentDataPath = value; }
		}
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string temporaryCachePath { get { return Path.Combine(persistentDataPath, "cache"); } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
		/// <summary>
		/// Fixed false; Unity gives true when run in the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string version { get; set; } = "1.0";
		public static string identifier { get; set; } = "com.example.game";
		public static string unityVersion { get { return "stand-in"; } }
		/// <summary>
		/// Starts at 30; Unity starts at -1, the platform's own rate.
		/// </summary>
		public static int targetFrameRate { get; set; } = 30;
		public static bool runInBackground { get; set; }

		/// <summary>The last URL the game asked to open; the stand-in has no browser.</summary>
		public static string lastOpenedURL { get; private set; }
		public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// Only logs; Unity's Quit ends the player.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
		Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish,
		Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = 18
	}
}
