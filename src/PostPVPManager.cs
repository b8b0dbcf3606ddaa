using UnityEngine;

/// <summary>
/// Keeps the result of the last player-against-player match, so that the game can speak of it
/// once the player is back in the world.
/// </summary>
public partial class PostPVPManager : SingletonManagerBase<PostPVPManager>
{
	/// <summary>
	/// One finished match: which game, against whom, and how it went.
	/// </summary>
	public class PostPVPResult
	{
		public enum PVPResult
		{
			won = 0,
			wonByQuit,
			lost
		}

		public string miniGameID;
		public string opponentName;
		public PVPResult result;
	}

	public PostPVPResult lastResult;

	public void SetPostPVPResult(string inMiniGameID, string inOpponentName, PostPVPResult.PVPResult inResult)
	{
		lastResult = new PostPVPResult { miniGameID = inMiniGameID, opponentName = inOpponentName, result = inResult };
		Log("PVP " + inMiniGameID + " against " + inOpponentName + ": " + inResult);
	}
}
