/// <summary>
/// The errors the splash screen can show.
/// </summary>
public enum SplashError
{
	NONE,
	NO_INTERNET,
	SUSPENDED,
	SUSPENDED_PERMANENT,
	CHART_ERROR,
	TIMEOUT,
	BUNDLE_INCOMPATIBLE,
	NO_CHARTS,
	OUT_OF_SPACE,
	UNENCRYPTED_CHART,
	UPDATING,
	WRONG_UNITY,
	WRONG_VERSION
}
