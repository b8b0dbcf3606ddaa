using FENSANOR.NGUI;

/// <summary>
/// Runs the first-play tutorial room. Its last step is the chest's reward: once the reward popup
/// closes, the tutorial is marked done (user var 19813), the chest's gems are added to the balance
/// shown, and the player goes on to the world.
/// </summary>
public partial class TutorialManager : SingletonManagerBase<TutorialManager>
{
	/// <summary>
	/// The user var that holds whether the first-play tutorial is done (0 while it is not).
	/// </summary>
	private const string TutorialDoneUserVar = "19813";

	/// <summary>
	/// The level the player starts in once the tutorial is done.
	/// </summary>
	private const string WorldLevelID = "1446";

	/// <summary>
	/// The bundle pack of the chest's gems, which the server pays as the tutorial is marked done.
	/// </summary>
	private const string ChestGemsPackID = "17717";

	public void OnRewardMenuClosed(UIWindow inWindow)
	{
		inWindow.OnCloseCompleteEvent.RemoveListener(OnRewardMenuClosed);
		// The first time only; the server's answer carries no balance.
		if (UserInfo.Me.GetUserVar(TutorialDoneUserVar) == 0)
		{
			MessageDispatcher.SendDictionaryMessage("Network.cu", "currencyBalance", UserInfo.Me.Gems + ChartDataObject<BundlePackDef, BundlePackChartData>.GetDefWithDefID(ChestGemsPackID).gems, "currencyType", CurrencyType.Gems);
		}
		UserInfo.Me.SetUserVar(TutorialDoneUserVar, 1);
		SingletonManagerBase<LevelManager>.instance.TeleportToLevel(WorldLevelID);
	}
}
