/// <summary>
/// How a sound picks among its clips; the values come from the audio chart.
/// </summary>
public enum AudioRandomMode
{
}

/// <summary>
/// How a sound limits its playing instances; the values come from the audio chart.
/// </summary>
public enum AudioInstanceLimitMode
{
}
