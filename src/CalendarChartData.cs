using System;
using System.Globalization;

/// <summary>
/// A stretch of time that content is tied to: either always on, or a date range.
/// </summary>
[Serializable]
public class CalendarDef : BaseDef
{
	public enum EDate
	{
		ALWAYS,
		RANGE
	}

	public EDate date;
	public DateTime rangeStart;
	public DateTime rangeEnd;

	/// <summary>
	/// A RANGE calendar is available while today lies in its range; any other kind always is.
	/// </summary>
	public bool isAvailable
	{
		get
		{
			if (date != EDate.RANGE)
			{
				return true;
			}
			return SharedUtils.Date_IsInRange(SharedUtils.GetDate(), rangeStart, rangeEnd);
		}
	}

	public override void LoadEntry()
	{
		base.LoadEntry();
		date = (EDate)LoadInt("Date");
		rangeStart = LoadDate("RangeStart");
		rangeEnd = LoadDate("RangeEnd");
	}

	/// <summary>
	/// A date written yyyy-MM-dd; an empty cell gives DateTime.MinValue.
	/// </summary>
	private DateTime LoadDate(string inColumn)
	{
		DateTime value;
		return DateTime.TryParseExact(LoadString(inColumn).Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out value) ? value : DateTime.MinValue;
	}
}

/// <summary>
/// The calendars that stores, parties, levels and events refer to by calendarRef.
/// </summary>
public class CalendarChartData : ChartDataObject<CalendarDef, CalendarChartData>
{
}
