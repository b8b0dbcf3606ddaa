// Replacement for the NGUI library's TweenTransform: written from the game's calls, not from the
// library's source. Moves, turns and scales the object from the pose of from to that of to
// (position and rotation in world space, local scale). Without from it starts from the pose the
// object had when the tween first ran.
using UnityEngine;

public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	bool _hasStartPose;
	Vector3 _startPosition, _startScale;
	Quaternion _startRotation;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null) return;
		Vector3 pos, scale;
		Quaternion rot;
		if (from != null) { pos = from.position; rot = from.rotation; scale = from.localScale; }
		else
		{
			if (!_hasStartPose)
			{
				_hasStartPose = true;
				_startPosition = transform.position; _startRotation = transform.rotation; _startScale = transform.localScale;
			}
			pos = _startPosition; rot = _startRotation; scale = _startScale;
		}
		transform.position = Vector3.LerpUnclamped(pos, to.position, factor);
		transform.rotation = Quaternion.SlerpUnclamped(rot, to.rotation, factor);
		transform.localScale = Vector3.LerpUnclamped(scale, to.localScale, factor);
	}
}
