/*
 * Drives the game through Program.Run commands (click a window method, type into a field, touch an
 * object) and Program.Step frames, then asserts on window state, localized label text, PlayerPrefs
 * and user vars. AccountTests plays whole account flows against the server fixture and waits on
 * its answers with ServerTests.StepUntil. AccountRuleTests stays offline and feeds the rules
 * directly: it sets UserInfo fields, dispatches messages by hand and opens windows by ID. Every
 * test begins with TestGame.Start, directly or through a helper. Within a test, TestGame.Start
 * with inKeepSaves lets a restart log back into a saved account.
 */
using System;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;
using Xunit;

/// <summary>Guest creation, registration, the parent gates, the login popups and redeeming, against the server stand-in.</summary>
public class AccountTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// If an OK popup is already open, this returns its message without waiting. A caller expecting
	/// a new message therefore waits for the text to change first, as the expired-login test does.
	/// </summary>
	static string PopupMessage()
	{
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Popup_OK"));
		return ((UIPopup)WindowManager.GetWindow("UI_Popup_OK"))._message.text;
	}

	/// <summary>
	/// Sends the credentials without waiting for the server; each caller steps until the window or
	/// world state it expects.
	/// </summary>
	static void LogIn(string inName, string inPassword)
	{
		TestGame.Start();
		TestGame.EnterLogIn(inName, inPassword);
	}

	[Fact]
	public void GuestCreationLogsTheGuestInAndTheTutorialChestPaysItsGemsOnce()
	{
		TestGame.Start();
		// Starting new, choosing an avatar and then going back from the naming window returns to
		// the avatar picker, and the game is still not connected.
		Program.Run("click UI_Window_Account_Login.BtnClicked_FirstPlay_StartNew");
		Program.Run("click UI_Window_AvatarCreate.BtnClicked_Choose");
		Program.Run("click UI_Window_CreateAName.BtnClicked_Back");
		Assert.True(UI_Window_AvatarCreate.instance.IsOpen);
		Assert.False(TestGame.IsOpen("UI_Window_CreateAName"));
		Assert.False(NetworkManager.IsConnected);

		// The guest is made only by the naming window's OK. After Next, the picked avatar is the
		// one checked below to have def ID 1002, named with the name the naming window generated.
		Program.Run("click UI_Window_AvatarCreate.BtnClicked_Next");
		Program.Run("click UI_Window_AvatarCreate.BtnClicked_Choose");
		Program.Run("click UI_Window_CreateAName.BtnClicked_OK");
		// Waits for both the level change and the local avatar, so the account list and UserInfo
		// are read after the guest's login has finished.
		ServerTests.StepUntil(() => SingletonManagerBase<LevelManager>.instance.currentLevelID == "18713" && Avatar_Local.instance != null);
		string guest = SingletonManagerBase<AccountListManager>.instance.GetCurrentAccount().Username;
		Assert.StartsWith("guest-", guest);
		Assert.Equal(guest, UserInfo.Me.UserName);
		Assert.Equal("1002", UserInfo.Me.User.CurrentAvInfo.defID);
		Assert.Equal(UI_Window_CreateAName.instance.generatedName, UserInfo.Me.User.CurrentAvInfo.LocalizedName);

		// The chest's 100 gems are the guest's as the tutorial ends; its chest opened again pays nothing.
		OpenTheTutorialChest();
		Assert.Equal(100, UserInfo.Me.Gems);
		// Teleporting to the level already loaded reloads it, which gives the chest a second
		// opening.
		SingletonManagerBase<LevelManager>.instance.TeleportToLevel("18713");
		ServerTests.StepUntil(() => SingletonManagerBase<LevelManager>.instance.currentLevelID == "18713" && SingletonManagerBase<LevelManager>.instance.levelLoaded);
		OpenTheTutorialChest();
		Assert.Equal(100, UserInfo.Me.Gems);
		// A restart that keeps saves, followed by Play Now, logs in as the saved guest. The 100
		// gems read then come from the server's record, not from the session that earned them.
		TestGame.Start(inKeepSaves: true);
		Program.Run("click UI_Window_Account_Login.BtnClicked_PlayNow");
		ServerTests.StepUntil(ServerTests.InTheWorld);
		Assert.Equal(100, UserInfo.Me.Gems);
	}

	static void OpenTheTutorialChest()
	{
		// The gift popup is awaited and confirmed, then the return to the world. The caller's gem
		// check therefore runs after the chest's answer has been handled.
		Program.Run("touch TutorialChest");
		Program.Run("touch TutorialChest");
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Popup_Gift"));
		Program.Run("click UI_Popup_Gift.BtnClicked_OK");
		ServerTests.StepUntil(ServerTests.InTheWorld);
	}

	[Fact]
	public void GuestRegistersAndGetsReward()
	{
		TestGame.Start();
		// A guest entry is put into the saved list and the game restarted keeping saves, so Play
		// Now logs in with that username and token.
		SingletonManagerBase<AccountListManager>.instance.AddAccountToList("guest-9", string.Empty, "guest9token");
		TestGame.Start(inKeepSaves: true);
		Program.Run("click UI_Window_Account_Login.BtnClicked_PlayNow");
		// After this login the rate popup and then the upsell open in turn, and each is closed
		// before the settings button is clicked.
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Popup_RatePlayWild"));
		Program.Run("click UI_Popup_RatePlayWild.BtnClicked_Close");
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Window_Upsell"));
		Program.Run("click UI_Window_Upsell.BtnClicked_Close");
		Program.Run("click UI_HUD.BtnClicked_Settings");
		Program.Run("click UI_Settings.BtnClicked_CreateAccount");
		Program.Run("type UI_Window_CreateUsername.inputUsername alice");
		Program.Run("type UI_Window_CreateUsername.inputPassword secret1");
		Program.Run("type UI_Window_CreateUsername.inputPasswordConfirm secret1");
		Program.Run("click UI_Window_CreateUsername.BtnClicked_Next");
		ServerTests.StepUntil(() => UI_Window_CreateUsername.instance.labelError.text.Length > 0);
		// A taken username is answered with the localized message followed by three suggested
		// names, one per line.
		Assert.Equal(LocalizationChartData.GetString("3181") + "\nalice1\nalice2\nalice3", UI_Window_CreateUsername.instance.labelError.text);

		// Only the username is retyped; the two password fields keep what was typed above.
		Program.Run("type UI_Window_CreateUsername.inputUsername carol");
		Program.Run("click UI_Window_CreateUsername.BtnClicked_Next");
		// Reaching the gender section is the sign that the name was accepted.
		ServerTests.StepUntil(() => UI_Window_CreateUsername.instance.sections.currentSection == UI_Window_CreateUsername.Sections.ESections.Gender);
		Program.Run("click UI_Window_CreateUsername.BtnClicked_Done");
		// An address that fails the check opens a popup and leaves the parent email step open for
		// another try.
		Program.Run("type UI_Window_ParentEmail.ParentEmailInput mom");
		Program.Run("type UI_Window_ParentEmail.ParentEmailConfirmInput mom");
		Program.Run("click UI_Window_ParentEmail.BtnClicked_CreateAccount");
		Assert.Equal(LocalizationChartData.GetString("3577"), PopupMessage());
		Program.Run("click UIPopup.BtnClicked_OK");
		Assert.True(UI_Window_Account_Register.instance.parentEmail.IsOpen);

		Program.Run("type UI_Window_ParentEmail.ParentEmailInput mom@example.com");
		Program.Run("type UI_Window_ParentEmail.ParentEmailConfirmInput mom@example.com");
		Program.Run("click UI_Window_ParentEmail.BtnClicked_CreateAccount");
		// A valid address creates the account, logs in under the new name and opens the web view.
		ServerTests.StepUntil(() => UserInfo.Me.UserName == "carol" && TestGame.IsOpen("UI_Window_WebView"));
		Program.Run("click UI_Window_WebView.BtnClicked_Close");
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Window_Account_Register_Reward"));
		Assert.True(TestGame.IsOpen("UI_Window_Account_Register_Reward"));
		// The saved list then holds only the new account; the guest entry added at the start is
		// gone.
		Assert.Equal(new[] { "carol" }, SingletonManagerBase<AccountListManager>.instance.AccountList.ConvertAll(account => account.Username));
	}

	[Fact]
	public void ExpiredLoginResendsOrChangesEmail()
	{
		LogIn("expired", "expired123");
		// An expired account's login opens the parent permission window instead of reaching the
		// world.
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Window_ParentPermission"));
		// Resend with the panel closed gives one message. Once the panel is open, its two email
		// fields drive the later resends.
		Program.Run("click UI_Window_ParentPermission.BtnClicked_ResendEmail");
		Assert.Equal(LocalizationChartData.GetString("21175"), PopupMessage());

		Program.Run("click UI_Window_ParentPermission.BtnClicked_OpenResendPanel");
		Program.Run("type UI_Window_ParentPermission.inputEmailAJ bad");
		Program.Run("type UI_Window_ParentPermission.inputEmail bad");
		Program.Run("click UI_Window_ParentPermission.BtnClicked_ResendEmail");
		// The first popup is never closed, so PopupMessage returns it at once until its text
		// changes; the wait is on that change.
		ServerTests.StepUntil(() => PopupMessage() != LocalizationChartData.GetString("21175"));
		// An invalid address gives a refusal and keeps the permission window open.
		Assert.Equal(LocalizationChartData.GetString("21551"), PopupMessage());
		Assert.True(TestGame.IsOpen("UI_Window_ParentPermission"));

		Program.Run("type UI_Window_ParentPermission.inputEmailAJ new@example.com");
		Program.Run("type UI_Window_ParentPermission.inputEmail new@example.com");
		Program.Run("click UI_Window_ParentPermission.BtnClicked_ResendEmail");
		ServerTests.StepUntil(() => PopupMessage() != LocalizationChartData.GetString("21551"));
		Program.Run("click UIPopup.BtnClicked_OK");
		// After a valid address and the popup's OK, the permission window is closed.
		Assert.False(TestGame.IsOpen("UI_Window_ParentPermission"));
	}

	[Fact]
	public void LoginPopupsOneAtATime()
	{
		LogIn("bob", "bob123");
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Window_WebView"));
		// Thirty more frames with the web view open do not bring up the rate popup: it waits for
		// the web view to close.
		Program.Step(30);
		Assert.False(TestGame.IsOpen("UI_Popup_RatePlayWild"));
		Program.Run("click UI_Window_WebView.BtnClicked_Close");
		// Closing the web view opens the rate popup within the same call, with no frame stepped.
		Assert.True(TestGame.IsOpen("UI_Popup_RatePlayWild"));

		Program.Run("click UI_Popup_RatePlayWild.BtnCicked_Main_Yes");
		Program.Run("click UI_Popup_RatePlayWild.BtnClicked_Rate_GotoAppStore");
		// Going to the store passes through the parent challenge, and the rate popup is closed by
		// then.
		Assert.True(TestGame.IsOpen("UI_Window_ParentChallenge"));
		Assert.False(TestGame.IsOpen("UI_Popup_RatePlayWild"));
	}

	[Fact]
	public void RedeemClosesRefusalsShowMessages()
	{
		LogIn("alice", "alice123");
		ServerTests.StepUntil(ServerTests.InTheWorld);
		Program.Run("click UI_HUD.BtnClicked_Settings");
		Program.Run("click UI_Settings.BtnClicked_RedeemCode");
		Program.Run("type UI_Window_CodeRedemption.CodeInputAJ GEMS100");
		Program.Run("click UI_Window_CodeRedemption.BtnClicked_SubmitCode");
		// A good code closes the redemption window once the server answers.
		ServerTests.StepUntil(() => !TestGame.IsOpen("UI_Window_CodeRedemption"));
		Assert.False(TestGame.IsOpen("UI_Window_CodeRedemption"));

		Program.Run("click UI_Settings.BtnClicked_RedeemCode");
		// Submitting again without typing a code gives a refusal popup.
		Program.Run("click UI_Window_CodeRedemption.BtnClicked_SubmitCode");
		Assert.Equal(LocalizationChartData.GetString("29167"), PopupMessage());
		Program.Run("click UIPopup.BtnClicked_OK");
		// An unknown code gives a different refusal, and the window stays open for another try.
		Program.Run("type UI_Window_CodeRedemption.CodeInputAJ NOPE");
		Program.Run("click UI_Window_CodeRedemption.BtnClicked_SubmitCode");
		Assert.Equal(LocalizationChartData.GetString("29168"), PopupMessage());
		Assert.True(TestGame.IsOpen("UI_Window_CodeRedemption"));
	}
}

