using UnityEngine;

namespace MiniGames.PhantomBlast
{
	public class PhantomBlastLevel : MonoBehaviour
	{
		public Transform startPosition;
		/// <summary>
		/// Ball at or below this y restarts the level.
		/// </summary>
		public float failBelowHeight = -300f; // Drops the level under this y value will cause a fail

		private PhantomBlastGameManager gameManager;
	}
}
