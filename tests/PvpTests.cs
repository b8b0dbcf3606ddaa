/*
 * Plays further offline-menu games and the player-against-player games, with the test sending the
 * server's side through MiniGameTests.Server. Sent switches on the network manager's verbose
 * logging and keeps the params of each logged request for one command. Results keeps the
 * game-over, gem and PVP-post lines in order. Cones reads the Scooped manager's private cone list
 * by reflection. With these, each test checks both what the client sends and what it concludes
 * from the messages it receives.
 */
using System;
using System.Collections.Generic;
using MiniGames.PopN;
using MiniGames.Scooped;
using MiniGames.Sorting;
using Xunit;

/// <summary>The mini-games of the offline menu's second page and the player-against-player games.</summary>
public class PvpTests
{
	static void Server(params string[] inMessage)
	{
		MiniGameTests.Server(inMessage);
	}

	/// <summary>The fields of each inCmd request that inAction sends.</summary>
	static List<string> Sent(string inCmd, Action inAction)
	{
		NetworkManager network = SingletonManagerBase<NetworkManager>.instance;
		// Verbose mode makes requests appear in the log under the MakeRequest prefix. It is
		// switched off in finally so later tests run without it.
		network.debugVerbose = true;
		try
		{
			// Keeps lines containing " cmd=<inCmd> ". The spaces stop "mm" from matching inside
			// another command name. From each line it keeps the text after "params=", whose seven
			// characters the +7 skips, for example "29517,sc_done".
			return MiniGameTests.Logged("NetworkManager.MakeRequest---", inAction)
				.FindAll(line => line.Contains(" cmd=" + inCmd + " ")).ConvertAll(line => line.Substring(line.IndexOf("params=") + 7));
		}
		finally { network.debugVerbose = false; }
	}

	static List<string> Results(Action inAction)
	{
		// Catches every line and keeps only game-over, GiveGems and PostPVPManager lines, in the
		// order they were logged.
		return MiniGameTests.Logged("", inAction).FindAll(line => line.StartsWith("MiniGame ") || line.StartsWith("GiveGems") || line.StartsWith("PostPVPManager"));
	}

	/// <summary>Pop'n offline, the test as its server: the player (sfs user 1) in slot 0 against bob, the round started.</summary>
	static void PopNStarted()
	{
		MiniGameTests.PlayOffline("Pop'n", "29507");
		// init seats the local player ("Offline") and bob. After start, 60 frames let the round
		// begin.
		Server("mm", "1", "init", "1", "Offline", "1", "2", "bob", "1");
		Server("mm", "1", "start", "42");
		Program.Step(60);
	}

	[Fact]
	public void PopN_ServerGameover_WinnerGets50AndResult()
	{
		PopNStarted();
		// 16 × 30 frames of play pass before the server ends the game.
		Program.Step(16 * 30);
		// gameover naming 0, the local player, pays 50 gems and posts a win against bob.
		List<string> log = Results(() => { Server("mm", "1", "gameover", "0"); Program.Step(60); });

		Assert.Equal(new[] { "MiniGame 29516: game over, SUCCESS", "GiveGems: 50, game=29516", "PostPVPManager: PVP 29516 against bob: won" }, log);
		Assert.Contains("infoTextFront: You win!", Program.Screen());
	}

	[Fact]
	public void PopN_InSlot1_AWinLightsTheLocalPlayersEffect()
	{
		MiniGameTests.PlayOffline("Pop'n", "29507");
		Server("mm", "1", "init", "2", "bob", "1", "1", "Offline", "1");
		Server("mm", "1", "start", "42");
		Program.Step(60);
		PopNGameManager game = PopNGameManager.instance;
		// The prefab's effects start hidden; the blank placeholders start shown.
		game.player1.winnerFX.SetActive(false);
		game.player2.winnerFX.SetActive(false);

		// Here the local player holds slot 1, yet gameover 1 lights player1's effect and leaves
		// player2's off. The test's name reads this as the effect following the local player.
		Server("mm", "1", "gameover", "1");
		Assert.True(game.player1.winnerFX.activeSelf);
		Assert.False(game.player2.winnerFX.activeSelf);
	}

