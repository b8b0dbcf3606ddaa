using System.Linq;
using Xunit;

/// <summary>J11: the player's avatars, switched, bought and recycled.</summary>
public class AvatarTests : IClassFixture<ServerFixture>
{
	static UserInfo Me { get { return UserInfo.Me.User; } }

	[Fact]
	public void SwitchViaServer()
	{
		World.LogIn("alice");
		Program.Run("click UI_HUD.BtnClicked_AvatarSwitch");
		Program.Run("click UI_Btn_AvatarSelect[Brave Wolf].BtnClicked");
		ServerTests.StepUntil(() => Me.CurrentAvInfo.invId == 2 && !World.IsOpen("UI_Window_AvatarSwitch"));

		Assert.Equal("Brave Wolf", Avatar_Local.instance.info.LocalizedName);
		Assert.Contains("labelNameBar: Brave Wolf", Program.Screen());
	}

	[Fact]
	public void CurrentAvatarCloses()
	{
		World.SkipAs("1001");
		Program.Run("click UI_HUD.BtnClicked_AvatarSwitch");
		int switches = World.Count("Network.as", () => Program.Run("click UI_Btn_AvatarSelect[Bunny].BtnClicked"));

		Assert.Equal(0, switches);
		Assert.False(World.IsOpen("UI_Window_AvatarSwitch"));
	}

	[Fact]
	public void DisallowedRefused()
	{
		// In the bunny party the switch window offers the bunny only, and a switch to the wolf is refused.
		World.SkipAs("1001");
		AvatarXtHandler.RequestAvatarAdd("1002", "1", "2", "3");
		Program.Step(5);
		World.Levels.TeleportToLevel("1448");
		ServerTests.StepUntil(() => World.Levels.levelLoaded && World.Levels.currentLevelID == "1448");
		Program.Run("click UI_HUD.BtnClicked_AvatarSwitch");
		ServerTests.StepUntil(() => Program.Screen().Contains("labelName: Bunny"));
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(Program.Screen(), "UI_Btn_AvatarSelect"));
		int switches = World.Count("Network.as", () => UI_Window_AvatarSwitch.instance.Switch(Me.GetAvatarByInvId(2)));
		Program.Step(1);

		Assert.Equal(0, switches);
		Assert.Equal(LocalizationChartData.GetString("18824"), World.Popup()._message.text);
		Assert.Equal("1001", Me.CurrentAvInfo.defID);
	}

	[Fact]
	public void AbAdds()
	{
		// Bob buys a bunny: his second avatar, named from the parts sent; a second bunny is refused.
		World.LogIn("bob");
		Assert.True(World.Answer("Network.aa", () => AvatarXtHandler.RequestAvatarAdd("1001", "31", "32", "33")));
		Assert.Equal("31|32|33", Me.AvatarList.Single(avatar => avatar.defID == "1001").LocalizedName);

		Assert.False(World.Answer("Network.aa", () => AvatarXtHandler.RequestAvatarAdd("1001", "31", "32", "33")));
		Assert.Equal(2, Me.AvatarList.Count);

		// The Puppy costs 300 of his 200 gems: the picker shows the need-gems popup, the server refuses.
		Program.Run("click UI_HUD.BtnClicked_AvatarSwitch");
		Program.Run("click UI_Window_AvatarSwitch.BtnClicked_AddAvatar");
		ServerTests.StepUntil(() => World.IsOpen("UI_Window_AvatarCreate"));
		Program.Run("click UI_Window_AvatarCreate.BtnClicked_Choose");
		Assert.NotNull(World.Popup("UI_Popup_NeedGems"));
		Assert.False(World.Answer("Network.aa", () => AvatarXtHandler.RequestAvatarAdd("35401", "31", "32", "33")));
		Assert.Equal(200, UserInfo.Me.Gems);
	}
}

/// <summary>J11: buying and recycling an avatar at its chart prices, on a server of its own, as it changes alice's.</summary>
public class AvatarRecycleTests : IClassFixture<ServerFixture>
{
	static UserInfo Me { get { return UserInfo.Me.User; } }

	[Fact]
	public void AnAvatarIsBoughtAndRecycledAtItsChartPrices()
	{
		// Alice buys the Puppy the purchase list offers (StoreCost 300 of her 500 gems), then
		// recycles it for its StoreRecycleValue (75); not the avatar she is using.
		World.LogIn("alice");
		Program.Run("click UI_HUD.BtnClicked_AvatarSwitch");
		Program.Run("click UI_Window_AvatarSwitch.BtnClicked_AddAvatar");
		ServerTests.StepUntil(() => World.IsOpen("UI_Window_AvatarCreate"));
		Assert.Contains("labelAvatarName: Puppy", Program.Screen());
		Program.Run("click UI_Window_AvatarCreate.BtnClicked_Choose");
		ServerTests.StepUntil(() => World.IsOpen("UI_Window_CreateAName"));
		Program.Run("click UI_Window_CreateAName.BtnClicked_OK");
		ServerTests.StepUntil(() => Me.AvatarList.Count == 3);
		Assert.Equal(200, UserInfo.Me.Gems);

		int puppy = Me.AvatarList.Single(avatar => avatar.defID == "35401").invId;
		Assert.True(World.Answer("Network.ak", () => AvatarXtHandler.RequestAvatarRecycle(puppy)));
		Assert.Equal(275, UserInfo.Me.Gems);
		Assert.False(World.Answer("Network.ak", () => AvatarXtHandler.RequestAvatarRecycle(Me.CurrentAvInfo.invId)));
		Assert.Equal(2, Me.AvatarList.Count);
	}
}
