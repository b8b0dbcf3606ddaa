using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;

/// <summary>
/// Minigame splash window. UI_MiniGame opens it and calls Setup, which fills the image, the
/// how-to-play and hint labels and the gems group from a MiniGameSplashInfo and sends an analytics
/// event. MUpdate applies rulePage and _rulesHintsOn to the rules and hint groups and the page
/// buttons on every frame, so the button handlers only change those fields. Play loads the
/// minigame; Download first loads the level's bundle and then plays.
/// </summary>
public class UI_MiniGameSplash : UIWindow
{
	public UITexture imageSplash;
	public UILabel labelHowToPlay;
	public UILabel labelHint;
	public UILabel labelPlayToWinJems;
	public GameObject groupPlayForGems;
	public GameObject groupRules;
	public GameObject groupHint;
	public GameObject groupRulesHints;
	public TweenPosition tweenPos;
	
	
	/// <summary>
	/// Two pages: Next moves from RULES to HINT, Prior back to RULES.
	/// </summary>
	private enum ERulePage { RULES, HINT }
	private ERulePage rulePage = ERulePage.RULES;
	public UIButton buttonNext;
	public UIButton buttonPrev;

	private MiniGameSplashInfo _miniGameSplashInfo;
	private float _downloadPercentage;
	private bool _rulesHintsOn = true;
	

	public class MiniGameSplashInfo
	{
		public Texture		splash;
		public MiniGameDef 	miniGameDef;
	}
	
	/// <summary>
	/// Set in MStart and polled by UI_MiniGame, which waits on it before calling Setup.
	/// </summary>
	public static UI_MiniGameSplash instance = null;

	public override void MStart()
	{
		base.MStart();
		instance = this;
	}

	public override void MOnEnable()
	{
		base.MOnEnable();
		// Each time the window is enabled it starts on the rules page.
		rulePage = ERulePage.RULES;
	}
	
	protected override void OnOpenComplete()
	{
		base.OnOpenComplete();
		if(UI_HUD.instance != null)
		{
			// Hides the loading indicator that UI_MiniGame shows when its button is clicked.
			UI_HUD.instance.Loading(false);
		}

	}

	public override void MOnDisable()
	{
		base.MOnDisable();
		// Unloads the splash texture when the window is disabled and clears the reference.
		Resources.UnloadAsset(imageSplash.mainTexture);
		imageSplash.mainTexture = null;
	}
	
	private void SetLevelBundleID()
	{
	}

	public override void MUpdate()
	{
		base.MUpdate();
		
		SharedUtils.SetActiveUI(groupRules, _rulesHintsOn && rulePage == ERulePage.RULES);
		SharedUtils.SetActiveUI(groupHint, _rulesHintsOn && rulePage == ERulePage.HINT);
		SharedUtils.SetActiveUI(groupRulesHints, _rulesHintsOn);

		// Exactly one page button is enabled at a time: Next on the rules page, Prior on the hint
		// page.
		buttonNext.isEnabled = rulePage == ERulePage.RULES;
		buttonPrev.isEnabled = rulePage == ERulePage.HINT;


	}
	
