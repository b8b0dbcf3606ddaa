using System;

/// <summary>
/// A fact offered in offline mode.
/// </summary>
[Serializable]
public class FactsDef : BaseDef
{
	public string localizedNameID;

	public override void LoadEntry()
	{
		base.LoadEntry();
		localizedNameID = LoadString("LocalizedName");
	}
}

/// <summary>
/// The facts offered in offline mode.
/// </summary>
public class FactsChartData : ChartDataObject<FactsDef, FactsChartData>
{
}
