/*
 * Declares settings for rotating a list of transforms about a pivot, with speed, direction, start
 * mode and an audio cue key, but no logic.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastObjectRotator : MiniGameObject
	{
		public enum StartMode
		{
			Beginning,
			Random
		}
		private PhantomBlastGameManager gameManager;
		public Transform[] rotateObjectList;
		public Transform pivot;
		private Transform moveTrans;
		private float moveSpeed;
		public float roateSpeed;
		public bool counterClockwise;
		public StartMode startMode;
		private int rotateDir;
		[RootSelectorAttribute("Rotation SFX", "AudioChartData")]
		public string rotateSFX;
	}
}
