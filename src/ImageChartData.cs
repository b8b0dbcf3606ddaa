using System;

/// <summary>
/// A picture kept in an asset bundle; bundleID is its path.
/// </summary>
[Serializable]
public class ImageDef : BundledDef
{
	/// <summary>
	/// Shorthand for ImageChartData.GetDefWithDefID.
	/// </summary>
	public static ImageDef GetDefWithDefID(string inDefID, bool inSilent = false)
	{
		return ImageChartData.GetDefWithDefID(inDefID, inSilent);
	}
}

/// <summary>
/// The pictures: icons, card and stamp images, sort tab icons.
/// </summary>
public class ImageChartData : ChartDataObject<ImageDef, ImageChartData>
{
}
