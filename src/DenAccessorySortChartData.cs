using System;

/// <summary>
/// A tab of the den item sort menu; imageRef names its icon in the image chart.
/// </summary>
[Serializable]
public class DenAccessorySortDef : BaseDef
{
	public string imageRef;

	public override void LoadEntry()
	{
		base.LoadEntry();
		imageRef = LoadString("ImageRef");
	}
}

/// <summary>
/// The den item sort tabs.
/// </summary>
public class DenAccessorySortChartData : ChartDataObject<DenAccessorySortDef, DenAccessorySortChartData>
{
}
