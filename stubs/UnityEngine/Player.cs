// Stand-in for the Unity player's main loop: not an engine API the game calls, but the one frame
// step that the host and the tests call. It runs the messages found by reflection (one FixedUpdate
// a frame, the mouse messages of a host's tap, OnPostRender to the behaviours of each camera after
// the frame), the coroutines, the invokes and the end-of-frame destroys, and advances Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Player
	{
		internal class Invocation
		{
			public readonly string method; public float at; public readonly float repeat;
			public Invocation(string method, float at, float repeat) { this.method = method; this.at = at; this.repeat = repeat; }
		}

		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> _destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

		/// <summary>The default frame length of a step.</summary>
		public const float FrameTime = 1f / 30f;

		internal static void Register(GameObject g) { _objects.Add(g); }
		internal static List<GameObject> AllObjects() { return _objects.FindAll(g => !g._destroyed && !g.transform.root.gameObject._isAsset); }

		/// <summary>Runs one frame: Start, FixedUpdate, the mouse messages, Update, invokes, coroutines, LateUpdate, OnPostRender, the end of the frame, the destroys.</summary>
		public static void Step(float deltaTime = FrameTime)
		{
			Time.Advance(deltaTime);
			List<MonoBehaviour> live = Behaviours();
			foreach (MonoBehaviour b in live)
				if (!b._started && b.isActiveAndEnabled && !b._destroyed) { b._started = true; Call(b, "Start"); }
			// Exactly one FixedUpdate runs per Step whatever deltaTime is, whereas Unity runs
			// FixedUpdate zero or more times a frame to keep pace with Time.fixedDeltaTime.
			foreach (MonoBehaviour b in live)
				if (b._started && b.isActiveAndEnabled && !b._destroyed) Call(b, "FixedUpdate");
			Physics.SendMouseEvents();
			foreach (MonoBehaviour b in live)
				if (b._started && b.isActiveAndEnabled && !b._destroyed) Call(b, "Update");
			foreach (MonoBehaviour b in live)
			{
				if (b._destroyed || !b.gameObject.activeInHierarchy) continue;
				foreach (Invocation i in b._invokes.ToArray())
				{
					if (i.at > Time.time || !b._invokes.Contains(i)) continue;
					if (i.repeat > 0) i.at += i.repeat; else b._invokes.Remove(i);
					if (b.isActiveAndEnabled || i.repeat <= 0) CallMessage(b, i.method, null);
				}
			}
			RunCoroutines(live, false);
			foreach (MonoBehaviour b in live)
				if (b._started && b.isActiveAndEnabled && !b._destroyed) Call(b, "LateUpdate");
			foreach (MonoBehaviour b in live)
			{
				if (!b.isActiveAndEnabled || b._destroyed || FindMethod(b.GetType(), "OnPostRender", 0) == null) continue;
				Camera camera = b.GetComponent<Camera>();
				if (camera != null && camera.enabled) Call(b, "OnPostRender");
			}
			RunCoroutines(live, true);
			foreach (KeyValuePair<Object, float> d in _destroys.ToArray())
			{
				if (d.Value > Time.time) continue;
				_destroys.Remove(d);
				if (!d.Key._destroyed) DestroyNow(d.Key);
			}
		}

		/// <summary>Steps frames until the given seconds of game time have passed.</summary>
		public static void Run(float seconds)
		{
			float end = Time.time + seconds;
			while (Time.time < end) Step();
		}

		/// <summary>Destroys every object and sets Time back to zero, as a new start of the player.</summary>
		public static void Reset()
		{
			foreach (GameObject g in AllObjects()) if (g.transform.parent == null) DestroyNow(g);
			_objects.Clear();
			_destroys.Clear();
			Time.Reset();
			Input.ResetInputAxes();
			Physics.touched.Clear();
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in _objects.ToArray())
				if (!g._destroyed) foreach (Component c in g._components) if (c is MonoBehaviour mb) list.Add(mb);
			return list;
		}

		static void RunCoroutines(List<MonoBehaviour> live, bool endOfFrame)
		{
			foreach (MonoBehaviour b in live)
			{
				if (b._destroyed || !b.gameObject.activeInHierarchy) continue;
				foreach (Coroutine c in b._coroutines.ToArray()) if (!c.done) c.Advance(endOfFrame);
				b._coroutines.RemoveAll(c => c.done);
			}
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			_destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed) return;
			if (obj is GameObject g)
			{
				foreach (Transform child in g.transform._children.ToArray()) DestroyNow(child.gameObject);
				bool active = g.activeInHierarchy;
				foreach (Component c in g._components.ToArray()) DestroyComponent(c, active);
				if (g.transform.parent != null) g.transform.parent._children.Remove(g.transform);
				g._destroyed = true;
				_objects.Remove(g);
			}
			else if (obj is Component comp)
			{
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				DestroyComponent(comp, comp.gameObject.activeInHierarchy);
				comp.gameObject._components.Remove(comp);
			}
			else obj._destroyed = true;
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				mb.CancelInvoke();
				if (active && mb.enabled && mb._enabledCalled) { mb._enabledCalled = false; Call(mb, "OnDisable"); }
				if (mb._awake) Call(mb, "OnDestroy");
			}
			c._destroyed = true;
		}

		internal static void Wake(Behaviour b)
		{
			if (!b._awake)
			{
				b._awake = true;
				if (b is MonoBehaviour mb) Call(mb, "Awake");
			}
			if (b.enabled && !b._enabledCalled && b.gameObject.activeInHierarchy && !b._destroyed)
			{
				b._enabledCalled = true;
				if (b is MonoBehaviour mb) Call(mb, "OnEnable");
			}
		}

		internal static void UpdateEnabled(Behaviour b)
		{
			// Enabling a behaviour goes through Wake even when its GameObject is inactive, so
			// Awake runs at once on a behaviour that was never woken; Unity holds Awake back until
			// the GameObject becomes active.
			if (b.enabled) Wake(b);
			else if (b._enabledCalled)
			{
				b._enabledCalled = false;
				if (b is MonoBehaviour mb) Call(mb, "OnDisable");
			}
		}

		internal static void ActivationChanged(GameObject g, bool nowActive)
		{
			foreach (Component c in g._components.ToArray())
			{
				if (!(c is Behaviour b) || c._destroyed) continue;
				if (nowActive) Wake(b);
				else
				{
					if (b is MonoBehaviour mb) mb.StopAllCoroutines();
					if (b._enabledCalled) { b._enabledCalled = false; if (b is MonoBehaviour m) Call(m, "OnDisable"); }
				}
			}
			foreach (Transform child in g.transform._children.ToArray())
				if (child.gameObject._activeSelf) ActivationChanged(child.gameObject, nowActive);
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + "." + name + "/" + argCount;
			if (_methods.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argCount) { found = m; break; }
				if (found != null) break;
			}
			_methods[key] = found;
			return found;
		}

		static void Call(MonoBehaviour b, string message) { CallMessage(b, message, null); }

		/// <summary>Calls a message on a behaviour as the engine does; an exception is logged, not thrown.</summary>
		internal static bool CallMessage(MonoBehaviour b, string message, object arg)
		{
			MethodInfo m = arg == null ? FindMethod(b.GetType(), message, 0) : null;
			if (m == null) m = FindMethod(b.GetType(), message, 1);
			if (m == null && arg != null) m = FindMethod(b.GetType(), message, 0);
			if (m == null) return false;
			try
			{
				object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
				object result = m.Invoke(b, args);
				if (result is IEnumerator routine && b.gameObject.activeInHierarchy) b.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		/// <summary>Copies an object as Instantiate does: a GameObject with its children and serialized fields.</summary>
		internal static Object Clone(Object original, Transform parent)
		{
			if (original is Component comp)
			{
				GameObject copy = (GameObject)Clone(comp.gameObject, parent);
				int index = comp.gameObject._components.IndexOf(comp);
				return copy._components[index];
			}
			if (!(original is GameObject source))
			{
				Object o = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, o, null);
				// The copy of an Object that is not a GameObject or component keeps the original
				// name here, while Unity's Instantiate adds "(Clone)" to it as it does for a
				// GameObject.
				o.name = original.name;
				return o;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CopyTree(source, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
				else if (pair.Key is Transform t)
				{
					Transform ct = (Transform)pair.Value;
					ct.localPosition = t.localPosition; ct.localRotation = t.localRotation; ct.localScale = t.localScale;
				}
			clone.name = source.name + "(Clone)";
			if (parent != null) clone.transform.SetParent(parent, false);
			if (clone.activeInHierarchy) WakeTree(clone);
			return clone;
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(source.name);
			g._activeSelf = source._activeSelf;
			g.tag = source.tag; g.layer = source.layer;
			map[source] = g;
			map[source.transform] = g.transform;
			foreach (Component c in source._components)
			{
				if (c is Transform || c._destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				cc._gameObject = g;
				if (c is Behaviour b) ((Behaviour)cc).enabled = b.enabled;
				g._components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform._children)
			{
				GameObject cg = CopyTree(child.gameObject, map);
				cg.transform.SetParent(g.transform, false);
			}
			return g;
		}

		static void WakeTree(GameObject g)
		{
			foreach (Component c in g._components.ToArray()) if (c is Behaviour b && !c._destroyed && g.activeInHierarchy) Wake(b);
			foreach (Transform child in g.transform._children.ToArray()) if (child.gameObject.activeInHierarchy) WakeTree(child.gameObject);
		}

		/// <summary>Copies the serialized fields (public or [SerializeField], not [NonSerialized]).</summary>
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsNotSerialized && !f.IsInitOnly;
					// Fields of types in this UnityEngine namespace are copied only where public,
					// so a built-in component's copy gets none of its private state, whereas
					// Unity's Instantiate copies a built-in component's whole state.
					if (!serialized || t.Assembly == typeof(Object).Assembly && t.Namespace == "UnityEngine" && !f.IsPublic) continue;
					f.SetValue(to, Remap(f.GetValue(from), map));
				}
			}
		}

		/// <summary>Copies a serialized value: objects inside the copied tree map to their copies; lists, arrays and serializable classes and structs are copied deep.</summary>
		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value == null) return null;
			if (value is Object o) return map != null && map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type type = value.GetType();
			bool serialized = Placeholder.SerializedClass(type);
			if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType && !serialized) return value;
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			if (serialized || type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null)
			{
				// A struct is copied whole, then its serialized fields remapped; a class is made as the engine makes one.
				object copy = type.IsValueType ? RuntimeHelpers.GetObjectValue(value) : Placeholder.New(type);
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (Placeholder.Serialized(f)) f.SetValue(copy, Remap(f.GetValue(value), map));
				return copy;
			}
			return value;
		}
	}
}
