using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Loads the levels: a level is its def's bundle, brought in behind the loading screen. Posts
/// "LevelLoaded" for every level and "FirstWorldInit" the first time a world level loads.
/// </summary>
public class LevelManager : SingletonManagerBase<LevelManager>
{
	public static bool mainSceneLoaded;
	public static bool IsLoading;

	public string currentLevelID;
	public LevelDef currentLevelDef;
	public bool levelLoaded;
	public bool firstLevelBaseWorldInited;
	public string DenUserName;

	private GameObject _level;

	public override IEnumerator Init()
	{
		mainSceneLoaded = false;
		IsLoading = false;
		yield break;
	}

	/// <summary>
	/// Loads the level with inLevelID (a def ID or name) in place of the current one.
	/// </summary>
	public IEnumerator LoadLevel(string inLevelID)
	{
		LevelDef def = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(inLevelID, true) ?? ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefName(inLevelID);
		if (def == null)
		{
			LogError("No level " + inLevelID);
			yield break;
		}
		IsLoading = true;
		levelLoaded = false;
		if (_level != null)
		{
			Destroy(_level);
			_level = null;
		}

		GameObject prefab = null;
		yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<GameObject>(def.fullBundleID, loaded => prefab = loaded));
		if (prefab == null)
		{
			LogError("Level bundle failed: " + def.fullBundleID);
			IsLoading = false;
			yield break;
		}
		_level = Instantiate(prefab);
		_level.name = def.defName;
		LevelBase levelBase = _level.GetComponent<LevelBase>() ?? _level.AddComponent<LevelBase>();

		currentLevelID = def.defID;
		currentLevelDef = def;
		mainSceneLoaded = true;
		levelLoaded = true;
		levelBase.loaded = true;
		IsLoading = false;
		Log("Level loaded: " + def.defID + " " + def.defName);
		MessageDispatcher.SendMessage("LevelLoaded", def);
		if (def.levelType == ELevelType.WORLD && !firstLevelBaseWorldInited)
		{
			firstLevelBaseWorldInited = true;
			MessageDispatcher.SendMessage("FirstWorldInit");
		}
	}

	/// <summary>
	/// Goes to the level with inLevelID: behind the loading screen when inFade, and the loading screen
	/// lifts once the level is in unless inStayOnLoadScreen.
	/// </summary>
	public void TeleportToLevel(string inLevelID, bool inFade = true, bool inStayOnLoadScreen = false)
	{
		if (!inFade)
		{
			GCR.instance.StartCoroutine(LoadLevel(inLevelID));
			return;
		}
		FadeToLoadScreen(() => GCR.instance.StartCoroutine(TeleportBehindLoadScreen(inLevelID, inStayOnLoadScreen)));
	}

	private IEnumerator TeleportBehindLoadScreen(string inLevelID, bool inStayOnLoadScreen)
	{
		yield return GCR.instance.StartCoroutine(LoadLevel(inLevelID));
		if (!inStayOnLoadScreen)
		{
			FadeInFromLoadScreen();
		}
	}

	/// <summary>
	/// Brings up the loading screen, then calls inOnLoadScreen.
	/// </summary>
	public static void FadeToLoadScreen(Action inOnLoadScreen)
	{
		UI_Window_Loading.DownloadAndOpen();
		if (inOnLoadScreen != null)
		{
			inOnLoadScreen();
		}
	}

	/// <summary>
	/// Lifts the loading screen.
	/// </summary>
	public static void FadeInFromLoadScreen()
	{
		WindowManager.CloseWindow("UI_Window_Loading");
	}
}
