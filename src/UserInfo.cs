/// <summary>
/// A player known to the client; Me is the one playing on this device.
/// </summary>
public class UserInfo
{
	private static UserInfo _me = new UserInfo();

	public static UserInfo Me
	{
		get { return _me; }
	}

	public LanguageId AccountLanguageId;
}
