/*
 * Tests typed chat, a filter that blanks or stops lines, actions played by other players and the
 * report window. Say drives the chat window through clicks and typing. LineReachesOther uses
 * RawPlayer, a second connection whose raw server messages are read. The other tests start with
 * SkipAs and fake players and server messages through World.Other and World.Receive.
 */
using FENSANOR.NGUI;
using UnityEngine;
using Xunit;

/// <summary>J22: typed chat and its filter, actions, and reporting a player.</summary>
public class ChatTests : IClassFixture<ServerFixture>
{
	static string Bubble(ActorBase inActor)
	{
		return inActor.actorUI.labelChatBubble.text;
	}

	/// <summary>
	/// Opens chat from the HUD, types the line and sends it with no frame stepped, so the checks
	/// follow at once.
	/// </summary>
	static void Say(string inText)
	{
		Program.Run("click UI_HUD.BtnClicked_Chat");
		Program.Run("type UI_Window_Chat.chatInput " + inText);
		Program.Run("click UI_Window_Chat.Chat");
	}

	[Fact]
	public void LineReachesOther()
	{
		World.LogIn("alice");
		using RawPlayer bob = new RawPlayer("bob");
		Say("hi bob");

		// The other client gets a uc message carrying its room, the sender's server user ID, the
		// text and a trailing 0.
		Assert.Equal("%xt%uc%" + bob.roomId + "%" + UserInfo.Me.User.sfsUserId + "%hi bob%0%", bob.ReadUntil("%xt%uc%"));
		Assert.Equal("hi bob", Bubble(Avatar_Local.instance));
	}

	[Fact]
	public void FilterBlanksStops()
	{
		// A blocked word is blanked as the line is said.
		World.SkipAs("1001");
		// Each letter of the blocked word becomes #: six letters give six #.
		Say("you are stupid");
		Assert.Equal("you are ######", Bubble(Avatar_Local.instance));

		// A word never allowed stops the line with a warning.
		Say("my password is");
		Assert.Equal(LocalizationChartData.GetString("31501"), World.Popup()._message.text);
		Assert.False(World.IsOpen("UI_Window_Chat"));
		Assert.Equal("you are ######", Bubble(Avatar_Local.instance));
	}

	[Fact]
	public void QuotedLaugh()
	{
		World.SkipAs("1001");
		// A quoted laugh is refused with a popup, but the window stays open and nothing is said.
		Say("\"haha\"");

		Assert.Equal(LocalizationChartData.GetString("20391"), World.Popup()._message.text);
		Assert.True(World.IsOpen("UI_Window_Chat"));
		Assert.True(string.IsNullOrEmpty(Bubble(Avatar_Local.instance)));
	}

	[Fact]
	public void NoTypeChat()
	{
		World.SkipAs("1001");
		// With typing turned off, the chat button shows a popup and no chat window opens.
		UserInfo.Me.CanTypeChat = false;
		Program.Run("click UI_HUD.BtnClicked_Chat");
		Assert.Equal(LocalizationChartData.GetString("2803"), World.Popup()._message.text);

		Program.Run("click UIPopup.BtnClicked_OK");
		Assert.False(World.IsOpen("UI_Window_Chat"));
	}

	[Fact]
	public void OtherActionPlays()
	{
		World.SkipAs("1001");
		ActorBase bob = World.Other(7, "bob");
		// The received action names actor 7 and action 1858; only that actor plays it.
		World.Receive("ua", "1", "7", "1858");
		ServerTests.StepUntil(() => bob.CurrentActionDef != null);

		Assert.Equal("1858", bob.CurrentActionDef.defID);
		Assert.Null(Avatar_Local.instance.CurrentActionDef);
	}

	[Fact]
	public void ReportNeedsReason()
	{
		World.SkipAs("1001");
		UI_Window_Report.Open(World.Other(7, "bob").userInfo);
		Program.Step(2);
		Program.Run("click UI_Window_Report.BtnClicked_Submit");
		Assert.True(World.IsOpen("UI_Window_Report"));
		// Submit stays disabled until a reason is picked.
		Assert.False(((UI_Window_Report)WindowManager.GetWindow("UI_Window_Report")).buttonSubmit.isEnabled);

		Program.Run("click UI_Window_Report.BtnClicked_SelectReason");
		Assert.Equal(3, WindowManager.GetWindow("window_selectReportReason").GetComponentInChildren<UIGrid>().transform.childCount);
		// Clicking a reason button closes the picker and shows that reason's text.
		Program.Run("click UI_Btn_ReportReason.BtnClicked");
		Assert.False(World.IsOpen("window_selectReportReason"));
		Assert.Equal("Bad words", ((UI_Window_Report)WindowManager.GetWindow("UI_Window_Report")).labelReason.text);

		Program.Run("click UI_Window_Report.BtnClicked_Submit");
		Assert.False(World.IsOpen("UI_Window_Report"));
	}

	[Fact]
	public void PlayerHudHidesItsEmote()
	{
		// Nothing makes the player HUD: here one is made in the login level, and its emote goes once its time is up.
		TestGame.Start();
		UI_PlayerHUD hud = ((GameObject)Object.Instantiate(Resources.Load<GameObject>("UI_PlayerHUD"))).GetComponent<UI_PlayerHUD>();
		// The emote time is cut to 0.1 and a scale tween added, so Emote has an out tween to play;
		// 90 frames are then well past that time.
		hud.m_emoteTime = 0.1f;
		hud.m_emoteTweenOut = hud.gameObject.AddComponent<TweenScale>();
		Program.Step(1);
		hud.Emote();
		Program.Step(90);

		Assert.False(hud.m_emoticonBubble.activeSelf);
	}
}
