/*
 * Drives the mini-games through host input lines and checks the log lines and screen text that
 * result. MiniGameTests runs with no server. PlayOffline starts a fresh game and enters a game
 * through the offline menu; In and Until poll the level manager while stepping frames; Logged
 * collects Debug log lines during an action; Server hands the network manager a message as if the
 * server had sent it. MiniGameServerTests logs in real users on the ServerFixture. It restarts and
 * logs in again to show that gems were stored.
 */
using System;
using System.Collections.Generic;
using MiniGames;
using MiniGames.ClawMachine;
using MiniGames.HorseRace;
using MiniGames.HotCocoaMachine;
using MiniGames.Painting;
using MiniGames.PhantomBlast;
using UnityEngine;
using Xunit;

/// <summary>The mini-games, launched from their spot in the world or from the offline menu, played and left.</summary>
public class MiniGameTests
{
	/// <summary>
	/// Returns true only when both the level ID matches and the level reports loaded, so a caller
	/// never goes on while a level is named current but not yet loaded.
	/// </summary>
	internal static bool In(string inLevelID)
	{
		LevelManager levels = SingletonManagerBase<LevelManager>.instance;
		return levels.currentLevelID == inLevelID && levels.levelLoaded;
	}

	internal static void Until(Func<bool> inDone)
	{
		// Steps one frame at a time until inDone holds, but stops after 900 frames without
		// failing. Callers that need the condition assert it again afterwards, as
		// ExitGameSendsLeaveAndReturns does with In("1446").
		for (int i = 0; i < 900 && !inDone(); i++) Program.Step(1);
	}

	/// <summary>The offline menu's game of that name, loaded.</summary>
	internal static void PlayOffline(string inGame, string inLevelID)
	{
		// Restarts the game first, so the clicks below begin at the login window's offline-mode
		// button whatever the previous test left open.
		TestGame.Start();
		Program.Run("click UI_Window_Account_Login.BtnClicked_OfflineMode");
		Program.Run("click UI_Window_OfflineMode.BtnClicked_Games");
		// inGame picks the menu item by its name, which goes between the brackets of the click
		// line.
		Program.Run("click UI_Btn_OfflineModeItem[" + inGame + "].BtnClicked");
		// Waits up to 900 frames for inLevelID to load, then steps five more frames before the
		// caller acts.
		Until(() => In(inLevelID));
		Program.Step(5);
	}

	/// <summary>The lines logged while the host's input lines run, those starting with inPrefix.</summary>
	internal static List<string> Logged(string inPrefix, params string[] inLines)
	{
		// Runs each input line in turn inside one capture, so lines logged by any of them count.
		return Logged(inPrefix, () => { foreach (string line in inLines) Program.Run(line); });
	}

	internal static List<string> Logged(string inPrefix, Action inAction)
	{
		List<string> lines = new List<string>();
		// Keeps only messages that start with inPrefix. An empty prefix keeps every line, and
		// several tests filter those lines further.
		Action<string, LogType> onLog = (text, type) => { if (text.StartsWith(inPrefix)) lines.Add(text); };
		Debug.logMessageReceived += onLog;
		// The handler comes off in finally, so an assertion or exception inside inAction cannot
		// leave it subscribed and collecting log lines from later tests.
		try { inAction(); }
		finally { Debug.logMessageReceived -= onLog; }
		return lines;
	}

	internal static void Server(params string[] inMessage)
	{
		// The first field names the message, for example "ms", "mm" or "ml", and the rest are its
		// fields. This lets a test play the server's part in an offline game.
		SingletonManagerBase<NetworkManager>.instance.OnStrMessageReceived(inMessage);
	}

