/*
 * Logs alice into the test server and drives the wardrobe, customizer, stores, in-app purchases
 * and recycle windows through Program.Run commands. It then checks the user's inventory, gems and
 * local saves. The Wardrobe class holds the shared steps: LogIn types a password made of the name
 * plus "123" and waits for the world and the account's accessories, and OpenWardrobe opens the
 * clothing customizer from the HUD. Items 1, 2 and 3 are the Red Hat, Blue Scarf and Founder Pin.
 * Server-backed classes take ServerFixture, while StoreRuleTests skips login and adds chart defs
 * by hand.
 */
using System;
using System.Collections.Generic;
using FENSANOR.NGUI;
using Unibill;
using UnityEngine;
using Xunit;

/// <summary>What the wardrobe's tests share: logging in, and the windows they open.</summary>
static class Wardrobe
{
	/// <summary>Logs inUser in against the server stand-in (the game started anew unless inStarted) and waits for the world.</summary>
	public static void LogIn(string inUser, bool inStarted = false)
	{
		// inStarted lets a caller write saves after its own Start and before the login, since a
		// new Start would delete them.
		if (!inStarted)
		{
			TestGame.Start();
		}
		// Every test account's password is its name followed by "123".
		TestGame.EnterLogIn(inUser, inUser + "123");
		// The world can be ready before the account's accessories arrive, so the wait also needs
		// at least one accessory.
		ServerTests.StepUntil(() => ServerTests.InTheWorld() && UserInfo.Me.avatarAccessories.Count > 0);
	}

	/// <summary>Opens the customizer on the wardrobe, waiting for its items.</summary>
	public static UI_Window_AvatarClothing OpenWardrobe()
	{
		Program.Run("click UI_HUD.BtnClicked_InventoryClothing");
		Program.Run("click UI_AvatarCustomizer.BtnClicked_Clothing");
		// Returns the window's static instance right after the two clicks, with no frames stepped
		// in between.
		return UI_Window_AvatarClothing.instance;
	}

	public static AvatarAccessoryInfo Item(int inInvId)
	{
		// This is null once the item is no longer owned, which the recycle tests rely on.
		return UserInfo.Me.GetAvatarAccessoryByInvId(inInvId);
	}

	public static string PopupText(string inWindowID)
	{
		UIPopup popup = WindowManager.GetWindow(inWindowID) as UIPopup;
		// Gives null when the window is missing, is not a UIPopup or is closed, so null means no
		// popup is showing.
		return popup != null && popup.IsOpen ? popup._message.text : null;
	}
}

public class CustomizerTests : IClassFixture<ServerFixture>
{
	[Fact]
	public void CustomizerCloseSendsPaintAndUseItems()
	{
		Wardrobe.LogIn("alice");
		Wardrobe.OpenWardrobe();
		Program.Run("click UI_AvatarCustomizer.BtnClicked_Customize");
		Program.Run("click UI_AvatarCustomizer.TabClicked_Eyes");
		// Next moves to the eye after the first one, 2957, which the next login reads back.
		Program.Run("click UI_SelectionWindow.BtnClicked_Next");
		// This toggle must leave hasEyelashes false, as the check after the restart expects.
		Program.Run("click UI_AvatarCustomizer.ToggleEyelashes");
		Program.Run("click UI_AvatarCustomizer.TabClicked_Colors");
		Program.Run("click UIColorWheel.BtnClicked_Toggle");
		// Colour 3003 is read back after the restart as colorBody1DefID.
		Program.Run("click UIColorWheelSpriteButton[3003].BtnClicked");
		// The hat (item 1) goes on and the scarf (item 2) comes off.
		Program.Run("click UI_AvatarAccessoryItem[Red Hat].OnClick");
		Program.Run("click UI_AvatarAccessoryItem[Blue Scarf].OnClick");

		// The window waits for both answers, the paint's and the items'.
		UI_AvatarCustomizer customizer = UI_AvatarCustomizer.instance;
		// The window is closed directly, and a Network.ap message is sent by hand. With only that
		// one answer the window must stay open, and it closes only once stepping lets the rest
		// arrive.
		customizer.BtnClicked_Close();
		MessageDispatcher.SendMessage("Network.ap");
		Assert.True(customizer.IsOpen);
		ServerTests.StepUntil(() => !customizer.IsOpen);
		Assert.False(customizer.IsOpen);
		Assert.Contains("[UI_HUD]", Program.Screen());

		// The server kept both: the next login gets the new look and the worn items.
		TestGame.Start(inKeepSaves: true);
		// A restart that keeps saves, followed by Play Now, logs in again, so every value below
		// comes back from the server rather than from the closed window.
		Program.Run("click UI_Window_Account_Login.BtnClicked_PlayNow");
		ServerTests.StepUntil(() => Avatar_Local.instance != null && UserInfo.Me.avatarAccessories.Count > 0);
		AvatarInfo avatar = UserInfo.Me.User.CurrentAvInfo;
		Assert.Equal("2957", avatar.eyeDefID);
		Assert.False(avatar.hasEyelashes);
		Assert.Equal("3003", avatar.colorBody1DefID);
		// Whether an item is worn is asked for this avatar's inventory id, on land.
		Assert.True(Wardrobe.Item(1).IsEquipped(avatar.invId, EnvironmentType.Land));
		Assert.False(Wardrobe.Item(2).IsEquipped(avatar.invId, EnvironmentType.Land));
	}
}

