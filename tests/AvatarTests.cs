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
		// The switch window lists a bunny and a wolf in the world; in the bunny party the wolf is refused.
		World.SkipAs("1001");
		AvatarXtHandler.RequestAvatarAdd("1002", "1", "2", "3");
		Program.Step(5);
		Program.Run("click UI_HUD.BtnClicked_AvatarSwitch");
		World.Levels.TeleportToLevel("1448");
		ServerTests.StepUntil(() => World.Levels.levelLoaded && World.Levels.currentLevelID == "1448");
		int switches = World.Count("Network.as", () => Program.Run("click UI_Btn_AvatarSelect[1|2|3].BtnClicked"));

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
	}
}

/// <summary>J11: recycling an avatar, on a server of its own, as it takes one of alice's.</summary>
public class AvatarRecycleTests : IClassFixture<ServerFixture>
{
	[Fact]
	public void AkRemoves()
	{
		// Alice recycles Brave Wolf, not the avatar she is using.
		World.LogIn("alice");
		Assert.True(World.Answer("Network.ak", () => AvatarXtHandler.RequestAvatarRecycle(2)));
		Assert.Null(UserInfo.Me.User.GetAvatarByInvId(2));

		Assert.False(World.Answer("Network.ak", () => AvatarXtHandler.RequestAvatarRecycle(UserInfo.Me.User.CurrentAvInfo.invId)));
		Assert.Single(UserInfo.Me.User.AvatarList);
	}
}