	[Fact]
	public void SplashPlayJoinsAndLoadsTheLevel()
	{
		World.SkipAs();
		bool joined = false;
		// Keeps the success entry of the dispatched Network.mj message; the test asserts it came
		// back true.
		MessageDispatcher.AddListener("Network.mj", message => joined = (bool)((DictionaryMessage)message)["success"]);

		Program.Run("click UI_MiniGame[Claw].BtnClicked_MiniGame");
		// Before Play is pressed, the splash shows how-to-play and hint text taken from the
		// localization chart.
		Assert.Contains("[UI_MiniGameSplash]\n  labelHowToPlay: " + LocalizationChartData.GetString("29541") + "\n  labelHint: " + LocalizationChartData.GetString("29531"), Program.Screen());
		Program.Run("click UI_MiniGameSplash.BtnClicked_Play");
		Until(() => In("29501"));

		Assert.True(joined);
		Assert.Equal("28623", ClawGameManager.instance.miniGameID);
		// The level to return to is the same 1446 that ExitGameSendsLeaveAndReturns waits for
		// after leaving.
		Assert.Equal("1446", MiniGameBase.returnLevelID);
		Assert.False(WindowManager.GetWindow("UI_Window_MiniGameSplash").IsOpen);
	}

	[Fact]
	public void ExitGameSendsLeaveAndReturns()
	{
		PlayOffline("Hot Cocoa", "29504");
		int leaves = 0;
		// Counts every Network.ml message dispatched while the game is exited through ExitGame and
		// then the close button. Exactly one is expected.
		MessageDispatcher.AddListener("Network.ml", message => leaves++);

		HCMGameManager.instance.ExitGame();
		Program.Run("click HCMGameManager.BtnClicked_Close");
		Until(() => In("1446"));

		Assert.Equal(1, leaves);
		Assert.True(In("1446"));
		// Once back, no launched mini-game definition may remain.
		Assert.Null(MiniGameBase.launchedMiniGameDef);
	}

	/// <summary>A claw round: the menu's yes, then the drop, with the draw's Random seeded.</summary>
	static void ClawRound(int inSeed)
	{
		PlayOffline("Claw", "29501");
		Program.Run("click ClawGameManager.MenuYes");
		// The seed is set just before the drop, so the draw is repeatable: seed 1 gives the win in
		// ClawWinShowsPrize and seed 3 the loss in ClawLossShowsRetry.
		UnityEngine.Random.InitState(inSeed);
		Program.Run("click ClawGameManager.DropCrane");
		// Lets 120 frames pass so the drop has finished before the screen is read.
		Program.Run("wait 120");
	}

	[Fact]
	public void ClawWinShowsPrize()
	{
		ClawRound(1);
		Assert.Contains("[ClawGameManager]\n  prizeNameLabel: Plush Bunny", Program.Screen());

		// Accepting logs exactly one MiniGame line and opens the prize popup; the claw menu then
		// asks again.
		List<string> log = Logged("MiniGame", "click ClawGameManager.AcceptPrize");
		Assert.Equal(new[] { "MiniGame 28623: prize prize" }, log);
		Assert.Contains("[UIPopup]\n  _message: prize", Program.Screen());
		Assert.Contains("menuPopLabel: Try the claw?", Program.Screen());
	}

	[Fact]
	public void ClawLossShowsRetry()
	{
		ClawRound(3);
		string screen = Program.Screen();
		Assert.Contains("[ClawGameManager]\n  menuPopLabel: No prize this time. Try again?", screen);
		Assert.DoesNotContain("prizeNameLabel", screen);
	}

	[Fact]
	public void SetClawPositionClamps()
	{
		PlayOffline("Claw", "29501");
		Program.Run("click ClawGameManager.MenuYes");
		ClawGameManager claw = ClawGameManager.instance;

		// Asks beyond the bounds on each side. The target is clamped to +boundsX or -boundsX, and
		// after 120 frames the crane stands exactly there.
		claw.SetClawPosition(10f);
		Assert.Equal(claw.boundsX, claw.moveToXPos);
		Program.Step(120);
		Assert.Equal(claw.boundsX, claw.crane.localPosition.x);

		claw.SetClawPosition(-10f);
		Assert.Equal(-claw.boundsX, claw.moveToXPos);
		Program.Step(120);
		Assert.Equal(-claw.boundsX, claw.crane.localPosition.x);
	}

