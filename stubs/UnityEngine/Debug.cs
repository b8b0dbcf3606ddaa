// Stand-in for the Unity engine's Debug: written from the game's calls, not from the engine's
// source. The log goes to the player's output (standard output), as the host shows it.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Where the log is written; the host and the tests may point it elsewhere.</summary>
		public static TextWriter output = Console.Out;
		public static event Action<string, LogType> logMessageReceived;

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			output.WriteLine((type == LogType.Log ? "" : "[" + type + "] ") + text);
			logMessageReceived?.Invoke(text, type);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static bool isDebugBuild { get { return false; } }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }
}
