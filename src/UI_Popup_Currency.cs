using FENSANOR.NGUI;

/// <summary>
/// The small window that shows the player's gems and sapphires over a store item, a recycle
/// confirm or a name purchase; it follows every currency update while it is open.
/// </summary>
public class UI_Popup_Currency : UIWindow
{
	public UILabel labelGems;
	public UILabel labelSapphires;

	protected override void OnOpen()
	{
		base.OnOpen();
		UpdateCurrency();
		MessageDispatcher.AddListener("OnCurrencyUpdate", OnCurrencyUpdate);
	}

	protected override void OnClose()
	{
		base.OnClose();
		MessageDispatcher.RemoveListener("OnCurrencyUpdate", OnCurrencyUpdate);
	}

	private void OnCurrencyUpdate(IMessage inMsg)
	{
		UpdateCurrency();
	}

	private void UpdateCurrency()
	{
		labelGems.text = SharedUtils.FormatNumber(UserInfo.Me.Gems);
		labelSapphires.text = SharedUtils.FormatNumber(UserInfo.Me.Sapphires);
	}
}
