// Replacement for the NGUI library's EventDelegate: written from the game's calls, not from the
// library's source. A delegate names a target behaviour and a method without parameters (called by
// name through reflection), or holds a callback; lists of them are executed in order. A prefab keeps
// the target and method name (a tween's onFinished), not the callback.
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[SerializeField] MonoBehaviour _target;
	[SerializeField] string _methodName;
	[System.NonSerialized] Callback _callback;
	public bool oneShot;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target { get { return _target; } set { _target = value; _callback = null; } }
	public string methodName { get { return _methodName; } set { _methodName = value; _callback = null; } }

	/// <summary>True when there is a callback, or a live target and a method name.</summary>
	public bool isValid { get { return _callback != null || (_target != null && !string.IsNullOrEmpty(_methodName)); } }

	public void Set(Callback call)
	{
		_callback = call;
		_target = call != null ? call.Target as MonoBehaviour : null;
		_methodName = call != null ? call.Method.Name : null;
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		_callback = null;
		_target = target;
		_methodName = methodName;
	}

	/// <summary>Calls the callback, or the target's method by name. False when there was nothing to call.</summary>
	public bool Execute()
	{
		if (_callback != null) { _callback(); return true; }
		if (_target == null || string.IsNullOrEmpty(_methodName)) return false;
		MethodInfo m = Player.FindMethod(_target.GetType(), _methodName, 0);
		if (m == null)
		{
			Debug.LogError("EventDelegate: " + _target.GetType().Name + " has no method " + _methodName + "()");
			return false;
		}
		try { m.Invoke(_target, null); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		return true;
	}

	public override string ToString()
	{
		return _target != null ? _target.GetType().Name + "." + _methodName : (_callback != null ? _methodName : "[delegate]");
	}

	/// <summary>Executes each delegate of the list in order; one-shot delegates are removed first.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del == null) { list.RemoveAt(i); continue; }
			if (del.oneShot) list.RemoveAt(i); else i++;
			del.Execute();
		}
	}

	public static bool IsValid(List<EventDelegate> list)
	{
		if (list == null) return false;
		foreach (EventDelegate del in list) if (del != null && del.isValid) return true;
		return false;
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static void Set(List<EventDelegate> list, EventDelegate del)
	{
		if (list == null) return;
		list.Clear();
		list.Add(del);
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list) if (d != null && d._callback == callback) return d;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev != null && ev.oneShot); }

	public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate d in list) if (d != null && d.Matches(ev)) return;
		EventDelegate copy = new EventDelegate { _target = ev._target, _methodName = ev._methodName, _callback = ev._callback, oneShot = oneShot };
		list.Add(copy);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		return list.RemoveAll(d => d != null && d._callback == callback) > 0;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		if (list == null || ev == null) return false;
		return list.RemoveAll(d => d != null && d.Matches(ev)) > 0;
	}

	bool Matches(EventDelegate other)
	{
		if (ReferenceEquals(this, other)) return true;
		if (_callback != null || other._callback != null) return _callback == other._callback;
		return _target == other._target && _methodName == other._methodName;
	}
}
