/// <summary>
/// Sends buddy and block-list commands to the server through NetworkManager.MakeRequest and turns
/// the server's buddy replies into MessageDispatcher messages. Apart from the list request, which
/// sends no fields, each Request method sends one command code with the target user name as its
/// first field. HandleMessage switches on the command code in inData[0] and hands the whole array
/// to a matching parser. Every parser reads its fields from index 2 onward, converts them to typed
/// values and posts them under a "Network." name, so other code reacts through listeners rather
/// than return values. No state is kept between calls.
/// </summary>
public class BuddyXtHandler : XtHandlerBase
{
	public static void RequestBuddyList()
	{
		NetworkManager.MakeRequest("bl", null, true, false, true);
	}

	public static void RequestBuddyAdd(string inUserName)
	{
		// The comparison is ordinal and case-sensitive; when it matches the own name, the method
		// returns without sending anything and without posting any message.
		if (inUserName == UserInfo.Me.UserName)
		{
			return;
		}
		NetworkManager.MakeRequest("ba", new string[]
		{
			inUserName
		}, true, false, true);
	}

	public static void RequestBuddyAddConfirm(string inUserName, bool inAccepted)
	{
		// The accept flag goes out as "1" for true and "0" for false.
		NetworkManager.MakeRequest("bac", new string[]
		{
			inUserName,
			(!inAccepted) ? "0" : "1"
		}, true, false, true);
	}

	public static void RequestBuddyRemove(string inUserName)
	{
		NetworkManager.MakeRequest("bd", new string[]
		{
			inUserName
		}, true, false, true);
	}

	public static void RequestBuddyRoom(string inUserName)
	{
		NetworkManager.MakeRequest("br", new string[]
		{
			inUserName
		}, true, false, true);
	}

	public static void RequestBuddyBlock(string inUserName)
	{
		NetworkManager.MakeRequest("bb", new string[]
		{
			inUserName
		}, true, false, true);
	}

	public static void RequestBuddyUnblock(string inUserName)
	{
		NetworkManager.MakeRequest("bu", new string[]
		{
			inUserName
		}, true, false, true);
	}

	public static void RequestBuddyBlockInfo(string inUserName)
	{
		NetworkManager.MakeRequest("bi", new string[]
		{
			inUserName
		}, true, false, true);
	}

	public override void HandleMessage(string[] inData)
	{
		// Codes not listed here are ignored silently.
		switch (inData[0])
		{
		case "bl":
			BuddyXtHandler.HandleBuddyList(inData);
			break;
		case "ba":
			BuddyXtHandler.HandleBuddyAdd(inData);
			break;
		case "bar":
			BuddyXtHandler.HandleBuddyAddRequest(inData);
			break;
		case "bac":
			BuddyXtHandler.HandleBuddyAddConfirm(inData);
			break;
		case "bs":
			BuddyXtHandler.HandleBuddyStatus(inData);
			break;
		case "bd":
			BuddyXtHandler.HandleBuddyRemove(inData);
			break;
		case "br":
			BuddyXtHandler.HandleBuddyRoom(inData);
			break;
		case "bb":
			BuddyXtHandler.HandleBuddyBlock(inData);
			break;
		case "bu":
			BuddyXtHandler.HandleBuddyUnblock(inData);
			break;
		}
	}