	/// <summary>The horse race offline, where the test is its server: the local player rides as pid 0 after a rider of pid 9.</summary>
	static HorseRaceGameManager RaceWithAnOutOfRangeRider()
	{
		PlayOffline("Horse Race", "29503");
		// The second rider's entry carries the local user's sfsUserId, and five frames let the
		// game take the message in.
		Server("ms", "1", "2", "0", "7", "100", "9", "5", "ghost", "0", UserInfo.Me.sfsUserId.ToString(), "Offline", "6");
		Program.Step(5);
		return HorseRaceGameManager.instance;
	}

	[Fact]
	public void OutOfRangePidSkipped()
	{
		HorseRaceGameManager race = RaceWithAnOutOfRangeRider();
		Assert.Equal(0, race._myPlayer._pId);
		Assert.Equal(HorseRaceGameManager.GameState.WAITING_FOR_START, race._gameState);

		// Messages about pid 9 and pid -1 must be passed over; the state still reads
		// WAITING_FOR_START after all three and five frames.
		Server("mm", "1", "boo", "9");
		Server("mm", "1", "pos", "-1", "500", "400", "4");
		Server("ml", "1", "9");
		Program.Step(5);
		Assert.Equal(HorseRaceGameManager.GameState.WAITING_FOR_START, race._gameState);
	}

	[Fact]
	public void ResultPlacesClampToSix()
	{
		HorseRaceGameManager race = RaceWithAnOutOfRangeRider();
		// The places in this result message run past six. The local player's finish place is still
		// asserted as 6, and the state moves to RACE_RESULTS at once, with no frame stepped.
		Server("mm", "1", "rr", "5", "1", "0", "9", "1", "2", "2", "3", "3", "4", "4", "5", "5", "0", "0", "7");

		Assert.Equal(HorseRaceGameManager.GameState.RACE_RESULTS, race._gameState);
		Assert.Equal(6, race._myPlayer._finishPlace);
	}

	[Fact]
	public void JumpRefusedUntilItsTimerRunsOut()
	{
		HorseRaceGameManager race = RaceWithAnOutOfRangeRider();
		// The intro message, a wait for WAITING_FOR_INTRO_COMPLETE, then the start message. Only
		// after that can the rider jump.
		Server("mm", "1", "ri", "7", "1", "0");
		Until(() => race._gameState == HorseRaceGameManager.GameState.WAITING_FOR_INTRO_COMPLETE);
		Server("mm", "1", "rs");
		Program.Step(5);

		// The first jump succeeds and an immediate second one is refused. After 60 frames a jump
		// is allowed again.
		Assert.True(race._myPlayer.jump());
		Assert.False(race._myPlayer.jump());
		Program.Step(60);
		Assert.True(race._myPlayer.jump());
	}

	[Fact]
	public void CupColourCocoaEndsRound()
	{
		PlayOffline("Hot Cocoa", "29504");
		// Three cocoa selections are made, but only those that follow OnSelectColorClicked log an
		// HCM line. Each is followed by a SUCCESS game-over line, so two rounds are logged: cup 1
		// at colour 1 with White, then cup 0 at colour 0 with Brown.
		List<string> log = Logged("", "click HCMCocoaSelector.Selected White", "click HCMCupSelector.Selected 1 0", "click HCMCupSelector.OnSwapColorClicked",
			"click HCMCupSelector.OnSelectColorClicked", "click HCMCocoaSelector.Selected White",
			"click HCMCupSelector.Selected 0 0", "click HCMCupSelector.OnSelectColorClicked", "click HCMCocoaSelector.Selected Brown");

		// The empty prefix captured every line; only HCM and MiniGame lines are compared.
		Assert.Equal(new[] { "HCM: cup 1 colour 1 with White", "MiniGame 29513: game over, SUCCESS", "HCM: cup 0 colour 0 with Brown", "MiniGame 29513: game over, SUCCESS" },
			log.FindAll(line => line.StartsWith("HCM") || line.StartsWith("MiniGame")));
	}

