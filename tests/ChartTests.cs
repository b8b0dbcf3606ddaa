/*
 * Checks chart loading in four cases. At the start the charts are read while the splash bar only
 * rises, up to 1. The tab-separated parser's rules are tested on a chart written in the test. A
 * chart is read from the cache folder. A missing chart leaves the core unloaded and the splash
 * showing a chart error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChartTests
{
	[Fact]
	public void TheStartLoadsTheChartsAndTheSplashReaches100()
	{
		TestGame.ClearChartCache();
		TestGame.Start(1);
		List<float> progress = new List<float>();
		string fact = null;
		// Samples the splash bar and tip text every frame until the splash is gone, so the last
		// samples are the final ones it showed.
		while (UI_Splash.instance != null)
		{
			progress.Add(UI_Splash.instance.progressBar.value);
			fact = UI_Splash.instance.labelProgressText.text;
			Program.Step(1);
		}

		Assert.Equal(1f, progress[progress.Count - 1]);
		// The sorted list equals the recorded one only if the bar never went back.
		Assert.Equal(progress.OrderBy(value => value), progress);
		Assert.Equal("1.0", ChartDataObject<GlobalDef, GlobalChartData>.GetDefWithDefID("17379").stringValue);
		Assert.Equal(4, GlobalChartData.GetIntWithDefID("2917"));
		LevelDef world = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID("1446");
		Assert.Equal("Levels/World", world.fullBundleID);
		Assert.Equal(ELevelType.TUTORIAL, LevelChartData.GetDefWithDefName("tutorial").levelType);
		Assert.Contains(fact, new[] { LocalizationChartData.GetString("30001"), LocalizationChartData.GetString("30002") });
	}

	[Fact]
	public void ListsMissingColumnsAndMissingDefsFollowTheChartRules()
	{
		// Rows are tab separated under a header row. -1 gives an empty list, && separates entries,
		// and columns left out take their defaults.
		LevelChartData.instance.Load("DefID\tDefName\tAllowedAvatars\n1\tNone\t-1\n2\tSome\ta&&b\n");

		Assert.Empty(LevelChartData.GetDefWithDefID("1").allowedAvatars);
		Assert.Equal(new[] { "a", "b" }, LevelChartData.GetDefWithDefID("2").allowedAvatars);
		Assert.True(LevelChartData.GetDefWithDefID("2").isAvailable);
		Assert.Equal(ELevelType.WORLD, LevelChartData.GetDefWithDefID("2").levelType);
		// Lookup by name ignores case: SOME finds the Some row.
		Assert.Same(LevelChartData.GetDefWithDefID("2"), LevelChartData.GetDefWithDefName("SOME"));
		// Passing true returns null for an unknown ID.
		Assert.Null(LevelChartData.GetDefWithDefID("3", true));
		Assert.Equal(7, GlobalChartData.GetIntWithDefID("no such def", 7));
	}

	[Fact]
	public void AChartIsReadFromTheCacheWhenItsTimestampMatches()
	{
		TestGame.Start();
		string cached = Path.Combine(ManifestDef.ChartCacheFolderPath, "levelchart.1.txt");
		// The cached copy changes only BundleID, so reading that value back after a restart shows
		// the cache file was read instead of the content chart.
		File.WriteAllText(cached, "DefID\tDefName\tBundleID\n1446\tWorld\tLevels/Cached\n");
		try
		{
			TestGame.Start();
			Assert.Equal("Levels/Cached", LevelChartData.GetDefWithDefID("1446").bundleID);
		}
		finally
		{
			File.Delete(cached);
		}
	}

	[Fact]
	public void AMissingChartShowsTheSplashErrorAndRetryResetsTheCore()
	{
		string content = Path.Combine(Path.GetTempPath(), "game-tests-content");
		// The content folder is copied to temp without LevelChart and the game pointed at the
		// copy. The cache is cleared so the chart cannot come from there either.
		CopyFolder(new Uri(Program.ContentURL).LocalPath, content);
		File.Delete(Path.Combine(content, "Dev", "charts", "LevelChart.txt"));
		TestGame.ClearChartCache();
		// The trailing separator keeps the last folder a directory in the URI, so relative paths
		// resolve inside it.
		Environment.SetEnvironmentVariable("GAME_CONTENT_URL", new Uri(content + Path.DirectorySeparatorChar).AbsoluteUri);
		try
		{
			TestGame.Start();
			Assert.False(Core.loaded);
			Assert.Equal(SplashError.CHART_ERROR, UI_Splash.instance._currentError);

			Program.Run("click UI_Splash.BtnClicked_Retry");
			// Retry starts the load again and, with the file still absent, ends on the same error.
			Assert.Equal(SplashError.CHART_ERROR, UI_Splash.instance._currentError);
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_CONTENT_URL", null);
		}
	}

	/// <summary>
	/// Copies recursively and overwrites, so a copy left by an earlier run is refreshed.
	/// </summary>
	static void CopyFolder(string from, string to)
	{
		Directory.CreateDirectory(to);
		foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
		foreach (string dir in Directory.GetDirectories(from)) CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
	}
}
