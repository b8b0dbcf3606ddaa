/// <summary>
/// Trade replies from the server. A finished (or refused) trade arrives as "tr" and is posted as
/// "Network.tr" with its "response" code, so that the screens holding traded items can refresh.
/// </summary>
public partial class TradeXtHandler : XtHandlerBase
{
	/// <summary>
	/// The outcome code the server sends for a trade.
	/// </summary>
	public enum TradeResponse
	{
		Failed = 0,
		Success = 1
	}

	#region Handlers

	public override void HandleMessage(string[] inData)
	{
		switch (inData[0])
		{
			case "tr":
				HandleTradeResponse(inData);
				break;
		}
	}

	/// <summary>
	/// Layout from index 2: the TradeResponse code. Posts "Network.tr" with "response" as an int.
	/// </summary>
	private void HandleTradeResponse(string[] inData)
	{
		MessageDispatcher.SendDictionaryMessage("Network.tr", "response", int.Parse(inData[2]));
	}

	#endregion
}
