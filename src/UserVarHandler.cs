/// <summary>
/// The player's user vars on the server: "zg" fetches them all, "zs" changes one. Both replies
/// store the server's values on UserInfo.Me; "zg" then posts "Network.zg".
/// </summary>
public class UserVarHandler : XtHandlerBase
{
	public static void RequestUserVars()
	{
		NetworkManager.MakeRequest("zg", new string[0], true, false, true);
	}

	/// <summary>
	/// Sends a change of the var; the server applies it by the var's update rule and answers with
	/// the new value.
	/// </summary>
	public static void SetUserVar(string inDefID, int inValue)
	{
		NetworkManager.MakeRequest("zs", new string[] { inDefID, inValue.ToString() }, true, false, true);
	}

	public override void HandleMessage(string[] inData)
	{
		switch (inData[0])
		{
			case "zg":
				HandleUserVars(inData);
				break;
			case "zs":
				UserInfo.Me.SetUserVar(inData[2], int.Parse(inData[3]), false, true);
				break;
		}
	}

	/// <summary>
	/// Layout from index 2: the var count, then def id and value for each.
	/// </summary>
	private void HandleUserVars(string[] inData)
	{
		int n = 2;
		int count = int.Parse(inData[n++]);
		for (int i = 0; i < count; i++)
		{
			string defID = inData[n++];
			UserInfo.Me.SetUserVar(defID, int.Parse(inData[n++]), false, true);
		}
		MessageDispatcher.SendMessage("Network.zg");
	}
}
