// Replacement for the PlayerPrefsX script (typed values over PlayerPrefs): written from the game's
// calls, not from the script's source. A string array is kept under its own key as one string:
// the count, a colon, then each entry in base64, comma-separated.
using System;
using System.Text;
using UnityEngine;

/// <summary>Typed values kept in PlayerPrefs, each under the key the caller names.</summary>
public static class PlayerPrefsX
{
	public static void SetStringArray(string key, string[] stringArray)
	{
		string[] encoded = Array.ConvertAll(stringArray, s => Convert.ToBase64String(Encoding.UTF8.GetBytes(s ?? "")));
		PlayerPrefs.SetString(key, stringArray.Length + ":" + string.Join(",", encoded));
	}

	/// <summary>The array saved under key; an empty array when there is none.</summary>
	public static string[] GetStringArray(string key)
	{
		string stored = PlayerPrefs.GetString(key, "");
		int colon = stored.IndexOf(':');
		if (colon < 0 || !int.TryParse(stored.Substring(0, colon), out int count) || count <= 0) return new string[0];
		string[] parts = stored.Substring(colon + 1).Split(',');
		if (parts.Length != count) return new string[0];
		return Array.ConvertAll(parts, p => Encoding.UTF8.GetString(Convert.FromBase64String(p)));
	}
}
