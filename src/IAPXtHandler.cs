using System.Globalization;

/// <summary>
/// Asks the server to verify the receipt of an in-app purchase, which grants the purchase's
/// contents, and reads its answer.
/// </summary>
public partial class IAPXtHandler : XtHandlerBase
{
	#region Requests
	/// <summary>
	/// "yiv": product id, price (invariant decimal), currency code, receipt, "1" when the purchase is
	/// a restored one.
	/// </summary>
	public static void RequestReceiptVerification(string inProductID, decimal inPrice, string inCurrency, string inReceipt, bool inIsRestore)
	{
		NetworkManager.MakeRequest("yiv", new string[]
		{
			inProductID,
			inPrice.ToString(CultureInfo.InvariantCulture),
			inCurrency,
			inReceipt,
			inIsRestore ? "1" : "0"
		}, true, false, true);
	}
	#endregion

	#region Handlers
	public override void HandleMessage(string[] inData)
	{
		switch (inData[0])
		{
			case "yiv":
				HandleVerification(inData);
				break;
		}
	}

	/// <summary>
	/// Layout from index 2: success ("1"), product id, IAP def id; on success then the new gem and
	/// sapphire balances.
	/// </summary>
	private void HandleVerification(string[] inData)
	{
		bool success = inData[2] == "1";
		MessageDispatcher.SendDictionaryMessage("Network.yiv", "success", success, "productID", inData[3], "defID", inData[4]);
		if (success)
		{
			MessageDispatcher.SendDictionaryMessage("Network.cu", "currencyBalance", int.Parse(inData[5]), "currencyType", CurrencyType.Gems);
			MessageDispatcher.SendDictionaryMessage("Network.cu", "currencyBalance", int.Parse(inData[6]), "currencyType", CurrencyType.Sapphires);
		}
	}
	#endregion
}
