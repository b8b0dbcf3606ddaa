using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does: Core on a root object, frames stepped.</summary>
public static class TestGame
{
	static TestGame()
	{
		// Each run is a new device: a chart or bundle cached by an earlier run would be kept, as
		// the content's manifest timestamps stay the same when the content changes.
		string path = Path.Combine(Path.GetTempPath(), "game-tests");
		if (Directory.Exists(path)) Directory.Delete(path, true);
		Application.persistentDataPath = path;
	}

	/// <summary>Starts the game; a new device unless inKeepSaves.</summary>
	public static void Start(int inFrames = Program.SettleFrames, bool inKeepSaves = false)
	{
		Player.Reset();
		// A new process starts with no listeners and no actor prefabs; the destroyed game's go with the reset.
		ClearStatic(typeof(MessageDispatcher), "_listeners");
		ClearStatic(typeof(AvatarManager), "_actorToBundleIDDefIDPrefabDict");
		// Nor a gem serial, a queued award, a pending invite or a launched mini-game.
		ClearStatic(typeof(MinigameXtHandler), "_gemQueue");
		typeof(MinigameXtHandler).GetField("_serialGems", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, -1);
		typeof(MinigameXtHandler).GetField("_waitingForMp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		MiniGames.MiniGameBase.launchedMiniGameDef = null;
		MiniGames.MiniGameBase.returnLevelID = null;
		// Nor a move of the avatar sent at a time of the last game, or queued.
		foreach (string field in new[] { "_lastSendUpdateTime", "_updateQueued" })
		{
			System.Reflection.FieldInfo f = typeof(AvatarXtHandler).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			f.SetValue(null, field == "_updateQueued" ? System.Enum.ToObject(f.FieldType, 0) : -float.MaxValue);
		}
		UserInfo.Clear();
		JagXtHandler.HasRequestedJagList = false;
		JagXtHandler.ResetMessagedPlayers();
		if (!inKeepSaves)
		{
			PlayerPrefs.DeleteAll();
		}
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Program.Start();
		Program.Step(inFrames);
	}

	/// <summary>Types a name and password into the login window and clicks its login button.</summary>
	public static void EnterLogIn(string inName, string inPassword)
	{
		Program.Run("type UI_Window_Account_Login.UserNameInputAJ " + inName);
		Program.Run("type UI_Window_Account_Login.PasswordInputAJ " + inPassword);
		Program.Run("click UI_Window_Account_Login.BtnClicked_LogIn");
	}

	/// <summary>Whether the window with inWindowID is loaded and open.</summary>
	public static bool IsOpen(string inWindowID)
	{
		FENSANOR.NGUI.UIWindow window = WindowManager.GetWindow(inWindowID);
		return window != null && window.IsOpen;
	}

	static void ClearStatic(System.Type inType, string inField)
	{
		object collection = inType.GetField(inField, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		collection.GetType().GetMethod("Clear").Invoke(collection, null);
	}

	public static void ClearChartCache()
	{
		foreach (string file in Directory.GetFiles(ManifestDef.ChartCacheFolderPath)) File.Delete(file);
	}
}

public class StartTests
{
	[Fact]
	public void TheGameGoesFromItsSplashScreenToTheLoginWindow()
	{
		TestGame.Start(1);
		Assert.Contains("[UI_Splash]", Program.Screen());

		Program.Step(Program.SettleFrames);
		Assert.True(Core.loaded);
		Assert.Null(UI_Splash.instance);
		Assert.Equal("1000", SingletonManagerBase<LevelManager>.instance.currentLevelID);
		Assert.True(WindowManager.GetWindow("UI_Window_Account_Login").IsOpen);
	}

	[Fact]
	public void AResetWithAnErrorShowsItOnTheSplashAndRetryBootsAgain()
	{
		TestGame.Start();

		SharedUtils.CoreReset(SplashError.NO_CHARTS);
		Program.Step(Program.SettleFrames);
		Assert.False(Core.loaded);
		Assert.Equal(SplashError.NO_CHARTS, UI_Splash.instance._currentError);
		Assert.Equal(SingletonManagerBase<SplashManager>.instance.errorNoCharts, UI_Splash.instance.labelErrorMessage.text);
		Assert.Equal("Retry", UI_Splash.instance.labelButton.text);

		Program.Run("click UI_Splash.BtnClicked_Retry");
		Assert.True(Core.loaded);
	}

	[Fact]
	public void OfflineAnyErrorBecomesNoInternet()
	{
		TestGame.Start(1);
		Application.internetReachability = NetworkReachability.NotReachable;

		UI_Splash.instance.ShowErrorPopup(SplashError.TIMEOUT);
		Program.Step(1);

		Assert.Equal(SplashError.NO_INTERNET, UI_Splash.instance._currentError);
		Assert.Equal(SingletonManagerBase<SplashManager>.instance.errorNoInternet, UI_Splash.instance.labelErrorMessage.text);
	}
}