	[Fact]
	public void PopN_ScoresSwapByScorerAndATiePays25()
	{
		MiniGameTests.PlayOffline("Pop'n", "29507");
		Server("mm", "1", "init", "1", "Offline", "1", "2", "bob", "1");
		// A pop before the round starts returns false and sends nothing.
		Assert.Empty(Sent("mm", () => Assert.False(PopNGameManager.instance.OnBalloonPopped(BalloonType.Yellow, PoppedType.ScorePoint, 0))));
		Server("mm", "1", "start", "42");
		Program.Step(60);

		// Each score message updates the HUD of the scorer it names. The second one changes only
		// player2's count, from 1 to 4, and player1's stays 3.
		Server("mm", "1", "score", "1", "3", "0", "1", "-1");
		Assert.Contains("player1Hud.playerMatches: 3\n  player2Hud.playerMatches: 1", Program.Screen());
		Server("mm", "1", "score", "2", "4", "0", "3", "7");
		Assert.Contains("player1Hud.playerMatches: 3\n  player2Hud.playerMatches: 4", Program.Screen());
		// NetworkPopped accepts balloon 7 once and refuses it the second time.
		Assert.True(PopNGameManager.instance.NetworkPopped(7));
		Assert.False(PopNGameManager.instance.NetworkPopped(7));

		// gameover 2 is a tie. It pays 25 gems and still posts as won.
		List<string> log = Results(() => { Server("mm", "1", "gameover", "2"); Program.Step(60); });
		Assert.Equal(new[] { "MiniGame 29516: game over, TIE", "GiveGems: 25, game=29516", "PostPVPManager: PVP 29516 against bob: won" }, log);
	}

	[Fact]
	public void PopN_BalloonPoppedBeforeItSpawns_LaterBalloonsTurnTheSame()
	{
		// A good balloon popped over the network before it spawns still takes its draws: the balloons after it are those of a run without the pop.
		List<HashSet<float>> yaws = new List<HashSet<float>>();
		// Two runs with the same start differ only in the score message's last field, "-1" or "0".
		// The sets of balloon yaws after 90 frames must be equal.
		foreach (string popped in new[] { "-1", "0" })
		{
			MiniGameTests.PlayOffline("Pop'n", "29507");
			Server("mm", "1", "init", "1", "Offline", "1", "2", "bob", "1");
			Server("mm", "1", "start", "42");
			Server("mm", "1", "score", "2", "1", "0", "0", popped);
			MiniGameTests.Until(() => PopNGameManager.instance.IsRoundActive());
			Program.Step(90);
			// Yaws go into a set, so the order FindObjectsOfType returns does not matter.
			yaws.Add(new HashSet<float>(Array.ConvertAll(UnityEngine.Object.FindObjectsOfType<BalloonMover>(), balloon => balloon.transform.eulerAngles.y)));
		}
		Assert.Equal(yaws[0], yaws[1]);
	}

	/// <summary>Scooped offline, the test as its server: the match's seats (the host's first: id, avatar, name) and seed 1234, the race started.</summary>
	static ScoopedGameManager ScoopedStarted(string inHostID, string inHostName, string inJoinerID, string inJoinerName)
	{
		TestGame.Start();
		Program.Run("click UI_Window_Account_Login.BtnClicked_OfflineMode");
		Program.Run("click UI_Window_OfflineMode.BtnClicked_Games");
		// The match's players and seed come while the level loads.
		Array.Find(UnityEngine.Object.FindObjectsOfType<UI_Btn_OfflineModeItem>(), item => item.name == "Scooped").BtnClicked();
		// Arrives right after the click, before any frame has run.
		Server("ms", "1", "29517", inHostID, inJoinerID, "1", inHostName, "1", inJoinerName, "1234");
		MiniGameTests.Until(() => MiniGameTests.In("29508"));
		Program.Step(5);
		// The how-to-play is closed before start, and 60 frames let the race begin.
		Program.Run("click ScoopedUIManager.BtnClicked_CloseHowToPlay");
		Server("mm", "1", "start");
		Program.Step(60);
		return ScoopedGameManager.instance;
	}

