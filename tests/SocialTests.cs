/*
 * Drives buddy requests, mail cards, saved settings, the smoke login menu, trade slots, the jam
 * cam album and the achievement popup by clicking through Program.Run and stepping frames. The
 * first class runs against the server fixture, with a RawPlayer as a second client that sends
 * commands and reads the server's lines back. The other two classes either push server replies
 * straight into the client with World.Receive or play offline through World.SkipAs. Assertions
 * that depend on a reply come after ServerTests.StepUntil, which keeps stepping until its
 * condition holds.
 */
using System.Linq;
using FENSANOR.NGUI;
using Xunit;

/// <summary>Buddies, mail cards, the settings kept and the smoke menu, against the server stand-in.</summary>
public class SocialTests : IClassFixture<ServerFixture>
{
	/// <summary>Alice logs in; the other player joins her room, so that her game knows them.</summary>
	static RawPlayer AliceMeets(string inUser)
	{
		// Alice must be in the world before the raw player connects, so that bob's room join
		// reaches her client.
		World.LogIn("alice");
		RawPlayer player = new RawPlayer(inUser);
		// Returning before this holds would let a test look bob up before alice's client has
		// recorded his join.
		ServerTests.StepUntil(() => UserInfo.GetByUserName(inUser) != null);
		return player;
	}

	/// <summary>
	/// Looked up on each read, so it gives whatever OK popup is registered when the assertion runs.
	/// </summary>
	static UIPopup PopupOK { get { return (UIPopup)WindowManager.GetWindow("UI_Popup_OK"); } }

	[Fact]
	public void BuddyAccepted()
	{
		using RawPlayer bob = AliceMeets("bob");
		// The reply to bob's first request must carry "%0%alice%". The second request at the next
		// lines makes alice's list hold two BUDDY cards, which the count at 27 waits for.
		bob.Send("ba", "alice");
		Assert.Contains("%0%alice%", bob.ReadUntil("%xt%ba%"));
		bob.Send("ba", "alice");
		ServerTests.StepUntil(() => JagManager.instance.JagList.Count(jag => jag.Type == JagInfo.JagType.BUDDY) == 2);

		// The inbox opens with a buddy card selected, and Yes accepts it. Bob then gets "bac"
		// naming alice with 1.
		Program.Run("click UI_HUD.BtnClicked_Mail");
		Program.Run("click UI_Inbox.BtnClicked_Yes");
		Assert.Contains("%alice%1%", bob.ReadUntil("%xt%bac%"));
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Popup_BuddyRequestAccepted"));
		Assert.True(SingletonManagerBase<BuddyManager>.instance.IsBuddy("bob"));

		// The accept took bob's other request away: Yes on it is refused.
		Program.Run("click UI_Inbox.BtnClicked_Yes");
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Popup_OK"));
		// Refusal text 22151 shows that the second card no longer stands after the first was
		// accepted.
		Assert.Equal(LocalizationChartData.GetString("22151"), PopupOK._message.text);

		Program.Run("click UI_HUD.BtnClicked_Buddies");
		// The buddy list fills only after its reply arrives, so the screen dump is polled. The
		// next line then checks that bob's row comes right after the list header.
		ServerTests.StepUntil(() => Program.Screen().Contains("[UI_BuddyRow]\n  labelName: bob"));
		Assert.Contains("[UI_BuddyList]\n[UI_BuddyRow]\n  labelName: bob", Program.Screen());
	}

