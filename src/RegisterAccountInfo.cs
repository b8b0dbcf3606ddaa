/// <summary>
/// A negative birthdayMonth or Gender.None makes RequestRegisterAccount send an empty field for
/// that value.
/// </summary>
public class RegisterAccountInfo
{
	public string userName;

	public string email;

	public string password;

	public int birthdayMonth = -1;

	public int birthdayDay = -1;

	public int birthdayYear = -1;

	public RegisterAccountInfo.Gender gender = RegisterAccountInfo.Gender.None;

	public enum Gender
	{
		Female,
		Male,
		None
	}
}
