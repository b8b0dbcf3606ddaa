/// <summary>
/// Whether a buddy is online, as the buddy list ("bl") sorts them.
/// </summary>
public enum OnlineStatus
{
	ONLINE = 0,
	OFFLINE_ACTIVE
}

/// <summary>
/// What a buddy status update ("bs") reports.
/// </summary>
public enum BuddyStatusFlag
{
	LOGIN = 0,
	USERNAME_CHANGE
}

/// <summary>
/// The result code of a buddy add request ("ba"), passed on as the server sends it.
/// </summary>
public enum BuddyAddFlag
{
}

/// <summary>
/// One entry of the buddy list: the user, whether online, and what the list says of them.
/// </summary>
public class BuddyInfo
{
	public UserInfo userInfo;
	public OnlineStatus onlineStatus;

	public string currentAvatarName;
	public long currentAvatarDbId;
	public int numDaysSinceLastLogin;

	public BuddyInfo(UserInfo inUserInfo, OnlineStatus inOnlineStatus)
	{
		userInfo = inUserInfo;
		onlineStatus = inOnlineStatus;
	}
}
