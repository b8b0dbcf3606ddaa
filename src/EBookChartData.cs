using System;

/// <summary>
/// An eBook, an item that can be bought, gifted or come in a bundle pack; bundleID is its model's
/// path.
/// </summary>
[Serializable]
public class EBookDef : PurchasableDef
{
}

/// <summary>
/// The eBooks.
/// </summary>
public class EBookChartData : ChartDataObject<EBookDef, EBookChartData>
{
}