/// <summary>The rules under the account windows and the login popups, offline.</summary>
public class AccountRuleTests
{
	/// <summary>
	/// LoginPopups records and closes only these windows. Any other popup that opens stays open and
	/// does not reset its quiet count.
	/// </summary>
	static readonly string[] LoginWindows = { "UI_Window_WebView", "UI_Window_ParentPermission", "UI_Window_Account_Register_Reward", "UI_Popup_WhatNext", "UI_Popup_RatePlayWild", "UI_Window_Upsell" };

	/// <summary>Offline in the world, with the first world load's popups closed.</summary>
	static void StartInTheWorld()
	{
		TestGame.Start();
		// Skip enters the world without logging in.
		Program.Run("click UI_Window_Account_Login.BtnClicked_Skip");
		// The loading window counts as gone when it was never made or when it is closed.
		ServerTests.StepUntil(() => Avatar_Local.instance != null && (UI_Window_Loading.instance == null || !UI_Window_Loading.instance.IsOpen));
		// A null setup drains the popups of the load already under way, without sending
		// FirstWorldInit.
		LoginPopups(null);
	}

	/// <summary>
	/// The popups of a first world load for the player inSetup makes (null: of the load under way),
	/// in the order they open, each closed once open, until none has opened for three seconds.
	/// </summary>
	static List<string> LoginPopups(Action<UserInfo> inSetup)
	{
		// The setup changes the player first; FirstWorldInit then reruns the first world load's
		// popup checks for that player.
		if (inSetup != null)
		{
			inSetup(UserInfo.Me);
			MessageDispatcher.SendMessage("FirstWorldInit");
		}
		List<string> shown = new List<string>();
		// quiet counts frames with no popup found. A find resets it to 0 and the loop's increment
		// makes it 1, so a run ends 89 frames after the last popup found, or after 90 frames if
		// none opened.
		for (int quiet = 0; quiet < 90; quiet++)
		{
			Program.Step(1);
			System.Threading.Thread.Sleep(2);
			// Windows open in the same frame are recorded in this list's order, not in the order
			// they opened.
			foreach (string id in LoginWindows)
			{
				UIWindow window = WindowManager.GetWindow(id);
				if (window != null && window.IsOpen)
				{
					shown.Add(id);
					// Closing each popup as soon as it is found lets the next one open in a later
					// frame, so the returned list covers the whole chain.
					window.Close();
					quiet = 0;
				}
			}
		}
		return shown;
	}