	[Fact]
	public void Scooped_KeyConeShown_CopyingItFirstWins27301()
	{
		List<ScoopedSelectionType>[] cones = Cones(ScoopedStarted("1", "Offline", "2", "bob"));
		List<string> log = null;
		List<string> sent = Sent("mm", () => log = Results(() =>
		{
			foreach (List<ScoopedSelectionType> cone in cones)
			{
				// Each cone is shown as keyCone before its selections are touched.
				Assert.Contains("  keyCone: " + string.Join(", ", cone) + "\n", Program.Screen());
				foreach (ScoopedSelectionType selection in cone)
				{
					Program.Run("touch " + selection);
				}
			}
			Program.Step(90);
		}));

		// Copying all five cones first sends sc_done and wins 30 gems. The fifth finished cone
		// then shows on player1.
		Assert.Contains("29517,sc_done", sent);
		Assert.Equal(new[] { "MiniGame 29517: game over, SUCCESS", "GiveGems: 30, game=29517" }, log);
		Assert.Contains("infoTextFront: You win!", Program.Screen());
		Assert.Contains("  player1.finishedCones[4]/cone: " + string.Join(", ", cones[4]) + "\n", Program.Screen());
	}

	[Fact]
	public void Scooped_TapAfterTheLastCone_IsIgnored()
	{
		// A tap in the end sequence after the fifth cone (short taps, as a touch line waits past the end) is ignored.
		foreach (List<ScoopedSelectionType> cone in Cones(ScoopedStarted("1", "Offline", "2", "bob")))
		{
			foreach (ScoopedSelectionType selection in cone)
			{
				// Hold, release and a 20-frame wait make short taps. The later extra tap after the
				// fifth cone must log no IndexOutOfRangeException.
				Program.Run("hold " + selection);
				Program.Run("release");
				Program.Run("wait 20");
			}
		}
		Assert.Empty(MiniGameTests.Logged("System.IndexOutOfRangeException", "hold Vanilla", "release", "wait 30"));
	}

