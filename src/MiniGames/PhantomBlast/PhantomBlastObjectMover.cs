/*
 * Declares movement settings for a level object: a moved transform, speed, begin and end
 * positions, a start mode with an optional position, a pause delay and an audio cue key. No
 * movement logic is defined here.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastObjectMover : MiniGameObject
	{
		public enum StartMode
		{
			Beginning,
			End,
			Center,
			Random,
			AtPosition
		}
		private PhantomBlastGameManager gameManager;
		public Transform moveTrans;
		public float moveSpeed;
		
		private float beginningTime;

		private float totalDistance;
		private float totalDistanceDefault;
		private bool destReached;
		public Vector3 beginPosition;
		public Vector3 endPosition;

		private Vector3 startPos;
		private Vector3 beginPos;
		private Vector3 endPos;

		public StartMode startMode;
		public float startAtPosition;
		public float pauseDelay;
		private float pauseTimer;
		private bool startDelay;

		public bool startWithDelay;
		private bool hasStarted = false;

		[RootSelectorAttribute("Change Direction SFX", "AudioChartData")]
		public string changeDirSFX;

	}
}