	[Fact]
	public void ChallengeOpensLinkOnlyWhenRight()
	{
		StartInTheWorld();
		// The URL noted here lets the wrong answer be shown to open nothing.
		WindowManager.OpenWindow("UI_Settings");
		string opened = Application.lastOpenedURL;
		Program.Run("click UI_Settings.BtnClicked_ManageAccount");
		UI_Window_ParentChallenge challenge = UI_Window_ParentChallenge.instance;
		// The challenge wants the product of its two shown numbers, so the product plus one is
		// always wrong: for example, 6 and 7 give 42, and 43 is typed.
		int answer = int.Parse(challenge.labelNum1.text) * int.Parse(challenge.labelNum2.text);
		Program.Run("type UI_Window_ParentChallenge.labelAnswer " + (answer + 1));
		Program.Run("click UI_Window_ParentChallenge.BtnClicked_SubmitAnswer");
		Assert.Equal(LocalizationChartData.GetString("20931"), ((UIPopup)WindowManager.GetWindow("UI_Popup_OK"))._message.text);
		Program.Run("click UIPopup.BtnClicked_OK");
		// After the refusal's OK the challenge is closed and the last opened URL is unchanged.
		Assert.False(challenge.IsOpen);
		Assert.Equal(opened, Application.lastOpenedURL);

		Program.Run("click UI_Settings.BtnClicked_ManageAccount");
		// The numbers are read again after reopening, since the answer must come from whatever the
		// challenge now shows.
		Program.Run("type UI_Window_ParentChallenge.labelAnswer " + int.Parse(challenge.labelNum1.text) * int.Parse(challenge.labelNum2.text));
		Program.Run("click UI_Window_ParentChallenge.BtnClicked_SubmitAnswer");
		Assert.Equal("https://parents.example.com/account?lang=en", Application.lastOpenedURL);
		// The right answer opens the account page with a language parameter and shows the
		// particles popup.
		Assert.True(WindowManager.GetWindow("UI_Popup_Particles").IsOpen);
	}

