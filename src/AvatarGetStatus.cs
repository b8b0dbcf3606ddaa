/// <summary>
/// The result of an avatar look-up ("ag"); any other value means the avatar was found.
/// </summary>
public enum AvatarGetStatus
{
	NotFound = 0
}
