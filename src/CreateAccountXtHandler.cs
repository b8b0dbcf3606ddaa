using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Guest creation, registration and user-name checks. These requests send false as the final
/// MakeRequest flag.
/// </summary>
public class CreateAccountXtHandler : XtHandlerBase
{
	public static void RequestCreateGuestAccount(CreateAccountInfo inInfo)
	{
		List<string> list = new List<string>();
		// The leading "0", the version and the numeric platform value are sent before the avatar
		// fields.
		list.Add("0");
		list.Add(SingletonManagerBase<GlobalSettingsManager>.instance.version);
		list.Add(inInfo.avDefID);
		list.Add(inInfo.avNameDefID1.ToString());
		list.Add(inInfo.avNameDefID2.ToString());
		list.Add(inInfo.avNameDefID3.ToString());
		list.Add(((int)Application.platform).ToString());
		NetworkManager.MakeRequest("lcg", list.ToArray(), false, false, false);
	}

	public static void RequestRegisterAccount(RegisterAccountInfo inRegisterInfo)
	{
		string text = NetworkManager.EncryptPassword(inRegisterInfo.password, true);
		List<string> list = new List<string>();
		list.Add(inRegisterInfo.userName);
		list.Add(inRegisterInfo.email);
		list.Add(text);
		// A negative month means no birthday, and an empty field is sent. Otherwise it goes as
		// month/day/year, for example "3/14/2010".
		if (inRegisterInfo.birthdayMonth < 0)
		{
			list.Add(string.Empty);
		}
		else
		{
			list.Add(string.Format("{0}/{1}/{2}", inRegisterInfo.birthdayMonth, inRegisterInfo.birthdayDay, inRegisterInfo.birthdayYear));
		}
		if (inRegisterInfo.gender == RegisterAccountInfo.Gender.None)
		{
			list.Add(string.Empty);
		}
		else
		{
			list.Add(((int)inRegisterInfo.gender).ToString());
		}
		NetworkManager.MakeRequest("uar", list.ToArray(), true, false, false);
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
		string text = inData[0];
		switch (text)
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
		// The user name at 4 and the token at 5 are read only on Success, so failure replies can
		// be shorter.
		string arg = (createGuestAccountStatus != CreateGuestAccountStatus.Success) ? string.Empty : inData[4];
		string arg2 = (createGuestAccountStatus != CreateGuestAccountStatus.Success) ? string.Empty : inData[5];
		MessageDispatcher.SendDictionaryMessage("Network.lcg", new object[]
		{
			"status",
			createGuestAccountStatus,
			"userName",
			arg,
			"token",
			arg2
		});
	}

	private static void HandleRegisterAccount(string[] inData)
	{
		RegisterAccountStatus registerAccountStatus = (RegisterAccountStatus)int.Parse(inData[2]);
		if (registerAccountStatus == RegisterAccountStatus.Success)
		{
			string inToken = inData[3];
			// The guest flag is cleared before listeners are told of success.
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
		int num = 2;
		int num2 = int.Parse(inData[num++]);
		if (num2 == 1)
		{
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.uua", new object[]
			{
				"isUserNameAvailable",
				true
			}));
		}
		else
		{
			List<string> list = new List<string>();
			// Every remaining field is a suggestion, and empty fields are dropped.
			while (num < inData.Length)
			{
				if (inData[num].Length > 0)
				{
					list.Add(inData[num]);
				}
				num++;
			}
			MessageDispatcher.SendMessage(DictionaryMessage.Create("Network.uua", new object[]
			{
				"isUserNameAvailable",
				false,
				"status",
				num2,
				"userNameSuggestions",
				list.ToArray()
			}));
		}
	}
}
