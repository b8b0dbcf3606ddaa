using UnityEngine;

namespace MiniGames.PhantomRunner
{
	/// <summary>
	/// The runner: its health, the effect played at a checkpoint, and the checkpoints it runs into.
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

		/// <summary>
		/// Running into a checkpoint's balloons pays its reward.
		/// </summary>
		void OnTriggerEnter(Collider inOther)
		{
			BonusObstacle checkpoint = inOther.GetComponentInParent<BonusObstacle>();
			if (checkpoint)
			{
				checkpoint.OnPlayerEnter();
			}
		}
	}
}
