/*
 * Drives a boom camera that trails a target. Each LateUpdate snaps the rig to the target and
 * swings the boom pivot's heading toward the target's horizontal movement, at a rate scaled by
 * speed. It then pitches the pivot by boomAngle and places the boom boomLength behind it. When
 * doCameraRotation is set, the boom end also tilts against gravity, shifts in height in proportion
 * to that tilt, and pitches the camera between its limits. ResetCamera restores the pivot rotation
 * saved in Start and re-bases the movement delta, so a teleported target does not read as fast
 * motion.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastCameraRig : MonoBehaviour
	{
		public Transform target;
		public Transform boomPivot;
		public Transform boom;
		public Transform boomEnd;
		public Camera camera;

		[Header("Boom")]
		public float boomLength = 8f;
		public float boomAngle = 30f;
		public float boomRotateSpeed = 30f;
		public float minSpeedThreshold = 0.25f;
		public float maxSpeedThreshold = 10f;
		public float maxHeightOffset = 2.5f;

		[Header("Camera")]
		public float maxCameraRigAngle;
		public float maxLocalCameraAngle;
		public float minLocalCameraAngle;
		public bool doCameraRotation = false;

		private Vector3 _lastTargetPos;
		private Transform _cameraTransform;
		private float _neutralLocalCameraAngle;
		private Quaternion _origianlBoomPivot;
		
		private void Start()
		{
			_cameraTransform = camera.transform;
			
			// The camera's starting world pitch is the neutral angle, and the limits are moved out
			// to include it, with a warning logged for each one moved.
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

			if (boomPivot)
			{
				_origianlBoomPivot = boomPivot.localRotation;
			}
			else
			{
				_origianlBoomPivot = Quaternion.identity;
			}

			_lastTargetPos = target.position;
		}

		private void LateUpdate()
		{
			transform.position = target.position;

			Vector3 targetPos = target.position; // Locknig in position for calculations

			// Movement since the last frame is flattened to the ground plane, so vertical motion
			// neither turns the boom nor counts toward speed.
			Vector3 delta = targetPos - _lastTargetPos;
			delta.y = 0f;

			float speed = delta.magnitude;
			Vector3 verticalGravity = Physics.gravity;
			verticalGravity.y = 0f;
			float gravityAngle = Vector3.Angle(delta, verticalGravity);

			Quaternion oldRotation = Quaternion.LookRotation(delta, Vector3.up);

			Vector3 boomForward = boomPivot.forward;
			boomForward.y = 0f;
			Quaternion oldBoomRotation = Quaternion.LookRotation(boomForward, Vector3.up);

			float rotateSpeed = 0f;
			// The thresholds are per second, so they are scaled by deltaTime before comparing with
			// this per-frame distance. Example: at 60 fps with maxSpeedThreshold 10, a frame move
			// of 0.083 gives 0.083 / 0.167 = 0.5, which is half of boomRotateSpeed. Lerp caps
			// faster moves at the full rate.
			if (speed >= minSpeedThreshold * Time.deltaTime)
			{
				rotateSpeed = Mathf.Lerp(0f, boomRotateSpeed, speed / (maxSpeedThreshold * Time.deltaTime));
			}

			// Turns the flattened pivot heading toward the movement by at most rotateSpeed degrees
			// per second, converted to radians for this frame.
			Vector3 newDelta = Vector3.RotateTowards(boomForward, delta, (rotateSpeed * Mathf.Deg2Rad) * Time.deltaTime, 0);
			boomPivot.forward = newDelta.normalized;
			
			// Assigning forward clears any pitch, so boomAngle must be reapplied every frame about
			// the pivot's own right axis.
			boomPivot.Rotate(Vector3.right, boomAngle, Space.Self);

			boom.localPosition = Vector3.forward * -boomLength;

			// Stored after use, so the next frame measures movement from this frame's position.
			_lastTargetPos = targetPos;


			if(doCameraRotation)
			{
				if(Input.GetMouseButtonDown(0))
				{
					Dbg.Log("Doing Rotation");
				}

				Vector3 targetUp = boom.InverseTransformDirection(-Physics.gravity);
				Quaternion rigTargetRot = Quaternion.RotateTowards(Quaternion.identity, Quaternion.FromToRotation(Vector3.up, targetUp), maxCameraRigAngle);
				// Eases the boom end toward the capped target rotation at three times
				// boomRotateSpeed degrees per second.
				boomEnd.localRotation = Quaternion.RotateTowards(boomEnd.localRotation, rigTargetRot, boomRotateSpeed * 3f * Time.deltaTime);


				float localUpRotation = boomEnd.localRotation.eulerAngles.x;
				float upHeightOffset = maxHeightOffset;
				if (localUpRotation >= 180f)
				{
					localUpRotation -= 360f;
					upHeightOffset *= 1;
				}
				float heightOffsetScalar = Mathf.Clamp(localUpRotation / maxCameraRigAngle, -1f, 1f);
				
				Vector3 newPos = Vector3.zero;
				newPos.y += upHeightOffset * heightOffsetScalar;
				boomEnd.localPosition = newPos;

				// Rotate Camera
				Vector3 fromTargetCross = Vector3.Cross(Vector3.up, (target.position - boomEnd.position));
				Vector3 cameraRot = camera.transform.localRotation.eulerAngles;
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

		public void ResetCamera()
		{
			if (boomPivot)
			{
				boomPivot.localRotation = _origianlBoomPivot;
			}
			_lastTargetPos = target.position;
		}
	}
}
