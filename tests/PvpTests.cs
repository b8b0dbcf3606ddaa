using System.Collections.Generic;
using MiniGames.Sorting;
using Xunit;

/// <summary>The mini-games of the offline menu's second page and the player-against-player games.</summary>
public class PvpTests
{
	[Fact]
	public void Sorting_WaveComplete_PaysHeartsAndMatches()
	{
		MiniGameTests.PlayOffline("Sorting", "29509");
		Program.Run("click SortingUIManager.BtnClicked_HowToPlayClose");
		List<string> log = MiniGameTests.Logged("GiveGems", () =>
		{
			// A good item in the incinerator is a miss; then three in their bin end the wave.
			foreach (string bin in new[] { "Incinerator", "BinA", "BinA", "BinA" })
			{
				Program.Run("wait 90");
				Program.Run("contact ItemA " + bin);
			}
			Program.Run("wait 90");
		});

		Assert.Equal(new[] { "GiveGems: 12, game=29518" }, log);
		Assert.Contains("heartCountLabel: 2\n  waveCountText: 1\n  matchCountText: 3/3", Program.Screen());

		// The third miss of the next wave ends the game.
		Program.Run("click SortingUIManager.BtnClicked_NextWave");
		for (int i = 0; i < 3; i++)
		{
			Program.Run("wait 60");
			Program.Run("contact ItemA Incinerator");
		}
		Program.Run("wait 90");
		Assert.Contains("overallGemsTicker", Program.Screen());
		Assert.False(SortingGameManager.instance.inputManager.enabled);
	}

	[Fact]
	public void PhantomRun_Checkpoints_Pay5Then10()
	{
		MiniGameTests.PlayOffline("Phantom Runner", "29510");
		List<string> log = MiniGameTests.Logged("GiveGems", "contact Runner Checkpoint1", "contact Runner Checkpoint2");

		Assert.Equal(new[] { "GiveGems: 5, game=29519", "GiveGems: 10, game=29519" }, log);
	}
}
