using System.Collections.Generic;

/// <summary>
/// A saved account on this device: its user name, the token that logs it in without a password,
/// and its last avatar as AvatarInfo.ToBase64String wrote it.
/// </summary>
public class AccountListItem
{
	public string Username { get; private set; }
	public string Token { get; set; }
	public string AvatarString { get; set; }

	public AccountListItem(string inUsername, string inAvatarString, string inToken)
	{
		Username = inUsername;
		AvatarString = inAvatarString;
		Token = inToken;
	}

	/// <summary>
	/// Guest accounts get a generated user name, which always holds a "-".
	/// </summary>
	public bool IsGuest
	{
		get { return Username.Contains("-"); }
	}

	/// <summary>
	/// The user name, or the guest text for a guest.
	/// </summary>
	public string GetUsernameForDisplay()
	{
		return IsGuest ? LocalizationChartData.GetString("20970") : Username;
	}

	/// <summary>
	/// The saved avatar and the accessories it wears; null (and no accessories) when none is saved.
	/// </summary>
	public AvatarInfo GetAvatarInfo(out List<AvatarAccessoryInfo> outAccessories)
	{
		outAccessories = null;
		if (string.IsNullOrEmpty(AvatarString))
		{
			return null;
		}
		return AvatarInfo.FromBase64String(AvatarString, out outAccessories);
	}
}