	[Fact]
	public void MailSentReadDeleted()
	{
		using RawPlayer bob = AliceMeets("bob");

		// The nearby tab lists players in alice's room, and bob is the row clicked, so the compose
		// window opens addressed to him.
		Program.Run("click UI_HUD.BtnClicked_NewMail");
		Program.Run("click UI_Window_BuddySelect.BtnClicked_TabNearby");
		Program.Run("click UI_BuddyRow.BtnClicked");
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Window_Mail_Compose"));
		// The card, stamp and phrase picked are what bob gets.
		Program.Run("click UI_Btn_ChatBubble[Games].BtnClicked");
		Program.Run("click UI_Btn_ChatBubble[Let's play a game!].BtnClicked");
		Program.Run("click UI_Btn_JagImage[19002].BtnClicked_JagImage");
		Program.Run("click UI_Btn_JagStamp[19102].BtnClicked_JagStamp");
		Program.Run("click UI_Window_Mail_Compose.BtnClicked_Send");
		// The ids picked at 57 and 58 must reach bob in his "ep" line, in that order after alice's
		// name.
		Assert.Contains("%alice%19002%19102%0%1,0%0%", bob.ReadUntil("%xt%ep%"));
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Popup_SendAnim"));
		// Message 18669 with bob's name shows that the send went through. The compose window has
		// closed by then.
		Assert.Equal(string.Format(LocalizationChartData.GetString("18669"), "bob"), ((UIPopup)WindowManager.GetWindow("UI_Popup_SendAnim"))._message.text);
		Assert.False(TestGame.IsOpen("UI_Window_Mail_Compose"));

		// Bob sends alice a card of his own. The loop at 66 waits until it shows in her list as a
		// STANDARD card from bob.
		bob.Send("es", "alice", "19001", "19101", "1", "0,1", "0", "-1");
		ServerTests.StepUntil(() => JagManager.instance.JagList.Any(jag => jag.SenderUserName == "bob" && jag.Type == JagInfo.JagType.STANDARD));
		int refills = 0;
		// Counts list messages only from after the card has arrived, so any refill caused by
		// opening the inbox would show here.
		MessageDispatcher.AddListener("OnJagList", message => refills++);
		Program.Run("click UI_HUD.BtnClicked_Mail");
		JagInfo card = JagManager.instance.JagList.Single(jag => jag.SenderUserName == "bob" && jag.Type == JagInfo.JagType.STANDARD);
		// Opening the inbox selects bob's card, and the test waits until it is marked read.
		ServerTests.StepUntil(() => card.IsRead);
		// The list was fetched at login: the open inbox is not refilled while its rows' icons load.
		Assert.Equal(0, refills);
		// The preview row and the detail labels must both show the card's text, with bob as the
		// sender.
		Assert.Contains("  labelMessagePreview: " + card.MessageText + "\n  userNameLabel: bob\n  messageTextLabel: " + card.MessageText, Program.Screen());

		Program.Run("click UI_Inbox.BtnClicked_DeleteMessage");
		// Deleting is confirmed once the manager no longer has the card's id, and no row from bob
		// is left on screen.
		ServerTests.StepUntil(() => JagManager.instance.GetJagByID(card.MessageID) == null);
		Assert.DoesNotContain("labelMessageFrom: bob", Program.Screen());
	}

	[Fact]
	public void JagCapSixth()
	{
		using RawPlayer newbie = AliceMeets("newbie");

		// Set by the open callback on each pass, so each send acts on the window just opened.
		UI_Window_Mail_Compose compose = null;
		for (int i = 0; i < 6; i++)
		{
			// The window is opened through its bundle with newbie as the recipient, bypassing the
			// buddy picker.
			GCR.instance.StartCoroutine(WindowManager.OpenBundledWindow("UI_Window_Mail_Compose", window => (compose = (UI_Window_Mail_Compose)window).SetMailComposeInfo("newbie")));
			ServerTests.StepUntil(() => compose != null && compose.IsOpen);
			Program.Run("click UI_Window_Mail_Compose.BtnClicked_Send");
			// Waiting for the close before the next pass keeps the sends in sequence.
			ServerTests.StepUntil(() => !compose.IsOpen);
		}

		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Popup_OK"));
		// After the sixth send, popup 2526 names newbie as having a full mailbox.
		Assert.Equal(string.Format(LocalizationChartData.GetString("2526"), "newbie"), PopupOK._message.text);
		newbie.Send("el");
		// The reply splits as "", "xt", "el", the room id, and then the card count at index 4. A
		// value of 5 means the sixth card was not stored.
		Assert.Equal("5", newbie.ReadUntil("%xt%el%").Split('%')[4]);
	}

