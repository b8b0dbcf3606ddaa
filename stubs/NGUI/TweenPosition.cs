// Replacement for the NGUI library's TweenPosition: written from the game's calls, not from the
// library's source. Moves the object's local position (or its world position) from from to to.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set { if (worldSpace) transform.position = value; else transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) { value = Vector3.LerpUnclamped(from, to, factor); }
}