	[Fact]
	public void CycleCupColorWraps()
	{
		PlayOffline("Hot Cocoa", "29504");
		Program.Run("click HCMCupSelector.Selected 0 0");
		HCMCup cup = UnityEngine.Object.FindObjectOfType<HCMCupSelector>().cups[0];
		List<int> colours = new List<int>();
		// Three swaps on cup 0 read 1, 2, then 0: the index wraps after its third colour.
		for (int i = 0; i < 3; i++)
		{
			Program.Run("click HCMCupSelector.OnSwapColorClicked");
			colours.Add(cup.cupColorIndex);
		}

		Assert.Equal(new[] { 1, 2, 0 }, colours);
		// After the wrap, colour 0's object is active again and colour 2's is not.
		Assert.True(cup.cups[0].cupColors[0].activeSelf);
		Assert.False(cup.cups[0].cupColors[2].activeSelf);
	}

	[Fact]
	public void StrokeUndoRedo()
	{
		PlayOffline("Painting", "29505");
		// The first z has nothing to undo and logs nothing. x redoes the stroke that z undid. The
		// final z, with none left, logs nothing, which leaves six lines.
		List<string> log = Logged("Painting:", "key z", "press 100 100", "move 300 200", "release", "press 400 100", "move 500 200", "release", "key z", "key x", "key z", "key z", "key z");

		Assert.Equal(new[] { "Painting: stroke queued, 1 to undo", "Painting: stroke queued, 2 to undo", "Painting: stroke undone, 1 to undo",
			"Painting: stroke redone, 2 to undo", "Painting: stroke undone, 1 to undo", "Painting: stroke undone, 0 to undo" }, log);
	}

	[Fact]
	public void RingWrapCommitsOldest()
	{
		PlayOffline("Painting", "29505");
		PaintingCanvas canvas = UnityEngine.Object.FindObjectOfType<PaintingCanvas>();
		List<string> strokes = new List<string>();
		// The loop is inclusive, so it makes one stroke more than paintActionBufferSize. The undo
		// count stays at 8, and nine z presses undo only eight strokes.
		for (int i = 0; i <= canvas.paintActionBufferSize; i++) strokes.AddRange(new[] { "press 100 100", "release" });
		List<string> log = Logged("Painting:", strokes.ToArray());

		Assert.Equal("Painting: stroke queued, 8 to undo", log[log.Count - 1]);
		// After the wrap, the permanent camera's clear flags must read Depth.
		Assert.Equal(CameraClearFlags.Depth, canvas.permanentCamera.clearFlags);
		Assert.Equal(8, Logged("Painting:", "key z", "key z", "key z", "key z", "key z", "key z", "key z", "key z", "key z").Count);
	}

	[Fact]
	public void FallRestartsKeepingGhost()
	{
		PlayOffline("Phantom Blast", "29506");
		PhantomBlastGameManager game = PhantomBlastGameManager.instance;
		Program.Step(120);
		// Drops the ball far below the level. After 120 frames the level has restarted with the
		// ball at y 0 and a replay ghost present.
		game.playerBall.transform.position = new Vector3(0f, -1000f, 0f);
		Program.Step(120);

		Assert.Equal(0f, game.playerBall.transform.position.y);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PhantomBlastReplayGhost>());
		Assert.Contains("levelNameText: Graveyard", Program.Screen());

		// Touching Finish moves on to the Crypt level and removes the ghost.
		Program.Run("contact playerBall Finish");
		Assert.Null(UnityEngine.Object.FindObjectOfType<PhantomBlastReplayGhost>());
		Assert.Contains("levelNameText: Crypt", Program.Screen());
	}

	[Fact]
	public void ARestartBeforeTheFirstSampleMakesNoGhost()
	{
		PlayOffline("Phantom Blast", "29506");
		PhantomBlastGameManager game = PhantomBlastGameManager.instance;
		// Waits for the ready text to hide and then fails at once. No ghost may appear, and the
		// level stays the same.
		Until(() => !game.readyText.gameObject.activeSelf);

		Program.Run("click PhantomBlastGameManager.OnLevelFailed");
		Assert.Null(UnityEngine.Object.FindObjectOfType<PhantomBlastReplayGhost>());
		Assert.Contains("levelNameText: Graveyard", Program.Screen());
	}

	[Fact]
	public void CompressRecordingKeepsStops()
	{
		PlayOffline("Phantom Blast", "29506");
		PhantomBlastGameManager game = PhantomBlastGameManager.instance;
		Program.Step(120);
		// Thirty frames of moving 0.5 along x, then thirty frames standing still. The failure must
		// log a detected stop and a compression that removed at least one sample.
		for (int i = 0; i < 30; i++)
		{
			game.playerBall.transform.position += new Vector3(0.5f, 0f, 0f);
			Program.Step(1);
		}
		Program.Step(30);
		List<string> log = Logged("", "click PhantomBlastGameManager.OnLevelFailed");

		Assert.Contains("COMPRESSION: Stop Detected", log);
		Assert.Contains(log, line => line.StartsWith("Recording Compressed: Removed ") && !line.StartsWith("Recording Compressed: Removed 0 "));
	}
}

