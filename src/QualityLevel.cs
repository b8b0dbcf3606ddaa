/// <summary>
/// The quality of the art to load; Default takes the global setting.
/// </summary>
public enum QualityLevel
{
	Invalid,
	Default,
	Low,
	Medium,
	High
}
