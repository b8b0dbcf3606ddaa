namespace MiniGames.PopN
{
	/// <summary>
	/// The three balloon streams, each drawing from its own seeded table.
	/// </summary>
	public enum BalloonRandomType
	{
		Good = 0,
		Bad,
		Bonus
	}
}
