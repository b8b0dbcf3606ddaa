// Stand-in for the Unity engine's GameObject: written from the game's calls, not from the engine's
// source. Components, activation, the lookups and the messages found by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _isAsset;
		Transform _transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			Player.Register(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>The Camera on this object, or null (the engine's old shortcut).</summary>
		public Camera camera { get { return GetComponent<Camera>(); } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (_destroyed || !_activeSelf || _isAsset) return false;
				Transform p = _transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public bool CompareTag(string t) { return tag == t; }

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			bool before = activeInHierarchy;
			_activeSelf = value;
			if (before != activeInHierarchy) Player.ActivationChanged(this, !before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type required in r.types)
					if (GetComponent(required) == null) AddComponent(required);
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = this;
			_components.Add(c);
			if (c is Behaviour b && activeInHierarchy) Player.Wake(b);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components) if (c is T t && !c._destroyed) return t;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			foreach (Component c in _components) if (type.IsInstanceOfType(c) && !c._destroyed) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in _components) if (c.GetType().Name == type && !c._destroyed) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in _components) if (c is T t && !c._destroyed) list.Add(t);
			return list.ToArray();
		}
		public Component[] GetComponents(Type type)
		{
			return _components.FindAll(c => type.IsInstanceOfType(c) && !c._destroyed).ToArray();
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !g.activeInHierarchy) return;
			foreach (Component c in g._components) if (c is T t && !c._destroyed) list.Add(t);
			foreach (Transform child in g._transform._children.ToArray()) Collect(child.gameObject, includeInactive, list);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}
		public T[] GetComponentsInParent<T>()
		{
			List<T> list = new List<T>();
			for (Transform t = _transform; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in _components.ToArray())
				if (c is MonoBehaviour mb && !c._destroyed) received |= Player.CallMessage(mb, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		/// <summary>
		/// The options are ignored and no error is logged when nothing receives the message, unlike
		/// Unity, which logs an error under RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (MonoBehaviour mb in GetComponentsInChildren<MonoBehaviour>()) Player.CallMessage(mb, methodName, value);
		}

		/// <summary>
		/// Every type but Sphere gets a BoxCollider in this stub, while Unity gives Capsule and
		/// Cylinder a CapsuleCollider and Plane and Quad a MeshCollider.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject g = new GameObject(type.ToString());
			g.AddComponent<MeshFilter>();
			g.AddComponent<MeshRenderer>();
			if (type == PrimitiveType.Sphere) g.AddComponent<SphereCollider>();
			else g.AddComponent<BoxCollider>();
			return g;
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject g in Player.AllObjects())
			{
				if (!g.activeInHierarchy) continue;
				if (name.Contains("/"))
				{
					if (g.transform.parent == null)
					{
						Transform found = g.transform.Find(name.TrimStart('/').Substring(name.TrimStart('/').IndexOf('/') + 1));
						if (name.TrimStart('/').StartsWith(g.name + "/") && found != null) return found.gameObject;
					}
				}
				else if (g.name == name) return g;
			}
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}
		/// <summary>
		/// There is no list of defined tags here, so a tag that is not defined just matches nothing
		/// and gives an empty array, whereas Unity throws a UnityException for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Player.AllObjects().FindAll(g => g.activeInHierarchy && g.tag == tag).ToArray();
		}
	}
}
