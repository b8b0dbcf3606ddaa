/*
 * Plays alice through Program.Run commands and stepped frames, while bob, a RawPlayer, sends and
 * reads the server's line protocol directly. The tests check that the two players meet in one room
 * and that moves pass between them. RoomTests uses the test server that ServerFixture starts.
 * OfflineRoomTests uses the login window's Skip button and needs no server. Every wait goes
 * through ServerTests.StepUntil, which returns quietly on timeout, so an unmet condition shows up
 * as the failing assertion that follows it.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Levels are rooms: the game as alice meets bob, a raw client of the stand-in's line protocol.</summary>
public class RoomTests : IClassFixture<ServerFixture>
{
	[Fact]
	public void TwoPlayersMeetInARoomAndOnesMoveReachesTheOther()
	{
		TestGame.Start();
		Program.Run("type UI_Window_Account_Login.UserNameInputAJ alice");
		Program.Run("type UI_Window_Account_Login.PasswordInputAJ alice123");
		Program.Run("click UI_Window_Account_Login.BtnClicked_LogIn");
		// Alice must be in a loaded level with her local avatar built before bob connects, because
		// bob's first read expects her name.
		ServerTests.StepUntil(() => SingletonManagerBase<LevelManager>.instance.levelLoaded && Avatar_Local.instance != null);

		// Bob logs in on the web, then on the game server, and joins the world's room.
		using RawPlayer bob = new RawPlayer("bob");
		// ReadUntil collects what bob receives until an %xt%ac% message arrives, and alice's name
		// must be somewhere in that text.
		Assert.Contains("%alice%", bob.ReadUntil("%xt%ac%"));

		// This is a lambda, not a stored actor, so each wait looks bob up again. FirstOrDefault
		// gives null until bob's actor exists, and null entries in the list are skipped.
		Func<ActorBase> bobsAvatar = () => AvatarManager.instance.Avatars.FirstOrDefault(actor => actor != null && actor.info.userInfo.UserName == "bob");
		ServerTests.StepUntil(() => bobsAvatar() != null);
		// The position asserted below, (4, 0, 6), comes from this message's second to fourth
		// fields.
		bob.Send("au", "1", "4", "0", "6", "90", "1");
		ServerTests.StepUntil(() => bobsAvatar().transform.position == new Vector3(4, 0, 6));
		Assert.Equal(new Vector3(4, 0, 6), bobsAvatar().transform.position);
	}

	[Fact]
	public void MovesKeepTheirPointUnderACommaDecimalCulture()
	{
		// Under a ',' decimal culture an "au" is still written and read with '.'.
		World.LogIn("alice");
		using RawPlayer bob = new RawPlayer("bob");
		// CurrentCulture outlives this test, so the old culture is kept here and put back in
		// finally.
		CultureInfo culture = CultureInfo.CurrentCulture;
		// This is a clone of the invariant culture with ',' as the decimal separator and '.' as
		// the group separator, so 4.5 formatted under it reads "4,5".
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		CultureInfo.CurrentCulture = comma;
		try
		{
			// A press at screen point (900, 600), held for 60 frames and then released, makes
			// alice send an au message, which bob reads below.
			Program.Run("press 900 600");
			Program.Step(60);
			Program.Run("release");
			// Nothing bob reads up to and including the au message may hold a ',', so none of its
			// numbers used the current culture.
			Assert.DoesNotContain(",", bob.ReadUntil("%xt%au%"));

			ServerTests.StepUntil(() => AvatarManager.GetByUserName("bob") != null);
			bob.Send("au", "1", "4.5", "0", "6", "90", "1");
			// A parse that followed the current culture would take '.' as a group separator here,
			// so x reaching exactly 4.5 shows the invariant format was used.
			ServerTests.StepUntil(() => AvatarManager.GetByUserName("bob").transform.position.x == 4.5f);
			Assert.Equal(4.5f, AvatarManager.GetByUserName("bob").transform.position.x);
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}
}

/// <summary>Levels are rooms offline too, joined on the game's own fake server.</summary>
public class OfflineRoomTests
{
	static LevelManager Levels { get { return SingletonManagerBase<LevelManager>.instance; } }

	/// <summary>
	/// Starts a fresh game, skips login and waits for level 1446, the level both offline tests
	/// begin in.
	/// </summary>
	static void Skip()
	{
		TestGame.Start();
		Program.Run("click UI_Window_Account_Login.BtnClicked_Skip");
		ServerTests.StepUntil(() => Levels.levelLoaded && Levels.currentLevelID == "1446");
	}

	[Fact]
	public void TravelToAnotherLevelAndBackBuildsOneLocalAvatarEachTime()
	{
		Skip();
		// Goes out to 18713 and back to 1446, loading a level twice. Single() throws on zero
		// avatars or on more than one, so an avatar left over from the previous level fails the
		// test.
		foreach (string levelID in new[] { "18713", "1446" })
		{
			Levels.TeleportToLevel(levelID);
			ServerTests.StepUntil(() => Levels.levelLoaded && Levels.currentLevelID == levelID);

			Assert.True(Levels.levelLoaded && LevelBase.instance.loaded);
			Assert.Equal(levelID, Levels.currentLevelID);
			Assert.Same(Avatar_Local.instance, AvatarManager.instance.Avatars.Single());
		}
	}

	[Fact]
	public void AFailedJoinLiftsTheLoadingScreenAndShowsItsPopup()
	{
		Skip();
		// The buddy-room join runs behind the load screen. The assertions then require the failure
		// popup, a closed load screen, level 1446 unchanged and IsLoading false.
		LevelManager.FadeToLoadScreen(() => RoomXtHandler.RequestJoinBuddyRoom("Login#1"));
		ServerTests.StepUntil(() => WindowManager.GetWindow("UI_Popup_OK") != null && WindowManager.GetWindow("UI_Popup_OK").IsOpen);

		Assert.Equal(LocalizationChartData.GetString("17102"), ((FENSANOR.NGUI.UIPopup)WindowManager.GetWindow("UI_Popup_OK"))._message.text);
		// The loading window must be neither open nor still opening, because a fade still under
		// way counts as the load screen left up.
		Assert.False(WindowManager.GetWindow("UI_Window_Loading").IsOpen || WindowManager.GetWindow("UI_Window_Loading").IsOpening);
		Assert.Equal("1446", Levels.currentLevelID);
		Assert.False(LevelManager.IsLoading);
	}
}
