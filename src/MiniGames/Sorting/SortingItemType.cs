namespace MiniGames.Sorting
{
	/// <summary>
	/// The kinds of sorting item and receptacle. Everything below Incinerator is a good item that
	/// belongs in its own receptacle; Incinerator and above is the incinerator and the bad items
	/// that belong in it.
	/// </summary>
	public enum SortingItemType
	{
		A = 0,
		B,
		C,
		Incinerator,
		Bad,
		BadA,
		BadB,
		BadC
	}
}
