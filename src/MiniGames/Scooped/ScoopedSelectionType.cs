namespace MiniGames.Scooped
{
	/// <summary>
	/// What can go on a cone: six ice cream flavours (0 to 5), then three toppings (6 to 8).
	/// </summary>
	public enum ScoopedSelectionType
	{
		Vanilla = 0,
		Chocolate,
		Strawberry,
		Mint,
		Blueberry,
		Orange,
		ChocolateSyrup,
		Sprinkles,
		ChocolateChips
	}
}
