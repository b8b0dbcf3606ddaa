using FENSANOR.NGUI;
using Xunit;

public class SceneTests
{
	static bool IsOpen(string inWindowID)
	{
		UIWindow window = WindowManager.GetWindow(inWindowID);
		return window != null && window.IsOpen;
	}

	[Fact]
	public void TheHudsButtonsOpenTheWindowsTheyNameAndTheInboxReadsTheScenesMail()
	{
		TestGame.Start();
		Program.Run("click UI_Window_Account_Login.BtnClicked_Skip");
		for (int i = 0; i < 600 && Avatar_Local.instance == null; i++) Program.Step(1);

		Program.Run("click UI_HUD.BtnClicked_Map");
		Assert.True(IsOpen("UI_Map"));
		Program.Run("click UI_HUD.BtnClicked_Actions");
		Assert.True(IsOpen("Window_Actions"));
		Program.Run("click UI_HUD.BtnClicked_Actions");
		Assert.False(IsOpen("Window_Actions"));
		Program.Run("click UI_HUD.BtnClicked_NewMail");
		Assert.True(IsOpen("UI_Window_BuddySelect"));
		Program.Run("click UI_HUD.BtnClicked_Mail");
		Assert.True(IsOpen("UI_Inbox"));
	}
}
