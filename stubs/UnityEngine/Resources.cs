// Stand-in for the Unity engine's Resources and its placeholder assets: written from the game's
// calls, not from the engine's source. No art or prefab ships. Loading a prefab named N gives a
// placeholder: a GameObject named N carrying the game's MonoBehaviour class named N where one exists,
// its serialized fields filled as the engine deserializes them. A component or GameObject field holds
// a blank child of its type, named like the field, or the placeholder's own component of that type
// where it or a parent has one, as a prefab refers to itself; the fields of [Serializable] classes and
// structs are filled alike (a nested one's child is named outer.field); arrays and lists are empty;
// art (textures, sounds, meshes) stays null. Two rules of real prefabs:
// - a field typed as a window (UIWindow or a subclass) never holds the window it is on: it holds a
//   sub-window of its own, a closed (inactive) child;
// - a template, a GameObject or component field whose name holds "prefab" or "template" (any case),
//   holds a separate prefab asset, never a live child: the placeholder named like the field's class
//   (like the field, for a GameObject), one asset for each name.
// A blank placeholder is filled three levels deep; one with data is filled fully. A data asset (a
// ScriptableObject) is made blank, then given the values of its data's field lines.
//
// Prefab data: what a real prefab holds that a blank lacks. A bundled asset's data is its lines
// indented (tab) under its name in its bundle file in content/; a Resources prefab's data is the file
// src/Resources/<path>.txt, copied beside the game's assembly. The lines, applied in order:
//   + Type                         add component Type on the asset
//   + Type @ child/path            add component Type on the named child (made if missing)
//   field = value                  a value: number, string (rest of the line), bool, enum name, content ID
//                                  (the last name may be a settable property, e.g. a label's text);
//                                  "none" leaves an object field empty (None in the prefab: no blank fills it);
//                                  another name gives an engine object field (a clip) a blank asset of that name
//   field[] = N                    list/array length N, each item a filled placeholder
//   field[2].sub = value           an item's (or a nested serializable's / a component field's) field, or
//                                  property on the way (a sub-window left open: sub.gameObject.active = true)
//   field : ConcreteType           an abstract or base-typed field holds a child of this concrete type
//   field -> child/path            refers to the object of this prefab at child/path (its component of the field's type);
//                                  "." is the asset itself (e.g. a tween's onFinished[0]._target)
//   field => AssetName             refers to a separate prefab asset (a template), with its own data: under
//                                  AssetName in the same bundle, else in src/Resources/AssetName.txt
//   Type:field... = value          the same on another component Type of the asset (default: the asset's main
//                                  component, the class named like the asset, else the first one added by +)
//   child/path:Type.field = value  the same on component Type of a named child
//   # comment
// Child paths go from the asset down, '/' between names; a filled field's child is named as above (a
// list item's field[i]), so data reaches it by that name. A named child is made if missing, and so is
// its component of the type needed (a window added on a child is closed). Types are found by simple
// name. A line naming no such field or type throws a FormatException that quotes it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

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
			Object asset = Placeholder.Asset(path, type, Placeholder.ResourceData(path), Placeholder.ResourceData);
			_loaded[key] = asset;
			return asset;
		}
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	/// <summary>Makes the placeholder assets that stand in for the art and prefabs, filled with their data.</summary>
	public static class Placeholder
	{
		const int Depth = 3;
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		static readonly Dictionary<string, GameObject> _templates = new Dictionary<string, GameObject>();

		/// <summary>The data lines of the Resources prefab at path, shipped beside the game's code; null when it has none.</summary>
		public static List<string> ResourceData(string path)
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? new List<string>(File.ReadAllLines(file)) : null;
		}

		/// <summary>The asset at path of the given type, made with its data (null: blank); dataOf gives another asset's data by name.</summary>
		public static Object Asset(string path, Type type, List<string> data, Func<string, List<string>> dataOf)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(GameObject) || type == typeof(Object)) return Prefab(name, data, dataOf);
			if (typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = Prefab(name, data, dataOf);
				Component c = prefab.GetComponent(type);
				if (c == null)
				{
					c = prefab.AddComponent(type);
					new Build(prefab, data != null, dataOf).FillTree();
				}
				return c;
			}
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			// A data asset (a ScriptableObject) takes the values, list lengths and items of its data.
			if (data != null) new Build(null, true, dataOf) { _dataAsset = asset }.Apply(data);
			return asset;
		}

		/// <summary>A prefab asset named name, with its data (null: blank): kept out of the scene until it is instantiated.</summary>
		public static GameObject Prefab(string name, List<string> data = null, Func<string, List<string>> dataOf = null)
		{
			GameObject g = Root(name);
			Complete(g, data, dataOf);
			return g;
		}

		/// <summary>The template asset named name: one for each name, made with its data.</summary>
		static GameObject Template(string name, Func<string, List<string>> dataOf)
		{
			if (_templates.TryGetValue(name, out GameObject found) && found != null) return found;
			GameObject g = Root(name);
			_templates[name] = g;
			Complete(g, dataOf(name), dataOf);
			return g;
		}

		static GameObject Root(string name)
		{
			GameObject g = new GameObject(name);
			g._isAsset = true;
			Type behaviour = FindType(name, typeof(MonoBehaviour));
			if (behaviour != null) g.AddComponent(behaviour);
			return g;
		}

		static void Complete(GameObject g, List<string> data, Func<string, List<string>> dataOf)
		{
			Build build = new Build(g, data != null, dataOf ?? ResourceData);
			if (data != null) build.Apply(data);
			build.FillTree();
		}

		/// <summary>The non-abstract type of that simple name derived from kind, in any loaded assembly; null when there is none.</summary>
		static Type FindType(string name, Type kind)
		{
			string key = kind.Name + ":" + name;
			if (_types.TryGetValue(key, out Type found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.IsDynamic) continue;
				try { found = Array.Find(a.GetTypes(), x => x.Name == name && kind.IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition); }
				catch (ReflectionTypeLoadException) { continue; }
				if (found != null) break;
			}
			return _types[key] = found;
		}

		/// <summary>Whether the engine serializes values of this type: primitives, strings, enums, engine objects, value types and [Serializable] classes.</summary>
		static bool Serializable(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t) || t.IsSerializable;
		}

		/// <summary>Whether t is one of the game's [Serializable] classes or structs, whose fields the engine fills and copies.</summary>
		internal static bool SerializedClass(Type t)
		{
			string space = t.Namespace ?? "";
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && !t.IsAbstract && !t.IsArray
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !space.StartsWith("System") && !space.StartsWith("UnityEngine");
		}

		/// <summary>A new value of a serializable class, as the engine makes one: by its parameterless constructor, else uninitialized.</summary>
		internal static object New(Type t)
		{
			return t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		/// <summary>Whether the engine serializes the field: public or [SerializeField], not [NonSerialized] nor readonly.</summary>
		internal static bool Serialized(FieldInfo f)
		{
			return (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly;
		}

		static bool IsWindow(Type t)
		{
			for (; t != null; t = t.BaseType) if (t.Name == "UIWindow") return true;
			return false;
		}

		static bool IsTemplate(string field)
		{
			return field.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0 || field.IndexOf("template", StringComparison.OrdinalIgnoreCase) >= 0;
		}

		/// <summary>The child at path under parent, each missing one made.</summary>
		static GameObject Child(Transform parent, string path)
		{
			foreach (string name in path.Split('/'))
			{
				Transform next = parent._children.Find(c => c.name == name);
				if (next == null)
				{
					next = new GameObject(name).transform;
					next.SetParent(parent, false);
				}
				parent = next;
			}
			return parent.gameObject;
		}

		/// <summary>The object g stands for in a field of the type: g, its transform, or its component of the type (added when missing; a window added closed).</summary>
		static object Of(GameObject g, Type type)
		{
			if (type == typeof(GameObject)) return g;
			Component c = g.GetComponent(type);
			if (c != null) return c;
			if (IsWindow(type) && g.transform.parent != null) g.SetActive(false);
			return g.AddComponent(type);
		}

		/// <summary>Fills one asset: applies its data, then fills its empty serialized fields.</summary>
		class Build
		{
			readonly GameObject _asset;
			readonly bool _full;
			readonly Func<string, List<string>> _dataOf;
			readonly HashSet<Component> _filled = new HashSet<Component>();
			readonly List<Type> _nesting = new List<Type>();
			readonly HashSet<(Component, string)> _none = new HashSet<(Component, string)>();
			Component _main;
			internal Object _dataAsset;

			public Build(GameObject asset, bool full, Func<string, List<string>> dataOf)
			{
				_asset = asset;
				_full = full;
				_dataOf = dataOf ?? ResourceData;
				_main = asset?._components.Find(c => c is MonoBehaviour && c.GetType().Name == asset.name);
			}

			public void FillTree()
			{
				foreach (Component c in _asset._components.ToArray()) if (c is MonoBehaviour) Fill(c, _full ? int.MaxValue : Depth);
				if (!_full) return;
				foreach (Transform t in _asset.GetComponentsInChildren<Transform>(true))
					foreach (Component c in t.gameObject._components.ToArray()) if (!(c is Transform)) Fill(c, int.MaxValue);
			}

			void Fill(Component c, int depth)
			{
				if (depth <= 0 || !_filled.Add(c)) return;
				FillFields(c, c, "", depth);
			}

			void FillFields(object obj, Component owner, string prefix, int depth)
			{
				for (Type t = obj.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Declared))
					{
						if (!Serialized(f) || _none.Contains((owner, prefix + f.Name))) continue;
						object value = f.GetValue(obj);
						object filled = Value(value, f.FieldType, owner, prefix + f.Name, f.Name, false, depth);
						if (filled != value || f.FieldType.IsValueType) f.SetValue(obj, filled);
					}
			}

			/// <summary>The filled value of a field (or item, named name) of the type: an empty one made, a filled one filled inside.</summary>
			object Value(object value, Type type, Component owner, string name, string field, bool item, int depth)
			{
				bool list = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
				if (type.IsArray || list)
				{
					Type e = list ? type.GetGenericArguments()[0] : type.GetElementType();
					if (!Serializable(e)) return value;
					IList items = (IList)value ?? (list ? (IList)Activator.CreateInstance(type) : Array.CreateInstance(e, 0));
					for (int i = 0; i < items.Count; i++) items[i] = Value(items[i], e, owner, name + "[" + i + "]", field, true, depth);
					return items;
				}
				if (typeof(Object).IsAssignableFrom(type))
				{
					if (value is Object existing && existing != null) return value;
					object made = Make(type, owner, name, field, item);
					if (made is Component added && added.transform.root == _asset.transform) Fill(added, depth - 1);
					return made ?? value;
				}
				if (!SerializedClass(type) || _nesting.Contains(type)) return value;
				if (value == null) value = New(type);
				_nesting.Add(type);
				FillFields(value, owner, name + ".", depth);
				_nesting.Remove(type);
				return value;
			}

			/// <summary>What an empty field of the type holds: a template asset, the owner's or a parent's component, or a child named name.</summary>
			object Make(Type type, Component owner, string name, string field, bool item)
			{
				bool component = typeof(Component).IsAssignableFrom(type);
				if (component && !item && type != typeof(Transform) && !IsTemplate(field))
					for (Transform up = owner.transform; up != null; up = up.parent)
					{
						Component found = up == owner.transform && IsWindow(type) ? null : up.gameObject.GetComponent(type);
						if (found != null) return found;
					}
				if (type != typeof(GameObject) && !(component && !type.IsAbstract && !type.IsGenericTypeDefinition)) return null;
				if (IsTemplate(field)) return Of(Template(component ? type.Name : field, _dataOf), type);
				return Of(Child(owner.transform, name), type);
			}

			public void Apply(List<string> lines)
			{
				foreach (string raw in lines)
				{
					string line = raw.Trim();
					if (line.Length == 0 || line[0] == '#') continue;
					try { Line(line); }
					catch (Exception e) { throw new FormatException("Prefab data of " + ((Object)_asset ?? _dataAsset).name + ", line \"" + line + "\": " + (e.InnerException ?? e).Message, e); }
				}
			}

			void Line(string line)
			{
				if (line[0] == '+')
				{
					string[] parts = line.Substring(1).Split('@');
					Component added = (Component)Of(parts.Length > 1 ? Child(_asset.transform, parts[1].Trim()) : _asset, TypeOf(parts[0].Trim()));
					if (parts.Length == 1 && _main == null) _main = added;
					return;
				}
				string lhs = Word(ref line), op = Word(ref line);
				if (_dataAsset != null) { Set(_dataAsset, null, "", lhs.Split('.'), 0, op, line.Trim()); return; }
				Component target = _main;
				int colon = lhs.IndexOf(':');
				if (colon >= 0)
				{
					string before = lhs.Substring(0, colon);
					lhs = lhs.Substring(colon + 1);
					int dot = lhs.IndexOf('.');
					Type onChild = dot > 0 ? FindType(lhs.Substring(0, dot), typeof(Component)) : null;
					if (onChild != null) lhs = lhs.Substring(dot + 1);
					target = (Component)(onChild != null ? Of(Child(_asset.transform, before), onChild) : Of(_asset, TypeOf(before)));
				}
				if (target == null) throw new FormatException("the asset has no main component");
				Set(target, target, "", lhs.Split('.'), 0, op, line.Trim());
			}

			static string Word(ref string line)
			{
				line = line.TrimStart();
				int end = line.IndexOfAny(new[] { ' ', '\t' });
				string word = end < 0 ? line : line.Substring(0, end);
				line = end < 0 ? "" : line.Substring(end);
				return word;
			}

			static Type TypeOf(string name)
			{
				return FindType(name, typeof(Component)) ?? throw new FormatException("no component type " + name);
			}

			/// <summary>Carries out op on the field that segs[i..] name inside obj; children are made under owner, named from prefix.</summary>
			void Set(object obj, Component owner, string prefix, string[] segs, int i, string op, string value)
			{
				string seg = segs[i];
				int bracket = seg.IndexOf('[');
				string name = bracket < 0 ? seg : seg.Substring(0, bracket);
				FieldInfo f = null;
				for (Type t = obj.GetType(); t != null && f == null; t = t.BaseType) f = t.GetField(name, Declared);
				bool last = i == segs.Length - 1;
				PropertyInfo p = f == null && (!last || op == "=") ? obj.GetType().GetProperty(name) : null;
				if (p != null && !last) { Set(p.GetValue(obj), owner, prefix + name + ".", segs, i + 1, op, value); return; }
				if (p != null && p.CanWrite) { p.SetValue(obj, Assign(p.PropertyType, op, value, owner, prefix + name, name, false)); return; }
				if (f == null || !Serialized(f)) throw new FormatException(obj.GetType().Name + " has no serialized field " + name);
				if (last && bracket < 0 && op == "=" && value == "none" && typeof(Object).IsAssignableFrom(f.FieldType))
				{
					f.SetValue(obj, null);
					_none.Add((owner, prefix + name));
					return;
				}
				if (bracket < 0)
				{
					f.SetValue(obj, last ? Assign(f.FieldType, op, value, owner, prefix + name, name, false) : Into(f.GetValue(obj), f.FieldType, owner, prefix + name, name, false, segs, i, op, value));
					return;
				}
				Type type = f.FieldType;
				Type e = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				string index = seg.Substring(bracket + 1, seg.Length - bracket - 2);
				if (index.Length == 0)
				{
					int count = int.Parse(value, CultureInfo.InvariantCulture);
					IList items = type.IsArray ? Array.CreateInstance(e, count) : (IList)Activator.CreateInstance(type);
					while (items.Count < count) items.Add(e.IsValueType ? Activator.CreateInstance(e) : null);
					f.SetValue(obj, items);
					return;
				}
				int at = int.Parse(index, CultureInfo.InvariantCulture);
				IList list = (IList)f.GetValue(obj);
				string itemName = prefix + name + "[" + at + "]";
				list[at] = last ? Assign(e, op, value, owner, itemName, name, true) : Into(list[at], e, owner, itemName, name, true, segs, i, op, value);
			}

			/// <summary>Goes on along the path inside a field's value (made first when empty) and gives the value back.</summary>
			object Into(object v, Type type, Component owner, string name, string field, bool item, string[] segs, int i, string op, string value)
			{
				if (v == null || v is Object o && o == null) v = typeof(Object).IsAssignableFrom(type) ? Make(type, owner, name, field, item) : New(type);
				if (v == null) throw new FormatException("no placeholder of " + type.Name + " for " + name);
				if (v is Component c) Set(c, c, "", segs, i + 1, op, value);
				else Set(v, owner, name + ".", segs, i + 1, op, value);
				return v;
			}

			/// <summary>The value that op gives a field (or item, named name) of the type.</summary>
			object Assign(Type type, string op, string value, Component owner, string name, string field, bool item)
			{
				switch (op)
				{
					case "=":
						if (type == typeof(string)) return value;
						if (typeof(Object).IsAssignableFrom(type)) return Asset(value, type, null, _dataOf);
						if (type.IsEnum) return Enum.Parse(type, value);
						return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
					case ":": return Of(Child(owner.transform, name), TypeOf(value));
					case "->": return Of(value == "." ? _asset : Child(_asset.transform, value), type);
					case "=>": return Of(Template(value, _dataOf), type);
				}
				throw new FormatException("no operator " + op);
			}
		}
	}
}