	public void Setup(MiniGameSplashInfo inInfo, Transform buttonLoc)
	{
		rulePage = ERulePage.RULES;
		_miniGameSplashInfo = inInfo;		
		SharedUtils.SetActiveUI(groupPlayForGems, inInfo.miniGameDef.canWinGems);
		imageSplash.mainTexture = inInfo.splash;
		string hint = LocalizationChartData.GetString(_miniGameSplashInfo.miniGameDef.localizedHintID);
		string howToPlay = LocalizationChartData.GetString(_miniGameSplashInfo.miniGameDef.localizedHowToPlayID);
		labelHowToPlay.text = howToPlay;
		labelHint.text = hint;

		if(AnalyticsManager.instance != null)
		{
			AnalyticsDef miniGameViewedDef = ChartDataObject<AnalyticsDef,AnalyticsChartData>.GetDefWithDefID("17462");
			// int.Parse throws a FormatException if defID is not numeric.
			AnalyticsManager.instance.AJEvent(miniGameViewedDef, string.Empty, string.Empty, int.Parse(_miniGameSplashInfo.miniGameDef.defID));
		}

		SetLevelBundleID();

		// when NOT English the string is more direct about what you can do
		string lang = LocalizationChartData.GetCurrentLanguageAbbreviation();
		// Lowercased so that "EN" and "en" both take the English branch.
		lang = lang.ToLower();
		if(lang != "en")
		{
			// Outside English the label shows the game's name and keeps its current visibility;
			// the gems group alone follows canWinGems.
			labelPlayToWinJems.text = LocalizationChartData.GetString(inInfo.miniGameDef.localizedNameID);
		}
		else
		{
			labelPlayToWinJems.text = LocalizationChartData.GetString("17567"); //Play this Game to win Jems!
			// In English the label itself is shown only when the game can award gems.
			SharedUtils.SetActiveUI(labelPlayToWinJems.gameObject, inInfo.miniGameDef.canWinGems);
		}

	}

	public void BtnClicked_MiniGame()
	{
	}

	public void BtnClicked_Download()
	{
		StartCoroutine(DownloadLevel());
	}

	private IEnumerator DownloadLevel()
	{
		LevelDef levelDef = ChartDataObject<LevelDef,LevelChartData>.GetDefWithDefID(_miniGameSplashInfo.miniGameDef.levelRef);
		// This path begins with a slash, unlike the "Levels/" icon path used in UI_MiniGame.
		string levelPath = "/Levels/" + levelDef.bundleID;
		Dbg.LogError("Started DownloadLevel");
		yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<GameObject>(levelPath,null,null, QualityLevel.Default, false, true));
		Dbg.LogError("Finished DownloadLevel");
		// Plays only if the static instance has been set once the bundle load finishes.
		if (instance != null)
        {
            BtnClicked_Play();
        }
	}

	public void BtnClicked_Play()
	{
		SharedUtils.LoadMiniGame(_miniGameSplashInfo.miniGameDef);
	}

	
	public void BtnClicked_Rules()
	{
		_rulesHintsOn = true;
		// Tween group 50 plays forward to show the rules panel and in reverse in
		// BtnClicked_CloseRules before the window closes.
		UIUtils.PlayTweenGroup(gameObject,50, true, false);
		if(AnalyticsManager.instance != null)
		{
			AnalyticsDef miniGameViewedDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17463");
			// Sends the current page name, "RULES" or "HINT" via the enum's ToString, with the
			// minigame's numeric def ID.
			AnalyticsManager.instance.AJEvent(miniGameViewedDef, rulePage.ToString(), string.Empty, int.Parse(_miniGameSplashInfo.miniGameDef.defID));
		}
		
	}

	public void BtnClicked_CloseRules()
	{
		_rulesHintsOn = false;
		UIUtils.PlayTweenGroup(gameObject,50, false, false);
		WindowManager.CloseWindow("UI_Window_MiniGameSplash");
	}

	public void BtnClicked_PageNext()
	{
		// The analytics event below reports the page just switched to.
		rulePage = ERulePage.HINT;
		if(AnalyticsManager.instance != null)
		{
			AnalyticsDef miniGameViewedDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17463");
			AnalyticsManager.instance.AJEvent(miniGameViewedDef, rulePage.ToString(), string.Empty, int.Parse(_miniGameSplashInfo.miniGameDef.defID));
		}
	}


	public void BtnClicked_PagePrior()
	{
		rulePage = ERulePage.RULES;
		if(AnalyticsManager.instance != null)
		{
			AnalyticsDef miniGameViewedDef = ChartDataObject<AnalyticsDef, AnalyticsChartData>.GetDefWithDefID("17463");
			AnalyticsManager.instance.AJEvent(miniGameViewedDef, rulePage.ToString(), string.Empty, int.Parse(_miniGameSplashInfo.miniGameDef.defID));
		}
	}
}
