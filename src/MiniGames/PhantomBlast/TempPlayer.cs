/*
 * Drives the ball from input and moves a chase camera after it. FixedUpdate turns the input axis
 * into a camera-relative horizontal force and raises the ball's drag when the stick pulls back.
 * LateUpdate keeps the camera at a speed-dependent distance, aims it at the ball and then tilts it
 * by the input. FixedUpdate sets a flag that LateUpdate clears, so a frame with no physics step
 * logs a message. ResetCameraPosition restores the starting camera pose and the tracked positions.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class TempPlayer : MonoBehaviour {

		
		public PlayerBall ball;
		public GameObject followCam;
		
		public float followHeight;
		public float followSpeed;
		public float minCamDistance;
		public float maxCamDistance;
		public float minCamDistanceSpeed;
		public float maxCamDistanceSpeed;
		
		public float moveForce;
		
		public float reverseDragMin;
		public float reverseDragMax;
		
		public float maxTiltAngle;
		public float tiltAdjustmentSpeed;
		
		public bool UseLevelStartFollowSpeed{get;set;}
		public float levelStartFollowSpeed;
		
		public float followCompensationSpeed;
		
		Vector3 _localCameraPosition;
		Quaternion _localCameraRotation;
		
		Vector3 _lastBallPos;
		Vector3 _targetCamPos;
		Vector3 _lastCamPos;
		
		Vector2 _targetAngles;
		
		Rigidbody _ballRB;

		bool _fixedUpdate;

		bool alternateFrame;
		
		void Start()
		{
			_localCameraPosition = followCam.transform.position;
			_localCameraRotation = followCam.transform.localRotation;
			
			
			
			_lastBallPos = ball.transform.position;
			_targetCamPos = followCam.transform.position;
			_lastCamPos = followCam.transform.position;
			
			_targetAngles = Vector2.zero;
			
			if(ball)
			{
				_ballRB = ball.GetComponent<Rigidbody>();
			}
		}
		
		void FixedUpdate()
		{
			if(_ballRB)
			{
				Vector2 axis = PhantomBlastInput.Axis;
				
				Vector3 force = Vector3.zero;
				force.x = axis.x;
				force.z = axis.y;
				
				// The axis is mapped into camera space, so pushing up drives the ball away from
				// the camera. The y component is zeroed afterwards so that camera pitch adds no
				// vertical push.
				force = followCam.transform.TransformDirection(force);
				force.y = 0;
				
				force *= moveForce;
				
				_ballRB.AddForce(force);
				
				
				// pull the ball back a little if pressing backwards
				// otherwise where are using this insane amount of drag
				// and it just feels really unpleasant 
				float backTC = axis.y - 0.4f;
				
				// backTC is negative only when axis.y is below 0.4. Full back (-1) gives backTC
				// -1.4 and backMag 1, and axis.y 0 gives backMag about 0.29.
				float backMag = Mathf.Abs(Mathf.Min(backTC, 0f)/1.4f);
				float angleMod = 1f;
				if(backMag>0f)
				{
					// Sideways input weakens the pull-back. With axis.y -1 and axis.x 0.7,
					// angleMod is 1 - 0.7/1.4 = 0.5, and it reaches zero once |x| equals |backTC|.
					angleMod = 1f - Mathf.Clamp01(Mathf.Abs(axis.x)/Mathf.Abs(backTC));
				} 
				
				float reverse = backMag*angleMod;
				
				float currentDrag = _ballRB.drag;
				
				float targetDrag = Mathf.Lerp(reverseDragMin, reverseDragMax, reverse);
				
				// Drag jumps at once to a higher target but only eases down toward a lower one, by
				// a deltaTime fraction per step.
				if(targetDrag>currentDrag)
				{
					_ballRB.drag = targetDrag;
				}
				else
				{
					_ballRB.drag = Mathf.Lerp(currentDrag, targetDrag, Time.deltaTime);
				}
				
			}
			_fixedUpdate = true;
		}
		
		void LateUpdate()
		{
			
			if(ball!=null && followCam!=null)
			{
				


				Vector3 ballPos = ball.transform.position;
				ballPos.y+=followHeight;
				
				
				// The camera starts from its stored position with its height set to the ball's
				// follow height. This makes the distance check horizontal only.
				Vector3 camPos = _lastCamPos;
				camPos.y = ballPos.y;
				
				// calculate current min distance according to ball speed
				float speedT = Mathf.InverseLerp(minCamDistanceSpeed, maxCamDistanceSpeed, ball.Speed);
				// Example: with speeds 10 to 30 and distances 5 to 15, a ball at 20 m/s gives
				// speedT 0.5 and a target of 10. InverseLerp clamps speeds outside that range.
				float targetCamDistance = Mathf.Lerp(minCamDistance, maxCamDistance, speedT);
				
				float distance = Vector3.Distance(ballPos, camPos);
				
				if(distance>targetCamDistance)
				{
					Vector3 fromCamDir = camPos - ballPos;
					Vector3 movementDir = _lastBallPos - ballPos;
					
					// movementDir points backwards, so the negative factor projects a point ahead
					// of the ball, scaled by speed, frame time and followCompensationSpeed. The
					// camera is then placed on the line from that point toward it, which swings it
					// behind the travel direction.
					Vector3 ballMvmt = ballPos + movementDir.normalized * ball.Speed*Time.deltaTime * -followCompensationSpeed;
					
					Vector3 ballCamDir = camPos - ballMvmt;
					
					// this position is along the normal towards the ball's last
					// pos from the current position, targetCamDistance away from the ball
					Vector3 newBallCamPos = ballPos + ballCamDir.normalized * targetCamDistance;

					float fSpeed = UseLevelStartFollowSpeed ? levelStartFollowSpeed : followSpeed;
					
					// Each frame the camera moves fSpeed*deltaTime of the gap. _lastCamPos stores
					// this untilted position, before the LookAt and rotations below.
					followCam.transform.position = Vector3.Lerp(_lastCamPos, newBallCamPos, fSpeed*Time.deltaTime);
					_lastCamPos = followCam.transform.position;
				}
				else
				{
					// Returning to the stored position also undoes the previous frame's tilt.
					followCam.transform.position = _lastCamPos;
				}
				
				Vector2 axis = PhantomBlastInput.Axis;
				
				
				// This is stored with followHeight added, like ballPos, so next frame's
				// movementDir has no height offset.
				_lastBallPos = ballPos;
				
				followCam.transform.LookAt(ball.transform);
				
				// roll tilt target angle
				float lastY = _targetAngles.y;
				_targetAngles.y = maxTiltAngle*axis.y;
				
				Vector3 falloff = _lastCamPos;
				
				Vector3 rollCross = Vector3.Cross((ballPos-falloff).normalized, Vector3.up);
				
				// The tilt can change by at most tiltAdjustmentSpeed degrees per second. The
				// result becomes next frame's starting angle.
				float clampedTiltY = Mathf.MoveTowards(lastY,_targetAngles.y,tiltAdjustmentSpeed*Time.deltaTime);
				_targetAngles.y = clampedTiltY;
				
				// Orbits the camera around the ball about the horizontal axis across the
				// camera-to-ball line, for forward and back input.
				followCam.transform.RotateAround(ballPos, rollCross, clampedTiltY);
				
				// pitch tilt target angle
				float lastX = _targetAngles.x;
				_targetAngles.x = maxTiltAngle*axis.x;
				
				float clampedTiltX = Mathf.MoveTowards(lastX,_targetAngles.x, tiltAdjustmentSpeed*Time.deltaTime);
				_targetAngles.x = clampedTiltX;
				
				// Spins the camera about its own forward axis for sideways input, without moving
				// it.
				followCam.transform.Rotate(0f, 0f, clampedTiltX);
			}
			
			// Only FixedUpdate sets _fixedUpdate, so false here means no physics step ran since
			// the last frame.
			if(!_fixedUpdate)
			{
				Dbg.Log("Fixed Update Skipped!");
			}
			_fixedUpdate = false;
		}
		
		public void ResetCameraPosition()
		{
			followCam.transform.localPosition = _localCameraPosition;
			followCam.transform.localRotation = _localCameraRotation;
			
			// These are re-read after the camera moves, so the next LateUpdate does not lerp from
			// the old spot.
			_lastBallPos = ball.transform.position;
			_targetCamPos = followCam.transform.position;
			_lastCamPos = followCam.transform.position;
		}
	}
}
