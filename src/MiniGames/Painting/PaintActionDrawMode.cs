namespace MiniGames.Painting
{
	/// <summary>
	/// Which parts of a paint stroke are drawn: the joining line, the points, both or neither.
	/// </summary>
	public enum PaintActionDrawMode
	{
		None = 0,
		LineOnly,
		PointsOnly,
		LineAndPoints
	}
}