public class WardrobeTests : IClassFixture<ServerFixture>
{
	[Fact]
	public void WardrobeWearAndOutfitSave()
	{
		Wardrobe.LogIn("alice");
		UI_Window_AvatarClothing wardrobe = Wardrobe.OpenWardrobe();
		// An item counts as listed when a GameObject with its name exists in the scene.
		Func<string, bool> listed = name => GameObject.Find(name) != null;

		// The search matches names within the chosen tab.
		Program.Run("type UI_Btn_InventorySearch._inputAJ red");
		// Typing sets the search text, and clicking OnSearchChanged applies it.
		Program.Run("click UI_Btn_InventorySearch.OnSearchChanged");
		Assert.True(listed("Red Hat"));
		Assert.False(listed("Blue Scarf"));
		// The text "red" is kept while Necks is chosen, and the tab hides the hat that the search
		// matched.
		Program.Run("click UI_Btn_SortItem[Necks].OnClick");
		Assert.False(listed("Red Hat"));
		Program.Run("type UI_Btn_InventorySearch._inputAJ ");
		// With an empty search and Necks still chosen, the scarf and the pin show but the hat does
		// not.
		Program.Run("click UI_Btn_InventorySearch.OnSearchChanged");
		Assert.True(listed("Blue Scarf") && listed("Founder Pin") && !listed("Red Hat"));
		Program.Run("click UI_Btn_SortItem[All].OnClick");

		// Three outfits (the scarf and the hat; the hat; the hat and the pin), then the limit.
		Program.Run("click UI_AvatarAccessoryItem[Red Hat].OnClick");
		// Each Outfit click saves what is worn as the next slot, as inventory ids joined by
		// commas. The first click, with the scarf already on and the hat added, gives "2,1".
		Program.Run("click UI_Window_AvatarClothing.OpenOutfitMenu");
		Program.Run("click UI_Btn_Outfit.BtnClicked_Outfit");
		Program.Run("click UI_AvatarAccessoryItem[Blue Scarf].OnClick");
		Program.Run("click UI_Btn_Outfit.BtnClicked_Outfit");
		Program.Run("click UI_AvatarAccessoryItem[Founder Pin].OnClick");
		Program.Run("click UI_Btn_Outfit.BtnClicked_Outfit");
		Assert.Equal("2,1", LocalSaveManager.GetString("savedOutfit.000", true));
		Assert.Equal("1", LocalSaveManager.GetString("savedOutfit.001", true));
		Assert.Equal("1,3", LocalSaveManager.GetString("savedOutfit.002", true));
		// A fourth save is refused with popup 19634, so three slots is the limit here.
		Program.Run("click UI_Btn_Outfit.BtnClicked_Outfit");
		Assert.Equal(LocalizationChartData.GetString("19634"), Wardrobe.PopupText("UI_Popup_OK"));
		Program.Run("click UIPopup.BtnClicked_OK");

		// Deleting the second moves the third into its place.
		wardrobe.outfits._outfitButtonList[1].BtnClicked_DeleteOutift();
		// Two frames let the outfit list rebuild after the delete. Slot 002 moves into 001, key
		// 002 is removed and the buttons are renumbered 0 and 1.
		Program.Step(2);
		Assert.Equal(2, LocalSaveManager.GetInt("savedOutfitCount", 0, true));
		Assert.Equal("1,3", LocalSaveManager.GetString("savedOutfit.001", true));
		Assert.False(LocalSaveManager.HasKey("savedOutfit.002", true));
		Assert.Equal(new[] { 0, 1 }, wardrobe.outfits._outfitButtonList.ConvertAll(button => button.index));

		// An outfit of nothing is not saved.
		UI_AvatarViewer.instance.spawnedPlayer.ClearAccessories(ActorMeshAccessoryAttachPoint.All);
		// With every attach point cleared nothing is worn, so saving shows popup 19637 and the
		// count stays at 2.
		Program.Run("click UI_Btn_Outfit.BtnClicked_Outfit");
		Assert.Equal(LocalizationChartData.GetString("19637"), Wardrobe.PopupText("UI_Popup_OK"));
		Assert.Equal(2, LocalSaveManager.GetInt("savedOutfitCount", 0, true));
	}

