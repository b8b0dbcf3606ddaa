using UnityEngine;

namespace MiniGames.PhantomRunner
{
	/// <summary>
	/// The phantom runner: the mover carries the player along the course; checkpoints pay gems
	/// that grow with each one reached, and the run ends when the player has no health left.
	/// </summary>
	public partial class PhantomRunGameManager : MiniGameBase<PhantomRunGameManager>
	{
		public PhantomRunPlayer player;
		public PhantomRunMover gameMover;
		public Camera gameCamera;
		public Behaviour input;

		public int checkpointBaseReward = 5;
		public int checkpointRewardStep = 5;

		private int _checkpointsReached;
		private bool _running;

		public override void MStart()
		{
			base.MStart();
			StartGame();
		}

		public override void StartGame()
		{
			base.StartGame();
			_checkpointsReached = 0;
			_running = true;
			if (input)
			{
				input.enabled = true;
			}
		}

		public override void MUpdate()
		{
			base.MUpdate();

			if (_running && player && player.health <= 0)
			{
				_running = false;
				if (input)
				{
					input.enabled = false;
				}
				GameOver(EWinCondition.FAILURE);
			}
		}

		public override void OnGamePaused()
		{
			base.OnGamePaused();
			if (gameMover)
			{
				gameMover.enabled = false;
			}
		}

		public override void OnGameUnPaused()
		{
			base.OnGameUnPaused();
			if (gameMover)
			{
				gameMover.enabled = true;
			}
		}

		/// <summary>
		/// Gems for the next checkpoint: the base reward plus one step per checkpoint already
		/// reached.
		/// </summary>
		public int GetCheckpointReward()
		{
			return checkpointBaseReward + checkpointRewardStep * _checkpointsReached;
		}

		public void OnCheckpointReached()
		{
			GiveGems(GetCheckpointReward());
			_checkpointsReached++;
		}

		public void BtnClicked_Close()
		{
			ExitGame();
		}
	}
}
