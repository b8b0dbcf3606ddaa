using System;
using System.Linq;
using FENSANOR.NGUI;
using UnityEngine;
using Xunit;

/// <summary>Gifts: those waiting at login on the server stand-in; how a gift is read and shown; the daily gift window.</summary>
public class GiftTests : IClassFixture<ServerFixture>
{
	/// <summary>
	/// Fetched again on each access, so the popup reused across gifts is always read from the
	/// window manager.
	/// </summary>
	static UI_Popup_Gift Popup { get { return (UI_Popup_Gift)WindowManager.GetWindow("UI_Popup_Gift"); } }

	static void LogInAndCloseTheJournal(string inName)
	{
		TestGame.Start();
		TestGame.EnterLogIn(inName, inName + "123");
		ServerTests.StepUntil(() => WindowManager.GetWindow("UI_Window_WebView") != null && WindowManager.GetWindow("UI_Window_WebView").IsOpen);
		Program.Run("click UI_Window_WebView.BtnClicked_Close");
		// Returns only once a gift popup is open, so it is only for users that have a gift waiting
		// at login.
		ServerTests.StepUntil(() => Popup != null && Popup.IsOpen);
	}

	[Fact]
	public void TheGiftsWaitingAtLoginAreTakenOrDeclinedOnTheServer()
	{
		LogInAndCloseTheJournal("gifty");
		Assert.Contains("labelItemName: 50 Gems", Program.Screen());
		Program.Run("click UI_Popup_Gift.BtnClicked_OK");
		// The gem total changes only after the server replies, hence the wait on the value itself.
		ServerTests.StepUntil(() => UserInfo.Me.Gems == 60);
		Assert.Equal(60, UserInfo.Me.Gems);
		Assert.Contains("labelItemName: Cozy Chair", Program.Screen());
		Program.Run("click UI_Popup_Gift.OnRedeemButton");
		// The redeemed chair becomes the only den accessory, and no gift is left after it.
		ServerTests.StepUntil(() => UserInfo.Me.denAccessories.Count == 1);
		Assert.Equal("35011", UserInfo.Me.denAccessories.Single().def.defID);
		Assert.Empty(UserInfo.Me.gifts);

		// A den item that does not fit is not asked for: the player is offered to recycle.
		LogInAndCloseTheJournal("packrat");
		Program.Run("click UI_Popup_Gift.OnRedeemButton");
		UIPopup prompt = (UIPopup)WindowManager.GetWindow("UI_Popup_YesNo");
		Assert.Equal(LocalizationChartData.GetString("18774"), prompt._title.text);
		Program.Run("click UIPopup.BtnClicked_No");
		// After No, gift 3 is still held. Cancel is what clears it: once the gems reach 35, the
		// gifts are empty.
		Assert.True(UserInfo.Me.gifts.ContainsKey(3));
		Program.Run("click UI_Popup_Gift.OnCancelButton");
		ServerTests.StepUntil(() => UserInfo.Me.Gems == 35);
		Assert.Equal(35, UserInfo.Me.Gems);
		Assert.Empty(UserInfo.Me.gifts);
	}

