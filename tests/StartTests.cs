using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as the host does: Core on a root object, frames stepped.</summary>
public static class TestGame
{
	public static void Start()
	{
		Player.Reset();
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests");
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Program.Start();
		Program.Step(Program.SettleFrames);
	}
}

public class StartTests
{
	[Fact]
	public void TheGameBootsToItsSplashScreen()
	{
		TestGame.Start();

		Assert.True(Core.loaded);
		Assert.NotNull(UI_Splash.instance);
		Assert.Contains("[UI_Splash]\n  labelPercentage: 100%", Program.Screen());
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
		TestGame.Start();
		Application.internetReachability = NetworkReachability.NotReachable;

		UI_Splash.instance.ShowErrorPopup(SplashError.TIMEOUT);
		Program.Step(1);

		Assert.Equal(SplashError.NO_INTERNET, UI_Splash.instance._currentError);
		Assert.Equal(SingletonManagerBase<SplashManager>.instance.errorNoInternet, UI_Splash.instance.labelErrorMessage.text);
	}
}
