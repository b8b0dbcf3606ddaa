/// <summary>
/// Handles the friend-list commands: request senders build the outgoing fields, and HandleMessage
/// routes replies on the command name in inData[0].
/// </summary>
public class BuddyXtHandler : XtHandlerBase
{
	public static void RequestBuddyList()
	{
		NetworkManager.MakeRequest("bl", null, true, false, true);
	}

	/// <summary>
	/// Asking to add yourself is dropped on the client and never reaches the server.
	/// </summary>
	public static void RequestBuddyAdd(string inUserName)
	{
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

	/// <summary>
	/// Command names missing from the switch are ignored without error.
	/// </summary>
	public override void HandleMessage(string[] inData)
	{
		string text = inData[0];
		switch (text)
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
	/// Fields from index 2 on: a list-type flag, then counted records. "0" carries an online list
	/// then an offline list, and "1" carries a block list.
	/// </summary>
	private static void HandleBuddyList(string[] inData)
	{
		// A single cursor walks both lists, so every field read must match the server layout
		// exactly or all later fields shift.
		int num = 2;
		string text = inData[num++];
		if (text == "0")
		{
			int num2 = int.Parse(inData[num++]);
			BuddyInfo[] array = new BuddyInfo[num2];
			for (int i = 0; i < num2; i++)
			{
				// Online records take five fields each: name, name status, avatar name, avatar db
				// id and account type. Two online entries use ten fields after the count.
				string text2 = inData[num++];
				UserNameStatus userNameStatus = (UserNameStatus)int.Parse(inData[num++]);
				UserInfo userInfo = UserInfo.Create(text2, userNameStatus, -1);
				userInfo.userNameStatus = userNameStatus;
				array[i] = new BuddyInfo(userInfo, OnlineStatus.ONLINE);
				array[i].currentAvatarName = inData[num++];
				array[i].currentAvatarDbId = long.Parse(inData[num++]);
				userInfo.accountType = (AccountType)int.Parse(inData[num++]);
			}
			int num3 = int.Parse(inData[num++]);
			BuddyInfo[] array2 = new BuddyInfo[num3];
			for (int j = 0; j < num3; j++)
			{
				// Offline records take four fields: name, name status, days since last login and
				// account type.
				string text3 = inData[num++];
				UserNameStatus userNameStatus2 = (UserNameStatus)int.Parse(inData[num++]);
				UserInfo userInfo2 = UserInfo.Create(text3, userNameStatus2, -1);
				userInfo2.userNameStatus = userNameStatus2;
				array2[j] = new BuddyInfo(userInfo2, OnlineStatus.OFFLINE_ACTIVE);
				array2[j].numDaysSinceLastLogin = int.Parse(inData[num++]);
				userInfo2.accountType = (AccountType)int.Parse(inData[num++]);
			}
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBuddyList", new object[]
			{
				"online",
				array,
				"offline",
				array2
			}));
		}
		else if (text == "1")
		{
			int num4 = int.Parse(inData[num++]);
			string[] array3 = new string[num4];
			for (int k = 0; k < num4; k++)
			{
				array3[k] = inData[num++];
			}
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBlocklist", new object[]
			{
				"blockList",
				array3
			}));
		}
	}

	/// <summary>
	/// The name status field is optional, and NewJammer is used when the message stops at index 3.
	/// </summary>
	private static void HandleBuddyAdd(string[] inData)
	{
		BuddyAddFlag buddyRequestFlag = (BuddyAddFlag)int.Parse(inData[2]);
		string text = inData[3];
		UserNameStatus userNameStatus = UserNameStatus.NewJammer;
		if (inData.Length > 4)
		{
			userNameStatus = (UserNameStatus)int.Parse(inData[4]);
		}
		MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBuddyAdd", new object[]
		{
			"userName",
			text,
			"buddyRequestFlag",
			buddyRequestFlag,
			"userNameStatus",
			userNameStatus
		}));
	}

	private static void HandleBuddyAddRequest(string[] inData)
	{
		string text = inData[2];
		UserNameStatus userNameStatus = UserNameStatus.NewJammer;
		if (inData.Length > 3)
		{
			userNameStatus = (UserNameStatus)int.Parse(inData[3]);
		}
		MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBuddyAddRequest", new object[]
		{
			"userName",
			text,
			"userNameStatus",
			userNameStatus
		}));
	}

	/// <summary>
	/// Unlike add and add-request, this reply must include the name status at index 4, or indexing
	/// throws.
	/// </summary>
	private static void HandleBuddyAddConfirm(string[] inData)
	{
		string userName = inData[2];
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

	/// <summary>
	/// All five fields are read whatever the flag, so even a login update must carry index 6. Flags
	/// other than LOGIN and USERNAME_CHANGE send nothing.
	/// </summary>
	private static void HandleBuddyStatus(string[] inData)
	{
		string text = inData[2];
		UserNameStatus userNameStatus = (UserNameStatus)int.Parse(inData[3]);
		bool flag = inData[4] == "1";
		BuddyStatusFlag buddyStatusFlag = (BuddyStatusFlag)int.Parse(inData[5]);
		string text2 = inData[6];
		if (buddyStatusFlag == BuddyStatusFlag.LOGIN)
		{
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBuddyStatus", new object[]
			{
				"userName",
				text,
				"IsOnline",
				flag,
				"userNameStatus",
				userNameStatus
			}));
		}
		else if (buddyStatusFlag == BuddyStatusFlag.USERNAME_CHANGE)
		{
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.OnBuddyRename", new object[]
			{
				"userName",
				text,
				"newUserName",
				text2,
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
		string text = inData[3];
		string roomDisplayNameDefID = inData[4];
		// Any value except "0" counts as true.
		bool flag = inData[5] != "0";
		// The language is optional, and the enum default is used when index 6 is absent.
		LanguageId language = (inData.Length <= 6) ? default(LanguageId) : ((LanguageId)int.Parse(inData[6]));
		MessageDispatcher.SendDictionaryMessage("Network.br", new object[]
		{
			"roomName",
			roomName,
			"roomDisplayName",
			text,
			"roomDisplayNameDefID",
			roomDisplayNameDefID,
			"roomGameID",
			flag,
			"language",
			language
		});
	}

	private static void HandleBuddyBlock(string[] inData)
	{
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
