/// <summary>
/// What a player's avatar does that the others in the room see: chat ("uc"), actions ("ua"),
/// emotes ("ue"), slides ("us") and the PVP game it hosts ("ucpvp"). The server passes each on to
/// everyone in the room, the sender included (a slide to the others only, as the rider has slid),
/// with the sender's sfs user id.
/// </summary>
public class UserCommXtHandler : XtHandlerBase
{
	public static void SendAvatarChat(string inMessage)
	{
		NetworkManager.MakeRequest("uc", new string[] { inMessage }, true, false, true);
	}

	public static void SendAvatarAction(string inActionDefID)
	{
		NetworkManager.MakeRequest("ua", new string[] { inActionDefID }, true, false, true);
	}

	/// <summary>
	/// inEmoteID is an emote def id or a SpecialEmoteID.
	/// </summary>
	public static void SendAvatarEmote(string inEmoteID, int inOptionalData)
	{
		NetworkManager.MakeRequest("ue", new string[] { inEmoteID, inOptionalData.ToString() }, true, false, true);
	}

	public static void SendAvatarSlide(string inSlideID)
	{
		NetworkManager.MakeRequest("us", new string[] { inSlideID }, true, false, true);
	}

	/// <summary>
	/// inMiniGameDefID is the hosted game, or "0" when no game is hosted any more.
	/// </summary>
	public static void SendHostPVP(string inMiniGameDefID)
	{
		NetworkManager.MakeRequest("ucpvp", new string[] { inMiniGameDefID }, true, false, true);
	}

	/// <summary>
	/// Layouts from index 2, all starting with the sender's sfs user id: "uc" the message and its
	/// severity; "ua" the action def id; "ue" the emote id and its data; "us" the slide id; "ucpvp"
	/// the mini-game def id, posted as "Network.ucpvp".
	/// </summary>
	public override void HandleMessage(string[] inData)
	{
		switch (inData[0])
		{
			case "uc":
				AvatarManager.AddAvatarMessage(inData[3], int.Parse(inData[2]), (ChatSeverity)int.Parse(inData[4]));
				break;
			case "ua":
				AvatarManager.SetAvatarAction(inData[3], int.Parse(inData[2]));
				break;
			case "ue":
				AvatarManager.SetAvatarEmote(inData[3], int.Parse(inData[2]), int.Parse(inData[4]));
				break;
			case "us":
				AvatarManager.AttachToSlide(int.Parse(inData[2]), inData[3]);
				break;
			case "ucpvp":
				MessageDispatcher.SendDictionaryMessage("Network.ucpvp", "sfsUserId", int.Parse(inData[2]), "defID", inData[3]);
				break;
		}
	}
}
