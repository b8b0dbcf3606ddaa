/*
 * Holds public state for the rolling ball: its rigidbody, flags for launch, aiming, movement and
 * collision, and a layer mask to hit. It also keeps speeds and position and direction vectors for
 * turning toward its velocity. No methods are defined here.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastPlayerBall : MiniGameObject
	{
		private PhantomBlastGameManager gameManager;
		private SphereCollider sphereCollider;
		private MeshRenderer meshRenderer;
		public Rigidbody rbody;
		public bool isRespawning = false;
		public bool hasLaunched = false;

		#region Graphics
		public float maxVelocity;

		public bool isAiming = false;
		public Vector3 lastShotPosition;
		public Vector3 lastShotEulerAngles;
		public bool isMoving;

		public LayerMask layersToHit;
		public bool isColliding = false;
		#endregion

		private bool slowDown = false;
		private float slowDownPercentage;

		#region Rotation Toward Velocity

		public float worldRotateSpeed;
		public float worldRotateMaxSpeed;
		public Vector3 lastPosition;
		public Vector3 moveDirection;
		#endregion
	}
}
