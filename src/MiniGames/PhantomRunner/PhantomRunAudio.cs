namespace MiniGames.PhantomRunner
{
	/// <summary>
	/// Holds the audio IDs of the phantom runner's cues and plays them through static helpers; each
	/// helper does nothing when no PhantomRunAudio is in the scene.
	/// </summary>
	public class PhantomRunAudio : MiniGameAudio<PhantomRunAudio>
	{
		[RootSelector("Bat Pop", "AudioChartData")]
		public string batPop;
		[RootSelector("Checkpoint Go Loop", "AudioChartData")]
		public string checkpointGoLoop;
		[RootSelector("Checkpoint Balloons", "AudioChartData")]
		public string checkpointBalloons;

		private RuntimeAudioObject _checkpointGoLoopSfx;

		public static void PlayBatPop()
		{
			if (instance)
			{
				PlaySound(instance.batPop);
			}
		}

		/// <summary>
		/// Starts the looping "go" chant ahead of a checkpoint; StopCheckpointGoLoop ends it.
		/// </summary>
		public static void StartCheckpointGoLoop()
		{
			if (instance)
			{
				instance._checkpointGoLoopSfx = PlayLoopingSound(instance.checkpointGoLoop);
			}
		}

		/// <summary>
		/// Safe to call with no chant playing.
		/// </summary>
		public static void StopCheckpointGoLoop()
		{
			if (instance && instance._checkpointGoLoopSfx != null)
			{
				StopLoopingSound(instance._checkpointGoLoopSfx);
				instance._checkpointGoLoopSfx = null;
			}
		}

		public static void PlayCheckpointBalloons()
		{
			if (instance)
			{
				PlaySound(instance.checkpointBalloons);
			}
		}
	}
}