/// <summary>The mini-games that the server stand-in takes part in.</summary>
public class MiniGameServerTests : IClassFixture<ServerFixture>
{
	static void LogIn(string inUserName)
	{
		// The password is the user name followed by "123". The wait ends once level 1446 is loaded
		// and the local avatar exists.
		TestGame.EnterLogIn(inUserName, inUserName + "123");
		ServerTests.StepUntil(() => MiniGameTests.In("1446") && Avatar_Local.instance != null);
	}

	[Fact]
	public void GemAwardWaitsForSerialAndEncodes()
	{
		TestGame.Start();
		LogIn("bob");
		int gems = UserInfo.Me.Gems;
		// Outside a game the award is only queued: the single line logged is the enqueue.
		Assert.Equal(new[] { " - Enqueue!" }, MiniGameTests.Logged(" - ", () => MinigameXtHandler.GiveGems(12, "29513")));
		List<string> sent = MiniGameTests.Logged(" - ", () =>
		{
			// Loading a mini-game sends the queued count. After a restart and a new login, the
			// gems show the 12 added.
			SharedUtils.LoadMiniGame(MiniGameChartData.GetDefWithDefID("29513"));
			ServerTests.StepUntil(() => MiniGameTests.In("29504"));
			Program.Step(5);
		});
		Assert.Equal(new[] { " - Send queued gem count" }, sent);

		TestGame.Start();
		LogIn("bob");
		Assert.Equal(gems + 12, UserInfo.Me.Gems);
	}

	[Fact]
	public void WorldSpotSortingJoinsAndItsGemsAreCredited()
	{
		TestGame.Start();
		LogIn("alice");
		int gems = UserInfo.Me.Gems;
		Program.Run("click UI_MiniGame[Sorting].BtnClicked_MiniGame");
		Program.Run("click UI_MiniGameSplash.BtnClicked_Play");
		ServerTests.StepUntil(() => MiniGameTests.In("29509"));
		Program.Step(5);
		Program.Run("click SortingUIManager.BtnClicked_HowToPlayClose");
		// Three items go into their bin, 90 frames apart, and give a single 17-gem award. Logging
		// in again shows it credited.
		List<string> log = MiniGameTests.Logged("GiveGems", "wait 90", "contact ItemA BinA", "wait 90", "contact ItemA BinA", "wait 90", "contact ItemA BinA", "wait 90");
		Assert.Equal(new[] { "GiveGems: 17, game=29518" }, log);

		TestGame.Start();
		LogIn("alice");
		Assert.Equal(gems + 17, UserInfo.Me.Gems);
	}

	[Fact]
	public void HorseRaceRunsSetupToResults()
	{
		TestGame.Start();
		LogIn("alice");
		SharedUtils.LoadMiniGame(MiniGameChartData.GetDefWithDefID("29512"));
		// Waits for the manager to exist and the fixture's server to carry the race through to
		// results, where the local player finishes first.
		ServerTests.StepUntil(() => HorseRaceGameManager.instance != null && HorseRaceGameManager.instance._gameState == HorseRaceGameManager.GameState.RACE_RESULTS);

		Assert.Equal(HorseRaceGameManager.GameState.RACE_RESULTS, HorseRaceGameManager.instance._gameState);
		Assert.Equal(1, HorseRaceGameManager.instance._myPlayer._finishPlace);

		// Exiting returns to level 1446.
		Program.Run("click HorseRaceUIManager.exitTheGame");
		ServerTests.StepUntil(() => MiniGameTests.In("1446"));
		Assert.True(MiniGameTests.In("1446"));
	}
}
