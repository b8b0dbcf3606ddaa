using UnityEngine;

namespace MiniGames.PhantomRunner
{
	/// <summary>
	/// The runner: its health, and the effect played at a checkpoint.
	/// </summary>
	public partial class PhantomRunPlayer : MonoBehaviour
	{
		public int health = 3;
		public ParticleSystem checkpointFX;

		public void PlayCheckpointFX()
		{
			if (checkpointFX)
			{
				checkpointFX.Play();
			}
		}
	}
}