	/// <summary>
	/// The list type at index 2 selects the layout. For type "0", each online buddy takes five
	/// fields and each offline buddy four, so with one online buddy the online count sits at index
	/// 3, that buddy at indexes 4 to 8 and the offline count at index 9. For type "1", the count at
	/// index 3 is followed by that many names. Any other type posts nothing.
	/// </summary>
	private static void HandleBuddyList(string[] inData)
	{
		int index = 2;
		string listType = inData[index++];
		if (listType == "0")
		{
			// A wrong count shifts every later read, so the offline count and entries would then
			// be parsed from the wrong fields.
			int onlineCount = int.Parse(inData[index++]);
			BuddyInfo[] online = new BuddyInfo[onlineCount];
			for (int i = 0; i < onlineCount; i++)
			{
				string userName = inData[index++];
				UserNameStatus userNameStatus = (UserNameStatus)int.Parse(inData[index++]);
				// The status is passed to Create and then also set on the returned object.
				UserInfo userInfo = UserInfo.Create(userName, userNameStatus, -1);
				userInfo.userNameStatus = userNameStatus;
				online[i] = new BuddyInfo(userInfo, OnlineStatus.ONLINE);
				online[i].currentAvatarName = inData[index++];
				online[i].currentAvatarDbId = long.Parse(inData[index++]);
				userInfo.accountType = (AccountType)int.Parse(inData[index++]);
			}
			int offlineCount = int.Parse(inData[index++]);
			BuddyInfo[] offline = new BuddyInfo[offlineCount];
			for (int j = 0; j < offlineCount; j++)
			{
				string offlineUserName = inData[index++];
				UserNameStatus offlineUserNameStatus = (UserNameStatus)int.Parse(inData[index++]);
				UserInfo offlineUserInfo = UserInfo.Create(offlineUserName, offlineUserNameStatus, -1);
				offlineUserInfo.userNameStatus = offlineUserNameStatus;
				// Offline entries carry a days-since-login value instead of the avatar name and id
				// that online entries have.
				offline[j] = new BuddyInfo(offlineUserInfo, OnlineStatus.OFFLINE_ACTIVE);
				offline[j].numDaysSinceLastLogin = int.Parse(inData[index++]);
				offlineUserInfo.accountType = (AccountType)int.Parse(inData[index++]);
			}
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBuddyList", new object[]
			{
				"online",
				online,
				"offline",
				offline
			}));
		}
		else if (listType == "1")
		{
			int blockCount = int.Parse(inData[index++]);
			string[] blockList = new string[blockCount];
			for (int k = 0; k < blockCount; k++)
			{
				blockList[k] = inData[index++];
			}
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBlocklist", new object[]
			{
				"blockList",
				blockList
			}));
		}
	}

	private static void HandleBuddyAdd(string[] inData)
	{
		// The user name status at index 4 is optional; when it is missing, NewJammer is posted.
		BuddyAddFlag buddyRequestFlag = (BuddyAddFlag)int.Parse(inData[2]);
		string userName = inData[3];
		UserNameStatus userNameStatus = UserNameStatus.NewJammer;
		if (inData.Length > 4)
		{
			userNameStatus = (UserNameStatus)int.Parse(inData[4]);
		}
		MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBuddyAdd", new object[]
		{
			"userName",
			userName,
			"buddyRequestFlag",
			buddyRequestFlag,
			"userNameStatus",
			userNameStatus
		}));
	}

	private static void HandleBuddyAddRequest(string[] inData)
	{
		string userName = inData[2];
		// As in HandleBuddyAdd, NewJammer stands in when index 3 is absent.
		UserNameStatus userNameStatus = UserNameStatus.NewJammer;
		if (inData.Length > 3)
		{
			userNameStatus = (UserNameStatus)int.Parse(inData[3]);
		}
		MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBuddyAddRequest", new object[]
		{
			"userName",
			userName,
			"userNameStatus",
			userNameStatus
		}));
	}

	private static void HandleBuddyAddConfirm(string[] inData)
	{
		string userName = inData[2];
		// Only the exact string "1" counts as online.
		bool isOnline = inData[3] == "1";
		UserNameStatus userNameStatus = (UserNameStatus)int.Parse(inData[4]);
		MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBuddyAddConfirm", new object[]
		{
			"userName",
			userName,
			"IsOnline",
			isOnline,
			"userNameStatus",
			userNameStatus
		}));
	}

	private static void HandleBuddyStatus(string[] inData)
	{
		// All five fields are read before the flag is checked, so even a LOGIN reply needs at
		// least seven entries. Flag values other than LOGIN and USERNAME_CHANGE post nothing.
		string userName = inData[2];
		UserNameStatus userNameStatus = (UserNameStatus)int.Parse(inData[3]);
		bool isOnline = inData[4] == "1";
		BuddyStatusFlag buddyStatusFlag = (BuddyStatusFlag)int.Parse(inData[5]);
		string newUserName = inData[6];
		if (buddyStatusFlag == BuddyStatusFlag.LOGIN)
		{
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBuddyStatus", new object[]
			{
				"userName",
				userName,
				"IsOnline",
				isOnline,
				"userNameStatus",
				userNameStatus
			}));
		}
		else if (buddyStatusFlag == BuddyStatusFlag.USERNAME_CHANGE)
		{
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBuddyRename", new object[]
			{
				"userName",
				userName,
				"newUserName",
				newUserName,
				"userNameStatus",
				userNameStatus
			}));
		}
	}

	private static void HandleBuddyRemove(string[] inData)
	{
		MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBuddyRemove", new object[]
		{
			"userName",
			inData[2]
		}));
	}

	private static void HandleBuddyRoom(string[] inData)
	{
		string roomName = inData[2];
		string roomDisplayName = inData[3];
		string roomDisplayNameDefID = inData[4];
		// Any value other than "0" gives true.
		bool roomGameID = inData[5] != "0";
		// With six or fewer fields the language falls back to the enum's zero value.
		LanguageId language = (inData.Length <= 6) ? default(LanguageId) : ((LanguageId)int.Parse(inData[6]));
		// This reply is posted under "Network.br", the command code itself, unlike the "On..."
		// names the other parsers use.
		MessageDispatcher.SendDictionaryMessage("Network.br", new object[]
		{
			"roomName",
			roomName,
			"roomDisplayName",
			roomDisplayName,
			"roomDisplayNameDefID",
			roomDisplayNameDefID,
			"roomGameID",
			roomGameID,
			"language",
			language
		});
	}

	private static void HandleBuddyBlock(string[] inData)
	{
		// The success flag is true only for the exact string "1"; the unblock reply below follows
		// the same rule.
		MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnUserBlock", new object[]
		{
			"userName",
			inData[2],
			"success",
			inData[3] == "1"
		}));
	}

	private static void HandleBuddyUnblock(string[] inData)
	{
		MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnUserUnblock", new object[]
		{
			"userName",
			inData[2],
			"success",
			inData[3] == "1"
		}));
	}
}
