using System;
using UnityEngine;

/// <summary>
/// A colour that avatars, pets and items can be tinted with.
/// </summary>
[Serializable]
public class ColorDef : BaseDef
{
	public Color primaryColor;

	public override void LoadEntry()
	{
		base.LoadEntry();
		primaryColor = LoadColor("PrimaryColor");
	}
}

/// <summary>
/// The colours.
/// </summary>
public class ColorChartData : ChartDataObject<ColorDef, ColorChartData>
{
}
