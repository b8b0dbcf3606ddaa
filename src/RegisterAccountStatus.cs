/// <summary>
/// The result of an account registration ("uar"). Failures are numbered below Success, so a status
/// at or above Success counts as success.
/// </summary>
public enum RegisterAccountStatus
{
	ServerError = -6,
	UserNameInvalid = -5,
	PasswordInvalid = -4,
	EmailBanned = -3,
	EmailInvalid = -2,
	TooManyEmails = -1,
	Success = 0
}
