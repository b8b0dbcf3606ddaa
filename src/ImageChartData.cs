using System;

/// <summary>
/// A picture kept in an asset bundle; bundleID is its path.
/// </summary>
[Serializable]
public class ImageDef : BundledDef
{
}

/// <summary>
/// The pictures: icons, card and stamp images, sort tab icons.
/// </summary>
public class ImageChartData : ChartDataObject<ImageDef, ImageChartData>
{
}
