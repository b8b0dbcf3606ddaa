/// <summary>
/// How a sound picks among its clips; the values come from the audio chart.
/// </summary>
public enum AudioRandomMode
{
	/// <summary>Any clip, each time.</summary>
	Random,
	/// <summary>The clips in their listed order, then round again.</summary>
	Sequential,
	/// <summary>Each clip once in random order before any plays again.</summary>
	Shuffle
}

/// <summary>
/// How a sound limits its playing instances; the values come from the audio chart.
/// </summary>
public enum AudioInstanceLimitMode
{
	/// <summary>At the limit, a new instance is not played.</summary>
	IgnoreNew,
	/// <summary>At the limit, the oldest instance stops to make room for the new one.</summary>
	StopOldest
}
