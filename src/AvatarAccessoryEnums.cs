/// <summary>
/// Who wears an accessory.
/// </summary>
public enum AvatarAccessoryType
{
	Avatar,
	Pet
}

/// <summary>
/// The special behaviour an accessory gives its wearer.
/// </summary>
public enum SpecialPropertyType
{
	None,
	Dance,
	Hover,
	SlowMo
}
