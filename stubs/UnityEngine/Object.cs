// Stand-in for the Unity engine's object model (Object, Component, Behaviour, MonoBehaviour):
// written from the game's calls, not from the engine's source. Destroyed objects compare equal to
// null, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId = 1;
		readonly int _id = _nextId++;
		internal bool _destroyed;
		internal bool _dontDestroyOnLoad;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }
		public HideFlags hideFlags { get; set; }
		public int GetInstanceID() { return _id; }
		/// <summary>
		/// Gives the short type name, as in "Cube (GameObject)", where Unity gives the full one,
		/// "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return _id; }
		public override bool Equals(object other) { return other is Object o ? this == o : (other == null && !Alive(this)); }

		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o._destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, b)) return true;
			bool aAlive = Alive(a), bAlive = Alive(b);
			if (!aAlive && !bAlive) return true;
			return false;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!Alive(obj)) return;
			Player.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (Alive(obj)) Player.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			if (target is Component c) c.gameObject.transform.root.gameObject._dontDestroyOnLoad = true;
			else if (target is GameObject g) g.transform.root.gameObject._dontDestroyOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Player.Clone(original, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		/// <summary>
		/// worldPositionStays is ignored, so true acts the same as false, unlike Unity, where true
		/// keeps the clone's world position, rotation and scale under the new parent.
		/// </summary>
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Player.Clone(original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = (T)Player.Clone(original, null);
			Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return copy;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
		{
			T copy = (T)Player.Clone(original, parent);
			Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return copy;
		}
		public static Object Instantiate(Object original) { return Player.Clone(original, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Instantiate<Object>(original, position, rotation); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindObjectsOfType(type)) return o;
			return null;
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject g in Player.AllObjects())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) found.Add(g);
				foreach (Component c in g._components) if (type.IsInstanceOfType(c) && !c._destroyed) found.Add(c);
			}
			return found.ToArray();
		}
	}

	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 52, HideAndDontSave = 61 }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		internal GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject != null ? _gameObject.name : base.name; } set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
		public bool CompareTag(string t) { return _gameObject.CompareTag(t); }

		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>() { return _gameObject.GetComponentsInParent<T>(); }
		public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName) { _gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object value) { _gameObject.BroadcastMessage(methodName, value); }
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		internal bool _awake, _enabledCalled, _started;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (_gameObject != null && _gameObject.activeInHierarchy && _awake) Player.UpdateEnabled(this);
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal readonly List<Player.Invocation> _invokes = new List<Player.Invocation>();
		public bool useGUILayout { get; set; }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (_gameObject == null || !_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				// Unity logs the same error but returns null here; this stub returns a Coroutine
				// holding no routine, so a caller's null check will not see the failure.
				return new Coroutine(this, null);
			}
			Coroutine c = new Coroutine(this, routine);
			_coroutines.Add(c);
			c.Advance(false);
			return c;
		}
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Player.FindMethod(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			IEnumerator e = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
			Coroutine c = StartCoroutine(e);
			c.methodName = methodName;
			return c;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in _coroutines.ToArray()) if (c.root == routine) c.Stop();
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in _coroutines.ToArray()) if (c.methodName == methodName) c.Stop();
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in _coroutines.ToArray()) c.Stop();
			_coroutines.Clear();
		}

		public void Invoke(string methodName, float time) { _invokes.Add(new Player.Invocation(methodName, Time.time + time, -1f)); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { _invokes.Add(new Player.Invocation(methodName, Time.time + time, repeatRate)); }
		public void CancelInvoke() { _invokes.Clear(); }
		public void CancelInvoke(string methodName) { _invokes.RemoveAll(i => i.method == methodName); }
		public bool IsInvoking() { return _invokes.Count > 0; }
		public bool IsInvoking(string methodName) { return _invokes.Exists(i => i.method == methodName); }

		public static void print(object message) { Debug.Log(message); }
	}
}
