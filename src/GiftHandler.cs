/// <summary>
/// Gifts: redeeming or declining one the player has, and the gifts the server sends during play.
/// </summary>
public partial class GiftHandler : XtHandlerBase
{
	#region Requests
	/// <summary>
	/// "gr": gift id, "1" to take the item into the inventory or "0" to decline it, which recycles it
	/// for its gems.
	/// </summary>
	public static void RedeemGift(int inGiftId, bool inAccept)
	{
		NetworkManager.MakeRequest("gr", new string[] { inGiftId.ToString(), inAccept ? "1" : "0" }, true, false, true);
	}
	#endregion

	#region Handlers
	public override void HandleMessage(string[] inData)
	{
		switch (inData[0])
		{
			case "gr":
				HandleRedeem(inData);
				break;
			case "gn":
				HandleNewGift(inData);
				break;
		}
	}

	/// <summary>
	/// Layout from index 2: success ("1"), gift id, gem balance. The gift is no longer waiting; a
	/// taken item comes in the inventory message that follows.
	/// </summary>
	private void HandleRedeem(string[] inData)
	{
		bool success = inData[2] == "1";
		int giftId = int.Parse(inData[3]);
		if (success)
		{
			UserInfo.Me.gifts.Remove(giftId);
			MessageDispatcher.SendDictionaryMessage("Network.cu", "currencyBalance", int.Parse(inData[4]), "currencyType", CurrencyType.Gems);
		}
		MessageDispatcher.SendDictionaryMessage("Network.gr", "success", success, "giftId", giftId);
	}

	/// <summary>
	/// Layout from index 2: one gift's fields, as GiftInfo.Create reads them. It is kept and pushed
	/// to the login queue ("Nework.gp"), which shows it in its turn.
	/// </summary>
	private void HandleNewGift(string[] inData)
	{
		int index = 2;
		GiftInfo gift = GiftInfo.Create(inData, ref index);
		UserInfo.Me.gifts[gift.id] = gift;
		MessageDispatcher.SendMessage("Nework.gp", new GiftInfo[] { gift });
	}
	#endregion
}
