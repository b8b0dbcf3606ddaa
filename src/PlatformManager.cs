using UnityEngine;

/// <summary>
/// What the device is: a phone or a tablet, and the quality of art it runs at.
/// </summary>
public class PlatformManager : SingletonManagerBase<PlatformManager>
{
	/// <summary>
	/// The quality levels that the settings are compared against.
	/// </summary>
	public static class QualityPreset
	{
		public const QualityLevel High = QualityLevel.High;
	}

	/// <summary>
	/// Screens smaller than this, in inches across, are phones.
	/// </summary>
	private const float PhoneDiagonalInchesMax = 7f;

	public static QualityLevel Quality
	{
		get { return SingletonManagerBase<GlobalSettingsManager>.instance.quality; }
	}

	public bool IsPhone()
	{
		if (!Application.isMobilePlatform || Screen.dpi <= 0f)
		{
			return false;
		}
		float inches = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height) / Screen.dpi;
		return inches < PhoneDiagonalInchesMax;
	}
}
