// Stand-in for the Unity engine's PlayerPrefs: written from the game's calls, not from the engine's
// source. Kept in a file under Application.persistentDataPath, one "key<TAB>kind<TAB>value" a line.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values;
		static string _loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (_values != null && _loadedFrom == FilePath) return _values;
				_loadedFrom = FilePath;
				_values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) _values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
					}
				return _values;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(CultureInfo.InvariantCulture); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		/// <summary>
		/// A value stored by SetString or SetFloat is parsed here too if it reads as an int,
		/// whereas Unity keeps each key's type and gives the default when the key holds another
		/// type.
		/// </summary>
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : defaultValue; }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", CultureInfo.InvariantCulture); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out string v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : defaultValue; }

		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values) lines.Add(Escape(pair.Key) + "\t" + Escape(pair.Value));
			File.WriteAllLines(FilePath, lines);
		}
	}
}
