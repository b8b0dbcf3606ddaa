// Stand-in for the Unity engine's AssetBundle and Caching: written from the game's calls, not from
// the engine's source. There are no real bundles: a bundle is made from a file's bytes that list its
// asset names as text, one name a line, each followed by its prefab data, if any, in lines indented
// below it; loading one of those names gives the placeholder asset of that name, filled with its data
// (see Placeholder in Resources.cs for the form). Bytes that are not such a list (empty, or holding a
// NUL byte) make no bundle, as a bundle that cannot be read.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly string[] _names;
		readonly Dictionary<string, List<string>> _data;
		readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		AssetBundle(string[] names, Dictionary<string, List<string>> data) { _names = names; _data = data; name = ""; }

		/// <summary>The bundle that the bytes list, or null when they list no names.</summary>
		public static AssetBundle LoadFromMemory(byte[] binary)
		{
			if (binary == null || binary.Length == 0 || Array.IndexOf(binary, (byte)0) >= 0) return null;
			List<string> names = new List<string>();
			Dictionary<string, List<string>> data = new Dictionary<string, List<string>>();
			foreach (string line in Encoding.UTF8.GetString(binary).TrimStart('\uFEFF').Split('\n'))
			{
				string n = line.Trim();
				if (n.Length == 0) continue;
				if (!char.IsWhiteSpace(line[0])) names.Add(n);
				else if (names.Count > 0)
				{
					if (!data.ContainsKey(names[names.Count - 1])) data[names[names.Count - 1]] = new List<string>();
					data[names[names.Count - 1]].Add(n);
				}
			}
			return names.Count == 0 ? null : new AssetBundle(names.ToArray(), data);
		}

		public string[] GetAllAssetNames() { return (string[])_names.Clone(); }

		/// <summary>The listed name that name stands for: the whole name, or its file name with or without the extension (any case).</summary>
		string Find(string name)
		{
			if (name == null) return null;
			foreach (string n in _names)
				if (string.Equals(n, name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileName(n), name, StringComparison.OrdinalIgnoreCase)
					|| string.Equals(Path.GetFileNameWithoutExtension(n), name, StringComparison.OrdinalIgnoreCase)) return n;
			return null;
		}

		/// <summary>The prefab data of the listed asset that name stands for; else the Resources prefab's of that name; null when there is none.</summary>
		List<string> Data(string name)
		{
			string listed = Find(name);
			if (listed == null) return Placeholder.ResourceData(name);
			return _data.TryGetValue(listed, out List<string> lines) ? lines : null;
		}

		public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		/// <summary>The placeholder asset of the listed name (path and extension left off), the same object each time; null for a name not listed.</summary>
		public Object LoadAsset(string name, Type type)
		{
			if (_destroyed) return null;
			string listed = Find(name);
			if (listed == null) return null;
			string key = type.FullName + ":" + listed;
			if (_loaded.TryGetValue(key, out Object found) && found != null) return found;
			string dir = Path.GetDirectoryName(listed);
			string path = string.IsNullOrEmpty(dir) ? Path.GetFileNameWithoutExtension(listed) : dir.Replace('\\', '/') + "/" + Path.GetFileNameWithoutExtension(listed);
			Object asset = Placeholder.Asset(path, type, Data(listed), Data);
			_loaded[key] = asset;
			return asset;
		}

		/// <summary>Unloads the bundle; with true, the assets loaded from it are destroyed too.</summary>
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object o in _loaded.Values) if (o != null) DestroyImmediate(o, true);
			_loaded.Clear();
			_destroyed = true;
		}
	}

	public static class Caching
	{
		/// <summary>The cache is always ready.</summary>
		public static bool ready { get { return true; } }
	}
}