	[Fact]
	public void AnOutfitOfItemsNoLongerOwnedGivesItsSlotToTheNext()
	{
		// An outfit of items no longer owned is dropped: the next moves down a slot and can be picked.
		Wardrobe.LogIn("alice");
		// Two outfits are written straight into local saves before the wardrobe opens: slot 000
		// holds id 99, which the test treats as no longer owned, and slot 001 holds the pin, id 3.
		LocalSaveManager.SetInt("savedOutfitCount", 2, true);
		LocalSaveManager.SetString("savedOutfit.000", "99", true);
		LocalSaveManager.SetString("savedOutfit.001", "3", true);
		UI_Window_AvatarClothing wardrobe = Wardrobe.OpenWardrobe();
		// Opening the outfit menu runs the check: the count drops from 2 to 1 and "3" moves down
		// to slot 000.
		Program.Run("click UI_Window_AvatarClothing.OpenOutfitMenu");
		Assert.Equal(1, LocalSaveManager.GetInt("savedOutfitCount", 0, true));
		Assert.Equal("3", LocalSaveManager.GetString("savedOutfit.000", true));
		// "Outfit 0" now names the moved outfit, and clicking it makes its button the current
		// selection.
		Program.Run("click UI_Btn_Outfit[Outfit 0].BtnClicked_Outfit");
		Assert.Same(wardrobe.outfits._outfitButtonList[0], wardrobe.outfits.currentSelectedOutfit);
	}
}

public class StoreTests : IClassFixture<ServerFixture>
{
	[Fact]
	public void BuyingClothingChargesAndWears()
	{
		Wardrobe.LogIn("alice");
		Wardrobe.OpenWardrobe();
		Program.Run("click UI_Window_AvatarClothing.BtnClicked_GoShopping");
		// Going shopping loads level 1445. The wait also needs the 2D store to exist and hold at
		// least one accessory before it is opened.
		ServerTests.StepUntil(() => SingletonManagerBase<LevelManager>.instance.currentLevelID == "1445" && StoreManager.instance.storeManager2D != null && StoreManager.instance.storeManager2D.accessories.Count > 0);
		Program.Run("click StoreManager2D.BtnClicked_Open");
		// Gems are read after the store opens, so the difference below is the hat's price alone,
		// 100.
		int gems = UserInfo.Me.Gems;

		Program.Run("click UI_ShopItem[Red Hat].BtnClicked_Item");
		Program.Run("click UI_Popup_StoreItem.BtnClicked_Buy");
		// Alice already holds inventory ids 1 to 3, so an id above 3 is the item just bought.
		Func<AvatarAccessoryInfo> bought = () => UserInfo.Me.avatarAccessories.Find(item => item.invId > 3);
		// The wait ends only when the new item is both owned and worn by the avatar with inventory
		// id 1, on land.
		ServerTests.StepUntil(() => bought() != null && bought().IsEquipped(1, EnvironmentType.Land));
		Assert.Equal("5101", bought().def.defID);
		Assert.Equal(gems - 100, UserInfo.Me.Gems);
		Assert.True(bought().IsEquipped(1, EnvironmentType.Land));
		Program.Step(60);

		// Too few sapphires or gems: the popup that says how many more; buying more gems opens the
		// offer, over the HUD.
		Program.Run("click UI_ShopItem[Gem Crown].BtnClicked_Item");
		Program.Run("click UI_Popup_StoreItem.BtnClicked_Buy");
		Assert.NotNull(Wardrobe.PopupText("UI_Popup_NeedSapphires"));
		Program.Run("click UI_Popup_NeedSapphires.BtnClicked_OK");
		Program.Run("click UI_ShopItem[Golden Wings].BtnClicked_Item");
		Program.Run("click UI_Popup_StoreItem.BtnClicked_Buy");
		// The expected text fills format 17393 with the item name, the shortfall and string 20462.
		// The shortfall is 2000 minus the balance; for example, 400 gems gives 1,600 if
		// FormatNumber groups thousands.
		string needed = string.Format(LocalizationChartData.GetString("17393"), "Golden Wings", SharedUtils.FormatNumber(2000 - UserInfo.Me.Gems), LocalizationChartData.GetString("20462"));
		Assert.Equal(needed, Wardrobe.PopupText("UI_Popup_NeedGems"));
		// Neither refused purchase took any gems.
		Assert.Equal(gems - 100, UserInfo.Me.Gems);
		Program.Run("click UI_Popup_NeedGems.BtnClicked_BuyMore");
		ServerTests.StepUntil(() => UI_Window_IAP.instance != null && UI_Window_IAP.instance.windowIAPDetails != null);
		// The HUD stays open under the offer window.
		Assert.True(WindowManager.GetWindow("UI_HUD").IsOpen);
	}
}

