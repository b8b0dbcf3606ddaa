/*
 * Runs the tutorial chest offline, one step after another. It skips into level 18713, touches the
 * chest twice and reads the single gift popup. OK then loads level 1446 with user var 19813 set to
 * 1, and a treasure chest there takes a touch.
 */
using UnityEngine;
using Xunit;

/// <summary>Offline: the tutorial's chest and its reward, then a treasure chest in the world.</summary>
public class ChestTests
{

	[Fact]
	public void TheTutorialChestGivesItsGemsOnceAndItsPopupLeadsToTheWorldWhereATreasureChestOpens()
	{
		World.SkipAs();
		World.Levels.TeleportToLevel("18713");
		ServerTests.StepUntil(() => World.Levels.levelLoaded && World.Levels.currentLevelID == "18713");

		Program.Run("touch TutorialChest");
		// The second touch is what IsGiftQueued checks below: two touches still leave only this
		// popup, with nothing waiting behind it.
		Program.Run("touch TutorialChest");
		UI_Popup_Gift popup = null;
		ServerTests.StepUntil(() => (popup = (UI_Popup_Gift)WindowManager.GetWindow("UI_Popup_Gift")) != null && popup.IsOpen);
		Program.Step(60);
		Assert.Equal("100 Gems", popup.labelItemName.text);
		Assert.False(UI_Popup_Gift.IsGiftQueued);

		Program.Run("click UI_Popup_Gift.BtnClicked_OK");
		ServerTests.StepUntil(() => World.Levels.levelLoaded && World.Levels.currentLevelID == "1446");
		Assert.Equal("1446", World.Levels.currentLevelID);
		Assert.Equal(1, UserInfo.Me.GetUserVar("19813"));

		Program.Run("touch UI_TreasureChest");
		Assert.True(Object.FindObjectOfType<UI_TreasureChest>().hasBeenClicked);
	}
}