	[Fact]
	public void SettingsKept()
	{
		World.LogIn("alice");
		Program.Run("click UI_HUD.BtnClicked_Settings");
		Program.Run("click UI_Settings.BtnClicked_ToggleBuddyRequestsOff");
		Program.Run("click UI_Settings.BtnClicked_ToggleUsernameOnChatBubblesOn");
		Program.Run("click UI_Settings.BtnClicked_ToggleDenLockOn");
		Program.Run("click UI_Settings.BtnClicked_Close");
		// Waiting on the den lock flag confirms the settings were applied before the restart.
		ServerTests.StepUntil(() => UserInfo.Me.IsMyDenPrivate);

		// A restart with saves kept leaves PlayerPrefs in place, so anything saved locally
		// survives it.
		TestGame.Start(inKeepSaves: true);
		Program.Run("click UI_Window_Account_Login.BtnClicked_PlayNow");
		ServerTests.StepUntil(() => SingletonManagerBase<LevelManager>.instance.levelLoaded && Avatar_Local.instance != null);
		Program.Run("click UI_HUD.BtnClicked_Settings");
		UI_Settings settings = (UI_Settings)WindowManager.GetWindow("UI_Settings");
		// Each setting shows its chosen group active and the other one hidden.
		Assert.True(settings.groupBuddyRequestsOff.activeSelf && !settings.groupBuddyRequestsOn.activeSelf);
		Assert.True(settings.groupUsernameOnChatBubblesOn.activeSelf);
		Assert.True(settings.groupDenLocked.activeSelf && !settings.groupDenUnlocked.activeSelf);

		// The world's movie screen plays its movie from its address.
		Program.Run("click UI_MoviePlayer.BtnClicked_MoviePlayer");
		// Clicking the movie button must open the URL of movie 21301 from the chart.
		Assert.Equal(ChartDataObject<MovieDef, MovieChartData>.GetDefWithDefID("21301").url, UnityEngine.Application.lastOpenedURL);
	}

	[Fact]
	public void SmokeDevLogin()
	{
		TestGame.Start();
		UI_SmokeMenu smoke = UnityEngine.Object.FindObjectOfType<UI_SmokeMenu>();
		// Null until the developer login reply arrives. It is reset before each attempt so that
		// StepUntil waits for that attempt's answer.
		bool? answered = null;
		MessageDispatcher.AddListener("Network.OnDeveloperLogin", message => answered = (bool)((DictionaryMessage)message)["success"]);
		foreach (string password in new[] { "wrong", "qa123" })
		{
			// A wrong digit clears the code typed so far.
			foreach (char digit in "121342")
			{
				// The login window stays shut before every digit, so only the full sequence opens
				// it.
				Assert.False(smoke.windowSmokeLogin.IsOpening || smoke.windowSmokeLogin.IsOpen);
				Program.Run("click UI_SmokeMenu.BtnClicked_SmokeEnable" + digit);
			}
			// Both passes type the same code, so the sequence also works a second time.
			Assert.True(smoke.windowSmokeLogin.IsOpen);
			Program.Run("type UI_SmokeMenu.inputSmokeUsername qa");
			Program.Run("type UI_SmokeMenu.inputSmokePassword " + password);
			answered = null;
			Program.Run("click UI_SmokeMenu.BtnClicked_SmokeLogin");
			ServerTests.StepUntil(() => answered != null);
			// The smoke window opens only for the correct password.
			Assert.Equal(password == "qa123", smoke.windowSmoke.IsOpening || smoke.windowSmoke.IsOpen);
		}
		// After the successful login, the network manager is in developer mode and points at the
		// RC deploy state.
		Assert.True(NetworkManager.instance.isDeveloperMode);
		Assert.Equal(ServerDeployState.RC, NetworkManager.ServerDeployState);
	}

