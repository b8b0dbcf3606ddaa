/*
 * Checks that popups queue, that closed windows are reused, and that bundles are cached, starting
 * the game with TestGame.Start and stepping frames. Popups queued together open one at a time,
 * each callback receiving its button name. A closed window is deactivated and reopens as the same
 * object. A bundle is downloaded into the cache on the first start and loaded from there on the
 * next.
 */
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;
using Xunit;

public class WindowTests
{
	[Fact]
	public void AQueuedPopupOpensOnlyAfterTheOneBeforeItCloses()
	{
		TestGame.Start();
		List<string> answers = new List<string>();
		// Queued popups are created only when their turn comes, so after two frames the YesNo
		// popup does not exist yet.
		WindowManager.QueuePopupOK("first", "", button => answers.Add("first " + button));
		WindowManager.QueuePopupYesNo("second", "", button => answers.Add("second " + button));
		Program.Step(2);

		UIPopup ok = (UIPopup)WindowManager.GetWindow("UI_Popup_OK");
		Assert.True(ok.IsOpen);
		Assert.Equal("first", ok._message.text);
		Assert.Null(WindowManager.GetWindow("UI_Popup_YesNo"));

		// Clicking OK closes the first popup and opens the second right away, with no stepping
		// between.
		Program.Run("click UIPopup.BtnClicked_OK");
		UIPopup yesNo = (UIPopup)WindowManager.GetWindow("UI_Popup_YesNo");
		Assert.False(ok.IsOpen, ok._message.text);
		Assert.True(yesNo.IsOpen);
		Assert.Equal("second", yesNo._message.text);

		yesNo.BtnClicked_Yes();
		// Each callback receives the name of the button that closed its popup, in queue order.
		Assert.Equal(new[] { "first btn_ok", "second btn_yes" }, answers);
	}

	[Fact]
	public void AClosedWindowOpensAgainAsTheSameWindow()
	{
		TestGame.Start();
		UIWindow facts = WindowManager.OpenWindow("UI_Window_Facts");
		Program.Step(2);
		WindowManager.CloseWindow("UI_Window_Facts");
		Program.Step(2);
		// Closing deactivates the object and clears the static instance. Reopening gives back the
		// same object and restores the instance.
		Assert.False(facts.gameObject.activeSelf);
		Assert.Null(UI_Window_Facts.instance);

		Assert.Same(facts, WindowManager.OpenWindow("UI_Window_Facts"));
		Program.Step(2);
		Assert.True(facts.IsOpen);
		Assert.Same(facts, UI_Window_Facts.instance);
	}

	[Fact]
	public void ABundleIsDownloadedOnceThenServedFromTheCache()
	{
		// Emptying the cache forces the first start to download, leaving isCached false, and the
		// cache file is written.
		foreach (string file in System.IO.Directory.GetFiles(ManifestDef.BundleCacheFolderPath)) System.IO.File.Delete(file);
		RuntimeBundle login = StartUntilTheLoginLevel();
		Assert.False(login.isCached);
		Assert.True(System.IO.File.Exists(login.manifestDef.BundleCacheFilePath));

		GameObject again = null;
		BundleManager bundles = SingletonManagerBase<BundleManager>.instance;
		GCR.instance.StartCoroutine(bundles.LoadBundledAssetAtPath<GameObject>("Levels/Login", loaded => again = loaded));
		Program.Step(2);
		Assert.Equal("Login", again.name);
		// Loading the same path again keeps a single active login bundle.
		Assert.Single(bundles.activeBundles, bundle => bundle.manifestDef.defID == "android_levels_login");
		// The file name maps to "/ui/icons_hq/".
		Assert.Equal("/ui/icons_hq/", BundleManager.GetBundleIDFromFileName("android_ui_icons_hq.unity3d"));
		// The same path with a backslash is found too.
		again = null;
		GCR.instance.StartCoroutine(bundles.LoadBundledAssetAtPath<GameObject>("Levels\\Login", loaded => again = loaded));
		Program.Step(2);
		Assert.Equal("Login", again.name);

		// The second start finds the file written by the first one, so the bundle reports being
		// cached.
		Assert.True(StartUntilTheLoginLevel().isCached);
	}

	/// <summary>Starts the game until the login level is in, and gives its bundle.</summary>
	static RuntimeBundle StartUntilTheLoginLevel()
	{
		TestGame.Start(1);
		while (!Core.loaded || !SingletonManagerBase<LevelManager>.instance.levelLoaded) Program.Step(1);
		return SingletonManagerBase<BundleManager>.instance.activeBundles.Find(bundle => bundle.manifestDef.defID == "android_levels_login");
	}
}