public class IAPTests : IClassFixture<ServerFixture>
{
	const string Product = "com.example.game.gems.gems1000";

	[Fact]
	public void AReceiptSentAgainAtLoginIsRefused()
	{
		// A purchase of an earlier session that the server never answered is sent again at login;
		// the server refuses every receipt, and the game forgets it.
		TestGame.Start();
		// An unanswered purchase is stored under the account name as a string array, and its
		// receipt under the name plus "receipt".
		PlayerPrefsX.SetStringArray("alice", new[] { Product, "0", "USD" });
		PlayerPrefs.SetString("alicereceipt", "forged-receipt");
		// inStarted is true so that LogIn does not restart the game and delete the saves just
		// written.
		Wardrobe.LogIn("alice", true);
		// Both keys are removed once the refusal arrives. Gems stay at 500, and 27747 is not added
		// to the purchased ids.
		ServerTests.StepUntil(() => !PlayerPrefs.HasKey("alice"));
		Assert.Equal(500, UserInfo.Me.Gems);
		Assert.DoesNotContain("27747", UserInfo.Me.PurchasedIAPDefIds);
		Assert.False(PlayerPrefs.HasKey("alicereceipt"));
	}

	[Fact]
	public void TheIAPDetailsShowAPopupOnlyWhenTheServerRefusesTheReceipt()
	{
		// A purchase begun before the login (billing not ready: no answer) is refused by the server.
		TestGame.Start();
		// The IAP window opens before any login, with the list and def for 27747.
		UI_Window_IAP.Open(new List<string> { "27747" }, IAPChartData.GetDefWithDefID("27747"));
		ServerTests.StepUntil(() => UI_Window_IAP.instance.windowIAPDetails != null);
		UI_Window_IAP_Details details = UI_Window_IAP.instance.windowIAPDetails;
		details.ParentChallengeSuccess_Purchase();
		Wardrobe.LogIn("alice", true);
		int gems = UserInfo.Me.Gems;
		// TestCompletePurchase with an empty receipt completes the purchase as the store would.
		// The server's refusal then shows popup 21826.
		Unibiller.TestCompletePurchase(Unibiller.GetPurchasableItemById(Product), string.Empty);
		ServerTests.StepUntil(() => Wardrobe.PopupText("UI_Popup_OK") != null);
		Assert.Equal(LocalizationChartData.GetString("21826"), Wardrobe.PopupText("UI_Popup_OK"));
		Program.Run("click UIPopup.BtnClicked_OK");

		// The store itself failing (no billing here) shows nothing.
		details.ParentChallengeSuccess_Purchase();
		// This second purchase comes after login and fails in the store itself. After 30 frames
		// there is no popup, and the gem count read after login is unchanged.
		Program.Step(30);
		Assert.Null(Wardrobe.PopupText("UI_Popup_OK"));
		Assert.Equal(gems, UserInfo.Me.Gems);
	}
}

