namespace MiniGames.PopN
{
	/// <summary>
	/// The kinds of balloon: each player's colour (slot 0 yellow, slot 1 purple), the bonus
	/// balloon and the penalty one.
	/// </summary>
	public enum BalloonType
	{
		Yellow = 0,
		Purple,
		Positive,
		Negative
	}
}
