using UnityEngine;

/// <summary>
/// The game's logging front: everything goes through the engine's Debug log.
/// </summary>
public static class Dbg
{
	public static void Log(object inMessage)
	{
		Debug.Log(inMessage);
	}

	public static void LogError(object inMessage, Object inContext)
	{
		Debug.LogError(inMessage, inContext);
	}

	public static void LogWarning(object inMessage)
	{
		Debug.LogWarning(inMessage);
	}

	public static void LogError(object inMessage)
	{
		Debug.LogError(inMessage);
	}

	/// <summary>
	/// A report of something that went wrong in the field; logged as an error.
	/// </summary>
	public static void Report(string inMessage)
	{
		Debug.LogError("Report: " + inMessage);
	}

	public static void DrawLine(Vector3 inStart, Vector3 inEnd, Color inColor)
	{
		Debug.DrawLine(inStart, inEnd, inColor);
	}
}
