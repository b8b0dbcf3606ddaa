// Replacement for the NGUI library's TweenRotation: written from the game's calls, not from the
// library's source. Turns the object's local rotation from the Euler angles from to to.
using UnityEngine;

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Quaternion.Euler(Vector3.LerpUnclamped(from, to, factor)); }
}
