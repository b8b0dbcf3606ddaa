using System;

/// <summary>
/// A den room sold in the store; levelRef names the level the den is played in.
/// </summary>
[Serializable]
public class DenDef : PurchasableDef
{
	public string levelRef;

	public override void LoadEntry()
	{
		base.LoadEntry();
		levelRef = LoadString("LevelRef");
	}
}

/// <summary>
/// The den rooms.
/// </summary>
public class DenChartData : ChartDataObject<DenDef, DenChartData>
{
}
