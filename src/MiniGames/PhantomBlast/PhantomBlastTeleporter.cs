/*
 * Declares fields only, with no behaviour: a destination and a parent transform, a minimum exit
 * speed, a move speed, start and launch delays, and state for a timed move between two positions.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast{
	public class PhantomBlastTeleporter : MiniGameObject {

		PhantomBlastGameManager gameManager;

		public Transform teleportToLocation; //Assigned to new location
		public Transform parentTrans; 	//Assigned to cage grid
		bool hasCollided;
		float enterVelocity;

		public float teleportMinExitSpeed;
		public float teleportSpeed;
		public float startDelay;
		public float launchDelay;

		float totalDistance;
		float beginningTime;
		Vector3 startPos;
		Vector3 endPos;
		bool destReached;
		bool startTeleportMove;
		Transform teleportTrans;

	}
}
