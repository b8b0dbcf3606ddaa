/*
 * Tests offline play: Skip on the login window reaches the world on the fake server with the local
 * avatar, a user var reply is parsed into values and bits, and an avatar survives a Base64 round
 * trip. It also checks that offlineOnly forces the fake server when a real server is asked for.
 * The listener in the first test is removed in finally, so a failure does not leave it attached.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class OfflineTests
{
	[Fact]
	public void SkipOnTheLoginWindowReachesTheWorldWithTheLocalAvatar()
	{
		TestGame.Start();
		bool firstWorldInit = false;
		MessageHandler onFirstWorld = message => firstWorldInit = true;
		MessageDispatcher.AddListener("FirstWorldInit", onFirstWorld);
		try
		{
			Program.Run("click UI_Window_Account_Login.BtnClicked_Skip");
			for (int i = 0; i < 600 && Avatar_Local.instance == null; i++) Program.Step(1);
		}
		finally
		{
			MessageDispatcher.RemoveListener("FirstWorldInit", onFirstWorld);
		}

		Assert.True(NetworkManager.IsFakeServerMode);
		Assert.Equal("1446", SingletonManagerBase<LevelManager>.instance.currentLevelID);
		Assert.True(firstWorldInit);
		Assert.NotNull(Avatar_Local.instance);
		Assert.Same(UserInfo.Me.User.CurrentAvInfo, Avatar_Local.instance.avatarInfo);
		Assert.Contains("[UI_HUD]\n  labelUsername: Offline", Program.Screen());
	}

	[Fact]
	public void TheUserVarReplyIsReadIntoTheUsersVarsAndBits()
	{
		TestGame.Start();
		// The reply holds pairs of var id and value after its first three fields: 20515 is 68 and
		// 19813 is 1.
		SingletonManagerBase<NetworkManager>.instance.OnStrMessageReceived(new[] { "zg", "-1", "2", "20515", "68", "19813", "1" });

		Assert.Equal(1, UserInfo.Me.GetUserVar("19813"));
		// 68 is 64 + 4, so bits 6 and 2 are set and bit 3 is clear.
		Assert.True(UserInfo.Me.GetUserVarBit("20515", 2));
		Assert.True(UserInfo.Me.GetUserVarBit("20515", 6));
		Assert.False(UserInfo.Me.GetUserVarBit("20515", 3));

		UserInfo.Me.SetUserVar("20515", 3, false);
		// The expected value is 76, 68 with bit 3 (value 8) added.
		Assert.Equal(68 | 8, UserInfo.Me.GetUserVar("20515"));

		// A command with no handler changes no user var.
		SingletonManagerBase<NetworkManager>.instance.OnStrMessageReceived(new[] { "no-such-command", "-1", "x" });
		Assert.Equal(1, UserInfo.Me.GetUserVar("19813"));
	}

	[Fact]
	public void AnAvatarSurvivesItsBase64RoundTrip()
	{
		TestGame.Start();
		NetworkManager.LoginToFakeServer();
		AvatarInfo avatar = UserInfo.Me.User.CurrentAvInfo;
		avatar.LocalizedName = "Round Trip";

		List<AvatarAccessoryInfo> accessories;
		AvatarInfo copy = AvatarInfo.FromBase64String(avatar.ToBase64String(), out accessories);

		Assert.Equal("Round Trip", copy.LocalizedName);
		Assert.Equal(avatar.defID, copy.defID);
		Assert.Equal(avatar.colorBody2DefID, copy.colorBody2DefID);
		Assert.Equal(avatar.eyeDefID, copy.eyeDefID);
		Assert.Equal(avatar.hasEyelashes, copy.hasEyelashes);
		Assert.Empty(accessories);
		// The encoded avatar, with no accessories, decodes to 1 + 10 + 28 + 1 + 1 = 41 bytes.
		Assert.Equal(1 + 10 + 7 * 4 + 1 + 1, System.Convert.FromBase64String(avatar.ToBase64String()).Length);
	}

	[Fact]
	public void OfflineOnlyKeepsTheGameOnTheFakeServer()
	{
		TestGame.Start();
		GlobalSettingsManager settings = SingletonManagerBase<GlobalSettingsManager>.instance;

		NetworkManager.SetServerMode(ServerMode.RealServer);
		Assert.False(NetworkManager.IsFakeServerMode);

		settings.offlineOnly = true;
		NetworkManager.SetServerMode(ServerMode.RealServer);
		// With offlineOnly set, asking for the real server still leaves fake server mode on. The
		// flag is reset after the assert so later tests start from false.
		Assert.True(NetworkManager.IsFakeServerMode);
		settings.offlineOnly = false;
	}
}
