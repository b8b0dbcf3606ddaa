// Stand-in for the Unity engine's UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T0>):
// written from the game's calls, not from the engine's source. Real: Invoke calls the listeners
// added, in order, on a copy of the list, so a listener may remove itself while it is called. A
// prefab keeps a UnityEvent's calls (a target behaviour and a method without parameters, called by
// name), made before the listeners added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>A call that a prefab wires to an event: the target's method of that name.</summary>
	[Serializable]
	public class PersistentCall
	{
		public MonoBehaviour target;
		public string methodName;
	}

	[Serializable]
	public class UnityEvent
	{
		[SerializeField] List<PersistentCall> _calls = new List<PersistentCall>();
		readonly List<UnityAction> _listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { _listeners.Add(call); }
		public void RemoveListener(UnityAction call) { _listeners.Remove(call); }
		public void Invoke()
		{
			foreach (PersistentCall call in _calls) if (call.target != null) Player.FindMethod(call.target.GetType(), call.methodName, 0).Invoke(call.target, null);
			foreach (UnityAction a in _listeners.ToArray()) a();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { _listeners.Remove(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in _listeners.ToArray()) a(arg0); }
	}
}