public class RecycleTests : IClassFixture<ServerFixture>
{
	[Fact]
	public void BatchRecycleReturnsGems()
	{
		Wardrobe.LogIn("alice");
		Wardrobe.OpenWardrobe();
		Program.Run("click UI_Window_AvatarClothing.BtnClicked_RecycleItem");
		UI_Window_RecycleItem window = UI_Window_RecycleItem.instance;
		// Gems are read before the batch, so the exact amount returned can be checked.
		int gems = UserInfo.Me.Gems;

		// The total follows the chosen items; the founder pin can't be recycled.
		Program.Run("click UI_Btn_RecycleItem[Red Hat].BtnClicked_Recycle");
		Program.Run("click UI_Btn_RecycleItem[Blue Scarf].BtnClicked_Recycle");
		// The hat and scarf together give 65, and with the scarf unchosen the total is 25. So the
		// hat is worth 25 and the scarf 40.
		Assert.Equal("65", window.labelTotalRecycleAmount.text);
		Program.Run("click UI_Btn_RecycleItem[Blue Scarf].BtnClicked_Recycle");
		Assert.Equal("25", window.labelTotalRecycleAmount.text);
		Program.Run("click UI_Btn_RecycleItem[Blue Scarf].BtnClicked_Recycle");
		// The scarf is chosen again. Choosing the pin shows popup 21821 instead, and the pin is
		// not added, since the confirm text below still says 65.
		Program.Run("click UI_Btn_RecycleItem[Founder Pin].BtnClicked_Recycle");
		Assert.Equal(LocalizationChartData.GetString("21821"), Wardrobe.PopupText("UI_Popup_OK"));
		Program.Run("click UIPopup.BtnClicked_OK");

		Program.Run("click UI_Window_RecycleItem.BtnClicked_RecycleBatch");
		Assert.Equal(LocalizationChartData.Format("28922", "65"), window.labelBatchConfirmMessage.text);
		Program.Run("click UI_Window_RecycleItem.BtnClicked_BatchRecycle_Confirm");
		// The wait ends when gems rise, and the rise must be exactly 65. Items 1 and 2 are then
		// gone, while the pin, 3, is still owned.
		ServerTests.StepUntil(() => UserInfo.Me.Gems > gems);
		Assert.Equal(gems + 65, UserInfo.Me.Gems);
		Assert.Null(Wardrobe.Item(1));
		Assert.Null(Wardrobe.Item(2));
		Assert.NotNull(Wardrobe.Item(3));
	}
}

/// <summary>The store's rules and the eye picker, offline.</summary>
public class StoreRuleTests
{
	static void Skip()
	{
		TestGame.Start();
		Program.Run("click UI_Window_Account_Login.BtnClicked_Skip");
		// Offline, only the local avatar is waited for.
		ServerTests.StepUntil(() => Avatar_Local.instance != null);
	}

	[Fact]
	public void TheStoreSellsTheLiveSetOfItsTypeAndOnlyItemsInTheirDates()
	{
		Skip();
		StoreManager store = StoreManager.instance;
		Assert.Equal(StoreManager.EStoreType.AVATARACCESSORY, store.GetStoreType("5001"));
		Assert.Equal(StoreManager.EStoreType.NONE, store.GetStoreType("0"));
		// With no dated set added, store 5001 sells these four accessory ids.
		Assert.Equal(new[] { "5101", "5102", "5103", "5105" }, store.GetAccessories("5001", StoreManager.EStoreType.AVATARACCESSORY));

		// A live dated set wins over the set that is always there.
		DateTime today = SharedUtils.GetDate();
		// A calendar def running from yesterday to tomorrow is live today. A set tied to it is put
		// first in store 5001's list of sets.
		CalendarChartData.instance.AddDef(new CalendarDef { defID = "t-live", date = CalendarDef.EDate.RANGE, rangeStart = today.AddDays(-1), rangeEnd = today.AddDays(1) });
		StoreAccessoriesChartData.instance.AddDef(new StoreAccessoriesDef { defID = "t-set", calendarRef = "t-live", accessories = new List<string> { "HolidaySet", "5102" } });
		StoreChartData.GetDefWithDefID("5001").storeAccessoryRef.Insert(0, "t-set");
		// The result is 5102 alone, so the live set replaced the default one, and its "HolidaySet"
		// entry is not sold.
		Assert.Equal(new[] { "5102" }, store.GetAccessories("5001", StoreManager.EStoreType.AVATARACCESSORY));

		// With dates in use, the item is sold only between dateAdd and dateRemove. Yesterday to
		// tomorrow passes, a start tomorrow fails, and an end yesterday fails.
		AvatarAccessoryDef item = new AvatarAccessoryDef { calendarRef = "-1", useDateAddRemove = true, dateAdd = today.AddDays(-1), dateRemove = today.AddDays(1) };
		Assert.True(StoreManager.AvailableInStore(item));
		item.dateAdd = today.AddDays(1);
		Assert.False(StoreManager.AvailableInStore(item));
		item.dateAdd = today.AddDays(-2);
		item.dateRemove = today.AddDays(-1);
		Assert.False(StoreManager.AvailableInStore(item));
		// With dates off, the past range is ignored. Calendar 27684 then makes the item
		// unavailable, and a null item gives false.
		item.useDateAddRemove = false;
		Assert.True(StoreManager.AvailableInStore(item));
		item.calendarRef = "27684";
		Assert.False(StoreManager.AvailableInStore(item));
		Assert.False(StoreManager.AvailableInStore(null));
	}

