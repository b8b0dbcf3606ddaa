/*
 * Builds the guest-account ("lcg"), registration ("uar") and user-name check ("uua") requests and
 * parses their replies into "Network." messages. Each Request method fills a field list in a fixed
 * order. HandleMessage routes replies by inData[0] to a static parser that reads from index 2. A
 * successful registration also clears UserInfo.Me.IsGuest before it posts.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreateAccountXtHandler : XtHandlerBase
{
	public static void RequestCreateGuestAccount(CreateAccountInfo inInfo)
	{
		List<string> fields = new List<string>();
		fields.Add("0");
		fields.Add(SingletonManagerBase<GlobalSettingsManager>.instance.version);
		fields.Add(inInfo.avDefID);
		// ToString on a string field returns the same string, but throws if that name id is null;
		// a null avDefID is added as it is.
		fields.Add(inInfo.avNameDefID1.ToString());
		fields.Add(inInfo.avNameDefID2.ToString());
		fields.Add(inInfo.avNameDefID3.ToString());
		fields.Add(((int)Application.platform).ToString());
		// This is the only request in these files that passes false as the first MakeRequest flag.
		NetworkManager.MakeRequest("lcg", fields.ToArray(), false, false, false);
	}

	public static void RequestRegisterAccount(RegisterAccountInfo inRegisterInfo)
	{
		string encryptedPassword = NetworkManager.EncryptPassword(inRegisterInfo.password, true);
		List<string> fields = new List<string>();
		fields.Add(inRegisterInfo.userName);
		fields.Add(inRegisterInfo.email);
		fields.Add(encryptedPassword);
		// Only the month is checked. A set month with day or year left at -1 still yields a string
		// such as "3/-1/-1". Parts are not zero-padded.
		if (inRegisterInfo.birthdayMonth < 0)
		{
			fields.Add(string.Empty);
		}
		else
		{
			fields.Add(string.Format("{0}/{1}/{2}", inRegisterInfo.birthdayMonth, inRegisterInfo.birthdayDay, inRegisterInfo.birthdayYear));
		}
		if (inRegisterInfo.gender == RegisterAccountInfo.Gender.None)
		{
			fields.Add(string.Empty);
		}
		else
		{
			// The enum's int value is sent, so Female is "0" and Male is "1".
			fields.Add(((int)inRegisterInfo.gender).ToString());
		}
		NetworkManager.MakeRequest("uar", fields.ToArray(), true, false, false);
	}

	public static void RequestUserNameAvailableToRegister(string inUserName)
	{
		NetworkManager.MakeRequest("uua", new string[]
		{
			"0",
			inUserName
		}, true, false, false);
	}

	public override void HandleMessage(string[] inData)
	{
		switch (inData[0])
		{
		case "lcg":
			CreateAccountXtHandler.HandleCreateGuestAccount(inData);
			break;
		case "uar":
			CreateAccountXtHandler.HandleRegisterAccount(inData);
			break;
		case "uua":
			CreateAccountXtHandler.HandleUserNameAvailable(inData);
			break;
		}
	}

	private static void HandleCreateGuestAccount(string[] inData)
	{
		CreateGuestAccountStatus createGuestAccountStatus = (CreateGuestAccountStatus)int.Parse(inData[2]);
		// Index 3 is not read. On any status other than Success, both the name and the token are
		// posted as empty strings.
		string userName = (createGuestAccountStatus != CreateGuestAccountStatus.Success) ? string.Empty : inData[4];
		string token = (createGuestAccountStatus != CreateGuestAccountStatus.Success) ? string.Empty : inData[5];
		MessageDispatcher.SendDictionaryMessage("Network.lcg", new object[]
		{
			"status",
			createGuestAccountStatus,
			"userName",
			userName,
			"token",
			token
		});
	}

	private static void HandleRegisterAccount(string[] inData)
	{
		RegisterAccountStatus registerAccountStatus = (RegisterAccountStatus)int.Parse(inData[2]);
		if (registerAccountStatus == RegisterAccountStatus.Success)
		{
			string inToken = inData[3];
			// The flag is cleared before posting, so listeners already see a non-guest user.
			UserInfo.Me.IsGuest = false;
			MessageDispatcher.SendDictionaryMessage("Network.uar", new object[]
			{
				"status",
				registerAccountStatus,
				"token",
				inToken
			});
		}
		else
		{
			MessageDispatcher.SendDictionaryMessage("Network.uar", new object[]
			{
				"status",
				registerAccountStatus
			});
		}
	}

	private static void HandleUserNameAvailable(string[] inData)
	{
		int index = 2;
		int status = int.Parse(inData[index++]);
		// Any status other than 1 counts as unavailable, and that status is passed on. Every
		// remaining non-empty field is a suggestion, so ["uua", x, "2", "ab1", "", "ab2"] yields
		// ab1 and ab2.
		if (status == 1)
		{
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.uua", new object[]
			{
				"isUserNameAvailable",
				true
			}));
		}
		else
		{
			List<string> suggestions = new List<string>();
			while (index < inData.Length)
			{
				if (inData[index].Length > 0)
				{
					suggestions.Add(inData[index]);
				}
				index++;
			}
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.uua", new object[]
			{
				"isUserNameAvailable",
				false,
				"status",
				status,
				"userNameSuggestions",
				suggestions.ToArray()
			}));
		}
	}
}
