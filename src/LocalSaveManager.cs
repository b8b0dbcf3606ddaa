using UnityEngine;

/// <summary>
/// The game's saved local values, kept in PlayerPrefs and written out on Save.
/// </summary>
public static class LocalSaveManager
{
	public static bool HasKey(string inKey) { return PlayerPrefs.HasKey(inKey); }
	public static void DeleteKey(string inKey) { PlayerPrefs.DeleteKey(inKey); }
	public static string GetString(string inKey, string inDefault = "") { return PlayerPrefs.GetString(inKey, inDefault); }
	public static void SetString(string inKey, string inValue) { PlayerPrefs.SetString(inKey, inValue); }
	public static int GetInt(string inKey, int inDefault = 0) { return PlayerPrefs.GetInt(inKey, inDefault); }
	public static void SetInt(string inKey, int inValue) { PlayerPrefs.SetInt(inKey, inValue); }
	public static bool GetBool(string inKey, bool inDefault = false) { return PlayerPrefs.GetInt(inKey, inDefault ? 1 : 0) != 0; }
	public static void SetBool(string inKey, bool inValue) { PlayerPrefs.SetInt(inKey, inValue ? 1 : 0); }

	/// <summary>
	/// Writes the values out. inForce writes even when nothing is known to have changed.
	/// </summary>
	public static void Save(bool inForce = false)
	{
		PlayerPrefs.Save();
	}
}
