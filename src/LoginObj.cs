using LitJson;

/// <summary>
/// The outcome of a login attempt, carried as "status" in the "OnLogin" message. Its numbers never
/// equal an HTTP status that the web login switches on.
/// </summary>
public enum LoginStatus
{
	Success = 0,
	Error_Unknown,
	Error_Connection,
	Error_UserNameInvalid,
	Error_PasswordInvalid,
	Error_InUse,
	Error_Suspended,
	Error_AccountDisabled,
	Error_AccountExpired,
	Error_AccountMaintenance,
	Error_ServerMaintenance,
	Error_TokenExpired,
	Error_ClientVersionMismatch
}

/// <summary>
/// A successful game-server login, carried as "loginObj" in the "OnLogin" message: the login
/// parameters the server sent.
/// </summary>
public class LoginObj
{
	public readonly JsonData loginParams;

	public LoginObj(JsonData inLoginParams)
	{
		loginParams = inLoginParams;
	}
}
