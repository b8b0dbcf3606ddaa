/*
 * Starts the test server once for each test class through ServerFixture, then publishes its web
 * address in GAME_SERVER_URL. LoginErrorTests instead sets that variable to its own HttpListener,
 * which answers every request with a chosen status. StepUntil is the shared wait used by the other
 * test files: it steps one frame and sleeps 2 ms, repeating until its condition holds or 20
 * seconds pass. Each login test starts the game anew, types a name and password, clicks, waits on
 * a condition and asserts. Test parallelization is off, so only one server address is set at a
 * time, and each user clears it when done.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Runs the server stand-in on free ports of this machine and points the game at it.</summary>
public sealed class ServerFixture : IDisposable
{
	/// <summary>
	/// Dispose uses this to close the server's input and wait for it to exit.
	/// </summary>
	readonly Process _server;

	public ServerFixture()
	{
		// The dll is found relative to the content folder: ContentURL as a local path, up one
		// level, then into the server's Debug build output for net10.0.
		string dll = Path.Combine(new Uri(Program.ContentURL).LocalPath, "..", "stubs", "Server", "bin", "Debug", "net10.0", "Server.dll");
		// Port 0 for both servers leaves the choice of free ports to the server. Standard input is
		// redirected so that Dispose can close it, and standard output so that the ready line can
		// be read.
		_server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --web-port 0 --game-port 0")
		{
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
		});
		// Standard error is read and thrown away, so a full error pipe cannot stall the server.
		_server.ErrorDataReceived += (sender, e) => { };
		_server.BeginErrorReadLine();
		string ready = _server.StandardOutput.ReadLine();
		// ReadLine blocks until the server's first line. Its third space-separated word must be
		// web=<port>; for example, a word "web=51234" gives "51234".
		string web = ready.Split(' ')[2].Substring("web=".Length);
		// The variable is set for the whole process, so every game started in this class points at
		// this server until Dispose clears it.
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + web + "/");
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		_server.StandardInput.Close();
		// Standard input is closed first, and a server still running after 5000 ms is killed.
		if (!_server.WaitForExit(5000)) _server.Kill();
	}
}

public class ServerTests : IClassFixture<ServerFixture>
{
	/// <summary>Steps frames until inDone, for at most 20 seconds, while the server answers.</summary>
	internal static void StepUntil(Func<bool> inDone)
	{
		// Nothing is returned, so callers check the condition again afterwards, and a timeout
		// shows as that failed assertion.
		Stopwatch clock = Stopwatch.StartNew();
		while (!inDone() && clock.Elapsed.TotalSeconds < 20)
		{
			Program.Step(1);
			// Each pass takes at least 2 ms, so one wait runs at most about 10,000 frames within
			// its 20 seconds.
			Thread.Sleep(2);
		}
	}

	internal static bool InTheWorld()
	{
		// Both the level ID and a built local avatar are required, so the level's ID alone does
		// not count as being in the world.
		return SingletonManagerBase<LevelManager>.instance.currentLevelID == "1446" && Avatar_Local.instance != null;
	}

	[Fact]
	public void LoggingInReachesTheWorldTheAccountIsKeptAndLogOutReturnsToLogin()
	{
		TestGame.Start();
		Program.Run("type UI_Window_Account_Login.UserNameInputAJ alice");
		Program.Run("type UI_Window_Account_Login.PasswordInputAJ alice123");
		Program.Run("click UI_Window_Account_Login.BtnClicked_LogIn");
		StepUntil(InTheWorld);
		Assert.True(InTheWorld());
		Assert.Equal("alice", UserInfo.Me.User.UserName);
		Assert.Contains("[UI_HUD]\n  labelUsername: alice", Program.Screen());

		// After a restart that keeps saves, alice must still be the current account, so Play Now
		// logs in without typing.
		TestGame.Start(inKeepSaves: true);
		Assert.Equal("alice", SingletonManagerBase<AccountListManager>.instance.GetCurrentAccount().Username);
		Program.Run("click UI_Window_Account_Login.BtnClicked_PlayNow");
		StepUntil(InTheWorld);
		Assert.True(InTheWorld());

		WindowManager.OpenWindow("UI_Settings");
		Program.Run("click UI_Settings.BtnClicked_LogOut");
		Program.Run("click UIPopup.BtnClicked_Yes");
		StepUntil(() => Core.loaded && SingletonManagerBase<LevelManager>.instance.levelLoaded);
		// Logging out lands on level 1000, the level whose login window the next assertion reads.
		Assert.Equal("1000", SingletonManagerBase<LevelManager>.instance.currentLevelID);
		// The (.*\n)* part lets any lines sit between the window's header and its two label lines.
		Assert.Matches("\\[UI_Window_Account_Login\\]\n(.*\n)*  label: alice\n  labelLoggedInAs: alice", Program.Screen());
	}

	[Fact]
	public void ASecondLoginInOneRunShowsItsLoginPopupsOnce()
	{
		TestGame.Start();
		// Bob's login reaches a web view. Logging out from behind it, choosing Not Me and adding
		// an account lets gifty log in during the same run.
		TestGame.EnterLogIn("bob", "bob123");
		StepUntil(() => TestGame.IsOpen("UI_Window_WebView"));
		WindowManager.OpenWindow("UI_Settings");
		Program.Run("click UI_Settings.BtnClicked_LogOut");
		Program.Run("click UIPopup.BtnClicked_Yes");
		StepUntil(() => TestGame.IsOpen("UI_Window_Account_Login"));
		Program.Run("click UI_Window_Account_Login.BtnClicked_NotMe");
		Program.Run("click UI_Window_Account_Login.AddAccountSelected");
		Program.Run("click UI_Window_Account_Login.BtnClicked_FirstPlay_LogIn");
		TestGame.EnterLogIn("gifty", "gifty123");
		// Gifty's two gifts come one popup each, in this order, and each is waited for and
		// dismissed before the next.
		foreach (string gift in new[] { "50 Gems", "Cozy Chair" })
		{
			StepUntil(() => Program.Screen().Contains("labelItemName: " + gift));
			Assert.Contains("labelItemName: " + gift, Program.Screen());
			Program.Run("click UI_Popup_Gift.BtnClicked_OK");
		}
		StepUntil(() => TestGame.IsOpen("UI_Popup_RatePlayWild"));
		// Once the rate popup is open, no gift popup is left, so neither gift was shown a second
		// time.
		Assert.False(TestGame.IsOpen("UI_Popup_Gift"));
	}

	[Fact]
	public void TheLoginWindowRefusesAnEmptyNameAndShowsTheServersRefusals()
	{
		TestGame.Start();
		// With both fields empty, the window refuses the login itself, so the popup is read
		// without waiting for any server.
		Program.Run("click UI_Window_Account_Login.BtnClicked_LogIn");
		Assert.Equal(LocalizationChartData.GetString("2667"), ((FENSANOR.NGUI.UIPopup)WindowManager.GetWindow("UI_Popup_OK"))._message.text);
		// groupNotLoading being active means the window is back in its idle state after the
		// refusal.
		Assert.True(((UI_Window_Account_Login)WindowManager.GetWindow("UI_Window_Account_Login")).groupNotLoading.activeSelf);

		// Each case restarts the game, so no popup from the previous case is still open.
		TestGame.Start();
		Program.Run("type UI_Window_Account_Login.UserNameInputAJ alice");
		Program.Run("type UI_Window_Account_Login.PasswordInputAJ wrong");
		Program.Run("click UI_Window_Account_Login.BtnClicked_LogIn");
		StepUntil(() => WindowManager.GetWindow("UI_Popup_OK") != null && WindowManager.GetWindow("UI_Popup_OK").IsOpen);
		Assert.Equal(LocalizationChartData.GetString("28274"), ((FENSANOR.NGUI.UIPopup)WindowManager.GetWindow("UI_Popup_OK"))._message.text);

		TestGame.Start();
		Program.Run("type UI_Window_Account_Login.UserNameInputAJ expired");
		Program.Run("type UI_Window_Account_Login.PasswordInputAJ expired123");
		Program.Run("click UI_Window_Account_Login.BtnClicked_LogIn");
		// The expired account's refusal opens the parent permission window, not an OK popup.
		StepUntil(() => WindowManager.GetWindow("UI_Window_ParentPermission") != null);
		Assert.True(WindowManager.GetWindow("UI_Window_ParentPermission").IsOpen);
	}
}

/// <summary>The web login's error answers, from a listener that answers every request with one status.</summary>
public class LoginErrorTests
{
	/// <summary>
	/// The one running listener; null means none is started.
	/// </summary>
	static HttpListener _listener;
	/// <summary>
	/// The answering thread reads this for each request, so a test can change it between logins
	/// without restarting the listener.
	/// </summary>
	static int _status;

	/// <summary>Answers every request on a free port of this machine with _status, and points the game at it.</summary>
	static void Listen()
	{
		// Tries ports 19400 to 19499 in order and stops at the first listener that starts. A port
		// in use throws HttpListenerException and the next one is tried.
		for (int port = 19400; port < 19500 && _listener == null; port++)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			try { listener.Start(); _listener = listener; Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port + "/"); }
			catch (HttpListenerException) { }
		}
		// The thread captures this listener rather than the field, so StopListening clearing
		// _listener does not reach it. After Stop, IsListening ends the loop, or an interrupted
		// GetContext leaves through the catch.
		HttpListener answering = _listener;
		new Thread(() =>
		{
			while (answering.IsListening)
			{
				// Every request gets the status code alone, with an empty body.
				try { HttpListenerContext context = answering.GetContext(); context.Response.StatusCode = _status; context.Response.Close(); }
				catch (HttpListenerException) { return; }
			}
		}) { IsBackground = true }.Start();
	}

	static void StopListening()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
		_listener.Stop();
		_listener = null;
	}

	[Fact]
	public void EachErrorStatusOfTheWebLoginBecomesItsLoginStatus()
	{
		Listen();
		try
		{
			TestGame.Start();
			// Each pair is an HTTP status and the LoginStatus the game must report for it; for
			// example, 406 must give Error_InUse.
			var expected = new[] { (401, LoginStatus.Error_Suspended), (406, LoginStatus.Error_InUse), (412, LoginStatus.Error_ServerMaintenance), (418, LoginStatus.Error_AccountExpired) };
			foreach (var (code, loginStatus) in expected)
			{
				_status = code;
				LoginStatus? received = null;
				// The handler is added before each Login and removed after it, so handlers from
				// earlier rounds do not pile up.
				MessageHandler onLogin = message => received = (LoginStatus)((DictionaryMessage)message)["status"];
				MessageDispatcher.AddListener("OnLogin", onLogin);
				NetworkManager.Login("alice", "alice123");
				// Waits up to 300 frames. A round with no answer leaves received null and fails
				// the Assert.Equal below.
				for (int i = 0; i < 300 && received == null; i++) { Program.Step(1); Thread.Sleep(2); }
				MessageDispatcher.RemoveListener("OnLogin", onLogin);
				Assert.Equal(loginStatus, received);
			}
		}
		finally
		{
			StopListening();
		}
	}

	[Fact]
	public void AClientOfAnotherVersionIsSentToTheSplashToUpdate()
	{
		Listen();
		try
		{
			TestGame.Start();
			// The status is 412 again, but with the client version set to 0.9 the test expects the
			// splash's wrong-version error instead.
			_status = 412;
			SingletonManagerBase<GlobalSettingsManager>.instance.version = "0.9";
			Program.Run("type UI_Window_Account_Login.UserNameInputAJ alice");
			Program.Run("type UI_Window_Account_Login.PasswordInputAJ alice123");
			Program.Run("click UI_Window_Account_Login.BtnClicked_LogIn");
			for (int i = 0; i < 300 && UI_Splash.instance == null; i++) { Program.Step(1); Thread.Sleep(2); }
			// Two more frames after the splash appears let it fill in its error label.
			Program.Step(2);

			Assert.Equal(SplashError.WRONG_VERSION, UI_Splash.instance._currentError);
			// The expected text is the splash's wrong-version format filled with
			// Application.version and "1.0".
			Assert.Equal(string.Format(SingletonManagerBase<SplashManager>.instance.errorWrongVersion, Application.version, "1.0"), UI_Splash.instance.labelErrorMessage.text);
		}
		finally
		{
			StopListening();
		}
	}
}
