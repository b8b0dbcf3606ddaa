using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>J8: the map and the parties.</summary>
public class TravelTests
{
	[Fact]
	public void MapSkipsLoginGameDen()
	{
		World.SkipAs("1001");
		var levels = ChartDataObject<LevelDef, LevelChartData>.instance.defList;
		LevelDef den = new LevelDef { defID = "-2", defName = "Den", levelType = ELevelType.DEN };
		LevelDef game = new LevelDef { defID = "-3", defName = "Game", levelType = ELevelType.MINIGAME };
		levels.Add(den);
		levels.Add(game);
		try
		{
			// Opened twice, the map lists each level once: not the login, mini-game and den levels.
			Program.Run("click UI_HUD.BtnClicked_Map");
			Program.Run("click UIWindow[UI_Map].Close");
			Program.Run("click UI_HUD.BtnClicked_Map");
			string[] buttons = Object.FindObjectsOfType<UI_Btn_MapItem>().Select(button => button.name).ToArray();
			Assert.Equal(new[] { "World", "Tutorial", "Coral_Canyons/World", "Bunny_Party", "PetStore", "Jamaa/Interior_Store", "Jamaa/Interior_Jam_Mart" }, buttons);
		}
		finally
		{
			levels.Remove(den);
			levels.Remove(game);
		}
	}

	[Fact]
	public void PartyAsksForAvatar()
	{
		// The bunny party asks a wolf that owns no bunny for one.
		World.SkipAs("1002");
		Program.Run("click UI_HUD.BtnClicked_Parties");
		Program.Run("click UI_Btn_Party[0].BtnClicked_GotoParty");
		Assert.Equal(LocalizationChartData.Format("26385", "Bunny"), ((UI_Popup_RequiredAvatar)WindowManager.GetWindow("UI_Popup_RequiredAvatar")).message.text);
		Assert.Equal("1446", World.Levels.currentLevelID);

		// Owning one, the player goes to the party's level.
		Program.Run("click UI_Popup_RequiredAvatar.BtnClicked_Cancel");
		AvatarXtHandler.RequestAvatarAdd("1001", "1", "2", "3");
		Program.Step(5);
		Program.Run("click UI_Btn_Party[0].BtnClicked_GotoParty");
		ServerTests.StepUntil(() => World.Levels.levelLoaded && World.Levels.currentLevelID == "1448");
		Assert.Equal("1448", World.Levels.currentLevelID);
	}
}
