using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The den: alice furnishes hers on the server stand-in; the den messages and the placement's packing.</summary>
public class DenTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Starts the game, logs in with the name plus "123" as the password, and returns once level
	/// 1446 has loaded.
	/// </summary>
	static void LogIn(string inName)
	{
		TestGame.Start();
		TestGame.EnterLogIn(inName, inName + "123");
		ServerTests.StepUntil(() => World.Levels.levelLoaded && World.Levels.currentLevelID == "1446");
	}

	/// <summary>
	/// The den counts as entered only when three things hold: level 35000 is current, it has
	/// loaded, and DenManager reports its own load done. Placing or reading den items before that
	/// would find an empty scene.
	/// </summary>
	internal static void StepUntilInDen()
	{
		ServerTests.StepUntil(() => World.Levels.levelLoaded && World.Levels.currentLevelID == "35000" && DenManager.instance.loaded);
	}

	[Fact]
	public void AnItemPlacedAndTurnedInTheDenIsBackThereOnTheNextVisit()
	{
		LogIn("alice");
		// The web view window opens after login and has to be closed before the next click can
		// reach the what-next button.
		ServerTests.StepUntil(() => WindowManager.GetWindow("UI_Window_WebView") != null);
		Program.Run("click UI_Window_WebView.BtnClicked_Close");
		Program.Run("click UI_Btn_WhatNext.BtnClicked");
		StepUntilInDen();
		Assert.Contains("labelRoomName: " + LocalizationChartData.GetString("21145"), Program.Screen());

		Program.Run("click UI_HUD.BtnClicked_DenCustomize");
		Program.Run("click UI_DenCustomize.BtnClicked_Mode_Customize");
		// The wait after the chair is there so the selection exists before the rotate click acts
		// on it. The claw machine and story book are then selected without a wait.
		Program.Run("click UI_DenItem[Cozy Chair].BtnClicked_Select");
		ServerTests.StepUntil(() => DenItemManager.instance.DenItem != null);
		Program.Run("click UI_DenCustomize.BtnClicked_RotateItem");
		Program.Run("click UI_DenItem[Claw Machine].BtnClicked_Select");
		Program.Run("click UI_DenItem[Story Book].BtnClicked_Select");
		Program.Run("click UI_DenCustomize.BtnClicked_Mode_CustomizeClose");

		// The book's prop is the HUD's e-book; the claw's prop opens its mini game's splash.
		Assert.NotNull(UI_HUD.instance.eBookSplash);
		// This click only finds UI_MiniGame because the claw machine was placed above.
		Program.Run("click UI_MiniGame.BtnClicked_MiniGame");
		ServerTests.StepUntil(() => UI_MiniGameSplash.instance != null);
		Assert.True(WindowManager.GetWindow("UI_Window_MiniGameSplash").IsOpen);
		WindowManager.CloseWindow("UI_Window_MiniGameSplash", true);

		// Back in the world, then in the den again: the server sends the chair where it was left.
		World.Levels.TeleportToLevel("1446");
		ServerTests.StepUntil(() => World.Levels.levelLoaded && World.Levels.currentLevelID == "1446");
		// Joins by the den name "denalice", taking the shard from the den. Both trailing flags are
		// false, as in every other call in these tests.
		DenXtHandler.RequestJoinDen("denalice", RoomXtHandler.RT_PARAM_GET_SHARD_FROM_DEN, false, false);
		StepUntilInDen();
		// The revisit waits for all three placed items to be back and to have their touchables,
		// since the chair's transform is read next.
		ServerTests.StepUntil(() => DenItemManager.instance.denItems.Count == 3 && DenItemManager.instance.denItems.All(item => item.touchable != null));
		DenItem chair = DenItemManager.instance.denItems.Single(item => item.denAccessoryInfo.def.defID == "35011");
		// One rotate click on the first visit leaves the chair at 135 degrees on y, compared to
		// two decimal places.
		Assert.Equal(135f, chair.transform.eulerAngles.y, 2);

		// A den that nobody owns is refused, and the player stays.
		DenXtHandler.RequestJoinDen("dennobody", RoomXtHandler.RT_PARAM_GET_SHARD_FROM_DEN, false, false);
		ServerTests.StepUntil(() => WindowManager.GetWindow("UI_Popup_OK") != null && WindowManager.GetWindow("UI_Popup_OK").IsOpen);
		// The refusal is checked by its message in the OK popup. The level id then shows the
		// player was not moved out of the den.
		Assert.Equal("DJE: There is no such den.", ((FENSANOR.NGUI.UIPopup)WindowManager.GetWindow("UI_Popup_OK"))._message.text);
		Assert.Equal("35000", World.Levels.currentLevelID);
	}

	[Fact]
	public void TheDenMessagesFillTheInventoryAndPlaceAnotherPlayersItems()
	{
		World.SkipAs();
		// Feeds the message handler directly, with no server, so the two messages below run
		// through the same parsing as a reply from the network.
		NetworkManager network = SingletonManagerBase<NetworkManager>.instance;
		// Items whose def is not in the chart are left out.
		network.OnStrMessageReceived(new[] { "di", "-1", "2", "35011", "7", "3001", "3002", "3003", "3004", "99999", "8", "0", "0", "0", "0", "1", "35001", "4" });
		Assert.Equal(7, UserInfo.Me.denAccessories.Single().invId);
		Assert.Equal("3002", UserInfo.Me.denAccessories[0].color2DefID);
		Assert.Equal("35001", UserInfo.Me.denRooms.Single().def.defID);

		// The active room's inventory id is set to 4 to match the room from the message, before
		// the den is joined.
		UserInfo.Me.ActiveDenRoomInvId = 4;
		DenXtHandler.RequestJoinDen("denOffline", RoomXtHandler.RT_PARAM_GET_SHARD_FROM_DEN, false, false);
		StepUntilInDen();
		// In use: x 1.5, y -0.25, z 2 and the rotation (0, 90, 0); another item put away.
		network.OnStrMessageReceived(new[] { "ds", "-1", "2", "7", "1", "35011", "3001", "3002", "3003", "3004", "150", "-25", "200", "46080", "9", "0", "35011", "0", "0", "0", "0" });
		// Waits for the placed item and its touchable before reading its transform. The put-away
		// item must not appear, which Single below enforces.
		ServerTests.StepUntil(() => DenItemManager.instance.denItems.Count > 0 && DenItemManager.instance.denItems[0].touchable != null);
		DenItem placed = DenItemManager.instance.denItems.Single();
		Assert.Equal(new Vector3(1.5f, -0.25f, 2f), placed.transform.position);
		Assert.Equal(90f, placed.transform.eulerAngles.y, 2);
	}

	[Fact]
	public void APlacementPacksToHundredthsAndNineBitAngles()
	{
		// Inventory id 5, in use, def 35011 with four colour fields. The rotation has x below 0
		// and z above 359 so that both clamps are exercised.
		DenItemState state = new DenItemState(5, true, "35011", "1", "2", "3", "4", new Vector3(1.237f, -2.567f, 0f), new Vector3(-90f, 135f, 400f));
		List<string> fields = new List<string>();
		state.AddToServerResponse(ref fields);
		// Positions truncate to hundredths toward zero; angles clamp to 0-359 (no wrap).
		Assert.Equal(new[] { "0", "5", "1", "123", "-256", "0", (135 << 9 | 359 << 18).ToString(), "off" }, fields);
		Assert.Equal(new Vector3(0, 135, 359), DenItemState.UnpackRotation(135 << 9 | 359 << 18));
		// 511 sets all nine x bits, and unpacking clamps that x to 359 rather than keeping 511.
		Assert.Equal(new Vector3(359, 0, 0), DenItemState.UnpackRotation(511));

		List<string> putAway = new List<string>();
		new DenItemState(6).AddToServerResponse(ref putAway);
		// An item that is not in use writes only three fields, with 0 as the third, and no
		// position, angle or trailing field.
		Assert.Equal(new[] { "0", "6", "0" }, putAway);
		// A 0.05 shift on x does not count as a change, while one degree on y does.
		Assert.False(DenItemState.IsDifferent(state, new DenItemState(5, true, "", "", "", "", "", state.position + new Vector3(0.05f, 0, 0), state.rotation)));
		Assert.True(DenItemState.IsDifferent(state, new DenItemState(5, true, "", "", "", "", "", state.position, new Vector3(0, 136, 0))));
	}

	[Fact]
	public void TheLockIsAskedForOnlyWhenItChangesAndTheDensLockWindowsSetIt()
	{
		World.SkipAs();
		List<string> sent = new List<string>();
		// With debugVerbose on, each sent command is logged, and this handler keeps the text after
		// "params=" for every "dl" command.
		System.Action<string, LogType> onLog = (text, type) => { if (text.Contains(" cmd=dl ")) sent.Add(text.Substring(text.IndexOf("params=") + 7)); };
		SingletonManagerBase<NetworkManager>.instance.debugVerbose = true;
		Debug.logMessageReceived += onLog;
		try
		{
			Program.Run("click UI_HUD.BtnClicked_Settings");
			// Turning the lock on and off before closing sends nothing, because the lock only
			// changes on close and then only if it differs.
			Program.Run("click UI_Settings.BtnClicked_ToggleDenLockOn");
			Program.Run("click UI_Settings.BtnClicked_ToggleDenLockOff");
			Program.Run("click UI_Settings.BtnClicked_Close");
			Assert.Empty(sent);
			Program.Run("click UI_HUD.BtnClicked_Settings");
			Program.Run("click UI_Settings.BtnClicked_ToggleDenLockOn");
			Program.Run("click UI_Settings.BtnClicked_Close");
			Assert.True(UserInfo.Me.IsMyDenPrivate);

			DenXtHandler.RequestJoinDen("denOffline", RoomXtHandler.RT_PARAM_GET_SHARD_FROM_DEN, false, false);
			StepUntilInDen();
			Program.Run("click UI_HUD.BtnClicked_DenCustomize");
			Program.Run("click UI_DenCustomize.BtnClicked_DenLockToggle");
			Program.Run("click UI_Window_LockDen[UI_Window_UnlockDen].BtnClickedUnlockDen");
			Assert.False(UserInfo.Me.IsMyDenPrivate);
			Program.Run("click UI_DenCustomize.BtnClicked_DenLockToggle");
			Program.Run("click UI_Window_LockDen[UI_Window_LockDen].BtnClickedToggleRemoveNonBuddiesOff");
			Program.Run("click UI_Window_LockDen[UI_Window_LockDen].BtnClickedLockDen");
			Assert.True(UserInfo.Me.IsMyDenPrivate);
			// Three requests in order: 1,1 from the settings window, 0,0 from the unlock window,
			// and 1,0 from the lock window with remove-non-buddies switched off.
			Assert.Equal(new[] { "1,1", "0,0", "1,0" }, sent);
		}
		finally
		{
			// Detaching in finally keeps this handler from collecting log text in later tests,
			// even when an assert above fails.
			Debug.logMessageReceived -= onLog;
		}
	}

	[Fact]
	public void OnlyTheLastClickedDenMusicIsHighlighted()
	{
		TestGame.Start(1);
		// UI_DenMusic is created first so that UI_DenMusic.instance exists when the items are
		// clicked.
		Object.Instantiate(Resources.Load<GameObject>("UI_DenMusic"));
		UI_DenMusicItem first = Object.Instantiate(Resources.Load<UI_DenMusicItem>("UI_DenMusicItem"));
		// The second item is cloned from the first before any click, so both start with the same
		// highlight state.
		UI_DenMusicItem second = Object.Instantiate(first);
		first.OnClick();
		// Each click is followed by one frame before the highlights are read.
		Program.Step(1);
		Assert.True(first.highlight.activeSelf);
		Assert.False(second.highlight.activeSelf);
		second.OnClick();
		Program.Step(1);
		Assert.False(first.highlight.activeSelf);
		Assert.Same(second, UI_DenMusic.instance.CurrentItemSelected);
	}
}