	[Fact]
	public void NameWheelsAndGender()
	{
		TestGame.Start();
		Program.Run("click UI_Window_Account_Login.BtnClicked_FirstPlay_StartNew");
		Program.Run("click UI_Window_AvatarCreate.BtnClicked_Choose");
		UI_Window_CreateAName.NameGeneratorSelectors wheels = UI_Window_CreateAName.instance.nameGenerator;
		Assert.Equal(new[] { "Brave", "Swift" }, wheels.nameSelector01._spawnedStrings.ConvertAll(label => label.name));

		// The shown name follows a gender switch of the second wheel at once.
		wheels.nameSelector01.SelectName("31001");
		wheels.nameSelector03.SelectName("31022");
		foreach (var (second, name) in new[] { ("31012", "Brave Moongirl"), ("31011", "Brave Starboy") })
		{
			wheels.nameSelector02.SelectName(second);
			Assert.Equal(name, UI_Window_CreateAName.instance.labelGeneratedName.text);
		}
	}

	[Fact]
	public void RegisterRefusalMessages()
	{
		StartInTheWorld();
		UI_Window_Account_Register register = (UI_Window_Account_Register)WindowManager.OpenWindow("UI_Window_Account_Register");
		// Two frames let the register window finish opening before Register is called.
		Program.Step(2);
		// Each refusal status is paired with the localization ID of the message it must show.
		var expected = new[] { (RegisterAccountStatus.TooManyEmails, "3573"), (RegisterAccountStatus.EmailBanned, "29285"), (RegisterAccountStatus.PasswordInvalid, "3568"), (RegisterAccountStatus.UserNameInvalid, "3181"), (RegisterAccountStatus.ServerError, "3579") };
		foreach (var (status, message) in expected)
		{
			register.Register();
			// The server's reply is faked by dispatching the register reply message, with the
			// status cast to int.
			MessageDispatcher.SendDictionaryMessage("Network.uar", "status", (int)status);
			Program.Step(2);
			Assert.Equal(LocalizationChartData.GetString(message), ((UIPopup)WindowManager.GetWindow("UI_Popup_OK"))._message.text);
			Program.Run("click UIPopup.BtnClicked_OK");
			// After each OK the parent email step is open again, so every status is tried from the
			// same step.
			Assert.True(register.parentEmail.IsOpen);
		}
	}

