/*
 * Holds settings and state for an aim-and-launch player. These cover the launch angle and power
 * limits, the drag range, the aiming and camera-drag controls and the aim reticle. It also keeps
 * the last shot's position and angles, and flags for launching, aiming, camera adjustment,
 * movement and respawning. It defines no methods of its own.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastPlayer : MiniGameObject
	{
		private PhantomBlastGameManager gameManager;

		private SphereCollider sphereCollider;
		private MeshRenderer meshRenderer;
		public float launchAngle;
		public float launchPower;
		public Rigidbody rbody;
		public bool launch = false;
		public bool hasLaunched = false;
		public bool touchActive;
		public bool aimingActive;
		public bool isRespawning = false;

		public bool inverseHorizontalAim = false;

		public Transform aimingArrow;
		public UISprite aimingSprite, activateSprite;
		public DragAngleAndDistance aimControls;
		public DragAngleAndDistance cameraControls;
		public PhantomBlastAimReticle aimLine;
		public bool isAiming = false;
		public Transform aimingReticle;
		public float currentCamAimAngle;
		public float lastAimAngle;
		public float diffAimAngle;
		private float lastDragPos;
		public bool isAdjustingCamera = false;

		public float minDragDistance;
		public float maxDragDistance;

		#region Graphics
		public float maxVelocity;
		public float minLaunchPower;
		public float maxLaunchPower;
		public Vector3 lastShotPosition;
		public Vector3 lastShotEulerAngles;
		public bool isMoving;

		#endregion

		private bool slowDown = false;
		private float slowDownPercentage;
	}
}