/// <summary>Into dens from every way in, on a server stand-in of their own: the den map, a den's game, a buddy's card; a drag.</summary>
public class DenVisitTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Waits for the den and checks whose den it is by the owner name the level reports.
	/// </summary>
	static void InDen(string inOwner)
	{
		DenTests.StepUntilInDen();
		Assert.Equal(inOwner, World.Levels.DenUserName);
	}

	/// <summary>The customize window's lines: its den items listed (a few frames after the den is in), then inLines, then closed.</summary>
	static void Customize(params string[] inLines)
	{
		// Waits until the window's furniture table has children, so the UI_DenItem clicks in
		// inLines find their buttons.
		ServerTests.StepUntil(() => UI_DenCustomize.instance != null && UI_DenCustomize.instance.cat.tableFurniture.transform.childCount > 0);
		Program.Run("click UI_HUD.BtnClicked_DenCustomize");
		Program.Run("click UI_DenCustomize.BtnClicked_Mode_Customize");
		foreach (string line in inLines) Program.Run(line);
		Program.Run("click UI_DenCustomize.BtnClicked_Mode_CustomizeClose");
	}

	[Fact]
	public void TheDenMapTakesThePlayerToHerDenAndHerDensGameBackThere()
	{
		World.LogIn("alice");
		Program.Run("click UI_HUD.BtnClicked_DenMap");
		Program.Run("click UI_Btn_MapItem[Den].BtnClicked_Travel");
		InDen("alice");
		Customize("click UI_DenItem[Claw Machine].BtnClicked_Select");

		Program.Run("click UI_MiniGame.BtnClicked_MiniGame");
		Program.Run("click UI_MiniGameSplash.BtnClicked_Play");
		// Play on the splash loads the claw game level. MenuNo is what leads back into alice's den
		// below.
		ServerTests.StepUntil(() => World.Levels.levelLoaded && World.Levels.currentLevelID == "29501");
		Program.Run("click ClawGameManager.MenuNo");
		InDen("alice");

		// The den's game button goes with the den: the world's are its own.
		World.Levels.TeleportToLevel("1446");
		ServerTests.StepUntil(() => World.Levels.levelLoaded && World.Levels.currentLevelID == "1446");
		Assert.Null(World.Levels.DenUserName);
		// After leaving the den, no owner is left set, and every mini game button still in the
		// scene sits under the World root.
		Assert.All(Object.FindObjectsOfType<UI_MiniGame>(), button => Assert.Equal("World", button.transform.root.name));
	}

	[Fact]
	public void ABuddysCardJoinsHerDenOnlyWhileItIsUnlocked()
	{
		using RawPlayer alice = new RawPlayer("alice");
		// Alice is a raw connection. She joins her own den and sends a lock, and ReadUntil waits
		// for the lock reply so the lock is in place before bob tries.
		alice.Send("dj", "denalice", "-1", "0", "0");
		alice.Send("dl", "1", "0");
		alice.ReadUntil("%xt%dl%");
		World.LogIn("bob");
		UI_BuddyCard card = (UI_BuddyCard)WindowManager.OpenWindow("UI_Window_BuddyCard");
		card.SetBuddyInfo("alice");
		// The card finishes once it either reports alice off this server or shows her name. The 30
		// frames that follow let it settle before the join click.
		ServerTests.StepUntil(() => !card.IsOnMyServer || Program.Screen().Contains("labelUserName: alice"));
		Program.Step(30);
		Program.Run("click UI_BuddyCard.BtnClicked_JoinRoom");
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Popup_OK"));
		Assert.Equal("DJE: This den is locked.", ((FENSANOR.NGUI.UIPopup)WindowManager.GetWindow("UI_Popup_OK"))._message.text);
		Assert.Equal("1446", World.Levels.currentLevelID);

		alice.Send("dl", "0", "0");
		alice.ReadUntil("%xt%dl%");
		card = (UI_BuddyCard)WindowManager.OpenWindow("UI_Window_BuddyCard");
		card.SetBuddyInfo("alice");
		Program.Step(30);
		Program.Run("click UI_BuddyCard.BtnClicked_JoinRoom");
		InDen("alice");
		Assert.Contains("labelRoomName: alice's Den", Program.Screen());
		// Alice's raw stream receives a message carrying bob's name once he enters. The using
		// declaration closes her connection when the test ends.
		Assert.Contains("%bob%", alice.ReadUntil("%xt%ac%"));
	}

	[Fact]
	public void AHeldFingerDragsAnItemOverTheFloorAndItStaysThere()
	{
		World.LogIn("alice");
		DenXtHandler.RequestJoinDen("denalice", RoomXtHandler.RT_PARAM_GET_SHARD_FROM_DEN, false, false);
		InDen("alice");
		// The drag holds the chair on the floor collider, moves to screen point 600,250 and
		// releases after five frames.
		Customize("click UI_DenItem[Cozy Chair].BtnClicked_Select", "wait 30", "hold Chair/ on Floor", "move 600 250", "wait 5", "release");
		DenItem chair = DenItemManager.instance.denItems.Single(item => item.denAccessoryInfo.def.defID == "35011");
		Vector3 first = chair.transform.position;
		Customize("touch Chair/", "hold Chair/ on Floor", "move 800 200", "wait 5", "release");
		Vector3 second = chair.transform.position;
		// A second drag keeps the chair on the floor at y 0 and moves it more than one unit from
		// where the first drag left it.
		Assert.Equal(0f, second.y, 2);
		Assert.True((second - first).magnitude > 1f, first + " to " + second);

		World.Levels.TeleportToLevel("1446");
		ServerTests.StepUntil(() => World.Levels.levelLoaded && World.Levels.currentLevelID == "1446");
		DenXtHandler.RequestJoinDen("denalice", RoomXtHandler.RT_PARAM_GET_SHARD_FROM_DEN, false, false);
		InDen("alice");
		ServerTests.StepUntil(() => DenItemManager.instance.denItems.Count == 1 && DenItemManager.instance.denItems[0].touchable != null);
		// After a trip out and back, the server returns the dragged position, checked on x and z
		// to one decimal place.
		Assert.Equal(second.x, DenItemManager.instance.denItems[0].transform.position.x, 1);
		Assert.Equal(second.z, DenItemManager.instance.denItems[0].transform.position.z, 1);
	}
}
