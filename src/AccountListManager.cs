using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The accounts saved on this device, kept with LocalSaveManager: the list under "accountList"
/// (a JSON array of username, avatar and token) and the account last logged in under
/// "currentAccount".
/// </summary>
public class AccountListManager : SingletonManagerBase<AccountListManager>
{
	private const string ACCOUNT_LIST_KEY = "accountList";
	private const string CURRENT_ACCOUNT_KEY = "currentAccount";

	public List<AccountListItem> AccountList { get; private set; } = new List<AccountListItem>();

	public override IEnumerator Init()
	{
		AccountList.Clear();
		string saved = LocalSaveManager.GetString(ACCOUNT_LIST_KEY);
		if (!string.IsNullOrEmpty(saved))
		{
			JsonData accounts = JsonMapper.ToObject(saved);
			for (int i = 0; i < accounts.Count; i++)
			{
				JsonData account = accounts[i];
				AccountList.Add(new AccountListItem((string)account["username"], (string)account["avatar"], (string)account["token"]));
			}
		}
		yield break;
	}

	/// <summary>
	/// Saves the account as the current one, adding it or updating its token; an empty avatar
	/// string keeps the avatar already saved. An account without a user name is not saved.
	/// </summary>
	public void AddAccountToList(string inUsername, string inAvatarString, string inToken)
	{
		if (string.IsNullOrEmpty(inUsername))
		{
			return;
		}
		AccountListItem account = GetAccount(inUsername);
		if (account == null)
		{
			AccountList.Add(new AccountListItem(inUsername, inAvatarString, inToken));
		}
		else
		{
			account.Token = inToken;
			if (!string.IsNullOrEmpty(inAvatarString))
			{
				account.AvatarString = inAvatarString;
			}
		}
		LocalSaveManager.SetString(CURRENT_ACCOUNT_KEY, inUsername);
		Save();
	}

	public void RemoveAccountFromList(string inUsername)
	{
		AccountListItem account = GetAccount(inUsername);
		if (account != null)
		{
			AccountList.Remove(account);
			if (LocalSaveManager.GetString(CURRENT_ACCOUNT_KEY) == inUsername)
			{
				LocalSaveManager.DeleteKey(CURRENT_ACCOUNT_KEY);
			}
			Save();
		}
	}

	/// <summary>
	/// The account last logged in, or null.
	/// </summary>
	public AccountListItem GetCurrentAccount()
	{
		return GetAccount(LocalSaveManager.GetString(CURRENT_ACCOUNT_KEY));
	}

	public AccountListItem GetFirstAccount()
	{
		return (AccountList.Count > 0) ? AccountList[0] : null;
	}

	/// <summary>
	/// Saves the avatar as the look of the local player's account, when that account is saved.
	/// </summary>
	public void SaveAvatarInfo(AvatarInfo inAvInfo)
	{
		AccountListItem account = GetAccount(UserInfo.Me.UserName);
		string avatarString = inAvInfo.ToBase64String();
		if (account != null && !string.IsNullOrEmpty(avatarString))
		{
			account.AvatarString = avatarString;
			Save();
		}
	}

	private AccountListItem GetAccount(string inUsername)
	{
		return AccountList.Find(account => account.Username == inUsername);
	}

	private void Save()
	{
		JsonData accounts = new JsonData();
		accounts.SetJsonType(JsonType.Array);
		for (int i = 0; i < AccountList.Count; i++)
		{
			JsonData account = new JsonData();
			account["username"] = AccountList[i].Username;
			account["avatar"] = AccountList[i].AvatarString ?? string.Empty;
			account["token"] = AccountList[i].Token ?? string.Empty;
			accounts.Add(account);
		}
		LocalSaveManager.SetString(ACCOUNT_LIST_KEY, accounts.ToJson());
		LocalSaveManager.Save();
	}
}
