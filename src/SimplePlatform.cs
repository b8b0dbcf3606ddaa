/// <summary>
/// The platforms that bundles are built for; their lower-cased names prefix the bundle file names.
/// </summary>
public enum SimplePlatform
{
	Unknown,
	iOS,
	Android,
	PC
}
