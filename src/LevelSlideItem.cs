using System;
using UnityEngine;

/// <summary>
/// One slide (or ride) of a level: the animated object an actor rides, the animation the actor
/// plays on it, its sounds, the trigger that throws the rider off early, and for a spinner the
/// object that spins while ridden and the refill played after a ride.
/// </summary>
[Serializable]
public class LevelSlideItem
{
	public string slideID;
	public string animationName;

	/// <summary>
	/// The ride's prefab: an Animation and an "attach" node the rider is parented to (and a
	/// "cameraattach" node for the camera).
	/// </summary>
	public GameObject mainAnimationObj;
	public string soundID = "-1";
	public string kickOffSoundID = "-1";
	public GameObject kickOffTrigger;
	public bool disableCameraCollision;

	public GameObject spinner;
	public float spinnerDegreesPerSecond = 180f;
	public GameObject refillAnimationObj;

	[NonSerialized] public GameObject instantiatedRefillObj;
	[NonSerialized] public bool spinnerActive;
}