	[Fact]
	public void TradeListFillClear()
	{
		World.LogIn("alice");
		Program.Run("click UI_HUD.BtnClicked_InventoryClothing");
		Program.Run("click UI_AvatarCustomizer.BtnClicked_OpenTradeWindow");
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Window_Trade"));
		UI_Window_Trade trade = (UI_Window_Trade)WindowManager.GetWindow("UI_Window_Trade");
		// The trade window lists all three of alice's accessories. Sorting the names makes the
		// check independent of row order.
		Assert.Equal(new[] { "Blue Scarf", "Founder Pin", "Red Hat" }, trade.GetComponentsInChildren<FENSANOR.UI.UI_AvatarAccessoryItem>().Select(item => item.labelName.text).OrderBy(name => name));

		Program.Run("drag UI_DragItem[Red Hat] onto UI_Trade_Item[tradeItems[0]]");
		UI_Trade_Item slot = trade.tradeItems[0];
		Assert.True(slot.assigned && slot.groupAssigned.activeSelf);
		// The dropped hat fills slot 0 with def 5101.
		Assert.Equal("5101", slot.def.defID);
		Program.Run("click UI_Trade_Item[Red Hat].BtnClicked_Item");
		Assert.False(slot.assigned || slot.groupAssigned.activeSelf);
		// The true argument includes inactive children, so no hidden item remains in the slot
		// either.
		Assert.Null(slot.GetComponentInChildren<UI_InventoryItem>(true));

		// An untradable item stays, with its refusal.
		Program.Run("drag UI_DragItem[Founder Pin] onto UI_Trade_Item[tradeItems[1]]");
		Program.Run("click UI_Trade_Item[Founder Pin].BtnClicked_Item");
		// Refusal 26657 appears, and slot 1 keeps the pin.
		Assert.Equal(LocalizationChartData.GetString("26657"), PopupOK._message.text);
		Assert.True(trade.tradeItems[1].assigned);

		// An accessory stands in one slot only.
		Program.Run("drag UI_DragItem[Blue Scarf] onto UI_Trade_Item[tradeItems[2]]");
		Program.Run("drag UI_DragItem[Blue Scarf] onto UI_Trade_Item[tradeItems[3]]");
		// The second drag of the same scarf leaves slot 3 empty.
		Assert.True(trade.tradeItems[2].assigned && !trade.tradeItems[3].assigned);
		// A slot that never held an item takes a click.
		Program.Run("click UI_Trade_Item[tradeItems[3]].BtnClicked_Item");
	}
}

/// <summary>The buddy and mail replies as the client reads them, and the send animation's two forms.</summary>
public class SocialRuleTests
{
	[Fact]
	public void BuddyListParse()
	{
		TestGame.Start();
		DictionaryMessage list = null;
		MessageDispatcher.AddListener("Network.OnBuddyList", message => list = (DictionaryMessage)message);
		// The reply has two online entries of five fields each (ann and ben), then an offline
		// count of 1 and four fields for cat. The asserts below read ben's avatar name and id and
		// cat's 12 days from these.
		World.Receive("bl", "-1", "0", "2", "ann", "2", "Red Fox", "7", "0", "ben", "2", "Blue Wolf", "9", "0", "1", "cat", "2", "12", "0");

		BuddyInfo[] online = (BuddyInfo[])list["online"], offline = (BuddyInfo[])list["offline"];
		Assert.Equal(new[] { "ann", "ben" }, online.Select(buddy => buddy.userInfo.UserName));
		Assert.Equal("Blue Wolf", online[1].currentAvatarName);
		Assert.Equal(9, online[1].currentAvatarDbId);
		Assert.Equal("cat", offline.Single().userInfo.UserName);
		Assert.Equal(12, offline[0].numDaysSinceLastLogin);
		// Both online and offline entries are recorded as buddies.
		Assert.True(SingletonManagerBase<BuddyManager>.instance.IsBuddy("ben") && SingletonManagerBase<BuddyManager>.instance.IsBuddy("cat"));
	}

