namespace MiniGames.HorseRace
{
	/// <summary>
	/// The race tracks. A track is a list of tile indices; a tile is a run of entries where a value
	/// of 5 or less is an obstacle of that kind and a larger value is that many track units of open
	/// ground (which lengthens the course).
	/// </summary>
	public partial class HorseRaceData
	{
		public int[][] tiles = new int[][]
		{
			new int[] { 400, 1, 400 },
			new int[] { 300, 2, 250, 1, 300 },
			new int[] { 500, 3, 500 },
			new int[] { 250, 1, 200, 2, 200, 3, 250 },
			new int[] { 350, 4, 300, 4, 350 },
			new int[] { 200, 5, 150, 1, 150, 5, 200 },
		};

		/// <summary>
		/// Easier courses: few tiles, with the most open ground between hurdles.
		/// </summary>
		public int[][] beginnerTracks = new int[][]
		{
			new int[] { 0, 2, 0, 1 },
			new int[] { 2, 0, 1, 2 },
			new int[] { 0, 1, 4, 2 },
		};

		/// <summary>
		/// Harder courses: longer, with the tightly packed tiles.
		/// </summary>
		public int[][] proTracks = new int[][]
		{
			new int[] { 1, 3, 5, 4, 3, 1 },
			new int[] { 3, 5, 1, 3, 4, 5 },
			new int[] { 5, 3, 4, 1, 5, 3 },
		};
	}
}
