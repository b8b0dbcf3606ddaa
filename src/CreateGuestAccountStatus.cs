/// <summary>
/// The result of a guest account creation ("lcg"); any other value is a failure.
/// </summary>
public enum CreateGuestAccountStatus
{
	Success = 0
}
