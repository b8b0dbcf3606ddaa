namespace MiniGames.PopN
{
	/// <summary>
	/// Why a balloon goes away: the local player popped it (which is the pop that scores a point),
	/// the opponent did over the network, or it is removed without scoring (out of bounds, round end).
	/// </summary>
	public enum PoppedType
	{
		LocalPlayer = 0,
		ScorePoint = LocalPlayer,
		NetworkedPlayer,
		RemoveIt
	}
}