	[Fact]
	public void JagListPushParse()
	{
		TestGame.Start();
		int unread = UserInfo.Me.NumUnreadJags;
		// Two cards in one list: card 4 from ann and card 5 from Jamaa.
		World.Receive("el", "-1", "2",
			"4", "ann", "19001", "19101", "1", "hello", "0", "0", "3", "0", "2", "0",
			"5", "Jamaa", "19001", "19101", "0", "hola", "0", "0", "0", "2", "2", "1");
		// A single pushed card, id 6 from ben, with empty text.
		World.Receive("ep", "-1", "6", "ben", "-1", "-1", "0", "", "2", "0", "1", "0", "2", "0");

		JagManager jags = JagManager.instance;
		Assert.Equal(new[] { 4, 5, 6 }, jags.JagList.Select(jag => jag.MessageID).OrderBy(id => id));
		// Card 4 arrives marked read, and its text stays as sent.
		Assert.True(jags.GetJagByID(4).IsRead);
		Assert.Equal("hello", jags.GetJagByID(4).MessageText);
		// A card in another language than the account's shows the default phrase; a redemption sender is no player.
		Assert.Equal(BubbleChat.GetJagStringFromString(JagXtHandler.DEFAULT_BUBBLE_CHAT_ENTRY), jags.GetJagByID(5).MessageText);
		// No user entry is made for Jamaa, unlike ben at 224.
		Assert.Null(UserInfo.GetByUserName("Jamaa"));
		Assert.Equal(JagInfo.JagType.BUDDY, jags.GetJagByID(6).Type);
		Assert.NotNull(UserInfo.GetByUserName("ben"));
		// After these three cards, the unread count has risen by exactly one.
		Assert.Equal(unread + 1, UserInfo.Me.NumUnreadJags);

		// An update's text is converted as a card's own is.
		World.Receive("eu", "-1", "4", JagXtHandler.DEFAULT_BUBBLE_CHAT_ENTRY);
		Assert.Equal(jags.GetJagByID(5).MessageText, jags.GetJagByID(4).MessageText);
	}

	[Fact]
	public void InboxNewestFirstFromNoPlayer()
	{
		World.SkipAs("1001");
		// Both cards share every field except their ids, so the selection can only follow the id.
		World.Receive("el", "-1", "2",
			"8500", "Jamaa", "19001", "19101", "0", "hola", "0", "0", "0", "2", "2", "0",
			"9500", "Jamaa", "19001", "19101", "0", "hola", "0", "0", "0", "2", "2", "0");
		Program.Run("click UI_HUD.BtnClicked_Mail");
		// The inbox selects 9500 first, the higher of the two ids.
		Assert.Equal(9500, UI_Inbox.selectedInboxItem.jagInfo.MessageID);
		Assert.Equal("Jamaa", UI_Inbox.instance.userNameLabel.text);
	}

	[Fact]
	public void SendAnimBuddyText()
	{
		TestGame.Start();
		// The "buddy" kind sets the BuddyRequest type and shows the icon.
		WindowManager.QueuePopupSendAnim(LocalizationChartData.GetString("2531"), null, null, null, "buddy");
		Program.Step(1);
		UI_Popup_SendAnim anim = (UI_Popup_SendAnim)WindowManager.GetWindow("UI_Popup_SendAnim");
		Assert.Equal(UI_Popup_SendAnim.EType.BuddyRequest, anim.type);
		Assert.True(anim.textureIcon.gameObject.activeSelf);

		anim.BtnClicked_SkipToEnd();
		// The second popup reuses the same window object. Its "jag" kind hides the icon again.
		WindowManager.QueuePopupSendAnim(string.Format(LocalizationChartData.GetString("18669"), "bob"), null, null, null, "jag");
		Program.Step(2);
		Assert.True(anim.IsOpen);
		Assert.False(anim.textureIcon.gameObject.activeSelf);
	}

	[Fact]
	public void TradeItemAvatarChart()
	{
		World.SkipAs("1001");
		// A standalone slot made from its resource, outside any trade window.
		UI_Trade_Item slot = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UI_Trade_Item>("UI_Trade_Item"));
		slot.mode = UI_Trade_Item.Mode.Edit;
		AvatarAccessoryDef hat = AvatarAccessoryChartData.GetDefWithDefID("5101");
		TradeItem hatItem = TradeItem.CreateFromInfo(new AvatarAccessoryInfo { def = hat, invId = 1 });
		// The slot's def follows the item's kind: the avatar accessory chart for the hat, and the
		// den accessory chart for the chair at 272.
		slot.SetAssigned(hatItem);
		Assert.Same(hat, slot.def);
		DenAccessoryDef chair = DenAccessoryChartData.GetDefWithDefID("35011");
		slot.SetAssigned(TradeItem.CreateFromInfo(new DenAccessoryInfo { def = chair, invId = 2 }));
		Assert.Same(chair, slot.def);