	[Fact]
	public void PerUserKeyWithNoUser()
	{
		TestGame.Start(1);
		// With no user loaded, a per-user key is saved under its bare name.
		LocalSaveManager.SetBool("JustRegistered", true, true);
		Assert.True(PlayerPrefs.HasKey("JustRegistered"));

		UserInfo.Me.Load(LitJson.JsonMapper.ToObject("{\"userName\":\"carol\"}"));
		LocalSaveManager.SetInt("savedOutfitCount", 2, true);
		// Once a user is loaded, the same kind of key gets the username and a dot in front:
		// savedOutfitCount becomes carol.savedOutfitCount.
		Assert.Equal(2, PlayerPrefs.GetInt("carol.savedOutfitCount"));
	}

	[Fact]
	public void PermissionTitleByDaysLeft()
	{
		TestGame.Start();
		// One day left and five days left use two different formats with the count as argument; -1
		// shows a plain title and hides the days label.
		var expected = new[] { (1, LocalizationChartData.Format("21028", new object[] { "1" }), true), (5, LocalizationChartData.Format("21027", new object[] { "5" }), true), (-1, LocalizationChartData.GetString("21031"), false) };
		foreach (var (days, title, daysShown) in expected)
		{
			UserInfo.Me.AccountExpirationDaysLeft = days;
			UI_Window_ParentPermission permission = (UI_Window_ParentPermission)WindowManager.OpenWindow("UI_Window_ParentPermission");
			Assert.Equal(title, permission.labelTitle.text);
			Assert.Equal(daysShown, permission.labelDaysLeft.gameObject.activeSelf);
			// Closing at once each round lets the next OpenWindow show the window again with the
			// new days left.
			permission.Close(true);
		}
	}

	[Fact]
	public void ExpiryReminderOncePerDay()
	{
		StartInTheWorld();
		// With no stored date, this load does not show the reminder, yet it stores today's day of
		// the month.
		PlayerPrefs.DeleteKey("ExpirationPopupDate");
		Assert.DoesNotContain("UI_Window_ParentPermission", LoginPopups(user => user.AccountExpirationDaysLeft = 5));
		Assert.Equal(DateTime.Today.Day, PlayerPrefs.GetInt("ExpirationPopupDate"));
		// Setups that change nothing keep the five days left set earlier, so only the stored day
		// decides.
		Assert.DoesNotContain("UI_Window_ParentPermission", LoginPopups(user => { }));

		// Day % 28 + 1 never equals today's day: day 5 gives 6, day 28 gives 1 and day 31 gives 4.
		// The stored date therefore reads as another day.
		PlayerPrefs.SetInt("ExpirationPopupDate", DateTime.Today.Day % 28 + 1);
		// The reminder then shows once and stores today's day again, so the following load skips
		// it.
		Assert.Contains("UI_Window_ParentPermission", LoginPopups(user => { }));
		Assert.DoesNotContain("UI_Window_ParentPermission", LoginPopups(user => { }));
	}

