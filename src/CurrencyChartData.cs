using System;

/// <summary>
/// A model shown for an amount of currency, e.g. in a gift.
/// </summary>
[Serializable]
public class CurrencyDef : BundledDef
{
}

/// <summary>
/// The currency models.
/// </summary>
public class CurrencyChartData : ChartDataObject<CurrencyDef, CurrencyChartData>
{
}