	[Fact]
	public void TheEyePickerWrapsAroundTheChart()
	{
		Skip();
		Program.Run("click UI_HUD.BtnClicked_InventoryClothing");
		Program.Run("click UI_AvatarCustomizer.BtnClicked_Customize");
		Program.Run("click UI_AvatarCustomizer.TabClicked_Eyes");
		AvatarInfo avatar = UI_AvatarViewer.instance.avatarInfo;
		// The picker holds two eyes here. Next from 2956 gives 2957, Next again wraps round to
		// 2956, and Prev wraps back to 2957.
		Assert.Equal("2956", avatar.eyeDefID);
		Program.Run("click UI_SelectionWindow.BtnClicked_Next");
		Assert.Equal("2957", avatar.eyeDefID);
		Program.Run("click UI_SelectionWindow.BtnClicked_Next");
		Assert.Equal("2956", avatar.eyeDefID);
		Program.Run("click UI_SelectionWindow.BtnClicked_Prev");
		Assert.Equal("2957", avatar.eyeDefID);
	}
}

public class DenStoreTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Joins alice's den and waits for level 35000 with a loaded DenManager, then opens den
	/// customizing from the HUD. The tests call it again to return to the den after shopping.
	/// </summary>
	static void StepUntilInDen()
	{
		DenXtHandler.RequestJoinDen("denalice", RoomXtHandler.RT_PARAM_GET_SHARD_FROM_DEN, false, false);
		ServerTests.StepUntil(() => SingletonManagerBase<LevelManager>.instance.currentLevelID == "35000" && DenManager.instance != null && DenManager.instance.loaded);
		Program.Run("click UI_HUD.BtnClicked_DenCustomize");
	}

	[Fact]
	public void ADenItemIsBoughtAtTheJamMartAndRecycledFromTheDen()
	{
		Wardrobe.LogIn("alice");
		StepUntilInDen();
		int gems = UserInfo.Me.Gems;
		Program.Run("click UI_DenCustomize.BtnClicked_GoShopping");
		// The Jam Mart is level 1455, and its 2D store must hold accessories before it is opened.
		ServerTests.StepUntil(() => SingletonManagerBase<LevelManager>.instance.currentLevelID == "1455" && StoreManager.instance.storeManager2D != null && StoreManager.instance.storeManager2D.accessories.Count > 0);
		Program.Run("click StoreManager2D.BtnClicked_Open");
		Program.Run("click UI_ShopItem[Wood Floor].BtnClicked_Item");
		Program.Run("click UI_Popup_StoreItem.BtnClicked_Buy");
		// Looks the floor up by def id 35012 each time, so null means it is not owned.
		Func<DenAccessoryInfo> floor = () => UserInfo.Me.denAccessories.Find(item => item.def.defID == "35012");
		ServerTests.StepUntil(() => floor() != null);
		// The floor costs 50 gems.
		Assert.Equal(gems - 50, UserInfo.Me.Gems);

		StepUntilInDen();
		Program.Run("click UI_DenCustomize.BtnClicked_RecycleDenItem");
		Program.Run("click UI_Btn_RecycleItem[Wood Floor].BtnClicked_Recycle");
		Program.Run("click UI_Window_RecycleItem.BtnClicked_RecycleBatch");
		Program.Run("click UI_Window_RecycleItem.BtnClicked_BatchRecycle_Confirm");
		ServerTests.StepUntil(() => UserInfo.Me.Gems > gems - 50);
		// Recycling gives 10 back, so after paying 50 the balance ends at the starting gems minus
		// 40.
		Assert.Equal(gems - 40, UserInfo.Me.Gems);
		Assert.Null(floor());
	}

	[Fact]
	public void APlacedDenItemRecycledFromTheDenLeavesTheDensItems()
	{
		// A placed chair, recycled, no longer counts among the den's items.
		Wardrobe.LogIn("alice");
		StepUntilInDen();
		// Waits until the furniture table has rows before it is sorted and picked from.
		ServerTests.StepUntil(() => UI_DenCustomize.instance.cat.tableFurniture.transform.childCount > 0);
		Program.Run("click UI_Btn_SortItem[Furniture].OnClick");
		Program.Run("click UI_DenCustomize.BtnClicked_Mode_Customize");
		Program.Run("click UI_DenItem[Cozy Chair].BtnClicked_Select");
		// Selecting the chair places it, and the den then holds exactly one item.
		ServerTests.StepUntil(() => DenItemManager.instance.denItems.Count == 1);
		Program.Run("click UI_DenCustomize.BtnClicked_RecycleDenItem");
		Program.Run("click UI_Btn_RecycleItem[Cozy Chair].BtnClicked_Recycle");
		Program.Run("click UI_Window_RecycleItem.BtnClicked_RecycleBatch");
		Program.Run("click UI_Window_RecycleItem.BtnClicked_BatchRecycle_Confirm");
		// The wait is on def id 35011 leaving the den accessories. The placed item must then be
		// gone from the den's items as well.
		ServerTests.StepUntil(() => !UserInfo.Me.denAccessories.Exists(item => item.def.defID == "35011"));
		Assert.Empty(DenItemManager.instance.denItems);
	}

	[Fact]
	public void EachStoreAndEachRecycleKindShowsItsOwnTabsAndItems()
	{
		// The Jam Mart's shop and item popup are left open as alice goes on to the clothing store.
		Wardrobe.LogIn("alice");
		StepUntilInDen();
		Program.Run("click UI_DenCustomize.BtnClicked_GoShopping");
		ServerTests.StepUntil(() => SingletonManagerBase<LevelManager>.instance.currentLevelID == "1455" && StoreManager.instance.storeManager2D != null && StoreManager.instance.storeManager2D.accessories.Count > 0);
		Program.Run("click StoreManager2D.BtnClicked_Open");
		Program.Run("click UI_ShopItem[Wood Floor].BtnClicked_Item");
		// Opening the wardrobe from the Jam Mart leaves its shop and item popup behind, and the
		// clothing store must show none of them.
		Wardrobe.OpenWardrobe();
		Program.Run("click UI_Window_AvatarClothing.BtnClicked_GoShopping");
		ServerTests.StepUntil(() => SingletonManagerBase<LevelManager>.instance.currentLevelID == "1445" && StoreManager.instance.storeManager2D != null && StoreManager.instance.storeManager2D.accessories.Count > 0);
		Program.Run("click StoreManager2D.BtnClicked_Open");
		Program.Step(1);
		// The clothing store shows tabs All, Backs, Hats and Necks, and four shop items on screen.
		// The Jam Mart's item popup is closed.
		Assert.Equal(new[] { "All", "Backs", "Hats", "Necks" }, UI_Shop.instance.sortList.sortList);
		Assert.Equal(4, System.Text.RegularExpressions.Regex.Matches(Program.Screen(), "UI_ShopItem").Count);
		Assert.False(TestGame.IsOpen("UI_Popup_StoreItem"));

		// The recycle window, for den items, then for clothes.
		StepUntilInDen();
		Program.Run("click UI_DenCustomize.BtnClicked_RecycleDenItem");
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Window_RecycleItem"));
		Program.Run("click UI_Window_RecycleItem.BtnClicked_CloseRecycle");
		Wardrobe.OpenWardrobe();
		Program.Run("click UI_Window_AvatarClothing.BtnClicked_RecycleItem");
		ServerTests.StepUntil(() => TestGame.IsOpen("UI_Window_RecycleItem"));
		// The den recycle window is closed before the clothing one opens. The clothes' tabs are
		// then All, Hats and Necks, with no Backs tab.
		Assert.Equal(new[] { "All", "Hats", "Necks" }, UI_Window_RecycleItem.instance.sortList.sortList);
	}
}
