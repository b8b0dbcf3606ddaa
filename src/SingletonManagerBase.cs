using System.Collections;
using UnityEngine;

/// <summary>
/// A manager of which one instance lives at a time; Core creates it and runs its Init.
/// </summary>
public class SingletonManagerBase<T> : ManagedBehaviour where T : SingletonManagerBase<T>
{
	protected static T _instance;

	public static T instance
	{
		get { return _instance; }
	}

	public bool debugVerbose;

	public override void Awake()
	{
		_instance = (T)this;
		base.Awake();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public virtual IEnumerator Init()
	{
		yield break;
	}

	/// <summary>
	/// Called by Core before a reset destroys the manager.
	/// </summary>
	public virtual void Deinit()
	{
	}

	protected void Log(object inMessage)
	{
		Dbg.Log(typeof(T).Name + ": " + inMessage);
	}

	protected void LogError(object inMessage)
	{
		Dbg.LogError(typeof(T).Name + ": " + inMessage);
	}
}
