using System;
using System.Collections.Generic;

/// <summary>
/// A set of localization IDs of the facts shown on the loading screen.
/// </summary>
[Serializable]
public class LoadingDef : BaseDef
{
	public List<string> localizationRef = new List<string>();

	public override void LoadEntry()
	{
		base.LoadEntry();
		localizationRef = LoadStringList("LocalizationRef");
	}
}

/// <summary>
/// The loading screen fact sets.
/// </summary>
public class LoadingChartData : ChartDataObject<LoadingDef, LoadingChartData>
{
}
