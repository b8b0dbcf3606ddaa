/*
 * Keeps a rig at a fixed offset from a target and tilts it toward the direction opposite gravity,
 * by no more than maxCameraRigAngle. Start records that offset and the camera's starting pitch,
 * then widens the pitch limits so the starting pitch lies between them. Each LateUpdate moves the
 * rig, tilts it, and raises or lowers it by up to maxHeightOffset in proportion to the tilt. It
 * then lerps the child camera's pitch from the neutral angle toward one limit.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastCamera : MonoBehaviour
	{
		public float maxHeightOffset = 2.5f;
		public float cameraRotateSpeed = 30f;
		public float maxCameraRigAngle;
		public float maxLocalCameraAngle;
		public float minLocalCameraAngle;
		public Transform target;
		public Camera camera;

		private Vector3 positionOffset;
		private float _neutralLocalCameraAngle;
		private Vector3 _lastPos;

		private void Start()
		{
			// The offset is captured only when a target is set, but LateUpdate reads target
			// without a check, so a target must be assigned.
			if (target) positionOffset = (transform.position - target.position);

			_neutralLocalCameraAngle = camera.transform.rotation.eulerAngles.x;
			if (maxLocalCameraAngle < _neutralLocalCameraAngle)
			{
				maxLocalCameraAngle = _neutralLocalCameraAngle;
				Dbg.LogWarning("Phantom Blast Camera: maxLocalCameraAngle less than starting camera angle");
			}
			if (minLocalCameraAngle > _neutralLocalCameraAngle)
			{
				minLocalCameraAngle = _neutralLocalCameraAngle;
				Dbg.LogWarning("Phantom Blast Camera: minLocalCameraAngle greater than starting camera angle");
			}

			_lastPos = transform.position;
		}

		private void LateUpdate()
		{
			Vector3 dir = (_lastPos - transform.position).normalized;

			transform.position = target.position + positionOffset;
			_lastPos = transform.position;

			Vector3 targetUp = -Physics.gravity;
			// Rotates from identity toward the gravity-up rotation by at most maxCameraRigAngle
			// degrees, so a steeper gravity tilt is capped.
			transform.localRotation = Quaternion.RotateTowards(Quaternion.identity, Quaternion.FromToRotation(Vector3.up, targetUp), maxCameraRigAngle);


			float localUpRotation = transform.localRotation.eulerAngles.x;

			float upHeightOffset = maxHeightOffset;
			// Euler x comes back in 0 to 360, so values of 180 or more are mapped to negatives;
			// for example, 350 becomes -10.
			if (localUpRotation >= 180f)
			{
				localUpRotation -= 360f;
				upHeightOffset *= 1;
			}
			// Example: with maxCameraRigAngle 20 and a tilt of -10, the scalar is -0.5, which
			// lowers the rig by 1.25 at the default offset.
			float heightOffsetScalar = Mathf.Clamp(localUpRotation / maxCameraRigAngle, -1f, 1f);

			Vector3 newPos = transform.position;
			newPos.y += upHeightOffset * heightOffsetScalar;
			transform.position = newPos;

			Vector3 cameraRot = camera.transform.localRotation.eulerAngles;
			// A negative scalar pitches toward maxLocalCameraAngle and a positive one toward
			// minLocalCameraAngle, in proportion to its size.
			if (heightOffsetScalar < 0)
			{
				cameraRot.x = Mathf.Lerp(_neutralLocalCameraAngle, maxLocalCameraAngle, Mathf.Abs(heightOffsetScalar));
			}
			else
			{
				cameraRot.x = Mathf.Lerp(_neutralLocalCameraAngle, minLocalCameraAngle, heightOffsetScalar);
			}
			camera.transform.localRotation = Quaternion.Euler(cameraRot);
		}
	}
}
