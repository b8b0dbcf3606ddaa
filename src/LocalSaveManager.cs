using UnityEngine;

/// <summary>
/// The game's saved local values, kept in PlayerPrefs. A per-user value is kept under the logged-in
/// user's name, and with no user under the plain key; inSaveNow writes the values out at once.
/// </summary>
public static class LocalSaveManager
{
	private static string Key(string inKey, bool inPerUser)
	{
		return inPerUser && !string.IsNullOrEmpty(UserInfo.Me.UserName) ? UserInfo.Me.UserName + "." + inKey : inKey;
	}

	private static void Saved(bool inSaveNow)
	{
		if (inSaveNow)
		{
			Save(true);
		}
	}

	public static bool HasKey(string inKey, bool inPerUser = false) { return PlayerPrefs.HasKey(Key(inKey, inPerUser)); }
	public static void DeleteKey(string inKey, bool inPerUser = false) { PlayerPrefs.DeleteKey(Key(inKey, inPerUser)); }
	public static string GetString(string inKey, bool inPerUser) { return GetString(inKey, string.Empty, inPerUser); }
	public static string GetString(string inKey, string inDefault = "", bool inPerUser = false) { return PlayerPrefs.GetString(Key(inKey, inPerUser), inDefault); }
	public static void SetString(string inKey, string inValue, bool inPerUser = false, bool inSaveNow = false) { PlayerPrefs.SetString(Key(inKey, inPerUser), inValue); Saved(inSaveNow); }
	public static int GetInt(string inKey, int inDefault = 0, bool inPerUser = false) { return PlayerPrefs.GetInt(Key(inKey, inPerUser), inDefault); }
	public static void SetInt(string inKey, int inValue, bool inPerUser = false, bool inSaveNow = false) { PlayerPrefs.SetInt(Key(inKey, inPerUser), inValue); Saved(inSaveNow); }
	public static bool GetBool(string inKey, bool inDefault = false, bool inPerUser = false) { return PlayerPrefs.GetInt(Key(inKey, inPerUser), inDefault ? 1 : 0) != 0; }
	public static void SetBool(string inKey, bool inValue, bool inPerUser = false, bool inSaveNow = false) { PlayerPrefs.SetInt(Key(inKey, inPerUser), inValue ? 1 : 0); Saved(inSaveNow); }

	/// <summary>
	/// Writes the values out. inForce writes even when nothing is known to have changed.
	/// </summary>
	public static void Save(bool inForce = false)
	{
		PlayerPrefs.Save();
	}
}