		// An item of an in-app purchase is refused first.
		slot.SetAssigned(hatItem);
		// The flag is set on the chart's own def object, so the finally block restores it.
		// Otherwise later uses of def 5101 would still see it.
		hat.isIAP = true;
		try
		{
			slot.BtnClicked_Item();
		}
		finally
		{
			hat.isIAP = false;
		}
		// The refusal popup opens only after a frame, which then shows message 26658.
		Program.Step(1);
		Assert.Equal(LocalizationChartData.GetString("26658"), ((UIPopup)WindowManager.GetWindow("UI_Popup_OK"))._message.text);
	}
}

/// <summary>The jam cam and album, and the achievement popup's queue, offline.</summary>
public class OfflineSocialTests
{
	[Fact]
	public void JamCamSaveAlbumDelete()
	{
		World.SkipAs("1001");
		Program.Run("click UI_HUD.BtnClicked_JamCam");
		UI_Window_JamCam jamCam = UI_Window_JamCam.instance;
		// Each pass waits for the confirm window before saving, so every photo is stored.
		for (int i = 0; i < UI_Window_PhotoAlbum.photosPerPage; i++)
		{
			jamCam.BtnClicked_TakePic();
			ServerTests.StepUntil(() => jamCam.windowPhotoConfirm.IsOpen);
			jamCam.BtnClicked_SavePhoto();
		}
		// One more photo than the page holds triggers popup 17948.
		jamCam.BtnClicked_TakePic();
		Program.Step(1);
		UIPopup full = (UIPopup)WindowManager.GetWindow("UI_Popup_OK");
		Assert.True(full.IsOpen);
		Assert.Equal(LocalizationChartData.GetString("17948"), full._message.text);
		full.BtnClicked_OK();

		Program.Run("click UI_Window_JamCam.BtnClicked_GotoAlbum");
		// The album counts six active photos, and photo 0 has a texture loaded.
		Assert.Equal(6, UI_Window_PhotoAlbum.activePhotos);
		UI_Btn_PhotoAlbum_Item first = UnityEngine.Object.FindObjectsOfType<UI_Btn_PhotoAlbum_Item>().Single(item => item.index == 0);
		Assert.NotNull(first.texturePhoto.mainTexture);

		// The first delete click enters selection, Photo_0 is picked, and the second click deletes
		// it.
		Program.Run("click UI_Window_PhotoAlbum.BtnClicked_DeletePhotos");
		Program.Run("click UI_Btn_PhotoAlbum_Item[Photo_0].BtnClicked");
		Program.Run("click UI_Window_PhotoAlbum.BtnClicked_DeletePhotos");
		Assert.Equal(5, UI_Window_PhotoAlbum.activePhotos);
		Assert.Null(first.texturePhoto.mainTexture);
		// Deleting empties both the texture and the saved flag for index 0, leaving 5 photos.
		Assert.False(UI_Window_JamCam.picturesSaved[0]);
	}

	[Fact]
	public void AchievementQueue()
	{
		TestGame.Start();
		UI_Popup_Achievement_Notification popup = (UI_Popup_Achievement_Notification)WindowManager.OpenWindow("UI_Popup_Achievement_Notification");
		popup.AddToDisplayQueue(new Achievement { text = "First Steps", progress = 1, progressTarget = 1 });
		popup.AddToDisplayQueue(new Achievement { text = "Explorer", progress = 1, progressTarget = 4 });
		// One frame shows the first achievement in the grid, with the second still queued.
		Program.Step(1);
		Assert.Equal("First Steps", popup.grid.transform.GetChild(0).name);
		Assert.Single(popup.AchievementDisplayQueue);

		// The first tweens out after its time, and the next waits until it has gone.
		Program.Step(4 * 30);
		// Once its display time has passed, the grid still holds only the first item.
		Assert.Equal(1, popup.grid.transform.childCount);
		// Destroying the item lets the queue move on, so the second item shows within two frames.
		popup.grid.GetComponentInChildren<FENSANOR.UI.UI_AchievementItem>().DestroyItem();
		Program.Step(2);
		Assert.Equal("Explorer", popup.grid.transform.GetChild(0).name);
		Assert.Empty(popup.AchievementDisplayQueue);
	}
}
