namespace MiniGames.HorseRace
{
	/// <summary>
	/// One AI difficulty: the chance in percent that the AI rider sees a hurdle in time to jump, how
	/// long it takes to react in seconds, and how far off its jump point may be in track units.
	/// </summary>
	[System.Serializable]
	public partial class HorseRaceAIProfile
	{
		public int _jumpDetectionProbability;
		public float _reactionTime;
		public int _jumpDistanceVariance;

		public HorseRaceAIProfile(int inJumpDetectionProbability, float inReactionTime, int inJumpDistanceVariance)
		{
			_jumpDetectionProbability = inJumpDetectionProbability;
			_reactionTime = inReactionTime;
			_jumpDistanceVariance = inJumpDistanceVariance;
		}
	}
}
