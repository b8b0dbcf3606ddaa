// Stand-in for the Unity engine's Resources and its placeholder assets: written from the game's
// calls, not from the engine's source. No assets ship: loading a prefab named N gives a blank
// placeholder, a GameObject named N carrying the game's MonoBehaviour class named N where one exists,
// whose serialized component and GameObject fields hold blank child placeholders of their type
// (arrays and lists empty, serializable classes new, as the engine deserializes them).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(GameObject)); }
		public static Object Load(string path, Type type)
		{
			string key = type.Name + ":" + path;
			if (_loaded.TryGetValue(key, out Object found) && found != null) return found;
			Object asset = Placeholder.Asset(path, type);
			_loaded[key] = asset;
			return asset;
		}
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	/// <summary>Makes the blank placeholder assets that stand in for the art and prefabs.</summary>
	public static class Placeholder
	{
		const int Depth = 3;

		public static Object Asset(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(GameObject) || type == typeof(Object)) return Prefab(name);
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = Prefab(name);
				Component c = prefab.GetComponent(type);
				if (c == null)
				{
					c = prefab.AddComponent(type);
					foreach (Component added in prefab._components.ToArray()) if (added is MonoBehaviour) Fill(added, Depth);
				}
				return c;
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			return asset;
		}

		/// <summary>A prefab asset named name: kept out of the scene until it is instantiated.</summary>
		public static GameObject Prefab(string name)
		{
			GameObject g = new GameObject(name);
			g._isAsset = true;
			Type behaviour = FindBehaviour(name);
			if (behaviour != null) g.AddComponent(behaviour);
			foreach (Component c in g._components.ToArray()) if (c is MonoBehaviour) Fill(c, Depth);
			return g;
		}

		static Type FindBehaviour(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.IsDynamic) continue;
				Type t;
				try { t = Array.Find(a.GetTypes(), x => x.Name == name && typeof(MonoBehaviour).IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition); }
				catch (ReflectionTypeLoadException) { continue; }
				if (t != null) return t;
			}
			return null;
		}

		/// <summary>Whether the engine serializes values of this type: primitives, strings, enums, engine objects, value types and [Serializable] classes.</summary>
		static bool Serializable(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || t.IsSerializable;
		}

		/// <summary>Gives each empty serialized component or GameObject field a blank child of its type, or the
		/// placeholder's own component of that type where it or a parent has one, as a prefab refers to itself.</summary>
		static void Fill(Component c, int depth)
		{
			if (depth <= 0) return;
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || f.IsNotSerialized || f.IsInitOnly) continue;
					object value = f.GetValue(c);
					if (value is Object existing && existing != null) continue;
					Type ft = f.FieldType;
					if (value == null && ft.IsArray && Serializable(ft.GetElementType())) { f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
					if (value == null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Serializable(ft.GetGenericArguments()[0])) { f.SetValue(c, Activator.CreateInstance(ft)); continue; }
					if (value == null && ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string) && ft.GetConstructor(Type.EmptyTypes) != null) { f.SetValue(c, Activator.CreateInstance(ft)); continue; }
					Component ancestor = null;
					if (typeof(Component).IsAssignableFrom(ft) && ft != typeof(Transform))
						for (Transform up = c.transform; up != null && ancestor == null; up = up.parent) ancestor = up.gameObject.GetComponent(ft);
					if (ancestor != null) { f.SetValue(c, ancestor); continue; }
					GameObject child;
					if (ft == typeof(GameObject)) child = new GameObject(f.Name);
					else if (ft == typeof(Transform)) child = new GameObject(f.Name);
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.IsGenericTypeDefinition) child = new GameObject(f.Name);
					else continue;
					child.transform.SetParent(c.transform, false);
					if (ft == typeof(GameObject)) f.SetValue(c, child);
					else if (ft == typeof(Transform)) f.SetValue(c, child.transform);
					else
					{
						Component added = child.AddComponent(ft);
						f.SetValue(c, added);
						Fill(added, depth - 1);
					}
				}
			}
		}
	}
}
