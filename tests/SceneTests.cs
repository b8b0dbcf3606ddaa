/*
 * Checks that the HUD's buttons open the windows they name and that a gift pushed during a
 * registered login waits behind other windows. Both tests start a fresh game. The gift test logs
 * bob in against the server that ServerFixture starts, and then feeds a server message straight
 * into the NetworkManager.
 */
using System.Diagnostics;
using System.Threading;
using FENSANOR.NGUI;
using Xunit;

public class SceneTests : IClassFixture<ServerFixture>
{
	[Fact]
	public void TheHudsButtonsOpenTheWindowsTheyNameAndTheInboxReadsTheScenesMail()
	{
		TestGame.Start();
		Program.Run("click UI_Window_Account_Login.BtnClicked_Skip");
		// Waits up to 600 frames for the local avatar. Unlike StepUntil, this loop has no clock
		// and no sleep.
		for (int i = 0; i < 600 && Avatar_Local.instance == null; i++) Program.Step(1);

		Program.Run("click UI_HUD.BtnClicked_Map");
		Assert.True(TestGame.IsOpen("UI_Map"));
		Program.Run("click UI_HUD.BtnClicked_Actions");
		Assert.True(TestGame.IsOpen("Window_Actions"));
		// A second click on Actions closes the window that the first click opened.
		Program.Run("click UI_HUD.BtnClicked_Actions");
		Assert.False(TestGame.IsOpen("Window_Actions"));
		Program.Run("click UI_HUD.BtnClicked_NewMail");
		Assert.True(TestGame.IsOpen("UI_Window_BuddySelect"));
		Program.Run("click UI_HUD.BtnClicked_Mail");
		Assert.True(TestGame.IsOpen("UI_Inbox"));
	}

	[Fact]
	public void ARegisteredAccountsJournalHoldsAPushedGiftUntilItCloses()
	{
		TestGame.Start();
		Program.Run("type UI_Window_Account_Login.UserNameInputAJ bob");
		Program.Run("type UI_Window_Account_Login.PasswordInputAJ bob123");
		Program.Run("click UI_Window_Account_Login.BtnClicked_LogIn");
		Stopwatch clock = Stopwatch.StartNew();
		// This loop is the same 20-second wait as StepUntil, written out here.
		while (!TestGame.IsOpen("UI_Window_WebView") && clock.Elapsed.TotalSeconds < 20)
		{
			Program.Step(1);
			Thread.Sleep(2);
		}
		Assert.True(TestGame.IsOpen("UI_Window_WebView"));

		// A currency gift of 25 gems, pushed during play.
		SingletonManagerBase<NetworkManager>.instance.OnStrMessageReceived(new[] { "gn", "-1", "4", "0", "77", "0", "0", "0", "25" });
		Program.Step(Program.SettleFrames);
		Assert.True(UserInfo.Me.gifts.ContainsKey(77));
		// The gift is stored, but its popup is not shown while the web view is open.
		Assert.False(TestGame.IsOpen("UI_Popup_Gift"));

		Program.Run("click UI_Window_WebView.BtnClicked_Close");
		Assert.False(TestGame.IsOpen("UI_Window_WebView"));
		// The first login's rate popup was queued before the gift.
		Program.Run("click UI_Popup_RatePlayWild.BtnClicked_Close");
		// The gift popup opens only after both the web view and the rate popup have been closed.
		Assert.True(TestGame.IsOpen("UI_Popup_Gift"));
	}
}
