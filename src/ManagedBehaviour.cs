using System;
using UnityEngine;

/// <summary>
/// Names the manager that drives a ManagedBehaviour's lifecycle.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true)]
public class ManagedBehaviourManagerAttribute : Attribute
{
	public readonly string managerName;

	public ManagedBehaviourManagerAttribute(string inManagerName)
	{
		managerName = inManagerName;
	}
}

/// <summary>
/// A MonoBehaviour whose engine messages are handed on to the M* lifecycle methods.
/// </summary>
public class ManagedBehaviour : MonoBehaviour
{
	public virtual void Awake() { MAwake(); }
	public virtual void OnEnable() { MOnEnable(); }
	public virtual void Start() { MStart(); }
	public virtual void Update() { MUpdate(); }
	public virtual void OnDisable() { MOnDisable(); }
	public virtual void OnDestroy() { MOnDestroy(); }

	public virtual void MAwake() { }
	public virtual void MOnEnable() { }
	public virtual void MStart() { }
	public virtual void MUpdate() { }
	public virtual void MOnDisable() { }
	public virtual void MOnDestroy() { }
}
