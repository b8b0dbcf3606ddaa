using System;
using System.Globalization;

/// <summary>
/// The gift of one day of a daily gift event.
/// </summary>
[Serializable]
public class DailyGiftDef : BaseDef
{
	public DateTime date;

	/// <summary>
	/// True on the gift's own day.
	/// </summary>
	public bool IsToday
	{
		get { return SharedUtils.GetDate().Date == date.Date; }
	}

	public override void LoadEntry()
	{
		base.LoadEntry();
		DateTime value;
		date = DateTime.TryParseExact(LoadString("Date").Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : DateTime.MinValue;
	}
}

/// <summary>
/// The daily gifts.
/// </summary>
public class DailyGiftChartData : ChartDataObject<DailyGiftDef, DailyGiftChartData>
{
}