	[Fact]
	public void EachGiftReadsItsOwnFieldsAndShowsItsGemTierOrItsRecycleChoice()
	{
		World.SkipAs();
		// One array holds three gifts back to back. Each Create reads from index and moves it past
		// its own fields.
		string[] fields = { "2", "35011", "7", "0", "0", "0", "3001", "3002", "3003", "3004", "4", "0", "8", "1", "0", "0", "75", "2", "35011", "9", "0", "0", "5", "0", "0", "0", "0" };
		int index = 0;
		GiftInfo denItem = GiftInfo.Create(fields, ref index);
		CurrencyGiftInfo gems = (CurrencyGiftInfo)GiftInfo.Create(fields, ref index);
		GiftInfo taken = GiftInfo.Create(fields, ref index);
		// The index has to land exactly on the end, so each Create took its own fields and none of
		// the next gift's.
		Assert.Equal(fields.Length, index);
		Assert.IsType<DenItemGiftInfo>(denItem);
		Assert.Equal("3004", denItem.color4DefId);
		Assert.Equal(GiftFromType.MemberDailyGems, gems.fromType);
		Assert.Equal(75, gems.amount);
		Assert.Null(gems.itemDef);
		Assert.False(denItem.isRedeemed);
		Assert.True(taken.isRedeemed);

		// An unredeemed item that may be recycled asks yes or no; a taken one has only OK.
		UI_Popup_Gift.Open(denItem);
		// The taken gift is queued behind the open one and shows once the first is dismissed.
		UI_Popup_Gift.Enqueue(taken);
		ServerTests.StepUntil(() => Popup != null && Popup.IsOpen);
		Assert.True(Popup.groupYesNo.activeSelf && !Popup.groupOK.activeSelf);
		Program.Run("click UI_Popup_Gift.OnCancelButton");
		Assert.True(Popup.groupOK.activeSelf && !Popup.groupYesNo.activeSelf);
		Program.Run("click UI_Popup_Gift.BtnClicked_OK");

		// Gems show the model of their amount's tier (GlobalChart 19009, 19011, 19010).
		var tiers = new[] { (1, "GemsSmall", "1 Gem"), (50, "GemsSmall", "50 Gems"), (51, "GemsMedium", "51 Gems"), (251, "GemsLarge", "251 Gems"), (1001, "GemsHuge", "1,001 Gems"), (0, "GemsHuge", "0 Gems") };
		foreach (var (amount, model, label) in tiers)
		{
			UI_Popup_Gift.GiveGems(amount);
			// Waits for the new model to be the first child, since the previous amount's model may
			// still be there for a frame.
			ServerTests.StepUntil(() => Popup.IsOpen && Popup.itemParent.childCount > 0 && Popup.itemParent.GetChild(0).name == model);
			Assert.Equal(model, Popup.itemParent.GetChild(0).name);
			Assert.Equal(label, Popup.labelItemName.text);
			Program.Run("click UI_Popup_Gift.BtnClicked_OK");
		}
	}

	[Fact]
	public void TheDailyGiftWindowShowsTodaysGiftAndLetsTheLoginQueueGoOn()
	{
		TestGame.Start();
		// Calendar entry 27684 is set to ALWAYS so that the daily gift window is shown in this
		// run, whatever the real date.
		ChartDataObject<CalendarDef, CalendarChartData>.GetDefWithDefID("27684").date = CalendarDef.EDate.ALWAYS;
		DailyGiftDef yesterday = ChartDataObject<DailyGiftDef, DailyGiftChartData>.GetDefWithDefID("35201");
		DailyGiftDef today = ChartDataObject<DailyGiftDef, DailyGiftChartData>.GetDefWithDefID("35202");
		// Yesterday is set to 23:00, one hour before today began. IsToday being false for it shows
		// the check is by calendar day, not by the last 24 hours.
		yesterday.date = DateTime.Today.AddDays(-1).AddHours(23);
		today.date = DateTime.Today;
		Assert.False(yesterday.IsToday);
		Assert.True(today.IsToday);

		Program.Run("click UI_Window_Account_Login.BtnClicked_Skip");
		ServerTests.StepUntil(() => WindowManager.GetWindow("UI_Window_WebView") != null && WindowManager.GetWindow("UI_Window_WebView").IsOpen);
		Program.Run("click UI_Window_WebView.BtnClicked_Close");
		ServerTests.StepUntil(() => WindowManager.GetWindow("UI_Window_DailyGifts") != null && WindowManager.GetWindow("UI_Window_DailyGifts").IsOpen);
		Assert.Contains("[UI_Window_DailyGifts]\n  labelGift: HolidayChair", Program.Screen());
		// Closing the window lets the login queue go on, and the window is then reported closed.
		Program.Run("click UI_Window_DailyGifts.BtnClicked_Close");
		Assert.False(WindowManager.GetWindow("UI_Window_DailyGifts").IsOpen);
	}

	[Fact]
	public void AGiftThemeOfAnUnknownNameFallsBackToThePopupsOwnColours()
	{
		TestGame.Start(1);
		UI_Popup_Gift_ThemeChanger changer = new GameObject("Theme").AddComponent<UI_Popup_Gift_ThemeChanger>();
		changer.mainBackground = changer.gameObject.AddComponent<UISprite>();
		changer.mainBackground.color = Color.red;
		changer.themes = new[] { new UI_Popup_Gift_ThemeChanger.PopupGiftTheme { name = "Gold", mainBackgroundColor = Color.yellow } };

		// Before any named theme, there is no default to go back to.
		changer.SetDefaultTheme();
		Assert.Equal(Color.red, changer.mainBackground.color);
		changer.SetTheme("Gold");
		Assert.Equal(Color.yellow, changer.mainBackground.color);
		// Theme names match case-sensitively. "gold" finds no theme, and the colour returns to the
		// red kept from before the first named theme.
		changer.SetTheme("gold");
		Assert.Equal(Color.red, changer.mainBackground.color);
	}
}
