/*
 * Minigame button. Setup must supply the MiniGameSplash before a click. A click shows the HUD
 * loading indicator and runs a coroutine that disables the button, finds the minigame def and its
 * level, loads that level's _IconSplash texture from a bundle, then opens the splash window and
 * hands it the texture and def.
 */
using UnityEngine;
using System.Collections;
[ManagedBehaviourManager("WindowManager")]

public class UI_MiniGame : UI_InteractiveButton
{
	private MiniGameSplash _miniGameSplash;
	
	public void Setup(MiniGameSplash inMiniGameSplash)
	{
		_miniGameSplash = inMiniGameSplash;
	}

	public void BtnClicked_MiniGame()
	{

		Dbg.Log("BtnClicked_MiniGame");
		if(UI_HUD.instance != null)
		{
			UI_HUD.instance.Loading(true);
		}
		// The coroutine is owned by GCR.instance, so its lifetime follows that object rather than
		// this button.
		GCR.instance.StartCoroutine(OpenUIWindowMiniGameSplash());
	}
	
	private IEnumerator OpenUIWindowMiniGameSplash()
	{
		UIButton button = gameObject.GetComponentInChildren<UIButton>();
		if(button)
		{
			button.isEnabled = false;
		}
		
		UI_MiniGameSplash.MiniGameSplashInfo info = new UI_MiniGameSplash.MiniGameSplashInfo();
		
		MiniGameDef miniGameDef = ChartDataObject<MiniGameDef,MiniGameChartData>.GetDefWithDefID(_miniGameSplash.miniGameID);
		LevelDef levelDef = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(miniGameDef.levelRef);
		
		string path = "Levels/" + levelDef.defName + "/_IconSplash";
		
		Texture asset = null;
		yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<Texture>(path, delegate(Texture loadedAsset)
		{
			asset = loadedAsset;
		}));
		
		info.splash = asset;
		info.miniGameDef = miniGameDef;
		
		// Not yielded, so the button is enabled again while the splash window may still be
		// opening.
		GCR.instance.StartCoroutine(OpenSplash(info));

		if(button)
		{
			button.isEnabled = true;
		}
	}

	private IEnumerator OpenSplash(UI_MiniGameSplash.MiniGameSplashInfo inInfo)
	{
		yield return WindowManager.OpenWindow("UI_Window_MiniGameSplash");
		// The splash assigns its static instance in MStart, which may come after OpenWindow
		// returns, so this polls each frame until it is set.
		while(UI_MiniGameSplash.instance == null)
		{
			Dbg.LogWarning("Waiting for UI_MiniGameSplash.instance");
			yield return null;
		}
		
		UI_MiniGameSplash.instance.Setup(inInfo, transform);
	}
	
}// class UI_MiniGame