	[Fact]
	public void RatePopupLaunchAndFrequency()
	{
		StartInTheWorld();
		// The rate popup shows at 1, 4 and 7 logins, and not at 2 or 3.
		foreach (var (logins, shown) in new[] { (1, true), (2, false), (3, false), (4, true), (7, true) })
		{
			Assert.Equal(shown, LoginPopups(user => user.NumLogins = logins).Contains("UI_Popup_RatePlayWild"));
		}
		// With user var 28308 set, even a first login shows no rate popup.
		Assert.DoesNotContain("UI_Popup_RatePlayWild", LoginPopups(user => { user.NumLogins = 1; user.SetUserVar("28308", 20240101, false, true); }));
	}

	[Fact]
	public void WhatNextOnServerVar()
	{
		StartInTheWorld();
		// With var 27872 set and var 20515 cleared, WhatNext is the only popup; afterwards 27872
		// is 0 and bit 6 of 20515 is set.
		Assert.Equal(new[] { "UI_Popup_WhatNext" }, LoginPopups(user => { user.NumLogins = 2; user.SetUserVar("20515", 0, false, true); user.SetUserVar("27872", 1, false, true); }));
		Assert.Equal(0, UserInfo.Me.GetUserVar("27872"));
		Assert.True(UserInfo.Me.GetUserVarBit("20515", 6));

		// With 27872 left at 0, clearing 20515 brings no popup, yet the load sets bit 6 of 20515
		// again.
		Assert.Empty(LoginPopups(user => user.SetUserVar("20515", 0, false, true)));
		Assert.True(UserInfo.Me.GetUserVarBit("20515", 6));
	}

	[Fact]
	public void GuestGetsOnlyUpsell()
	{
		StartInTheWorld();
		// The reminder date is moved off today, which brought the reminder up in the test above; a
		// guest still gets only the upsell.
		PlayerPrefs.DeleteKey("JamaaJournalVersion");
		PlayerPrefs.SetInt("ExpirationPopupDate", DateTime.Today.Day % 28 + 1);
		PlayerPrefs.SetInt("JustRegistered", 1);
		Assert.Equal(new[] { "UI_Window_Upsell" }, LoginPopups(user => { user.IsGuest = true; user.AccountExpirationDaysLeft = 5; user.NumLogins = 2; }));
	}

	[Fact]
	public void AWindowOfANewStartKeepsNoListenerOfTheLast()
	{
		TestGame.Start(1);
		int heard = 0;
		// The listener counts closes of the window opened before the restart.
		WindowManager.OpenWindow("UI_Popup_WhatNext").OnCloseCompleteEvent.AddListener(window => heard++);
		TestGame.Start(1);
		WindowManager.OpenWindow("UI_Popup_WhatNext").Close(true);
		// The window of the same ID after a restart fires none of the old listeners.
		Assert.Equal(0, heard);
	}

	[Fact]
	public void PopupsNoCallerOpensWorkOpenedById()
	{
		TestGame.Start();
		UIPopup maintenance = (UIPopup)WindowManager.OpenWindow("UI_Popup_MaintenanceMode");
		Program.Step(2);
		// Once opened and two frames run, the maintenance popup's message is formatted with the
		// count 10.
		Assert.Equal(LocalizationChartData.Format("20307", new object[] { "10" }), maintenance._message.text);
		// After 330 more frames the popup has closed itself.
		Program.Step(330);
		Assert.False(maintenance.IsOpen);

		UI_Popup_EpicDens dens = (UI_Popup_EpicDens)WindowManager.OpenWindow("UI_Popup_EpicDens");
		List<string> names = new List<string>();
		// Names are read in grid order, one per selection button.
		foreach (UI_Btn_EpicDenSelection button in dens.grid.GetComponentsInChildren<UI_Btn_EpicDenSelection>()) names.Add(button.labelPlayerName.text);
		Assert.Equal(new[] { "alice", "bob" }, names);

		WindowManager.OpenWindow("UI_Popup_RegisterForNotifications");
		Program.Run("click UI_Popup_RegisterForNotifications.BtnClicked_OK");
		// OK records the registration in PlayerPrefs and sets bit 7 of user var 20515.
		Assert.Equal(1, PlayerPrefs.GetInt("RegisteredForNotifications"));
		Assert.True(UserInfo.Me.GetUserVarBit("20515", 7));
	}
}