	[Fact]
	public void Scooped_OpponentDoneFirst_Loses27300()
	{
		// The player joined bob's match: the seats swap, and the player's id with them.
		ScoopedGameManager game = ScoopedStarted("2", "bob", "1", "Offline");
		List<ScoopedSelectionType>[] cones = Cones(game);

		// A wrong first tap of a cone is not sent; the others are.
		Assert.Empty(Sent("mm", () => Program.Run("touch " + (cones[0][0] == ScoopedSelectionType.Vanilla ? "Mint" : "Vanilla"))));
		// bob, id 2, reports his cones done before the local player finishes.
		Server("mm", "1", "sc_done", "2");
		List<string> log = null;
		List<string> sent = Sent("mm", () => log = Results(() =>
		{
			foreach (List<ScoopedSelectionType> cone in cones)
			{
				foreach (ScoopedSelectionType selection in cone)
				{
					Program.Run("touch " + selection);
				}
			}
			Program.Step(90);
		}));

		// 19 clicks are sent, one per selection (1+2+4+5+7), but no sc_done, since bob finished
		// first. The loss still pays 10 gems.
		Assert.Equal(19, sent.FindAll(line => line.StartsWith("29517,sc_click,")).Count);
		Assert.DoesNotContain("29517,sc_done", sent);
		Assert.Equal(new[] { "MiniGame 29517: game over, FAILURE", "GiveGems: 10, game=29517" }, log);
		Assert.Contains("infoTextFront: You lose!", Program.Screen());

		// The cones are the seed's: 1, 2, 4, 5 and 7 long, toppings last; the same seed gives the same.
		Assert.Equal(new[] { 1, 2, 4, 5, 7 }, Array.ConvertAll(cones, cone => cone.Count));
		Assert.True(cones[2][3] >= ScoopedSelectionType.ChocolateSyrup && cones[3][4] >= ScoopedSelectionType.ChocolateSyrup);
		// Calling the private GenerateRandomCones again with 1234 must rebuild exactly the same
		// cones.
		typeof(ScoopedGameManager).GetMethod("GenerateRandomCones", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(game, new object[] { 1234 });
		Assert.Equal(cones, Cones(game));
	}

	static List<ScoopedSelectionType>[] Cones(ScoopedGameManager inGame)
	{
		// The private _cones field, read by reflection, holds the five cones in order.
		return (List<ScoopedSelectionType>[])typeof(ScoopedGameManager).GetField("_cones", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(inGame);
	}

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
		// Three misses in the second wave end the game: the gem ticker appears and input is turned
		// off.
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
		// Each checkpoint pays its own amount, first 5 and then 10.
		List<string> log = MiniGameTests.Logged("GiveGems", "contact Runner Checkpoint1", "contact Runner Checkpoint2");

		Assert.Equal(new[] { "GiveGems: 5, game=29519", "GiveGems: 10, game=29519" }, log);
	}

	[Fact]
	public void BestDressed_Close_SendsPiLayout()
	{
		MiniGameTests.PlayOffline("Best Dressed", "21886");
		MiniGameTests.Until(() => UI_AvatarCustomizer.instance != null && UI_AvatarViewer.instance.finishedSpawning);
		Program.Run("click UI_AvatarCustomizer.BtnClicked_Close");
		Assert.Contains("[UIPopup]\n  _message: Is this outfit your best?", Program.Screen());

		AvatarInfo look = UserInfo.Me.CurrentAvInfo;
		List<string> sent = Sent("mm", () => Program.Run("click UIPopup.BtnClicked_Yes"));
		// Yes sends a single pi request: the current look's colours, pattern and eyes, eyelashes
		// as 1 or 0, and a final 0.
		Assert.Equal(new[] { string.Join(",", "21903", "pi", look.colorBody1DefID, look.colorBody2DefID, look.colorPatternDefID, look.colorEyeDefID,
			look.patternDefID, look.eyeDefID, look.hasEyelashes ? "1" : "0", "0") }, sent);
	}

	[Fact]
	public void PvpInvite_AcceptRepliesOnceAndCloses()
	{
		World.SkipAs();
		Server("mp", "1", "29516", "0", "bob", "2");
		Program.Step(5);
		Assert.Contains("[UI_Popup_GameInvite]\n  labelNotification: bob wants to play Pop'n!", Program.Screen());

		List<string> sent = Sent("mp", () =>
		{
			// Accept is pressed twice, once by click and once by direct call, yet only one reply,
			// 29516,0, is sent, and the popup closes.
			Program.Run("click UI_Popup_GameInvite.BtnClicked_Accept");
			WindowManager.GetWindow("UI_Popup_GameInvite").GetComponent<UI_Popup_GameInvite>().BtnClicked_Accept();
		});
		Assert.Equal(new[] { "29516,0" }, sent);
		Assert.DoesNotContain("UI_Popup_GameInvite", Program.Screen());
	}

	[Fact]
	public void PvpInvite_PendingBlocksAnotherAndRegisteringDeclines()
	{
		World.SkipAs();
		List<string> sent = Sent("mp", () =>
		{
			MinigameXtHandler.sendMinigamePvpInvite("29516", "bob");
			MinigameXtHandler.sendMinigamePvpInvite("29517", "bob");
			// While the first invite is pending, the second is not sent and no new one may be
			// sent. The server's answer for 29516 clears that.
			Assert.False(MinigameXtHandler.canSendPvpInvite());
			Server("mp", "1", "29516", "3");
			MinigameXtHandler.sendMinigamePvpInvite("29517", "bob");
			// The cancel goes out as 29517,1, after which an invite may be sent again.
			MinigameXtHandler.sendMinigamePvpInviteCancel("29517");
			Assert.True(MinigameXtHandler.canSendPvpInvite());

			// With the register window open, bob's incoming invite is declined with 29517,1 and no
			// popup appears.
			WindowManager.OpenWindow("UI_Window_Account_Register");
			Program.Step(5);
			Server("mp", "1", "29517", "0", "bob", "2");
			Program.Step(5);
		});

		Assert.Equal(new[] { "29516,0,bob", "29517,0,bob", "29517,1", "29517,1" }, sent);
		Assert.DoesNotContain("UI_Popup_GameInvite", Program.Screen());
	}
}
