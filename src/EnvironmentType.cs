/// <summary>
/// The surroundings an avatar is in; accessories are worn per environment.
/// </summary>
public enum EnvironmentType
{
	Land = 0,
	Ocean
}
