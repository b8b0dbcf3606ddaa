using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads the levels: a level is its def's bundle, brought in behind the loading screen, with the HUD
/// and the player's avatar in every level but the login one. Every level but the login one is a
/// room: it is built once the server lets the player in ("Network.rj"), whether this manager asked
/// or not. Posts "LevelLoaded" for every level and "FirstWorldInit" the first time a world level
/// loads.
/// </summary>
public partial class LevelManager : SingletonManagerBase<LevelManager>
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
		MessageDispatcher.AddListener("Network.rj", OnJoinRoom);
		MessageDispatcher.AddListener("Network.rj.error", OnJoinRoomError);
		yield break;
	}

	public override void MOnDestroy()
	{
		MessageDispatcher.RemoveListener("Network.rj", OnJoinRoom);
		MessageDispatcher.RemoveListener("Network.rj.error", OnJoinRoomError);
	}

	/// <summary>
	/// Loads the level with inLevelID (a def ID or name) in place of the current one: the login
	/// level at once, any other once its room is joined. Ends when the level is in, or the join
	/// failed.
	/// </summary>
	public IEnumerator LoadLevel(string inLevelID)
	{
		LevelDef def = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(inLevelID, false) ?? ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefName(inLevelID);
		if (def == null)
		{
			LogError("No level " + inLevelID);
			yield break;
		}
		if (def.levelType == ELevelType.MENU_LOGIN)
		{
			yield return GCR.instance.StartCoroutine(BuildLevel(def));
			yield break;
		}
		// Server messages are held from the request on, so none reaches the level that is left.
		FadeToLoadScreen(null);
		IsLoading = true;
		// Not logged in (a game of the offline menu): the room is the offline server's, as the
		// local avatar's user is.
		if (UserInfo.Me.User == null)
		{
			NetworkManager.SetServerMode(ServerMode.FakeServer);
			NetworkManager.Connect();
		}
		// A den is its owner's room, joined through the den handler: the one the player was last in
		// (back from a game played there), else the player's own.
		if (def.levelType == ELevelType.DEN && !NetworkManager.IsFakeServerMode)
		{
			DenXtHandler.RequestJoinDen("den" + (DenUserName ?? UserInfo.Me.UserName), RoomXtHandler.RT_PARAM_GET_SHARD_FROM_DEN, false, false);
		}
		else
		{
			RoomXtHandler.RequestJoinRoom(def);
		}
		while (IsLoading)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Builds the joined room's level. A den's owner, named after "den" in the room's name, is kept
	/// as DenUserName until a level that is neither a den nor a mini-game is joined.
	/// </summary>
	private void OnJoinRoom(IMessage inMsg)
	{
		string defID = (string)((DictionaryMessage)inMsg)["defID"];
		LevelDef def = ChartDataObject<LevelDef, LevelChartData>.GetDefWithDefID(defID, true);
		string roomName = ((RoomInfo)((DictionaryMessage)inMsg)["room"]).name;
		if (def.levelType == ELevelType.DEN && roomName.StartsWith("den"))
		{
			DenUserName = roomName.Substring(3);
		}
		else if (def.levelType != ELevelType.MINIGAME)
		{
			DenUserName = null;
		}
		GCR.instance.StartCoroutine(BuildLevel(def));
	}

	/// <summary>
	/// The join failed: the player stays where it was, and is told why.
	/// </summary>
	private void OnJoinRoomError(IMessage inMsg)
	{
		DictionaryMessage msg = (DictionaryMessage)inMsg;
		string defID = (string)msg["defID"];
		IsLoading = false;
		FadeInFromLoadScreen();
		WindowManager.QueuePopupOK(string.IsNullOrEmpty(defID) ? (string)msg["message"] : LocalizationChartData.GetString(defID), string.Empty);
	}

	/// <summary>
	/// Builds the level of def in place of the current one, then the HUD and the player's avatar, or
	/// the login window in the login level.
	/// </summary>
	private IEnumerator BuildLevel(LevelDef def)
	{
		IsLoading = true;
		levelLoaded = false;
		if (def.levelType != ELevelType.MENU_LOGIN)
		{
			FadeToLoadScreen(null);
		}
		if (_level != null)
		{
			// The level's windows go with it: a shop, its item popup.
			WindowManager.CloseAll();
		}
		// The level that is left goes with what was made in it (a den's items): the scene's root
		// objects, as a scene load keeps only what is kept across loads.
		foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
		{
			Destroy(root);
		}
		_level = null;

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
		if (def.levelType == ELevelType.DEN)
		{
			// The den's customize window comes with the den, closed: the den lists the player's den
			// items in it before it first opens.
			WindowManager.LoadWindowClosed("UI_Window_DenCustomize");
		}
		LevelBase levelBase = _level.GetComponent<LevelBase>() ?? _level.AddComponent<LevelBase>();

		currentLevelID = def.defID;
		currentLevelDef = def;
		mainSceneLoaded = true;
		if (def.levelType == ELevelType.MENU_LOGIN)
		{
			WindowManager.CloseWindow("UI_HUD", true);
		}
		else
		{
			// The player's avatar comes into every level but the login one, at the level's origin,
			// after the join has cleared the room's actors.
			WindowManager.OpenWindow("UI_HUD");
			yield return GCR.instance.StartCoroutine(AvatarManager.CreateLocal(_level.transform.position, _level.transform.rotation));
			Log("Local avatar: " + (Avatar_Local.instance != null ? Avatar_Local.instance.name : "none"));
		}
		IsLoading = false;
		levelLoaded = true;
		levelBase.loaded = true;
		Log("Level loaded: " + def.defID + " " + def.defName);
		if (def.levelType != ELevelType.MENU_LOGIN)
		{
			FadeInFromLoadScreen();
		}
		MessageDispatcher.SendMessage("LevelLoaded", def);
		if (def.levelType == ELevelType.WORLD && !firstLevelBaseWorldInited)
		{
			firstLevelBaseWorldInited = true;
			Log("FirstWorldInit");
			MessageDispatcher.SendMessage("FirstWorldInit");
		}
		if (def.levelType == ELevelType.MENU_LOGIN)
		{
			WindowManager.OpenWindow("UI_Window_Account_Login");
		}
	}

	/// <summary>
	/// Goes to the level with inLevelID (a def ID or name), behind the loading screen when inFade;
	/// the current level is loaded again only when inReload.
	/// </summary>
	public void TeleportToLevel(string inLevelID, bool inFade = true, bool inReload = false)
	{
		if (!inReload && currentLevelDef != null && (currentLevelDef.defID == inLevelID || currentLevelDef.defName == inLevelID))
		{
			return;
		}
		if (!inFade)
		{
			GCR.instance.StartCoroutine(LoadLevel(inLevelID));
			return;
		}
		FadeToLoadScreen(() => GCR.instance.StartCoroutine(LoadLevel(inLevelID)));
	}

	/// <summary>
	/// Goes to the den level named inDenLevelName, behind the loading screen when inFade.
	/// </summary>
	public void LoadDenLevel(string inDenLevelName, bool inFade)
	{
		TeleportToLevel(inDenLevelName, inFade);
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

	#region Misc
	/// <summary>
	/// Joins the party inPartyDefID ("sj") and goes to its level.
	/// </summary>
	public void LoadPartyLevel(string inPartyDefID)
	{
		PartyDef partyDef = ChartDataObject<PartyDef, PartyChartData>.GetDefWithDefID(inPartyDefID);
		PartyHandler.RequestJoin(inPartyDefID);
		TeleportToLevel(partyDef.levelRef);
	}

	/// <summary>
	/// Loads inLevelDef again behind the loading screen, e.g. the current level after a day change.
	/// </summary>
	public void External_ActuallyLoadLevel(LevelDef inLevelDef)
	{
		TeleportToLevel(inLevelDef.defID);
	}
	#endregion
}
