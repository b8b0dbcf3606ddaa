// Replacement for the NGUI library's TweenScale: written from the game's calls, not from the
// library's source. Scales the object's local scale from from to to.
using UnityEngine;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished) { value = Vector3.LerpUnclamped(from, to, factor); }
}
